/*
 * Shows one avatar entry in a virtual list. Set stores the avatar data and points the portrait at
 * that avatar's image, clearing the old image when a different object arrives. On Start the select
 * button is wired to the nearest selection handler found from the parent upward, so a click passes
 * along whichever avatar is stored at that moment.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvaTra.UI.Scripts
{
	public class AvatarSelectionDisplay : MonoBehaviour, VirtualList.IViewFor<ServerData.AvatarData>
    {
		public WebSprite portrait;
        public Button selectBtn;
       
        ServerData.AvatarData _avatarData;

        void Start()
        {
            if (selectBtn != null)
            {
                var avatarSelection = transform.parent.GetComponentInParent<ISelectionHandler<ServerData.AvatarData>>();
                if (avatarSelection != null)
                {
                    // The lambda reads _avatarData when clicked, not when added, so calling Set
                    // again needs no new listener.
                    selectBtn.onClick.AddListener(()=> { avatarSelection.HandleSelection(_avatarData); });
                }
            }
        }

        public void Set(ServerData.AvatarData avatarData)
        {
            // Cleanup runs only for a different reference. Passing null clears the portrait and
            // leaves it empty, since nothing is populated afterwards.
            if (!ReferenceEquals(_avatarData, avatarData))
            {
                Cleanup();
            }

            _avatarData = avatarData;

            if (!ReferenceEquals(null, _avatarData))
            {
                Populate(_avatarData);
            }
        }

        void Cleanup()
        {
            if (portrait != null)
            {
                portrait.ImageRef = null;
            }
        }

        void Populate(ServerData.AvatarData avatarData)
        {
            if (portrait != null)
            {
                portrait.ImageRef = avatarData.avatarImageRef;
            }
        }
    }
}
