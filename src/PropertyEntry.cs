using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;


/// <summary>
/// Holds a float property's starting value and a list of modifiers, and rebuilds the property from
/// scratch on every Refresh so modifiers can be added and removed in any order.
/// </summary>
public class PropertyEntry
{
	public enum EvalMode
	{
		Cumulative,
		Greatest,
		Least,
	}

	public PropertyEntry.EvalMode evalMode;

	// Initial value of the property.
	public float initialValue { get; private set; }
	public DOGetter<float> getter { get; private set; }

	// Setter. One setter for each property modified.
	private DOSetter<float> setter;

	// List of Modifiers that can modify our property.
	private List<Modifier> modifiers = new List<Modifier>();

	/// <summary>
	/// Each modifier calls owner.Refresh() whenever its mode or value changes, so a tween driving
	/// modifierValue rewrites the property every frame.
	/// </summary>
	public class Modifier
	{
		public enum Mode 
		{ 
			Add,
			Multiply
		}

		// Apply what transformation to our property.
		private Mode _mode = Mode.Add;
		public Mode mode 
		{
			get { return _mode; }
			set { _mode = value; owner.Refresh(); }
		}

		float _modifierValue = 0;
		public float modifierValue 
		{
			get { return _modifierValue; }
			set { _modifierValue = value; owner.Refresh(); }
		}

		private PropertyEntry owner;

		private Modifier() { }

		public Modifier( PropertyEntry o, Mode m = Mode.Add, float val = 0 )
		{
			owner = o;
			_mode = m;
			// Goes through the property setter, so constructing a modifier already triggers a
			// Refresh of its owner.
			modifierValue = val;
		}

		public void EvaluateCumulative(ref float val)
		{
			if (mode == Mode.Add)
			{
				val += modifierValue;
			}
			else if (mode == Mode.Multiply)
			{
				val *= modifierValue;
			}
		}

		/// <summary>
		/// Greatest and Least ignore Mode, so a Multiply modifier under these eval modes acts as a
		/// plain candidate value.
		/// </summary>
		public void EvaluateGreatest(ref float val)
		{
			if( _modifierValue > val )
			{
				val = _modifierValue;
			}
		}

		public void EvaluateLeast(ref float val)
		{
			if (_modifierValue < val)
			{
				val = _modifierValue;
			}
		}
	}

	private PropertyEntry() { }

	// Constructor with information we need.
	public PropertyEntry(DOGetter<float> g, DOSetter<float> s, EvalMode eval)
	{
		// The current value is captured once, so anything written to the property outside the
		// modifiers is overwritten on the next Refresh.
		initialValue = g();
		getter = g;
		setter = s;
		evalMode = eval;
	}

	// Recalculate and set the property.
	public void Refresh()
	{
		// Starts from initialValue, not the live value, so removing every modifier restores the
		// original property.
		float v = initialValue;

		if( evalMode == EvalMode.Cumulative )
		{
			for (int i = 0; i < modifiers.Count; ++i)
			{
				modifiers[i].EvaluateCumulative(ref v);
			}
		}
		else if ( evalMode == EvalMode.Greatest )
		{
			for (int i = 0; i < modifiers.Count; ++i)
			{
				modifiers[i].EvaluateGreatest(ref v);
			}
		}
		else if ( evalMode == EvalMode.Least )
		{
			for (int i = 0; i < modifiers.Count; ++i)
			{
				modifiers[i].EvaluateLeast(ref v);
			}
		}

		setter(v);
	}

	// Add a new modifier.
	public Modifier AddModifier(Modifier.Mode mode, float initValue)
	{
		Modifier m = new Modifier(this, mode, initValue);

		// Add modifiers go to the front and Multiply to the back, so in Cumulative mode all
		// additions apply before multiplications: initial 2, +1 and x3 gives (2+1)*3 = 9 whatever
		// order they were added in.
		if (mode == Modifier.Mode.Add)
		{
			modifiers.Insert(0, m);
		}
		else
		{
			modifiers.Add(m);
		}
		return m;
	}

	public void RemoveModifier(Modifier m)
	{
		// Removal does not call Refresh, so the property keeps its last computed value until
		// another modifier changes.
		modifiers.Remove(m);
	}
}


public class PropertyModifierTweener
{
	private PropertyEntry entry;
	private DG.Tweening.Tweener tween;

