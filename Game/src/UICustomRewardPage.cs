/*
 * Base for reward pages that fill themselves from a named reward table; Signal_OnHide clears
 * fromPOM but leaves pomId.
 */
using UnityEngine;

public abstract class UICustomRewardPage : MonoBehaviour 
{
	[HideInInspector]
	public bool fromPOM = false;

	[HideInInspector]
	public string pomId;
	
	public abstract void ParseData(string rewardTableName);

	protected void Signal_OnHide()
	{
		fromPOM = false;
	}
}
