// Stand-in for Unibill's ProductDefinition: a product the game offers, with its per-store details.
using System.Collections.Generic;

namespace Unibill
{
	public class ProductDefinition
	{
		internal readonly string id;

		public ProductDefinition(string id, string storeSpecificId, PurchaseType type)
		{
			this.id = id;
			Details = new Dictionary<string, object>();
		}

		public Dictionary<string, object> Details { get; private set; }
	}
}
