/*
 * Drives the tutorial pointer arrow. RunArrowAnimation queues a TutorialArrowJumpAnimation on
 * TransformManager and restarts it each time a jump finishes, for as long as the jump flag stays
 * set. StopArrowAnimation clears the flag and cancels the current transform, whose cancel event
 * resets the sprite. The arrow can also be placed around the planet at a given angle and height.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour
{
    private bool jump;
    int animationId;

    #region New logic

    #region Public methods
    public void RunArrowAnimation()
    {
        this.jump = true;

        RunArrowJumpAnimation(this.OnArrowJumpAnimationFinished);
    }

    public void StopArrowAnimation()
    {
        this.jump = false;

        // animationId is overwritten on every restart, so this cancels only the jump that is
        // currently running.
        TransformManager.Instance.Cancel(this.animationId);
    }

    public void MoveToPositionImmediately(float position, float height)
    {
        float zPos = this.transform.position.z;

        // The direction vector has length planet radius plus height, so the arrow sits height
        // units above the surface. Its up axis points away from the planet centre, and the
        // rotation is then reduced to its z component.
        Complex dirVector = Complex.FromPolar(Map.Instance.Planet.Radius + height, position);
        this.transform.up = dirVector.ToVector3().normalized;
        this.transform.rotation = Quaternion.Euler(
            new Vector3(0.0f, 0.0f, this.transform.rotation.eulerAngles.z));

        Complex arrowPosition = Complex.FromCartesian(Map.Instance.Planet.transform.position) + dirVector;
        this.transform.position = arrowPosition.ToVector3();

        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, zPos);
    }

    public void SetEnabled(bool enabled)
    {
        this.transform.FindChild("Sprite").renderer.enabled = enabled;
    }

    #endregion

    #region Private methods

    private void RunArrowJumpAnimation(ActionDelegate onFinish)
    {
        TutorialArrowJumpAnimation animation = new TutorialArrowJumpAnimation();
        this.animationId = TransformManager.Instance.AddTransform(
            this.gameObject,
            delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
            {
                if ((t == TransformEventType.OnListFinished) && (onFinish != null))
                {
                    onFinish();
                }

                if (t == TransformEventType.OnTransformCancel)
                {
                    animation.HandleCancel();
                }
            },
            new ITransform[]
            {
                animation,
            });
    }

    private void OnArrowJumpAnimationFinished()
    {
        if (this.jump)
        {
            this.RunArrowJumpAnimation(this.OnArrowJumpAnimationFinished);
        }
    }

    #endregion

    #endregion
}
