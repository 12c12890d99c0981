/*
 * Fullscreen loading screen that adds two side gradients and a top caption to the base loading
 * executor. Its parts are hidden at start and on hide. On each show they are enabled and laid out
 * again against LoadingCamera, so the layout follows the current screen. The order matters: the
 * gradients come first, then the sprite placed against them, then both texts placed against the
 * sprite and the left gradient.
 */
using UnityEngine;
using System;


public class TankFullscreenLoading : ToolkitLoadingExecutor
{
    public GameObject LeftGradient;
    public GameObject RightGradient;
    public tk2dTextMesh TopText;

    public override void  Initialize()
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
        RightGradient.renderer.enabled  = enabled;
        TopText.renderer.enabled = enabled;
    }

    private void EmplaceGradients()
    {
        //first we resize them to something fit
        PositionHelper.AdjustSize(LeftGradient, LoadingCamera, new Vector3(0.5f,0.35f,0f),Axis.X,Axis.Y);
        // Copying the scale keeps both gradients the same size.
        RightGradient.transform.localScale = LeftGradient.transform.localScale;

        //place left gradient
        PositionHelper.AdjustElement(LeftGradient,PositionHelper.Left, LoadingCamera, PositionHelper.Left, Axis.X,Axis.Y);
        //place right gradient
        PositionHelper.AdjustElement(RightGradient, PositionHelper.Right, LoadingCamera, PositionHelper.Right, Axis.X,Axis.Y);

        //animation
        PositionHelper.AdjustSizePerserveAspect(Sprite.gameObject, LoadingCamera, Axis.X, 0.55f, Axis.X, Axis.Y);
        PositionHelper.AdjustElement(Sprite.gameObject, PositionHelper.Center, LoadingCamera, PositionHelper.Center, Axis.X);
        PositionHelper.AdjustElement(Sprite.gameObject, PositionHelper.Center, LeftGradient, new Vector3(0f, 0.6f, 0), Axis.Y);

        TopText.text = LanguageManager.Instance.Text[298];
        // The text is committed before placement, so positioning uses the new text's mesh.
        TopText.Commit(true);

        // Line breaks are removed so Text stays on one line before it is placed.
        Text.text = Text.text.Replace("\n",String.Empty);
        PositionHelper.AdjustElement(TopText.gameObject, PositionHelper.Bottom, Sprite.gameObject, new Vector3(0.5f, 0f, 0), Axis.X);
        PositionHelper.AdjustElement(TopText.gameObject, new Vector3(0f, 1.4f, 0), LeftGradient, PositionHelper.Top, Axis.Y);


        PositionHelper.AdjustElement(Text.gameObject, PositionHelper.Bottom, Sprite.gameObject, new Vector3(0.5f, 0f, 0), Axis.X);
        PositionHelper.AdjustElement(Text.gameObject, new Vector3(0f, -0.4f, 0), LeftGradient, PositionHelper.Bottom, Axis.Y);
    }
}