	// Constructor. Find the target property entry (create if not already exists).
	// One property entry manages multiple PropertyModifiers.
	public PropertyModifierTweener(MonoBehaviour target, string propName, DG.Tweening.Core.DOGetter<float> g, DG.Tweening.Core.DOSetter<float> s, PropertyEntry.EvalMode evalMode )
	{
		PropertyModifier pm = target.FindOrCreate<PropertyModifier>();
		entry = pm.FindOrCreate(propName, g, s, evalMode);
	}

	// Clear out reference to the property entry and tweens.
	private void Clear(PropertyEntry.Modifier mod)
	{
		if (entry != null)
		{
			entry.RemoveModifier(mod);
		}

		entry = null;
		tween = null;
	}

	// Punch (Tween) a value, to modify a property.
	public static void Punch(MonoBehaviour target, string propName, 
							DOGetter<float> g, DOSetter<float> s, PropertyEntry.EvalMode evalMode,
							float value, float fadeTime, Ease ease = Ease.Linear)
	{
		PropertyModifierTweener modifier = new PropertyModifierTweener(target, propName, g, s, evalMode);
		modifier.Punch(value, fadeTime, ease);
	}

	public static void InOut(MonoBehaviour target, string propName,
							DOGetter<float> g, DOSetter<float> s, PropertyEntry.EvalMode evalMode,
							float value, float inTime, float outTime,
							Ease easeIn = Ease.Linear, Ease easeOut = Ease.Linear,
							PropertyEntry.Modifier.Mode mode = PropertyEntry.Modifier.Mode.Add )
	{
		PropertyModifierTweener modifier = new PropertyModifierTweener(target, propName, g, s, evalMode);
		modifier.InOut(value, inTime, outTime, easeIn, easeOut, mode);
	}

	public void InOut(float value, float inTime, float outTime,
							Ease easeIn = Ease.Linear, Ease easeOut = Ease.Linear,
							PropertyEntry.Modifier.Mode mode = PropertyEntry.Modifier.Mode.Add )
	{
		// The resting value is the identity for the mode (0 for Add, 1 for Multiply), so the
		// modifier has no effect at the start and end of the sequence.
		float outVal = (mode == PropertyEntry.Modifier.Mode.Add) ? 0.0f : 1.0f;

		PropertyEntry.Modifier modifier = entry.AddModifier(mode, outVal);

		Sequence s = DG.Tweening.DOTween.Sequence();
		s.Append( DOTween.To(() => modifier.modifierValue, x => modifier.modifierValue = x, value, inTime).SetEase(easeIn) );
		s.Append( DOTween.To(() => modifier.modifierValue, x => modifier.modifierValue = x, outVal, outTime).SetEase(easeOut) );

		// Release this structure.
		s.OnComplete( () => { Clear(modifier); } ).OnKill( () => { Clear(modifier); } );

		s.Play();
	}

	public void Punch(float value, float fadeTime, Ease ease = Ease.Linear)
	{
		// Get the current value.
		// Note we cannot assume the value of getter =  initialValue + accumulation of all mods.
		// we ask the entry to evaluate what the current value is. :)
		float v = entry.getter();

		// There are two factors to consider: the Eval type, and whether or not we wanted to override the "max" or "min"
		// value if applicable. For example, a fade mod that wants the get the value to 0.3 should be able to punch
		// the value from 0.9 to 0.3 since the fade modifier must override the Greatest eval type in this case.
		if ( (entry.evalMode == PropertyEntry.EvalMode.Cumulative) ||
			 (entry.evalMode == PropertyEntry.EvalMode.Greatest && v < value) ||
			 (entry.evalMode == PropertyEntry.EvalMode.Least && v > value) )
		{
			// In Cumulative mode earlier punches keep running and stack; in the other modes the
			// previous punch is killed first, so only one punch is in effect.
			if( tween != null && entry.evalMode != PropertyEntry.EvalMode.Cumulative )
			{
				tween.Kill();	
			}

			PropertyEntry.Modifier modifier = entry.AddModifier( PropertyEntry.Modifier.Mode.Add, value );

			// Punch (tween) out the new value! Tween it back to the target value.
			tween = DOTween.To(() => modifier.modifierValue, x => modifier.modifierValue = x, (entry.evalMode == PropertyEntry.EvalMode.Cumulative) ? 0.0f : entry.initialValue, fadeTime).SetEase(ease).OnComplete( () => { Clear(modifier); } ).OnKill( () => { Clear(modifier); } );
		}
	}

}
