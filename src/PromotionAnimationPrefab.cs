/*
 * Runs a promotion reveal as chained DOTween sequences. StartPromotionAnimation records the
 * panel's world position, then fades the panel in while moving it down. It then calls
 * StartAnimation, which drains the item's progress bar with a shake and a countdown of totalCount
 * while the bling container fades in. At 1.3 seconds StartBlingAnimation shows the rarity
 * container, hides the progress bar, fades the bling out, and adds a star unless unlockCouncil is
 * set. ResetLayout and ResetStats put the panel and counters back so the sequence can run again.
 */
using System;
using DG.Tweening;
using UI.FloatyText;
using UnityEngine;


/// <summary>
/// Play the rarity animation of a promoted/unlocked survivor, or the upgrade animation of an upgraded survivor.
/// </summary>
public class PromotionAnimationPrefab : MonoBehaviour
{
	public ItemDisplay itemPrefab;
	public Vector3 standardScale = new Vector3(1,1,1);
	public Vector3 defaultPosition;
	public CanvasGroup rarityContainer;
	public RectTransform[] rarityIcons;
	public int rarityInt = 0;
	public int totalCount = 0;
	public RectTransform wholePanelContainer;
	public CanvasGroup blingContainer;

	public RectTransform floatingTxtPosition;


	private bool _unlockCouncil;
	/// <summary>
	/// Assigning this also switches views: true shows the rarity container and hides the progress
	/// bar and quantity group, false does the reverse. The setter writes to itemPrefab, so
	/// itemPrefab must be assigned before this is set.
	/// </summary>
	public bool unlockCouncil
	{
		get
		{
			return _unlockCouncil;
		}
		set
		{
			_unlockCouncil = value;
			if (rarityContainer != null)
			{
				rarityContainer.gameObject.SetActive(_unlockCouncil);
			}
			itemPrefab.progressBar.gameObject.SetActive(!_unlockCouncil);
			itemPrefab.quantityGroup.gameObject.SetActive(!_unlockCouncil);
		}
	}


