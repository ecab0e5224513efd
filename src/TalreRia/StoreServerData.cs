/*
 * Models the player's offer catalogue received from the server: stores holding listings of offers
 * with prices, rewards and image references. When the stores list is serialized, PlayerOffers
 * raises StoresChanged and schedules one in-game notification for when the soonest-ending listing
 * expires. That notification requests the active offers again. Each Serialize call also picks the
 * featured offer as the first listing of the store whose symbol is featured_store, raising
 * FeaturedOfferChanged.
 */
using System;
using System.Collections.Generic;

namespace TalreRia
{
  public sealed class PlayerOffers : JsonSerializable.ISerializable
  {
    public List<Store> stores;

    public event Action FeaturedOfferChanged;
    public event Action StoresChanged;

    public PlayerOffers()
    {
      this.stores = new List<Store>();
    }

    public void Serialize(JsonSerializable.IStreamSerializer s) {
      // The change handling runs only when SerializeList returns true; the featured offer is
      // recomputed on every call regardless.
      if (s.SerializeList<List<Store>>("stores", ref stores)) {
        if (StoresChanged != null) StoresChanged();
        SetupRefreshNotification();
      }

      // Set up the featured offer variable
      SetFeaturedOffer();
    }

    Listing _featuredOffer;

    public Listing FeaturedOffer
    {
      get { return _featuredOffer; }
      // The setter raises FeaturedOfferChanged on every assignment, even when the value is
      // unchanged or null.
      set
      {
        _featuredOffer = value;
        if (FeaturedOfferChanged != null) FeaturedOfferChanged();
      }
    }

    /// <summary>
    /// Stops at the first featured_store with at least one listing. If none qualifies, the offer is
    /// set to null, which also raises the event.
    /// </summary>
    public void SetFeaturedOffer()
    {
      for (int i = 0; i < stores.Count; i++)
      {
        if (stores[i].symbol == "featured_store" && stores[i].listings.Count > 0)
        {
          FeaturedOffer = stores[i].listings[0];
          return;
        }
      }

      FeaturedOffer = null;
    }

    /// <summary>
    /// Cancels any pending offers_refresh notification first, so at most one is scheduled from
    /// here. It then takes the smallest SecondsFromNow over listings whose timestamp is defined;
    /// with 3600 and 120, the refresh is scheduled 120 seconds ahead. Nothing is scheduled when no
    /// timestamp is defined or the minimum is exactly 0.
    /// </summary>
    private void SetupRefreshNotification()
    {
      NotificationManager notificationManager = SingletonMonoBehaviour<NotificationManager, CreateOnRequest>.instance;
      notificationManager.CancelInGameNotification("offers_refresh");

      float shortestOffer = float.MaxValue;
      foreach(var store in stores)
      {
        foreach(var listing in store.listings)
        {
          if(listing.timeSecondsRemain.IsDefined)
          {
            if(listing.timeSecondsRemain.SecondsFromNow < shortestOffer)
              shortestOffer = listing.timeSecondsRemain.SecondsFromNow;
          }
        }
      }

      if(shortestOffer != 0.0f && shortestOffer != float.MaxValue)
      {
        notificationManager.ScheduleInGameNotification("offers_refresh",
        "refresh offers",
        TimeSpan.FromSeconds(shortestOffer),
        RefreshOffers);
      }
    }

    /// <summary>
    /// Both notification arguments are ignored; it simply requests the active offers.
    /// </summary>
    private void RefreshOffers(string key, string message)
    {
      CommerceMessages.ActiveOffers(OnOffersRefreshSuccess, OnOffersRefreshFailed);
    }

    /// <summary>
    /// The refresh result is not processed in these handlers.
    /// </summary>
    private void OnOffersRefreshSuccess(NetMsg.Response response)
    {

    }

    private void OnOffersRefreshFailed(NetMsg.Response response)
    {

    }

    /// <summary>
    /// Returns the first store with a matching symbol, or null.
    /// </summary>
    public Store FindStore(string symbol)
    {
      foreach (Store store in stores)
        if (store.symbol == symbol)
          return store;
      return null;
    }
  }

  public sealed class Store : JsonSerializable.ISerializable
  {
    public string symbol;
    public List<Listing> listings;

    public Store()
    {
      this.listings = new List<Listing>();
    }

    public void Serialize(JsonSerializable.IStreamSerializer s) {
      s.Serialize("symbol", ref symbol);
      s.SerializeList<List<Listing>>("listings", ref listings);
    }
  }

  public sealed class Price : JsonSerializable.ISerializable
  {
    public string type;
    public string symbol;
    public int amount;

    public void Serialize(JsonSerializable.IStreamSerializer s) {
      s.Serialize("type", ref type);
      s.Serialize("symbol", ref symbol);
      s.Serialize("amount", ref amount);
    }
  }

  public sealed class Obtain : JsonSerializable.ISerializable
  {
    public string ent;
    public string spec;
    public int count;
    public ServerData.Reward reward;

    public void Serialize(JsonSerializable.IStreamSerializer s) {
      s.Serialize("ent", ref ent);
      s.Serialize("spec", ref spec);
      s.Serialize("count", ref count);
      s.Serialize<ServerData.Reward>("reward", ref reward);
    }
  }

  public sealed class Listing : JsonSerializable.ISerializable
  {
    public string symbol;
    public List<Offer> offers;
    public Timestamp timeSecondsRemain;
    public Dictionary<string, string> clientData;

    public Listing()
    {
      this.offers = new List<Offer>();
    }

    public void Serialize(JsonSerializable.IStreamSerializer s) {
      s.Serialize("symbol", ref symbol);
      s.SerializeList<List<Offer>>("offers", ref offers);
      // seconds_remain is read as a Timestamp, whose SecondsFromNow drives the refresh scheduling
      // in PlayerOffers.
      s.SerializeTimestamp("seconds_remain", ref timeSecondsRemain);
      s.SerializeDictionary<string>("client_data", ref clientData);
    }
  }

  public sealed class Offer : JsonSerializable.ISerializable
  {
    public string symbol;
    public List<string> titles;
    public List<string> descriptions;
    public List<OfferImageRefs> images;
    public Price price;
    public string buttonText;
    public List<Obtain> obtain;
    /// <summary>
    /// Both limits start at -1 before serialization.
    /// </summary>
    public int purchaseLimit = -1;
    public int viewLimit = -1;

    public Offer()
    {
      images = new List<OfferImageRefs>();
    }

    public void Serialize(JsonSerializable.IStreamSerializer s)
    {
      s.Serialize("symbol", ref symbol);
      s.SerializeList<List<string>>("titles", ref titles);
      s.SerializeList<List<string>>("descriptions", ref descriptions);
      s.SerializeList<List<OfferImageRefs>>("images", ref images);

      s.Serialize("purchase_limit", ref purchaseLimit);
      s.Serialize("view_limit", ref viewLimit);
      s.Serialize<Price>("price", ref price);
      s.Serialize("button_text", ref buttonText);
      s.SerializeList<List<Obtain>>("obtain", ref obtain);
    }
  }

  public sealed class OfferImageRefs : JsonSerializable.ISerializable
  {
    public ImageRef small;
    public ImageRef medium;
    public ImageRef large;

    public void Serialize(JsonSerializable.IStreamSerializer s) {
      s.Serialize<ImageRef>("small", ref small);
      s.Serialize<ImageRef>("medium", ref medium);
      s.Serialize<ImageRef>("large", ref large);
    }
  }
}
