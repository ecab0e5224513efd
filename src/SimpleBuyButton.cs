/*
 * Button that either runs a supplied action directly or starts the commerce purchase flow with
 * stored costs. Awake attaches the click wrapper once. Set can then be called any number of times
 * to swap the costs, the action and the bypass flag.
 */
using ServerData.Commerce;
using UI.Commerce;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SimpleBuyButton : MonoBehaviour
{
    public AudioClip PurchaseSound;
    private Button Button;
    private UnityAction _onClick;

    private bool _suppressOffer;
    private IList<ICommerceCost> _costs;

    public void Awake()
    {
        if (Button == null)
        {
            Button = GetComponent<Button>();
        }

        // A single listener reads the current fields at click time, so later Set calls need no
        // re-wiring; OnDestroy removes it.
        Button.onClick.AddListener(OnClickWrapper);
    }

    private void OnDestroy()
    {
        Button.onClick.RemoveListener(OnClickWrapper);
    }

    public void Set(IList<ICommerceCost> costs, UnityAction onClick, bool supressOffer = false)
    {
        _costs = costs;
        _onClick = onClick;
        _suppressOffer = supressOffer;
    }

    private void OnClickWrapper()
    {
        // Until Set provides an action, clicks do nothing.
        if (_onClick == null)
        {
            return;
        }

        // Suppressing the offer skips the purchase sound and the purchase flow and runs the action
        // straight away.
        if(_suppressOffer)
        {
            _onClick();
        }
        else
        {
            UISoundMgr.PlayClip(PurchaseSound);
            CommercePurchaseUtility.StartPurchase(Character.Instance, _costs, _onClick);
        }
    }

	/// <summary>
	/// Forwards to the cached Button, which is assigned in Awake, so this is only usable after
	/// Awake has run.
	/// </summary>
	public bool interactable 
	{
		set
		{ 
			this.Button.interactable = value;
		}

		get
		{
			return this.Button.interactable;
		}
	}
}
