using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(EventTrigger))]
public class UIButton : MonoBehaviour
{
	[HideInInspector]
	public bool resetOnDisable = true;

	[HideInInspector] public Button myButton;
	[HideInInspector] public EventTrigger myEventTrigger;

	// callback invoked after the ClickComplete effect animation finishes. used for menu navigation
	[HideInInspector]	public UnityEvent ClickComplete;

	// array for effected UI elements
	[SerializeField] public StateEffectedUIElement[] effectedUIElements;

	// optional sound definition
	[SerializeField] public UIButtonSoundSet buttonSounds;

	// Custom AudioClip, if no sound at mouse click position
	[HideInInspector]
	public AudioClip overrideClip;

	// Use as toggle for state effects
	[Header("ToggleLike")]
	[SerializeField] public bool actsLikeToggle;
	[SerializeField] UIButtonToggleGroup _toggleGroup;
	bool _toggleIsOn;
	public System.Action<bool> onToggleValueChanged;

	// Keep track of how many anonymous objects are subscribed to the onClick event
	int subscribeCount;

	public UIButtonToggleGroup ToggleGroup
	{
		get { return _toggleGroup; }
		set { SetToggleGroup(value, true); }
	}

	public bool toggleIsOn
	{
		get { return _toggleIsOn; }
		set { SetToggleIsOn(value); }
	}

	#region Deactivation/Activation

	void Awake()
	{
		// get references to components
		myButton = GetComponent<Button>();
		myEventTrigger = GetComponent<EventTrigger>();

		// Ignore mouse events if there is no mouse; touch events can be ignored as they do not implement a hover state
		if (TouchManager.AnyMousePresent) {
			// subscribe to PointerEnter and PointerExit triggers
			AddEventTrigger(OnPointerEnter, EventTriggerType.PointerEnter);
			AddEventTrigger(OnPointerExit, EventTriggerType.PointerExit);
			AddEventTrigger(OnPointerEnter, EventTriggerType.Select);
			AddEventTrigger(OnPointerExit, EventTriggerType.Deselect);
		}
		// Snapshots are taken in Awake, so the rest pose is whatever layout the elements have at
		// that moment.
		SetupElements();
	}

	// setup the save locations & materials for the elements of the effect
	public void SetupElements()
	{
		for (int i = 0; i < effectedUIElements.Length; i++) {
			StateEffectedUIElement element = effectedUIElements[i];
			if (element.element != null) {
				element.elementSnapshot = SetupSnapshot(element.element);
				element.elementImage = element.element.GetComponent<Image>();
				if (element.elementImage != null) {
					// Instantiate a new material instead of using a shared material asset
					element.elementMat = new Material(element.elementImage.material);
					// The original material is kept so RestoreOriginalMaterial and Reset can put
					// it back after an effect.
					element.elementInitialMat = element.elementImage.material;
				}
			}
		}
	}

	// Create a snapshot of the rect to use for transformation effects
	public RectSnapshot SetupSnapshot(RectTransform myRect)
	{
		RectSnapshot snapshot = new RectSnapshot();
		// local coords used in case objects are moving around for any reason
		snapshot.position = myRect.localPosition;
		// Rotation is read in local space, matching how Reset writes it back as localRotation.
		snapshot.rotation = myRect.localRotation;
		snapshot.scale = myRect.localScale;
		return snapshot;
	}

