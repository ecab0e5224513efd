using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Offers {
	/// <summary>
	/// A row of pips, one per offer, with the current offer's pip lit.
	/// </summary>
	public class PipDisplay : MonoBehaviour
	{
		public Image pipPrefab;
		public Color currentColor = Color.white;
		public Color otherColor = new Color( 1, 1, 1, 0.4f );

		private List<Image> _pips = new List<Image>();
		private int _pipCount;

		/// <summary>
		/// Makes pips as needed and shows exactly count of them under this object.
		/// </summary>
		public void SetPipCount( int count )
		{
			while( _pips.Count < count )
			{
				_pips.Add( Instantiate( pipPrefab, transform ) );
			}

			for( int i = 0; i < _pips.Count; i++ )
			{
				_pips[ i ].gameObject.SetActive( i < count );
			}
			_pipCount = count;
		}

		public void SetCurrentIndex( int index )
		{
			for( int i = 0; i < _pipCount; i++ )
			{
				_pips[ i ].color = i == index ? currentColor : otherColor;
			}
		}
	}
}
