/*
 * Fills one prize row of a special event. It sums the rewards into coins and extra items and shows
 * the 1-based stage position. When the row awards a cup, it instantiates the cup and logo prefabs
 * with sprites from the event data. The copies are tracked so OnClose, which also runs at the
 * start of every Setup, destroys them. StopCoroutines and RestartAnimations pause and resume the
 * row's animators.
 */
using System.Collections.Generic;
using DALTETEC.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prize of a special event's stage: the cup it gives (drawn from the cup's UI prefab), the
/// coins and extra items, and the stage position it is won at.
/// </summary>
public class SpecialEventCupPrizeInfo : MonoBehaviour
{
    public Transform cupRoot;

    public Text tfPosition;

    public Text tfCoins;

    public GameObject coinsRoot;

    public Text tfExtraItem;

    public GameObject extraItemRoot;

    public GameObject groupsRoot;

    /// <summary>
    /// Holds the cup and logo copies made by Setup; they are destroyed only through OnClose.
    /// </summary>
    private readonly List<GameObject> instantiated = new List<GameObject>();

    public int StagePosition { get; private set; }

    public int Coins { get; private set; }

    public int ExtraItems { get; private set; }

    public bool ShowsCup { get; private set; }

    public void Setup(List<SpecialEventReward> rewards, GameObject cupPrefab, GameObject logoPrefab, int cupIndex, int stagePosition, SpecialEventDataSO so, bool shouldReceiveCup, bool isInfo = false, bool isGroups = false)
    {
        // Clears the previous call's copies, so a repeated Setup does not stack cups.
        OnClose();
        StagePosition = stagePosition;
        Coins = 0;
        ExtraItems = 0;
        if (rewards != null)
        {
            foreach (SpecialEventReward reward in rewards)
            {
                // Currency adds to Coins and every other reward type adds to ExtraItems. For
                // example, 500 and 200 currency plus 3 of an item give Coins 700 and ExtraItems 3.
                if (reward.type == SpecialEventReward.Type.Currency)
                {
                    Coins += reward.quantity;
                }
                else
                {
                    ExtraItems += reward.quantity;
                }
            }
        }
        if (tfPosition != null)
        {
            // A stagePosition of 0 shows "1".
            tfPosition.text = (stagePosition + 1).ToString();
        }
        if (coinsRoot != null)
        {
            coinsRoot.SetActive(Coins > 0);
        }
        if (tfCoins != null)
        {
            tfCoins.text = StringUtils.FormatGroupSeparator(Coins);
        }
        if (extraItemRoot != null)
        {
            extraItemRoot.SetActive(ExtraItems > 0);
        }
        if (tfExtraItem != null)
        {
            // Shows text such as "x3"; the label is written even when its root is hidden.
            tfExtraItem.text = "x" + ExtraItems;
        }
        if (groupsRoot != null)
        {
            groupsRoot.SetActive(isGroups);
        }

        // A negative cupIndex means no cup, even when shouldReceiveCup is true.
        ShowsCup = shouldReceiveCup && cupIndex >= 0;
        // Copies go under cupRoot when it is set, otherwise under this object.
        Transform parent = cupRoot != null ? cupRoot : transform;
        if (ShowsCup && cupPrefab != null)
        {
            // Passing false keeps the prefab's local layout under the new parent.
            GameObject cup = Instantiate(cupPrefab, parent, false);
            cup.SetActive(true);
            Image cupImage = cup.GetComponentInChildren<Image>();
            // An index beyond badgeBgs leaves the prefab's own sprite.
            if (cupImage != null && so != null && cupIndex < so.badgeBgs.Length)
            {
                cupImage.sprite = so.badgeBgs[cupIndex];
            }
            instantiated.Add(cup);
        }
        if (ShowsCup && logoPrefab != null)
        {
            GameObject logo = Instantiate(logoPrefab, parent, false);
            logo.SetActive(true);
            Image logoImage = logo.GetComponentInChildren<Image>();
            if (logoImage != null && so != null)
            {
                logoImage.sprite = so.Logo;
            }
            instantiated.Add(logo);
        }
    }

    public void StopCoroutines()
    {
        StopAllCoroutines();
        // Without includeInactive, only active animators are disabled, while RestartAnimations
        // also reaches inactive ones and replays "Idle" on layer 0 from its start.
        foreach (Animator animator in GetComponentsInChildren<Animator>())
        {
            animator.enabled = false;
        }
    }

    public void RestartAnimations()
    {
        foreach (Animator animator in GetComponentsInChildren<Animator>(true))
        {
            animator.enabled = true;
            animator.Play("Idle", 0, 0f);
        }
    }

    public void OnClose()
    {
        foreach (GameObject go in instantiated)
        {
            // Unity objects that were already destroyed compare equal to null, so they are
            // skipped.
            if (go != null)
            {
                Destroy(go);
            }
        }
        instantiated.Clear();
    }
}
