/*
 * Data for one cup type: its name, the package of asset bundles it loads from, and its variants.
 */
using System.Collections.Generic;

public class CupTypeDescription
{
    public class Variant
    {
        public string name;

        public Variant(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Variants are equal by name alone, and GetHashCode hashes that same name, so lookups
        /// match separate instances.
        /// </summary>
        public override bool Equals(object obj)
        {
            Variant other = obj as Variant;
            return other != null && name == other.name;
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : name.GetHashCode();
        }
    }

    public string name;
    public string assetBundlePackageName;
    public List<Variant> variants;
}
