/*
 * Drives the in-game weapon panel. It is a swipe chooser of weapon icons with displays for the
 * name, price, recharge time and info, plus buttons that arm a weapon, recharge it or open an info
 * plane. FitToResolution must run once before anything is drawn, because Refresh returns early
 * until it has laid out the elements and recorded the panel's visible position; Awake then keeps
 * Refresh running every second. Refresh maps the centred icon's name to a MoveType and picks one
 * of four views: locked by rank, charged, recharging or aiming. ProcessEvent filters menu events
 * by tutorial state and sends them into arming through OnUserChangedMode or into a paid recharge
 * through ChargeCurrentWeapon. Shot turns the aim values into Shot and ChangePlayer moves.
 */
using System.Collections.Generic;

using UnityEngine;

using ST;

/// <summary>
/// This class controls weapons menu element behaviour.
/// </summary>
public class GameGuiWeapons2 : MonoBehaviour
{
    #region Variables

    /// <summary>All weapon icons available in the choose element.</summary>
    private GameObject[] allWeaponIcons;
    /// <summary>Number of currently selected weapon.</summary>
    private MoveType currentWeapon;
    /// <summary>Info texture.</summary>
    private RenderTexture infoTexture;
    /// <summary>Size of info plane.</summary>
    private float infoPlaneSize;
    /// <summary>Initial position of top element.</summary>
    private Vector3 initTopPosition;
    /// <summary>Indicated if any target change was in last frame.</summary>
    private bool wasTargetChangeSinceLastRender;
    /// <summary>Angle to set for target.</summary>
    private float targetAngle;
    /// <summary>Power to set for target.</summary>
    private float targetPower;

    /// <summary>
    /// Vibility related
    /// </summary>
    private Vector3 visiblePosition;
    /// <summary>
    /// Set in FitToResolution to the visible position shifted right by the weapon background's
    /// width.
    /// </summary>
    private Vector3 invisiblePosition;

    /// <summary>Minimal player rank for this weapon.</summary>
    private int minimalRankForThisWeapon;

    /// <summary>Cash to synchronize after weapon was armed.</summary>
    private int cashToSynchronize;

    /// <summary>Indicates if component is currently shown.</summary>
    private bool isShown;
    /// <summary>Indicates if component is currently showing info.</summary>
    private bool isInfoShown;

    /// <summary>Transform id for visibility state change.</summary>
    private int visibilityTransformId;
    /// <summary>
    /// Set once FitPriceBarToResolution has placed the price bar; RefreshPriceBarGraphic returns
    /// early until then.
    /// </summary>
    private bool wasPriceBarEmplaced;

    /// <summary>
    /// Gate for Refresh. The once-a-second repeat from Awake starts at once, but Refresh does
    /// nothing until FitToResolution has laid out the elements and set this flag.
    /// </summary>
    private bool wasFitToResolutionInvoked;

    /// <summary>
    /// Charge price captured by ChargeCurrentWeapon before the server sync, so the failure callback
    /// refunds exactly the amount that was deducted.
    /// </summary>
    private int currentWeaponChargeCost;

    /// <summary>
    /// Set in FitWeaponIconsToResolution to 1.3 times the first icon's fitted height;
    /// SetWeaponsLoadState scales each icon's gray split by it.
    /// </summary>
    private float iconSize;

    /// <summary>Choose weapon element.</summary>
    public SwipeChoose2 WeaponChoose;
    /// <summary>Name bar game object.</summary>
    public GameObject NameBar;
    /// <summary>Price bar game object.</summary>
    public GameObject PriceBar;

    /// <summary>
    /// Moved as a group. RefreshForNotChargedWeapon shifts it sideways to centre the cost text and
    /// gold icon, and RefreshPriceBarGraphic aligns it vertically on the price bar.
    /// </summary>
    public GameObject PriceElements;

    /// <summary>Plane for rendering info script.</summary>
    public GameObject InfoPlane;

    /// <summary>Top element (move down to show info).</summary>
    public GameObject TopElement;
    /// <summary>Left arrow.</summary>
    public GameObject LeftArrow;
    /// <summary>Right arrow.</summary>
    public GameObject RightArrow;
    /// <summary>Info background.</summary>
    public GameObject InfoBackground;

    /// <summary>
    /// Root that Show, Hide and their immediate variants move. Its position at the end of
    /// FitToResolution becomes visiblePosition.
    /// </summary>
    public GameObject WeaponComponent;

    /// <summary>Info icon.</summary>
    public tk2dSprite InfoIcon;
    /// <summary>Gold icon.</summary>
    public tk2dSprite GoldIcon;
    /// <summary>
    /// Its centre is the horizontal target that RefreshForNotChargedWeapon aligns the cost text and
    /// gold icon to; RefreshButtons reactivates it on every refresh.
    /// </summary>
    public tk2dSprite PriceBackground;
    /// <summary>
    /// Layout anchor: the chooser, arrows, name bar, price bar and info background are all sized or
    /// placed relative to it.
    /// </summary>
    public tk2dSprite WeaponBackground;

    /// <summary>Name text.</summary>
    public tk2dTextMesh NameText;
    /// <summary>Price text.</summary>
    public tk2dTextMesh PriceText;
    /// <summary>Cost text.</summary>
    public tk2dTextMesh CostText;
    /// <summary>Info text.</summary>
    public tk2dTextMesh InfoText;
    /// <summary>Armed text.</summary>
    public tk2dTextMesh ArmedText;
    /// <summary>Free to use text.</summary>
    public tk2dTextMesh FreeToUseText;
    /// <summary>First use text.</summary>
    public tk2dTextMesh FirstUseText;
    /// <summary>Range text.</summary>
    public tk2dTextMesh RangeText;
    /// <summary>
    /// Label on the info toggle; RefreshButtons switches it between two language entries depending
    /// on whether info is open.
    /// </summary>
    public tk2dTextMesh TapToCloseText;
    /// <summary>
    /// Label on the fire button; RefreshButtons picks it from the mode, the rank check and the
    /// charge state.
    /// </summary>
    public tk2dTextMesh TapToFireText;

    /// <summary>
    /// Info toggle button. Its sprite switches between "bottom" and "bottom_2" with the info state,
    /// and the info plane's bottom is kept on its top while animating.
    /// </summary>
    public ProcedurallyAnimatedButton TapToCloseButton;
    /// <summary>
    /// Arms a usable weapon, or starts a paid recharge when the weapon is still charging.
    /// </summary>
    public ProcedurallyAnimatedButton TapToFireButton;

    /// <summary>
    /// Shown together with RechargeTimeText only in the recharging view.
    /// </summary>
    public tk2dTextMesh RechargeText;
    /// <summary>
    /// Remaining recharge time in the format produced by TimeSpanToString; updated by the repeating
    /// Refresh.
    /// </summary>
    public tk2dTextMesh RechargeTimeText;
    /// <summary>
    /// Shown only by the charged view; the aim, locked and recharging views hide it.
    /// </summary>
    public tk2dTextMesh ChargedText;

    /// <summary>
    /// Assigned to every weapon icon in FitWeaponIconsToResolution. SetWeaponsLoadState drives its
    /// _GrayPart and _Alpha properties.
    /// </summary>
    public Shader WeaponIconShader;

    #endregion

    #region Methods

    #region Private

    /// <summary>
    /// GameGui's shared element registry, looked up by name for the arrows, the chooser and the
    /// change-weapon button.
    /// </summary>
    private ImmutableDictionary<string, MenuElement> Elements
    {
        get { return GameGui.Instance.Elements; }
    }

    /// <summary>
    /// Recharge price per weapon. InitializeWeaponPrices adds entries only for weapons that cannot
    /// be used yet. RefreshForNotChargedWeapon indexes it directly, so Refresh must fill it before
    /// choosing that view.
    /// </summary>
    private Dictionary<MoveType, int> costForChargeWeapon = new Dictionary<MoveType, int>();

