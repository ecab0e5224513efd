// Stand-in for UnityEngine.UI.Selectable: the interactable state of a control and its down-navigation.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		Graphic mTargetGraphic;

		public bool interactable { get; set; } = true;

		/// <summary>The target graphic as an Image; when none was set, the Graphic on this object, as the editor sets it.</summary>
		public Image image
		{
			get
			{
				if (mTargetGraphic == null)
				{
					mTargetGraphic = GetComponent<Graphic>();
				}
				return mTargetGraphic as Image;
			}
			set { mTargetGraphic = value; }
		}

		/// <summary>False when this control, or a CanvasGroup on it or above it, is not interactable.</summary>
		public virtual bool IsInteractable()
		{
			if (!interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>The next active, interactable Selectable among the following siblings, or null.</summary>
		public Selectable FindSelectableOnDown()
		{
			Transform parent = transform.parent;
			if (parent == null)
			{
				return null;
			}
			bool after = false;
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				if (child == transform)
				{
					after = true;
					continue;
				}
				if (!after)
				{
					continue;
				}
				Selectable next = child.GetComponent<Selectable>();
				if (next != null && next.IsActive() && next.IsInteractable())
				{
					return next;
				}
			}
			return null;
		}
	}
}
