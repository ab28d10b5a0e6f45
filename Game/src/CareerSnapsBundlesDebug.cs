/*
 * Builds a debug panel with one row per asset bundle pack. Each row's background colour shows
 * whether the pack is in RAM, cached or absent, and an icon marks the in-progress states. The
 * panel takes the pack names from CareerSnapsDownloadsManager and fills a grid with BundleItem
 * rows. While the panel is visible it refreshes the rows every frame. Double-tapping a row toggles
 * that pack's load-in-RAM request, and the buttons request the same for every listed pack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BundleItem : MonoBehaviour
{
    public Color absentColor;
    public Color cachedColor;
    public Color inRamColor;

    public Image background;
    public Text packageNameLabel;
    public Image downloadStateImage;

    public Sprite ds_inDownload;
    public Sprite ds_Error;
    public Sprite ds_gettingFromCache;
    public Sprite ds_LoadingInRam;

    String packageName;
    /// <summary>
    /// Time of the last unpaired tap; it is reset to 0 after a double tap so the next tap starts a
    /// new pair.
    /// </summary>
    float tapTime = 0;
    AssetBundleDownloadsManager managerToUse;

    public void Set(String packageName, AssetBundleDownloadsManager managerToUse)
    {
        this.packageName = packageName;
        this.managerToUse = managerToUse;
        Refresh();
        this.tapTime = 0;
    }

    public void Refresh()
    {
        packageNameLabel.text = packageName;

        // RAM is checked before cache, so a pack that is both in RAM and cached shows inRamColor.
        if (managerToUse.GetIsRequestInRam(packageName))
            background.color = inRamColor;
        else if (managerToUse.GetIsRequestInCache(packageName))
            background.color = cachedColor;
        else
            background.color = absentColor;

        AssetBundleDownloadsManager.AssetBundlePackState.State state = managerToUse.GetRequestCurrentState(packageName);
        // Each in-progress state shows the icon with its own sprite; any other state hides it.
        // SetActive is only called when the active flag actually changes.
        if (state == AssetBundleDownloadsManager.AssetBundlePackState.State.Downloading)
        {
            if (!downloadStateImage.gameObject.activeSelf)
                downloadStateImage.gameObject.SetActive(true);
            downloadStateImage.sprite = ds_inDownload;
        }
        else
        if (state == AssetBundleDownloadsManager.AssetBundlePackState.State.DownloadError)
        {
            if (!downloadStateImage.gameObject.activeSelf)
                downloadStateImage.gameObject.SetActive(true);
            downloadStateImage.sprite = ds_Error;
        }
        else
        if (state == AssetBundleDownloadsManager.AssetBundlePackState.State.LoadingFromCache)
        {
            if (!downloadStateImage.gameObject.activeSelf)
                downloadStateImage.gameObject.SetActive(true);
            downloadStateImage.sprite = ds_gettingFromCache;
        }
        else
        if (state == AssetBundleDownloadsManager.AssetBundlePackState.State.Loading)
        {
            if (!downloadStateImage.gameObject.activeSelf)
                downloadStateImage.gameObject.SetActive(true);
            downloadStateImage.sprite = ds_LoadingInRam;
        }
        else
        {
            if(downloadStateImage.gameObject.activeSelf)
                downloadStateImage.gameObject.SetActive(false);
        }
    }

    public void Signal_OnTap()
    {
        // Two taps less than 0.6 s apart count as a double tap. A tap at 10.0 s is stored; a tap
        // at 10.4 s gives 0.4 and toggles the pack, while a tap at 10.8 s would only be stored as
        // a new first tap.
        if (Time.time - tapTime < 0.6f)
        {
            if (managerToUse.GetIsRequestInRam(packageName))
                managerToUse.SetRequestLoadInRam(packageName, false);
            else
                managerToUse.SetRequestLoadInRam(packageName, true);

            tapTime = 0;
            Refresh();
        }
        else
        {
            tapTime = Time.time;
        }
    }
}

public class CareerSnapsBundlesDebug : MonoBehaviour
{
    public Button showButton;
    public RectTransform scrollerRoot;
    public GridLayoutGroup grid;
    public BundleItem bundleItemPrefab;

    /// <summary>
    /// Pack names from the last Set; the load and unload buttons do nothing while this is null.
    /// </summary>
    List<String> packages;

    void Awake()
    {
        scrollerRoot.gameObject.SetActive(false);
        showButton.gameObject.SetActive(true);
    }

    public void Set()
    {
        packages = CareerSnapsDownloadsManager.Get().GetCareerSnapsAssetBundlePacks();

        // A null or empty list leaves the existing rows as they are.
        if (packages != null && packages.Count > 0)
        {
            // Old rows are removed first so that calling Set again does not duplicate them.
            GameUtils.DestroyChildrenRecursive(grid.transform);
            for (int i=0; i<packages.Count; i++)
            {
                BundleItem bundleItem = (BundleItem) UnityEngine.Object.Instantiate(bundleItemPrefab, grid.transform);
                bundleItem.Set(packages[i], CareerSnapsDownloadsManager.Get());
            }
        }
    }

    public void Refresh()
    {
        // An empty grid triggers Set. If no packs are available yet, this retries every frame
        // while the panel is visible.
        if(grid.transform.childCount == 0)
        {
            Set();
            return;
        }

        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Transform itemTransform = grid.transform.GetChild(i);
            BundleItem bundleItem = itemTransform.GetComponent<BundleItem>();
            if (bundleItem != null)
            {
                bundleItem.Refresh();
            }
        }
    }

    void Update()
    {
        // Rows are polled only while the panel is shown.
        if(scrollerRoot.gameObject.activeInHierarchy)
        {
            Refresh();
        }
    }

    public void Signal_OnShowButtonClick()
    {
        if (scrollerRoot.gameObject.activeInHierarchy)
            scrollerRoot.gameObject.SetActive(false);
        else
            scrollerRoot.gameObject.SetActive(true);
    }

    public void Signal_OnLoadAllClick()
    {
        // Uses the list cached by the last Set, so packs added since then are not included.
        if(packages != null)
            CareerSnapsDownloadsManager.Get().SetRequestsLoadInRam(packages, true);
    }

    public void Signal_OnUnloadAllClick()
    {
        if (packages != null)
            CareerSnapsDownloadsManager.Get().SetRequestsLoadInRam(packages, false);
    }
}
