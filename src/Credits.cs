/*
 * Shows a credits window whose content is rendered into a texture every frame. The content scrolls
 * by itself, by drag and by flick. On load the content objects are stacked once and their total
 * height becomes lenght; position then picks which part is captured, and ConstraintPosition wraps
 * it so the roll loops. Initialize must run before OnLoad, because the texture size comes from the
 * fitted touch box. Show and the OK button scale the window in and out, and keep the roll still
 * while they do.
 */
using System;
using UnityEngine;
public class Credits : MenuEventCallback {
    
    public GameObject RenderPlane;
    
    public MenuElement ObjectsToRenderRoot;
    public GameObject[] ObjectsToRender;
    
    public SimpleScrollDetector ScrollDetector;

    private float position;
    private float lenght;

    private Vector2 renderRectangleSize;

    public float ScrollTime = 10.0f;

    private bool isAnimating;
    private int showWindowTransformId;

    private RenderTexture renderTexture;

    public GameObject Background;
    private bool showingWindow;
    private Vector3 initPosition;

    public void Awake()
    {
        // Update stays off until the window is loaded or shown, so nothing renders or scrolls
        // before then.
        enabled = false;
        initPosition = transform.position;
    }

    public void Update()
    {
        RenderContentToTexture();
        UpdatePosition();
        ConstraintPosition();
    }

    public void OnApplicationPause(bool pause) 
    {
        if (pause)
            SoundManager.Instance.PauseSound("Credits");
        else
            SoundManager.Instance.UnpauseSound("Credits");
    }


    public override void Initialize()
    {
        FitToResolution();
        InitializeRenderTexture();
    }

    public override void OnLoad()
    {
        EmplaceObjectsToRender();
        enabled = true;
        // With position equal to lenght, the capture point sits at the root, where the first
        // object is; this start value puts it 0.25 of the view height lower.
        position = lenght - 0.25f * renderRectangleSize.y;

        SoundManager.Instance.PlaySound("Credits",1f,0.6f,true);
    }

    public override void OnUnload()
    {
        enabled = false;
        StopAnimation();
        SoundManager.Instance.StopSound("Credits",0.6f);
    }

    public override void OnMenuEvent(MenuElement element, MenuEvent evt)
    {
        if (element.name == "Scroll" && evt.Type == MenuEventType.Press)
            ProcessUserPress(evt);

        if (element.name == "Scroll" && evt.Type == MenuEventType.Move)
            ProcessUserMove(evt);

        if (element.name == "Scroll" && evt.Type == MenuEventType.Release)
            ProcessUserRelease(evt);

        if (element.name == "ButtonOK" && evt.Type == MenuEventType.Special && evt.SpecialValue == (int)MenuEventSpecialValue.ButtonPressed)
            ProcessOkButton();

    }

    public static void Show()
    {
        Credits credits = (MainMenuManager.Instance.Menus["Credits"].EventCallback) as Credits;
        PositionHelper.AdjustElement(credits.gameObject, PositionHelper.Center, MainMenuManager.Instance.MenuCamera, PositionHelper.Center, Axis.X, Axis.Y);
        Vector3 pos = credits.transform.position;
        pos.z = MainMenuManager.Instance.MenuCamera.transform.position.z + 2 * MainMenuManager.Instance.MenuCamera.near;
        credits.transform.position = pos;

        MainMenuManager.Instance.AddActiveMenu(credits.name);

        credits.RenderContentToTexture();

        Vector3 initSize = credits.transform.localScale;
        ST.SpringScaleTransform scaleShowWindow = new ST.SpringScaleTransform(initSize, 0.5f, 1.2f * initSize, 0.7f);
        // Background is detached during the grow so it is not scaled with the window, and it is
        // reattached when the transform list finishes.
        credits.Background.transform.parent = null;
        credits.transform.localScale = Vector3.zero;


        Loading.Instance.Show(credits, TankLoading.Invisible, null);
        credits.showingWindow = true;
        // Update stays off and showingWindow holds the roll until the grow finishes; the callback
        // resets both.
        credits.enabled = false;

        TransformManager.Instance.AddTransform(credits.gameObject, delegate(int id, GameObject obj, ITransform transform2, TransformEventType t)
        {
            if (t == TransformEventType.OnListFinished)
            {
                Loading.Instance.Hide(credits);
                credits.showingWindow = false;
                credits.Background.transform.parent = credits.transform;
                credits.enabled = true;
            }
        }, scaleShowWindow);
    }

