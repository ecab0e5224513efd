// Stand-in for UnityEngine.UI.Toggle and ToggleGroup: an on/off control that tells its listeners of changes.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();

		ToggleGroup mGroup;
		bool mIsOn;

		public ToggleGroup group
		{
			get { return mGroup; }
			set { SetToggleGroup(value, true); }
		}

		/// <summary>
		/// Fires onValueChanged only on a change. In a group, turning on turns the others off, and the last one on
		/// stays on unless the group allows switching off.
		/// </summary>
		public bool isOn
		{
			get { return mIsOn; }
			set
			{
				if (mIsOn == value)
				{
					return;
				}
				mIsOn = value;
				if (mGroup != null && IsActive())
				{
					if (mIsOn || (!mGroup.AnyTogglesOn() && !mGroup.allowSwitchOff))
					{
						mIsOn = true;
						mGroup.NotifyToggleOn(this);
					}
				}
				onValueChanged.Invoke(mIsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
			{
				isOn = !isOn;
			}
		}

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup oldGroup = mGroup;
			if (mGroup != null)
			{
				mGroup.UnregisterToggle(this);
			}
			if (setMemberValue)
			{
				mGroup = newGroup;
			}
			if (newGroup != null && IsActive())
			{
				newGroup.RegisterToggle(this);
				if (newGroup != oldGroup && mIsOn)
				{
					newGroup.NotifyToggleOn(this);
				}
			}
		}

		void OnEnable()
		{
			SetToggleGroup(mGroup, false);
		}

		void OnDisable()
		{
			SetToggleGroup(null, false);
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> mToggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		public bool AnyTogglesOn()
		{
			return mToggles.Find(t => t != null && t.isOn) != null;
		}

		internal void RegisterToggle(Toggle toggle)
		{
			if (!mToggles.Contains(toggle))
			{
				mToggles.Add(toggle);
			}
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			mToggles.Remove(toggle);
		}

		/// <summary>Turns off every other toggle in the group.</summary>
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in mToggles.ToArray())
			{
				if (other != toggle && other != null)
				{
					other.isOn = false;
				}
			}
		}
	}
}
