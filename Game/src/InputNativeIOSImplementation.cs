/*
 * Unity component whose constructor, Start and Update all return immediately.
 */
using UnityEngine;

public class InputNativeIOSImplementation : MonoBehaviour
{
	public InputNativeIOSImplementation()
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
