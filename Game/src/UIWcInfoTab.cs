/*
 * Fills the championship info tab from the active event: its logo badge, the user's avatar, the
 * labels, a prize card for each stage that has a prize, and a guaranteed cards note. It builds on
 * UISpecialEventCupInfoPopup, whose fields it sets. It is driven from outside through Show, Clear
 * and the starting and stopping of the prize animations.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIWcInfoTab : UISpecialEventCupInfoPopup
{
    protected override void OnShow(UIPopup popup)
    {
        activeEvent = Manager<SpecialEventsManager>.Get().GetActiveEvent();
        so = Manager<SpecialEventsManager>.Get().GetEventRamData(activeEvent.thisEventId).data;
        soCup = Manager<SpecialEventsManager>.Get().GetCupRamData(activeEvent.thisEventId).data;

        // Uses the last badge background, so badgeBgs must not be empty.
        UISliderElementContent userCupContent = new UISliderElementContent(so.Logo, 0, so.badgeBgs[so.badgeBgs.Length - 1], true);
        userCup.SetNewContent(userCupContent, 0);

        // The player's avatar is used only after it has been received and is not null; otherwise
        // the default sprite is shown.
        if (PlayerData.Instance.avatarReceived && PlayerData.Instance.userData.avatar != null)
        {
            userIcon.sprite = PlayerData.Instance.userData.avatar;
        }
        else
        {
            userIcon.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
        }
        coinsInfo.SetLocalizationId("special_event_coins_leaderboard");
        title.SetLocalizationId("special_event_display_cups_profile");

        SetupPrizes();
        bool found = false;
        if (stagesWithPrize.Count > 0)
        {
            // Searches the prize stages from last to first and uses the first reward of the first
            // stage whose info text id is set. For example, with prize stages at positions 2, 5
            // and 8 where only 5 has text, 8 is checked first and then 5 is chosen. Each checked
            // stage needs at least one reward. If no stage has text, the label is hidden.
            for (int i = stagesWithPrize.Count - 1; i >= 0; i--)
            {
                SpecialEventReward reward = activeEvent.GetRewards(stagesWithPrize[i].stagePosition)[0];
                if (!string.IsNullOrEmpty(reward.infoTextId))
                {
                    guaranteedCardsTf.SetLocalizationId(reward.infoTextId, true);
                    found = true;
                    break;
                }
            }
        }

        if (!found)
        {
            guaranteedCardsTf.gameObject.SetActive(false);
        }
        exiting = false;
    }

    private void SetupPrizes()
    {
        stagesWithPrize = new List<SpecialEventStageDescription>();
        foreach (SpecialEventStageDescription stage in activeEvent.thisEvent.stages)
        {
            if (activeEvent.StageHasAnyPrize(stage.stagePosition))
            {
                stagesWithPrize.Add(stage);
            }
        }


        // Pool entries beyond the number of prize stages are hidden, and stages beyond the pool
        // size get no card. The cup argument is one less than the stage's cup value, so cup 3
        // passes 2.
        for (int i = 0; i < prizesPool.Count; i++)
        {
            if (i < stagesWithPrize.Count)
            {
                SpecialEventStageDescription stage = stagesWithPrize[i];
                prizesPool[i].gameObject.SetActive(true);

                prizesPool[i].Setup(activeEvent.GetRewards(stage.stagePosition),
                       soCup.CupUIPrefab,
                       so.cupSpriteLogoTransformPrefab,
                       (int)stagesWithPrize[i].cup - 1,
                       stagesWithPrize[i].stagePosition,
                       so,
                       activeEvent.ShouldReceiveCup(stage.stagePosition),
                       isGroups: true);
            }
            else
            {
                prizesPool[i].gameObject.SetActive(false);
            }

        }
    }

    public void Clear()
    {
        for (int i = 0; i < prizesPool.Count; i++)
        {
            // OnClose is called only on prize cards that are active.
            if (prizesPool[i].gameObject.activeInHierarchy)
            {
                prizesPool[i].OnClose();
            }
        }
    }

    public void StopAnimations()
    {
        // Returns at once when prizesPool is null.
        if (prizesPool == null) return;

        foreach (SpecialEventCupPrizeInfo cup in prizesPool)
        {
            cup.StopCoroutines();
        }
    }

    public void StartAnimations()
    {
        if (prizesPool == null) return;

        foreach (SpecialEventCupPrizeInfo cup in prizesPool)
        {
            cup.RestartAnimations();
        }
    }

    public void Show()
    {
        // Passes a null popup, which this override never reads.
        OnShow(null);
    }

}
