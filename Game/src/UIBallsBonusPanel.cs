/*
 * Fills the ball bonus panel from the equipped ball's skill values each time it is shown; closing
 * goes through UIRoot.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bonuses the equipped ball gives (extra skill points).
/// </summary>
public class UIBallsBonusPanel : MonoBehaviour
{
    public Text tfAccuracy;

    public Text tfPower;

    public Text tfCurve;

    public void OnShow()
    {
        BallObj ball = Manager<BallsManager>.Get() != null ? Manager<BallsManager>.Get().CurrentBall : null;
        // With no manager or ball the texts keep whatever they showed before.
        if (ball == null)
        {
            return;
        }
        // Example: an accuracy of 5 reads "+5".
        SetText(tfAccuracy, "+" + ball.SkillAccuracy);
        SetText(tfPower, "+" + ball.SkillPower);
        SetText(tfCurve, "+" + ball.SkillCurve);
    }

    public void OnHide()
    {
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveBallsBonusPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    private static void SetText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
