/*
 * Wraps two commerce endpoints for the caller's callbacks: a GET that fetches the player's active
 * offers, and a POST that buys an offer in game, sending the listing and offer strings as given
 * with no local check.
 */
using ServerData.Commerce;
public static class CommerceMessages
{
	/// <summary>
	/// Gets the active player offers.
	/// </summary>
	/// <param name="success">Success.</param>
	/// <param name="error">Error.</param>
	public static void ActiveOffers(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Get("commerce/player_offers")
			.OnSuccess(success)
			.OnError(error)
			.Send();
	}

    public static void BuyOfferInGame(string listing, string offer, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Post("commerce/buy_offer_in_game")
            .OnSuccess(success)
            .OnError(error)
            .Param("listing", listing)
            .Param("offer", offer)
            .Send();
    }
}
