/*
 * Plain data for one shop section: identifiers, display text, prefab names, layout sizes, extra
 * strings and the products it lists.
 */
using System.Collections.Generic;

public class ShopSectionData
{
    public int id;
    public string sectionName;
    public string sectionDescription;
    public string sectionID;
    public string sectionPrefabName;
    public string itemPrefabName;
    public float spaceBelow;
    public float forceSize;
    public string[] extraData;
    public List<ProductData> purchases;
}
