/*
 * Reports each enable and disable to UIRoot.Instance when one exists; its public settings are not
 * read in this class.
 */
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public bool avoidParticlesCheck;

	public int particlesOrderInLayerAllowed = 2;

	public bool hasInputs = true;

	private void OnEnable()
	{
		if (!(UIRoot.Instance == null))
		{
			UIRoot.Instance.OnPanelActivation(this);
		}
	}

	private void OnDisable()
	{
		if (!(UIRoot.Instance == null))
		{
			UIRoot.Instance.OnPanelDeactivation(this);
		}
	}
}
