/*
 * One talent slot that shows a talent, a locked slot or a promote button, and animates the slot's
 * button between these states. Animation sequences are built from the inspector configs on the
 * first ShowBuff that finds a UIAnimator on the button. They use the button's position and scale
 * at that moment as a baseline. lastPlayedSequence records what last ran, so a state is not
 * replayed and rarity sequences can be reversed. An added CouncilPromotionButton shares the same
 * button: ShowPromote sets it up, and ShowBuff and ShowLocked remove its listener.
 */
using ServerData.Buffs;
using UI.Buffs;
using UnityEngine;
using UnityEngine.UI;
using Core.UISystem;
using DG.Tweening;

namespace UI.Survivors
{
	public class SurvivorTalentDisplay : BuffDisplay
	{
		/// <summary>
		/// Each config pairs with the sequence field built from it in CreateSequences. A null
		/// config leaves its sequence null, and that animation is skipped.
		/// </summary>
		[Header("Rarity Settings")]
		public UIAnimationStateConfig locked;
		Sequence lockedSequence;
		public UIAnimationStateConfig promote;
		Sequence promoteSequence;
		public UIAnimationStateConfig rarityOne;
		Sequence rarityOneSequence;
		public UIAnimationStateConfig rarityTwo;
		Sequence rarityTwoSequence;

		[System.Serializable]
		public class RarityMaterial
		{
			public Material rarityMaterial;
			public int rarityLevel;
		}
		UIAnimator buttonAnimator;
		bool sequencesComplete;
		Transform buttonTransform;
		Vector3 pos;
		Vector3 scale;
		Sequence lastPlayedSequence;

		/// <summary>
		/// This is added as a component in Awake rather than assigned in the inspector.
		/// </summary>
		CouncilPromotionButton PromotionButton;

		static readonly ImageRef promoteImage = new ImageRef ("s3_msdf_upgrade", "s3_msdf_icons_info");

		public override void Awake ()
		{
			// The button is resolved before base.Awake runs and before the promotion button is
			// wired to it.
			if (button == null) {
				button = GetComponentInChildren<Button> ();
			}
			base.Awake ();

			PromotionButton = gameObject.AddComponent<CouncilPromotionButton> ();
			PromotionButton.RarityUpButton = button;
		}

		void TryCache ()
		{
			if (buttonAnimator == null) {
				buttonAnimator = button.gameObject.GetComponent<UIAnimator> ();
			}

			// Position and scale are read only on the first cache. Later calls keep the original
			// baseline even if an animation has moved the button.
			if (buttonTransform == null) {
				buttonTransform = button.transform;
				pos = buttonTransform.localPosition;
				scale = buttonTransform.localScale;
			}

			CreateSequences ();
		}

		protected void CreateSequences ()
		{
			// Without an animator nothing is built and sequencesComplete stays false, so the next
			// ShowBuff tries again.
			if (sequencesComplete || buttonAnimator == null) {
				return;
			}

			if (promote != null) {
				promoteSequence = DOTween.Sequence ();
				promoteSequence.SetAutoKill (false);
				promoteSequence = buttonAnimator.ConvertEventConfig (promote, buttonTransform, pos, scale);
				// Each sequence stays paused until PlaySequence starts it.
				promoteSequence.Pause ();
			}

			if (locked != null) {
				lockedSequence = DOTween.Sequence ();
				lockedSequence.SetAutoKill (false);
				lockedSequence = buttonAnimator.ConvertEventConfig (locked, buttonTransform, pos, scale);
				lockedSequence.Pause ();
			}

			if (rarityOne != null) {
				rarityOneSequence = DOTween.Sequence ();
				rarityOneSequence.SetAutoKill (false);
				rarityOneSequence = buttonAnimator.ConvertEventConfig (rarityOne, buttonTransform, pos, scale);
				rarityOneSequence.Pause ();
			}

			if (rarityTwo != null) {
				rarityTwoSequence = DOTween.Sequence ();
				rarityTwoSequence.SetAutoKill (false);
				rarityTwoSequence = buttonAnimator.ConvertEventConfig (rarityTwo, buttonTransform, pos, scale);
				rarityTwoSequence.Pause ();
			}

			// Set only after a successful build, so the sequences are created at most once per
			// component.
			sequencesComplete = true;
		}

		public void PlaySequence (Sequence seq, bool forward = true)
		{
			// lastPlayedSequence changes only when the animator actually plays, which keeps it in
			// step with what is on screen.
			if (buttonAnimator != null) {
				buttonAnimator.PlaySequence (seq, forward);
				lastPlayedSequence = seq;
			}
		}

		public void ShowPromote (SurvivorBase councilOrSurvivor, NetMsg.CallbackDelegate onPromoted, NetMsg.CallbackDelegate onPromotionFailed)
		{
			button.interactable = true;

			PromotionButton.SetButton (councilOrSurvivor, onPromoted, onPromotionFailed);

			// Skipping the already-played sequence keeps the animation from restarting each time
			// the slot is refreshed.
			if (lastPlayedSequence != promoteSequence && promoteSequence != null) {
				PlaySequence (promoteSequence);
			}

			Clear ();
			if (Icon != null) {
				Icon.ImageRef = promoteImage;
			}
		}

		public override void ShowBuff (IBuff buff)
		{
			button.interactable = true;

			base.ShowBuff (buff);

			if (!sequencesComplete) {
				TryCache ();
			}

			// Ids 1 and 2 play their rarity sequences forward. Any other id plays the last rarity
			// sequence backward, so a slot leaving a rarity look animates back.
			switch (buff.Id) {
			case 1:
				if (lastPlayedSequence != rarityOneSequence && rarityOneSequence != null) {
					PlaySequence (rarityOneSequence);
				}
				break;
			case 2:
				if (lastPlayedSequence != rarityTwoSequence && rarityTwoSequence != null) {
					PlaySequence (rarityTwoSequence);
				}
				break;
			default:
				if (lastPlayedSequence == rarityOneSequence) {
					PlaySequence (rarityOneSequence, false);
				} else if (lastPlayedSequence == rarityTwoSequence) {
					PlaySequence (rarityTwoSequence, false);
				}
				break;
			}

			// A slot showing a talent no longer promotes when clicked.
			PromotionButton.RemoveListener ();
		}

		public override void ShowLocked ()
		{
			base.ShowLocked ();

			if (lastPlayedSequence != lockedSequence && lockedSequence != null) {
				PlaySequence (lockedSequence);
			}

			// The button is disabled after the locked animation starts; ShowBuff and ShowPromote
			// enable it again.
			button.interactable = false;
			PromotionButton.RemoveListener ();
		}
	}
}
