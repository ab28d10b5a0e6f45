/*
 * Shows the device performance group as "current / max" and rewrites it only when either value
 * changes. Each frame it shows the FPS analyzer's reference fps, with " FLUCT" added while the
 * analyzer reports fluctuation. OnFlip rotates Content by 90 degrees or back and resizes
 * FloatingArea to the swapped dimensions while keeping its position.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPerformanceGroupShower : MonoBehaviour
{
	public FloatingArea FloatingArea;

	public RectTransform Content;

	public Text MajorStateText;

	public Text MinorStateText;

	/// <summary>
	/// The two group values are cached so the major text is rebuilt only on change.
	/// </summary>
	private int currentPerformanceGroup;

	private int maxPerformanceGroup;

	private void OnEnable()
	{
		currentPerformanceGroup = Manager<DevicePerformanceEvaluator>.Get().GetPerformanceGroup();
		maxPerformanceGroup = Manager<DevicePerformanceEvaluator>.Get().GetMaxPerformanceGroup();
		MajorStateText.text = currentPerformanceGroup + " / " + maxPerformanceGroup;
	}

	private void OnDisable()
	{
	}

	private void Update()
	{
		if (Manager<DevicePerformanceEvaluator>.Get().GetPerformanceGroup() != currentPerformanceGroup || Manager<DevicePerformanceEvaluator>.Get().GetMaxPerformanceGroup() != maxPerformanceGroup)
		{
			currentPerformanceGroup = Manager<DevicePerformanceEvaluator>.Get().GetPerformanceGroup();
			maxPerformanceGroup = Manager<DevicePerformanceEvaluator>.Get().GetMaxPerformanceGroup();
			MajorStateText.text = currentPerformanceGroup + " / " + maxPerformanceGroup;
		}
		MinorStateText.text = Manager<DevicePerformanceEvaluator>.Get().fpsAnalyzer.GetCurrentRefFps().ToString() + (Manager<DevicePerformanceEvaluator>.Get().fpsAnalyzer.IsFluctuating() ? " FLUCT" : string.Empty);
	}

	public void OnFlip()
	{
		// AlmostZero allows for float noise in the read-back angle. A 300x100 content rotated by
		// 90 degrees takes 100x300, so desiredSize swaps width and height.
		if (FloatExtensions.AlmostZero(Content.eulerAngles.z))
		{
			Content.eulerAngles = new Vector3(0f, 0f, 90f);
			// The position is read before Reset and reapplied after it, then Stick is called.
			Vector2 currentPosition = FloatingArea.GetCurrentPosition();
			FloatingArea.desiredSize = new Vector2(Content.rect.height, Content.rect.width);
			FloatingArea.Reset();
			FloatingArea.SetPositon(currentPosition);
			FloatingArea.Stick();
		}
		else
		{
			Content.eulerAngles = new Vector3(0f, 0f, 0f);
			Vector2 currentPosition2 = FloatingArea.GetCurrentPosition();
			FloatingArea.desiredSize = new Vector2(Content.rect.width, Content.rect.height);
			FloatingArea.Reset();
			FloatingArea.SetPositon(currentPosition2);
			FloatingArea.Stick();
		}
	}
}
