using ServerData.Map.Characters;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace UI.FlagEditor
{

    /// <summary>
    /// View for the flag editor: one button per mode, the items offered for
    /// the current mode, and a preview of the flag as chosen so far.  Every
    /// choice goes to the controller.
    /// </summary>
    public class FlagEditorView : MonoBehaviour, IFlagEditorView
    {
        /// <summary>
        /// A button that switches the editor to one mode.
        /// </summary>
        [Serializable]
        public class ModeButton
        {
            public Mode mode;
            public Button button;
        }

        public ModeButton[] ModeButtons;
        public FlagEditorItemDisplay ItemPrefab;
        public Transform ItemRoot;
        /// <summary>
        /// FlagManager renders the preview into this texture, which a RawImage
        /// in the prefab shows.
        /// </summary>
        public RenderTexture PreviewBuffer;

        public IFlagEditorController Controller { get; set; }

        private void Awake()
        {
            for (int i = 0; i < ModeButtons.Length; i++)
            {
                Mode mode = ModeButtons[i].mode;
                // The controller is set by the loader after Awake, so it is read on each click.
                ModeButtons[i].button.onClick.AddListener(() => Controller.SetMode(mode));
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < ModeButtons.Length; i++)
            {
                ModeButtons[i].button.onClick.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Earlier cells go back to the pool first.  The selected item's button
        /// is made non-interactable to mark it as the current choice.
        /// </summary>
        public void ShowItems(IList<IFlagEditorItem> items, int selection)
        {
            DisablePool.instance.RecycleAllChildren(ItemRoot);

            for (int i = 0; i < items.Count; i++)
            {
                IFlagEditorItem item = items[i];
                int index = i;

                FlagEditorItemDisplay display = DisablePool.instance.SpawnOnParent<FlagEditorItemDisplay>(ItemPrefab, ItemRoot);
                display.SetItem(item);

                // Pooled cells keep the listeners from their last use, so they are cleared first.
                display.Button.onClick.RemoveAllListeners();
                display.Button.onClick.AddListener(() => Controller.ChooseItem(item, index));
                display.Button.interactable = index != selection;
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// The preview carries the player's name; without a FlagManager in the
        /// scene there is nothing to render it with.
        /// </summary>
        public void PreviewSelections(FlagData selections)
        {
            if (SingletonMonoBehaviour<FlagManager, DontCreateOnRequest>.exists)
            {
                SingletonMonoBehaviour<FlagManager, DontCreateOnRequest>.instance.RenderPreview(Character.Instance.displayName, selections, PreviewBuffer);
            }
        }

        public void Hide()
        {
            DisablePool.instance.RecycleAllChildren(ItemRoot);
            gameObject.SetActive(false);
        }
    }
}