	// DOTween Sequence used for continual animation loops
	public Sequence BuildSequence(StateEffect fx)
	{
		Sequence effect = DOTween.Sequence();
		effect.SetEase(fx.effectEase);

		for (int i = 0; i < effectedUIElements.Length; i++) {
			StateEffectedUIElement element = effectedUIElements[i];
			if (element.highlighted != fx && element.pressed != fx && element.disabled != fx && element.toggled != fx) {
				continue;
			}
			switch (fx.effectType) {
				case SEVisual.Scale:
					// Scale targets are snapshot scale plus effectAmount on every axis. Example:
					// snapshot 1 and amount 0.1 give 1.1, not a multiple.
					effect.Insert(0f, element.element.DOScaleX(element.elementSnapshot.scale.x + fx.effectAmount, fx.duration));
					// Scale tweens are inserted at time zero so all three axes run together, while
					// slides are appended one after another.
					effect.Insert(0f, element.element.DOScaleY(element.elementSnapshot.scale.y + fx.effectAmount, fx.duration));
					effect.Insert(0f, element.element.DOScaleZ(element.elementSnapshot.scale.z + fx.effectAmount, fx.duration));
					break;
				case SEVisual.SlideHorizontal:
					effect.Append(element.element.DOLocalMoveX(element.elementSnapshot.position.x + fx.effectAmount, fx.duration));
					break;
				case SEVisual.SlideVertical:
					effect.Append(element.element.DOLocalMoveY(element.elementSnapshot.position.y + fx.effectAmount, fx.duration));
					break;
				case SEVisual.SlideDepth:
					effect.Append(element.element.DOLocalMoveZ(element.elementSnapshot.position.z + fx.effectAmount, fx.duration));
					break;
				case SEVisual.MatFloat:
					if(element.elementImage != null && fx.matSettings.propertyName != string.Empty)
					{
						// The prior value is captured once and then kept on the shared
						// StateEffect, so later activations build on the first reading and not on
						// a half-animated one.
						if(fx.matSettings.priorValue == null) {
							fx.matSettings.priorValue = element.elementMat.GetFloat(fx.matSettings.propertyName);
						}
						element.elementImage.material = element.elementMat;
						float val = fx.matSettings.priorValue.Value + fx.effectAmount;
						effect.Append(element.elementMat.DOFloat(val, fx.matSettings.propertyName, fx.duration));
					}
					break;
				case SEVisual.MatColor:
					if(element.elementImage != null && fx.matSettings.propertyName != string.Empty)
					{
						if(fx.matSettings.priorColor == null) {
							fx.matSettings.priorColor = element.elementMat.GetColor(fx.matSettings.propertyName);
						}
						element.elementImage.material = element.elementMat;
						// This tweens towards targetColor.
						Color val = fx.matSettings.targetColor;
						effect.Append(element.elementMat.DOColor(val, fx.duration));
					}
					break;
				case SEVisual.ImageColor:
					if(element.elementImage != null)
					{
						if(fx.matSettings.priorColor == null) {
							fx.matSettings.priorColor = element.elementImage.color;
						}
						Color val = fx.matSettings.targetColor;
						effect.Append(element.elementImage.DOColor(val, fx.duration));
					}
					break;
			}
		}

		// common to either state
		effect.AppendInterval(fx.loopDelay);
		if (fx.effectMotion == SEMotion.LoopRestart)
		{
			// A loop count of -1 repeats forever; the sequence runs until DeactivateStateEffect
			// pauses it.
			effect.SetLoops(-1, LoopType.Restart);
		}
		else if(fx.effectMotion == SEMotion.LoopYoYo)
		{
			effect.SetLoops(-1, LoopType.Yoyo);
		}

		return effect;
	}

	// these add event triggers through code rather than the inspector tab for 'Trigger' type EventTriggers
	void AddEventTrigger(UnityAction action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent pointerTrigger = new EventTrigger.TriggerEvent();
		pointerTrigger.AddListener((eventData) => { action(); });
		EventTrigger.Entry entry = new EventTrigger.Entry(){
			callback = pointerTrigger,
			eventID = triggerType
		};
		myEventTrigger.triggers.Add(entry);
	}
	void AddEventTrigger(UnityAction<BaseEventData> action, EventTriggerType triggerType)
	{
		EventTrigger.TriggerEvent pointerTrigger = new EventTrigger.TriggerEvent();
		pointerTrigger.AddListener((eventData) => { action(eventData); });
		EventTrigger.Entry entry = new EventTrigger.Entry(){
			callback = pointerTrigger,
			eventID = triggerType
		};
		myEventTrigger.triggers.Add(entry);
	}

	/// <summary>
	/// Multiple classes may want to add a listener to onClick, even if multiple UIButton scripts share a GameObject.
	/// Use these to add/remove handlers in a way that won't break previously subscribed listeners.
	/// </summary>
	public void Subscribe()
	{
		// The counter never rises above one, so the listener is added at most once however often
		// Subscribe is called.
		if (subscribeCount == 0) {
			myButton.onClick.AddListener(PressedEffect);
			subscribeCount++;
		}
	}
	public void UnSubscribe()
	{
		if (subscribeCount > 0) {
			myButton.onClick.RemoveListener(PressedEffect);
			subscribeCount--;
		}
	}


