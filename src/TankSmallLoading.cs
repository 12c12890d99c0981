/*
 * Small loading indicator made of a circle, a caption and two wheels that spin while it is shown.
 * Showing enables the parts, places the circle against LoadingCamera, sets the caption and starts
 * one rotation transform per wheel. Hiding disables the parts and cancels both transforms by their
 * stored ids.
 */
using UnityEngine;

public class TankSmallLoading : ToolkitLoadingExecutor
{
    public tk2dSprite Circle;
    public tk2dTextMesh LoadingText;
    public tk2dSprite BigWheel;
    public tk2dSprite SmallWheel;

    public float BigWheelAngularVelocity;
    public float SmallWheelAngularVelocity;

    private int bigWheelTransformId;
    private int smallWheelTransformId;

    public override void Initialize()
    {
        base.Initialize();
        SetEnabled(false);
    }
    public override void OnThisLoadingShown()
    {
        base.OnThisLoadingShown();
        SetEnabled(true);
        PositionHelper.AdjustSizePerserveAspect(Circle.gameObject, LoadingCamera, Axis.X, 0.3f, Axis.X, Axis.Y);
        PositionHelper.AdjustElement(Circle.gameObject, new Vector3(1.05f,-0.35f,0f), LoadingCamera, new Vector3(1f, 0f, 0), Axis.X, Axis.Y);
        LoadingText.text = LanguageManager.Instance.Text[387];
        // The caption is committed so the mesh shows the new text.
        LoadingText.Commit(true);

        StartWheelsAnimation();
    }

    public override void OnThisLoadingHidden()
    {
        base.OnThisLoadingHidden();
        SetEnabled(false);
        StopWheelsAnimation();
    }

    private void SetEnabled(bool enabled)
    {
        Circle.renderer.enabled = enabled;
        LoadingText.renderer.enabled = enabled;
        BigWheel.renderer.enabled = enabled;
        SmallWheel.renderer.enabled = enabled;
    }

    private void StartWheelsAnimation()
    {
        //add transforms
        WheelTransform bigWheelTransform = new WheelTransform(BigWheelAngularVelocity);
        WheelTransform smallWheelTransform = new WheelTransform(SmallWheelAngularVelocity);

        // The ids are kept so OnThisLoadingHidden can cancel exactly these two transforms.
        bigWheelTransformId = TransformManager.Instance.AddTransform(BigWheel.gameObject, bigWheelTransform);
        smallWheelTransformId = TransformManager.Instance.AddTransform(SmallWheel.gameObject, smallWheelTransform);
    }

    private void StopWheelsAnimation()
    {
        TransformManager.Instance.Cancel(bigWheelTransformId);
        TransformManager.Instance.Cancel(smallWheelTransformId);
    }

    private class WheelTransform : ITransform{
        private float angularVelocity;

        public WheelTransform(float angularVelocity)
        {
            // Angular velocity is in degrees per second, since it is added to Euler angles.
            this.angularVelocity = angularVelocity;
        }

        protected override bool DoTransform(GameObject obj, float dt)
        {
            Vector3 localEuler = obj.transform.localEulerAngles;
            // Each step adds velocity × dt to the Z angle: 90 at dt 0.02 turns the wheel 1.8
            // degrees. It returns false on every step; StopWheelsAnimation ends it by cancelling
            // its id.
            localEuler.z += angularVelocity * dt;
            obj.transform.localEulerAngles = localEuler;
            return false;
        }
    }
}
