/*
 * Shows four stat rows as rows of ticks. Yellow ticks show the player's skill level, green ticks
 * after them show the current ball's bonus, and the remaining ticks are cleared. LocalizeTexts
 * fills each row's "name" label and the two summary texts. UpdateSkillsValues maps skill list
 * indices to rows: 0 power, 1 accuracy, 2 curve, 3 goalkeep. The list must therefore hold at least
 * four skills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Soccer;

public class PlayerStatsIndicatorUI : MonoBehaviour
{
    public Transform accuracy;
    public Transform power;
    public Transform curve;
    public Transform goalkeep;
    public Text total;
    public Text info;

    public void LocalizeTexts()
    {
        accuracy.Find("name").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("ball_accuracy");
        power.Find("name").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("ball_power");
        curve.Find("name").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("ball_curve");
        goalkeep.Find("name").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("stat_gloves");
        info.text = LocalizationManager.Instance.GetLocaleString("stats_group_info");
        total.text = LocalizationManager.Instance.GetLocaleString("stats_group_total");

    }

    public void UpdateSkillsValues()
    {
        List<Skill> skills = SkillsManager.Instance.GetAllSkills();
        // Falls back to the first owned ball when none is current. In that case, at least one
        // owned ball must exist before the skill fields are read.
        BallObj ballObj = Manager<BallsManager>.Get().CurrentBall ?? Manager<BallsManager>.Get().GetBallList().Find(ball => ball.IsOwned());
        UpdateSkillValueInternal(accuracy, skills[1].Level, ballObj.SkillAccuracy);
        UpdateSkillValueInternal(power, skills[0].Level, ballObj.SkillPower);
        UpdateSkillValueInternal(curve, skills[2].Level, ballObj.SkillCurve);
        // The goalkeep row gets no ball bonus, so it shows only yellow ticks.
        UpdateSkillValueInternal(goalkeep, skills[3].Level, 0);
    }

    /// <summary>
    /// Colours each tick under "stat_tick_active" by index. For example, with 10 ticks, yellow 3
    /// and green 2, ticks 0–2 are yellow, 3–4 green and 5–9 clear. Levels beyond the tick count are
    /// cut off.
    /// </summary>
    void UpdateSkillValueInternal(Transform skill, int yellow, int green)
    {
        Transform active = skill.Find("stat_tick_active");
        for (int i = 0; i < active.childCount; i++)
        {
            Image image = active.GetChild(i).GetComponent<Image>();
            if (i < yellow)
            {
                image.color = Color.yellow;
            }
            else if (i >= yellow && i < (yellow + green))
            {
                image.color = Color.green;
            }
            else
            {
                image.color = Color.clear;
            }
        }
    }

    public GameObject GetLastFreeItem(Transform skill, int skillid)
    {
        List<Skill> skills = SkillsManager.Instance.GetAllSkills();
        Transform active = skill.Find("stat_tick_active");
        // Returns the tick for the highest filled level; level 4 gives child index 3. The level
        // must be between 1 and the tick count.
        return active.GetChild(skills[skillid].Level - 1).gameObject;
    }
}
