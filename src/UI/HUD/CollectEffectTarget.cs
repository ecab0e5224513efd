/*
 * Acts as the receiving point for collect flights. It exposes its position and plays its animation
 * once for each arriving object, whatever the object is.
 */
namespace UI.HUD 
{
	using Core.UISystem;
	using UnityEngine;

	/// <summary>
	/// Handles Resource/Inventory collected animations
	/// </summary>
	public class CollectEffectTarget : MonoBehaviour, ICollectEffectTarget
	{
		public AnimationBase AnimationController;
		
		public Vector3 Position
		{
			get{ return transform.position; }
		}

		public void CollectObject(ICollectObject collectedObject)
		{
			// The collected object itself is not inspected.
			AnimationController.Play();
		}
	}
}