	// called when the UIButton script is enabled (set active in the inspector or from code)
	void OnEnable()
	{
		if (object.ReferenceEquals(myButton, null)) {
			myButton = GetComponent<Button>();
		}

		for (int i = 0; i < effectedUIElements.Length; i++) {
			StateEffectedUIElement resetElement = effectedUIElements[i];
			// Enabling clears the disabled effect that OnDisable applied to each element.
			DeactivateStateEffect(resetElement, resetElement.disabled);

			// play element sound
			if(buttonSounds != null) {
				// The highlighted sound plays once per element, so a button with three elements
				// plays it three times.
				SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>.instance.PlayJukeboxClip(buttonSounds, buttonSounds.highlightedClips);
			}
		}

		Subscribe();

		// Passing false keeps the stored group and re-registers with it after OnDisable removed
		// this button.
		SetToggleGroup(_toggleGroup, false);
	}

	// called when the UIButton script is disabled
	void OnDisable()
	{
		// Return objects to original positions
		if (resetOnDisable) {
			// Reset snaps transforms and materials back before the disabled effect is applied on
			// top.
			Reset();
		}
		for (int i = 0; i < effectedUIElements.Length; i++) {
			StateEffectedUIElement disabledElement = effectedUIElements[i];
			ActivateStateEffect(disabledElement, disabledElement.disabled );

			// play element sound
			if(buttonSounds != null && SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>.exists) {
				SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>.instance.PlayJukeboxClip(buttonSounds, buttonSounds.disabledClips);
			}
		}

		UnSubscribe();

		// Passing null with false unregisters from the group but keeps _toggleGroup, so OnEnable
		// can join it again.
		SetToggleGroup(null, false);
	}

	// Change the toggle group routines are called on. Defined as functions to get isOn and toggleGroup routines called correctly in all conditions
	void SetToggleGroup(UIButtonToggleGroup newGroup, bool setMemberValue)
	{
		// Group membership is only tracked for buttons that act like a toggle.
		if (!actsLikeToggle) {
			return;
		}

		UIButtonToggleGroup oldGroup = _toggleGroup;

		if (_toggleGroup != null) {
			_toggleGroup.UnregisterToggle(this);
		}

		if (setMemberValue)
			_toggleGroup = newGroup;

		if (newGroup != null) {
			newGroup.RegisterToggle(this);
		}

		// A button that is already on tells a newly joined group, so the group can turn off its
		// other members.
		if (newGroup != null && newGroup != oldGroup && toggleIsOn) {
			newGroup.NotifyToggleOn(this);
		}
	}

	// Enable toggle
	void SetToggleIsOn(bool value)
	{
		SetToggleIsOn(value, true);
	}

	// Enable toggle with customizable event invocation
	void SetToggleIsOn(bool value, bool sendCallback)
	{
		if (_toggleIsOn == value) {
			return;
		}

		_toggleIsOn = value;
		if (_toggleGroup != null) {
			// Reads the group state after this button's flag has changed, so it is true when no
			// member is on.
			bool nAvailable = !_toggleGroup.AnyTogglesOn();
			if (_toggleGroup.OnToggleChange != null)
			{
				if (_toggleIsOn) {
					_toggleGroup.OnToggleChange(this);
				} else if(nAvailable) {
					_toggleGroup.OnToggleChange(null);
				}
			}
			// Without allowSwitchOff, turning off the last active toggle is refused and the button
			// is forced back on.
			if (_toggleIsOn || (nAvailable && !_toggleGroup.allowSwitchOff)) {
				_toggleIsOn = true;
				_toggleGroup.NotifyToggleOn(this);
			}
		}

		// The callback gets the final value, which may be true even when false was requested.
		if (sendCallback && onToggleValueChanged != null) {
			onToggleValueChanged(_toggleIsOn);
		}
	}

	public void SetImmediateToggleWithEffects(bool on = true)
	{
		if (on) {
			toggleIsOn = true;
			for (int i = 0; i < effectedUIElements.Length; i++) {
				StateEffectedUIElement toggleElement = effectedUIElements[i];
				ActivateStateEffect(toggleElement, toggleElement.toggled);
			}
		}else {
			toggleIsOn = false;
			for (int i = 0; i < effectedUIElements.Length; i++) {
				StateEffectedUIElement toggleElement = effectedUIElements[i];
				DeactivateStateEffect(toggleElement, toggleElement.toggled);
			}
		}
	}

	public void ConfigureAsToggle(UIButtonToggleGroup group = null)
	{
		actsLikeToggle = true;
		ToggleGroup = group;
	}

#endregion

#region Callbacks

