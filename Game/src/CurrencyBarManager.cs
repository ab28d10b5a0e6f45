/*
 * Keeps a single UICurrencyBar, built from currencyBarPrefab on first show and afterwards moved
 * between UI parents instead of being rebuilt. ShowCurrencyBar records the bar's current parent
 * before reparenting it, so BackToPrevious can send it back there. Every method returns the
 * manager so calls can be chained.
 */
using UnityEngine;
using soccer;

public class CurrencyBarManager : Manager<CurrencyBarManager>
{
    [SerializeField]
    private GameObject currencyBarPrefab;
    [SerializeField]
    private RectTransform currencyBarPlaceholder;

    UICurrencyBar currencyBar;
    /// <summary>
    /// Only set when an existing bar is moved. Because BackToPrevious moves the bar through
    /// ShowCurrencyBar, this then holds the parent just left. With a bar under A,
    /// ShowCurrencyBar(B) followed by BackToPrevious returns it to A, and a second BackToPrevious
    /// sends it back to B.
    /// </summary>
    RectTransform previousParent;

    public UICurrencyBar CurrencyBar { get { return currencyBar; } }

    public bool HasCurrencyBar { get; private set; }

    public CurrencyBarManager ShowCurrencyBar(RectTransform parent, bool callUpdate=false)
    {
        if (currencyBar != null)
        {
            previousParent = currencyBar.transform.parent as RectTransform;
            currencyBar.transform.SetParent(parent);
            currencyBar.transform.localPosition = Vector3.zero;
            if (!currencyBar.gameObject.activeSelf)
            {
                currencyBar.gameObject.SetActive(true);
            }
        }
        else
        {
             // On this path the new bar is created directly under parent, and previousParent is
             // not updated.
             InstantiateCurrencyBar(parent);
            if (!currencyBar.gameObject.activeSelf)
            {
                currencyBar.gameObject.SetActive(true);
            }
        }

        if (callUpdate)
        {
            currencyBar.UpdateCurrencyBar(false);
        }

		return this;
    }

    public CurrencyBarManager BackToPrevious ()
    {

		if(previousParent != null)
		{
			ShowCurrencyBar(previousParent, true);
		}
        else
        {
            HideCurrencyBar();
        }

        return this;

    }

	public CurrencyBarManager HideCurrencyBar()
    {

		if(currencyBar != null){

			if(currencyBar.gameObject.activeSelf){
				
				currencyBar.gameObject.SetActive(false);
			}

		}

        return this;
	}

    /// <summary>
    /// A bar must exist, since currencyBar.gameObject is read without a null check. previousParent
    /// is kept, and the next ShowCurrencyBar builds a new bar.
    /// </summary>
    public void DestroyCurrencyBar()
    {
        HasCurrencyBar = false;
        Destroy(currencyBar.gameObject);
        currencyBar = null;
    }

    /// <summary>
    /// Expects that the manager is already "Activated", that means it was already Hooked
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public CurrencyBarManager SetButtonActiveForBoth(bool val)
    {
        if (!HasCurrencyBar)
            return this;
        if (val)
        {
            currencyBar.EnableSoftCurrencyPlusButton();
            currencyBar.EnableHardCurrencyPlusButton();
        }
        else
        {
            currencyBar.DisableSoftCurrencyPlusButton();
            currencyBar.DisableHardCurrencyPlusButton();
        }

        return this;
    }

    /// <summary>
    /// Unlike SetButtonActiveForBoth, this method and SetUpdateInterfaceEnabled do not check
    /// HasCurrencyBar, so a bar must already exist.
    /// </summary>
    public CurrencyBarManager SetLerpingActiveForBoth(bool val)
    {
        currencyBar.LerpingSoftCurrencyEnabled = val;
        currencyBar.LerpingHardCurrencyEnabled = val;

        return this;
    }

    public CurrencyBarManager EnableLerpingForType(bool forHardCurrency)
    {
        if (!HasCurrencyBar)
            return this;
        // updateInterfaceEnabled is switched on together with the chosen currency's lerping flag.
        // The other currency's flag is left unchanged.
        currencyBar.updateInterfaceEnabled = true;
        if (forHardCurrency)
        {
            currencyBar.LerpingHardCurrencyEnabled = true;
        }
        else
        {
            currencyBar.LerpingSoftCurrencyEnabled = true;
        }

        return this;
    }

    public CurrencyBarManager SetUpdateInterfaceEnabled(bool val)
    {
        currencyBar.updateInterfaceEnabled = val;
        return this;
    }

    private CurrencyBarManager InstantiateCurrencyBar(RectTransform parent)
    {
        GameObject newBar = Instantiate(currencyBarPrefab, parent);
        RectTransform rt = newBar.GetComponent<RectTransform>();
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;

        currencyBar = newBar.GetComponent<UICurrencyBar>();


        HasCurrencyBar = true;

        return this;
    }
}
