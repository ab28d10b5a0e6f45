/*
 * Moves an Image's fill toward a target at a constant rate and tints it between two colors by the
 * current fill. Callers set the target instantly, animate to it, or start from a chosen fill,
 * optionally after a fixed delay run as a coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageFillerAnimatorScript : MonoBehaviour
{
	
	public float fillAmount;
	public float completeFillAnimationDuration;
	public Color emptyColor;
	public Color fullColor;

	private Image myImage;
	
	void Awake () {
		myImage = GetComponent<Image>();
    }
	
	void Start () {
		
	}
	
	void Update () {
		if (Mathf.Approximately(myImage.fillAmount, fillAmount)) {
			return;
		}

		// The rate is one full fill per completeFillAnimationDuration. With a duration of 2, fill
		// moves 0.5 per second, so going from 0.8 to 0.2 takes 1.2 s. Overshoot is clamped to the
		// target, and a duration ≤ 0 jumps straight there.
		if (myImage.fillAmount > fillAmount) {
			if (completeFillAnimationDuration > 0) {
				myImage.fillAmount -= 1 / completeFillAnimationDuration * Time.deltaTime;
				if (myImage.fillAmount < fillAmount) {
					myImage.fillAmount = fillAmount;
				}
			} else {
				myImage.fillAmount = fillAmount;
			}
			
		} else {
			if (completeFillAnimationDuration > 0) {
				myImage.fillAmount += 1 / completeFillAnimationDuration * Time.deltaTime;
				if (myImage.fillAmount > fillAmount) {
					myImage.fillAmount = fillAmount;
				}
			} else {
				myImage.fillAmount = fillAmount;
			}
		}
		// Fill 0 gives emptyColor and fill 1 gives fullColor.
		myImage.color = Color.Lerp(emptyColor, fullColor, myImage.fillAmount);
	}

	/// <summary>
	/// StopAllCoroutines cancels any pending delayed start before the fill jumps.
	/// </summary>
	public void SetFill(float fillAmount) {
		StopAllCoroutines();
		this.fillAmount = fillAmount;
		myImage.fillAmount = fillAmount;
	}

	/// <summary>
	/// Only the target changes; Update moves the fill there.
	/// </summary>
	public void AnimateFill(float fillAmount) {
		StopAllCoroutines();
		this.fillAmount = fillAmount;
	}


	public void AnimateFillFromTo(float startFill, float endFill){
		StopAllCoroutines();
		fillAmount = endFill;
		myImage.fillAmount = startFill;
				
	}
	
	/// <summary>
	/// Does not stop earlier coroutines, so several delayed starts can be pending, and the last one
	/// to fire wins.
	/// </summary>
	public void AnimateFillFromToDealyed(float startFill, float endFill){
		StartCoroutine(setFillDealyAnim(startFill, endFill));
	}

	IEnumerator setFillDealyAnim(float startFill, float endFill){
		yield return new WaitForSeconds(0.5f);
		fillAmount = endFill;
		myImage.fillAmount = startFill;
	}

}
