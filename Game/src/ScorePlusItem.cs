/*
 * Fills a floating score label made of three text groups: points, a first extra line and a second
 * extra line. Each group is drawn by a main TextMesh, a stroke TextMesh and any number of outline
 * TextMeshes, all given the same string. Setup initializes lazily, always writes the points text,
 * and writes or clears each extra group depending on whether its string is empty. The first
 * projected screen position is cached until ResetScreenPos clears it.
 */
using System;
using UnityEngine;
using Soccer;

public class ScorePlusItem : MonoBehaviour
{
	public TextMesh Points;
	public TextMesh PointsStroke;
	public TextMesh[] PointsOutlines;
	public TextMesh FirstExtra;
	public TextMesh FirstExtraStroke;
	public TextMesh[] FirstExtraOutlines;
	public GameObject SecondGroup;
	public TextMesh SecondExtra;
	public TextMesh SecondExtraStroke;
	public TextMesh[] SecondExtraOutlines;
	public Vector3 SecondExtraMultilineOffset;
	private bool initialized;
	private Vector3 secondExtraOriginalPosition;
	private Nullable<Vector3> cachedScreenPos;

	/// <summary>
	/// Stores SecondGroup's starting local position so that the multiline offset is always applied
	/// to that original spot instead of adding up over repeated calls.
	/// </summary>
	public void Initialize()
	{
		if (this.SecondGroup != null)
		{
			this.secondExtraOriginalPosition = this.SecondGroup.transform.localPosition;
		}
		this.initialized = true;
		return;
	}

	public void Setup(string pointsStr, string firstExtraStr, string secondExtraStr)
	{
		if (!this.initialized)
		{
			this.Initialize();
		}
		if (this.Points != null)
		{
			this.Points.text = pointsStr;
		}
		if (this.PointsStroke != null)
		{
			this.PointsStroke.text = pointsStr;
		}
		// Array elements are not null-checked, so an unassigned slot in any outline array throws
		// NullReferenceException.
		if (this.PointsOutlines != null)
		{
			int i;
			i = 0;
			while (i < this.PointsOutlines.Length)
			{
				this.PointsOutlines[i].text = pointsStr;
				i++;
			}
		}
		if (!string.IsNullOrEmpty(firstExtraStr))
		{
			if (this.FirstExtra != null)
			{
				this.FirstExtra.text = firstExtraStr;
			}
			if (this.FirstExtraStroke != null)
			{
				this.FirstExtraStroke.text = firstExtraStr;
			}
			if (this.FirstExtraOutlines != null)
			{
				int j;
				j = 0;
				while (j < this.FirstExtraOutlines.Length)
				{
					this.FirstExtraOutlines[j].text = firstExtraStr;
					j++;
				}
			}
		}
		else
		{
			if (this.FirstExtra != null)
			{
				this.FirstExtra.text = string.Empty;
			}
			if (this.FirstExtraStroke != null)
			{
				this.FirstExtraStroke.text = string.Empty;
			}
			if (this.FirstExtraOutlines != null)
			{
				int k;
				k = 0;
				while (k < this.FirstExtraOutlines.Length)
				{
					this.FirstExtraOutlines[k].text = string.Empty;
					k++;
				}
			}
		}
		if (!string.IsNullOrEmpty(secondExtraStr))
		{
			if (this.SecondExtra != null)
			{
				this.SecondExtra.text = secondExtraStr;
			}
			if (this.SecondExtraStroke != null)
			{
				this.SecondExtraStroke.text = secondExtraStr;
			}
			if (this.SecondExtraOutlines != null)
			{
				int l;
				l = 0;
				while (l < this.SecondExtraOutlines.Length)
				{
					this.SecondExtraOutlines[l].text = secondExtraStr;
					l++;
				}
			}
			if (this.SecondGroup != null)
			{
				// A string containing a line break moves the group by SecondExtraMultilineOffset
				// from the stored original. For example, an original of (0,1,0) plus an offset of
				// (0,0.5,0) gives (0,1.5,0), and a later single-line string moves it back to
				// (0,1,0).
				if (secondExtraStr.Contains("\n"))
				{
					this.SecondGroup.transform.localPosition = this.secondExtraOriginalPosition + this.SecondExtraMultilineOffset;
				}
				else
				{
					this.SecondGroup.transform.localPosition = this.secondExtraOriginalPosition;
				}
			}
		}
		else
		{
			// An empty second string clears the text but leaves SecondGroup wherever the previous
			// call placed it.
			if (this.SecondExtra != null)
			{
				this.SecondExtra.text = string.Empty;
			}
			if (this.SecondExtraStroke != null)
			{
				this.SecondExtraStroke.text = string.Empty;
			}
			if (this.SecondExtraOutlines != null)
			{
				int m;
				m = 0;
				while (m < this.SecondExtraOutlines.Length)
				{
					this.SecondExtraOutlines[m].text = string.Empty;
					m++;
				}
			}
		}
		return;
	}

	public void ResetScreenPos()
	{
		this.cachedScreenPos = null;
		return;
	}

	/// <summary>
	/// Projects transform.position once and reuses that value. A later call with a different
	/// camera, or after the item has moved, returns the old value until ResetScreenPos is called.
	/// </summary>
	public Vector3 GetScreenPos(Camera cam)
	{
		Nullable<Vector3> nullable;
		if (!this.cachedScreenPos.HasValue)
		{
			nullable = new Nullable<Vector3>(cam.WorldToScreenPoint(this.transform.position));
			this.cachedScreenPos = nullable;
		}
		return this.cachedScreenPos.Value;
	}
}
