/*
 * Displays the application's current major and minor state and any extra states in a movable debug
 * panel. It subscribes to the app state manager while enabled, and fills the texts at once so it
 * does not wait for the next change. OnFlip rotates the content by 90 degrees and resizes the
 * floating area to match.
 */
using System.Collections.Generic;
using StateManagement;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class UIAppStateShower : MonoBehaviour, AppStateManager.IStateListener, AppStateManager.IExtraStateListener
{
	public FloatingArea FloatingArea;
	public RectTransform Content;
	public Text MajorStateText;
	public Text MinorStateText;
	public GameObject ExtraStatePanel;
	public Text ExtraStateText;

	void OnEnable()
	{
		// The class implements both listener interfaces, so each cast picks which subscription to
		// register.
		Manager<AppStateManager>.Get().Subscribe((AppStateManager.IStateListener)this);
		Manager<AppStateManager>.Get().Subscribe((AppStateManager.IExtraStateListener)this);
		
		MajorStateText.text = Manager<AppStateManager>.Get().CurrentMajor.ToString();
		MinorStateText.text = Manager<AppStateManager>.Get().CurrentMinor;

        HandleExtraStates();
	}


	public void OnMajorStateChanged(State oldState, State newState)
	{
		MajorStateText.text = newState.ToString();
		// A major change re-reads the minor state from the manager, since no minor-change event
		// accompanies it here.
		MinorStateText.text = Manager<AppStateManager>.Get().CurrentMinor;
	}

	public void OnMinorStateChanged(string oldStateName, string newStateName)
	{
		MinorStateText.text = newStateName;
	}


	void OnDisable()
	{
		// The manager may already be gone during shutdown, so unsubscribing is skipped when Get
		// returns null.
		if (Manager<AppStateManager>.Get() != null)
		{
			Manager<AppStateManager>.Get().Unsubscribe((AppStateManager.IStateListener)this);
			Manager<AppStateManager>.Get().Unsubscribe((AppStateManager.IExtraStateListener)this);
		}
	}

	public void OnFlip()
	{
		// Width and height are swapped for the rotated content, and the current position is
		// restored after Reset so the panel stays where it was.
		if (Content.eulerAngles.z.AlmostZero())
		{
			Content.eulerAngles = new Vector3(0, 0, 90);
			Vector2 pos = FloatingArea.GetCurrentPosition();
			FloatingArea.desiredSize = new Vector2(Content.rect.height, Content.rect.width);
			FloatingArea.Reset();
			FloatingArea.SetPositon(pos);
			FloatingArea.Stick();
		}
		else
		{
			Content.eulerAngles = new Vector3(0, 0, 0);
			Vector2 pos = FloatingArea.GetCurrentPosition();
			FloatingArea.desiredSize = new Vector2(Content.rect.width, Content.rect.height);
			FloatingArea.Reset();
			FloatingArea.SetPositon(pos);
			FloatingArea.Stick();
		}
	}

	public void OnExtraStateAdded(ExtraStateData extraStateData)
	{
		HandleExtraStates();
	}

	public void OnExtraStateRemoved(ExtraState extraState)
	{
		HandleExtraStates();
	}

	private void HandleExtraStates()
	{
		List<ExtraStateData> extraStates = Manager<AppStateManager>.Get().GetAllExtraStates();

		// A null or empty list hides the panel. Otherwise the state names are joined with
		// newlines, so two states give "A\nB".
		if (extraStates != null && extraStates.Count > 0)
		{
			ExtraStatePanel.SetActive(true);
			
			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < extraStates.Count; i++)
			{
				if (i > 0)
				{
					builder.Append("\n");
				}
				builder.Append(extraStates[i].extraState.ToString());
			}

			ExtraStateText.text = builder.ToString();
		}
		else
		{
			ExtraStatePanel.SetActive(false);
		}
	}
}
