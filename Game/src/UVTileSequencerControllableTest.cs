/*
 * Inspector-driven harness for the sibling UVTileSequencerControllable: ticking play or pause
 * triggers one call, since Update clears each flag before acting.
 */
using UnityEngine;

[RequireComponent(typeof(UVTileSequencerControllable))]
public class UVTileSequencerControllableTest : MonoBehaviour {

	private UVTileSequencerControllable itemToTest;

	public string animationName;
	public UVTileSequencerControllable.FillBehaviour fillBehaviour;

	public bool play;
	public bool pause;

	// Use this for initialization
	void Start () {
		itemToTest = GetComponent<UVTileSequencerControllable> ();
	}
	
	// Update is called once per frame
	void Update () {

		if (play) {
			play = false;
			// An empty or null name plays with the parameterless overload; otherwise the named
			// animation plays with the selected fill behaviour.
			if (!string.IsNullOrEmpty (animationName)) {
				itemToTest.Play (animationName, fillBehaviour, false);
			} else {
				itemToTest.Play ();
			}
		}

		if (pause) {
			pause = false;
			itemToTest.Pause ();
		}
	}
}
