/*
 * Shows or hides a localized info balloon on alternate Toggle calls, tracking whether it is
 * visible. A balloon that disables itself reports back through onDisable, so the next Toggle opens
 * a fresh one.
 */
using UnityEngine;

public class ShowInfoBalloon : MonoBehaviour 
{
    public RectTransform anchor;
    public Transform parent;
    public Vector2 pivot;
    public Vector2 offset;
    public bool isUpsideDown;
    public string textId;
    public float duration = -1;
    public float maxWidth = -1;

    private bool visible;
    private InfoBalloonImage balloon;

    public void Toggle(string textId = null)
    {
        visible = !visible;
        // A null or empty argument falls back to the textId field.
        string text = LocalizationManager.Instance.GetLocaleString(string.IsNullOrEmpty(textId) ? this.textId : textId);

        if(visible)
        {
            balloon = Manager<InfoBalloonShower>.Get().ShowUiInfoBalloon(text, 
                                                                     anchor,
                                                                     parent,
                                                                     pivot,
                                                                     offset,
                                                                     isUpsideDown);
            // As the last sibling, the balloon draws over the other children of its parent.
            balloon.transform.SetAsLastSibling();
            balloon.SetMaxWidth(maxWidth);
            balloon.onDisable += OnBalloonDisable;

            // The default of -1 leaves the balloon up until the next Toggle.
            if(duration != -1)
            {
                balloon.Hide(duration);
            }
        }
        else
        {
            // Unsubscribing first keeps OnBalloonDisable from running for a hide this component
            // requested.
            balloon.onDisable -= OnBalloonDisable;
            balloon.Hide();
            balloon = null;
        }
    }

    private void OnBalloonDisable(InfoBalloonImage ballon)
    {
        ballon.onDisable -= OnBalloonDisable;
        visible = false;
    }
}
