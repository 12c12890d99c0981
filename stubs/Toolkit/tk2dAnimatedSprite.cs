// Stands in for 2D Toolkit's animated sprite (tk2dAnimatedSprite) and its animation library
// (tk2dSpriteAnimation, tk2dSpriteAnimationClip). Play runs the current clip frame by frame from
// the library's clip data and raises animationCompleteDelegate when a clip that does not loop
// ends. With no clip data (no art loaded) the clip ends on the next frame, so code waiting for the
// end goes on.
using UnityEngine;

public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        Once
    }

    public string name;

    /// <summary>Sprite ids, one a frame.</summary>
    public int[] frames = new int[0];

    public float fps = 30f;

    public WrapMode wrapMode = WrapMode.Once;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    /// <summary>Id of the clip with this name, or -1 when the library has none.</summary>
    public int GetClipIdByName(string name)
    {
        if (clips != null)
        {
            for (int i = 0; i < clips.Length; i++)
            {
                if (clips[i] != null && clips[i].name == name)
                {
                    return i;
                }
            }
        }
        return -1;
    }
}

public class tk2dAnimatedSprite : tk2dSprite
{
    public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

    /// <summary>The clip library; null when no art is loaded.</summary>
    public tk2dSpriteAnimation anim;

    public int clipId;

    public AnimationCompleteDelegate animationCompleteDelegate;

    private bool playing;

    private float clipTime;

    private int playFrame;

    public int GetClipIdByName(string name)
    {
        return (anim == null) ? -1 : anim.GetClipIdByName(name);
    }

    public void Play()
    {
        playing = true;
        clipTime = 0f;
        playFrame = Time.frameCount;
        tk2dSpriteAnimationClip clip = CurrentClip();
        if (clip != null)
        {
            spriteId = clip.frames[0];
        }
    }

    public void Stop()
    {
        playing = false;
    }

    protected void Update()
    {
        // A clip never advances in the frame it was started in.
        if (!playing || Time.frameCount == playFrame)
        {
            return;
        }

        tk2dSpriteAnimationClip clip = CurrentClip();
        if (clip == null)
        {
            Finish();
            return;
        }

        clipTime += Time.deltaTime;
        int frame = (int)(clipTime * clip.fps);
        if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
        {
            spriteId = clip.frames[frame % clip.frames.Length];
        }
        else if (frame < clip.frames.Length)
        {
            spriteId = clip.frames[frame];
        }
        else
        {
            spriteId = clip.frames[clip.frames.Length - 1];
            Finish();
        }
    }

    private tk2dSpriteAnimationClip CurrentClip()
    {
        if (anim == null || anim.clips == null || clipId < 0 || clipId >= anim.clips.Length)
        {
            return null;
        }
        tk2dSpriteAnimationClip clip = anim.clips[clipId];
        if (clip == null || clip.frames == null || clip.frames.Length == 0 || clip.fps <= 0f)
        {
            return null;
        }
        return clip;
    }

    private void Finish()
    {
        playing = false;
        if (animationCompleteDelegate != null)
        {
            animationCompleteDelegate(this, clipId);
        }
    }
}
