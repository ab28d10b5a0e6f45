/*
 * Stores small per-player UI flags and counters in PlayerPrefs. Most keys are built from the user
 * id, an underscore and a tag, so each account keeps its own values. The tier, version, chapter,
 * session, customize and shown-kit keys use the bare tag and are shared. Two lists live in memory:
 * new item ids, written by UpdateItemsList and read back by ReloadNewItemsList, and shown official
 * kit ids, saved on every change. Awake reads PlayerData.Instance.userData.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserPlayerPrefsHandler : Manager<UserPlayerPrefsHandler>
{
	/// <summary>
	/// These tags are the stored key names or key suffixes. Changing one leaves any values saved
	/// under the old name unread.
	/// </summary>
	public static string newItemTag = "nit";
	public static string newItemsCountTag = "nic";
	public static string sessionsCountTag = "sc";
	public static string lastFKTierTag = "lfkt";
	public static string lastSRTierTag = "lsrt";
	public static string lastVersionTag = "lv";
	public static string lastCareerChapterNumTag = "lccn";
	public static string isInCustomize = "iic";
	public static string newOfficialKitsIdsTag = "noki";
	public static string giftPopupCounterTag = "gpc";
	public static string giftPopupCounterLastUpdateDateTag = "gpclud";
    public static string worldChampionshipAutoOpenInfoPopup = "wcaoip";
    public static string worldChampionshipSawFireworks = "wcsf";
	
	/// <summary>
	/// A kit counts as new only while its id is not in the shown list and its description allows it
	/// to be new.
	/// </summary>
	public bool IsOfficialKitNew(int id)
	{
		return !shownNewOfficialKitsIds.Contains(id) && Manager<OfficialKitsManager>.Get().GetOfficialKitDescription(id).canBeNew;
	}
	
	/// <summary>
	/// Negative ids and ids already recorded are ignored. Each added id rewrites and saves the
	/// whole list at once.
	/// </summary>
	public void SetNewOfficialKitsIdShown(int id)
	{
		if (id >= 0 && !shownNewOfficialKitsIds.Contains(id))
		{
			shownNewOfficialKitsIds.Add(id);
			SaveNewOfficialKitsIds();
		}
	}
	
	/// <summary>
	/// Null or empty input is ignored. Otherwise the list is saved once after the loop, even if
	/// every id was already present.
	/// </summary>
	public void SetNewOfficialKitsIdsShown(List<int> shownIds)
	{
		if (shownIds == null || shownIds.Count == 0)
			return;
		foreach (int item in shownIds) 
		{
			if (item >= 0 && !shownNewOfficialKitsIds.Contains(item))
			{
				shownNewOfficialKitsIds.Add(item);
			}
		}
		SaveNewOfficialKitsIds();
	}
	
	bool guestFriendsBadgeShown = false;
	/// <summary>
	/// Replaced in Awake by the stored count plus one.
	/// </summary>
	int guestFriendsSessionsCount = 1;

	/// <summary>
	/// Changes stay in memory until UpdateItemsList writes them.
	/// </summary>
	List<int> newItemsList = new List<int>();
	List<int> shownNewOfficialKitsIds = new List<int>();

	/// <summary>
	/// Both hold the values read at Awake. SetGameDataOnCareerEnter refreshes lastCareerChaptersNum
	/// in memory but only stores the version, so GetLastVersionPlayed returns the Awake value for
	/// the rest of the session.
	/// </summary>
	int lastVersion;
	int lastCareerChaptersNum;

	string currentPlayerId;
	
	public int GetLastVersionPlayed()
	{
		return lastVersion;
	}
	
	public int GetLastCareerChaptersNumber()
	{
		return lastCareerChaptersNum;
	}
	
	public void SetGameDataOnCareerEnter()
	{
		int currentVersion = ConfigurationManager.Instance.GetClientVersionId(ServerConnection.CLIENT_VERSION);
		lastCareerChaptersNum = CareerManager.Instance.GetCareerMaxChapterID();
		
		PlayerPrefs.SetInt(lastVersionTag, currentVersion);
		PlayerPrefs.SetInt(lastCareerChapterNumTag, CareerManager.Instance.GetCareerMaxChapterID());
		PlayerPrefs.Save();
	}
		
	/// <summary>
	/// Setting true resets the stored session count to 0 so counting restarts; setting false leaves
	/// the count alone. PlayerPrefs.Save is not called here.
	/// </summary>
	public bool GuestFriendBadgeShown
	{
		get{ 
            return guestFriendsBadgeShown;
        }
        set
        {
            if(value == true)
            {
                guestFriendsSessionsCount = 0;
                PlayerPrefs.SetInt(sessionsCountTag , guestFriendsSessionsCount);
            }
            guestFriendsBadgeShown = value;
        }
	}

	public int GetSessionsCount()
	{
		return guestFriendsSessionsCount;
	}

	public List<int> GetNewItemsList()
	{
		return newItemsList;
	}

	public bool ItemIsInList(int itemId)
	{
		bool ret = false;
				
		for(int i=0;i<newItemsList.Count;i++)
		{
			if(newItemsList[i] == itemId)
			{
				ret = true;
				break;
			}
		}
		return ret;
	}

	public void AddNewItem(CustomizationItemData newItem)
	{
		AddNewItem(newItem.id);
	}

	/// <summary>
	/// Duplicates are allowed, and nothing is stored until UpdateItemsList runs.
	/// </summary>
	public void AddNewItem(int id)
	{
		newItemsList.Add(id);
	}

	public void SetIsInCustomize(bool value)
	{
		PlayerPrefs.SetInt (isInCustomize , value?1:0);
	}

	public bool GetIsInCustomize()
	{
		// Any stored value other than 1, including a missing key, reads as false.
		return PlayerPrefs.GetInt (isInCustomize , 0 ) == 1?true:false;
	}

	/// <summary>
	/// Only the first matching entry is removed.
	/// </summary>
	public void RemoveNewItem(int newItemId)
	{
		int pos = -1;
		for(int i=0;i<newItemsList.Count;i++)
		{
			if(newItemsList[i] == newItemId)
			{
				pos = i;
				break;
			}
		}
		
		if(pos >= 0)
		{
			newItemsList.RemoveAt(pos);
		}
	}
	
	/// <summary>
	/// Writes entries as &lt;id&gt;_nit0, &lt;id&gt;_nit1 and so on, plus the count under
	/// &lt;id&gt;_nic. Slots beyond a shorter new list keep their old values but are never read,
	/// because loading stops at the count.
	/// </summary>
	public void UpdateItemsList()
	{
		for(int i=0;i<newItemsList.Count;i++)
		{
			PlayerPrefs.SetInt(PlayerData.Instance.userData.id + "_" + newItemTag + i.ToString() , newItemsList[i]);
		}
		PlayerPrefs.SetInt(PlayerData.Instance.userData.id + "_" + newItemsCountTag , newItemsList.Count );
		PlayerPrefs.Save();
	}


	public void ReloadNewItemsList()
	{
		int newItemsCount = PlayerPrefs.GetInt(PlayerData.Instance.userData.id + "_" + newItemsCountTag , 0 );
        newItemsList.Clear();        
        
		// The list was just cleared, so this reloads whenever the user changed or the stored count
		// is not 0. A count of 0 or -1 leaves the list empty. Example: a count of 3 reads
		// <id>_nit0 through <id>_nit2, each defaulting to 0 if missing.
		if(PlayerData.Instance.userData.id != currentPlayerId || newItemsList == null || newItemsList.Count != newItemsCount)
		{
			if(newItemsCount > 0)
			{
				for(int i=0;i<newItemsCount;i++)
				{
                    newItemsList.Add(PlayerPrefs.GetInt(PlayerData.Instance.userData.id + "_" + newItemTag + i.ToString()));                    
				}
			}
			currentPlayerId = PlayerData.Instance.userData.id;
		}
	}
	
	/// <summary>
	/// -1 is the stored marker for no new items, and ReloadNewItemsList treats it as empty.
	/// </summary>
	public void FreeNewItemsList()
	{
        newItemsList.Clear();
		PlayerPrefs.SetInt(PlayerData.Instance.userData.id + "_" + newItemsCountTag , -1 );
		PlayerPrefs.Save();
	}

	public int GetNewItemsCount()
	{
		return newItemsList.Count;
	}
	
	/// <summary>
	/// Penaltykick reads the FK tag; TargetRace and every other type share the SR tag. Both default
	/// to 0.
	/// </summary>
	public int GetLastTierId(GameManager.GameplayTypes gameplayType)
	{
		int ret = 0;
		
		switch(gameplayType)
		{
			case GameManager.GameplayTypes.Penaltykick:
			ret = PlayerPrefs.GetInt(lastFKTierTag,0);
			break;
			case GameManager.GameplayTypes.TargetRace:
			default:
			ret = PlayerPrefs.GetInt(lastSRTierTag,0);
			break;
		}
		return ret;
	}
	
	/// <summary>
	/// Uses the same tag choice as GetLastTierId and does not call PlayerPrefs.Save.
	/// </summary>
	public void SetLastTierId(GameManager.GameplayTypes gameplayType, int tierId)
	{
		switch(gameplayType)
		{
			case GameManager.GameplayTypes.Penaltykick:
			PlayerPrefs.SetInt(lastFKTierTag,tierId);
			break;
			case GameManager.GameplayTypes.TargetRace:
			default:
			PlayerPrefs.SetInt(lastSRTierTag,tierId);
			break;
		}
	}

	/// <summary>
	/// Marks the stored new items as empty without clearing the in-memory list or saving.
	/// </summary>
	public void SetItemsNotNew()
	{
		PlayerPrefs.SetInt(PlayerData.Instance.userData.id +"_" + newItemsCountTag , -1 );
	}

	public int GetGiftPopupCounter()
	{
		return PlayerPrefs.GetInt(PlayerData.Instance.userData.id + "_" + giftPopupCounterTag);
	}

	public void SetGiftPopupCounter(int val)
	{
		PlayerPrefs.SetInt(PlayerData.Instance.userData.id + "_" + giftPopupCounterTag, val);
	}

	public int GetGiftPopupLastCounterUpdateDate()
	{
		// A missing key reads as 0.
		int dateUTC = PlayerPrefs.GetInt(PlayerData.Instance.userData.id + "_" + giftPopupCounterLastUpdateDateTag);
		if(dateUTC == 0)
		{
			return 0;
		}
		else
		{
			return dateUTC;
		}
	}

	public void SetGiftPopupLastCounterUpdateDate(int utcTime)
	{
		PlayerPrefs.SetInt(PlayerData.Instance.userData.id + "_" + giftPopupCounterLastUpdateDateTag, utcTime);
	}

    public void SetWorldChampionshipAutoOpenPopup()
    {
        PlayerPrefs.SetInt(PlayerData.Instance.userData.id + "_" + worldChampionshipAutoOpenInfoPopup,1);
    }

    public bool GetWorldChampionshipAutoOpenPopup()
    {
        int value = PlayerPrefs.GetInt(PlayerData.Instance.userData.id + "_" + worldChampionshipAutoOpenInfoPopup,0);
        // Returns true until SetWorldChampionshipAutoOpenPopup has stored 1 for this user.
        return value == 0 ? true : false;
    }

    public void SetWorldChampionshipSawFireworks(int eventId)
    {
        // The event id is part of the key, so each event is tracked on its own; user u1 and event
        // 7 give the key u1_7_wcsf.
        PlayerPrefs.SetInt(PlayerData.Instance.userData.id + "_" + eventId + "_" + worldChampionshipSawFireworks, 1);
    }

    public bool GetWorldChampionshipSawFireworks(int eventId)
    {
        int value = PlayerPrefs.GetInt(PlayerData.Instance.userData.id + "_" + eventId + "_" + worldChampionshipSawFireworks, 0);
        return value == 0 ? false : true;
    }
    
    /// <summary>
    /// Reads a comma-separated list such as 3,7,12. An empty string splits into one empty piece,
    /// which is skipped. Each other piece goes through int.Parse, which throws on non-numeric text.
    /// </summary>
    void LoadNewOfficialKitsIds()
	{
		string shownNewOfficialKits = PlayerPrefs.GetString(newOfficialKitsIdsTag, string.Empty);
		string[] shownIds = shownNewOfficialKits.Split(',');
		shownNewOfficialKitsIds = new List<int>();
		for (int i = 0; i < shownIds.Length; i++)
		{
			if(shownIds[i] != null && shownIds[i] != string.Empty)
				shownNewOfficialKitsIds.Add(int.Parse(shownIds[i]));
		}
	}
	
	/// <summary>
	/// Writes the ids joined by commas with no trailing comma, which is the format
	/// LoadNewOfficialKitsIds reads.
	/// </summary>
	void SaveNewOfficialKitsIds()
	{
		string idsAsString = string.Empty;
		for (int i = 0; i < shownNewOfficialKitsIds.Count; i++)
		{
			idsAsString += shownNewOfficialKitsIds[i].ToString();
			if(i < shownNewOfficialKitsIds.Count - 1)
				idsAsString += ",";
		}
		
		PlayerPrefs.SetString(newOfficialKitsIdsTag, idsAsString);
		PlayerPrefs.Save();
	}

	void Awake()
	{
		// The session count defaults to 1 and rises by one on each Awake before it is stored
		// again.
		guestFriendsSessionsCount = PlayerPrefs.GetInt (sessionsCountTag, 1);
		guestFriendsSessionsCount++;
		
		lastVersion = PlayerPrefs.GetInt(lastVersionTag);
		lastCareerChaptersNum = PlayerPrefs.GetInt(lastCareerChapterNumTag);
		
		int userLevel = PlayerData.Instance.userData.level;
		// The badge flag stays true while the count is below 2 for players under level 5, or below
		// 5 otherwise. Example: a level 3 player whose count was reset to 0 reads 1 on the next
		// start (flag true) and 2 on the start after that (flag false).
		int sessions = userLevel < 5 ? 2 : 5;
		
		if(guestFriendsSessionsCount >= sessions)
		{
			guestFriendsBadgeShown = false;
		} else {
			guestFriendsBadgeShown = true;
		}
		
		PlayerPrefs.SetInt (sessionsCountTag , guestFriendsSessionsCount);
		
		// Loads this user's new items and the shared list of shown kits.
		ReloadNewItemsList();
		LoadNewOfficialKitsIds();
	}
}
