/*
 * Keeps an integer amount that the minus and plus buttons move one step at a time, on a short
 * press or on each long-press tick. Setting Amount refreshes its label and raises AmountChanged
 * with the new value.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AmountControl : MonoBehaviour
{
	public LongPressEventTrigger minusBtn;
	public LongPressEventTrigger addBtn;
	public TMPro.TextMeshProUGUI amountTxt;
	public TMPro.TextMeshProUGUI maxAmountTxt;
		
	public int MinAmount = 1;

	private int _maxAmount = 0;
	public int MaxAmount
	{
		get
		{
			return _maxAmount;
		}
		set
		{
			_maxAmount = value;
			if (maxAmountTxt != null)
			{
				maxAmountTxt.text = _maxAmount.ToString();
			}
		}
	}

	private int _amount = 1;
	public int Amount
	{
		get
		{
			return _amount;
		}
		set
		{
			// The setter does not clamp. Only the two button handlers keep the value within
			// MinAmount and MaxAmount.
			_amount = value;
			
			if (amountTxt != null)
			{
				amountTxt.text = _amount.ToString();
			}
			
			if (AmountChanged != null)
			{
				AmountChanged(_amount);
			}
		}
	}

	public Action<int> AmountChanged;

	void Start()
	{
        minusBtn.onShortPress.AddListener(SubtractFromAmount);
        minusBtn.longPressTicker.onEachLongPressTick.AddListener(SubtractFromAmount);

        addBtn.onShortPress.AddListener(AddToAmount);
        addBtn.longPressTicker.onEachLongPressTick.AddListener(AddToAmount);
	}
	
	void SubtractFromAmount()
	{
		// With MinAmount 1 and an amount of 1, minus does nothing.
		if (_amount > MinAmount)
		{
            Amount--;
        }
	}

	void AddToAmount()
	{
		// MaxAmount starts at 0, so plus never raises the amount until MaxAmount is set.
		if (_amount < MaxAmount)
		{
            Amount++;
        }
	}
}
