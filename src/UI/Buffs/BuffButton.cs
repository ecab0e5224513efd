/*
 * Shows a buff's icon and reports clicks from the required SelectableUIEventHandler through
 * BuffSelected. The reported buff is the one last given to SetBuff.
 */
using ServerData.Buffs;
using UI;
using UI.Buffs;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Buffs
{
	[RequireComponent(typeof (SelectableUIEventHandler))]
	public class BuffButton : MonoBehaviour
	{
		public delegate void BuffSelectedHander(IBuff buff);

		public BuffSelectedHander BuffSelected;

		public WebSprite Icon;

		private IBuff Buff;

		/// <summary>
		/// Looks up the component on each access rather than caching it.
		/// </summary>
		private SelectableUIEventHandler Button => this.GetComponent<SelectableUIEventHandler>();

		public void SetBuff(IBuff buff)
		{
			Buff = buff;
			Icon.ImageRef = buff.Icon;
		}

		/// <summary>
		/// Clearing the icon means a re-enabled button shows no image until SetBuff runs again.
		/// </summary>
		private void OnDisable()
		{
			Icon.ImageRef = null;
		}

		private void Awake()
		{
			Button.SelectableClicked += OnBuffSelected;
		}

		private void OnDestroy()
		{
			Button.SelectableClicked -= OnBuffSelected;
		}

		private void OnBuffSelected()
		{
			if (BuffSelected != null)
				BuffSelected(Buff);
		}
	}
}