	/// These are not tied to any events on the trigger component, rather they link up to
	/// events defined in the UIButton script to the EventTrigger component at the time of its Awake call.
	public void OnSelect(BaseEventData eventData)
	{
		// "ignore state" sends the effect regardless of interactable state
		HighlightEffect(true);
	}

	public void OnDeselect(BaseEventData eventData)
	{
		UnhighlightEffect(true);
	}

	public void OnPointerEnter(BaseEventData eventData)
	{
		// obey the interactable state this time
		HighlightEffect(false);
	}

	public void OnPointerExit(BaseEventData eventData)
	{
		UnhighlightEffect(false);
	}

	// initiates the effect on highlighting button regardless of reason, then subsequently makes any required callbacks for other events
	public void HighlightEffect(bool ignoreState)
	{
		if (ignoreState || myButton.interactable) {
			for (int i = 0; i < effectedUIElements.Length; i++) {
				StateEffectedUIElement pointerElement = effectedUIElements[i];
				ActivateStateEffect(pointerElement, pointerElement.highlighted);

				// play element sound
				if(buttonSounds != null) {
					SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>.instance.PlayJukeboxClip(buttonSounds, buttonSounds.highlightedClips);
				}
			}
		}
	}

	// initiates the effect on un-highlighting button regardless of reason, then subsequently makes any required callbacks for other events
	public void UnhighlightEffect(bool ignoreState)
	{
		if (ignoreState || myButton.interactable) {
			for (int i = 0; i < effectedUIElements.Length; i++) {
				StateEffectedUIElement exitElement = effectedUIElements[i];
				DeactivateStateEffect(exitElement, exitElement.highlighted);
			}
		}
	}

	// button is clicked, initiates the visual effect
	public void PressedEffect()
	{
		if (actsLikeToggle) {
			ToggledEffect();
		}else if(effectedUIElements.Length == 0) {
			// we don't have any effect sprites, just call back immediately
			ClickComplete.Invoke();
		}else {
			for (int i = 0; i < effectedUIElements.Length; i++) {
				StateEffectedUIElement pressedElement = effectedUIElements[i];

				// run the effect
				if (gameObject.activeInHierarchy) {
					// Only the first element raises ClickComplete, so listeners get one call per
					// click however many elements there are.
					StartCoroutine(ClickFXDelay(pressedElement, pressedElement.pressed.duration, i == 0));
				}

				// The highlight is cleared first so the press effect starts from the rest pose
				// instead of the hover pose.
				DeactivateStateEffect(pressedElement, pressedElement.highlighted);
				ActivateStateEffect(pressedElement, pressedElement.pressed);

				// play element sound
				if(buttonSounds != null) {
					SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>.instance.PlayJukeboxClip(buttonSounds, buttonSounds.pressedClips);
				}
			}
		}
		// Clearing selection stops the button from staying selected and highlighted after a click.
		EventSystem.current.SetSelectedGameObject(null);
	}

	// toggles the state of this UIButton between on and off
	public void ToggledEffect()
	{
		// play element sound
		if(buttonSounds != null) {
			SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>.instance.PlayJukeboxClip(buttonSounds, buttonSounds.pressedClips);
		}

		// if we're set as a hard toggle (only stay on) and we're already on, abort mission
		if (toggleIsOn && _toggleGroup != null && !_toggleGroup.allowSwitchOff) {
			return;
		}

		// if we are in a group, make sure we turn off any that are on
		if (_toggleGroup != null) {
			// Other members lose their toggled visuals here; their flags are cleared by the group
			// when this button reports being on.
			foreach (UIButton currentButton in _toggleGroup.ActiveToggles()) {
				for (int i = 0; i < currentButton.effectedUIElements.Length; i++) {
					StateEffectedUIElement toggleElement = currentButton.effectedUIElements[i]; // use current button version
					currentButton.DeactivateStateEffect(toggleElement, toggleElement.toggled);
				}
			}
		}

		// now update own state

		for (int i = 0; i < effectedUIElements.Length; i++) {
			StateEffectedUIElement toggleElement = effectedUIElements[i];
			if (toggleIsOn) {
				if (_toggleGroup == null || _toggleGroup.allowSwitchOff) {
					DeactivateStateEffect(toggleElement, toggleElement.toggled);
				}
			}else {
				ActivateStateEffect(toggleElement, toggleElement.toggled);
			}
		}
		// Flipping through the property runs the group and callback logic after the visuals are
		// updated.
		toggleIsOn = !toggleIsOn;
	}

