// Stand-in for Unibill's Unibiller: billing answers unpaid. Nothing is ever available to buy, every purchase fails, none completes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unibill
{
	public static class Unibiller
	{
		static readonly List<PurchasableItem> sItems = new List<PurchasableItem>();

		public static event Action<UnibillState> onBillerReady;
		public static event Action<bool> onTransactionsRestored;
		public static event Action<PurchaseFailedEvent> onPurchaseFailed;
		/// <summary>Never raised: no store takes a payment here.</summary>
		public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
		public static event Action<PurchasableItem> onPurchaseDeferred;
		public static event Action<PurchasableItem> onPurchaseRefunded;

		public static bool Initialised { get; private set; }

		public static IEnumerable<PurchasableItem> AllPurchasableItems
		{
			get { return sItems; }
		}

		/// <summary>One item a definition, none of them available to buy; the biller is ready at once.</summary>
		public static void Initialise(List<ProductDefinition> products)
		{
			sItems.Clear();
			foreach (ProductDefinition product in products)
			{
				sItems.Add(new PurchasableItem(product.id));
			}
			Initialised = true;
			if (onBillerReady != null)
			{
				onBillerReady(UnibillState.SUCCESS);
			}
		}

		/// <summary>The item of that id, or null.</summary>
		public static PurchasableItem GetPurchasableItemById(string id)
		{
			return sItems.FirstOrDefault(item => item.Id == id);
		}

		/// <summary>Fails at once: billing is unavailable.</summary>
		public static void initiatePurchase(string id, string developerPayload)
		{
			if (onPurchaseFailed != null)
			{
				onPurchaseFailed(new PurchaseFailedEvent(GetPurchasableItemById(id), PurchaseFailureReason.BILLING_UNAVAILABLE));
			}
		}
	}
}
