/*
 * Unity component whose constructor, Start and Update all return immediately.
 */
using UnityEngine;

public class BrokerProtocolEditorImplementation : MonoBehaviour
{
	public BrokerProtocolEditorImplementation()
	{
		return;
	}

	private void Start()
	{
		return;
	}

	private void Update()
	{
		return;
	}
}
