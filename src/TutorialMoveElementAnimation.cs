/*
 * Slides a tutorial element to finalPosition in local coordinates, starting from where the element
 * stands when the animation is constructed. While the tutorial is in a move state, the element's
 * world position is passed to Joystick as drive input; in shot states it is passed as aim. At the
 * end the element snaps to finalPosition, and a cancel snaps it back to the start.
 */
using UnityEngine;

public class TutorialMoveElementAnimation : ITransform
{
    private static float timeScale = 1.1f;

    private GameObject element;
    private float time;
    private AnimationHelper animationHelper;

    private float animationLength;
    private float endOffset;

    private Vector2 move;
    private Vector2 finalPosition;
    private Vector2 startPosition;

    public TutorialMoveElementAnimation(GameObject element, float animationLength, Vector2 finalPosition)
        : base()
    {
        this.element = element;
        this.animationLength = animationLength * timeScale;
        this.finalPosition = finalPosition;
        // The start is captured here rather than in DoActivate, so the element must already be at
        // its start when the animation is built.
        this.startPosition = new Vector2(element.transform.localPosition.x, element.transform.localPosition.y);
        this.move = finalPosition - this.startPosition;
    }

    public TutorialMoveElementAnimation(GameObject element, float animationLength, float endOffset, Vector2 finalPosition)
        : base()
    {
        this.element = element;
        this.animationLength = animationLength * timeScale;
        this.finalPosition = finalPosition;
        this.endOffset = endOffset;
        this.startPosition = new Vector2(element.transform.localPosition.x, element.transform.localPosition.y);
        this.move = finalPosition - this.startPosition;
    }

    protected override void DoActivate(GameObject obj)
    {
        this.animationHelper = new AnimationHelper();
        this.time = 0.0f;
    }

    protected override bool DoTransform(GameObject obj, float dt)
    {
        this.time += dt;

        // timeScale is applied twice. An animationLength of 1 is stored as 1.1, so the slide runs
        // (1.1 − 0.1) × 1.1 = 1.1 s. With endOffset 0, the transform ends after (1.1 + 0) × 1.1 =
        // 1.21 s.
        this.animationHelper.AnimatePosition(
            this.element,
            this.startPosition,
            this.move,
            0 * timeScale,
            (this.animationLength - 0.1f) * timeScale,
            this.time);

        if (TutorialMode.State == TutorialState.MOVE_LEFT || TutorialMode.State == TutorialState.MOVE_RIGHT)
        {
            Joystick.Instance.UpdateDrive(new Vector2(this.element.transform.position.x - 1, this.element.transform.position.y), false);
        }

        // Aiming starts only after 0.1 × 1.1 = 0.11 s.
        if (this.time > 0.1f * timeScale && (TutorialMode.State == TutorialState.SHOT_BASE_1 ||
                                             TutorialMode.State == TutorialState.SHOT_BASE_2 ||
                                             TutorialMode.State == TutorialState.SHOT_DISINTEGRATOR ||
                                             TutorialMode.State == TutorialState.SHOT_SEED))
        {
            Joystick.Instance.UpdateTutorialAim(new Vector2(this.element.transform.position.x - 1, this.element.transform.position.y));
        }

        if (this.time > (this.animationLength + this.endOffset) * timeScale)
        {
            this.animationHelper.AnimatePartPosition(
                this.element,
                this.finalPosition);

            return true;
        }

        return false;
    }

    public void HandleCancel()
    {
        // animationHelper is created in DoActivate, so a cancel before activation leaves the
        // element untouched.
        if ((this.element != null) && (this.animationHelper != null))
        {
            this.animationHelper.AnimatePartPosition(
                this.element,
                this.startPosition);
        }
    }
}
