/*
 * Holds one configured skill and turns its comma-separated per-level values into an int array
 * once, in the constructor. MaxLevel and GetValueAtLevel only read that array, and they clamp so
 * that any level number maps to an existing entry.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Soccer
{
    /// <summary>
    /// A skill of the configuration's skillsList; maxValuePerLevel ("10,20,30") holds one value per
    /// level, and its length is the number of levels.
    /// </summary>
    public class SkillData
    {
        public int ID;
        public SkillTypes Type;
        public int[] ValuePerLevel;
        public string Icon;
        public string Title;
        public string Description;
        public Color SkillColor;
        public OtherProductData ProductData;
        public int QuantityId;

        public SkillData(int id, SkillTypes type, string maxValuePerLevel, string icon, string title, string description, Color color, OtherProductData productData)
        {
            ID = id;
            Type = type;
            Icon = icon;
            Title = title;
            Description = description;
            SkillColor = color;
            ProductData = productData;
            ValuePerLevel = ParseValues(maxValuePerLevel);
        }

        public int MaxLevel
        {
            // This is never below 1, even when no values were given, so callers that clamp a level
            // to 1..MaxLevel always get a valid range.
            get { return Math.Max(1, ValuePerLevel.Length); }
        }

        public int GetValueAtLevel(int level)
        {
            if (ValuePerLevel.Length == 0)
            {
                return 0;
            }
            // Levels are 1-based and clamped into the array. For "10,20,30", level 1 gives 10,
            // level 0 gives 10, and level 5 gives the last value, 30.
            return ValuePerLevel[Mathf.Clamp(level - 1, 0, ValuePerLevel.Length - 1)];
        }

        private static int[] ParseValues(string values)
        {
            if (string.IsNullOrEmpty(values))
            {
                return new int[0];
            }
            string[] parts = values.Split(',');
            int[] result = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // TryParse sets its out value to 0 when it fails, so a bad or empty part becomes 0
                // instead of stopping the parse. For example, "10,,30" gives {10, 0, 30}.
                int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result[i]);
            }
            return result;
        }
    }
}
