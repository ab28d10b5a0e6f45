/*
 * Unity component whose constructor, Start and Update callbacks all return immediately.
 */
using UnityEngine;

public class DeviceUniqueIdentifierIosImplementation : MonoBehaviour
{
	public DeviceUniqueIdentifierIosImplementation()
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
