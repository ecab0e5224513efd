/*
 * Feeds the controller's listings to a virtual list. Count, PrefabAt and SetItem let the list pick
 * a prefab from each listing's "render_component" client data and fill it with that listing's
 * first offer.
 */
using TalreRia;
using UnityEngine;
using VirtualList;

namespace Offers {
	public class CurrencyOffersView : MonoBehaviour, IListSource, IPrefabSource, IOffersView
	{
		public OffersDisplayPrefabGroup prefabGroup;

		/// <summary>
		/// Assigned by CurrencyOffersLoader in Awake, before the list asks for Count or items.
		/// </summary>
		public OffersController controller;
		public AbstractVirtualList offersList;

		public int Count
		{
			get
			{
				// With no listings loaded yet, the list is empty rather than failing.
				return controller.Listings != null ? controller.Listings.Count : 0;
			}
		}

		public void SetItem( GameObject view, int index )
		{
			view.GetComponent<OfferDisplay>().SetOffer( controller.Listings[ index ], controller.Listings[ index ].offers[ 0 ] );
		}

		public GameObject PrefabAt( int index )
		{
			string renderComponentName = controller.Listings[ index ].clientData[ "render_component" ];
			return prefabGroup.GetOfferDisplayPrefab( renderComponentName ).gameObject;
		}

		public void Show()
		{
			UpdateDisplay();
		}

		public void Hide()
		{
			offersList.Clear();
		}

		public void UpdateDisplay()
		{
			offersList.Clear();
			offersList.SetSource( this );
		}
	}
}
