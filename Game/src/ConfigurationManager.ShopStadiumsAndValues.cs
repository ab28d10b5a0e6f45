/*
 * Turns rows of the loaded configuration into typed game data: shop sections, career snaps
 * packages, incremental prices, targets, weather, seasonal leaderboards and prizes, promotions,
 * stadiums, walls and AI skills. Each row is a dictionary whose fields are small wrapper
 * dictionaries holding either a direct "_value" or a "_key" that is looked up in latestValueMap,
 * and the Extract helpers at the end resolve that indirection for every parser. Some parsers fill
 * fields of this class that the getters later read, such as incrementalPriceDatas and
 * seasonalCountryLeaderboard. Others push their results straight into WeatherManager, SoccerPom,
 * SoccerPromotions, WallManager or GiftingManager. Rows can be limited to a range of client
 * versions through GetClientVersionId.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class ConfigurationManager : MonoBehaviour {

    /// <summary>
    /// Rebuilds shopSectionsList from the version-matching rows, then hangs every product that
    /// names a known section onto that section's purchases. productsDictionary must already be
    /// filled, because products are attached only during this call.
    /// </summary>
    private void ParseShopSections()
    {
        // Without the key the method returns early, so shopSectionsList keeps whatever an earlier
        // call left in it.
        if( !latestConfiguration.ContainsKey( "shopSections" ) )
        {
            return;
        }

        shopSectionsList = new List<ShopSectionData>();
        // Index from sectionID to section, used only to match products below. Two version-matching
        // rows with the same sectionID make Add throw.
        var dictionary = new Dictionary<string, ShopSectionData>();
        // The comparisons below use the index from GetClientVersionId, not the raw client version,
        // so minClientVersion and maxClientVersion in the config are indexes too.
        var versionId = GetClientVersionId( ServerConnection.CLIENT_VERSION );
        var shopSections = latestConfiguration["shopSections"] as List<object>;
        foreach( object list in shopSections )
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            var minVersion = ExtractIntFromDictionary("minClientVersion", data, 0);
            var maxVersion = ExtractIntFromDictionary("maxClientVersion", data, int.MaxValue);
            // Both bounds are inclusive, and the defaults of 0 and int.MaxValue let a row without
            // them match every client.
            if ( versionId > maxVersion || versionId < minVersion )
            {
                continue;
            }

            ShopSectionData section = new ShopSectionData();
            section.id = ExtractIntFromDictionary("id", data, 0);
            // A missing field comes back from ExtractValue as the string "none", not null, so
            // these string fields can hold "none".
            section.sectionName = ExtractValue("sectionName", data) as string;
            section.sectionDescription = ExtractValue("sectionDescription", data) as string;
            section.sectionID = ExtractValue("sectionID", data) as string;
            section.sectionPrefabName = ExtractValue("sectionPrefabName", data) as string;
            section.itemPrefabName = ExtractValue("itemPrefabName", data) as string;
            section.spaceBelow = ExtractFloatFromDictionary("spaceBelow", data, 0);
            // 400 is the size used when the row gives no forceSize.
            section.forceSize = ExtractFloatFromDictionary("forceSize", data, 400);
            section.extraData = extractStringArrayFromDictionary("extraData", data);
            section.purchases = new List<ProductData>();
            shopSectionsList.Add( section );
            dictionary.Add( section.sectionID, section );
        }

        // Products without a shopSection, or whose shopSection matches no parsed sectionID, are
        // skipped. The rest are added in the enumeration order of productsDictionary.
        foreach( ProductData p in this.productsDictionary.Values )
        {
            if( string.IsNullOrEmpty( p.shopSection ) )
            {
                continue;
            }

            ShopSectionData data = null;
            if( !dictionary.TryGetValue( p.shopSection, out data ) )
            {
                continue;
            }

            data.purchases.Add( p );
        }
    }


    /// <summary>
    /// Rebuilds the sprite-to-package map from careerSnapsPackages and then asks the downloads
    /// manager, if one exists, to refresh its load request. That refresh only sees the new map
    /// because it runs after the map is filled. A duplicate spriteName makes Add throw.
    /// </summary>
    private void ParseCareerSnapsPackages()
    {
        careerSnapsPackages = new Dictionary<string, string>();
        var snapsPackages = latestConfiguration["careerSnapsPackages"] as List<object>;
        foreach( object list in snapsPackages )
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            string spriteName = ExtractValue("spriteName", data) as string;
            string packageName = ExtractValue("packageName", data) as string;
            careerSnapsPackages.Add( spriteName, packageName );
        }

        if( CareerSnapsDownloadsManager.Get() != null )
        {
            CareerSnapsDownloadsManager.Get().RefreshLoadRequest();
        }
    }


    /// <summary>
    /// Returns the highest index i whose entry in versionMatrixList is at or below versionId,
    /// scanning from the end. With a list of [100, 200, 300], version 250 stops at i = 1 and
    /// version 300 stops at i = 2. A version below every entry, or an empty list, gives 0.
    /// </summary>
    public int GetClientVersionId( int versionId )
    {
        int count = versionMatrixList.Count;
        for( int i = count - 1; i >= 0; i-- )
        {
            if( versionId >= versionMatrixList[i] )
            {
                return i;
            }
        }

        return 0;
    }


    /// <summary>
    /// Builds incrementalPriceDatas as productId, then price-column key, then a list of entries in
    /// row order. Each column key of the price dictionary other than "name" becomes its own list.
    /// GetIncrementalPriceData later picks a list by the A/B test group name.
    /// </summary>
    private void ParseIncrementalPrices()
    {
        incrementalPriceDatas = new Dictionary<int, Dictionary<string, List<IncrementalPriceData>>>();
        string incrementalPricesKey = "incrementalPrices";

        if( latestConfiguration.ContainsKey( incrementalPricesKey ) )
        {
            var incrementalPrices = latestConfiguration[incrementalPricesKey] as List<object>;
            foreach( object incrementalPrice in incrementalPrices )
            {
                Dictionary<string, object> data = incrementalPrice as Dictionary<string, object>;
                // Several rows can share a productId, one per bracket. They append to the same
                // lists in config order, which the bracket lookup in GetIncrementalPriceData
                // relies on.
                int productId = Convert.ToInt32( ExtractValue( "productId", data ) );
                Dictionary<string, object> priceData = ExtractValue( "price", data ) as Dictionary<string, object>;
                Dictionary<string, object> previousData = ExtractValue( "previousPrice", data ) as Dictionary<string, object>;

                //currently only supportng a specific price config
                if( priceData != null && ( priceData["name"] as string ).EndsWith( "incremental_price-bag_common" ) )
                {
                    foreach( object _price in priceData )
                    {
                        // Enumerating a Dictionary<string, object> yields KeyValuePair<string,
                        // object>, so this cast matches what the loop produces.
                        KeyValuePair<string, object> price = ( KeyValuePair<string, object> )_price;
                        if( price.Key.Equals( "name" ) )
                        {
                            continue;
                        }

                        // Both levels are created lazily, so a product or column appears only once
                        // at least one matching row exists.
                        if( !incrementalPriceDatas.ContainsKey( productId ) )
                        {
                            incrementalPriceDatas.Add( productId, new Dictionary<string, List<IncrementalPriceData>>() );
                        }

                        if( !incrementalPriceDatas[productId].ContainsKey( price.Key ) )
                        {
                            incrementalPriceDatas[productId].Add( price.Key, new List<IncrementalPriceData>() );
                        }

                        IncrementalPriceData incrementalPriceData = new IncrementalPriceData();
                        incrementalPriceData.bracket = ( uint )Convert.ToInt32( ExtractValue( "bracket", data ) );
                        incrementalPriceData.price = ( uint )Convert.ToInt32( price.Value );
                        // Only the exact string "cash" selects CASH, and any other value,
                        // including a missing field ("none"), gives TOKEN.
                        incrementalPriceData.currency = ( CostData.CurrencyType )( ExtractValue( "currency", data ) as string == "cash" ? CostData.CurrencyType.CASH : CostData.CurrencyType.TOKEN );
                        // previousPrice and freePercentage are set only when the previous-price
                        // dictionary uses the same price config and also has this column.
                        // Otherwise they keep the defaults of a new IncrementalPriceData.
                        if( previousData != null && ( previousData["name"] as string ).EndsWith( "incremental_price-bag_common" ) && previousData.ContainsKey( price.Key ) )
                        {
                            incrementalPriceData.previousPrice = ( uint )Convert.ToInt32( previousData[price.Key] );
                            string prevPerc = ExtractValue( "freePercentage", data ) as string;
                            // A freePercentage of "none", which is also what a missing field
                            // returns, becomes 0. Any other value goes through Convert.ToInt32 and
                            // then to uint.
                            incrementalPriceData.freePercentage = ( uint )( ( prevPerc != null && prevPerc.Equals( "none" ) ) ? 0 : Convert.ToInt32( ExtractValue( "freePercentage", data ) ) );
                        }

                        incrementalPriceDatas[productId][price.Key].Add( incrementalPriceData );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds targetsDictionary from targetsData, keeping rows whose minClientVersion index is at
    /// or below the client's index. There is no upper bound here. A targetType that is not a
    /// TargetType name makes Enum.Parse throw, and two matching rows of the same type make Add
    /// throw.
    /// </summary>
    private void ParseTargets()
    {
        targetsDictionary = new Dictionary<Soccer.Targets.TargetType, TargetData>();
        var targets = latestConfiguration["targetsData"] as List<object>;
        int versionId = GetClientVersionId( ServerConnection.CLIENT_VERSION );
        foreach( object list in targets )
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            if( versionId >= ExtractIntFromDictionary("minClientVersion", data, 0) )
            {
                TargetData target = new TargetData();
                target.type = ( Soccer.Targets.TargetType )System.Enum.Parse( typeof( Soccer.Targets.TargetType ), ExtractValue( "targetType", data ) as string );
                target.innerPoints = Convert.ToInt32( ExtractValue( "innerPoints", data ) );
                target.outerPoints = Convert.ToInt32( ExtractValue( "outerPoints", data ) );
                targetsDictionary.Add( target.type, target );
            }
        }
    }

    #region Parsers
    /// <summary>
    /// Copies fakeUserName from the general section into GiftingManager. Without a general section
    /// or that key, the current name is left as it is.
    /// </summary>
    public void ParseFakeUser()
    {
        if ( generalDictionary == null )
        {
            return;
        }

        if ( !generalDictionary.ContainsKey("fakeUserName") )
        {
            return;
        }

        GiftingManager.Instance.fakeUserName = ExtractValue("fakeUserName", generalDictionary) as string;
    }

    /// <summary>
    /// Adds weather name fallbacks to the static WeatherManager map without clearing it. Both names
    /// pass through Capitalize before the check, and the first mapping for an original name wins,
    /// whether it comes from an earlier row or an earlier call.
    /// </summary>
    public void ParseWeatherFallbacks()
    {
        if( !latestConfiguration.ContainsKey( "weatherFallbacks" ) )
        {
            return;
        }

        var weatherFallbacks = latestConfiguration["weatherFallbacks"] as List<object>;
        
        if( WeatherManager.weatherNameFallbacks == null )
        {
            WeatherManager.weatherNameFallbacks = new Dictionary<string, string>();
        }

        foreach( object list in weatherFallbacks )
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            string original = ExtractValue("original", data) as string;
            string fallback = ExtractValue("fallback", data) as string;
            if ( !string.IsNullOrEmpty(original) && !string.IsNullOrEmpty(fallback) )
            {
                original = original.Capitalize();
                fallback = fallback.Capitalize();
                if ( !WeatherManager.weatherNameFallbacks.ContainsKey(original) )
                {
                    WeatherManager.weatherNameFallbacks.Add(original, fallback);
                }
            }
        }
    }

    /// <summary>
    /// Gets the leaderboard filled with combined values (server and config) with all countries present.
    /// Additionally, it provides the user/real player country rank in the leaderboard and ref to the user's country leaderboard entry
    /// </summary>
    /// <returns>The seasonal country leaderboard.</returns>
    /// <param name="data">Data.</param>
    /// <param name="userCountry">User country.  Returns null if the player doesn't belong to any country in the leaderboard</param>
    /// <param name="realPlayerCountryRank">Real player country rank.  Returns 0 if the player doesn't belong to any country in the leaderboard</param>
    public List<soccer.leaderboard_country_entry> GetSeasonalCountryLeaderboard(soccer.seasonal_leaderboard_response data, out soccer.leaderboard_country_entry userCountry, out int realPlayerCountryRank)
    {
        // The country list is parsed lazily on first use. After that it is reused until
        // ParseSeasonalCountryLeaderboard runs again.
        if (seasonalCountryLeaderboard == null)
        {
            ParseSeasonalCountryLeaderboard();
        }

        // This is the server's list itself, not a copy, so the entries appended below also end up
        // in data.country_leaderboard.
        List<soccer.leaderboard_country_entry> leaderboard = data.country_leaderboard;
        HashSet<string> addedCountries = new HashSet<string>();
        realPlayerCountryRank = 0;
        userCountry = null;

        foreach (var country in leaderboard)
        {
            addedCountries.Add(country.country_code);
            // userCountry follows the country the server reports for the user's entry, while
            // realPlayerCountryRank follows the country stored in the local player data. The two
            // can differ.
            if(data.user_leaderboard != null && (country.country_code == data.user_leaderboard.country_code))
            {
                userCountry = country;
            }
            if (country.country_code == PlayerData.Instance.userData.country_code)
            {
                realPlayerCountryRank = (int)country.rank;
            }
        }

        //Add countries not present in the server response (no players from those countries)
        foreach (var country_code in seasonalCountryLeaderboard)
        {
            if (!addedCountries.Contains(country_code))
            {
                soccer.leaderboard_country_entry empty_entry = new soccer.leaderboard_country_entry();
                empty_entry.country_code = country_code;
                empty_entry.winnings = 0;
                // Missing countries are ranked one after another after every country seen so far.
                // If the server returned 3 countries, the first missing one gets rank 4 and the
                // next gets 5, in config order.
                empty_entry.rank = (uint)(addedCountries.Count + 1);

                // Adding the code here also stops a country listed twice in the config from being
                // appended twice.
                addedCountries.Add(country_code);
                leaderboard.Add(empty_entry);

                if (data.user_leaderboard != null && (empty_entry.country_code == data.user_leaderboard.country_code))
                {
                    userCountry = empty_entry;
                }
                if (empty_entry.country_code == PlayerData.Instance.userData.country_code)
                {
                    realPlayerCountryRank = (int)empty_entry.rank;
                }
            }
        }

        return leaderboard;
    }

    /// <summary>
    /// Parses all the countries in the country leaderboard order that correspond to the current scoreboard (parameter from wclinfo)
    /// Filters out non-corresponding scoreboards for differentiation of seasonal/real-world country leaderboards.
    /// </summary>
    public void ParseSeasonalCountryLeaderboard()
    {
        // The list is replaced even when the key is absent, so the result is then an empty list.
        // Being non-null, it also stops the lazy re-parse in GetSeasonalCountryLeaderboard.
        seasonalCountryLeaderboard = new List<string>();

        if (!latestConfiguration.ContainsKey("seasonalLeaderboardsCountries"))
        {
            return;
        }

        var seasonalLeaderboard = latestConfiguration["seasonalLeaderboardsCountries"] as List<object>;
        foreach (object list in seasonalLeaderboard)
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;

            string leaderboardId = ExtractNullableString("leaderboardID", data);
            // Keeps rows meant for the scoreboard WclManager currently reports, plus rows marked
            // "all" that apply to every scoreboard.
            if (leaderboardId != Manager<WclManager>.Get().serverScoreboard && leaderboardId != "all") continue;

            string countryCode = ExtractNullableString("countryCode", data);
            seasonalCountryLeaderboard.Add(countryCode);
        }
    }

    /// <summary>
    /// Collects the prize rows for one special event and merges them into one entry per country
    /// rank. Each entry has a top-100 player slot and an "others" slot. Returns null when the
    /// config has no prize table, and an empty list when no row matches the id.
    /// </summary>
    public List<wcPrizeEntry.wcPrizeEntryData> GetSeasonalLeadeboardPrize(int id)
    {
        List<wcPrizeEntry.wcPrizeEntryData> prizes = new List<wcPrizeEntry.wcPrizeEntryData>();
        Dictionary<int, wcPrizeEntry.wcPrizeEntryData> countryPrizes = new Dictionary<int, wcPrizeEntry.wcPrizeEntryData>();
        if (!latestConfiguration.ContainsKey("seasonalLeaderboardsPrizes"))
        {
            return null;
        }

        var seasonalLeaderboard = latestConfiguration["seasonalLeaderboardsPrizes"] as List<object>;
        foreach (object list in seasonalLeaderboard)
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            
            // A row without specialEventId defaults to -1, so it matches only a request for id -1.
            int specialEventId = ExtractIntFromDictionary("specialEventId", data, -1);
            if (specialEventId != id)
                continue;

            int countryRank = ExtractIntFromDictionary("countryRank", data, -1);
            int playerRank = ExtractIntFromDictionary("playerRank", data, -1);
            string productId = ExtractNullableString("productId", data);
            int productAmount = ExtractIntFromDictionary("productAmount", data, -1);

            wcPrizeEntry.wcPrizeEntryData entry;
            if (countryPrizes.ContainsKey(countryRank))
            {
                entry = countryPrizes[countryRank];
                // A missing playerRank defaults to -1, which counts as top 100. A playerRank of
                // 100 also fills the top-100 slot, and 101 fills the others slot.
                if (playerRank <= 100)
                {
                    entry.top100 = productAmount.ToString();
                    entry.isTop100Cash = (productId == "cash");
                }
                else
                {
                    entry.others = productAmount.ToString();
                    entry.isOthersCash = (productId == "cash");
                }
                // The entry is written back so the change holds even if wcPrizeEntryData is a
                // value type, where entry would be a copy.
                countryPrizes[countryRank] = entry;
            }
            else
            {
                // The first row for a country rank creates the entry with only its own slot's
                // amount. The other slot's amount starts as an empty string until a later row for
                // the same rank fills it.
                if (playerRank <= 100)
                {
                    entry = new wcPrizeEntry.wcPrizeEntryData(countryRank.ToString(), productAmount.ToString(), string.Empty, (productId == "cash"), true);
                }
                else
                {
                    entry = new wcPrizeEntry.wcPrizeEntryData(countryRank.ToString(), string.Empty, productAmount.ToString(), true, (productId == "cash"));
                }
                countryPrizes.Add(countryRank, entry);
            }
        }

        foreach (var entry in countryPrizes)
        {
            prizes.Add(entry.Value);
        }

        return prizes;
    }

    /// <summary>
    /// Builds the promos from pomRewards and then attaches the products from pomProductsList before
    /// handing them all to SoccerPom. Both tables must be present, or nothing is set up.
    /// </summary>
    public void ParsePom()
    {
        if (!latestConfiguration.ContainsKey("pomRewards") ||
            !latestConfiguration.ContainsKey("pomProductsList"))
        {
            return;
        }

        Dictionary<string, SoccerPom.Promo> promos = new Dictionary<string, SoccerPom.Promo>();
        //populating promos
        var pomRewards = latestConfiguration["pomRewards"] as List<object>;
        foreach(object list in pomRewards)
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            string promoId = ExtractNullableString("promoId", data);
            int rewardProductId = Convert.ToInt32(ExtractValue("rewardProductId", data));
            int bagCardsCount = Convert.ToInt32(ExtractValue("promoBagCardsCount", data));
            string bagType = ExtractNullableString("promoBagCategory", data);
            string rewardTable = ExtractNullableString("promoRewardTable", data);
            string promoRewardPage = ExtractNullableString("promoRewardPage", data);
            SoccerPom.Promo promo = new SoccerPom.Promo(promoId, rewardProductId, bagType, bagCardsCount, promoRewardPage, rewardTable);
            // A later row with the same promoId replaces the earlier promo. This is harmless
            // because items are only attached in the second loop, after all replacements are done.
            if (promos.ContainsKey(promoId) ) {
                promos[promoId] = promo;
            } else {
                promos.Add(promoId, promo);
            }
        }

        //populating items
        var promoProducts = latestConfiguration["pomProductsList"] as List<object>;
        foreach(object list in promoProducts)
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            string promoId = ExtractNullableString("promoId", data);
            int productId = Convert.ToInt32(ExtractValue("productId", data));
            int productNeededQuantity = Convert.ToInt32(ExtractValue("productNeededQuantity", data));
            int multiplier = Convert.ToInt32(ExtractValue("valueMultiplier", data));
            // Products whose promoId has no reward row are dropped.
            if (promos.ContainsKey(promoId))
            {
                promos[promoId].AddItem(productId, productNeededQuantity, multiplier);
            }
        }

        SoccerPom.Instance.Setup(promos);
    }


    /// <summary>
    /// Returns the raw row dictionaries of the named table whose promoId equals pomId, without
    /// converting them. Returns null for a null or unknown table name, and an empty list when no
    /// row matches.
    /// </summary>
    public System.Collections.Generic.List<object> ParsePomRewardTable(string tableName, string pomId)
    {
        if (tableName == null || !latestConfiguration.ContainsKey(tableName))
        {
            return null;
        }

        List<object> parsedPOMs = new List<object>();
        var pomRewards = latestConfiguration[tableName] as List<object>;

        foreach (object list in pomRewards)
        {
            string promoId = ExtractNullableString("promoId", list as Dictionary<string, object>);
            if (!string.IsNullOrEmpty(promoId) && promoId == pomId)
                parsedPOMs.Add(list);
        }
        return parsedPOMs;
    }

    /// <summary>
    /// Groups weatherCareer rows by chapterId into lists of weather type and chance, keeping row
    /// order. The guard checks for stadiumConfig, but the rows come from weatherCareer, and a null
    /// list there is treated as empty. Rows without a chapterId fall into chapter 0.
    /// </summary>
    public Dictionary<int, List<WeatherManager.StadiumWP>> ParseStadiumWeatherConfiguration()
    {
        if (!latestConfiguration.ContainsKey("stadiumConfig"))
        {
            return null;
        }

        var weatherWPS = latestConfiguration["weatherCareer"] as List<object>;

        var WPS =  new Dictionary<int, List<WeatherManager.StadiumWP>>();

        foreach (object list in weatherWPS ?? new List<object>())
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            var chapterId = ExtractIntFromDictionary("chapterId", data, 0);
            var weatherChance = ExtractIntFromDictionary("weatherChance", data, 0);
            var weatherType = ExtractValue("weatherType", data) as string;

            if (!WPS.ContainsKey(chapterId))
            {
                WPS[chapterId] = new List<WeatherManager.StadiumWP>();
            }

            var wp = new WeatherManager.StadiumWP();
            wp.weatherType = weatherType;
            wp.weatherProbability = weatherChance;
            WPS[chapterId].Add(wp);
        }

        return WPS;
    }

    /// <summary>
    /// Parses every stadium configuration and, as a side effect, refreshes WeatherManager's career
    /// weather table, update interval (default 8) and minimum level (default 4). These are set
    /// before the stadium rows are read. Returns null when stadiumConfig is absent, and the
    /// WeatherManager values are then left untouched.
    /// </summary>
    public List<StadiumPersonalization.StadiumConfiguration> ParseStadiumConfigs()
    {
        if ( !latestConfiguration.ContainsKey("stadiumConfig") )
        {
            return null;
        }

        WeatherManager.Instance.CareeWPS = ParseStadiumWeatherConfiguration();
        var configs = new List<StadiumPersonalization.StadiumConfiguration>();
        var stadiumConfigs = latestConfiguration["stadiumConfig"] as List<object>;
        WeatherManager.Instance.CareerUpdateInterval = ExtractFloatFromDictionary("careerWeaterUpdateInterval", generalDictionary, 8.0f);
        WeatherManager.Instance.minLevel = ExtractIntFromDictionary("minLevelForWeather", generalDictionary, 4);
        foreach( object list in stadiumConfigs )
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            StadiumPersonalization.StadiumConfiguration config = new StadiumPersonalization.StadiumConfiguration();
            config.configName = ExtractValue("configName", data) as string;
            config.id = ExtractIntFromDictionary("id", data, 0);
            config.packageName = ExtractNullableString("package", data);
            config.flagTextureId = ExtractValue("flagTextureId", data) as string;
            // Used when the row has no flagUiUv.
            config.flagUiUv = ExtractRectFromDictionary("flagUiUv", data, new Rect(0.15f, 0.4f, 0.75f, 0.6f));
            config.bannerTextureId = ExtractValue("bannerTextureId", data) as string;
            config.fieldTextureId = ExtractValue("fieldTextureId", data) as string;
            config.particleTint = ExtractColorFromString("bengalaTint", data);
            // tintGroups is a comma-separated list of field names in the same row. Each named
            // field holds up to three comma-separated colour strings.
            string tintGroups = ExtractValue("tintGroups", data) as string;
            if (!string.IsNullOrEmpty(tintGroups))
            {
                string [] groups = tintGroups.Split(',');
                for (int i = 0; i < groups.Length; i ++)
                {
                    string configData = ExtractValue(groups[i].Trim(), data) as string;
                    // A missing group field comes back from ExtractValue as "none", so both
                    // missing and "none" groups are skipped.
                    if (configData != null && !configData.Equals("none"))
                    {
                        
                        StadiumPersonalization.StadiumConfiguration.RGBMaskTintGroup tintGroup = new StadiumPersonalization.StadiumConfiguration.RGBMaskTintGroup();
                        tintGroup.groupTag = groups[i].Trim();
                        string[] tints = configData.Split(',');
                        // Only the first three colours are read, so "a,b,c,d" ignores "d" and "a"
                        // fills only tint1.
                        if (tints.Length > 0)
                        {
                            tintGroup.tint1 = ExtractColorFromString(tints[0]);
                        }
                        if (tints.Length > 1)
                        {
                            tintGroup.tint2 = ExtractColorFromString(tints[1]);
                        }
                        if (tints.Length > 2)
                        {
                            tintGroup.tint3 = ExtractColorFromString(tints[2]);
                        }

                        // tintGroups stays null for a config where no group has usable data.
                        if (config.tintGroups == null)
                        {
                            config.tintGroups = new List<StadiumPersonalization.StadiumConfiguration.RGBMaskTintGroup>();
                        }
                        config.tintGroups.Add(tintGroup);
                    }
                }
            }
            // A missing optionalElements defaults to 1, which enables the elements, and only
            // values above 0 count as enabled.
            config.enableOptionalElements = ExtractIntFromDictionary("optionalElements", data, 1) > 0;
            configs.Add(config);
        }
        return configs;
    }

    /// <summary>
    /// Loads wall layouts for target race and free kicks into WallManager. Each row's targetRace
    /// and freeKicks strings are split on ';' into pieces, and each piece becomes one int array.
    /// The reset runs once per row, so after the loop WallManager holds only the last row's
    /// layouts.
    /// </summary>
    public void ParseWalls()
    {
        var wallsConfigurations = latestConfiguration["wallsConfigurationList"] as List<object>;

        foreach (object list in wallsConfigurations)
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            
            if ( Manager<Soccer.WallManager>.Get() != null )
            {
                Manager<Soccer.WallManager>.Get().ResetWallConfigTargetRace();
                Manager<Soccer.WallManager>.Get().ResetWallConfigFreeKicks();
            }

            string targetRace = ExtractValue("targetRace", data) as string;
            string [] arrayTargetRace = targetRace.Split(';');
            for (int i = 0; i < arrayTargetRace.Length; i ++)
            {
                // The first and last characters of each piece are dropped, so a piece like
                // "(1,2,3)" is passed on as "1,2,3". A piece shorter than two characters, such as
                // the empty one after a trailing ';', makes Substring throw.
                string targetRaceConfig = arrayTargetRace[i].Substring(1, arrayTargetRace[i].Length - 2);
                int[] targetRaceData = extractIntArrayFromString(targetRaceConfig);
                if ( Manager<Soccer.WallManager>.Get() != null )
                {
                    Manager<Soccer.WallManager>.Get().SetWallConfigTargetRace(targetRaceData);
                }
            }

            string freeKicks = ExtractValue("freeKicks", data) as string;
            string [] arrayFreeKicks = freeKicks.Split(';');
            for (int i = 0; i < arrayFreeKicks.Length; i ++)
            {
                string freeKickConfig = arrayFreeKicks[i].Substring(1, arrayFreeKicks[i].Length - 2);
                int[] freeKicksData = extractIntArrayFromString(freeKickConfig);
                if ( Manager<Soccer.WallManager>.Get() != null )
                {
                    Manager<Soccer.WallManager>.Get().SetWallConfigFreeKicks(freeKicksData);
                }
            }
        }
    }

    /// <summary>
    /// Reads per-promo flags from promoExtraData and passes them to SoccerPromotions. Rows without
    /// a promoId are skipped, and a repeated promoId makes Add throw. Setup is skipped when
    /// SoccerPromotions has no instance or no row was kept, so earlier data then stays in place.
    /// </summary>
    private void ParsePromoExtraData()
    {
        if (!latestConfiguration.ContainsKey("promoExtraData"))
        {
            return;
        }

        Dictionary<string, PromoExtraData.Info> data = new Dictionary<string, PromoExtraData.Info>();

        //populating promos
        var promoExtraData = latestConfiguration["promoExtraData"] as List<object>;
        foreach (object list in promoExtraData)
        {
            Dictionary<string, object> dict = list as Dictionary<string, object>;

            string promoId = ExtractNullableString("promoId", dict);
            // Missing flags fall back to these defaults: hasBubble and blocksTierPromo on, the
            // timeframe and POM flags off.
            bool hasBubble = ExtractBoolFromDictionary("hasBubble", dict, true);
            bool blocksTierPromo = ExtractBoolFromDictionary("blocksTierPromo", dict, true);
            bool isTimeframePromo = ExtractBoolFromDictionary("isTimeframePromo", dict, false);
            bool isPomPromo = ExtractBoolFromDictionary("isPomPromo", dict, false);
            if (!string.IsNullOrEmpty(promoId))
            {
                data.Add(promoId, new PromoExtraData.Info(hasBubble, blocksTierPromo, isTimeframePromo, isPomPromo));
            }
        }

        if (SoccerPromotions.Instance != null && data.Count > 0)
        {
            SoccerPromotions.Instance.PromoExtraData.Setup(data);
        }
    }

    /// <summary>
    /// Finds the price entry for a product's bracket within the A/B test group the player is in.
    /// Returns false, leaving incrementalPriceData unchanged, when the player is not in a group or
    /// no list exists for that product and group.
    /// </summary>
    public bool GetIncrementalPriceData(int productId, uint bracketValue, ref IncrementalPriceData incrementalPriceData)
    {
        bool found = false;
        string testGroup = string.Empty;
        if (SoccerABTests.Instance.UseBagIncrementalPrices(productId))
        {
            testGroup = SoccerABTests.Instance.GetGroupBagIncrementalPrices(productId);
        }

        if (string.IsNullOrEmpty(testGroup))
        {
            return false;
        }

        if (incrementalPriceDatas.ContainsKey(productId) && incrementalPriceDatas[productId].ContainsKey(testGroup))
        {
            List<IncrementalPriceData> datas = incrementalPriceDatas[productId][testGroup];
            int count = datas.Count;
            // Entries are taken to be in ascending bracket order. The result is the last entry
            // whose next bracket is still above bracketValue, or the final entry. With brackets 0,
            // 10 and 50, a value of 12 returns the second entry, 60 returns the third, and a value
            // below the first bracket still returns the first. An empty list returns false.
            for (int i = 0; i < count; i++)
            {
                if (i == count - 1)
                {
                    incrementalPriceData = datas[i];
                    found = true;
                    break;
                }
                else if (bracketValue < datas[i + 1].bracket)
                {
                    incrementalPriceData = datas[i];
                    found = true;
                    break;
                }
            }
        }

        return found;
    }
    #endregion

    #region Auxiliar
    /// <summary>
    /// True when the field exists and has a non-null direct value, or when its "_key" resolves to a
    /// non-null entry in latestValueMap. A "_value" that is present but null falls through to the
    /// "_key" lookup.
    /// </summary>
    private bool HasValue(string key, Dictionary<string, object> list)
    {
        if (list.ContainsKey(key))
        {
            if ( (list[key] as Dictionary<string, object>).ContainsKey("_value") &&
                ( (list[key] as Dictionary<string, object>)["_value"]) != null)
            {
                return true;
            }

            string latestKey = (list[key] as Dictionary<string, object>)["_key"] as string;
            if ( latestValueMap.ContainsKey(latestKey) &&
                (latestValueMap[latestKey]) != null)
            {
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Resolves a wrapped field: a direct "_value" wins, otherwise "_key" is looked up in
    /// latestValueMap. A missing field or unresolved key returns the string "none", which many
    /// callers compare against instead of null.
    /// </summary>
    private object ExtractValue(string key, Dictionary<string, object> list)
    {
        if (list.ContainsKey(key))
        {
            if ((list[key] as Dictionary<string, object>).ContainsKey("_value"))
            {
                return (list[key] as Dictionary<string, object>)["_value"];
            }

            string latestKey = (list[key] as Dictionary<string, object>)["_key"] as string;
            if (latestValueMap.ContainsKey(latestKey))
            {
                return latestValueMap[latestKey];
            }

            return "none";
        }
        
        return "none";
    }
    
    /// <summary>
    /// Same lookup as ExtractValue, but the value is turned into a string with ToString. A missing
    /// field or unresolved key returns null instead of "none".
    /// </summary>
    public string ExtractAsString(string key, Dictionary<string, object> list)
    {
        if (list.ContainsKey(key))
        {
            if ((list[key] as Dictionary<string, object>).ContainsKey("_value"))
            {
                return (list[key] as Dictionary<string, object>)["_value"].ToString();
            }
            
            string latestKey = (list[key] as Dictionary<string, object>)["_key"].ToString();
            if (latestValueMap.ContainsKey(latestKey))
            {
                return latestValueMap[latestKey].ToString();
            }
            
            return null;
        }
        
        return null;
    }

    /// <summary>
    /// Same lookup as ExtractValue, but it returns null for a missing field, an unresolved key, or
    /// a value that is not a string.
    /// </summary>
    public string ExtractNullableString(string key, Dictionary<string, object> list)
    {
        if (list.ContainsKey(key))
        {
            if ((list[key] as Dictionary<string, object>).ContainsKey("_value"))
            {
                return (list[key] as Dictionary<string, object>)["_value"] as string;
            }

            string latestKey = (list[key] as Dictionary<string, object>)["_key"] as string;
            if (latestValueMap.ContainsKey(latestKey))
            {
                return latestValueMap[latestKey] as string;
            }

            return null;
        }

        return null;
    }

    /// <summary>
    /// These three getters index the dictionaries directly, so they need ParseAISkills to have run,
    /// and an unknown skill level throws KeyNotFoundException.
    /// </summary>
    public AISkillsStrikerSR GetAISkillsStrikerSR(string skillLevel)
    {
        return AISkillsStrikerSR_Dictionary[skillLevel];
    }

    public AISkillsStrikerFK GetAISkillsStrikerFK(string skillLevel)
    {
        return AISkillsStrikerFK_Dictionary[skillLevel];
    }

    public AISkillsGoalkeeper GetAISkillsGoalkeeper(string skillLevel)
    {
        return AISkillsGoalkeeper_Dictionary[skillLevel];
    }

    /// <summary>
    /// Rebuilds the three AI skill tables, keyed by skillLevel. For each row, any field that is
    /// absent falls back to the default given in the call. In the array settings, each default
    /// holds three numbers.
    /// </summary>
    private void ParseAISkills()
    {
        AISkillsStrikerSR_Dictionary = new Dictionary<string, AISkillsStrikerSR>();
        AISkillsStrikerFK_Dictionary = new Dictionary<string, AISkillsStrikerFK>();
        AISkillsGoalkeeper_Dictionary = new Dictionary<string, AISkillsGoalkeeper>();

        // Indexes each table's rows by skill level so ExtractAISkill can check whether a row
        // defines a field. It is replaced before each table because the same level names appear in
        // every table and Add would otherwise throw. A level repeated within one table also
        // throws.
        Dictionary<string, Dictionary<string, object>> dictionary = new Dictionary<string, Dictionary<string, object>>();

        var skillsStrikerSR = latestConfiguration["AISkillsStrikerSR"] as List<object>;
        foreach (object list in skillsStrikerSR)
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            string skillLevel = ExtractValue("skillLevel", data) as string;
            dictionary.Add(skillLevel, data);

            AISkillsStrikerSR aiSkillsStrikerSR = new AISkillsStrikerSR();
            aiSkillsStrikerSR.baseAngleAccuracy = ExtractAISkill(dictionary, skillLevel, "baseAngleAccuracy", new float[] { 77f, 69f, 64f });
            aiSkillsStrikerSR.baseBullseyeFixedAccuracy = ExtractAISkill(dictionary, skillLevel, "baseBullseyeFixedAccuracy", new float[] { 80f, 75f, 70f });
            aiSkillsStrikerSR.baseBullseyeFixedPerfectChance = ExtractAISkill(dictionary, skillLevel, "baseBullseyeFixedPerfectChance", new float[] { 69f, 65f, 60f });

            aiSkillsStrikerSR.nextShotDelayMin = ExtractAISkill(dictionary, skillLevel, "nextShotDelayMin", 0.37f);
            aiSkillsStrikerSR.nextShotDelayMax = ExtractAISkill(dictionary, skillLevel, "nextShotDelayMax", 0.6f);
            aiSkillsStrikerSR.nextShotDelayMinWallsCoeff = ExtractAISkill(dictionary, skillLevel, "nextShotDelayMinWallsCoeff", 1.13f);
            aiSkillsStrikerSR.nextShotDelayMaxWallsCoeff = ExtractAISkill(dictionary, skillLevel, "nextShotDelayMaxWallsCoeff", 1.17f);
            aiSkillsStrikerSR.nextShotDelayMinMovingWallsCoeff = ExtractAISkill(dictionary, skillLevel, "nextShotDelayMinMovingWallsCoeff", 1.16f);
            aiSkillsStrikerSR.nextShotDelayMaxMovingWallsCoeff = ExtractAISkill(dictionary, skillLevel, "nextShotDelayMaxMovingWallsCoeff", 1.32f);

            AISkillsStrikerSR_Dictionary.Add(skillLevel, aiSkillsStrikerSR);
        }

        dictionary = new Dictionary<string, Dictionary<string, object>>();

        skillsStrikerSR = latestConfiguration["AISkillsStrikerFK"] as List<object>;
        foreach (object list in skillsStrikerSR)
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            string skillLevel = ExtractValue("skillLevel", data) as string;
            dictionary.Add(skillLevel, data);

            AISkillsStrikerFK aiSkillsStrikerFK = new AISkillsStrikerFK();
            aiSkillsStrikerFK.slowShotChance = ExtractAISkill(dictionary, skillLevel, "slowShotChance", 20f);
            aiSkillsStrikerFK.normalShotChance = ExtractAISkill(dictionary, skillLevel, "normalShotChance", 50f);
            aiSkillsStrikerFK.willGoalChance = ExtractAISkill(dictionary, skillLevel, "willGoalChance", 76f);

            AISkillsStrikerFK_Dictionary.Add(skillLevel, aiSkillsStrikerFK);
        }

        dictionary = new Dictionary<string, Dictionary<string, object>>();

        skillsStrikerSR = latestConfiguration["AISkillsGoalkeeper"] as List<object>;
        foreach (object list in skillsStrikerSR)
        {
            Dictionary<string, object> data = list as Dictionary<string, object>;
            string skillLevel = ExtractValue("skillLevel", data) as string;
            dictionary.Add(skillLevel, data);

            AISkillsGoalkeeper aiSkillsGoalkeeper = new AISkillsGoalkeeper();
            aiSkillsGoalkeeper.baseSaveChance = ExtractAISkill(dictionary, skillLevel, "baseSaveChance", 59f);

            AISkillsGoalkeeper_Dictionary.Add(skillLevel, aiSkillsGoalkeeper);
        }
    }

    /// <summary>
    /// Reads a comma-separated list of floats for one level, parsed with the invariant culture, so
    /// "77.5,69" gives { 77.5, 69 } on any device locale. An unknown level, a missing field, an
    /// empty string or "none" returns the default array as it is. A non-numeric item makes
    /// float.Parse throw.
    /// </summary>
    private float[] ExtractAISkill(Dictionary<string, Dictionary<string, object>> dictionary, string level, string name, float[] defaultValue)
    {
        if(dictionary.ContainsKey(level) && dictionary[level].ContainsKey(name))
        {
            string value = ExtractValue(name, dictionary[level]) as string;
            if(!string.IsNullOrEmpty(value) && value != "none")
            {
                string[] array = value.Split(',');
                int count = array.Length;
                float[] floatArray = new float[array.Length];
                for(int i = 0; i < count; i++)
                {
                    // The array has as many entries as the config lists, not necessarily three like
                    // the defaults.
                    floatArray[i] = float.Parse(array[i], System.Globalization.CultureInfo.InvariantCulture);
                }
                return floatArray;
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// Falls back to the default when the level or field is missing. Otherwise the value is read
    /// with ExtractFloatFromDictionary, using the same default.
    /// </summary>
    private float ExtractAISkill(Dictionary<string, Dictionary<string, object>> dictionary, string level, string name, float defaultValue)
    {
        if(dictionary.ContainsKey(level) && dictionary[level].ContainsKey(name))
        {
            return ExtractFloatFromDictionary(name, dictionary[level], defaultValue);
        }
        return defaultValue;
    }

    /// <summary>
    /// Returns the default for a missing field (ExtractValue's "none") or an empty value. Otherwise
    /// "true" or "false" in any letter case parse directly, and "1" gives true. Any other text,
    /// such as "yes" or "0", gives false, because a failed bool.TryParse has already set boolValue
    /// to false before the "1" check.
    /// </summary>
    public bool ExtractBoolFromDictionary(string paramName, Dictionary<string, object> dictionary, bool defaultValue = false)
    {
        bool boolValue = defaultValue;
        string config = ExtractValue(paramName, dictionary).ToString();
        if (!string.IsNullOrEmpty(config) && !config.Equals("none") && 
            !bool.TryParse(config, out boolValue))
        {
            if ( config.Equals("1"))
            {
                boolValue = true;
            }
        }

        return boolValue;
    }

    #endregion
}
