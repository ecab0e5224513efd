/*
 * Shows a buff's icon, name, bonus text and tooltip, or a lock icon for a locked slot. Each
 * display reference is null-checked, so layouts that omit some parts still work. One tooltip
 * object per display is reassigned to each buff shown.
 */
using ServerData.Buffs;
using TMPro;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Buffs
{
	public class BuffDisplay : MonoBehaviour
    {
		#region Display Pointers

		[Header("Display Pointers")]
		public WebSprite Icon;

		#endregion

		#region Button Pointers

		[Header("Button Pointers")]
		public Button button;
		private ToolTipButton ToolTipButton;

		#endregion

		#region Text Pointers

		[Header("Text Pointers")]
		public TextMeshProUGUI Name;

		public TMP_Text Description;

		#endregion

		private static readonly ImageRef lockImage = new ImageRef("s3_msdf_lock_128", "s3_msdf_icons_info");
		private IBuff Buff;

		/// <summary>
		/// The same instance is reused for every buff shown, so the tooltip reflects the buff from
		/// the latest ShowBuff call.
		/// </summary>
		private BuffToolTip ToolTip = new BuffToolTip();


		public virtual void Awake()
		{
			// A tooltip is used only when a ToolTipButton sits on the button's GameObject. Awake
			// must run before ShowBuff for tooltips to work.
			if (button != null)
				ToolTipButton = button.gameObject.GetComponent<ToolTipButton>();
		}

		public virtual void ShowBuff(IBuff buff)
		{

            if (ToolTipButton != null)
		        {
		            ToolTip.Buff = buff;
		            ToolTipButton.SetToolTip(ToolTip);
		        }


            if (Icon != null)
              Icon.ImageRef = buff.Icon;

		    if (Name != null)
		        Name.text = buff.Name;

		    if (Description != null)
		        Description.text = buff.Bonus;

        }

		/// <summary>
		/// Leaves the icon unchanged. ShowLocked replaces the icon after calling Clear.
		/// </summary>
		public void Clear()
		{
		    if (ToolTipButton != null)
		    {
		        ToolTipButton.ClearToolTip();
		    }

		    if (Name != null)
		        Name.text = string.Empty;

		    if (Description != null)
		        Description.text = string.Empty;
        }

		public virtual void ShowLocked()
		{
			Clear();

		    if (Icon != null)
		       Icon.ImageRef = lockImage;
		}
	}
}
