/*
 * Cycles sprites through two UI images, where FlagA is shown at its start position and FlagB waits
 * at an offset position. After each wait of TimeBetweenSwaps, both images slide by the same offset
 * over SwapAnimationDuration, then snap back and pass the sprites along. Two timestamps drive the
 * cycle, and -1 in either one means that phase is inactive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FlagSwapper : MonoBehaviour {
	
	public Image FlagA;
	public Image FlagB;
	public float SwapAnimationDuration;
	public float TimeBetweenSwaps;
	public Sprite[] allFlags;
	public bool randomizeNext;
	public bool autoStart = false;

	private float swapAnimationStartTime;
	private float swapAnimationEndTime;
	/// <summary>
	/// Captured once in Awake from the scene layout; every reset and animation is relative to these
	/// two points.
	/// </summary>
	private Vector2 basePos;
	private Vector2 outerPos;
	/// <summary>
	/// Starts at -1 so the first sequential GetNextFlag yields index 0.
	/// </summary>
	private int currentFlagIdx;

	void Awake() {
		basePos = FlagA.rectTransform.anchoredPosition;
		outerPos = FlagB.rectTransform.anchoredPosition;
		swapAnimationStartTime = -1;
		swapAnimationEndTime = -1;
		currentFlagIdx = -1;
	}

	/// <summary>
	/// Shows the first two flags and starts the waiting phase, so the first slide begins
	/// TimeBetweenSwaps later.
	/// </summary>
	void OnEnable() {
		if (autoStart) {
			FlagA.sprite = GetNextFlag();
			FlagB.sprite = GetNextFlag();
			swapAnimationEndTime = TimeManager.time;
		}
    }

	void OnDisable() {
		FlagA.rectTransform.anchoredPosition = new Vector2(basePos.x, basePos.y);
		FlagB.rectTransform.anchoredPosition = new Vector2(outerPos.x, outerPos.y);
		swapAnimationStartTime = -1;
		swapAnimationEndTime = -1;
	}
	
	void Update() {
		// Start time > 0 means sliding; otherwise end time > 0 means waiting; both -1 means idle.
		if (swapAnimationStartTime > 0) {
			if (TimeManager.time - swapAnimationStartTime < SwapAnimationDuration) {
				// Each axis eases from its start by basePos - outerPos. For example, base (0,0)
				// and outer (200,0) move FlagA from 0 to -200 and FlagB from 200 to 0.
				FlagA.rectTransform.anchoredPosition = new Vector2(DALTETEC.Math.DALTETECEasing.EaseInOutExpo(TimeManager.time - swapAnimationStartTime, basePos.x, basePos.x - outerPos.x, SwapAnimationDuration),
					DALTETEC.Math.DALTETECEasing.EaseInOutExpo(TimeManager.time - swapAnimationStartTime, basePos.y, basePos.y - outerPos.y, SwapAnimationDuration));
				FlagB.rectTransform.anchoredPosition = new Vector2(DALTETEC.Math.DALTETECEasing.EaseInOutExpo(TimeManager.time - swapAnimationStartTime, outerPos.x, basePos.x - outerPos.x, SwapAnimationDuration),
					DALTETEC.Math.DALTETECEasing.EaseInOutExpo(TimeManager.time - swapAnimationStartTime, outerPos.y, basePos.y - outerPos.y, SwapAnimationDuration));
			} else {
				// The images snap back while FlagA takes FlagB's sprite, so the visible flag does
				// not change on screen.
				FlagA.rectTransform.anchoredPosition = new Vector2(basePos.x, basePos.y);
				FlagA.sprite = FlagB.sprite;
				FlagB.rectTransform.anchoredPosition = new Vector2(outerPos.x, outerPos.y);
				FlagB.sprite = GetNextFlag();
				swapAnimationStartTime = -1;
				swapAnimationEndTime = TimeManager.time;
			}
		} else if (swapAnimationEndTime > 0) {
			if (TimeManager.time - swapAnimationEndTime >= TimeBetweenSwaps) {
				swapAnimationStartTime = TimeManager.time;
				swapAnimationEndTime = -1;
			}
		}
		
	}

	/// <summary>
	/// Requires a non-empty allFlags. Random mode can repeat the current flag, while sequential
	/// mode wraps with the modulo.
	/// </summary>
	private Sprite GetNextFlag() {
		if (randomizeNext) {
			currentFlagIdx = Random.Range(0, allFlags.Length);
		} else {
			currentFlagIdx = (currentFlagIdx + 1) % allFlags.Length;
		}
		return allFlags[currentFlagIdx];
	}
}
