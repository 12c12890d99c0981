/*
 * Moves and rocks a duck through one second, relative to its pose at activation. DoActivate stores
 * that pose, and each DoTransform adds the frame time and asks AnimationHelper for the pose at
 * that time. It returns true after one second.
 */
using UnityEngine;

public class DuckWaveAnimation : ITransform
{

    private GameObject duck;
    private static float timeScale = 1f;
    private float time;
    private AnimationHelper animationHelper;


    private Vector2 duckDefaultPosition;
    private float duckDefaultRotation;
    
    /// <summary>
    /// Computed once from timeScale when the object is made.
    /// </summary>
    private float animationLength = 1f * timeScale;
    private Vector2 move = new Vector2(0, 0.02f);
    private float left = 0.05f;
    private float right = -0.05f;

    protected override void DoActivate(GameObject obj)
    {
        animationHelper = new AnimationHelper();                
        duck = obj;
        time = 0;

        duckDefaultPosition = new Vector2(duck.transform.localPosition.x, duck.transform.localPosition.y);
        // The raw Z component of the quaternion, the one AnimatePartRotation writes.
        duckDefaultRotation = duck.transform.localRotation.z;
    }

    protected override bool DoTransform(GameObject obj, float dt)
    {
        time += dt;
        // The duck rises 0.02 from 0.02s to 0.48s, holds until 0.52s, sinks back by 0.98s and is
        // then set to its start position.
        animationHelper.AnimatePosition(duck, duckDefaultPosition, move, 0.02f * timeScale, 0.96f * timeScale, 0.46f * timeScale, 0.46f * timeScale, time);
        // First half: tilt by right over 0 to 0.3s, then back by 0.5s. Second half: tilt by left
        // over 0.5 to 0.8s, then back by 1.0s.
        if (time < 0.5 * timeScale)
        {
            animationHelper.AnimateRotation(duck, duckDefaultRotation, right, 0.0f * timeScale, 0.5f * timeScale, 0.3f * timeScale, 0.2f * timeScale, time);
        }
        else
        {
            animationHelper.AnimateRotation(duck, duckDefaultRotation, left, 0.5f * timeScale, 0.5f * timeScale, 0.3f * timeScale, 0.2f * timeScale, time);
        }

        if (time > animationLength)
            return true;
        return false;
    }
}