	public void ResetStats()
	{
		SetRarityNum(0);
		totalCount = 0;
	}
	public void ResetLayout()
	{
		RectTransform panelR = gameObject.GetComponent<RectTransform>();
		// defaultPosition is captured by StartPromotionAnimation; before that first run it holds
		// whatever value is serialized.
		panelR.position = new Vector3(defaultPosition.x, defaultPosition.y, defaultPosition.z);
		panelR.localScale = standardScale;
		// Assigning false hides rarityContainer through the setter, but it is shown again at the
		// end of this method, so the lasting effect is that the progress bar and quantity group
		// become visible.
		unlockCouncil = false;
		
		CanvasGroup panelC = gameObject.GetComponent<CanvasGroup>();
		// Zero alpha gives the fade in StartPromotionAnimation an invisible starting point.
		panelC.alpha = 0;
		itemPrefab.gameObject.SetActive(true);

		if (itemPrefab.progressBar.materialFill != null)
		{
			// Restores the X scale that StartAnimation drains to 0.
			itemPrefab.progressBar.materialFill.gameObject.GetComponent<RectTransform>().localScale = standardScale;
		}
		
		
		itemPrefab.quantityGroup.gameObject.SetActive(true);
		itemPrefab.quantityTxt.text = string.Empty;

		if (rarityContainer != null)
		{
			rarityContainer.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Fades the panel in, then starts the progress bar animation
	/// </summary>
	public void StartPromotionAnimation()
	{
		RectTransform panelR = gameObject.GetComponent<RectTransform>();
		// Recorded before the move below so ResetLayout can return the panel to where it started.
		defaultPosition = new Vector3(panelR.position.x, panelR.position.y, panelR.position.z);
		
		CanvasGroup panelC = gameObject.GetComponent<CanvasGroup>();
		RectTransform panel = gameObject.GetComponent<RectTransform>();
		
		Sequence anim = DOTween.Sequence();
		anim.Append(panelC.DOFade(1, 0.8f));
		// Join runs this in parallel with the fade; DOLocalMoveY targets a local Y of -100 rather
		// than moving by 100.
		anim.Join(panel.DOLocalMoveY(-100, 0.8f));
		// Fires only after both 0.8 s tweens finish.
		anim.AppendCallback(() => {StartAnimation();});
		
		anim.Play();
	}
	/// <summary>
	/// 1: progress bar drains with numbers animation while shaking
	/// 2: bling fades in
	/// 3: bling animation starts
	/// </summary>
	public void StartAnimation()
	{
		// The bar is shown as full, and the visible drain comes from scaling the fill's X to 0
		// below rather than from changing the fill value.
		itemPrefab.progressBar.materialFill.SetFill(1);

		
		itemPrefab.CountDownTextAnimation(totalCount, true);
		
		Sequence anim = DOTween.Sequence();
		anim.Append(itemPrefab.transform.DOShakePosition(1.5f, 10, 10, 190, false, false));//progress bar shake
		// Join starts the 1.5 s shake, the 1.5 s drain and the 0.8 s bling fade together at time
		// 0.
		anim.Join(itemPrefab.progressBar.materialFill.gameObject.transform.DOScaleX(0.0f, 1.5f));

		anim.Join(blingContainer.DOFade(0.95f, 0.8f));
		// At 1.3 s, which is 0.2 s before the drain ends, control moves on to the bling stage.
		anim.InsertCallback(1.3f, ()=>
		{ 
			StartBlingAnimation();
		});
		anim.Play();
	}

	public void StartBlingAnimation()
	{
		Sequence anim = DOTween.Sequence();
		
		if (rarityContainer != null)
		{
			anim.AppendCallback(()=>
			{
				rarityContainer.gameObject.SetActive(true);
			});
			
		}
		
		anim.InsertCallback(0.2f, ()=>
		{
			itemPrefab.progressBar.gameObject.SetActive(false);
		});
		
		// Append puts the 0.3 s fade after what is already in the sequence, so the bling fades out
		// after the rarity container is shown.
		anim.Append(blingContainer.DOFade(0, 0.3f));
		
		anim.InsertCallback(0.2f, ()=>
		{
			// unlockCouncil is read when the callback fires, not when it is scheduled.
			if (!unlockCouncil)
			{
				AddOneMoreStar();
			}
			FloatItemTxt();
		});
		
		anim.Play();
	}
	

	public void FloatItemTxt()
	{
		string headerTxt = "Council Promoted!";
		if (unlockCouncil)
		{
			headerTxt = "Council Unlocked!";
		}
		SingletonMonoBehaviour<FloatyTextManager, DontCreateOnRequest>.instance.ShowUIText(new FloatyTextData(headerTxt,
			(Vector3) this.transform.position, 0,
			new Vector3(0, 20, 0), TextStylerTWD.StyleType.LargeBody,
			new IFloatyTextEffect[]
			{
				new FloatyTextScaleEffect(Vector3.one, new Vector3(2, 2, 2)),
				new FloatyTextColorEffect(Color.white, new Color(1, 1, 1, 0))
			}));
	}
	
	

	public void AddOneMoreStar()
	{
		// Shows the icon after the current rarity, for example rarityInt 2 (three stars) reveals
		// rarityIcons[3]. rarityInt itself is not changed here.
		if (rarityInt < 6)
		{
			RectTransform rarityIconR = rarityIcons[rarityInt+1];
			rarityIconR.gameObject.SetActive(true);
			float scaleUpTime = 0.3f;

			CanvasGroup rarityIconC = rarityIconR.gameObject.GetComponent<CanvasGroup>();
			// The icon starts at 100x scale and shrinks to standardScale over 0.3 s, and only then
			// does the whole panel container shake.
			rarityIconR.localScale = new Vector3(100,100,100);
			rarityIconC.alpha = 1;
			Sequence anim = DOTween.Sequence();
			anim.Append(rarityIconR.DOScale(standardScale, scaleUpTime));
			anim.Append(wholePanelContainer.DOShakePosition(1.5f, 10, 10, 90, false, false));
			anim.AppendCallback(() =>
			{
			});
		}
	}

	/// <summary>
	/// Shows the stars up to the given rarity and hides the rest.
	/// rarityInt is rarityNum - 1.
	/// </summary>
	/// <param name="rarityNum"></param>
	public void SetRarityNum(int rarityNum)
	{
		// Example: rarityNum 3 gives rarityInt 2, so icons 0 to 2 are shown at alpha 1 and the
		// rest are hidden. ResetStats passes 0, giving -1, which hides every icon. Above 6, the
		// icons keep their current state.
		rarityInt = (rarityNum-1);
		
		if (rarityInt <= 5)
		{
			for (int currentStarsInt = 0; currentStarsInt < rarityIcons.Length; currentStarsInt++)
			{
				RectTransform icon = rarityIcons[currentStarsInt];
				CanvasGroup iconC = icon.gameObject.GetComponent<CanvasGroup>();

				// Convert.ToSingle turns the bool into 1 or 0.
				iconC.alpha = Convert.ToSingle((currentStarsInt <= rarityInt));
				iconC.gameObject.SetActive((currentStarsInt <= rarityInt));
			}
		}
	}

	public void EnableExitPanel()
	{
		ExcitingPanel exitingPanel = UIMgr.Instance.FindPanel<ExcitingPanel>();
		exitingPanel.EscapeButton.gameObject.SetActive(true);
	}
}
