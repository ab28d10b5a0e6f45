/*
 * Unity component whose constructor, Start and Update callbacks all return immediately.
 */
using UnityEngine;

public class DeviceUniqueIdentifierEditorImplementation : MonoBehaviour
{
	public DeviceUniqueIdentifierEditorImplementation()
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
