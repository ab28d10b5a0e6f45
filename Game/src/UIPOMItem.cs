/*
 * Shows one promotional purchase offer: a price, an owned/required progress bar, a multiplier
 * label and colors from a POMItemUIDataSO. Setup hides the item when the owned count already meets
 * the requirement; otherwise it fills the widgets and creates optional content. RefreshData
 * compares the last shown count with the current owned count and then either snaps the bar,
 * animates the increase in AddCompletionBarAmountCoroutine, or raises OnAnimationEnded at once.
 * The coroutine ends with a completion sequence that marks the item not visible, or with a fade
 * and particle sweep, and then raises OnAnimationEnded. OnDisable finishes an interrupted run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPOMItem : MonoBehaviour
{
	[Header("Components")]
	public GameObject root;

	public CanvasGroup canvasGroup;

	public Image background;

	public Image background2;

	public Image gradient;

	public Image topGradient;

	public Image insideGradient;

	public Image stroke;

	public Image blackStroke;

	public Image insideStroke;

	public Image bottomStroke;

	public Image priceUnderLine;

	public Image progressBar;

	public Text priceText;

	public Text progessBarValue;

	public Animation progressBarValueAnimation;

	public ParticleSystem stars;

	public Image[] deactivatedImgs;

	[Header("Multiplier")]
	public Text multiplierValue;

	public Text multiplierText;

	[Header("Container")]
	public RectTransform container;

	[Header("SpecialEffects")]
	public Animation completedAnimation;

	public ParticleSystem disappearingParticles;

	public ParticleSystem glimpseParticles;

	public Transform lowerBound;

	public Transform upperBound;

	public Image glowImage;

	public AnimationCurve fadeCurve;

	/// <summary>
	/// Optional styling; when it is null, SetupUI and the completion tinting are skipped.
	/// </summary>
	private POMItemUIDataSO uiData;

	private PromoItem itemData;

	private bool isVisible;

	/// <summary>
	/// True while AddCompletionBarAmountCoroutine runs; OnDisable uses it to finish an interrupted
	/// animation.
	/// </summary>
	private bool isProgressAnimating;

	/// <summary>
	/// Raised with null args when an animated refresh ends, when there is nothing to animate, or
	/// when OnDisable cuts a run short; RefreshData(false) never raises it.
	/// </summary>
	public event EventHandler OnAnimationEnded;

	/// <summary>
	/// Holds the owned count currently shown. RefreshData sets it to the target as soon as an
	/// animation starts, so a repeated refresh does not animate the same increase twice.
	/// </summary>
	private int progessBarLastValue
	{
		get;
		set;
	}

	/// <summary>
	/// Each entry in deactivatedImgs needs an Animation component, which is played after the image
	/// is shown.
	/// </summary>
	public void OnDeactivate()
	{
		Image[] array = deactivatedImgs;
		foreach (Image obj in array)
		{
			obj.gameObject.SetActive(value: true);
			obj.GetComponent<Animation>().Play();
		}
		stars.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Disabling stops the coroutine, so an interrupted run is finished here: the bar shows the
	/// target, alpha returns to 1, the item is marked hidden if the requirement is met, and
	/// OnAnimationEnded fires.
	/// </summary>
	public void OnDisable()
	{
		GameUtils.Reset(progressBarValueAnimation);
		progressBarValueAnimation.Stop();
		StopAllCoroutines();
		if (isProgressAnimating && itemData != null)
		{
			isProgressAnimating = false;
			// progessBarLastValue already holds the target owned count, stored by RefreshData when
			// the coroutine started.
			SetupCompletionBar(progessBarLastValue, itemData.NumRequiredItems);
			canvasGroup.alpha = 1f;
			if (progessBarLastValue >= itemData.NumRequiredItems)
			{
				isVisible = false;
			}
			if (this.OnAnimationEnded != null)
			{
				this.OnAnimationEnded(this, null);
			}
		}
	}

	public void OnResize()
	{
		// Both emitter boxes get this item's RectTransform width; box is a Vector3 copy, so it is
		// edited and then assigned back.
		ParticleSystem.ShapeModule shape = disappearingParticles.shape;
		Vector3 box = shape.box;
		box.x = ((RectTransform)base.transform).sizeDelta.x;
		shape.box = box;
		shape = glimpseParticles.shape;
		box = shape.box;
		box.x = ((RectTransform)base.transform).sizeDelta.x;
		shape.box = box;
	}

	public void Setup(PromoItem promoItem, POMItemUIDataSO uiDataSO, RectTransform contentPrefab)
	{
		itemData = promoItem;
		// Example: with 3 owned of 3 required, the root is hidden and the method returns before
		// price, bar, multiplier and content are set, and uiData is not updated by this call.
		if (itemData.NumOwnedItems >= itemData.NumRequiredItems)
		{
			root.SetActive(value: false);
			isVisible = false;
			return;
		}
		isVisible = true;
		root.SetActive(value: true);
		SetupPrice(SoccerInApps.Instance.GetPriceString(itemData.ProductId));
		SetupCompletionBar(itemData.NumOwnedItems, itemData.NumRequiredItems);
		SetupMultiplier(promoItem.MultiplierValue);
		uiData = uiDataSO;
		SetupUI();
		SetupContent(contentPrefab);
	}

	public void RefreshPrice()
	{
		if (itemData != null && !string.IsNullOrEmpty(itemData.ProductId))
		{
			SetupPrice(SoccerInApps.Instance.GetPriceString(itemData.ProductId));
		}
	}

	public void RefreshData(bool animate = true)
	{
		if (!isVisible)
		{
			if (animate && this.OnAnimationEnded != null)
			{
				this.OnAnimationEnded(this, null);
			}
		}
		else if (!animate)
		{
			SetupCompletionBar(itemData.NumOwnedItems, itemData.NumRequiredItems);
		}
		else if (progessBarLastValue < itemData.NumOwnedItems)
		{
			isProgressAnimating = true;
			StartCoroutine(AddCompletionBarAmountCoroutine(progessBarLastValue, itemData.NumOwnedItems - progessBarLastValue, itemData.NumRequiredItems));
			progessBarLastValue = itemData.NumOwnedItems;
		}
		else if (this.OnAnimationEnded != null)
		{
			this.OnAnimationEnded(this, null);
		}
	}

	private void SetupUI()
	{
		// When uiData is null, the prefab's own colors stay; otherwise both texts need an Outline
		// component.
		if (!(uiData == null))
		{
			background.color = uiData.backgroundColor;
			background2.color = uiData.backgroundColor2;
			gradient.color = uiData.gradientColor;
			topGradient.color = uiData.gradientColor;
			insideGradient.color = uiData.insideGradientColor;
			stroke.color = uiData.strokeColor;
			blackStroke.color = uiData.blackStrokeColor;
			insideStroke.color = uiData.insideStrokeColor;
			bottomStroke.color = uiData.bottomStrokeColor;
			priceUnderLine.color = uiData.priceUnderlineColor;
			progressBar.color = uiData.progressBarColor;
			priceText.color = uiData.textsColor;
			progessBarValue.color = uiData.textsColor;
			((Shadow)priceText.GetComponent<Outline>()).effectColor = uiData.outlinesColor;
			((Shadow)progessBarValue.GetComponent<Outline>()).effectColor = uiData.outlinesColor;
		}
	}

	private void SetupCompletionBar(int value, int totalQuantity)
	{
		GameUtils.Reset(progressBarValueAnimation);
		progressBarValueAnimation.Stop();
		progessBarLastValue = value;
		progessBarValue.text = value + "/" + totalQuantity;
		// The bar's x scale is value/totalQuantity clamped to 0..1; for example 3 of 4 gives 0.75.
		progressBar.transform.localScale = new Vector3(Mathf.Clamp01((float)value / (float)totalQuantity), 1f, 1f);
	}

	private void SetupMultiplier(int value)
	{
		// Example: a multiplier of 2 shows "x2".
		multiplierValue.text = "x" + value;
		multiplierText.text = LocalizationManager.Instance.GetLocaleString("value");
	}

	private void SetupPrice(string price)
	{
		priceText.text = price;
	}

	private void SetupContent(RectTransform contentPrefab)
	{
		if (contentPrefab != null)
		{
			UnityEngine.Object.Instantiate(contentPrefab, container);
		}
	}

	private IEnumerator AddCompletionBarAmountCoroutine(int initialValue, int amount, int totalQuantity)
	{
		// The coroutine adds one item per 0.5 s cycle, so an amount of 2 takes about 1 s before
		// any end effects.
		float duration = 0.5f;
		float t = duration;
		int quantity = initialValue;
		int currentQ = initialValue;
		GameAudioManager.Instance.PlaySound("menu_number_stats");
		// The loop ends when currentQ reaches initialValue + amount; t is reset whenever it drops
		// below zero, so that is the usual exit.
		while (currentQ < quantity + amount && t > 0f && currentQ + amount > 0)
		{
			// The text animation restarts on the first frame of every cycle.
			if (t == duration)
			{
				GameUtils.Reset(progressBarValueAnimation);
				progressBarValueAnimation.Stop();
				progressBarValueAnimation.Play();
			}
			t -= TimeManager.deltaTime;
			if (t > 0.2f)
			{
				// The lerp factor is 0 at t=0.5 and 1 at t=0.3, and Mathf.Lerp clamps beyond that,
				// so the bar moves only during the first 0.2 s of a cycle. Example: total 5,
				// currentQ 2 scales from 0.4 to 0.6.
				float num = Mathf.Lerp((float)currentQ / (float)totalQuantity, (float)(currentQ + 1) / (float)totalQuantity, 1f - (t - 0.3f) / (duration - 0.3f));
				progressBar.transform.localScale = new Vector3(Mathf.Clamp01(num), 1f, 1f);
			}
			// The label moves to the next count once the parent's "token_increase_exp_text" clip
			// passes 12% of its length, so the parent must have that clip.
			if (progessBarValue.transform.parent.GetComponent<Animation>()["token_increase_exp_text"].normalizedTime >= 0.12f)
			{
				progessBarValue.text = currentQ + 1 + "/" + totalQuantity;
			}
			if (t < 0f)
			{
				currentQ++;
				t = duration;
			}
			yield return null;
		}
		// Reaching the requirement runs the completion sequence: tinting, the completion
		// animation, a 0.1 s glow fade and a final wait, about 1.6 s in all, before the item is
		// marked not visible.
		if (initialValue + amount >= totalQuantity)
		{
			if (uiData != null)
			{
				// The particles' white is swapped for white blended 15% toward the background
				// color; the glow uses a 50% blend.
				ParticleSystemColorizer.ReplaceChromakey(ref disappearingParticles, Color.white, Color.Lerp(Color.white, uiData.backgroundColor, 0.15f));
				glowImage.color = Color.Lerp(Color.white, uiData.backgroundColor, 0.5f);
			}
			// The alpha is read after tinting, so the fade starts from the tinted glow's alpha.
			float initialAlpha = glowImage.color.a;
			yield return new WaitForSeconds(0.1f);
			GameUtils.Reset(completedAnimation);
			completedAnimation.Stop();
			completedAnimation.Play();
			yield return new WaitForSeconds(0.5f);
			GameAudioManager.Instance.PlaySound("menu_career_circle_light_level");
			GameAudioManager.Instance.PlaySound("menu_rew_rematch");
			float time2 = 0.1f;
			while (time2 > 0f)
			{
				yield return null;
				time2 -= TimeManager.deltaTime;
				// Alpha equals initialAlpha times time2/0.1, so it is half at 0.05 s left and 0
				// once time2 goes negative.
				glowImage.color = new Color(glowImage.color.r, glowImage.color.g, glowImage.color.b, Mathf.Lerp(0f, initialAlpha, time2 / 0.1f));
			}
			yield return new WaitForSeconds(0.9f);
			isVisible = false;
		}
		else
		{
			// Below the requirement, the item fades along fadeCurve for 1.5 s. In the first 20%
			// the particles sweep from the upper to the lower bound; emission is off until 70%,
			// then comes back with a sound while they sweep back up.
			float glimpseDuration = 1.5f;
			float glimpseTime = 0f;
			float glimpseT = 0f;
			glimpseParticles.gameObject.SetActive(value: true);
			ParticleSystem.EmissionModule emission = glimpseParticles.emission;
			emission.enabled = true;
			glimpseParticles.transform.position = upperBound.position;
			GameAudioManager.Instance.PlaySound("menu_labelplayer_fadeout");
			while (glimpseTime < glimpseDuration)
			{
				yield return null;
				glimpseT = glimpseTime / glimpseDuration;
				glimpseTime += TimeManager.deltaTime;
				canvasGroup.alpha = fadeCurve.Evaluate(glimpseT);
				if (glimpseT < 0.2f)
				{
					glimpseParticles.transform.position = Vector3.Lerp(upperBound.position, lowerBound.position, glimpseT / 0.2f);
				}
				else if (glimpseT < 0.7)
				{
					if (emission.enabled)
					{
						emission.enabled = false;
					}
				}
				else
				{
					if (!emission.enabled)
					{
						emission.enabled = true;
						GameAudioManager.Instance.PlaySound("menu_rew_rematch");
					}
					glimpseParticles.transform.position = Vector3.Lerp(lowerBound.position, upperBound.position, (glimpseT - 0.7f) / 0.3f);
				}
			}
			// Alpha is reset to 1 in case fadeCurve ends lower.
			canvasGroup.alpha = 1f;
			emission.enabled = false;
		}
		isProgressAnimating = false;
		if (this.OnAnimationEnded != null)
		{
			this.OnAnimationEnded(this, null);
		}
	}

	public void Signal_OnBuyClick()
	{
		// Only visible items respond while inputs are enabled. With no network, the click is
		// reported and dropped, and it is also dropped while the shop scroller page exits. An open
		// ball description panel is closed before the purchase is triggered by ButtonIdx.
		if (isVisible && UIRoot.inputsEnabled)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				GameManager.Instance.OnNetworkNotReachable();
				return;
			}
			if (UIShopScrollerPage.exiting)
			{
				return;
			}
			if (UIRoot.Instance.shopBallsDescriptionPanel.gameObject.activeInHierarchy)
			{
				UIRoot.Instance.shopBallsDescriptionPanel.GetComponent<UIShopBallsDescriptionPanel>().Signal_OnCloseRelease();
			}
			if (itemData != null)
			{
				GameAudioManager.Instance.PlaySound("click");
				SoccerPom.Instance.TriggerPurchase(itemData.ButtonIdx);
			}
		}
	}

	public bool GetIsVisible()
	{
		return isVisible;
	}
}
