/*
 * Keeps promo state keyed by bundle name: registered promo panels, config key-value maps,
 * entry-point button placements, trigger-button flags and a list of page-visit trigger points.
 * Awake sets the static Instance and creates every collection, so every query assumes Awake has
 * already run. ParseConfigData and ParseEntryPoints fill the config, button and trigger
 * collections from XML nodes. OnChangePage walks the trigger points on each page change and shows
 * the panel of any trigger that fires for the current GameManager.PromoPackName. Show and hide
 * calls go to UIPromoPanelInterface and ignore names that have no registered panel.
 */
using System;
using System.Collections.Generic;
using SBS.XML;
using UnityEngine;

public class PromoManager : MonoBehaviour
{
	/// <summary>
	/// Pairs a placement name (placeholder) with the button variant shown there; ParseEntryPoints
	/// stores "default" in btn when the XML omits that attribute.
	/// </summary>
	public struct PromoBtnData
	{
		public string placeholder;
		public string btn;
	}
	public static PromoManager Instance = null;
	private Dictionary<string, UIPromoPanelInterface> promoPanelDictionary;
	private Dictionary<string, Dictionary<string, string>> configDataDictionary;
	private Dictionary<string, List<PromoManager.PromoBtnData>> entryPointBtnsDictionary;
	/// <summary>
	/// Per-bundle override for the trigger buttons; a bundle that has no entry here counts as
	/// enabled.
	/// </summary>
	private Dictionary<string, bool> promoBundleTriggerBtnsEnabled;
	private List<PromoTriggerPoint> promoTriggerPointList;

	public bool IsPromoReady(string name)
	{
		return this.promoPanelDictionary.ContainsKey(name);
	}

	/// <summary>
	/// Returns true for unknown names, so only an explicit false entry disables the buttons.
	/// </summary>
	public bool ArePromoTriggerBtnsEnabled(string name)
	{
		bool flag;
		flag = true;
		if (this.promoBundleTriggerBtnsEnabled.ContainsKey(name))
		{
			flag = this.promoBundleTriggerBtnsEnabled[name];
		}
		return flag;
	}

	public void ShowPromoPanel(string name)
	{
		if (!this.promoPanelDictionary.ContainsKey(name))
		{
			return;
		}
		this.promoPanelDictionary[name].OnShow();
		return;
	}

	public void RemovePromoPanel(string name)
	{
		if (!this.promoPanelDictionary.ContainsKey(name))
		{
			return;
		}
		this.promoPanelDictionary[name].OnHide();
		return;
	}

	/// <summary>
	/// RemovePromoPanel only calls OnHide and never deletes entries, so calling it while
	/// enumerating the dictionary does not modify the collection.
	/// </summary>
	public void RemoveAllPromoPanels()
	{
		foreach (KeyValuePair<string, UIPromoPanelInterface> keyValuePair in this.promoPanelDictionary)
		{
			this.RemovePromoPanel(keyValuePair.Key);
		}
		return;
	}

	/// <summary>
	/// Returns the first panel whose IsActive is true, in dictionary enumeration order, or null
	/// when none is active; if several are active, no key order decides which one is returned.
	/// </summary>
	public UIPromoPanelInterface GetActivePromoPanel()
	{
		foreach (KeyValuePair<string, UIPromoPanelInterface> item in this.promoPanelDictionary)
		{
			if (item.Value.IsActive())
			{
				return item.Value;
			}
		}
		return null;
	}

	public bool HasConfigData(string name)
	{
		return this.configDataDictionary.ContainsKey(name);
	}

	/// <summary>
	/// Indexes the dictionary directly, so an unknown name throws KeyNotFoundException; check with
	/// HasConfigData first or use the two-argument overload.
	/// </summary>
	public Dictionary<string, string> GetConfigData(string name)
	{
		return this.configDataDictionary[name];
	}

	/// <summary>
	/// Returns string.Empty when either the bundle or the key is missing; for example ("promoA",
	/// "title") with no promoA bundle yields an empty string.
	/// </summary>
	public string GetConfigData(string name, string id)
	{
		string str;
		str = string.Empty;
		if (this.configDataDictionary.ContainsKey(name) && this.configDataDictionary[name].ContainsKey(id))
		{
			str = this.configDataDictionary[name][id];
		}
		return str;
	}

	/// <summary>
	/// Linear scan that stops at the first button whose placeholder equals placementName; it is
	/// true only when the bundle exists and such a button is found.
	/// </summary>
	public bool HasEntryPointBtn(string promoId, string placementName)
	{
		bool flag;
		flag = false;
		if (this.entryPointBtnsDictionary.ContainsKey(promoId))
		{
			List<PromoManager.PromoBtnData> now;
			now = this.entryPointBtnsDictionary[promoId];
			int count;
			count = now.Count;
			int i;
			i = 0;
			while (i < count)
			{
				if (now[i].placeholder.Equals(placementName))
				{
					flag = true;
					break;
				}
				else
				{
					i = i + 1;
				}
			}
		}
		return flag;
	}

