/*
 * Stores selectable build-configuration strings in PlayerPrefs. Each BuildConfigurationData holds
 * named PredefinableString choices and either a selected key or a custom string, and saves them as
 * three prefs named by its id plus a suffix. SetupConfigs must run before any static data member
 * is used. It picks DEVELOPMENT or LIVE, builds the server choices from ServerConnection's list,
 * and creates each data object. Each constructor loads stored prefs, or falls back to the first
 * entry tagged for the set. RestorePredefinedDataSet and SaveAllPrefs then work across the objects
 * together.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;

/// <summary>
/// The current value comes from customData when useCustomData is set, and otherwise from
/// dataValues[currentKey]. The key survives while custom mode is on, so leaving custom mode returns
/// to it.
/// </summary>
public class BuildConfigurationData
{
	public BuildConfigurationData (string configDataId, Dictionary<string, PredefinableString> defaultValues, 
		BuildConfigurationPredefinedSet initialBuildConfigurationPredefinedSet)
	{
		// An empty dictionary is rejected as well as a null one. Without at least one entry there
		// would be nothing to select or fall back to.
		if (string.IsNullOrEmpty (configDataId) || defaultValues == null || defaultValues.Count <= 0) {
			throw new System.ArgumentException ("BuildConfigurationData initialized with null or invalid arguments!");
		}

		playerPrefsConfigDataId = configDataId;
		dataValues = defaultValues;

		Initialize (initialBuildConfigurationPredefinedSet);
	}

	public void Initialize (BuildConfigurationPredefinedSet initialBuildConfigurationPredefinedSet)
	{
		if (string.IsNullOrEmpty (playerPrefsConfigDataId) || dataValues == null || dataValues.Count <= 0) {
			throw new System.ArgumentException (
				"BuildConfigurationData's Initialize() has been called without playerPrefsConfigDataId or dataValues!");
		}

		// A missing pref yields the defaults given here. A stored 1 reads as true; -1 or a missing
		// int reads as false.
		currentKey = PlayerPrefs.GetString (playerPrefsConfigDataId + ppCurrentKey, null);
		useCustomData = PlayerPrefs.GetInt (playerPrefsConfigDataId + ppUseCustomData, -1) > 0;
		customData = PlayerPrefs.GetString (playerPrefsConfigDataId + ppCustomData, null);

		// This runs only on a first run or after prefs were cleared. It tries the requested set
		// first, then LIVE. If neither set tags any entry, currentKey stays as it was read.
		if (string.IsNullOrEmpty (currentKey) && !useCustomData) {
			if (!OverrideWithPredefinedSet (initialBuildConfigurationPredefinedSet)) {
				OverrideWithPredefinedSet (BuildConfigurationPredefinedSet.LIVE);
			}
		}
		
		// Writing back right away stores the fallback choice, so later runs take the stored path
		// instead of this one.
		RefreshValue ();
		SavePrefs ();
	}
	
	/// <summary>
	/// Takes the first tagged entry in the dictionary's enumeration order. customData is seeded
	/// with the same value, so switching to custom mode starts from it. Returns false and changes
	/// nothing when no entry is tagged for the set.
	/// </summary>
	public bool OverrideWithPredefinedSet (BuildConfigurationPredefinedSet predefinedSet) 
	{
		using (var dataValuesEnumerator = dataValues.GetEnumerator ()) {
			while (dataValuesEnumerator.MoveNext ()) {
				var record = dataValuesEnumerator.Current;
				if (record.Value.IsPredefinedFor (predefinedSet)) {
					currentKey = record.Key;
					currentValue = record.Value.value;
					
					useCustomData = false;
					customData = record.Value.value;
					
					SavePrefs ();
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Custom mode wins. A key missing from dataValues leaves currentValue unchanged rather than
	/// clearing it.
	/// </summary>
	protected void RefreshValue ()
	{
		if (useCustomData) {
			currentValue = customData;
		} else if (dataValues.ContainsKey (currentKey)) {
			currentValue = dataValues [currentKey].value;
		}
	}
	
	public void SavePrefs ()
	{
		PlayerPrefs.SetString (playerPrefsConfigDataId + ppCurrentKey, currentKey);
		// Stored as 1 or -1 to match the "> 0" test in Initialize.
		PlayerPrefs.SetInt (playerPrefsConfigDataId + ppUseCustomData, useCustomData ? 1 : -1);
		PlayerPrefs.SetString (playerPrefsConfigDataId + ppCustomData, customData);
	}
	
	/// <summary>
	/// An unknown key returns false and leaves the state alone. Reselecting the already active key
	/// in non-custom mode returns true without saving again. For example, SetKey("LIVE") while
	/// "LIVE" is active just returns true.
	/// </summary>
	public bool SetKey (string key)
	{
		if (!dataValues.ContainsKey (key)) {
			return false;
		}
		
		if (useCustomData || currentKey == null || !currentKey.Equals (key)) {
			useCustomData = false;
			currentKey = key;
			RefreshValue ();
			SavePrefs ();
		}
		
		return true;
	}
	
	/// <summary>
	/// Any string is accepted, including null or empty. It becomes currentValue right away and is
	/// saved.
	/// </summary>
	public void SetCustomData (string customData)
	{		
		useCustomData = true;
		this.customData = customData;
		RefreshValue ();
		SavePrefs ();
	}
	
	/// <summary>
	/// Copies the current value into customData only when custom mode is off and customData is
	/// empty. It does not save prefs, so the copy persists only after a later SavePrefs.
	/// </summary>
	public void PrepareCustomValue ()
	{
		if (useCustomData) {
			return;
		}
		
		if (!string.IsNullOrEmpty (customData)) {
			return;
		}
		
		customData = currentValue;
	}
	
	public string GetCustomValue ()
	{
		return customData;
	}
	
	public string GetDataValue (string key)
	{
		if (dataValues == null || !dataValues.ContainsKey (key) || dataValues [key] == null) {
			return null;
		}

		return dataValues [key].value;
	}
	
	/// <summary>
	/// Keys come back in the dictionary's enumeration order, which is the same order
	/// OverrideWithPredefinedSet scans.
	/// </summary>
	public string[] GetAllPossibileKeys ()
	{
		string[] returnValue = new string[dataValues.Count];
		int loopCounter = 0;
		
		using (var dataValuesEnumerator = dataValues.GetEnumerator ()) {
			while (dataValuesEnumerator.MoveNext ()) {
				var record = dataValuesEnumerator.Current;
				returnValue [loopCounter] = record.Key;
				loopCounter++;
			}
		}
		return returnValue;
	}
	
	/// <summary>
	/// Returns null in custom mode even though a key is still stored.
	/// </summary>
	public string GetCurrentKey ()
	{
		if (useCustomData) {
			return null;
		}
		return currentKey;
	}
	
	/// <summary>
	/// Refreshes lazily when the cached value is null or empty.
	/// </summary>
	public string GetCurrentValue ()
	{
		if (string.IsNullOrEmpty (currentValue)) {
			RefreshValue ();
		}		

		return currentValue;
	}
	
	public bool IsUsingCustomData ()
	{
		return useCustomData;
	}
	
	/// <summary>
	/// Produces, for example, "GFX-1: 'gfx-1'" or "Custom data: 'abc'".
	/// </summary>
	public string LogValueState ()
	{
		StringBuilder returnValue = new StringBuilder ();
		
		if (useCustomData) {
			returnValue.Append ("Custom data: ");
		} else {
			returnValue.Append (currentKey + ": ");
		}
		
		returnValue.Append ("'");
		returnValue.Append (currentValue);
		returnValue.Append ("'");
		
		return returnValue.ToString ();
	}

	/// <summary>
	/// Appended to the id, giving pref names such as "bcd_server_data_key".
	/// </summary>
	private static readonly string ppCurrentKey = "_key";
	private static readonly string ppUseCustomData = "_use_custom";
	private static readonly string ppCustomData = "_custom_data";

	protected string playerPrefsConfigDataId;
	
	protected string currentKey;
	protected string currentValue;
	
	protected bool useCustomData;
	protected string customData;
	
	protected Dictionary<string, PredefinableString> dataValues;
}

public static class BuildConfigurationHandling
{
	public static BuildConfigurationPredefinedSet thisPlatformPredefinedSet;
	
	public static BuildConfigurationData ServerData;
	public static BuildConfigurationData ConfigurationData;
	public static BuildConfigurationData AssetBundlePathData;
	public static BuildConfigurationData AssetBundlePostfixData;
	public static BuildConfigurationData LatestFileNameData;
	public static BuildConfigurationData BTLData;
	public static BuildConfigurationData TimestampData;
	public static BuildConfigurationData ServicesData;

	/// <summary>
	/// For each ServerCategory value, the first serverDataList entry with that category becomes a
	/// choice keyed by the category name. Categories with no entry are left out. If none match, the
	/// ServerData constructor throws ArgumentException.
	/// </summary>
	public static void SetupConfigs ()
	{
		if (PluginsUtils.IsDevelopmentBuild ()) {
			thisPlatformPredefinedSet = BuildConfigurationPredefinedSet.DEVELOPMENT;
		} else {
			thisPlatformPredefinedSet = BuildConfigurationPredefinedSet.LIVE;
		}

		global::ServerData.ServerCategory[] enumValues = (global::ServerData.ServerCategory[])System.Enum.GetValues (typeof(global::ServerData.ServerCategory));
		Dictionary<string, PredefinableString> servedData = new Dictionary<string, PredefinableString> ();
		for (int i = 0; i < enumValues.Length; i++) {
			for (int j = 0; j < ServerConnection.Instance.serverDataList.Count; j++) {
				if (ServerConnection.Instance.serverDataList [j].category == enumValues [i]) {
					// The three defaultForSet fields pass through params as the sets this URL is
					// tagged for.
					servedData.Add (enumValues [i].ToString (), 
				               new PredefinableString (ServerConnection.Instance.serverDataList [j].url,
					               ServerConnection.Instance.serverDataList [j].defaultForSet1,
					               ServerConnection.Instance.serverDataList [j].defaultForSet2, 
					               ServerConnection.Instance.serverDataList [j].defaultForSet3
					)
					);
					break;
				}
			}
		}
		
		ServerData = new BuildConfigurationData ("bcd_server_data", servedData, thisPlatformPredefinedSet);

		// Only "LIVE" is tagged, for LIVE and TEST_BUNDLES. With DEVELOPMENT as the initial set
		// nothing matches, so Initialize falls back to LIVE and selects "LIVE".
		ConfigurationData = new BuildConfigurationData ("bcd_configuration_data", new Dictionary<string, PredefinableString> ()
		                              {
				{"LIVE", new PredefinableString ("http://v3-cdn.gamecontent.example", 
					BuildConfigurationPredefinedSet.LIVE, 
					BuildConfigurationPredefinedSet.TEST_BUNDLES)},				
                {"LIVE https", new PredefinableString ("https://v3-cdn.gamecontent.example")}
                }, thisPlatformPredefinedSet);
		
		AssetBundlePathData = new BuildConfigurationData ("bcd_asset_bundle_path_data", new Dictionary<string, PredefinableString> ()
		                              {
				{"LIVE", new PredefinableString ("http://v3-cdn.gamecontent.example", 
					BuildConfigurationPredefinedSet.LIVE, 
					BuildConfigurationPredefinedSet.TEST_CONFIG)},				
                {"LIVE https", new PredefinableString ("https://v3-cdn.gamecontent.example")}
                }, thisPlatformPredefinedSet);

		// GFX-1 is tagged for four sets. The untagged entries can only be reached through SetKey.
		AssetBundlePostfixData = new BuildConfigurationData ("bcd_asset_bundle_postfix_data", new Dictionary<string, PredefinableString> ()
		                              {
				{"GFX-1", new PredefinableString ("gfx-1", 
					BuildConfigurationPredefinedSet.EDITOR, 
					BuildConfigurationPredefinedSet.DEVELOPMENT,
					BuildConfigurationPredefinedSet.TEST_CONFIG,
					BuildConfigurationPredefinedSet.LIVE)},	
               	{"GFX-2", new PredefinableString ("gfx-2")},
               	{"GFX-TEST", new PredefinableString ("gfx-test")}
               	
                }, thisPlatformPredefinedSet);
		
		// TEST_CONFIG selects LATEST_LIVE_TEST; the other four listed sets select LATEST.
		LatestFileNameData = new BuildConfigurationData ("bcd_local_file_name_data", new Dictionary<string, PredefinableString> ()
		                              {
				{"LATEST", new PredefinableString ("latest.txt", 
					BuildConfigurationPredefinedSet.EDITOR, 
					BuildConfigurationPredefinedSet.DEVELOPMENT, 
					BuildConfigurationPredefinedSet.TEST_BUNDLES, 
					BuildConfigurationPredefinedSet.LIVE)},
                {"LATEST_LOCAL", new PredefinableString ("latest_local.txt")},
				{"LATEST_LIVE_TEST", new PredefinableString ("latest_live_test.txt", 
					BuildConfigurationPredefinedSet.TEST_CONFIG)}
                }, thisPlatformPredefinedSet);

		BTLData = new BuildConfigurationData("bcd_btl_data", new Dictionary<string, PredefinableString>()
			{
				{"STANDARD", new PredefinableString("STANDARD", BuildConfigurationPredefinedSet.EDITOR,
					BuildConfigurationPredefinedSet.DEVELOPMENT, 
					BuildConfigurationPredefinedSet.TEST_CONFIG, 
					BuildConfigurationPredefinedSet.TEST_BUNDLES, 
					BuildConfigurationPredefinedSet.LIVE)}
			},thisPlatformPredefinedSet);

		TimestampData = new BuildConfigurationData("bcd_timestamp_data", new Dictionary<string, PredefinableString>()
			{
				{"DEVICE", new PredefinableString("DEVICE", BuildConfigurationPredefinedSet.EDITOR,
					BuildConfigurationPredefinedSet.DEVELOPMENT, 
					BuildConfigurationPredefinedSet.TEST_CONFIG, 
					BuildConfigurationPredefinedSet.TEST_BUNDLES, 
					BuildConfigurationPredefinedSet.LIVE)}
			},thisPlatformPredefinedSet);

		// Stores the enum member's name as text, tagged only for LIVE. A DEVELOPMENT start
		// therefore also falls back to LIVE.
		ServicesData = new BuildConfigurationData("bcd_services_data", new Dictionary<string, PredefinableString>(){
				{"LIVE", new PredefinableString(ServiceEnvironment.Live.ToString(),
						BuildConfigurationPredefinedSet.LIVE)}
			},thisPlatformPredefinedSet);
	}
	
	/// <summary>
	/// Each object except TimestampData moves to its first entry tagged for the set; TimestampData
	/// only rewrites its current prefs. An object with no tagged entry keeps its selection.
	/// </summary>
	public static void RestorePredefinedDataSet (BuildConfigurationPredefinedSet predefinedSet)
	{
		ServerData.OverrideWithPredefinedSet (predefinedSet);
		ConfigurationData.OverrideWithPredefinedSet (predefinedSet);
		AssetBundlePathData.OverrideWithPredefinedSet (predefinedSet);
		AssetBundlePostfixData.OverrideWithPredefinedSet (predefinedSet);
		LatestFileNameData.OverrideWithPredefinedSet (predefinedSet);
		BTLData.OverrideWithPredefinedSet (predefinedSet);
		TimestampData.SavePrefs();
		ServicesData.OverrideWithPredefinedSet (predefinedSet);
	}
	
	public static void SaveAllPrefs ()
	{
		ServerData.SavePrefs ();
		ConfigurationData.SavePrefs ();
		AssetBundlePathData.SavePrefs ();
		AssetBundlePostfixData.SavePrefs ();
		LatestFileNameData.SavePrefs ();
		BTLData.SavePrefs ();
		TimestampData.SavePrefs();
		ServicesData.SavePrefs ();
	}
}


/// <summary>
/// A value plus the predefined sets that may select it by default.
/// </summary>
public class PredefinableString
{
	public string value;
	public BuildConfigurationPredefinedSet[] useInPredefinedSets;
	
	public PredefinableString (string value)
	{
		this.value = value;
		this.useInPredefinedSets = null;
	}
	
	public PredefinableString (string value, params BuildConfigurationPredefinedSet[] useInPredefinedSets)
	{
		this.value = value;
		this.useInPredefinedSets = useInPredefinedSets;
	}
	
	/// <summary>
	/// A null list, from the one-argument constructor, or an empty params list never matches, so
	/// such values are reachable only by key or as custom data.
	/// </summary>
	public bool IsPredefinedFor (BuildConfigurationPredefinedSet predefinedSet)
	{
		if (useInPredefinedSets == null) {
			return false;
		}
		
		for (int i = 0; i < useInPredefinedSets.Length; i++) {
			if (useInPredefinedSets [i] == predefinedSet) {
				return true;
			}
		}
		
		return false;
	}
}
