/*
 * Unity component whose constructor, Start and Update all return immediately.
 */
using UnityEngine;

public class GlobalIdNativeLabelImplementation : MonoBehaviour
{
	public GlobalIdNativeLabelImplementation()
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
