/*
 * Setup replaces the kit table from configuration and stores the per-country ordering. kitIds
 * keeps the order of first appearance, while the last description wins for a repeated id. Lookups
 * go by id through the dictionary or by hash through a scan. GetOfficialKitsForCountry builds a
 * fresh list on each call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The official kits of the configuration and, per country, the order they are offered in.
/// </summary>
public class OfficialKitsManager : Manager<OfficialKitsManager>
{
    public class OfficialKitDescription
    {
        public int id;
        public string name;
        public string packageName;
        public string purchaseId;
        public string[] localizedTextsIds;
        public int[] itemIds;
        public bool canBeNew;
        public int minClientVersion = -1;
        public int maxClientVersion = -1;

        /// <summary>The kit's identity, shared by its customization items.</summary>
        public int hash
        {
            // Unnamed kits use their id; named ones use the name's string hash. Two kits with the
            // same name get the same hash.
            get { return string.IsNullOrEmpty(name) ? id : name.GetHashCode(); }
        }
    }

    public class OfficialKitOrder
    {
        public string countryCode;
        public string[] officialKitsNames;
    }

    public static bool AnimateExultForOfficialKit = false;

    private readonly Dictionary<int, OfficialKitDescription> kits = new Dictionary<int, OfficialKitDescription>();
    private readonly List<int> kitIds = new List<int>();
    private List<OfficialKitOrder> ordering = new List<OfficialKitOrder>();

    public void Setup(List<OfficialKitDescription> officialKits, List<OfficialKitOrder> officialKitOrdering)
    {
        kits.Clear();
        kitIds.Clear();
        if (officialKits != null)
        {
            foreach (OfficialKitDescription kit in officialKits)
            {
                // A repeated id keeps its first position in kitIds, but the later description
                // replaces the earlier one.
                if (!kits.ContainsKey(kit.id))
                {
                    kitIds.Add(kit.id);
                }
                kits[kit.id] = kit;
            }
        }
        ordering = officialKitOrdering ?? new List<OfficialKitOrder>();
    }

    public List<int> GetOfficialKitsIds()
    {
        // Returns a copy, so callers cannot change the internal order.
        return new List<int>(kitIds);
    }

    public OfficialKitDescription GetOfficialKitDescription(int id)
    {
        OfficialKitDescription kit;
        kits.TryGetValue(id, out kit);
        return kit;
    }

    public OfficialKitDescription GetOfficialKitDescriptionByHash(int hash)
    {
        // Scans every kit and returns the first with a matching hash, or null if there is none.
        foreach (OfficialKitDescription kit in kits.Values)
        {
            if (kit.hash == hash)
            {
                return kit;
            }
        }
        return null;
    }

    /// <summary>
    /// The kits in the order given for the country, then the others in configuration order.
    /// </summary>
    public List<OfficialKitDescription> GetOfficialKitsForCountry(string countryCode)
    {
        List<OfficialKitDescription> result = new List<OfficialKitDescription>();
        // Takes the first ordering entry whose country code is exactly equal; codes that differ in
        // case do not match.
        OfficialKitOrder order = ordering.Find(o => o.countryCode == countryCode);
        if (order != null && order.officialKitsNames != null)
        {
            // Each listed name pulls in every kit of that name in configuration order. Unknown
            // names are skipped, and a repeated name adds nothing twice. For kits A, B and C with
            // the order [C, A], the result is C, A, B.
            foreach (string kitName in order.officialKitsNames)
            {
                foreach (int id in kitIds)
                {
                    if (kits[id].name == kitName && !result.Contains(kits[id]))
                    {
                        result.Add(kits[id]);
                    }
                }
            }
        }
        foreach (int id in kitIds)
        {
            if (!result.Contains(kits[id]))
            {
                result.Add(kits[id]);
            }
        }
        return result;
    }
}
