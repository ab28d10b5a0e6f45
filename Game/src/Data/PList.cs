/*
 * Parses an XML property list into a tree of PList nodes, where each node is both a dictionary of
 * named children and a holder for one scalar or list value. Load strips any DOCTYPE declaration
 * and reads the dict under the plist root. Parse walks that dict's children as key/value pairs,
 * and ParseValue turns each value element into a new node. Nested dicts recurse through Parse and
 * arrays through ParseArray. Only the field that matches the element kind is set on a node; the
 * others keep their defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Data
{
    public class PList : Dictionary<string, PList>
    {
        public string Str;

        public int Int;

        public float Float;

        public bool Bool;

        public List<PList> List;

        private static Dictionary<string, int> ro = null;

        public PList()
        {
        }

        /// <summary>
        /// The argument is passed to Load, which treats it as XML document text.
        /// </summary>
        public PList(string strPath)
        {
            this.Load(strPath);
        }

        private PList ParseValue(XElement val)
        {
            PList pList = new PList();
            switch (val.Name.ToString())
            {
                case "string":
                    pList.Str = val.Value;
                    return pList;
                case "integer":
                    pList.Int = int.Parse(val.Value);
                    return pList;
                case "real":
                    // Invariant culture makes a decimal point parse the same on every device
                    // locale, so "1.5" stays 1.5.
                    pList.Float = float.Parse(val.Value, CultureInfo.InvariantCulture);
                    return pList;
                case "true":
                    pList.Bool = true;
                    return pList;
                case "false":
                    pList.Bool = false;
                    return pList;
                case "dict":
                    this.Parse(pList, val.Elements());
                    return pList;
                case "array":
                    List<PList> list = this.ParseArray(val.Elements());
                    pList.List = list;
                    return pList;
                // Element kinds not listed above throw ArgumentException.
                default:
                    throw new ArgumentException("Unsupported");
            }
        }

        public void Load(string strDocText)
        {
            // Clearing first means an empty or failed load leaves no entries from an earlier load.
            base.Clear();
            if (string.IsNullOrEmpty(strDocText))
            {
                return;
            }
            int num = strDocText.IndexOf("<!DOCTYPE");
            int num2 = strDocText.IndexOf(".dtd\">");
            int num3 = strDocText.Length;
            // num3 works out to num2 - num + 6, the span from the start of "<!DOCTYPE" through the
            // end of ".dtd\">". For example, DOCTYPE at 40 and .dtd"> at 120 removes 86
            // characters.
            num3 -= strDocText.Length - num2;
            num3 -= num;
            num3 += ".dtd\">".Length;
            if (num >= 0)
            {
                strDocText = strDocText.Remove(num, num3);
            }
            XDocument doc = XDocument.Parse(strDocText);
            XElement element = doc.Element("plist");
            XElement element2 = element.Element("dict");
            IEnumerable<XElement> elements = element2.Elements();
            this.Parse(this, elements);
        }

        private void Parse(PList dict, IEnumerable<XElement> elements)
        {
            // Children are read two at a time, a key element then a value element. The key's text
            // becomes the dictionary key, and a repeated key keeps the later value.
            for (int i = 0; i < elements.Count<XElement>(); i += 2)
            {
                XElement xElement = elements.ElementAt(i);
                XElement val = elements.ElementAt(i + 1);
                dict[xElement.Value] = this.ParseValue(val);
            }
        }

        private List<PList> ParseArray(IEnumerable<XElement> elements)
        {
            List<PList> list = new List<PList>();
            foreach (XElement current in elements)
            {
                PList item = this.ParseValue(current);
                list.Add(item);
            }
            return list;
        }
    }
}
