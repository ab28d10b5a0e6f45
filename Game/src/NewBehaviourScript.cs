/*
 * Unity component whose constructor, Start and Update all return immediately.
 */
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
	public NewBehaviourScript()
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
