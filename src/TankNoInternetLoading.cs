/*
 * Loading screen for a lost internet connection that adds two side gradients to the base executor
 * and lays out the static sprite and text between them. The parts are hidden at start and on hide,
 * and are laid out again against LoadingCamera on every show. The sprite is placed after the
 * gradients because its Y comes from the left gradient, and the text is placed against the sprite
 * last.
 */
using UnityEngine;

public class TankNoInternetLoading : ToolkitLoadingExecutor
{
    public GameObject LeftGradient;
    public GameObject RightGradient;
    public override void Initialize()
    {
        base.Initialize();
        SetGradientsEnabled(false);
    }

    public override void OnThisLoadingShown()
    {
        base.OnThisLoadingShown();
        SetGradientsEnabled(true);
        EmplaceGradients();
    }

    public override void OnThisLoadingHidden()
    {
        base.OnThisLoadingHidden();
        SetGradientsEnabled(false);
    }

    private void SetGradientsEnabled(bool enabled)
    {
        LeftGradient.renderer.enabled = enabled;
        RightGradient.renderer.enabled = enabled;
    }

    private void EmplaceGradients()
    {
        //first we resize them to something fit
        PositionHelper.AdjustSize(LeftGradient, LoadingCamera, new Vector3(0.5f, 0.35f, 0f), Axis.X, Axis.Y);
        // Copying the scale keeps both gradients the same size.
        RightGradient.transform.localScale = LeftGradient.transform.localScale;

        //place left gradient
        PositionHelper.AdjustElement(LeftGradient, PositionHelper.Left, LoadingCamera, PositionHelper.Left, Axis.X, Axis.Y);
        //place right gradient
        PositionHelper.AdjustElement(RightGradient, PositionHelper.Right, LoadingCamera, PositionHelper.Right, Axis.X, Axis.Y);

        //animation
        PositionHelper.AdjustSizePerserveAspect(StaticSprite.gameObject, LoadingCamera, Axis.X, 0.4f, Axis.X, Axis.Y);
        PositionHelper.AdjustElement(StaticSprite.gameObject, PositionHelper.Center, LoadingCamera, PositionHelper.Center, Axis.X);
        PositionHelper.AdjustElement(StaticSprite.gameObject, PositionHelper.Center, LeftGradient, new Vector3(0f, 0.6f, 0), Axis.Y);
        PositionHelper.AdjustElement(Text.gameObject, PositionHelper.Bottom, StaticSprite.gameObject, new Vector3(0.5f, 0f, 0), Axis.X);
        // The text's top is aligned to the sprite's bottom on Y.
        PositionHelper.AdjustElement(Text.gameObject, PositionHelper.Top, StaticSprite.gameObject, PositionHelper.Bottom, Axis.Y);

    }
}
