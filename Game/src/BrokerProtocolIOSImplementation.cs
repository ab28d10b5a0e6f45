/*
 * Unity component whose constructor, Start and Update all return immediately.
 */
using UnityEngine;

public class BrokerProtocolIOSImplementation : MonoBehaviour
{
	public BrokerProtocolIOSImplementation()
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