    private void FitToResolution()
    {
        // The X component of the size adjustment is the factor that every touch box is scaled by.
        // The root's resized box then sets the captured area, so this must run before
        // InitializeRenderTexture.
        float factor = PositionHelper.AdjustSizePerserveAspect(gameObject, MenuCamera, Axis.X, 0.8f, Axis.X, Axis.Y).x;

        ObjectsToRenderRoot.ResizeTouchBox(factor);
        foreach (GameObject obj in ObjectsToRender)
            ResizeObject(obj, factor);

        renderRectangleSize = new Vector2(ObjectsToRenderRoot.TouchBoxWidth, ObjectsToRenderRoot.TouchBoxHeight);
        Elements["ButtonOK"].GenerateTouchbox();
        Elements["Scroll"].ResizeTouchBox(factor);
    }

    private void InitializeRenderTexture()
    {
        renderTexture = RenderToTextureHelper.CreatePixelPerfectTexture(MenuCamera, renderRectangleSize, true);
        RenderPlane.renderer.material.mainTexture = renderTexture;
    }

    private void EmplaceObjectsToRender()
    {
        // Each later object is centered half its own height plus half the previous height below
        // the previous one, so the objects touch. For heights 2 and 4 with the first at y 0, the
        // second lands at -3 and lenght ends at 6. At least one entry is needed.
        ObjectsToRender[0].transform.position = ObjectsToRenderRoot.transform.position;
        lenght = GetObjectSize(ObjectsToRender[0]);

        for (int i = 1; i < ObjectsToRender.Length; ++i)
        {
            ObjectsToRender[i].transform.position = new Vector3(ObjectsToRender[i - 1].transform.position.x,
                                                                ObjectsToRender[i - 1].transform.position.y - 0.5f * GetObjectSize(ObjectsToRender[i-1]) - 0.5f * GetObjectSize(ObjectsToRender[i]),
                                                                ObjectsToRender[i - 1].transform.position.z);
            lenght += GetObjectSize(ObjectsToRender[i]);
        }


    }

    private void ResizeObject(GameObject obj, float factor)
    {
        MenuElement element = obj.GetComponent<MenuElement>();

        if (element != null)
            element.ResizeTouchBox(factor);
    }

    private float GetObjectSize(GameObject obj)
    {
        // MenuElements report their touch box height; other objects use their renderer bounds. The
        // checks read indices 1 and 3, so the array needs at least four entries whenever a
        // non-element is measured, and those two entries count double.
        MenuElement menuElement = obj.GetComponent<MenuElement>();
        if (menuElement != null)
            return menuElement.TouchBoxHeight;

        float result = obj.renderer.bounds.size.y;
        if (obj == ObjectsToRender[1] || obj == ObjectsToRender[3])
            result *= 2;

        return result;
    }

    private void RenderContentToTexture()
    {
        // Smaller values of position move the capture point down from the root through the stacked
        // content.
        Vector3 position = ObjectsToRenderRoot.transform.position - new Vector3(0,0,5f) + new Vector3(0f, this.position - lenght, 0f);
        Vector2 rectangle = renderRectangleSize;

        int mask = MenuCamera.cullingMask;
        // The culling mask is narrowed to the Credits layer for this one render and restored
        // afterwards, so the camera's normal view is unchanged.
        MenuCamera.cullingMask = 1 << LayerMask.NameToLayer("Credits");

        RenderToTextureHelper.RenderPixelPerfect(MenuCamera, position, rectangle, ref renderTexture);

        MenuCamera.cullingMask = mask;
    }

    private void UpdatePosition()
    {
        // Auto-scroll covers lenght units every ScrollTime seconds; lenght 20 with ScrollTime 10
        // gives 2 units per second. It pauses while the finger is down, during a flick and while
        // the window animates.
        if (!ScrollDetector.IsPressed && !isAnimating && !showingWindow)
            position -= Time.deltaTime * lenght / ScrollTime;
    }