    /// <summary>
    /// Gets current power for shot.
    /// </summary>
    /// <value>Power for shot.</value>
    public float TargetPower
    {
        // Only read here. GenerateShotMove treats a power of 0.1 as zero, and Shot sends no move
        // at all at or below 0.1.
        get { return targetPower; }
    }

    /// <summary>
    /// Initializes component.
    /// </summary>
    public void Awake()
    {
        // Runs over the chooser's full icon list before FilterWeapons shortens it, so prices are
        // stored even for weapons that end up hidden.
        InitializeWeaponPrices();
        // Keeps the complete icon set, so FilterWeapons can work from it after it replaces the
        // chooser's list.
        allWeaponIcons = WeaponChoose.ObjectList;
        // Call method to check if player can use filtered weapons.
        FilterWeapons();

        // Calls Refresh now and then every second, so recharge countdowns and charge shading keep
        // moving. Calls made before FitToResolution return early.
        InvokeRepeating("Refresh", 0, 1);
    }

    public void OnDestroy()
    {
        // Frees the contents of the render texture created in FitInfoToResolution; it stays null
        // if layout never ran.
        if (infoTexture != null)
            infoTexture.DiscardContents();
    }

    /// <summary>
    /// Initializes element state by resource settings.
    /// </summary>
    public void Initialize()
    {
        // Refresh only does work after FitToResolution, so the texts are filled here only if
        // layout has already run.
        Refresh();
        // Starts the panel off-screen; Show or SetVisible(true) brings it in.
        HideImmediately();
    }

    /// <summary>
    /// Positions menu elements so that they are looking good in all resolutions.
    /// </summary>
    public void FitToResolution()
    {
        // Order matters. The weapon background is fitted before the chooser, name bar, price bar,
        // arrows and info that anchor to it. The name bar comes before the close button placed
        // against it, and the price bar before the fire button and info plane anchored to it.
        FitRenderRectangleIntoResolution();
        FitWeaponIconsToResolution();
        FitWeaponBackgroundToResolution();
        FitWeaponChooseToResolution();
        FitNameBarToResolution();
        FitTapToCloseButtonToResolution();
        FitPriceBarToResolution();
        FitTapToFireButtonToResolution();
        FitArrowsToResolution();
        FitInfoToResolution();

        // The change-weapon button's touch box is built from the chooser render plane's bounds,
        // then resized with factor 0.5.
        Elements["ChangeWeaponButon"].GenerateTouchbox(WeaponChoose.RenderPlane.renderer.bounds);
        Elements["ChangeWeaponButon"].ResizeTouchBox(0.5f);

        // Pins the whole panel at local z 45.
        Vector3 position = this.transform.localPosition;
        position.z = 45.0f;
        this.transform.localPosition = position;

        // Resting position of the top element. The info animation offsets it from this point on
        // every step, so it must be captured before any info animation runs.
        initTopPosition = TopElement.transform.position;
        // Wherever the panel sits after layout becomes the shown position. Show and
        // ShowImmediately return here, and Hide offsets from here.
        visiblePosition = WeaponComponent.transform.position;
        invisiblePosition = WeaponComponent.transform.position +
            PositionHelper.FilterVector(PositionHelper.GetSize(WeaponBackground.gameObject), 0, Axis.X);

        // Set last, so Refresh never works on elements that are only partly laid out.
        wasFitToResolutionInvoked = true;
    }

    public void Refresh()
    {
        // Passed to RefreshButtons as its reverse flag. True flips the price bar and anchors it to
        // the background's top; false places it under the fire button.
        bool showPriceBar = false;

        if (!wasFitToResolutionInvoked)
            return;

        // Prices are rebuilt on each refresh because a weapon that has just become uncharged needs
        // an entry before RefreshForNotChargedWeapon reads it.
        InitializeWeaponPrices();
        // Updates every icon's charge shading and transparency before the chooser renders.
        SetWeaponsLoadState();
        // Refresh choosen element.
        WeaponChoose.Render();

        GameObject chosenElement = WeaponChoose.ChoosenElement;
        // The chosen icon's GameObject name decides the weapon; GetMoveType falls back to BaseShot
        // for unknown names.
        this.currentWeapon = GetMoveType(chosenElement.name);

        // The shot price is shown here; the recharging view later overwrites PriceText with the
        // recharge price.
        int cost = GameHelper.GetShotPrice(this.currentWeapon);

        // Refresh name.
        NameText.text = GameHelper.GetShotName(this.currentWeapon);
        NameText.Commit(true);

        // Refresh price.
        PriceText.text = cost.ToString();
        PriceText.Commit(true);

        // Refresh info text.
        InfoText.text = GameHelper.GetShotInfo(currentWeapon);
        InfoText.Commit(true);
        // Wraps the info text to 85% of the info background's width, passing 10 as the third
        // argument.
        TextHelper.WrapLines(InfoText, 0.85f * PositionHelper.GetSize(InfoBackground).x, 10);

        // Refresh info icon.
        InfoIcon.spriteId = InfoIcon.GetSpriteIdByName(GetShotInfoIconName(this.currentWeapon));

        // Stored for OnWeaponChoosen, which refuses to arm below this rank unless the game is
        // offline.
        int minRank = GameHelper.GetMinimalRankForWeapon(currentWeapon);
        minimalRankForThisWeapon = minRank;

        // In moving mode one of three views is chosen: locked when the player's rank is below the
        // weapon's minimum, charged when the timer allows use, otherwise recharging with a price
        // and countdown. Only the charged view keeps the price bar unflipped.
        if (GameGui.Instance.CurrentMode == GameGui.Mode.Moving)
        {
            ArmedText.renderer.enabled = false;

            LeftArrow.renderer.enabled = true;
            RightArrow.renderer.enabled = true;

            if (minRank > GameHelper.GetRank(CurrentPlayer.Experience))
            {
                showPriceBar = true;
                RefreshForBlockedWeapon(minRank);
            }
            else
            {
                if (CurrentPlayer.WeaponsTimer.CanWeaponBeUsed(this.currentWeapon))
                {
                    RefreshForChargedWeapon();
                }
                else
                {
                    showPriceBar = true;
                    RefreshForNotChargedWeapon();
                }
            }

            // The tap-to-arm hint restarts only while the top menu is named "GameGui".
            if (MainMenuManager.Instance.TopMenuName == "GameGui")
                GameGui.Instance.Finger.RestartTapToArmFinger();
        }
        else
        {
            // Aiming always uses the flipped price bar with the armed label.
            showPriceBar = true;
            RefreshForAimMode();
        }

        // Re-renders the info background area into infoTexture after the text changes, so the info
        // plane shows the current weapon.
        RenderInfoTexture();
        RefreshButtons(showPriceBar);
    }