	// activates a state effect for highlight, unhighlight, pressed, and disabled events
	public void ActivateStateEffect(StateEffectedUIElement temp, StateEffect fx, float? overrideDuration = null)
	{
		// no effect to play
		if (fx == null || fx.effectType == SEVisual.None) {
			return;
		}

		// A given override duration replaces fx.duration only for the Once effects; loop sequences
		// keep their built timing.
		var dur = overrideDuration != null ? overrideDuration.Value : fx.duration;

		if(fx.effectMotion == SEMotion.Once)
		{
			switch (fx.effectType) {
				case SEVisual.Scale:
					temp.element.DOScaleX(temp.elementSnapshot.scale.x + fx.effectAmount, dur).SetEase(fx.effectEase);
					temp.element.DOScaleY(temp.elementSnapshot.scale.y + fx.effectAmount, dur).SetEase(fx.effectEase);
					temp.element.DOScaleZ(temp.elementSnapshot.scale.z + fx.effectAmount, dur).SetEase(fx.effectEase);
					break;
				case SEVisual.SlideHorizontal:
					temp.element.DOLocalMoveX(temp.elementSnapshot.position.x + fx.effectAmount, dur).SetEase(fx.effectEase);
					break;
				case SEVisual.SlideVertical:
					temp.element.DOLocalMoveY(temp.elementSnapshot.position.y + fx.effectAmount, dur).SetEase(fx.effectEase);
					break;
				case SEVisual.SlideDepth:
					temp.element.DOLocalMoveZ(temp.elementSnapshot.position.z + fx.effectAmount, dur).SetEase(fx.effectEase);
					break;
				case SEVisual.MatFloat:
					if(temp.elementImage != null && fx.matSettings.propertyName != string.Empty)
					{
						if(fx.matSettings.priorValue == null) {
							fx.matSettings.priorValue = temp.elementMat.GetFloat(fx.matSettings.propertyName);
						}
						temp.elementImage.material = temp.elementMat;
						float val = fx.matSettings.priorValue.Value + fx.effectAmount;

						if (gameObject.activeInHierarchy) {
							// Arguments are target then start, so this animates from the prior
							// value up to prior plus effectAmount.
							StartCoroutine(LerpMatFloat(temp.elementMat, fx.matSettings.propertyName, val, fx.matSettings.priorValue.Value, dur));
						}
					}
					break;
				case SEVisual.MatColor:
					if(temp.elementImage != null && fx.matSettings.propertyName != string.Empty)
					{
						if(fx.matSettings.priorColor == null) {
							fx.matSettings.priorColor = temp.elementMat.GetColor(fx.matSettings.propertyName);
						}
						temp.elementImage.material = temp.elementMat;
						Color val = fx.matSettings.targetColor;

						if (gameObject.activeInHierarchy) {
							temp.elementMat.DOColor(val, dur).SetEase(fx.effectEase);
						}
					}
					break;
				case SEVisual.ImageColor:
					if(temp.elementImage != null)
					{
						if(fx.matSettings.priorColor == null) {
							fx.matSettings.priorColor = temp.elementImage.color;
						}
						Color val = fx.matSettings.targetColor;
						temp.elementImage.DOColor(val, dur).SetEase(fx.effectEase);
					}
					break;
				case SEVisual.SpriteSwap:
					if(temp.elementImage != null ) {
						if(fx.matSettings.priorSprite == null) {
							fx.matSettings.priorSprite = temp.elementImage.sprite;
						}
						temp.elementImage.sprite = fx.matSettings.swapSprite;
					}
					break;
			}
		} // only run loops once
		else if(fx.effectMotion == SEMotion.LoopYoYo || fx.effectMotion == SEMotion.LoopRestart) {
			// The sequence is built once and reused, so later changes to fx settings do not reach
			// an existing loop.
			if (fx.effectSequence == null) {
				fx.effectSequence = BuildSequence(fx);
			}
			// Passing true includes the start delay when the sequence restarts.
			fx.effectSequence.Restart(true); // true tells the sequence to start from the beginning
		}
	}

