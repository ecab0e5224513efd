/*
 * Wraps a Button so that a click either runs a caller's action directly or first plays a purchase
 * sound and starts a purchase for the shown costs plus any associated costs. Awake registers
 * OnClickWrapper once, and the Set overloads or SetOnClick supply the costs and action it uses
 * later. The nested Configurer gathers the same arguments step by step and passes them to Set when
 * Go is called.
 */
using System;
using System.Collections.Generic;
using TMPro;
using ServerData.Commerce;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BuyButton : CostsDisplay 
{
    public TextMeshProUGUI actionTxt;
    public AudioClip purchaseSound;
    [Validation.Required(1, "Buy button missing button reference", true, false)]
    [SerializeField] private Button btn;

    /// <summary>
    /// Action run on click, or handed to the purchase flow as its completion callback; it stays
    /// null until a non-null action is given.
    /// </summary>
    UnityEngine.Events.UnityAction _onClick;
    /// <summary>
    /// When true, a click skips the sound and the purchase flow and calls _onClick directly.
    /// </summary>
    bool _suppressOffer;
    /// <summary>
    /// Extra costs charged in the purchase but not drawn as cost items.
    /// </summary>
    IList<ICommerceCost> _associatedCosts;

    public void Awake() {
        if (null == btn) {
            btn = GetComponent<Button>();
        }

        // The listener is added once here rather than in SetOnClick, so reconfiguring the button
        // never stacks handlers.
        btn.onClick.AddListener(OnClickWrapper);
    }

    void OnDestroy() {
        btn.onClick.RemoveListener(OnClickWrapper);
    }

    /// <summary>
    /// Calls SetOnClick without suppressOffer, so any non-null onClick here resets suppression to
    /// false.
    /// </summary>
    public void Set(IList<ICommerceCost> costs = null, bool emphasizeDeficit = false, UnityEngine.Events.UnityAction onClick = null, IList<ICommerceCost> associatedCosts = null) {
        base.Set(costs, emphasizeDeficit);
        SetOnClick(onClick);
        _associatedCosts = associatedCosts;
    }
    
    public void Set(string actionStr, IList<ICommerceCost> costs = null, bool emphasizeDeficit = false, UnityEngine.Events.UnityAction onClick = null, IList<ICommerceCost> associatedCosts = null) 
    {
        actionTxt.text = actionStr;
        
        Set(costs, emphasizeDeficit, onClick, associatedCosts);
    }

    public void SetOnClick(UnityEngine.Events.UnityAction onClick, bool suppressOffer = false) {
        // A null action leaves the earlier action and suppression flag in place instead of
        // clearing them.
        if (onClick == null) { return; }

        if (null == btn) {
            btn = GetComponent<Button>();
        }
        _onClick = onClick;
        _suppressOffer = suppressOffer;
    }

    void OnClickWrapper() {
        if (_onClick == null) { return; }

        if (_suppressOffer) {
            _onClick();
        } else {
            UISoundMgr.PlayClip(purchaseSound);
            // Builds a new list from the displayed costs followed by the associated costs; for
            // example, one shown cost and two associated costs give three purchase costs.
            List<ICommerceCost> costs = new List<ICommerceCost>();
            if (_costs != null) { costs.AddRange(_costs); }
            if (_associatedCosts != null) { costs.AddRange(_associatedCosts); }
            UI.Commerce.CommercePurchaseUtility.StartPurchase(Character.Instance, costs, _onClick, String.Empty);
        }
    }

    public bool interactable {
        get { return btn.interactable; }
        set { btn.interactable = value; }
    }

    /// <summary>
    /// Fluent builder: each method stores one value and returns itself, and nothing reaches the
    /// button until Go.
    /// </summary>
    public class Configurer
    {
        BuyButton _button;

        string _action;
        IList<ICommerceCost> _cost;
        IList<ICommerceCost> _associatedCosts;
        bool _emphasizeDeficit;
        UnityEngine.Events.UnityAction _onClick;

        public Configurer(BuyButton button)
        {
            _button = button;
        }

        public Configurer Action(LanguageManager.Key action)
        {
            _action = action.Resolved;
            return this;
        }

        public Configurer Action(string action)
        {
            _action = action;
            return this;
        }

        public Configurer Costs(IList<ICommerceCost> cost)
        {
            _cost = cost;
            return this;
        }

        public Configurer Costs(ICommerceCost cost)
        {
            // Wraps the single cost in a one-element array so it fits the list form Set expects.
            _cost = new ICommerceCost[] { cost };
            return this;
        }

        public Configurer AssociatedCosts(IList<ICommerceCost> associatedCosts)
        {
            _associatedCosts = associatedCosts;
            return this;
        }

        public Configurer EmphasizeDeficit()
        {
            _emphasizeDeficit = true;
            return this;
        }

        public Configurer OnClick(UnityEngine.Events.UnityAction onClick)
        {
            _onClick = onClick;
            return this;
        }

        public void Go()
        {
            _button.Set(_action, _cost, _emphasizeDeficit, _onClick, _associatedCosts);
        }
    }

    public Configurer Configure() {
        return new Configurer(this);
    }
}