    /// <summary>
    /// The tutorial gates run first and return early. Weapon switching is allowed only in the two
    /// choose steps and the info toggle only in INFO_SEED. Arming is allowed only in the arm and
    /// wait-for-charge steps, and nothing at all during the two base-shot steps. Event checks are
    /// not exclusive, so one event can match more than one block.
    /// </summary>
    public void ProcessEvent(MenuElement element, MenuEvent evt)
    {
        if(TutorialMode.IsTutorial && 
           TutorialMode.State != TutorialState.CHOOSE_SEED && TutorialMode.State != TutorialState.CHOOSE_DISINTEGRATOR &&
           (element == WeaponChoose || element.name == "LeftArrow" || element.name == "RightArrow") )
        {
            return;
        }

        if(TutorialMode.IsTutorial && TutorialMode.State != TutorialState.INFO_SEED && element == TapToCloseButton)
        {
            return ;
        }

        if (TutorialMode.IsTutorial && TutorialMode.State != TutorialState.ARM_BASE && TutorialMode.State != TutorialState.WAIT_FOR_CHARGE &&
                                       TutorialMode.State != TutorialState.ARM_DISINTEGRATOR && TutorialMode.State != TutorialState.ARM_SEED &&
           (element == TapToFireButton || element.name == "ModeWindow" || element.name == "ChangeWeaponButon") )
        {
            return;
        }

        if(TutorialMode.IsTutorial && (TutorialMode.State == TutorialState.SHOT_BASE_2 || 
                                       TutorialMode.State == TutorialState.SHOT_BASE_1) )
        {
            return;
        }

        // Choose element.
        if (element == WeaponChoose && evt.Type == MenuEventType.Special && evt.SpecialValue == 1)
        {
            // A chooser event with special value 1 refreshes the panel, so the name, price and
            // view follow the newly centred icon and currentWeapon is updated.
            Refresh();
        }

        // Show/hide info.
        if (element == TapToCloseButton && evt.Type == MenuEventType.Special && evt.SpecialValue == 2 && isShown)
        {
            // Reached only after Show has finished sliding the panel in, because isShown is set in
            // its finish callback.
            if (isInfoShown)
                HideInfo(null);
            else
                ShowInfo(null);
        }

        // The fire button arms a usable weapon; otherwise it starts a paid recharge, which arms
        // the weapon once the server confirms it.
        if (element == TapToFireButton && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
        {
            if (CurrentPlayer.WeaponsTimer.CanWeaponBeUsed(currentWeapon))
            {
                OnUserChangedMode();
            }
            else
            {
                ChargeCurrentWeapon();
            }
        }

        // Move element events.
        if (element.name == "LeftArrow" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2 &&
                GameGui.Instance.CurrentMode == GameGui.Mode.Moving && ((SwipeChoose2)Elements["Choose"]).AllowSwipe)
        {
            ((SwipeChoose2)Elements["Choose"]).MoveToPreviousObject(null);
            // The arrows move the chooser only in moving mode with swiping allowed; ChangeMode
            // turns swiping off while aiming.
            GameGui.Instance.Finger.RestartTapToArmFinger();
        }
        // Mirrors the left arrow, moving to the next icon instead.
        if (element.name == "RightArrow" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2 &&
                GameGui.Instance.CurrentMode == GameGui.Mode.Moving && ((SwipeChoose2)Elements["Choose"]).AllowSwipe)
        {
            ((SwipeChoose2)Elements["Choose"]).MoveToNextObject(null);
            GameGui.Instance.Finger.RestartTapToArmFinger();
        }

        // The mode window arms like the fire button, but an uncharged weapon only plays the error
        // sound instead of starting a recharge.
        if (element.name == "ModeWindow" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
        {
            if (CurrentPlayer.WeaponsTimer.CanWeaponBeUsed(currentWeapon))
            {
                OnUserChangedMode();
            }
            else
            {
                SoundManager.Instance.PlaySound("Error");
            }
        }

        if (element.name == "ChangeWeaponButon" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
        {
            // The check is deferred two frames so that the swipe state seen by IsDuringSwipe
            // reflects this touch. If the weapon cannot be used when the task runs, a recharge
            // is started instead.
            Scheduler.Instance.AddTaskAtFrame(2, () =>
            {
                if (!WeaponChoose.IsDuringSwipe)
                {
                    if (CurrentPlayer.WeaponsTimer.CanWeaponBeUsed(currentWeapon))
                        OnUserChangedMode();
                    else
                        ChargeCurrentWeapon();
                }
            });
        }

        // After the event is handled, in the two choose steps a chooser change reports to the
        // tutorial whether the current weapon is SeedShot and whether it is DisintegratorShot.
        // currentWeapon is already fresh from the Refresh above.
        if (TutorialMode.IsTutorial)
        {
            if (TutorialMode.State == TutorialState.CHOOSE_SEED || TutorialMode.State == TutorialState.CHOOSE_DISINTEGRATOR)
            {
                if ( (element == WeaponChoose) && (evt.SpecialValue == 1) )
                {
                    ((TutorialMenu)MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback).NotifyWeaponChange(currentWeapon == MoveType.SeedShot ? true : false,
                                                                                                                    currentWeapon == MoveType.DisintegratorShot ? true : false);
                }
            }
        }
    }

    /// <summary>
    /// Shows info.
    /// </summary>
    /// <param name="onFinish">Transfor finished callback.</param>
    public void ShowInfo(ActionDelegate onFinish)
    {
        // The transform animates the info plane's normalised height towards 1.
        InfoPlaneTrasform infoPlaneTransform = new InfoPlaneTrasform(true);

        // Menu input stays off for the whole animation and returns in the finish callback, so taps
        // cannot start a second info animation midway. Refresh then updates the toggle label and
        // sprite for the new state.
        InputManager.Instance.LayerEnabled[InputLayer.Menu] = false;
        TransformManager.Instance.AddTransform(this.gameObject,
                            delegate(int id, GameObject obj, ITransform transform, TransformEventType type)
                            {
                                if (type == TransformEventType.OnListFinished)
                                {
                                    // The flag flips only when the animation ends, so
                                    // RefreshButtons shows the old label while it runs.
                                    isInfoShown = true;
                                    InputManager.Instance.LayerEnabled[InputLayer.Menu] = true;
                                    Refresh();

                                    if (onFinish != null)
                                        onFinish();
                                }
                            }, infoPlaneTransform);

        if (TutorialMode.IsTutorial && TutorialMode.State == TutorialState.INFO_SEED)
        {
            ((TutorialMenu)MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback).NotifyWeaponInfoOpen();
        }

        // In moving mode the tap-to-arm hint is shown along with the info; HideInfo always hides
        // it.
        if (GameGui.Instance.CurrentMode == GameGui.Mode.Moving)
        {
            GameGui.Instance.Finger.ShowTapToArmFinger();
        }
    }

    /// <summary>
    /// Hides info.
    /// </summary>
    /// <param name="onFinish">Transform finished callback.</param>
    public void HideInfo(ActionDelegate onFinish = null)
    {
        // Animates the height back to 0, with the same input locking and refresh as ShowInfo.
        InfoPlaneTrasform infoPlaneTransform = new InfoPlaneTrasform(false);

        InputManager.Instance.LayerEnabled[InputLayer.Menu] = false;
        TransformManager.Instance.AddTransform(this.gameObject,
            delegate(int id, GameObject obj, ITransform transform, TransformEventType type)
            {
                if (type == TransformEventType.OnListFinished)
                {
                    isInfoShown = false;
                    InputManager.Instance.LayerEnabled[InputLayer.Menu] = true;
                    Refresh();

                    if (onFinish != null)
                        onFinish();
                }
            }, infoPlaneTransform);

        if(TutorialMode.IsTutorial && TutorialMode.State == TutorialState.INFO_SEED)
        {
            ((TutorialMenu)MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback).NotifyWeaponInfoClose();
        }

        GameGui.Instance.Finger.HideTapToArmFinger();
    }

    /// <summary>
    /// Player shot.
    /// </summary>
    public void Shot()
    {
        // Ends aiming on the current tank, switches the sun back to following the tank and tells
        // GameGui that targeting stopped.
        Map.Instance.CurrentTank.StopAim();
        Map.Instance.Environment.Sun.ChangeState(SunState.FollowTank);
        GameGui.Instance.NotifyStopTargeting();

        // A power of 0.1 or less sends neither the shot nor the player change.
        if (targetPower > 0.1f)
        {
            GenerateShotMove();
            GeneratePlayerChangeMove();
        }

        wasTargetChangeSinceLastRender = false;
    }

    public void SetVisible(bool visible)
    {
        if (visible)
            ShowImmediately();
        else
            HideImmediately();
    }

    public void Hide(ActionDelegate onFinish = null)
    {
        // Cancels any running show or hide, so the two slides do not fight over the same object.
        TransformManager.Instance.Cancel(visibilityTransformId);

        // The off-screen target is twice the render plane's width to the right of the visible
        // position.
        Vector3 position = visiblePosition + 2.0f * PositionHelper.FilterVector(PositionHelper.GetSize(WeaponChoose.RenderPlane), 0, Axis.X);

        // Marked hidden at once, before the slide ends, so the info toggle stops working
        // immediately.
        isShown = false;
        PositionTransform transform = new PositionTransform(position, 0.5f);
        visibilityTransformId = TransformManager.Instance.AddTransform(
                WeaponComponent,
                delegate(int id, GameObject obj, ITransform t, TransformEventType eventType)
                {
                    if (eventType == TransformEventType.OnListFinished && onFinish != null)
                        onFinish();
                },
                transform);
    }

    public void Show(ActionDelegate onFinish = null)
    {
        // Same cancel as Hide; here isShown becomes true only when the slide finishes.
        TransformManager.Instance.Cancel(visibilityTransformId);

        Vector3 position = visiblePosition;

        PositionTransform transform = new PositionTransform(position, 0.5f);
        visibilityTransformId = TransformManager.Instance.AddTransform(
                WeaponComponent,
                delegate(int id, GameObject obj, ITransform t, TransformEventType eventType)
                {
                    if (eventType == TransformEventType.OnListFinished)
                    {
                        isShown = true;

                        if (onFinish != null)
                            onFinish();
                    }
                },
                transform);
    }

    /// <summary>
    /// Same off-screen target as Hide, applied without animation.
    /// </summary>
    public void HideImmediately()
    {
        Vector3 position = visiblePosition + 2.0f * PositionHelper.FilterVector(PositionHelper.GetSize(WeaponChoose.RenderPlane), 0, Axis.X);

        WeaponComponent.transform.position = position;
        isShown = false;
    }

    public void ShowImmediately()
    {
        WeaponComponent.transform.position = visiblePosition;
        isShown = true;
    }

    private void FitWeaponBackgroundToResolution()
    {
        Vector3 size = PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera);
        // Scales the background to 35% of the camera width, keeping its aspect. Its right anchor
        // then goes to the camera's normalised point (1, 0.25).
        PositionHelper.AdjustSizePerserveAspect(WeaponBackground.gameObject, MainMenuManager.Instance.MenuCamera, Axis.X,
                                        0.35f, Axis.X, Axis.Y);
        PositionHelper.AdjustElement(WeaponBackground.gameObject, PositionHelper.Right,
                                MainMenuManager.Instance.MenuCamera, new Vector3(1.0f, 0.25f, 0.0f), Axis.X, Axis.Y);
    }

    private void FitWeaponIconsToResolution()
    {
        // The first icon is sized to 10% of the camera width, keeping its aspect, and every other
        // icon is resized to that same size, so all icons match whatever their source size.
        Vector3 size = PositionHelper.AdjustSizePerserveAspect(WeaponChoose.ObjectList[0], MainMenuManager.Instance.MenuCamera, Axis.X,
                                                  0.1f, Axis.X, Axis.Y);

        // Example: a fitted icon 2.0 high gives an iconSize of 2.6.
        this.iconSize = 1.3f * PositionHelper.GetSize(WeaponChoose.ObjectList[0]).y;

        // Reading renderer.material gives each icon its own material instance. That is what lets
        // SetWeaponsLoadState set per-icon values through sharedMaterial afterwards.
        WeaponChoose.ObjectList[0].renderer.material.shader = WeaponIconShader;

        for (int i = 1; i < WeaponChoose.ObjectList.Length; ++i)
        {
            PositionHelper.Resize(WeaponChoose.ObjectList[i], size, Axis.X, Axis.Y);
            WeaponChoose.ObjectList[i].renderer.material.shader = WeaponIconShader;
        }
    }

    private void FitRenderRectangleIntoResolution()
    {
        float width = PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x;
        // Square touch area for the chooser, 20% of the camera width on each side.
        WeaponChoose.RenderRectangle.ChangeTouchbox(0.2f * width, 0.2f * width);
    }

    private void EmplaceRenderPlane()
    {
        // Centres the render plane on the background and sets its z to 0.1 less than the
        // background's.
        PositionHelper.AdjustElement(WeaponChoose.RenderPlane, PositionHelper.Center, WeaponBackground.gameObject,
                                PositionHelper.Center, Axis.X, Axis.Y);
        Vector3 position = WeaponChoose.RenderPlane.transform.position;
        position.z = WeaponBackground.gameObject.transform.position.z - 0.1f;
        WeaponChoose.RenderPlane.transform.position = position;
    }

    private void FitWeaponChooseToResolution()
    {
        // Centres the chooser on the background, then builds its touch box from the render plane's
        // bounds.
        PositionHelper.AdjustElement(WeaponChoose.gameObject, PositionHelper.Center, WeaponBackground.gameObject,
                                PositionHelper.Center, Axis.X, Axis.Y);
        WeaponChoose.GenerateTouchbox(WeaponChoose.RenderPlane.renderer.bounds);
    }

    private void FitNameBarToResolution()
    {
        // The bar matches the background's width; its (0.5, 0.98) point is aligned to the
        // background's bottom anchor.
        PositionHelper.AdjustSizePerserveAspect(NameBar.gameObject, WeaponBackground.gameObject, Axis.X, 1.0f,
                                                Axis.X, Axis.Y);
        PositionHelper.AdjustElement(NameBar.gameObject,
            new Vector3(0.5f, 0.98f, 0.0f), WeaponBackground.gameObject,
                PositionHelper.Bottom, Axis.X, Axis.Y);
    }

    private void FitTapToCloseButtonToResolution()
    {
        // The button takes the background's width and its top anchor goes to the name bar's point
        // (0.5, 0.27). The touch box is rebuilt after the move so it matches the final spot.
        PositionHelper.AdjustSizePerserveAspect(TapToCloseButton.gameObject, WeaponBackground.gameObject,
                                            Axis.X, 1.0f, Axis.X, Axis.Y);
        PositionHelper.AdjustElement(TapToCloseButton.gameObject,
                                PositionHelper.Top, NameBar,
                                new Vector3(0.5f, 0.27f, 0), Axis.X, Axis.Y);
        TapToCloseButton.GenerateTouchbox();
    }

    private void FitTapToFireButtonToResolution()
    {
        PositionHelper.AdjustSizePerserveAspect(TapToFireButton.gameObject, WeaponBackground.gameObject,
                                            Axis.X, 1.0f, Axis.X, Axis.Y);
        // The button's bottom anchor goes to the price bar's point (0.5, 0.73). Its z is then set
        // 0.1 above the price bar's before the touch box is rebuilt.
        PositionHelper.AdjustElement(TapToFireButton.gameObject,
                            PositionHelper.Bottom, PriceBar,
                            new Vector3(0.5f, 0.73f, 0), Axis.X, Axis.Y);
        Vector3 fireButtonPosition = TapToFireButton.transform.position;
        fireButtonPosition.z = PriceBar.transform.position.z + 0.1f;
        TapToFireButton.transform.position = fireButtonPosition;
        TapToFireButton.GenerateTouchbox();
    }

    private void FitPriceBarToResolution()
    {
        Vector3 size = PositionHelper.AdjustSizePerserveAspect(PriceBar, WeaponBackground.gameObject, Axis.X, 1.0f,
                                                                Axis.X, Axis.Y);
        // Same placement as the flipped layout in RefreshPriceBarGraphic; the flag then allows
        // later repositioning.
        PositionHelper.AdjustElement(PriceBar, new Vector3(0.5f, 0.12f, 0.0f), WeaponBackground.gameObject,
                PositionHelper.Top, Axis.X, Axis.Y);
        wasPriceBarEmplaced = true;
    }

    private void FitArrowsToResolution()
    {
        // Each arrow's height becomes half the render plane's height, keeping its aspect.
        PositionHelper.AdjustSizePerserveAspect(LeftArrow, WeaponChoose.RenderPlane, Axis.Y,
                                        0.5f, Axis.X, Axis.Y);
        PositionHelper.AdjustSizePerserveAspect(RightArrow, WeaponChoose.RenderPlane, Axis.Y,
                                        0.5f, Axis.X, Axis.Y);

        // The arrows are centred at 12% and 88% of the background's width at mid-height, with z
        // 0.1 less than the render plane's. Their touch boxes are built last, from the final
        // positions.
        PositionHelper.AdjustElement(LeftArrow, PositionHelper.Center, WeaponBackground.gameObject,
                                    new Vector3(0.12f, 0.5f, 0), Axis.X, Axis.Y);
        PositionHelper.AdjustElement(RightArrow, PositionHelper.Center, WeaponBackground.gameObject,
                                    new Vector3(0.88f, 0.5f, 0), Axis.X, Axis.Y);

        Vector3 leftArrowPosition = LeftArrow.transform.position;
        leftArrowPosition.z = WeaponChoose.RenderPlane.transform.position.z - 0.1f;
        LeftArrow.transform.position = leftArrowPosition;

        Vector3 rightArrowPosition = RightArrow.transform.position;
        rightArrowPosition.z = WeaponChoose.RenderPlane.transform.position.z - 0.1f;
        RightArrow.transform.position = rightArrowPosition;

        Elements["LeftArrow"].GenerateTouchbox();
        Elements["RightArrow"].GenerateTouchbox();
    }

    private void FitInfoToResolution()
    {
        // The info background takes the weapon background's width, and a pixel-perfect render
        // texture of the same size becomes the info plane's texture.
        PositionHelper.AdjustSizePerserveAspect(InfoBackground, WeaponBackground.gameObject, Axis.X,
                                        1.0f, Axis.X, Axis.Y);

        Vector2 infoBackgroundSize = MathHelper.ToVector2(PositionHelper.GetSize(InfoBackground));

        infoTexture = RenderToTextureHelper.CreatePixelPerfectTexture(MainMenuManager.Instance.MenuCamera,
                                                                    infoBackgroundSize, false);
        InfoPlane.renderer.material.mainTexture = infoTexture;


        PositionHelper.AdjustSize(InfoPlane, InfoBackground, new Vector3(1.0f, 1.0f, 0.0f), Axis.X, Axis.Y);
        // infoPlaneSize records the full-height y scale, which the info animation treats as 1.0.
        infoPlaneSize = InfoPlane.transform.localScale.y;

        // The plane's (1, 0) point goes to the price bar's right-top anchor; this starting spot is
        // replaced on each animation step.
        PositionHelper.AdjustElement(InfoPlane, new Vector3(1.0f, 0.0f, 0.0f), PriceBar,
                                PositionHelper.RightTop, Axis.X, Axis.Y);

        // Collapses the plane to zero height, so info starts closed and isInfoShown starts false
        // to match.
        InfoPlane.transform.localScale = new Vector3(InfoPlane.transform.localScale.x, 0.0f, 1.0f);
    }

    /// <summary>
    /// Changes shooting mode.
    /// </summary>
    private void ChangeMode()
    {
        // The armed sound is skipped only during the tutorial's shooting steps.
        if( !TutorialMode.IsTutorial || ( TutorialMode.State != TutorialState.SHOT_BASE_1 &&  TutorialMode.State != TutorialState.SHOT_BASE_2 && TutorialMode.State != TutorialState.SHOT_DISINTEGRATOR) )
        {
            SoundManager.Instance.PlaySound("WeaponArmed");
        }

        // Toggles between Aiming and Moving.
        GameGui.Instance.CurrentMode = GameGui.Instance.CurrentMode == GameGui.Mode.Aiming ?
                                        GameGui.Mode.Moving : GameGui.Mode.Aiming;

        // Swiping is allowed only in moving mode, so the weapon cannot change while aiming.
        WeaponChoose.AllowSwipe = GameGui.Instance.CurrentMode == GameGui.Mode.Moving;

        // Entering aim refreshes to the armed view, reports arming to the matching tutorial step
        // and hides the tap-to-arm hint.
        if (GameGui.Instance.CurrentMode == GameGui.Mode.Aiming)
        {
            Refresh();

            if(TutorialMode.IsTutorial && TutorialMode.State == TutorialState.ARM_BASE)
            {
                ((TutorialMenu)MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback).NotifyBaseShotArmed();
            }
            if(TutorialMode.IsTutorial && TutorialMode.State == TutorialState.ARM_DISINTEGRATOR)
            {
                ((TutorialMenu)MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback).NotifyDisintegratorShotArmed();
            }
            if(TutorialMode.IsTutorial && TutorialMode.State == TutorialState.ARM_SEED)
            {
                ((TutorialMenu)MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback).NotifySeedShotArmed();
            }

            GameGui.Instance.Finger.HideTapToArmFinger();
        }
        else
        {
            // Back in moving mode, the amount OnWeaponChoosen subtracted from the pending cash
            // sync is added back and cleared. Example: arming at 50 gives −50, and returning here
            // adds +50.
            GameManager.DataToSynchronize.CashToSynchronize += cashToSynchronize;
            cashToSynchronize = 0;

            GameGui.Instance.RefreshTankMenu();
            Map.Instance.CurrentTank.StopAim();
            Refresh();

            if (GameGui.Instance.CurrentMode == GameGui.Mode.Moving)
            {
                GameGui.Instance.Finger.ShowTapToArmFinger();
            }
        }

    }

    /// <summary>
    /// Shows the weapons the player's rank allows, plus one locked weapon when any are locked.
    /// </summary>
    private void FilterWeapons()
    {
        int rank = GameHelper.GetRank(CurrentPlayer.Experience);
        // Offline play filters with rank 12.
        if (OfflineMode.IsOffline)
            rank = 12;

        int allowedWeapons = 0;
        for (int i = 0; i < allWeaponIcons.Length; ++i)
        {
            if (rank >= GameHelper.GetMinimalRankForWeapon(GetMoveType(allWeaponIcons[i].name)))
                allowedWeapons++;
        }
        // One extra icon is kept when not every weapon is allowed, so a locked weapon can appear
        // in the chooser.
        if (allowedWeapons < allWeaponIcons.Length)
            allowedWeapons++;

        // Deactivate all icons.
        foreach (GameObject icon in allWeaponIcons)
        {
            icon.SetActiveRecursively(false);
        }

        int currentIndex = 0;
        GameObject[] tempObjectList = new GameObject[allowedWeapons];
        for (int i = 0; i < allWeaponIcons.Length; ++i)
        {
            // Icons are kept by position, not by which ones passed the rank test. Example: with 6
            // icons and 3 passing, the count becomes 4, so icons 0–3 are activated and 4–5 stay
            // off.
            if (i < allowedWeapons)
            {
                allWeaponIcons[i].SetActiveRecursively(true);
                tempObjectList[currentIndex++] = allWeaponIcons[i];
            }
            else
            {
                // Icons past the count stay inactive and also have their renderer turned off.
                allWeaponIcons[i].renderer.enabled = false;
            }
        }

        // The chooser now cycles only the kept icons, while allWeaponIcons still holds the full
        // set.
        WeaponChoose.ObjectList = tempObjectList;
    }

    private int GetWeaponNumber(MoveType moveType)
    {
        // Maps six move types to 0–5; every other type returns −1.
        switch (moveType)
        {
            case MoveType.BaseShot:
                return 0;

            case MoveType.SniperShot:
                return 1;

            case MoveType.SplashShot:
                return 2;

            case MoveType.GrenadeShot:
                return 3;

            case MoveType.SeedShot:
                return 4;

            case MoveType.NukeShot:
                return 5;
        }

        return -1;
    }

    private int GetMinimalRankForWeapon(int weaponNumber)
    {
        // Returns its argument unchanged.
        return weaponNumber;
    }

    private void RenderInfoTexture()
    {
        Vector3 position = InfoBackground.transform.position;
        // Renders the camera view over the info background's world bounds into infoTexture, the
        // texture the info plane displays.
        RenderToTextureHelper.RenderPixelPerfect(MainMenuManager.Instance.MenuCamera,
                                                position, new Vector2(InfoBackground.renderer.bounds.size.x,
                                                                       InfoBackground.renderer.bounds.size.y),
                                                                       ref infoTexture);
    }

    /// <summary>
    /// Generates shot move.
    /// </summary>
    private void GenerateShotMove()
    {
        // MoveId comes from the current tank's bullet type, which OnWeaponChoosen sets on the
        // player tank when arming. Power example: with targetPower 0.6 the power is 1.1 × 0.5 =
        // 0.55 of MaxShotPower; with 1.0 it is 0.99.
        Shot shot = new Shot();
        shot.MoveId = Map.Instance.CurrentTank.GetBulletType();
        // Convert from radian to degrees, for exact angle value.
        shot.Angle = 180.0f / Mathf.PI * targetAngle;
        // Power 0.1 means truly zero, due to 0.1 offset.
        shot.Power = 1.1f * (targetPower - 0.1f) * Balance.CurrentBalance.MaxShotPower;

        // Moves are sent only when a handler is subscribed to OnMoveGenerated.
        if (UserInput.Instance.OnMoveGenerated != null)
            UserInput.Instance.OnMoveGenerated(shot);
    }

    /// <summary>
    /// Generates move for player change.
    /// </summary>
    private void GeneratePlayerChangeMove()
    {
        ChangePlayer changePlayerMove = new ChangePlayer();
        // True exactly when the current tank is the enemy tank.
        changePlayerMove.ChangeToPlayer = Map.Instance.CurrentTank == Map.Instance.EnemyTank;

        if (UserInput.Instance.OnMoveGenerated != null)
            UserInput.Instance.OnMoveGenerated(changePlayerMove);
    }

    private void OnWeaponChoosen()
    {
        int weaponCost = GameHelper.GetShotPrice(currentWeapon);
        // The price drops to 0 on a weapon's first use, since a positive price is waived until
        // WasWeaponUsed reports it used, and always when offline. Example: a weapon priced 30 that
        // was never used costs 0; after that it costs 30.
        if (weaponCost > 0 && !CurrentPlayer.VirtualGoods.WasWeaponUsed(currentWeapon))
            weaponCost = 0;
        if (OfflineMode.IsOffline)
            weaponCost = 0;

        // Uses the rank stored by Refresh; offline skips the check.
        if (GameHelper.GetRank(CurrentPlayer.Experience) < minimalRankForThisWeapon && !OfflineMode.IsOffline)
        {
            SoundManager.Instance.PlaySound("Error");
            // The language text's "[X]" is replaced by the required rank, and the dialog is given
            // the single button id 2.
            MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[329].Replace("[X]", 
                                                minimalRankForThisWeapon.ToString()), null, new int[] { 2 });
        }
        else
        {
            // The charge is both subtracted from the pending sync and remembered, so ChangeMode
            // can credit it back on disarm.
            cashToSynchronize = weaponCost;
            GameManager.DataToSynchronize.CashToSynchronize -= weaponCost;

            GameGui.Instance.RefreshTankMenu();
            // The bullet type is set before ChangeMode, because the shot later reads it back from
            // the current tank.
            Map.Instance.PlayerTank.SetBulletType(currentWeapon);

            ChangeMode();
        }
    }

    private string GetShotInfoIconName(MoveType move)
    {
        // Sprite names for the info icon; move types without a case here, such as MineShot, get
        // string.Empty.
        switch (move)
        {
            case MoveType.BaseShot:
            {
                return "podstawowy_PICT";
            }

            case MoveType.SniperShot:
            {
                return "snajperski_PICT";
            }

            case MoveType.SplashShot:
            {
                return "rozpryskowy_PICT";
            }

            case MoveType.GrenadeShot:
            {
                return "granat_PICT";
            }

            case MoveType.SeedShot:
            {
                return "ziarno_PICT";
            }

            case MoveType.SuperShot:
            {
                return "podstawowy2_PICT";
            }

            case MoveType.MegaShot:
            {
                return "podstawowy3_PICT";
            }

            case MoveType.DisintegratorShot:
            {
                return "dezintegrator_PICT";
            }

            case MoveType.NukeShot:
            {
                return "nuke_PICT";
            }

            case MoveType.GrenadeRegularShot:
            {
                return "granat2_PICT";
            }

            case MoveType.ShotgunShot:
            {
                return "shotgun_PICT";
            }
        }

        return string.Empty;
    }

    private MoveType GetMoveType(string name)
    {
        // Maps an icon's GameObject name to its move. "Granade" gives GrenadeRegularShot and
        // "Granade2" gives GrenadeShot; any other name gives BaseShot.
        switch (name)
        {
            case "Basic":
            {
                return MoveType.BaseShot;
            }

            case "Dezintegrator":
            {
                return MoveType.DisintegratorShot;
            }

            case "Granade":
            {
                return MoveType.GrenadeRegularShot;
            }

            case "Granade2":
            {
                return MoveType.GrenadeShot;
            }

            case "MegaShot":
            {
                return MoveType.MegaShot;
            }

            case "Seed":
            {
                return MoveType.SeedShot;
            }

            case "Shotgun":
            {
                return MoveType.ShotgunShot;
            }

            case "Splash":
            {
                return MoveType.SplashShot;
            }

            case "Sniper":
            {
                return MoveType.SniperShot;
            }

            case "SuperShot":
            {
                return MoveType.SuperShot;
            }

            case "MineShot":
            {
                return MoveType.MineShot;
            }

            case "Nuke":
            {
                return MoveType.NukeShot;
            }

            default:
            {
                return MoveType.BaseShot;
            }
        }
    }

    #endregion

    #region Rendering methods

    private void RefreshForAimMode()
    {
        // Aim view: only the armed label stays visible among the price-bar labels, and both arrows
        // are hidden.
        ArmedText.renderer.enabled = true;
        PriceText.renderer.enabled = false;
        CostText.renderer.enabled = false;
        GoldIcon.renderer.enabled = false;
        FreeToUseText.renderer.enabled = false;
        FirstUseText.renderer.enabled = false;
        RangeText.renderer.enabled = false;
        ChargedText.renderer.enabled = false;

        LeftArrow.renderer.enabled = false;
        RightArrow.renderer.enabled = false;
    }

    private void RefreshForBlockedWeapon(int minRank)
    {
        // Locked view: RangeText shows the rank text with "[X]" replaced by minRank, while the
        // price and recharge labels are hidden.
        PriceText.renderer.enabled = false;
        CostText.renderer.enabled = false;
        GoldIcon.renderer.enabled = false;
        FreeToUseText.renderer.enabled = false;
        FirstUseText.renderer.enabled = false;
        RangeText.renderer.enabled = true;
        RangeText.text = LanguageManager.Instance.Text[329].Replace("[X]", minRank.ToString());
        RangeText.Commit();

        RechargeText.renderer.enabled = false;
        RechargeTimeText.renderer.enabled = false;
        ChargedText.renderer.enabled = false;
    }

    private void RefreshForFreeWeapon()
    {
        // Leaves only FreeToUseText visible among the price labels; the recharge labels and
        // ChargedText are left as they were.
        PriceText.renderer.enabled = false;
        CostText.renderer.enabled = false;
        GoldIcon.renderer.enabled = false;
        FreeToUseText.renderer.enabled = true;
        FirstUseText.renderer.enabled = false;
        RangeText.renderer.enabled = false;
    }

    private void RefreshForFirstUse()
    {
        // Leaves only FirstUseText visible among the price labels; the recharge labels and
        // ChargedText are left as they were.
        PriceText.renderer.enabled = false;
        CostText.renderer.enabled = false;
        GoldIcon.renderer.enabled = false;
        FreeToUseText.renderer.enabled = false;
        FirstUseText.renderer.enabled = true;
        RangeText.renderer.enabled = false;
    }

    public void RefreshForNotChargedWeapon()
    {
        // Needs an entry for currentWeapon in costForChargeWeapon, which InitializeWeaponPrices
        // adds earlier in the same Refresh.
        PriceText.renderer.enabled = true;
        PriceText.text = costForChargeWeapon[currentWeapon].ToString();
        PriceText.Commit(true);
        CostText.renderer.enabled = true;
        GoldIcon.renderer.enabled = true;
        FreeToUseText.renderer.enabled = false;
        FirstUseText.renderer.enabled = false;
        RangeText.renderer.enabled = false;

        RechargeText.renderer.enabled = true;
        RechargeTimeText.renderer.enabled = true;
        // Remaining time is the moment the weapon becomes usable minus the server's current time.
        RechargeTimeText.text = TimeSpanToString(CurrentPlayer.WeaponsTimer.GetTimeToUseWeapon(currentWeapon).Subtract(ServerTimer.Instance.Now));
        RechargeTimeText.Commit();
        ChargedText.renderer.enabled = false;

        // Recentres the cost group on the price background. Example: the cost text starts at x 1.0
        // and the gold icon ends at 3.0, giving a centre of 2.0. With the background centre at 1.5
        // the difference is 0.5, so the group moves left by 0.5.
        float leftPriceTextPosition = CostText.renderer.bounds.min.x;
        float rightCrystalPosition = GoldIcon.renderer.bounds.max.x;
        float center = 0.5f * (leftPriceTextPosition + rightCrystalPosition);
        float difference = center - PositionHelper.GetPosition(PriceBackground.gameObject, PositionHelper.Center).x;
        PriceElements.transform.position -= new Vector3(difference, 0, 0);
    }

    private string TimeSpanToString(System.TimeSpan timeSpan)
    {
        // Whole hours come from TotalHours, so spans over a day keep counting hours. Example: 26 h
        // 3 m 7 s gives "26:03:07", and 1 h 5 m 9 s gives "01:05:09".
        int hours = (int)timeSpan.TotalHours;
        int minutes = timeSpan.Minutes;
        int seconds = timeSpan.Seconds;

        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        if(hours < 10)
        {
            builder.Append('0');
        }

        builder.Append(hours);
        builder.Append(':');

        if(minutes < 10)
        {
            builder.Append('0');
        }

        builder.Append(minutes);
        builder.Append(':');

        if(seconds < 10)
        {
            builder.Append('0');
        }

        builder.Append(seconds);

        return builder.ToString();
    }

    public void RefreshForChargedWeapon()
    {
        // Charged view: only ChargedText is visible among the price and recharge labels.
        PriceText.renderer.enabled = false;
        CostText.renderer.enabled = false;
        GoldIcon.renderer.enabled = false;
        FreeToUseText.renderer.enabled = false;
        FirstUseText.renderer.enabled = false;
        RangeText.renderer.enabled = false;

        RechargeText.renderer.enabled = false;
        RechargeTimeText.renderer.enabled = false;
        ChargedText.renderer.enabled = true;
    }

    private void RefreshButtons(bool reverse)
    {
        // The toggle label uses entry 393 while info is open and 392 otherwise.
        TapToCloseText.text = LanguageManager.Instance.Text[isInfoShown ? 393 : 392];
        TapToCloseText.Commit();

        tk2dSprite closeButton = TapToCloseButton.GetComponent<tk2dSprite>();
        tk2dSprite fireButton = TapToFireButton.GetComponent<tk2dSprite>();

        // Moving mode with a locked weapon gets entry 124 and the "topError" sprite. Otherwise it
        // gets the "top" sprite with entry 390 when the weapon is usable or 420 while it
        // recharges. Aiming gets entry 391 and "top_2".
        if (GameGui.Instance.CurrentMode == GameGui.Mode.Moving)
        {
            if (GameHelper.GetMinimalRankForWeapon(currentWeapon) > GameHelper.GetRank(CurrentPlayer.Experience))
            {
                TapToFireText.text = LanguageManager.Instance.Text[124];
                fireButton.spriteId = fireButton.GetSpriteIdByName("topError");
            }
            else
            {
                fireButton.spriteId = fireButton.GetSpriteIdByName("top");

                if (CurrentPlayer.WeaponsTimer.CanWeaponBeUsed(currentWeapon))
                {
                    TapToFireText.text = LanguageManager.Instance.Text[390];
                }
                else
                {
                    TapToFireText.text = LanguageManager.Instance.Text[420];
                }

                
            }
        }
        else
        {
            TapToFireText.text = LanguageManager.Instance.Text[391];
            fireButton.spriteId = fireButton.GetSpriteIdByName("top_2");
        }
        TapToFireText.Commit();

        if (isInfoShown)
        {
            closeButton.spriteId = closeButton.GetSpriteIdByName("bottom_2");
        }
        else
        {
            closeButton.spriteId = closeButton.GetSpriteIdByName("bottom");
        }

        // Reactivates the price background and its children on every refresh.
        PriceBackground.gameObject.SetActiveRecursively(true);
        RefreshPriceBarGraphic(reverse);
    }

    /// <summary>
    /// Updates price bar location and contents based on 
    /// target choose state and choosen weapon.
    /// </summary>
    private void RefreshPriceBarGraphic(bool reverse)
    {
        // Skipped until FitPriceBarToResolution has placed the bar.
        if (!wasPriceBarEmplaced)
            return;

        tk2dSprite sprite = PriceBar.GetComponent<tk2dSprite>();
        Vector3 scale = sprite.scale;

        // The sign of the y scale mirrors the bar vertically. Using Abs keeps the result the same
        // however many times Refresh runs.
        scale.y = reverse ? -Mathf.Abs(scale.y) : Mathf.Abs(scale.y);
        sprite.scale = scale;

        // The flipped bar returns to its FitPriceBarToResolution spot; the normal bar's top centre
        // is hung from the fire button's bottom anchor.
        if (reverse)
        {
            PositionHelper.AdjustElement(PriceBar,
                            new Vector3(0.5f, 0.12f, 0.0f),
                            WeaponBackground.gameObject,
                            PositionHelper.Top,
                            Axis.X,
                            Axis.Y);
        }
        else
        {
            PositionHelper.AdjustElement(PriceBar,
                            new Vector3(0.5f, 1.0f, 0.0f),
                            TapToFireButton.gameObject,
                            PositionHelper.Bottom,
                            Axis.X,
                            Axis.Y);
        }

        

        // Labels are centred at 40% of the bar's height when flipped and 60% otherwise. Only the Y
        // axis is adjusted, so the horizontal centring done elsewhere is kept.
        const float C_OFFSET = 0.1f;
        float y = reverse ? (0.5f - C_OFFSET) : (0.5f + C_OFFSET);
        PositionHelper.AdjustElement(ArmedText.gameObject,
                                         PositionHelper.Center,
                                         PriceBar,
                                         new Vector3(0, y, 0),
                                         Axis.Y);

        PositionHelper.AdjustElement(ChargedText.gameObject,
                                         PositionHelper.Center,
                                         PriceBar,
                                         new Vector3(0, y, 0),
                                         Axis.Y);

        PositionHelper.AdjustElement(PriceElements,
                                         PositionHelper.Center,
                                         PriceBar,
                                         new Vector3(0, y, 0),
                                         Axis.Y);
        PositionHelper.AdjustElement(FirstUseText.gameObject,
                                         PositionHelper.Center,
                                         PriceBar,
                                         new Vector3(0, y, 0),
                                         Axis.Y);
        PositionHelper.AdjustElement(FreeToUseText.gameObject,
                                         PositionHelper.Center,
                                         PriceBar,
                                         new Vector3(0, y, 0),
                                         Axis.Y);
        PositionHelper.AdjustElement(RangeText.gameObject,
                                         PositionHelper.Center,
                                         PriceBar,
                                         new Vector3(0, y, 0),
                                         Axis.Y);
    }

    #endregion

    /// <summary>
    /// Being invoked when user changes current mode (either by aim mode change button or weapon skip button).
    /// </summary>
    public void OnUserChangedMode()
    {
        // From aiming this only toggles back to moving; from moving it goes through
        // OnWeaponChoosen for the price and rank checks first.
        if (GameGui.Instance.CurrentMode == GameGui.Mode.Aiming)
        {
            ChangeMode();
        }
        else
        {
            OnWeaponChoosen();
        }
    }

    private void SetWeaponsLoadState()
    {
        for (int i = 0; i < WeaponChoose.ObjectList.Length; ++i)
        {
            MoveType weaponMove = GetMoveType(WeaponChoose.ObjectList[i].name);

            // _GrayPart runs from −0.5 to +0.5 of iconSize. Example: with iconSize 2.6, an empty
            // charge gives −1.3, a quarter charge gives −0.65 and a full charge gives +1.3.
            WeaponChoose.ObjectList[i].renderer.sharedMaterial.SetFloat(
                "_GrayPart", GetWeaponIconSize(weaponMove) *
                (CurrentPlayer.WeaponsTimer.GetWeaponChargePercent(weaponMove) - 0.5f));

            // Icons of weapons that cannot be used yet are drawn at 0.65 alpha.
            WeaponChoose.ObjectList[i].renderer.sharedMaterial.SetFloat(
                "_Alpha", (CurrentPlayer.WeaponsTimer.CanWeaponBeUsed(weaponMove) ? 1.0f : 0.65f));

            // During the wait-for-charge tutorial step, a full SniperShot charge is reported on
            // every refresh while it holds.
            if((weaponMove == MoveType.SniperShot) &&
                    TutorialMode.IsTutorial && TutorialMode.State == TutorialState.WAIT_FOR_CHARGE &&
                    CurrentPlayer.WeaponsTimer.GetWeaponChargePercent(weaponMove) == 1.0f)
            {
                ((TutorialMenu)MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback).NotifyBaseShotCharged(true);
            }
        }
    }

    private float GetWeaponIconSize(MoveType weapon)
    {
        // Every weapon uses the same iconSize.
        return iconSize;
    }

    private void InitializeWeaponPrices()
    {
        // Initialize weapon costs
        for (int i = 0; i < WeaponChoose.ObjectList.Length; ++i)
        {
            MoveType weaponMove = GetMoveType(WeaponChoose.ObjectList[i].name);

            // Only weapons that cannot be used now get a price, taken from the chooser's current
            // list.
            if (!CurrentPlayer.WeaponsTimer.CanWeaponBeUsed(weaponMove))
            {
                costForChargeWeapon.SetValue(weaponMove, GameHelper.GetPriceForLoadWeapon(weaponMove));
            }
        }
    }

    private void ChargeCurrentWeapon()
    {
        // The tutorial path charges at once, subtracting TutorialRechargePrice without checking
        // cash, and arms straight away. The sync result only re-enables the component.
        if(TutorialMode.IsTutorial && TutorialMode.State == TutorialState.WAIT_FOR_CHARGE)
        {
            CurrentPlayer.WeaponsTimer.ChargeWeapon(currentWeapon);
            CurrentPlayer.Cash -= Balance.CurrentBalance.TutorialRechargePrice;
            enabled = true;

            SetWeaponsLoadState();
            Refresh();
            GameGui.Instance.RefreshTankMenu();

            OnUserChangedMode();

            ((TutorialMenu)MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback).NotifyBaseShotCharged(false);

            CurrentPlayer.Synchronize(delegate(bool succeeded, SFSAPIExtensionResponses.ExtensionResponseErrorCode obj)
            {
                enabled = true;
            });
        }else
        {

            // A weapon without a stored price costs 0 to charge.
            currentWeaponChargeCost = costForChargeWeapon.ContainsKey(currentWeapon) ? costForChargeWeapon[currentWeapon] : 0;

            if (CurrentPlayer.Cash >= currentWeaponChargeCost)
            {
                // Optimistic update: the weapon is charged and cash deducted locally before the
                // sync, with the component disabled and a loading overlay shown until the
                // callback.
                Loading.Instance.Show(this, 2);
                CurrentPlayer.WeaponsTimer.ChargeWeapon(currentWeapon);
                CurrentPlayer.Cash -= currentWeaponChargeCost;
                enabled = false;
                CurrentPlayer.Synchronize(delegate(bool succeeded, SFSAPIExtensionResponses.ExtensionResponseErrorCode obj)
                {
                    enabled = true;
                    Loading.Instance.Hide(this);

                    // On failure, both the charge and the cash deduction are rolled back.
                    if (!succeeded)
                    {
                        CurrentPlayer.WeaponsTimer.CancelLastCharge();
                        CurrentPlayer.Cash += currentWeaponChargeCost;
                    }

                    // Both outcomes redraw the panel and the tank menu; only success goes on to
                    // arm the weapon.
                    SetWeaponsLoadState();
                    Refresh();
                    GameGui.Instance.RefreshTankMenu();

                    if (succeeded)
                        OnUserChangedMode();
                });
            }
            else
            {
                // Not enough cash: an error sound plays and a two-button dialog opens, where
                // button 0 opens the WorldScene's "BottomSlider" menu.
                SoundManager.Instance.PlaySound("Error");
                MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[135],
                                                    delegate(DialogWindow dialog, int button)
                                                    {
                                                        if (button == 0)
                                                        {
                                                            WorldScene worldScene = GameObject.Find("WorldScene").GetComponent<WorldScene>();
                                                            worldScene.ShowMenu("BottomSlider");
                                                        }
                                                    },
                                                    new int[]
                                            { 0, 1 });
            }
        }
    }