	public IEnumerator ClickFXDelay(StateEffectedUIElement temp, float dur, bool doComplete)
	{
		// Waits for the press animation's duration before releasing it, so the release starts
		// after the press finishes.
		yield return new WaitForSeconds(dur);

		DeactivateStateEffect(temp, temp.pressed);

		if (doComplete) {
			ClickComplete.Invoke();
		}
	}

	// deactivates a the current effect state for  highlight, unhighlight, pressed, and disabled events
	public void DeactivateStateEffect(StateEffectedUIElement temp, StateEffect fx)
	{
		float duration = 0;
		// Uses fx.duration whenever fx is non-null, so a None effect still reads its duration; the
		// enum is read before the null check, so a null fx fails on this line.
		if (fx.effectType != SEVisual.None || fx != null) {
			duration = fx.duration;
		}
		// A looped effect holds a Sequence built only on activation, so there is nothing to pause
		// until ActivateStateEffect has run on the same fx.
		if((fx.effectMotion == SEMotion.LoopYoYo || fx.effectMotion == SEMotion.LoopRestart) && fx.effectSequence != null) {
			fx.effectSequence.Pause();
		}

		switch (fx.effectType) {
			case SEVisual.Scale:
				temp.element.DOScaleX(temp.elementSnapshot.scale.x, duration).SetEase(fx.effectEase);
				temp.element.DOScaleY(temp.elementSnapshot.scale.y, duration).SetEase(fx.effectEase);
				temp.element.DOScaleZ(temp.elementSnapshot.scale.z, duration).SetEase(fx.effectEase);
				break;
			case SEVisual.SlideHorizontal:
				temp.element.DOLocalMoveX(temp.elementSnapshot.position.x, duration).SetEase(fx.effectEase);
				break;
			case SEVisual.SlideVertical:
				temp.element.DOLocalMoveY(temp.elementSnapshot.position.y, duration).SetEase(fx.effectEase);
				break;
			case SEVisual.SlideDepth:
				temp.element.DOLocalMoveZ(temp.elementSnapshot.position.z, duration).SetEase(fx.effectEase);
				break;
			case SEVisual.MatFloat:
				if(temp.elementImage != null && fx.matSettings.propertyName != string.Empty)
				{
					if(fx.matSettings.priorValue == null) {
						fx.matSettings.priorValue = temp.elementMat.GetFloat(fx.matSettings.propertyName);
					}
					float val = fx.matSettings.priorValue.Value;

					if (gameObject.activeInHierarchy) {
						// Runs from the raised value back to the prior value, the reverse of
						// activation. Example: prior 0.2 and amount 0.5 animate 0.7 back to 0.2.
						StartCoroutine(LerpMatFloat(temp.elementMat, fx.matSettings.propertyName, val, val + fx.effectAmount, duration));
						// Hands the image back its original material after the same duration, once
						// the fade on the instanced copy has finished.
						StartCoroutine(RestoreOriginalMaterial(temp, duration));
					}
				}
				break;
			case SEVisual.MatColor:
				if(temp.elementImage != null && fx.matSettings.propertyName != string.Empty)
				{
					if(fx.matSettings.priorColor == null) {
						fx.matSettings.priorColor = temp.elementMat.GetColor(fx.matSettings.propertyName);
					}
					Color val = fx.matSettings.priorColor.Value;

					if (gameObject.activeInHierarchy) {
						temp.elementMat.DOColor(val, duration).SetEase(fx.effectEase);
						StartCoroutine(RestoreOriginalMaterial(temp, duration));
					}
				}
				break;
			case SEVisual.ImageColor:
				if(temp.elementImage != null)
				{
					if(fx.matSettings.priorColor == null) {
						fx.matSettings.priorColor = temp.elementImage.color;
					}
					Color val = fx.matSettings.priorColor.Value;
					temp.elementImage.DOColor(val, fx.duration).SetEase(fx.effectEase);
				}
				break;
			case SEVisual.SpriteSwap:
				if(temp.elementImage != null ) {
					if(fx.matSettings.priorSprite == null) {
						fx.matSettings.priorSprite = temp.elementImage.sprite;
					}
					temp.elementImage.sprite = fx.matSettings.priorSprite;
				}
				break;
		}
	}

	// Need to make special callback due to materials being overwritten
	public IEnumerator RestoreOriginalMaterial(StateEffectedUIElement temp, float delay)
	{
		yield return new WaitForSeconds(delay);

		// Puts back the material that was shared before SetupElements; the instanced copy keeps
		// its animated values.
		temp.elementImage.material = temp.elementInitialMat;
	}

