/*
 * Reads typed settings out of string-keyed configuration dictionaries for the ConfigurationManager
 * partial class: booleans, yes/no flags, numbers, rects, vectors, colors, arrays, enums and
 * day-count dates. Most readers fall back to a default, null or neutral value when an entry is
 * absent or cannot be parsed. Most readers fetch the raw value through ExtractValue or
 * ExtractNullableString and parse its string form, while the array and enum readers first check
 * ContainsKey, so a missing key gives null or the default. Further down, small accessors read
 * video-ad, social and general settings from the class's shared dictionaries. BuyFakeInApp turns a
 * purchase id into grant calls on ServerConnection plus a list of user_info_update deltas, and
 * target point values are read and written through targetsDictionary.
 */
using Soccer;
using Soccer.Targets;
using soccer;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public partial class ConfigurationManager : MonoBehaviour
{
    /// <summary>
    /// Returns null unless the value parses. Boolean.TryParse accepts "true" and "false" in any
    /// letter case, and "1" and "0" are also taken, so "TRUE" gives true and "0" gives false.
    /// "yes", "none", an empty string or "2" all give null.
    /// </summary>
    public Boolean? ExtractNullableBoolFromDictionary(String paramName, Dictionary<String, object> dictionary)
    {
        Boolean? result = null;
        Boolean boolParsedResult;

        String stringValue = ExtractNullableString(paramName, dictionary);
        // "none" is treated like an absent entry, so it yields null without any parse attempt.
        if (!String.IsNullOrEmpty(stringValue) && !stringValue.Equals("none"))
        {
            if (Boolean.TryParse(stringValue, out boolParsedResult))
            {
                result = boolParsedResult;
            }
            else if (stringValue.Equals("1"))
            {
                result = true;
            }
            else if (stringValue.Equals("0"))
            {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Compares case-insensitively after ToLower: "Yes" gives true, "NO" gives false, and any other
    /// text or an empty value leaves defaultValue. The "no" branch only runs when defaultValue is
    /// true, because with a false default the result is already false.
    /// </summary>
    public bool ExtractYesOrNoFromDictionary(String paramName, Dictionary<String, object> dictionary, bool defaultValue = false)
    {
        var result = defaultValue;
        var stringValue = ExtractNullableString(paramName, dictionary);
        if (!String.IsNullOrEmpty(stringValue))
        {
            var yesNoValueLowercase = stringValue.ToLower();
            if (yesNoValueLowercase.Equals("yes"))
            {
                result = true;
            }
            else if (defaultValue && yesNoValueLowercase.Equals("no"))
            {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike ExtractYesOrNoFromDictionary there is no default: "yes" and "no" in any case map to
    /// true and false, and everything else, including "true" or "1", stays null.
    /// </summary>
    public bool? ExtractNullableYesOrNoFromDictionary(String paramName, Dictionary<String, object> dictionary)
    {
        bool? result = null;
        String stringValue = ExtractNullableString(paramName, dictionary);

        if (!String.IsNullOrEmpty(stringValue))
        {
            String yesNoValueLowercase = stringValue.ToLower();
            if (yesNoValueLowercase.Equals("yes"))
            {
                result = true;
            }
            else if (yesNoValueLowercase.Equals("no"))
            {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Expects "x,y,width,height" with invariant-culture floats, so "10,20,300.5,40" gives Rect(10,
    /// 20, 300.5, 40). Parts after the fourth are ignored, and fewer than four parts or any failed
    /// parse returns defaultValue.
    /// </summary>
    public Rect ExtractRectFromDictionary(String param, Dictionary<String, object> dictionary, Rect defaultValue)
    {
        String value = ExtractValue(param, dictionary).ToString();
        if (String.IsNullOrEmpty(value))
        {
            return defaultValue;
        }

        String[] rectParameters = value.Split(',');
        if (rectParameters.Length < 4)
        {
            return defaultValue;
        }

        Single x;
        Single y;
        Single w;
        Single h;
        // The && chain stops at the first failure, so one bad component returns the default rather
        // than a partly filled Rect.
        if (Single.TryParse(rectParameters[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
            Single.TryParse(rectParameters[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y) &&
            Single.TryParse(rectParameters[2], NumberStyles.Float, CultureInfo.InvariantCulture, out w) &&
            Single.TryParse(rectParameters[3], NumberStyles.Float, CultureInfo.InvariantCulture, out h))
        {
            return new Rect(x, y, w, h);
        }
        return defaultValue;
    }

    /// <summary>
    /// This parse uses the device's current culture, unlike the invariant-culture parsing in the
    /// rect, vector and float array readers, so how decimal text is read here depends on the device
    /// settings; unparsable text returns defaultValue.
    /// </summary>
    public float ExtractFloatFromDictionary(String param, Dictionary<String, object> dictionary, Single defaultValue = 0.0f)
    {
        Single result;
        if (Single.TryParse(ExtractValue(param, dictionary).ToString(), out result))
        {
            return result;
        }
        return defaultValue;
    }

    /// <summary>
    /// Convert.ToInt32 works on the raw object. A string "12" gives 12, a boxed double 12.5 is
    /// rounded to the even neighbour 12, and a null gives 0. Any conversion exception, such as the
    /// text "12.5" or "abc", returns defaultValue.
    /// </summary>
    public int ExtractIntFromDictionary(String param, Dictionary<String, object> dictionary, int defaultValue = 0)
    {
        try
        {
            return Convert.ToInt32(ExtractValue(param, dictionary));
        }
        catch(Exception)
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Only string values are accepted: a number stored in the dictionary is not a String, so the
    /// as-cast gives null and defaultValue is returned. "none" and empty text also give the
    /// default.
    /// </summary>
    public String ExtractStringFromDictionary(String paramName, Dictionary<String, object> dictionary, String defaultValue = "")
    {
        String result = defaultValue;
        String stringValue = ExtractValue(paramName, dictionary) as String;

        if (!String.IsNullOrEmpty(stringValue) && !stringValue.Equals("none"))
        {
            result = stringValue;
        }
        return result;
    }

    /// <summary>
    /// Parses underscore-separated components with the invariant culture, e.g. "1_2.5_3" gives (1,
    /// 2.5, 3). A failed TryParse writes 0 into that axis, so "1_x_3" gives (1, 0, 3). Fewer than
    /// three parts returns Vector3.one, and a non-string value makes Split run on null, which the
    /// catch also turns into Vector3.one.
    /// </summary>
    public Vector3 ExtractVector3FromString(String param, Dictionary<String, object> dictionary)
    {
        try
        {
            String[] vector3Parameters = (ExtractValue(param, dictionary) as String).Split('_');
            Vector3 result = Vector3.one;

            if (vector3Parameters.Length > 2)
            {
                Single.TryParse(vector3Parameters[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.x);
                Single.TryParse(vector3Parameters[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.y);
                Single.TryParse(vector3Parameters[2], NumberStyles.Float, CultureInfo.InvariantCulture, out result.z);
                return result;
            }
            return Vector3.one;
        }
        catch (Exception)
        {
            return Vector3.one;
        }
    }

    /// <summary>
    /// With four or more parts each axis is parsed, e.g. "1_2_3_4" gives (1, 2, 3, 4). With fewer
    /// parts only the first is used and copied to every axis, so "0.5" gives (0.5, 0.5, 0.5, 0.5)
    /// and "1_2" gives (1, 1, 1, 1). Failure yields Vector4.zero, not Vector4.one as in the Vector3
    /// reader.
    /// </summary>
    public Vector4 ExtractVector4FromString(String param, Dictionary<String, object> dictionary)
    {
        try
        {
            String[] vector4Parameters = (ExtractValue(param, dictionary) as String).Split('_');
            Vector4 result = Vector4.one;

            if (vector4Parameters.Length > 3)
            {
                Single.TryParse(vector4Parameters[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.x);
                Single.TryParse(vector4Parameters[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.y);
                Single.TryParse(vector4Parameters[2], NumberStyles.Float, CultureInfo.InvariantCulture, out result.z);
                Single.TryParse(vector4Parameters[3], NumberStyles.Float, CultureInfo.InvariantCulture, out result.w);
                return result;
            }
            else if (vector4Parameters.Length > 0)
            {
                // Split always returns at least one element, so every input with fewer than four
                // parts reaches this branch. Only a failed parse of the first part falls through
                // to zero.
                if (Single.TryParse(vector4Parameters[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.x))
                {
                    result.y = result.z = result.w = result.x;
                    return result;
                }
            }
            return Vector4.zero;
        }
        catch (Exception)
        {
            return Vector4.zero;
        }
    }

    /// <summary>
    /// "3_4" gives (3, 4). A single part or a non-string value gives Vector2.zero, and a failed
    /// component parse leaves that axis at 0.
    /// </summary>
    public Vector2 ExtractVector2FromString(String param, Dictionary<String, object> dictionary)
    {
        try
        {
            String[] vector2Parameters = (ExtractValue(param, dictionary) as String).Split('_');
            Vector2 result = Vector2.zero;

            if (vector2Parameters.Length > 1)
            {
                Single.TryParse(vector2Parameters[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.x);
                Single.TryParse(vector2Parameters[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.y);
                return result;
            }
            return Vector2.zero;
        }
        catch (Exception)
        {
            return Vector2.zero;
        }
    }

    /// <summary>
    /// Accepts two forms. With at least three comma-separated parts, the numbers are 0 to 255
    /// channels parsed in the current culture: "255,128,0" becomes Color(1, about 0.502, 0, 1), and
    /// a fourth part sets alpha. Otherwise the text is read as hex with "#" and "0x" removed, so
    /// "#FF8000" gives Color32(255, 128, 0, 255). Any parse or Substring exception, such as fewer
    /// than six hex digits, returns white.
    /// </summary>
    public Color32 ExtractColorFromString(String param, Dictionary<String, object> dictionary)
    {
        try
        {
            String stringValue = ExtractValue(param, dictionary).ToString();
            String[] rgbaParams = stringValue.Split(',');

            // Returning a Color from a Color32 method relies on Unity's implicit Color-to-Color32
            // conversion, which scales the 0 to 1 channels back to bytes.
            if (rgbaParams.Length >= 3)
            {
                if (rgbaParams.Length == 3)
                    return new Color(float.Parse(rgbaParams[0]) / 255.0f,
                        float.Parse(rgbaParams[1]) / 255.0f,
                        float.Parse(rgbaParams[2]) / 255.0f, 1f);
                else
                    return new Color(float.Parse(rgbaParams[0]) / 255.0f,
                        float.Parse(rgbaParams[1]) / 255.0f,
                        float.Parse(rgbaParams[2]) / 255.0f,
                        float.Parse(rgbaParams[3]) / 255.0f);
            }

            // Upper-casing first lets a single Replace remove both the "0x" and "0X" prefixes.
            stringValue = stringValue.ToUpper();
            stringValue = stringValue.Replace("0X", String.Empty);
            stringValue = stringValue.Replace("#", String.Empty);

            Byte alpha = 255;

            Byte red = Byte.Parse(stringValue.Substring(0, 2), NumberStyles.HexNumber);
            Byte green = Byte.Parse(stringValue.Substring(2, 2), NumberStyles.HexNumber);
            Byte blue = Byte.Parse(stringValue.Substring(4, 2), NumberStyles.HexNumber);

            // Only the first eight hex digits matter: "FF800080" gets alpha 0x80, which is 128,
            // while six or seven digits keep alpha 255.
            if (stringValue.Length >= 8)
            {
                alpha = Byte.Parse(stringValue.Substring(6, 2), NumberStyles.HexNumber);
            }

            return new Color32(red, green, blue, alpha);
        }
        catch (Exception)
        {
            return Color.white;
        }
    }

    /// <summary>
    /// Uses the same hex rules as the dictionary overload, but with TryParse and no exception
    /// handler. The length check runs on the raw text, before "#" or "0x" is removed, so "#FFAA33"
    /// (seven characters) passes and is read as 255, 170, 51.
    /// </summary>
    public Color32 ExtractColorFromString(String hex)
    {
        if (string.IsNullOrEmpty(hex) || hex.Length < 6)
        {
            return Color.white;
        }
        hex = hex.ToUpper();
        hex = hex.Replace("0X", string.Empty);
        hex = hex.Replace("#", string.Empty);
        byte alpha = 255;

        byte red;
        byte green;
        byte blue;
        if (!byte.TryParse(hex.Substring(0, 2), NumberStyles.HexNumber, null, out red) ||
            !byte.TryParse(hex.Substring(2, 2), NumberStyles.HexNumber, null, out green) ||
            !byte.TryParse(hex.Substring(4, 2), NumberStyles.HexNumber, null, out blue))
        {
            return Color.white;
        }
        // Because of the && short-circuit, alpha is parsed only when eight or more digits remain;
        // with six digits it keeps 255.
        if (hex.Length >= 8 && !byte.TryParse(hex.Substring(6, 2), NumberStyles.HexNumber, null, out alpha))
        {
            return Color.white;
        }
        return new Color32(red, green, blue, alpha);
    }

    /// <summary>
    /// Returns null when the key is missing. A non-string value such as a stored number becomes a
    /// one-element array through ExtractIntFromDictionary, so 7 gives [7]. A string goes through
    /// extractIntArrayFromString.
    /// </summary>
    public int[] extractIntArrayFromDictionary(String param, Dictionary<String, object> dictionary)
    {
        int[] result;
        if (dictionary.ContainsKey(param))
        {
            String value = ExtractValue(param, dictionary) as String;
            if (value == null)
            {
                result = new int[1];
                result[0] = ExtractIntFromDictionary(param, dictionary);
            }
            else
            {
                result = extractIntArrayFromString(value);
            }
        }
        else
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// A missing key and a non-string value both give null here; there is no single-value fallback
    /// as in the int and float array readers.
    /// </summary>
    public string[] extractStringArrayFromDictionary(String param, Dictionary<String, object> dictionary)
    {
        string[] result;
        if (dictionary.ContainsKey(param))
        {
            var value = ExtractValue(param, dictionary) as String;
            if (value != null)
            {
                result = extractStringArrayFromString(value);
            }
            else
            {
                result = null;
            }
        }
        else
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Mirrors the int version: a non-string value becomes a one-element array through
    /// ExtractFloatFromDictionary, and a string is split on commas.
    /// </summary>
    public float[] extractFloatArrayFromDictionary(String param, Dictionary<String, object> dictionary)
    {
        float[] result;
        if (dictionary.ContainsKey(param))
        {
            String value = ExtractValue(param, dictionary) as String;
            if (value == null)
            {
                result = new float[1];
                result[0] = ExtractFloatFromDictionary(param, dictionary);
            }
            else
            {
                result = extractFloatArrayFromString(value);
            }
        }
        else
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Splits on commas and trims each entry, so "a, b ,c" gives ["a", "b", "c"]. Empty entries are
    /// kept: "a,,b" gives three items with an empty middle one.
    /// </summary>
    public string[] extractStringArrayFromString(String sourceString)
    {
        string[] result = sourceString.Split(',');
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = result[i].Trim();
        }
        return result;
    }

    /// <summary>
    /// The array length always equals the number of comma parts, and an entry that fails
    /// int.TryParse becomes 0. For example "1, x,3" gives [1, 0, 3], since int.TryParse allows the
    /// leading space.
    /// </summary>
    public int[] extractIntArrayFromString(String sourceString)
    {
        String[] values = sourceString.Split(',');
        int[] result = new int[values.Length];

        for (int i = 0; i < values.Length; i++)
        {
            int.TryParse(values[i], out result[i]);
        }
        return result;
    }

    /// <summary>
    /// Same shape as the int version but parsed with the invariant culture, so "0.5,abc,2" gives
    /// [0.5, 0, 2].
    /// </summary>
    public float[] extractFloatArrayFromString(String sourceString)
    {
        String[] values = sourceString.Split(',');
        float[] result = new float[values.Length];

        for (int i = 0; i < values.Length; i++)
        {
            Single.TryParse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]);
        }
        return result;
    }

    /// <summary>
    /// Enum.Parse is case-sensitive here, so the formatting option lets config text in another
    /// letter case match a member name. An empty string, an unmatched name or any other parse
    /// exception returns defaultValue. Enum.Parse also accepts numeric text, so "2" yields the
    /// value 2 of T whether or not a member has that value.
    /// </summary>
    public T ExtractEnumFromString<T>(String sourceString, T defaultValue = default(T), StringFormatExtraction stringFormatExtraction = StringFormatExtraction.None)
    {
        if (string.IsNullOrEmpty(sourceString))
        {
            return defaultValue;
        }
        switch (stringFormatExtraction)
        {
            case StringFormatExtraction.ForceCapitalize:
                sourceString = sourceString.Capitalize();
                break;

            case StringFormatExtraction.ForceLowercase:
                sourceString = sourceString.ToLower();
                break;

            case StringFormatExtraction.ForceUppercase:
                sourceString = sourceString.ToUpper();
                break;

            case StringFormatExtraction.ForceLowercaseCapitalized:
                sourceString = sourceString.ToLower().Capitalize();
                break;

            default:
                break;
        }
        try
        {
            return (T)Enum.Parse(typeof(T), sourceString);
        }
        catch
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// A missing key and a non-string value both return defaultValue without parsing. Only strings
    /// reach ExtractEnumFromString, with the same formatting option.
    /// </summary>
    public T ExtractEnumFromDictionary<T>(String param, Dictionary<String, object> dictionary, T defaultValue = default(T), StringFormatExtraction stringFormatExtraction = StringFormatExtraction.None)
    {
        if (dictionary.ContainsKey(param))
        {
            String value = ExtractValue(param, dictionary) as String;
            if (value != null)
            {
                return this.ExtractEnumFromString(value, defaultValue, stringFormatExtraction);
            }
            else
            {
                return defaultValue;
            }
        }
        else
        {
            return defaultValue;
        }
    }



    /// <summary>
    /// Reads the text as a day count with a fractional part, shifts it by 25569 days and multiplies
    /// by 86400 seconds per day. The rounded seconds are then passed to
    /// GameUtils.GetDateTimeFromUnixTimestamp. For example, 25570.5 gives 1.5 × 86400 = 129600
    /// seconds. Unparsable text returns null, and the float parse uses the current culture.
    /// </summary>
    public System.DateTime? ExtractGDateFromString(string stringValue)
    {
        float floatValue;
        if (float.TryParse(stringValue, out floatValue))
        {
            int secondsTimeSinceExcelEpoch = Mathf.RoundToInt((floatValue - 25569f) * 86400f);
            return GameUtils.GetDateTimeFromUnixTimestamp(secondsTimeSinceExcelEpoch);
        }
        return null;
    }

    /// <summary>
    /// Applies the same conversion to a number already in hand, with no null case: 25569 itself
    /// gives 0 seconds.
    /// </summary>
    public System.DateTime? ExtractGDateFromFloat(float value)
    {
        int secondsTimeSinceExcelEpoch = Mathf.RoundToInt((float)(value - 25569) * 86400);
        return GameUtils.GetDateTimeFromUnixTimestamp(secondsTimeSinceExcelEpoch);
    }

    /// <summary>
    /// A missing key, an unparsable value (read as 0) or any value at or below 0 returns null, so
    /// only positive day counts become dates.
    /// </summary>
    public System.DateTime? ExtractGDateFromDictionary(string param, Dictionary<string, Object> dictionary)
    {
        if (dictionary.ContainsKey(param))
        {
            float value = ExtractFloatFromDictionary(param, dictionary, 0);
            if (value > 0)
            {
                return ExtractGDateFromFloat(value);
            }
            else
                return null;
        }
        return null;
    }

    //VIDEO Ads 
    public VideoAdsData VideoAds_Getdata(VideoAdsData.VideoAdsType type)
    {
        // Every video-ad reader looks up videoAdsDatas by type. An unconfigured type gives null
        // here, and false or 0 from the readers below.
        if (videoAdsDatas.ContainsKey(type))
            return videoAdsDatas[type];
        else
            return null;
    }
    public bool VideoAds_GetAreEnabled(VideoAdsData.VideoAdsType type)
    {
        if (videoAdsDatas.ContainsKey(type))
            return videoAdsDatas[type].IsEnabled;
        else
            return false;
    }
    public int VideoAds_GetMinPerDay(VideoAdsData.VideoAdsType type)
    {
        if (videoAdsDatas.ContainsKey(type))
            return videoAdsDatas[type].MinDay;
        else
            return 0;
    }
    public int VideoAds_GetMaxPerDay(VideoAdsData.VideoAdsType type)
    {
        if (videoAdsDatas.ContainsKey(type))
            return videoAdsDatas[type].DailyMax;
        else
            return 0;
    }
    public int VideoAds_GetRewards(VideoAdsData.VideoAdsType type)
    {
        if (videoAdsDatas.ContainsKey(type))
            return videoAdsDatas[type].Prize;
        else
            return 0;
    }

    // FACEBOOk LIKE
    public bool FacebookLike_GetAreEnabled()
    {
        // Starts at true, so "none" keeps the flag enabled. Any other text goes through
        // Boolean.TryParse, which writes false on failure, so unreadable text such as "yes"
        // returns false rather than keeping the true default.
        bool result = true;
        String stringValue = ExtractValue("isFacebookLikeEnabled", socialDictionary) as String;

        if (!stringValue.Equals("none"))
        {
            Boolean.TryParse(stringValue, out result);
        }
        return result;
    }

    public String FacebookLike_GetFacebookLikePage()
    {
        String result = string.Empty;
        String stringValue = ExtractValue("facebookLikePage", generalDictionary) as String;

        if (!stringValue.Equals("none"))
        {
            return result;
        }
        return result;
    }

    //GIFTING POPUP
    public bool GiftingPopup_GetAreEnabled()
    {
        // Same rule as the Facebook like flag: "none" keeps true, "true" or "false" in any case is
        // used as given, and other text becomes false.
        bool result = true;
        String stringValue = ExtractValue("isGiftingPopupEnabled", socialDictionary) as String;

        if (!stringValue.Equals("none"))
        {
            Boolean.TryParse(stringValue, out result);
        }
        return result;
    }

    public bool ShowGoldSpinPrice()
    {
        // The default is false, and both "none" and unparsable text leave it false; only "true" in
        // any letter case returns true.
        bool result = false;
        String stringValue = ExtractValue("showGoldSpinPrice", generalDictionary) as String;

        if (!stringValue.Equals("none"))
        {
            Boolean.TryParse(stringValue, out result);
        }
        return result;
    }

    public bool ParseDisableCameraFix()
    {
        // Unlike the social flags, an empty value is guarded here as well as "none", and either
        // one leaves false.
        bool result = false;
        String stringValue = ExtractValue("disableCameraFix", generalDictionary) as String;
        if (!String.IsNullOrEmpty(stringValue) && !stringValue.Equals("none"))
        {
            Boolean.TryParse(stringValue, out result);
        }
        return result;
    }

    private bool FlawLessBounceCheck()
    {
        // Same parse as ParseDisableCameraFix, applied to the "flawLessBounceCheck" entry of
        // generalDictionary.
        bool result = false;
        String stringValue = ExtractValue("flawLessBounceCheck", generalDictionary) as String;
        if (!String.IsNullOrEmpty(stringValue) && !stringValue.Equals("none"))
        {
            Boolean.TryParse(stringValue, out result);
        }
        return result;
    }

    private int FlawLessBounceCheckCount()
    {
        // Falls back to 4 only when Convert.ToInt32 throws, for example on non-numeric text; a
        // null value converts to 0 instead.
        try
        {
            return Convert.ToInt32(ExtractValue("flawLessBounceCheckCount", generalDictionary));
        }
        catch (Exception)
        {
            return 4;
        }
    }

    /// <summary>
    /// Grants a purchase without a store transaction. Each granted item is sent to
    /// ServerConnection.PurchaseProductTest and recorded as a user_info_update delta. All deltas
    /// are then passed with an OK purchase_product_result to PurchaseProductResponseEnterprise, and
    /// the same list is returned.
    /// </summary>
    public List<user_info_update> BuyFakeInApp(string purchaseId)
    {
        ProductData productData = Instance.GetProductInfo(purchaseId);
        List<user_info_update> updatedAmonuts = new List<user_info_update>();

        bool isPack = Instance.IsPackPurchase(purchaseId);

        if (isPack)
        {
            // Counts bundles as (Count - 1) / 2, matching one ID key and one amount key per bundle
            // plus one other entry. For example, 5 entries give 2 bundles and a three-slot array,
            // with the last slot kept for the pack's own product.
            int totalProducts = (int)(Instance.GetExtraProductsData(purchaseId).Count - 1) / 2;
            ProductData[] packData = new ProductData[totalProducts + 1];
            foreach (KeyValuePair<string, object> kvp in Instance.GetExtraProductsData(purchaseId))
            {
                string key = kvp.Key;
                int bundleId = -1;
                string tempstr = Instance.GetExtraProductsData(purchaseId, key);
                // The bundle index is the key's last character, read as a single 1-based digit, so
                // "bundleProductAmount2" fills slot 1. An ID key and its amount key may come in
                // either order, and whichever arrives first creates the ProductData.
                if (key.Contains("bundleProductID"))
                {
                    bundleId = int.Parse(key.Substring(key.Length - 1, 1));
                    if (packData[bundleId - 1] == null)
                    {
                        ProductData pData = new ProductData { id = tempstr };
                        packData[bundleId - 1] = pData;
                    }
                    else
                    {
                        packData[bundleId - 1].id = tempstr;
                    }
                }
                else if (key.Contains("bundleProductAmount"))
                {
                    bundleId = int.Parse(key.Substring(key.Length - 1, 1));
                    if (packData[bundleId - 1] == null)
                    {
                        ProductData pData = new ProductData { amount = int.Parse(tempstr) };
                        packData[bundleId - 1] = pData;
                    }
                    else
                    {
                        packData[bundleId - 1].amount = int.Parse(tempstr);
                    }
                }
            }

            // The pack's own product goes in the final slot so the grant loop handles it the same
            // way as the bundled items.
            ProductData mainPackData = new ProductData { id = productData.productId.ToString(), productType = productData.productType.ToString(), amount = productData.amount };
            packData[totalProducts] = mainPackData;

            // Computed once from the pack's own product id and passed for every non-currency grant
            // in the pack.
            bool isPomPack = !PlayerData.ProductIsPomItem(productData.productId);
            for (int i = 0; i < packData.Length; i++)
            {
                // Bundle entries carry only an id, so they match coins or cash by the id text. The
                // main entry can also match by its productType string. Anything else is granted as
                // a product whose id must be numeric text for int.Parse.
                if (packData[i].id == "coins" || packData[i].productType == "type_coins")
                {
                    ServerConnection.Instance.PurchaseProductTest("coins", packData[i].amount, true);
                    updatedAmonuts.Add(getUserInfoUpdate(0, packData[i].amount, user_info_update.type_enum.COINS));
                }
                else if (packData[i].id == "cash" || packData[i].productType == "type_cash")
                {
                    ServerConnection.Instance.PurchaseProductTest("cash", packData[i].amount, true);
                    updatedAmonuts.Add(getUserInfoUpdate(0, packData[i].amount, user_info_update.type_enum.CASH));
                }
                else
                {
                    ServerConnection.Instance.PurchaseProductTest("products", packData[i].id, packData[i].amount, isPomPack);
                    updatedAmonuts.Add(getUserInfoUpdate(int.Parse(packData[i].id), packData[i].amount, user_info_update.type_enum.PRODUCTS));
                }
            }
        }
        else
        {
            ServerConnection.Instance.PurchaseProductTest("products", productData.productId.ToString(), productData.amount, true);
            updatedAmonuts.Add(getUserInfoUpdate(productData.productId, productData.amount, user_info_update.type_enum.PRODUCTS));
        }

        // Runs backward from the last original delta, so deltas appended inside the loop sit above
        // the starting index and are never revisited. A ball quantity product whose ball is not
        // yet owned also grants that ball once, with amount 1.
        for (int i = updatedAmonuts.Count - 1; i >= 0; --i)
        {
            if (Manager<BallsManager>.Get().IsBallQuantityId(updatedAmonuts[i].product_id))
            {
                BallObj quantityball = Manager<BallsManager>.Get().GetBallByQuantityId(updatedAmonuts[i].product_id);
                if (!quantityball.IsOwned())
                {
                    ServerConnection.Instance.PurchaseProductTest("products", quantityball.BallData.id.ToString(), 1, true);
                    updatedAmonuts.Add(getUserInfoUpdate(quantityball.BallData.id, 1, user_info_update.type_enum.PRODUCTS));
                }
            }
        }

        // After all grants, the purchase is reported as OK together with the full delta list,
        // including any balls added above.
        purchase_product_result result = new purchase_product_result();
        result.result = purchase_product_result.result_enum.OK;
        result.purchase_id = purchaseId;

        ServerConnection.Instance.PurchaseProductResponseEnterprise(result, updatedAmonuts);


        return updatedAmonuts;
    }

    /// <summary>
    /// Packs the id, amount and kind of one grant into a user_info_update, so each grant branch
    /// above builds its delta the same way.
    /// </summary>
    private user_info_update getUserInfoUpdate(int id, int amount, user_info_update.type_enum type)
    {
        return new user_info_update
        {
            product_id = id,
            delta_amount = amount,
            type = type
        };
    }

    public double GetNumberPromoEquipOwned(string promotionId)
    {
        double result = 0;

        int packBundles = Instance.GetPromoBundleNumber(promotionId);

        for (int i = 1; i <= packBundles; i++)
        {
            string productID = Instance.GetExtraProductsData(promotionId, "bundleProductID" + i);
            int product_id = -1;
            int.TryParse(productID, out product_id);
        }
        return result;
    }



    /// <summary>
    /// Unknown purchase ids return an empty string instead of indexing productsDictionary.
    /// </summary>
    public string GetPromoType(string promopurchaseId)
    {
        if (productsDictionary.ContainsKey(promopurchaseId))
            return productsDictionary[promopurchaseId].promotionType;
        else
            return string.Empty;
    }



    public string GetTierName(int tierId)
    {
        return tiersData[tierId].stageName;
    }

    /// <summary>
    /// Reads the points stored for a target type; a part other than Inner or Outer gives 0.
    /// </summary>
    public int GetTargetPoints(TargetType type, TargetPart part)
    {
        int result = 0;
        TargetData targetData = targetsDictionary[type];
        switch (part)
        {
            case TargetPart.Inner:
                result = targetData.innerPoints;
                break;

            case TargetPart.Outer:
                result = targetData.outerPoints;
                break;
        }
        return result;
    }

    /// <summary>
    /// Writes into the TargetData held by targetsDictionary, so a later GetTargetPoints for the
    /// same type and part returns the new value. A part other than Inner or Outer changes nothing.
    /// </summary>
    public void SetTargetPoints(TargetType type, TargetPart part, int points)
    {
        switch (part)
        {
            case TargetPart.Inner:
                targetsDictionary[type].innerPoints = points;
                break;

            case TargetPart.Outer:
                targetsDictionary[type].outerPoints = points;
                break;
        }
    }
}
