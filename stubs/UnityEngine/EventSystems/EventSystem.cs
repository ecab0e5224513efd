// Stand-in for UnityEngine.EventSystems.EventSystem: the current selection, and select/deselect sent to handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> sSystems = new List<EventSystem>();

		GameObject mSelected;
		bool mSelecting;

		/// <summary>The last enabled EventSystem, or null when none is enabled.</summary>
		public static EventSystem current
		{
			get { return sSystems.Count > 0 ? sSystems[sSystems.Count - 1] : null; }
			set
			{
				sSystems.Remove(value);
				if (value != null)
				{
					sSystems.Add(value);
				}
			}
		}

		public GameObject currentSelectedGameObject { get { return mSelected; } }

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		/// <summary>Sends OnDeselect to the old selection's handlers, then OnSelect to the new one's.</summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (mSelecting)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			mSelecting = true;
			try
			{
				if (selected == mSelected)
				{
					return;
				}
				Execute<IDeselectHandler>(mSelected, h => h.OnDeselect(pointer));
				mSelected = selected;
				Execute<ISelectHandler>(mSelected, h => h.OnSelect(pointer));
			}
			finally
			{
				mSelecting = false;
			}
		}

		/// <summary>Nothing is drawn, so no raycaster finds anything under the pointer and the list is left as it is.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
		}

		/// <summary>Calls the handlers of an active object's enabled components; an exception is logged.</summary>
		internal static void Execute<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
			{
				return;
			}
			foreach (T handler in target.GetComponents<T>())
			{
				Behaviour b = handler as Behaviour;
				if (b != null && !b.isActiveAndEnabled)
				{
					continue;
				}
				try
				{
					call(handler);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		void OnEnable()
		{
			sSystems.Remove(this);
			sSystems.Add(this);
		}

		void OnDisable()
		{
			sSystems.Remove(this);
		}
	}
}