	// Reset to original state, regardless of activated or deactivated state
	public void Reset()
	{
		// Snaps values at once with no tweens, but running tweens or loop sequences are not
		// stopped here.
		for (int i = 0; i < effectedUIElements.Length; i++) {
			StateEffectedUIElement resetElement = effectedUIElements[i];

			if (resetElement.element != null) {
				resetElement.element.localScale = resetElement.elementSnapshot.scale;
				resetElement.element.localPosition = resetElement.elementSnapshot.position;
				resetElement.element.localRotation = resetElement.elementSnapshot.rotation;
			}

			if (resetElement.elementImage != null) {
				resetElement.elementImage.material = resetElement.elementInitialMat;
			}
		}
	}

	public IEnumerator LerpMatFloat(Material mat, string property, float targetValue, float startValue, float dur)
	{
		float progress = 0f;
		float timePassed = 0f;

		// A zero or negative duration skips the loop, so the property keeps its current value
		// instead of jumping to the target.
		while ( timePassed < dur ) {
			timePassed += Time.deltaTime;
			// Progress can go past 1 on the last frame; Mathf.Lerp clamps it, so the final value
			// is the target.
			progress = timePassed / dur;
			float result = Mathf.Lerp(startValue, targetValue, progress);
			mat.SetFloat(property, result);
			yield return null;
		}
	}

	// Pass current jukebox into sound library
	public void PassSoundSet()
	{
		// abort if we don't have any sounds or if a group is not assigned
		if (buttonSounds == null || SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>.instance == null) {
			return;
		}

		// find the right mix group for this sound
		if (buttonSounds.mixGroup == null) {
			// The mix group is looked up once and cached on the shared sound set.
			buttonSounds.mixGroup = SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>.instance.FindMixGroup(buttonSounds.targetGroup);
		}
		SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>.instance.AddSoundSet(buttonSounds);
	}

#endregion

#region Structures

	// Has-a value type for a transform snapshot
	[Serializable]
	public class RectSnapshot
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
	}

	// Has-a taggable transform object
	[Serializable]
	public class StateEffectedUIElement
	{
		// The Tag Object/PO
		[SerializeField] public RectTransform element = null;
		[HideInInspector] public RectSnapshot elementSnapshot = new RectSnapshot();

		// a reference to the image component for certain visual effects
		[HideInInspector] public Image elementImage;
		[HideInInspector] public Material elementMat;
		[HideInInspector] public Material elementInitialMat;

		[Header("State Effects")]
		[SerializeField] public StateEffect highlighted; // these get all the info they need from the StateEffect class below
		[SerializeField] public StateEffect pressed;
		[SerializeField] public StateEffect disabled;
		[SerializeField] public StateEffect toggled;

	}

	// 'once', 'yoyo', and 'restart' are self-explanatory
	public enum SEMotion{
		Once,
		LoopRestart,
		LoopYoYo
	}

	// selects what kind of effect the element will have
	public enum SEVisual{
		None,
		Scale,
		SlideHorizontal,
		SlideVertical,
		SlideDepth,
		MatFloat,
		MatColor,
		ImageColor,
		SpriteSwap,
	}

	// contains the data for how visualize the button on events
	[Serializable]
	public class StateEffect
	{
		[SerializeField] public SEVisual effectType;
		[SerializeField] public SEMotion effectMotion;
		[SerializeField] public Ease effectEase = Ease.InOutCubic;
		[HideInInspector] public Sequence effectSequence;
		[SerializeField] public float effectAmount; // how much to move the object by in the direction specified (sign defines if it's positive or negative)
		[SerializeField] public float duration;
		[SerializeField] public float loopDelay; // for looped animations, delay between runs

		[SerializeField] [Tooltip("Optional settings for material effects")] public StateEffectMaterialSettings matSettings;
	}

	[Serializable]
	public class StateEffectMaterialSettings
	{
		[SerializeField] public string propertyName;
		/// <summary>
		/// These nullable fields mean not yet captured; the first activation or deactivation fills
		/// them in.
		/// </summary>
		[HideInInspector] public float? priorValue = null;
		[SerializeField] public Color targetColor;
		[HideInInspector] public Color? priorColor = null;
		[HideInInspector] public Sprite priorSprite = null;
		[SerializeField] public Sprite swapSprite = null;
	}
#endregion
}
