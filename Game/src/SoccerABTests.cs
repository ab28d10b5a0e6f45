/*
 * Keeps the user's A/B test assignments, mapping test name to group, and the treatments that tie
 * tests to client features, and answers feature questions from both. TreatABTestData replaces the
 * assignments and calls RefreshTreatments, which reparses the configuration XML only when its raw
 * text has changed. FindTreatment refreshes too, so every feature query sees the current file. A
 * feature applies only when a treatment for it exists and its test is among the active
 * assignments. Instance points at the most recently awakened component and is cleared when that
 * component is destroyed.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The A/B test groups the server assigned to the user. TreatABTestConfiguration.xml says which
/// tests drive which client features:
/// &lt;abTests controlGroup="control"&gt;&lt;test name="..." feature="TierSelectionMode|BagIncrementalPrices"
/// productIds="1,2" defaultGroup="control"/&gt;&lt;/abTests&gt;.
/// </summary>
public class SoccerABTests : MonoBehaviour
{
    public const string FEATURE_TIER_SELECTION_MODE = "TierSelectionMode";
    public const string FEATURE_BAG_INCREMENTAL_PRICES = "BagIncrementalPrices";

    /// <summary>
    /// One parsed test element; an empty productIds list means the treatment matches every product.
    /// </summary>
    private class TestTreatment
    {
        public string name;
        public string feature;
        public string defaultGroup;
        public List<int> productIds = new List<int>();
    }

    public static SoccerABTests Instance { get; private set; }

    /// <summary>
    /// Group per test name; when the server sends a name twice, the later entry wins.
    /// </summary>
    private readonly Dictionary<string, string> activeTests = new Dictionary<string, string>();
    private readonly List<TestTreatment> treatments = new List<TestTreatment>();
    /// <summary>
    /// Replaced by a non-empty controlGroup attribute; a later file without that attribute keeps
    /// the previous name.
    /// </summary>
    private string controlGroupName = "control";
    /// <summary>
    /// Raw text last given to LoadTreatments, compared by value so identical text is not parsed
    /// again.
    /// </summary>
    private string loadedTreatmentsText;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public string ControlGroupName
    {
        get { return controlGroupName; }
    }

    public bool IsAbTestActive(string testName)
    {
        return testName != null && activeTests.ContainsKey(testName);
    }

    /// <summary>
    /// A null or unknown name returns the control group name, not null.
    /// </summary>
    public string GetGroupForAbTest(string testName)
    {
        string group;
        if (testName != null && activeTests.TryGetValue(testName, out group))
        {
            return group;
        }
        return ControlGroupName;
    }

    public void SetAbTestGroup(string testName, string group)
    {
        // Adds or overwrites one assignment; the next TreatABTestData clears it again.
        activeTests[testName] = group;
    }

    /// <summary>
    /// Replaces the user's tests with the ones the server sent and rereads the treatment file.
    /// </summary>
    public void TreatABTestData(IEnumerable<soccer.ab_test_info> abTests)
    {
        activeTests.Clear();
        if (abTests != null)
        {
            foreach (soccer.ab_test_info test in abTests)
            {
                if (test != null && !string.IsNullOrEmpty(test.name))
                {
                    activeTests[test.name] = test.group;
                }
            }
        }
        RefreshTreatments();
    }

    /// <summary>Rereads the treatment file when the configuration holds a different one.</summary>
    private void RefreshTreatments()
    {
        // Without a configuration, the currently loaded treatments stay as they are.
        if (ConfigurationManager.Instance == null)
        {
            return;
        }
        string content = ConfigurationManager.Instance.GetTreatABTestRawTextData();
        if (content != loadedTreatmentsText)
        {
            LoadTreatments(content);
        }
    }

    public void LoadTreatments(string xmlContent)
    {
        treatments.Clear();
        // The list is cleared and the text recorded before parsing, so empty or malformed XML
        // leaves no treatments and is not reparsed until the text changes.
        loadedTreatmentsText = xmlContent;
        if (string.IsNullOrEmpty(xmlContent))
        {
            return;
        }
        XmlDocument document = new XmlDocument();
        try
        {
            document.LoadXml(xmlContent);
        }
        catch (XmlException e)
        {
            Debug.LogError("A/B test treatments could not be read: " + e.Message);
            return;
        }
        XmlAttribute control = document.DocumentElement.Attributes["controlGroup"];
        if (control != null && !string.IsNullOrEmpty(control.Value))
        {
            controlGroupName = control.Value;
        }
        // Only direct child test elements of the root are read.
        foreach (XmlNode node in document.DocumentElement.SelectNodes("test"))
        {
            TestTreatment treatment = new TestTreatment();
            treatment.name = Attribute(node, "name");
            treatment.feature = Attribute(node, "feature");
            // A missing defaultGroup takes the control group name, which already reflects this
            // file's controlGroup because that attribute is read first.
            treatment.defaultGroup = Attribute(node, "defaultGroup") ?? controlGroupName;
            string productIds = Attribute(node, "productIds");
            if (!string.IsNullOrEmpty(productIds))
            {
                // "1, x,3" yields [1, 3]; entries that do not parse are skipped.
                foreach (string productId in productIds.Split(','))
                {
                    int id;
                    if (int.TryParse(productId.Trim(), out id))
                    {
                        treatment.productIds.Add(id);
                    }
                }
            }
            // Tests without a name cannot be matched to an assignment, so they are dropped.
            if (!string.IsNullOrEmpty(treatment.name))
            {
                treatments.Add(treatment);
            }
        }
    }

    /// <summary>
    /// True unless a tier selection test puts the user in a group other than the default one.
    /// </summary>
    public bool UseTierSelectionModeDefault
    {
        get
        {
            // A product id of -1 matches the first tier-selection treatment, whatever its product
            // list.
            TestTreatment treatment = FindTreatment(FEATURE_TIER_SELECTION_MODE, -1);
            if (treatment == null || !IsAbTestActive(treatment.name))
            {
                return true;
            }
            // If the user's group is "control" and defaultGroup is "control", this returns true;
            // for group "B" it returns false.
            return GetGroupForAbTest(treatment.name) == treatment.defaultGroup;
        }
    }

    public bool UseBagIncrementalPrices(int productId)
    {
        TestTreatment treatment = FindTreatment(FEATURE_BAG_INCREMENTAL_PRICES, productId);
        // True whenever the test is active, whichever group the user is in.
        return treatment != null && IsAbTestActive(treatment.name);
    }

    public string GetGroupBagIncrementalPrices(int productId)
    {
        TestTreatment treatment = FindTreatment(FEATURE_BAG_INCREMENTAL_PRICES, productId);
        if (treatment == null || !IsAbTestActive(treatment.name))
        {
            // Returns an empty string when inactive, whereas GetGroupForAbTest returns the control
            // group name.
            return string.Empty;
        }
        return GetGroupForAbTest(treatment.name);
    }

    private TestTreatment FindTreatment(string feature, int productId)
    {
        RefreshTreatments();
        for (int i = 0; i < treatments.Count; i++)
        {
            TestTreatment treatment = treatments[i];
            // The first match in file order wins. With A listing products 1 and 2 and B listing
            // none, product 3 gets B, and product 1 gets A only if A comes first.
            if (treatment.feature == feature && (productId < 0 || treatment.productIds.Count == 0 || treatment.productIds.Contains(productId)))
            {
                return treatment;
            }
        }
        return null;
    }

    private static string Attribute(XmlNode node, string name)
    {
        XmlAttribute attribute = node.Attributes[name];
        return attribute != null ? attribute.Value : null;
    }
}
