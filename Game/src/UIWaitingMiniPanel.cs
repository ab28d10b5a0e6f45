/*
 * Small waiting popup that keeps a pool of prioritized messages and shows the one with the highest
 * priority. OnShow adds a message and displays it unless a queued one outranks it. OnHide(string)
 * removes a message and falls back to the best one remaining. The exit animation plays only when
 * the pool runs empty or OnHide() clears everything, and Update deactivates the object once the
 * animator is back in PopupStart.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIWaitingMiniPanel : MonoBehaviour {

    public struct msgData
    {
        public string msg;
        public int priority;
    }
    public Text tfFeedback;

    public GameObject loadingIcon;
    public Animator anim;
    private float zRotation;

    private bool exiting = false;
    private static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");

    public List<msgData> msgPool = new List<msgData>();

    public void OnShow(string _str, int priority = 0)
    {
        // Re-showing the text already on screen is ignored unless the popup is exiting, so the
        // pool gets no duplicate for it.
        if (tfFeedback.text.Equals(_str) && !exiting)
            return;

        if (msgPool==null)
            msgPool = new List<msgData>();

		msgData msg;
		msg=new msgData ();
        msg.msg = _str;
        msg.priority = priority;
        msgPool.Add(msg);

        // The check runs after the add and uses strict greater-than, so an equal priority takes
        // over. With "A" at 1 queued, OnShow("B", 1) displays B, but OnShow("B", 0) keeps A on
        // screen.
        if (!HasPriority(priority))
            return;
        
        tfFeedback.text = _str;
        exiting = false;
        anim.Play("PopupStart", 0, 0f);
        zRotation = 0;
        anim.SetBool("entering", true);
    }

    public void OnHide(string str)
    {
        if (msgPool==null)
            return;

        ClearMsg(str);

        // Only another pooled message keeps the popup open; its text replaces the current one.
        string msg = GetHighestPriorityMsg();
        if (msg != string.Empty)
        {
            tfFeedback.text = msg;
            return;
        }

        if (exiting)
            return;

        exiting = true;
        anim.SetBool("entering", false);
    }

    public void OnHide()
    {
        if (exiting)
            return;

        ClearAllMsg();
        exiting = true;
        anim.SetBool("entering", false);
    }

    void ClearMsg(string str)
    {
        int c = msgPool.Count;
        for (int i = c - 1; i >= 0; i--)
        {
            if (msgPool[i].msg == str)
            {
                msgPool.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Scans from the newest entry with strict greater-than, so among equal priorities the latest
    /// added wins. Starting at -1 means only priorities of 0 or more can be picked.
    /// </summary>
    string GetHighestPriorityMsg()
    {
        int index = -1;
        int priority = -1;

        int c = msgPool.Count;
        for (int i = c - 1; i >= 0; i--)
        {
            if (msgPool[i].priority > priority)
            {
                priority = msgPool[i].priority;
                index = i;
            }
        }

        if (index >= 0)
            return msgPool[index].msg;

        return string.Empty;
    }

    void ClearAllMsg()
    {
        msgPool.Clear();
    }

    bool HasPriority(int priority)
    {
        int c = msgPool.Count;
        for (int i = c - 1; i >= 0; i--)
        {
            if (msgPool[i].priority > priority)
                return false;
        }

        return true;
    }

    void Awake()
    {
        if (msgPool == null)
            msgPool = new List<msgData>();
    }

	void Start ()
    {
        exiting = false;
        anim.Play("PopupStart");
	}

    void Update()
    {
        if (exiting)
        {
            // The exit counts as finished when the base layer reaches PopupStart, and the object
            // is deactivated then.
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
            {
                anim.SetBool("entering", false);
                gameObject.SetActive(false);
            }
        }

        if (loadingIcon.activeInHierarchy)
        {
            // Spins at 250 degrees per second, with the angle kept per instance rather than
            // shared.
            zRotation += TimeManager.Instance.MasterSource.DeltaTime * 250f;
            loadingIcon.transform.eulerAngles = new Vector3(0, 0, -zRotation);
        }
    }
}
