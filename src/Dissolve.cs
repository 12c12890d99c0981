/*
 * Drives a dissolve effect by writing _SliceAmount on this object's material each frame, moving it
 * from 0.1 to 1 over the requested length. If asked to return to normal, it then runs the timer
 * back down to 0.1 before finishing. Either way OnAnimationFinished fires once and the state
 * resets.
 */
using UnityEngine;

public class Dissolve : MonoBehaviour
{
    private float dissolveAnimationTimer;
    private float dissolveAnimationTimerInitial;

    private bool shouldReturnToNormalState;
    private bool shouldUpdateAnimation = true;
    private bool fadeout = true;

    private void Update()
    {
        if (shouldUpdateAnimation)
        {
            UpdateAnimation();
        }
    }

    public void StartAnimation(float lengthSeconds, bool inShouldReturnToNormalState)
    {
        dissolveAnimationTimerInitial = lengthSeconds;
        dissolveAnimationTimer = 0f;
        shouldReturnToNormalState = inShouldReturnToNormalState;
        shouldUpdateAnimation = true;
    }

    private void UpdateAnimation()
    {
        if (fadeout)
        {
            dissolveAnimationTimer += Time.deltaTime;
        }
        else
        {
            dissolveAnimationTimer -= Time.deltaTime;
        }

        // Lerp clamps the ratio, so with a 2 s length the value is 0.55 after 1 s and stays at 1
        // past the end.
        float sliceAmount = Mathf.Lerp(0.1f, 1, dissolveAnimationTimer / dissolveAnimationTimerInitial);

        renderer.material.SetFloat("_SliceAmount", sliceAmount);

        if (sliceAmount >= 1)
        {
            if (shouldReturnToNormalState == false)
            {
                if (OnAnimationFinished != null)
                {
                    OnAnimationFinished();
                }

                ResetParameters();

                shouldUpdateAnimation = false;
            }
            else
            {
                // Reversing the timer makes later frames count back toward 0.1, which the check
                // below treats as the end.
                fadeout = false;
            }
        }

        if (sliceAmount <= 0.1f)
        {
            // fadout animation has finished
            if (OnAnimationFinished != null)
            {
                OnAnimationFinished();
            }

            ResetParameters();

            shouldUpdateAnimation = false;
        }
    }

    /// <summary>
    /// Restores the fade-out direction so that the next StartAnimation dissolves forward again.
    /// </summary>
    private void ResetParameters()
    {
        dissolveAnimationTimer = 0;
        dissolveAnimationTimerInitial = 0;

        fadeout = true;
        shouldReturnToNormalState = false;
    }

    public OnAnimationFinishedDelegate OnAnimationFinished;

    #region Definitions
    public delegate void OnAnimationFinishedDelegate();
    #endregion
}	
