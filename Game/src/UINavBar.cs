/*
 * Builds a row of page-indicator dots inside a grid layout. CreateDots makes one prefab per item,
 * each with "filled" and "empty" children. UpdateDots fills the dot at the current index and
 * empties the rest. An index of -1 means unset, and ChangeIndex stores an index without redrawing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UINavBar : MonoBehaviour 
{
	// Dot item transform keys
	[NonSerialized] 
	public int currentDotIndex = -1;
	[NonSerialized] 
	public int numPresentableItems = -1;

	[SerializeField] private GridLayoutGroup dotsContainer;
	[SerializeField] private GameObject dotItemPrefab;


	/// <summary>
	/// Caches one dot's "filled" and "empty" children, found by name under its root.
	/// </summary>
	private class DotTransforms   {
		public Transform dotParent;
		public Transform filledDot;
		public Transform emptyDot;

		public DotTransforms(Transform dotParent) {
			this.dotParent = dotParent;
			filledDot = dotParent.Find("filled");
			emptyDot = dotParent.Find("empty");
		}
	}

	private List<DotTransforms>  instantiatedDots = new List<DotTransforms>();

	/// <summary>
	/// Rebuilds the dots when their number differs from the requested count, then redraws the
	/// highlight. Does nothing before a count is set.
	/// </summary>
	private void RefreshDots() {
		if (numPresentableItems < 0) {
			return;
		}

		if (instantiatedDots.Count != numPresentableItems) {
			ClearInstantiatedDots();
			CreateDots(numPresentableItems);
		}

		RefreshEnabledDot();
	}

	private void ClearInstantiatedDots() {
		foreach (var instantiatedDot in instantiatedDots) {
			GameObject.Destroy(instantiatedDot.dotParent.gameObject);
		}
		instantiatedDots.Clear();
	}

	/// <summary>
	/// A count of 1 or less returns before storing it, so no dots appear and numPresentableItems
	/// keeps its old value. New dots are added to the existing list.
	/// </summary>
	public void CreateDots(int numDots) {
		// If there is only one item, we don't need to create a presentation bar
		if (numDots <= 1) {
			return;
		}

		this.numPresentableItems = numDots;
		for (int i = 0; i < numDots; i++)
		{
			RectTransform layoutRect = dotItemPrefab.GetComponent<RectTransform>();
			// The grid cell size is copied from the prefab's sizeDelta, so each cell matches one
			// dot.
			dotsContainer.cellSize = layoutRect.sizeDelta;

			GameObject go = GameObject.Instantiate(dotItemPrefab);
			go.transform.SetParent(dotsContainer.transform, false);

			instantiatedDots.Add(new DotTransforms(go.transform));
		}
	}

	/// <summary>
	/// Example: with 4 dots and index 2, dot 2 is filled and dots 0, 1 and 3 are empty. An index
	/// past the end leaves all dots empty.
	/// </summary>
	private void RefreshEnabledDot() {
		if (numPresentableItems < 0 || currentDotIndex < 0) {
			return;
		}

		for (int i = 0; i < instantiatedDots.Count; i++) {
			instantiatedDots[i].filledDot.gameObject.SetActive (i == currentDotIndex);
			instantiatedDots[i].emptyDot.gameObject.SetActive (i != currentDotIndex);
		}
	}

	/// <summary>
	/// Called when overriding when a page change is happening.
	/// </summary>
	/// <param name="index">Index of the new current page.</param>
	public void ChangeIndex(int index) {

		currentDotIndex = index;
	}


	/// <summary>
	/// Unlike ChangeIndex, this stores the index and redraws at once.
	/// </summary>
	public void UpdateDots(int current)
	{
		currentDotIndex = current;
		RefreshEnabledDot();
	}
}
