/*
 * Unity component whose constructor, Start and Update all return immediately.
 */
using UnityEngine;

public class InputNativeEditorImplementation : MonoBehaviour
{
	public InputNativeEditorImplementation()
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
