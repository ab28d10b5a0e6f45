// Stand-in for the back-button plugin: reads the device back key each frame and hands it to the game;
// quitting asks for confirmation first (plain state here: the answer comes through AnswerQuitConfirm).
using UnityEngine;

public abstract class BackButtonManager : MonoBehaviour
{
    protected static BackButtonManager instance;

    bool isShowingQuitConfirm;

    public bool IsShowingQuitConfirm
    {
        get { return isShowingQuitConfirm; }
    }

    protected void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (!ShouldSkipUpdate() || isShowingQuitConfirm || InputAreDisabled())
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HandleBackKeyPressed();
        }
    }

    protected abstract void HandleBackKeyPressed();

    protected abstract bool InputAreDisabled();

    protected abstract bool ShouldSkipUpdate();

    protected abstract void SetInputDisabled(bool isDisabled);

    protected abstract string GetQuitConfirmText();

    protected abstract string GetQuitNoText();

    protected abstract string GetQuitYesText();

    protected virtual void OnQuitChosen()
    {
    }

    /// <summary>Asks whether to quit; input stays disabled until the answer.</summary>
    protected void QuitGame()
    {
        if (isShowingQuitConfirm)
        {
            return;
        }
        isShowingQuitConfirm = true;
        SetInputDisabled(true);
        Debug.Log("[BackButton] " + GetQuitConfirmText() + " [" + GetQuitNoText() + "] [" + GetQuitYesText() + "]");
    }

    public void AnswerQuitConfirm(bool quit)
    {
        if (!isShowingQuitConfirm)
        {
            return;
        }
        isShowingQuitConfirm = false;
        SetInputDisabled(false);
        if (quit)
        {
            OnQuitChosen();
            Application.Quit();
        }
    }
}
