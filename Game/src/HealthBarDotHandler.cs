/*
 * Controls one dot of a health bar. It sets or animates a child image fill between 0 and 1 and
 * plays the matching Animator state: "Idle" for instant changes, "Lose" for emptying and "Refill"
 * for filling. Every public method calls InitIfNeeded first, so the dot works even when used
 * before Start has run.
 */
using UnityEngine;

public class HealthBarDotHandler : MonoBehaviour {
    ImageFillerAnimatorScript imageFiller = null;
    Animator myAnimator;

    // Use this for initialization
    void Start () {
        myAnimator = GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void InitIfNeeded()
    {
        // If either reference is missing, both are fetched again. imageFiller is used afterwards
        // without a null check, so a child ImageFillerAnimatorScript is required. The Animator is
        // optional.
        if(imageFiller == null || myAnimator == null)
        {
            imageFiller = GetComponentInChildren<ImageFillerAnimatorScript>();
            myAnimator = GetComponent<Animator>();
        }
    }

    public void SetEmpty(bool makeStopwatchAppear)
    {
        InitIfNeeded();
        
        imageFiller.SetFill(0);

        if (myAnimator != null)
        {
            myAnimator.Play("Idle", 0);
        }
    }

    public void SetFull()
    {
        InitIfNeeded();

        imageFiller.SetFill(1);

        if (myAnimator != null)
        {
            myAnimator.Play("Idle", 0);
        }
    }

    public void AnimateEmpty(bool makeStopwatchAppear)
    {
        InitIfNeeded();

        // Emptying animates from 1 to 0 through the delayed variant, while AnimateFull animates
        // from 0 to 1 without a delay.
        imageFiller.AnimateFillFromToDealyed(1, 0);
        if (myAnimator != null)
        {
            myAnimator.Play("Lose", 0);
        }
    }

    public void AnimateFull()
    {
        InitIfNeeded();

        imageFiller.AnimateFillFromTo(0,1);
        if (myAnimator != null)
        {
            myAnimator.Play("Refill", 0);
        }
    }

    public void EventuallyRemoveStopwatch()
    {
    }

    public void EventuallyShowStopwatch()
    {
    }
}
