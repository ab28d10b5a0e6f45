/*
 * Fills one row of the league info list for a given league index: its localized name, level range,
 * prize amount and currency icon. The player's own league gets the stroke, is moved to the last
 * sibling and plays its animation. Every other row has its animation reset and disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DALTETEC.Core;

public class UILeaderboardInfoLeagueBox : MonoBehaviour {
    public Image bg;
    public Image bgTop;
    public Text tfLeagueName;
    public Text tfLvls;
    public Text tfPrize;
    public GameObject stroke;
    public Image iconSoftCurrency;
    public Image iconHardCurrency;
    public Animation anim;

    /// <summary>
    /// Both colours hold the same RGB values (6, 39, 30 out of 255), so the player's row looks
    /// different only through the stroke and the animation.
    /// </summary>
    static Color leagueBgTopColor = new Color(0x06 / 255f, 0x27 / 255f, 0x1E / 255f);
    static Color leagueBgTopPlayerColor = new Color(0x06 / 255f, 0x27 / 255f, 0x1E / 255f);

    #region Setup
    /// <summary>
    /// idx is zero-padded to two digits for the name key; for example, 3 gives
    /// ranking_league_cat_03 and 12 gives ranking_league_cat_12.
    /// </summary>
    public void Setup(int idx, bool isPlayerLeague) {
        bgTop.color = isPlayerLeague ? leagueBgTopPlayerColor : leagueBgTopColor;
        stroke.SetActive(isPlayerLeague);

        // Setup league name
        tfLeagueName.text = LocalizationManager.Instance.GetLocaleString("ranking_league_cat_" + (idx < 10 ? "0" + idx : "" + idx));

        // Setup level range
        string txtLvlRange = LocalizationManager.Instance.GetLocaleString("ranking_level_min_max");
        int lvlMin = ConfigurationManager.Instance.GetLeagueLevelRangeMin(idx);
        int lvlMax = ConfigurationManager.Instance.GetLeagueLevelRangeMax(idx);
        // $1 and $2 in the template are replaced with the minimum and maximum level of the league.
        txtLvlRange = txtLvlRange.Replace("$1", lvlMin.ToString());
        txtLvlRange = txtLvlRange.Replace("$2", lvlMax.ToString());
        tfLvls.text = txtLvlRange;

        // Setup prize
        int prizeVal = ConfigurationManager.Instance.GetLeaderboardLeaguePrizeAmount(idx, 1);
        tfPrize.text = StringUtils.FormatGroupSeparator(prizeVal);

        // Amount and type are both read with second argument 1; hard currency shows the hard icon,
        // and any other type shows the soft one.
        CostData.CurrencyType currencyType = ConfigurationManager.Instance.GetLeaderboardLeaguePrizeType(idx, 1);
        bool isHard = currencyType == CostData.CurrencyType.HardCurrency;

        iconSoftCurrency.gameObject.SetActive(!isHard);
        iconHardCurrency.gameObject.SetActive(isHard);

        if (anim != null) {
            if (isPlayerLeague) {
                // Moving the player's row to the last sibling makes it draw above its neighbours
                // in the UI.
                transform.SetAsLastSibling();
                anim.enabled = true;
                GameUtils.Reset(anim);
                anim.Play();
            } else {
                GameUtils.Reset(anim);
                anim.enabled = false;
            }
        }
    }
    #endregion
}
