/*
 * Fills talent slots from a survivor's rarity. Slots below the rarity show the talent for rarity i
 * + 1, or locked if there is none. The slot equal to the rarity offers promotion when the survivor
 * is ready, and all others stay locked. With rarity 2 and four slots, slots 0 and 1 show the
 * rarity-1 and rarity-2 talents, slot 2 shows promote if ready, and slot 3 is locked.
 */
using ServerData.Buffs;
using UnityEngine;

namespace UI.Survivors
{
	public class SurvivorTalentsDisplay : MonoBehaviour
	{
		public SurvivorTalentDisplay[] talentDisplays;

		public void SetTalents (SurvivorBase survivor, NetMsg.CallbackDelegate onPromoted, NetMsg.CallbackDelegate onPromotedFailed)
		{
			for (int i = 0; i < talentDisplays.Length; i++) {
				if (i < survivor.Rarity ()) {
					Talent talent = survivor.TalentForRarity (i + 1);
					if (talent != null) {
						talentDisplays [i].ShowBuff (talent);
					} else {
						talentDisplays [i].ShowLocked ();
					}
				} else if (i == survivor.Rarity () && survivor.IsReadyToPromote) {
					talentDisplays [i].ShowPromote (survivor, onPromoted, onPromotedFailed);
				} else {
					talentDisplays [i].ShowLocked ();
				}
			}
		}
	}
}
