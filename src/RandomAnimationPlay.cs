/*
 * Plays a tk2d animated sprite over and over at random intervals, with the delays set by the
 * Scheduler. Start hooks the completion callback and queues the first play, and each PlayAnimation
 * queues the next one. lastTaskId always holds the most recent pending task, so CancelAnimation
 * and PauseAnimation can break the chain. Unless LeaveLastFrame is set, the renderer stays hidden
 * between plays.
 */
using UnityEngine;

public class RandomAnimationPlay : MonoBehaviour
{
    private tk2dAnimatedSprite animation;

    public bool LeaveLastFrame;

    public int lastTaskId;


    public float MinTimeBetween = 1f;

    public float MaxTimeBetween = 1f;

    public bool ShouldPlayAnimation = true;

        // Use this for initialization
    void Start()
    {
        animation = transform.GetComponent("tk2dAnimatedSprite") as tk2dAnimatedSprite;

        // The completion callback only hides the renderer, and it leaves it visible when
        // LeaveLastFrame is true.
        animation.animationCompleteDelegate += AnimationComplete;

        if (!LeaveLastFrame)
        {
            renderer.enabled = false;
        }

        // The delay is a random float between the two bounds, for example 1 to 3 seconds; with the
        // default bounds of 1 and 1 it is exactly 1 second.
        lastTaskId = Scheduler.Instance.AddTask(Random.Range(MinTimeBetween, MaxTimeBetween), () => PlayAnimation());
    }

    public void CancelAnimation()
    {
        if (!LeaveLastFrame)
        {
            renderer.enabled = false;
        }
        ShouldPlayAnimation = false;
        if (animation != null)
        {
            animation.Stop();
        }
        // Clearing ShouldPlayAnimation also makes PlayAnimation do nothing if a scheduled task
        // still fires.
        Scheduler.Instance.CancelTask(lastTaskId);

    }

    public void PauseAnimation(bool leaveLastFrame)
    {
        LeaveLastFrame = leaveLastFrame;
        if (!LeaveLastFrame)
        {
            renderer.enabled = false;
        }
        ShouldPlayAnimation = false;
        if (animation != null)
        {
            animation.Stop();
        }
        Scheduler.Instance.CancelTask(lastTaskId);
    }

    public void ResumeAnimation(bool leaveLastFrame)
    {
        LeaveLastFrame = leaveLastFrame;
        ShouldPlayAnimation = true;
        if (animation != null)
        {
            // This plays at once and restarts the chain of scheduled repeats.
            PlayAnimation();
        }
    }

    private void PlayAnimation()
    {
        if (ShouldPlayAnimation)
        {
            renderer.enabled = true;

            animation.Play();

            // The next delay starts counting when this play begins, so the chain runs until
            // ShouldPlayAnimation is false or the task is cancelled.
            lastTaskId = Scheduler.Instance.AddTask(Random.Range(MinTimeBetween, MaxTimeBetween), () => PlayAnimation());
        }
    }

    private void AnimationComplete(tk2dAnimatedSprite sprite, int id)
    {
        
        if (!LeaveLastFrame)
        {
            renderer.enabled = false;
        }
        
    }

}