	/// <summary>
	/// Runs the same scan as the two-argument overload and also copies the matched entry into
	/// promoBtnData; when nothing matches, promoBtnData keeps the value the caller passed in.
	/// </summary>
	public bool HasEntryPointBtn(string promoId, string placementName, ref PromoManager.PromoBtnData promoBtnData)
	{
		bool flag;
		flag = false;
		if (this.entryPointBtnsDictionary.ContainsKey(promoId))
		{
			List<PromoManager.PromoBtnData> now;
			now = this.entryPointBtnsDictionary[promoId];
			int count;
			count = now.Count;
			int i;
			i = 0;
			while (i < count)
			{
				if (now[i].placeholder.Equals(placementName))
				{
					flag = true;
					promoBtnData = now[i];
					break;
				}
				else
				{
					i = i + 1;
				}
			}
		}
		return flag;
	}

	/// <summary>
	/// When nothing matches it returns a default struct whose placeholder and btn are both null,
	/// and only those null fields tell a miss apart from a hit.
	/// </summary>
	public PromoManager.PromoBtnData GetPromoBtnData(string promoId, string placementName)
	{
		PromoManager.PromoBtnData promoBtnData;
		promoBtnData = new PromoManager.PromoBtnData();
		if (this.entryPointBtnsDictionary.ContainsKey(promoId))
		{
			List<PromoManager.PromoBtnData> now;
			now = this.entryPointBtnsDictionary[promoId];
			int count;
			count = now.Count;
			int i;
			i = 0;
			while (i < count)
			{
				if (now[i].placeholder.Equals(placementName))
				{
					return now[i];
				}
				else
				{
					i = i + 1;
				}
			}
		}
		return promoBtnData;
	}

	/// <summary>
	/// Each child element becomes a tagName-to-cdata entry. Dictionary.Add throws ArgumentException
	/// when a tag repeats within one bundle or when the same bundleName is parsed twice.
	/// </summary>
	private void ParseConfigData(string bundleName, XMLNode xmlNode)
	{
		Dictionary<string, string> dictionary;
		dictionary = new Dictionary<string, string>();
		foreach (XMLNode current in xmlNode.children)
		{
			dictionary.Add(current.tagName, current.cdata);
		}
		this.configDataDictionary.Add(bundleName, dictionary);
		return;
	}

	/// <summary>
	/// Children tagged entrypoint_trigger become PromoTriggerPoint objects built from their page,
	/// min, max and probability attributes, and int.Parse throws on non-numeric text. Children
	/// tagged entrypoint_btn add a PromoBtnData to the bundle's list, which is created on first
	/// use. All other tags are ignored.
	/// </summary>
	private void ParseEntryPoints(string bundleName, XMLNode xmlNode)
	{
		foreach (XMLNode current in xmlNode.children)
		{
			if (current.tagName.Equals("entrypoint_trigger"))
			{
				PromoTriggerPoint promoTriggerPoint;
				promoTriggerPoint = new PromoTriggerPoint(bundleName, current.attributes["page"], int.Parse(current.attributes["min"]), int.Parse(current.attributes["max"]), int.Parse(current.attributes["probability"]));
				this.promoTriggerPointList.Add(promoTriggerPoint);
			}
			else if (current.tagName.Equals("entrypoint_btn"))
			{
				if (!this.entryPointBtnsDictionary.ContainsKey(bundleName))
				{
					this.entryPointBtnsDictionary.Add(bundleName, new List<PromoManager.PromoBtnData>());
				}
				PromoManager.PromoBtnData promoBtnData;
				promoBtnData = new PromoManager.PromoBtnData();
				promoBtnData.placeholder = current.attributes["placeholder"];
				if (!current.HasAttribute("btn"))
				{
					promoBtnData.btn = "default";
				}
				else
				{
					promoBtnData.btn = current.attributes["btn"];
				}
				this.entryPointBtnsDictionary[bundleName].Add(promoBtnData);
			}
		}
		return;
	}

	/// <summary>
	/// Every trigger point is visited, but because &amp;&amp; short-circuits, OnTrigger runs only
	/// for the active pack. Counters of other bundles therefore do not advance, and several
	/// triggers of the active pack can each show its panel on one page change.
	/// </summary>
	private void OnChangePage(string pageName)
	{
		int count;
		count = this.promoTriggerPointList.Count;
		int i;
		i = 0;
		while (i < count)
		{
			PromoTriggerPoint promoTriggerPoint;
			promoTriggerPoint = this.promoTriggerPointList[i];
			if (promoTriggerPoint.GetPromoId() == GameManager.PromoPackName && promoTriggerPoint.OnTrigger(pageName))
			{
				this.ShowPromoPanel(promoTriggerPoint.GetPromoId());
			}
			i = i + 1;
		}
		return;
	}

	private void Awake()
	{
		PromoManager.Instance = this;
		this.promoPanelDictionary = new Dictionary<string, UIPromoPanelInterface>();
		this.configDataDictionary = new Dictionary<string, Dictionary<string, string>>();
		this.entryPointBtnsDictionary = new Dictionary<string, List<PromoManager.PromoBtnData>>();
		this.promoBundleTriggerBtnsEnabled = new Dictionary<string, bool>();
		this.promoTriggerPointList = new List<PromoTriggerPoint>();
		return;
	}
}