    #endregion

    #region Transforms

    private class InfoPlaneTrasform : LinearFloatTransform<GameGuiWeapons2>
    {
        /// <summary>
        /// Animates the plane's normalised height towards 1 when showing and 0 when hiding, through
        /// GetValue and SetValue, with 2.0 passed to the base.
        /// </summary>
        public InfoPlaneTrasform(bool show)
            : base(show ? 1.0f : 0.0f, 2.0f, GetValue, SetValue) { }

        private static float GetValue(GameGuiWeapons2 gui)
        {
            // Height relative to infoPlaneSize, so 1 means fully open and 0 means closed.
            return gui.InfoPlane.transform.localScale.y / gui.infoPlaneSize;
        }

        private static void SetValue(GameGuiWeapons2 gui, float v)
        {
            // Each step sets the height and puts the plane's bottom back on the close button's
            // top, so the plane grows away from the button.
            gui.InfoPlane.transform.localScale = new Vector3(gui.InfoPlane.transform.localScale.x, v * gui.infoPlaneSize, 1.0f);
            PositionHelper.AdjustElement(gui.InfoPlane, PositionHelper.Bottom, gui.TapToCloseButton.gameObject,
                                            PositionHelper.Top, Axis.X, Axis.Y);

            // The top element sits at initTopPosition, keeping its current x, offset upward by the
            // plane's current y scale. Example: with infoPlaneSize 2 and v 0.5 the offset is 1.
            Vector3 position = gui.initTopPosition;
            position.x = gui.TopElement.transform.position.x;
            gui.TopElement.transform.position = position + new Vector3(0, gui.InfoPlane.transform.localScale.y, 0);

            // Setting the texture scale to v shows only the matching fraction of the texture, so
            // the text is cropped rather than squashed.
            gui.InfoPlane.renderer.material.mainTextureScale = new Vector2(1, v);
        }
    }

    #endregion
}
