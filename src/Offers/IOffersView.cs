using UnityEngine;

namespace Offers
{
	/// <summary>
	/// Offers View interface
	/// </summary>
	public interface IOffersView
	{
		/// <summary>
		/// called on open
		/// </summary>
		void Show();

		/// <summary>
		/// called on close
		/// </summary>
		void Hide();

		/// <summary>
		/// called on item purchase
		/// </summary>
		void UpdateDisplay();
	}
}
