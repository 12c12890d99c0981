/*
 * Shows a dialog that scales in with a spring animation when it first appears and shrinks out when
 * a button is pressed. Input stays blocked while either animation runs. The background is
 * unparented during each animation so the window's zero scale never reaches it, then reparented
 * afterwards. Initialize and OnUnload anchor the window with Vector3(5, 0, 0) where OnLoad uses
 * PositionHelper.Center. Icon, title and buttons are realigned to the window after text is set and
 * on every Show.
 */
using UnityEngine;

public class TankDialogWindow : ResizableDialogWindow
{
    public GameObject Icon;
    public tk2dTextMesh Title;

    public const int DIALOG_SURRENDED = 1;
    public const int DIALOG_TIMEOUT = 2;
    
    public override void Initialize()
    {
        base.Initialize();
        
        // Adjust position
        PositionHelper.AdjustElement(gameObject, PositionHelper.Center, MenuCamera, new Vector3(5, 0, 0), new[] { Axis.X, Axis.Y });

    }

    public override void OnLoad()
    {
        base.OnLoad();

        PositionHelper.AdjustElement(gameObject, PositionHelper.Center, MenuCamera, PositionHelper.Center, new[] { Axis.X, Axis.Y });
    }

    public override void OnUnload()
    {
        base.OnUnload();

        PositionHelper.AdjustElement(gameObject, PositionHelper.Center, MenuCamera, new Vector3(5, 0, 0), new[] { Axis.X, Axis.Y });
    }

    protected override void AfterSetText()
    {
        PositionHelper.AdjustElement(Icon, new Vector3(0.0f, 1.5f, 0.0f), gameObject, PositionHelper.Top, new [] { Axis.Y });
    }

    protected override void EmplaceButtons()
    {
        foreach(ProcedurallyAnimatedButton element in buttons)
        {
            PositionHelper.AdjustElement(element.gameObject, PositionHelper.Bottom, gameObject, PositionHelper.Bottom, new [] { Axis.Y });
            // After the bottoms are aligned, each button is raised by a quarter of its own height,
            // so a button 2 units tall ends 0.5 above the window's bottom edge.
            element.transform.position += new Vector3(0, 0.25f*PositionHelper.GetSize(element.gameObject).y, 0);
        }
    }

    public override DialogWindow Show( string text, DialogDelegate onFinish, int[] buttons )
    {
        // This is read before base.Show, so a Show on an already open window only updates text,
        // buttons and title and returns before the appear animation.
        bool appear = !IsShown;

        DialogWindow window = base.Show( text, onFinish, buttons );

        if(Title != null)
        {
            // The title is repositioned against Icon on every Show, including repeat calls on an
            // open window.
            PositionHelper.AdjustElement(Title.gameObject, new Vector3(0.5f, 1.1f, 0.0f), Icon, PositionHelper.Bottom, new [] { Axis.X, Axis.Y });
        }

        if(!appear) return window;

        // Hide background - its parented here, parenting prevents it to appear earlier

        BlockInput = true;
        
        Vector3 initialSize = transform.localScale;
        var appearAnimation = new ST.SpringScaleTransform(initialSize, 0.5f, 1.2f*initialSize, 0.7f, false);
        
        // Unparent background before set size to 0 (its scaled)
        Background.transform.parent = null;
        // The window starts at zero scale and grows during the animation. The background is
        // detached first so it stays at its own size.
        transform.localScale = Vector3.zero;

        TransformManager.Instance.AddTransform(gameObject, (id, obj, currentTransform, t) => 
                                                            {
                                                                if(t == TransformEventType.OnListFinished)
                                                                {
                                                                    // Once the animation list finishes, the background
                                                                    // becomes a child again and the window accepts
                                                                    // input.
                                                                    Background.transform.parent = obj.transform;
                                                                    BlockInput = false;
                                                                }
                                                            }, new [] { appearAnimation });


        return window;
    }


    protected override void OnButtonPressed(int button)
    {
        // While CanRespond is false, presses are dropped rather than queued.
        if(!CanRespond) 
            return;

        BlockInput = true;

        // The scale is saved here so it can be restored after the shrink, letting a later Show
        // start from the normal size.
        Vector3 initSize = transform.localScale;

        // Unparent background before set size to 0 (its scaled)
        Background.transform.parent = null;
        
        ST.SpringScaleTransform shrinkAnimation = new ST.SpringScaleTransform(Vector3.zero, 0.5f, 1.2f*initSize, 0.3f, false);
        TransformManager.Instance.AddTransform(gameObject, (id, obj, currentTransform, t) => {
                if( t != TransformEventType.OnListFinished ) return;

                // A 0.1 second delay follows the shrink. Scale, background parenting and input are
                // restored only then, and the base handler runs last, so the press reaches the
                // window's result only after the window has visually closed.
                Scheduler.Instance.AddTask(0.1f, ()=>{
                    gameObject.transform.localScale = initSize;
                    Background.transform.parent = transform;
                    BlockInput = false;
                    base.OnButtonPressed(button);
                });
            }, new [] { shrinkAnimation });
        
    }
}
