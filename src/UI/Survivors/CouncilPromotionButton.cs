/*
 * Wires a rarity-up button to a survivor or council member. SetButton stores the success and
 * failure callbacks and attaches Promote, unless the member is at max rarity, in which case the
 * button has no listener. Promote compares held covers with the cost and either opens talent
 * selection with the stored callbacks or shows red floating text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Survivors
{
    public class CouncilPromotionButton : MonoBehaviour
    {
        public Button RarityUpButton;
        #region promotion callback constants
        // Promotion callback
        NetMsg.CallbackDelegate OnPromotionSuccess;
        NetMsg.CallbackDelegate OnPromotionFailed;
        #endregion




        /// <summary>
        /// Listeners are cleared before adding, so reassigning the button never fires Promote
        /// twice.
        /// </summary>
        public void SetButton(SurvivorBase survivorOrCouncil, NetMsg.CallbackDelegate onPromoted, NetMsg.CallbackDelegate onPromotedFailed)
        {
            OnPromotionSuccess = onPromoted;
            OnPromotionFailed = onPromotedFailed;


            // Remove listeners
            RarityUpButton.onClick.RemoveAllListeners();

            // Assign functionality to the rarity up button 
            if (survivorOrCouncil.AtMaxRarity)
            {

                // This button will never work...
            }
            else
            {
                RarityUpButton.onClick.AddListener(() =>
                {
                    Promote(survivorOrCouncil);
                });
            }
        }

        public void RemoveListener()
        {
            if (RarityUpButton != null)
            {
                RarityUpButton.onClick.RemoveAllListeners();
            }
        }

        public void Promote(SurvivorBase survivorOrCouncil)
        {
            // With 10 covers held and a cost of 10, the talent select opens; with 9, the warning
            // text shows instead.
            int numberCovers =  Character.Instance.GetResourcesForCost(survivorOrCouncil.NextPromotionCost);

            if (numberCovers >= survivorOrCouncil.nextRarityCost)
            {
                LevelUpPanel.OpenTalentSelect(survivorOrCouncil, OnPromotionSuccess, OnPromotionFailed);
            }
            else
            {
                ShowFloatyText("Need more " + survivorOrCouncil.name  + " covers");
            }
        }        

        private void ShowFloatyText(string text)
        {
            // The text scales from normal to double size and fades from the lose-resources color
            // to transparent red, offset 20 units downward.
            SingletonMonoBehaviour<FloatyText.FloatyTextManager, DontCreateOnRequest>.instance.ShowUIText(new FloatyText.FloatyTextData(text, transform.position, 1, new Vector3(0, -20, 0), TextStylerTWD.StyleType.NormalBody,
            new FloatyText.FloatyTextScaleEffect(Vector3.one, new Vector3(2f, 2f, 2f)),
            new FloatyText.FloatyTextColorEffect(ResourceConfig.LOSE_RESOURCES_COLOR, new Color(1f,0f,0f,0f))));
        }
    }
}