    private void ConstraintPosition()
    {
       // Wraps the roll. With view height 4 and lenght 20, a position below -2.2 jumps to 22.4 and
       // one above 22.6 jumps to -1.6. Each jump lands inside the other bound, so it does not
       // bounce straight back.
       if(position < -0.55f *renderRectangleSize.y)
           position = lenght + 0.6f * renderRectangleSize.y;

       if (position > lenght + 0.65f * renderRectangleSize.y)
       {
           Debug.Log("X");
           position = -0.4f * renderRectangleSize.y;
       }
    }

    private void ProcessUserPress(MenuEvent evt)
    {
        StopAnimation();
    }

    private void ProcessUserMove(MenuEvent evt)
    {
         // 2 × orthographicSize / pixelHeight is world units per pixel; with size 5 and a 1000 px
         // screen, a 100 px drag moves position by 1.
         position -= 2 * evt.DY * MenuCamera.orthographicSize / MenuCamera.pixelHeight;
    }

    private void ProcessUserRelease(MenuEvent evt)
    {
        const float MinDeltaTime = 0.05f;
        const float Factor = 0.4f;

        // Releases held for 0.05 s or less start no flick. Speed is 0.4 of the drag in pixels per
        // second, converted to world units and negated to match the drag direction. A 200 px drag
        // over 0.5 s gives 160 px/s, which becomes -1.6 with size 5 and 1000 px.
        if (ScrollDetector.FullTime > MinDeltaTime)
        {
            float speed = (Factor * ScrollDetector.FullScreenMoveDelta.y) / ScrollDetector.FullTime;
            speed = -2 * speed * MenuCamera.orthographicSize / MenuCamera.pixelHeight;
            
            CreditsPositionTransform animation = new CreditsPositionTransform(speed);
            isAnimating = true;
            showWindowTransformId = TransformManager.Instance.AddTransform(gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
            {
                 if (t == TransformEventType.OnListFinished)
                    isAnimating = false;
            }
            , animation); 
        }
    }

    private void StopAnimation()
    {
        TransformManager.Instance.Cancel(showWindowTransformId);
        isAnimating = false;
    }

    //from OK button
    private void ProcessOkButton()
    {
        StopAnimation();
        MainManager.CloseMenu(name);

        Loading.Instance.Show(this, TankLoading.Invisible, null);

        Vector3 initSize = transform.localScale;

        // Background is detached for the shrink and put back after the scale and the position from
        // Awake are restored, ready for the next Show.
        Background.transform.parent = null;

        ST.SpringScaleTransform scaleHideWindow = new ST.SpringScaleTransform(Vector3.zero, 0.5f, 1.2f * initSize, 0.3f);
        TransformManager.Instance.AddTransform(
                    gameObject,
                    (id, obj, transform2, t) =>
                    {
                        if (t == TransformEventType.OnListFinished)
                        {
                            gameObject.transform.localScale = initSize;
                            Background.transform.parent = transform;

                            gameObject.transform.position = initPosition;

                            Loading.Instance.Hide(this);
                        }
                    },
                    scaleHideWindow);

    }

    private class CreditsPositionTransform : ITransform
    {
        private const float Acceleration = 10;

        private float velocity;
        private float acceleration;

        private Credits credits;

        public CreditsPositionTransform(float initVelocity)
        {
            velocity = initVelocity;

            // Acceleration is 10 units per second squared against the start velocity; a start of
            // -1.6 gives +10, so velocity reaches zero after 0.16 s.
            acceleration = -Mathf.Sign(initVelocity) * Acceleration;
        }

        protected override void DoActivate(GameObject obj)
        {
            credits = obj.GetComponent<Credits>();
        }

        protected override bool DoTransform(GameObject obj, float dt)
        {
            credits.position += velocity*dt;
            credits.ConstraintPosition();
            velocity += acceleration * dt;

            // Returns true once velocity has reached or passed zero, when it no longer opposes
            // acceleration.
            return velocity * acceleration >= 0f;
        }
    }
}
