/*
 * Adds private config readers and several nested data types to the partial ConfigurationManager.
 * The ParseABTest overloads fetch an entry through ExtractValue. When that entry is a dictionary
 * with a "name" key, they pick the player's group for that test from SoccerABTests, or the control
 * group if the test is inactive, and read the value stored under that group. The ParseKVMap
 * overloads work the same way, but they choose the key from KVMapHolderManager's current value for
 * the entry's name. An entry that is not such a dictionary falls back to the matching
 * Extract*FromDictionary reader with the same key and default.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.XPath;

using soccer;

public partial class ConfigurationManager : MonoBehaviour {

    #region Instance
    public static bool IsUploadingConfig = false;

    private int ParseABTest (string abtest, Dictionary<string, object> argDict, int defaultValue)
    {
        Dictionary<string, object> aBtestDict = ExtractValue(abtest, argDict) as Dictionary<string, object>;

        if (aBtestDict != null){

            if(aBtestDict.ContainsKey("name")){

                string targetGroup = string.Empty;

                // While the named test is inactive, the entry stored under ControlGroupName is
                // read instead of a test group's entry.
                if (SoccerABTests.Instance.IsAbTestActive(aBtestDict["name"] as string))
                {
                    targetGroup = SoccerABTests.Instance.GetGroupForAbTest(aBtestDict["name"] as string);
                }
                else
                {
                    //controlgroup!!
                    targetGroup = SoccerABTests.Instance.ControlGroupName;
                }

                if(aBtestDict.ContainsKey(targetGroup))
                {
                    string val = aBtestDict[targetGroup].ToString();
                    int outPt = defaultValue;

                    // A missing group key or empty text returns defaultValue. Otherwise
                    // int.TryParse writes 0 when it fails, so a group value of "25" gives 25, but
                    // "abc" gives 0 rather than defaultValue.
                    if (!string.IsNullOrEmpty(val)){
                        int.TryParse(val, out outPt);
                    }

                    return outPt;
                }
                else
                    return defaultValue;

            }
            else
                return ExtractIntFromDictionary(abtest, argDict, defaultValue);
        }
        else return ExtractIntFromDictionary(abtest, argDict, defaultValue);
    }

    private string ParseABTest(string abtest, Dictionary<string, object> argDict, string defaultValue)
    {
        Dictionary<string, object> aBtestDict = ExtractValue(abtest, argDict) as Dictionary<string, object>;

        if (aBtestDict != null)
        {

            if (aBtestDict.ContainsKey("name"))
            {

                string targetGroup = string.Empty;

                if (SoccerABTests.Instance.IsAbTestActive(aBtestDict["name"] as string))
                {
                    targetGroup = SoccerABTests.Instance.GetGroupForAbTest(aBtestDict["name"] as string);
                }
                else
                {
                    //controlgroup!!
                    targetGroup = SoccerABTests.Instance.ControlGroupName;
                }

                if (aBtestDict.ContainsKey(targetGroup))
                {
                    // Only string values count here: `as string` turns a number or a nested
                    // dictionary stored under the group into null, and that returns defaultValue.
                    string val = aBtestDict[targetGroup] as string;
                
                    if (val != null){
                        return val;
                    }
                    else return defaultValue;

                }
                else
                    return defaultValue;

            }
            else
                return ExtractStringFromDictionary(abtest, argDict, defaultValue);
        }
        else return ExtractStringFromDictionary(abtest, argDict, defaultValue);
    }

    private int ParseKVMap(string kvName, Dictionary<string, object> argDict, int defaultValue)
    {

        Dictionary<string, object> kvMapDict = ExtractValue(kvName, argDict) as Dictionary<string, object>;

        if (kvMapDict != null){

            if(kvMapDict.ContainsKey("name")){

                // The key into the entry is KVMapHolderManager's current value for the entry's
                // name. With no KVMapHolderManager, the "default" key is used, and a null value
                // from GetValueForKey leaves defaultValue in place below.
                string mapkey = null;

                //get current value on map
                if(Manager<KVMapHolderManager>.Get() != null){
                    mapkey = Manager<KVMapHolderManager>.Get().GetValueForKey(kvMapDict["name"].ToString());
                }else{
                    mapkey = "default";
                }



                int outPt = defaultValue;

                if(mapkey != null && kvMapDict.ContainsKey(mapkey)){

                    string val = kvMapDict[mapkey].ToString();

                    if (!string.IsNullOrEmpty(val)){
                        // int.TryParse leaves 0 in outPt when it fails, so a non-numeric map value
                        // returns 0 rather than defaultValue.
                        int.TryParse(val, out outPt);
                    }
                                        

                }

                return outPt;
            }
            else
                return ExtractIntFromDictionary(kvName, argDict, defaultValue);
        }
        else return ExtractIntFromDictionary(kvName, argDict, defaultValue);
    }

    private bool ParseKVMap(string kvName, Dictionary<string, object> argDict, bool defaultValue)
    {

        Dictionary<string, object> kvMapDict = ExtractValue(kvName, argDict) as Dictionary<string, object>;

        if (kvMapDict != null){

            if(kvMapDict.ContainsKey("name")){

                string mapkey = null;

                //get current value on map
                if(Manager<KVMapHolderManager>.Get() != null){
                    mapkey = Manager<KVMapHolderManager>.Get().GetValueForKey(kvMapDict["name"].ToString());
                }else{
                    mapkey = "default";
                }



                bool outPt = defaultValue;

                if(mapkey != null && kvMapDict.ContainsKey(mapkey)){

                    string val = kvMapDict[mapkey].ToString();

                    // Empty text and the literal "none" keep defaultValue. Otherwise bool.TryParse
                    // accepts "true" or "false" in any letter case. On failure it sets outPt to
                    // false, after which "1" gives true and "0" gives false, so any other text
                    // such as "yes" ends as false, not defaultValue.
                    if(!string.IsNullOrEmpty(val) && !val.Equals("none")){

                        if(!bool.TryParse(val, out outPt)){
                            
                            if (val.Equals("1"))
                            {
                                outPt = true;
                            }
                            else if (val.Equals("0"))
                            {
                                outPt = false;
                            }


                        }


                    }
                                        

                }

                return outPt;
            }
            else
                return ExtractBoolFromDictionary(kvName, argDict, defaultValue);
        }
        else return ExtractBoolFromDictionary(kvName, argDict, defaultValue);
    }


    #endregion

    #region SERVER DOWN

    /// <summary>
    /// Plain holder for the server-down message fields. ToString prints canRetry under the label
    /// "showRetry" and does not print canContinue.
    /// </summary>
    public class ServerDownInfo
    {
        public string title;
        public string subtitle;
        public long endTimestamp;

        public bool canRetry;
        public bool canContinue;

        public override string ToString()
        {
            string ret = string.Empty;

            ret += "title : " + title + "\n";
            ret += "subtitle : " + subtitle +"\n";
            ret += "endTimestamp : " + endTimestamp + "\n";
            ret += "showRetry : " + canRetry + "\n";

            return ret;
        }
    }

    #endregion

    #region PROMO_INFO

    /// <summary>
    /// Serializable, so PromoSystemID and PromoTextAsset can be set in the inspector. The fields
    /// marked HideInInspector are filled at runtime while the promo data is fetched.
    /// </summary>
    [System.Serializable]
    public class PromoSystemData
    {
        public string PromoSystemID;

        public TextAsset PromoTextAsset;

        //Scratch leftovers, do not set in the inspector
        [HideInInspector]
        public bool Downloaded;
        [HideInInspector]
        public WWW Request;
        [HideInInspector]
        public bool Error;
        [HideInInspector]
        public string LatestDataString;
    }

    #endregion

    #region Customization Extras

    public class CustomizationInfoData{
        public EquipStatIncreaseTypes stat;
        public float lv_0;
        public float lv_1;
        public float lv_2;
        public float lv_3;

        /// <summary>
        /// Levels 0 to 3 map to lv_0 through lv_3. Any other level, for example 4 or -1, returns
        /// -1, which marks a level with no configured amount.
        /// </summary>
        public float GetAmountByLevel(int iLevel){
            if(iLevel == 0){
                return lv_0;
            }else if(iLevel == 1){
                return lv_1;
            }else if(iLevel == 2){
                return lv_2;
            }else if(iLevel == 3){
                return lv_3;
            }

            return -1;
        }
    }

    public enum EquipStatIncreaseTypes{
        None,
        MoreGold,
        MoreXpOnWin,
        CoinsProtection
    }
    #endregion

    #region LAG COMPENSATE

    
    public struct AISkillsGoalkeeper
    {
        public float baseSaveChance;
    }

    public struct AISkillsStrikerFK
    {
        public float slowShotChance;
        public float normalShotChance;
        public float willGoalChance;
    }

    public struct AISkillsStrikerSR
    {
        public float[] baseAngleAccuracy;
        public float[] baseBullseyeFixedAccuracy;
        public float[] baseBullseyeFixedPerfectChance;
        public float nextShotDelayMin;
        public float nextShotDelayMax;
        public float nextShotDelayMinWallsCoeff;
        public float nextShotDelayMaxWallsCoeff;
        public float nextShotDelayMinMovingWallsCoeff;
        public float nextShotDelayMaxMovingWallsCoeff;
    }
    #endregion


    #region SHOP

    //this struct hold the information on how the price of a product increase
    public struct IncrementalPriceData
    {
        public uint bracket;
        public uint price;
        public uint previousPrice;
        public uint freePercentage;
        public CostData.CurrencyType currency;
    }

    #endregion

    #region UPLOAD CONFIGURATION

    public enum StringFormatExtraction
    {
        None,
        ForceLowercase,
        ForceUppercase,
        ForceCapitalize,
        ForceLowercaseCapitalized
    }


    #endregion
}
