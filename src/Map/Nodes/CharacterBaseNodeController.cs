/*
 * Shows the character on a map node through a combo view: level, protection end, name with
 * optional guild prefix, and avatar badge. An empty node gets a blank name and level 0. Awake
 * caches the view before the base setup, UpdateDisplay fills it before handing on to the base
 * class, and OnEnable refreshes it on every enable.
 */
namespace Map.Nodes
{
    public class CharacterBaseNodeController : MapNodeController
    {
        private PlayerNode_ComboView comboView;

        public override void Awake()
        {
            comboView = GetComponent<PlayerNode_ComboView>();
            
            base.Awake();
        }
        public override void UpdateDisplay()
        {
            if(node != null && node.OccupyingCharacter != null)
            {
                comboView.SetLevel(node.OccupyingCharacter.Level);
                comboView.SetProtectedUntil(node.ProtectedUntil);

                // The guild prefix is used only for an abbreviation of exactly three characters;
                // null or any other length falls back to the bare name.
                if (node.OccupyingCharacter.GuildAbbr != null && node.OccupyingCharacter.GuildAbbr.Length ==3)
                {
                    comboView.SetAvatarName(LanguageManager.Get("GuildAbbreviationName", node.OccupyingCharacter.GuildAbbr, node.OccupyingCharacter.Name));
                }
                else
                {
                    comboView.SetAvatarName(node.OccupyingCharacter.Name);
                }

                // The third argument picks the badge set: 0 for the player, 2 for a guildmate, 1
                // for anyone else.
                if(node.OccupyingCharacter.IsPlayer)
                    comboView.SetAvatar(node.OccupyingCharacter.Level, node.OccupyingCharacter.AvatarId, 0);
                else if (node.OccupyingCharacter.IsGuildmate)
                    comboView.SetAvatar(node.OccupyingCharacter.Level, node.OccupyingCharacter.AvatarId, 2);
                else
                    comboView.SetAvatar(node.OccupyingCharacter.Level, node.OccupyingCharacter.AvatarId, 1);
            }
            else
            {
                // The avatar is left as it was; only name and level are cleared.
                comboView.SetAvatarName(string.Empty);
                comboView.SetLevel(0);
            }
            
            base.UpdateDisplay();
        }

        private void OnEnable()
        {
            UpdateDisplay();
        }
    }
}
