/*
 * Represents one pooled sprite that flies toward a collect target. Position maps straight onto the
 * transform, Value is fixed at 1, and SetSprite sets both the sprite and its tint.
 */
namespace UI.HUD 
{
	using UnityEngine;

	public class CollectEffect : MonoBehaviour, ICollectObject
	{
		public SpriteRenderer SpriteRenderer;

		public Vector3 Position 
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public int Value 
		{
			get { return 1; }
		}

		public void SetSprite(Sprite newSprite, Color color)
		{
			SpriteRenderer.sprite = newSprite;
			SpriteRenderer.color  = color;
		}

		/// <summary>
		/// Explicit interface member that returns this component's GameObject.
		/// </summary>
		GameObject ICollectObject.gameObject
		{
			get { return gameObject; }
		}
	}
}
