// Stand-in for UnityEngine.EventSystems.EventTrigger: entries whose callbacks run for the matching UI event.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType
	{
		PointerEnter = 0,
		PointerExit = 1,
		Select = 9,
		Deselect = 10
	}

	/// <summary>
	/// Unlike Unity's EventTrigger, which also handles pointer down, up, click, drag, drop, scroll,
	/// submit and more, this stub reacts only to enter, exit, select and deselect.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		/// <summary>A copy made by Instantiate keeps the entry but not its runtime listeners, as in the engine.</summary>
		public class Entry : IInstantiateCopy
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();

			object IInstantiateCopy.CopyForInstantiate()
			{
				return new Entry { eventID = eventID };
			}
		}

		List<Entry> mTriggers;

		public List<Entry> triggers
		{
			get
			{
				if (mTriggers == null)
				{
					mTriggers = new List<Entry>();
				}
				return mTriggers;
			}
			set { mTriggers = value; }
		}

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers.ToArray())
			{
				if (entry != null && entry.eventID == id && entry.callback != null)
				{
					entry.callback.Invoke(eventData);
				}
			}
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerEnter, eventData);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerExit, eventData);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			Execute(EventTriggerType.Select, eventData);
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			Execute(EventTriggerType.Deselect, eventData);
		}
	}
}
