/*
 * Decides when a promo fires on repeated visits to one page. Each matching visit adds one to a
 * counter. Once the counter reaches a random threshold, drawn inclusively from min to max because
 * integer Random.Range excludes its upper bound, a percentage roll against probability must also
 * pass. When both conditions hold, the counter resets and a new threshold is drawn. Visits are
 * ignored while the trigger is disabled.
 */
using System;
using UnityEngine;

public class PromoTriggerPoint
{
	private string promoId;
	private string pageName;
	private int counter;
	private int counterRandomMin;
	private int counterRandomMax;
	private int counterRandom;
	private int probability;
	private bool enabled;

	public PromoTriggerPoint(string promoId, string pageName, int counterRandomMin, int counterRandomMax, int probability)
	{
		this.promoId = promoId;
		this.pageName = pageName;
		this.counterRandomMin = counterRandomMin;
		this.counterRandomMax = counterRandomMax;
		this.probability = probability;
		this.counter = 0;
		this.counterRandom = UnityEngine.Random.Range(counterRandomMin, counterRandomMax + 1);
		this.enabled = true;
		return;
	}

	public string GetPromoId()
	{
		return this.promoId;
	}

	public void SetEnabled(bool value)
	{
		this.enabled = value;
		return;
	}

	/// <summary>
	/// Redraws the threshold but leaves the counter as it is.
	/// </summary>
	public void Reset()
	{
		this.counterRandom = UnityEngine.Random.Range(this.counterRandomMin, this.counterRandomMax + 1);
		return;
	}

	public bool OnTrigger(string page)
	{
		bool flag;
		flag = false;
		if (this.enabled)
		{
			if (this.pageName.Equals(page))
			{
				this.counter = this.counter + 1;
				// Random.Range(0, 101) yields 0 to 100. With probability 30 the roll passes on 30
				// of 101 outcomes, 0 never passes and 101 or more always passes. A failed roll
				// keeps the counter, so the roll is tried again on every later visit.
				if (this.counter >= this.counterRandom && UnityEngine.Random.Range(0, 101) < this.probability)
				{
					this.counter = 0;
					this.counterRandom = UnityEngine.Random.Range(this.counterRandomMin, this.counterRandomMax + 1);
					flag = true;
				}
			}
		}
		return flag;
	}
}
