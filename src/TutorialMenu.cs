/*
 * Runs a scripted in-game tutorial as a chain of steps. Each step shows help text, a pointing
 * finger, logos, an arrow or a signpost, and moves the global TutorialMode.State forward. Steps
 * are linked by callbacks from animations, the Scheduler and the camera. Other game code reports
 * player actions through the public Notify methods, and most of these check the current state, so
 * calls that arrive at the wrong step are ignored. A finished section raises one of the public
 * events, unless pauseTutorial was set by a backward state change. GUIResponsiveness and UserInput
 * flags limit what the player may touch at each step, and the skip dialog jumps the state straight
 * to OPTIONS.
 */
using UnityEngine;
using System;

public class TutorialMenu : MenuEventCallback
{
    #region Event
    public event ActionDelegate OnTutorialClosed;
    /// <summary>
    /// Each finish event is invoked only after its section's last callback and only while
    /// pauseTutorial is false, so a paused tutorial never signals its listeners again.
    /// </summary>
    public event ActionDelegate OnTutorialBeginFinish;
    public event ActionDelegate OnTutorialScaleFinish;
    public event ActionDelegate OnTutorialMoveRightFinish;
    public event ActionDelegate OnTutorialShopFinish;
    public event ActionDelegate OnTutorialMoveLeftFinish;
    public event ActionDelegate OnTutorialShotFinish;    // shot with seed finish
    public event ActionDelegate OnTutorialSpecialWeaponsFinish;

    #endregion
    
    #region GUI
    /// <summary>
    /// Main pointing hand. ChangePosition is called on it before the tap animations, while the
    /// drive, aim and swipe animations run from wherever it already is.
    /// </summary>
    public TutorialFinger Finger;    // basic finger
    /// <summary>
    /// Second hand. It is shown with Finger during scaling before OPTIONS, and later as the delayed
    /// hint at the bottom slider that NotifyOptionsOpen schedules.
    /// </summary>
    public TutorialFinger Finger2;
    /// <summary>
    /// The intro shows TMLogo, then TGLogo, then BFITLogo. Each one fades in, waits on the
    /// Scheduler, then fades out and hands on to the next step.
    /// </summary>
    public TutorialElement TGLogo;
    public TutorialElement TMLogo;
    public TutorialElement BFITLogo;    
    public TutorialTextWindow Help;     // tutorial text
    /// <summary>
    /// Replaced by a fresh clone in CreateSignpost for each drive step, and destroyed when that
    /// drive step finishes.
    /// </summary>
    public TutorialSignpost Signpost;
    /// <summary>
    /// Set by CreateArrow only when no TutorialArrow exists in the scene. Unity's overloaded
    /// equality makes a destroyed Arrow compare equal to null, so the null checks in MakeShot and
    /// NotifyMiss skip it after DestroyArrow.
    /// </summary>
    public TutorialArrow Arrow;
    #endregion
    
    /// <summary>
    /// True from StartTutorial until the OK button's entry slide ends, so OnMenuEvent ignores
    /// presses during that time.
    /// </summary>
    private bool blockInput;
    /// <summary>
    /// Scheduler id of the pending delayed swipe hint. NotifyWeaponChange cancels it before it may
    /// schedule a new one, so repeated weapon changes don't stack hints.
    /// </summary>
    private int swipeFingerTaskId;
    /// <summary>
    /// Set by ChangeTutorialState when it is asked to move backwards and never cleared in this
    /// class. Every finish event checks it.
    /// </summary>
    private bool pauseTutorial;
    /// <summary>
    /// Scheduler id of the 3 s Finger2 hint set up in NotifyOptionsOpen. NotifyOptionsClose cancels
    /// it if the options close first.
    /// </summary>
    private int optionsFingerId;
    /// <summary>
    /// Counts tree hits across the shooting steps; both NotifyHitTree and NotifyBaseShot1Explosion
    /// increment it. It picks arrow heights and decides whether a miss in SHOT_BASE_2 still
    /// completes that step.
    /// </summary>
    private int treeHitCounter;    
    
    public override void Initialize()
    {
        // Outside tutorial mode the whole menu hierarchy is deactivated at startup.
        if (!TutorialMode.IsTutorial)
            gameObject.SetActiveRecursively(false);
    }

    public override void OnLoad()
    {   
        // Elements are sized and placed for the current screen first, then hidden until a Start
        // method shows them.
        FitToResolution();
        HideAll();
    }

    public override void AfterTransition(bool isDestination)
    {
        // main gui don't deactivate
        if (TutorialMode.State == TutorialState.SHOP_START)
            NotifyShopOpen();
        else
        {
            // Outside SHOP_START, the menu's active state follows isDestination, and the current
            // state decides which notification, if any, runs next.
            gameObject.SetActiveRecursively(isDestination);
            // notify objects that menu is doing tutorial
            if (TutorialMode.State == TutorialState.SHOP_STOP)
                NotifyShopFinish();    // shop with shell selection closed, don't wait with finish
            
            // This check comes before the OPTIONS check. When the state is OPTIONS,
            // NotifyOptionsOpen switches it to OPTIONS_IN, and with the reverse order the same
            // call would then run NotifyOptionsClose too.
            if (TutorialMode.State == TutorialState.OPTIONS_IN)
                NotifyOptionsClose();   // end of tutorial, notify main gui options closed (OPTIONS -> OPTIONS_IN in NotifyOptionsOpen())
            
            if (TutorialMode.State == TutorialState.OPTIONS)
                NotifyOptionsOpen();    // notify main gui options opened, goes in OPTIONS state
        }
    }

    public override void OnMenuEvent(MenuElement element, MenuEvent evt)
    {
        // Only a press-and-release on the element named OkButton counts, and only once blockInput
        // has been cleared by the entry animation.
        if (!blockInput && element.name == "OkButton" && evt.Type == MenuEventType.Special 
            && evt.SpecialValue == (int)MenuEvents.PressAndRelease)
            ProcessOkButton();
    }
    
    public override void OnUncaughtEvent(MenuEvent evt)
    {
        // Back offers the skip dialog only before OPTIONS. This comparison, like the others here,
        // relies on TutorialState's numeric order matching the tutorial's sequence.
        if (evt.Type == MenuEventType.Back && (int)TutorialMode.State < (int)TutorialState.OPTIONS)    // back button pressed
            ShowSkipTutorialDialog();
    }

    // prevent from activation tutorial future elements
    private void ChangeTutorialState(TutorialState state)
    {
        // The state only moves forward or stays equal: SCALE after BEGIN is accepted, BEGIN after
        // SCALE is not. A backward request pauses the tutorial, deactivates this menu and hides
        // every element.
        if ((int)state >= (int)TutorialMode.State)
            TutorialMode.State = state;
        else
        {
            pauseTutorial = true;
            gameObject.SetActiveRecursively(false);
            HideAll();
            
            // In OPTIONS or OPTIONS_IN, Finger2's object is reactivated and enabled after the
            // deactivation above, but only when CanShowFinger allows it.
            if (TutorialMode.State == TutorialState.OPTIONS_IN || TutorialMode.State == TutorialState.OPTIONS)
                if (Finger2.CanShowFinger)  // if options was already closed, don't show finger covering options button
                {
                    Finger2.gameObject.SetActiveRecursively(true);
                    Finger2.SetEnabled(true);
                }
        }
    }
    
    // beginning
    public void StartTutorial()
    {
        // BEGIN is set at once. The TM state, the logo enable and the intro sound follow 0.1 s
        // later, while the fade-in callback carries the chain on.
        ChangeTutorialState(TutorialState.BEGIN);
        TMLogo.RunFadeInAnimation(OnTMFadeInFinished);
        Scheduler.Instance.AddTask(0.1f, delegate() {
            SoundManager.Instance.PlaySound("Intro", 1f, 0f, false, false);
            ChangeTutorialState(TutorialState.TM);
            TMLogo.SetEnabled(true);
        });
        // The OK button stays unresponsive, and blockInput stays set, until the entry slide run
        // from StartTutorialScale finishes.
        Elements["OkButton"].ResponseForEvents = false;
        blockInput = true;
    }

    // wait 2s
    private void OnTMFadeInFinished()
    {
        // After a 2 s hold the logo fades out while the camera moves. Only the camera's finish
        // callback continues to the TG logo.
        int taskId = Scheduler.Instance.AddTask(2, delegate() {
            TMLogo.RunFadeOutAnimation(null);
            
            // set camera on right position
            Complex cameraPosition = Complex.FromPolar(Map.Instance.Planet.Radius + 
                Map.Instance.Environment.Sun.Height * 0.6f, Map.Instance.Environment.Sun.Position - 0.2f);
            // The camera goes to 60% of the sun's height above the planet radius, at the sun's
            // angle minus 0.2, and is rotated to the sun's angle relative to the current up angle.
            float cameraAngle = Map.Instance.Environment.Sun.Position - GameCamera.Instance.GetUpAngle();
            // Scale is a quarter of the way from MinCameraSize to MaxCameraSize; for example, min
            // 10 and max 50 give 10 + 0.25 × 40 = 20.
            float cameraScale = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.25f);
            GameCamera.Instance.SetCamera(cameraPosition, cameraAngle, cameraScale, 2, 2, 2, OnTMFadeOutFinished);
        });
    }

    // sun moving
    private void OnTMFadeOutFinished()
    {
        // TGLogo's alpha is forced to 0 before its fade-in, so it starts out invisible.
        ChangeAlphaImmediately.Change(TGLogo.gameObject, 0);
        TGLogo.RunFadeInAnimation(OnTGFadeInFinished);
        ChangeTutorialState(TutorialState.TG);
        TGLogo.SetEnabled(true);
        // TMLogo is disabled only now, after both its fade-out and the camera move have finished.
        TMLogo.SetEnabled(false);
    }

    // wait 2s
    private void OnTGFadeInFinished()
    {
        int taskId = Scheduler.Instance.AddTask(2, delegate() {
            TGLogo.RunFadeOutAnimation(OnTGFadeOutFinished);
        });
    }

    // first shoot
    private void OnTGFadeOutFinished()
    {
        FakeShot(OnShotFinished);
    }

    // fake shoot in right direction and position
    private void FakeShot(ActionDelegate<Bullet> OnFinish)
    {
        // Fixed position, a 50.6° angle and speed 250 give a scripted first shot. The velocity is
        // (250·cos 50.6°, 250·sin 50.6°) ≈ (158.7, 193.2), with z 0 from the Vector2 conversion.
        Vector3 launchPosition = new Vector3(-1, 15.5f, 0.082f);
        float launchAngleInDegree = 50.6f;
        float velocity = 250.0f;
        Vector3 launchVelocity = velocity * new Vector2(Mathf.Cos(Mathf.Deg2Rad*launchAngleInDegree),Mathf.Sin(Mathf.Deg2Rad*launchAngleInDegree));
        Bullet bullet = SniperShotBullet.Create(launchPosition, launchVelocity, launchAngleInDegree);
        // The caller's callback (OnShotFinished in the intro) runs when the bullet finishes.
        bullet.OnFinish += OnFinish;
        bullet.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        
        // The sun follows the bullet's transform during the flight.
        Map.Instance.Environment.Sun.ChangeState(SunState.FollowBullet, bullet.transform);
        
        // The camera starts following only after 1.5 s, so the launch itself stays in view first.
        int taskId = Scheduler.Instance.AddTask(1.5f, delegate() {
            GameCamera.Instance.Follow(bullet.gameObject, 1, 2, 1);
        });
    }

    private void StartCameraFollowing(Bullet bullet)
    {
        // OnExplosion is subscribed before the early return, so the camera is reset after the
        // explosion even for short shots that are not followed.
        bullet.OnExplosion += OnExplosion;
        
        // Shots simulated to last less than 0.3 s get no camera following.
        if (bullet.GetSimulatedShotTime() < 0.3f)
            return;

        // The seed shot zooms to the balance's TargetCameraScaleForSeed; every other shot zooms to
        // a quarter of the way between the minimum and maximum size.
        float currentCameraScale = GameCamera.Instance.Scale;
        float basicTargetCameraScale = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.25f);
        // if shoot with seed, use balance for target camera scale
        float targetCameraScale = (TutorialMode.State == TutorialState.SHOT_SEED) ? Balance.CurrentBalance.TargetCameraScaleForSeed : basicTargetCameraScale;
        // much far easier than using GameCamera functionality
        float scaleSpeed = Mathf.Abs(targetCameraScale - currentCameraScale) / bullet.GetSimulatedShotTime();
        // The speeds are set so that the zoom and the move finish as the simulated shot ends. For
        // example, scale 20 to 30 over a 2 s shot gives scale speed 5, and a trail length of 40
        // gives a move speed of 10 × 40 / 2 = 200.
        float moveSpeed = 10f * bullet.GetSimulatedTrailLength() / bullet.GetSimulatedShotTime();
        GameCamera.Instance.Follow(bullet.gameObject, moveSpeed, 1f, scaleSpeed);
    }

    // show whole planet
    private void OnShotFinished(Bullet bullet)
    {
        // Following stops, and the sun goes back to its normal height and motion, before the
        // camera pulls back.
        GameCamera.Instance.StopFollowing();
        MoveSunToDefaultPositionAndRun();
        
        // The camera goes to the planet centre, polar (0, 0), at the full MaxCameraSize (lerp
        // factor 1). OnShowWholePlanetFinished continues once it arrives.
        Complex cameraPosition = Complex.FromPolar(0, 0);
        float cameraAngle = Map.Instance.PlayerTank.Position - GameCamera.Instance.GetUpAngle();
        float cameraScale = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 1.0f);
        GameCamera.Instance.SetCamera(cameraPosition, cameraAngle, cameraScale, 5, 5, 5, OnShowWholePlanetFinished);
    }
    
    // BFIT fade in
    private void OnShowWholePlanetFinished()
    {
        // The BFIT fade-in and the state change 0.1 s later run in parallel, as in StartTutorial;
        // TGLogo is disabled only at that moment.
        BFITLogo.RunFadeInAnimation(OnBFITFadeInFinished);
        int taskId = Scheduler.Instance.AddTask(0.1f, delegate() {
            ChangeTutorialState(TutorialState.BFIT);
            TGLogo.SetEnabled(false);
            BFITLogo.SetEnabled(true);
        });
    }
    
    // wait 1s
    private void OnBFITFadeInFinished()
    {
        int taskId = Scheduler.Instance.AddTask(1, delegate() {
            BFITLogo.RunFadeOutAnimation(delegate() {
                // This event ends the intro. BFITLogo is disabled after the check whether or not
                // the tutorial was paused.
                if (OnTutorialBeginFinish != null && !pauseTutorial)    // do not continue if tutorial was stopped
                    OnTutorialBeginFinish();
                BFITLogo.SetEnabled(false);
            });
        });
    }

    // scaling
    public void StartTutorialScale()
    {
        // The OK button is made visible and slides in from the right. Presses on it are accepted
        // only after the slide ends.
        SetOkButtonEnabled(true);
        RunOkButtonEnterAnimation();
        
        Help.SetText(TutorialText.HELP_SCALE);
        // The fingers appear only after the help text has faded in. SCALE is set last, so
        // NotifyScaleFinish has no effect until then.
        Help.FadeIn(delegate() {
            Finger.RunMoveUpAnimation();
            Finger.SetEnabled(true);
            // if in tutorial, second finger too
            if ((int)TutorialMode.State < (int)TutorialState.OPTIONS)
            {
                Finger2.RunMoveDownAnimation();
                Finger2.SetEnabled(true);
            }
            ChangeTutorialState(TutorialState.SCALE);
        });
    }
    
    public void NotifyScaleFinish()
    {
        // Two-finger input is switched off on every call. The fingers are hidden and the event
        // raised only in SCALE, and the state itself is left at SCALE here.
        UserInput.Instance.TwoFingerEnabled = false;
        if (TutorialMode.State == TutorialState.SCALE)
        {
            Finger.SetEnabled(false);
            Finger.StopMoveAnimaiton();
            // if in tutorial, second finger too
            if ((int)TutorialMode.State < (int)TutorialState.OPTIONS)
            {
                Finger2.SetEnabled(false);
                Finger2.StopMoveAnimaiton();
            }
            if (OnTutorialScaleFinish != null && !pauseTutorial)    // do not continue if tutorial was stopped
                OnTutorialScaleFinish();
        }
    }

    // drive
    public void StartTutorialMoveRight()
    {
        // Text and signpost are set up at once. The MOVE_RIGHT state, the signpost reveal and the
        // finger animation wait until the camera has moved between the tank and the signpost.
        Help.TextFadeIn(TutorialText.HELP_DRIVE_RIGHT, null);
        
        // With left set to false, the signpost is placed at the tank's angle minus 0.65 and is not
        // hidden.
        CreateSignpost(false);
        SetCameraDrivePostion(delegate() {
            ChangeTutorialState(TutorialState.MOVE_RIGHT);
            Signpost.ShowSignpost(false, delegate() {
                Signpost.RunScaleAnimation();
            });
            Finger.RunDriveRightAnimation();
            Finger.SetEnabled(true);
        });
    }

    public void NotifyMoveRightFinish()
    {
        ChangeTutorialState(TutorialState.MOVE_RIGHT_END);  // for preventing mulitiple finish called
        // The signpost is destroyed only after its hide animation, and the finish event waits for
        // the help text to fade out.
        Finger.StopDriveAnimation();
        Finger.SetEnabled(false);
        
        Signpost.StopScaleAnimation();
        Signpost.HideSignpost(false, delegate() {
                DestroySignpost();
            });
        
        Help.TextFadeOut(delegate() {
                if (OnTutorialMoveRightFinish != null && !pauseTutorial)    // do not continue if tutorial was stopped
                    OnTutorialMoveRightFinish();
            });
    }

    // shop
    public void StartTutorialShop()
    {
        Help.TextFadeIn(TutorialText.HELP_SHOP, null);
        
        // The bottom slider background is first aligned on Y with its top at the bottom of the
        // menu camera. It is then animated back to the local position saved before, over 1.5 s.
        GameObject shopSlider = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("BottomSlider/Background").gameObject;
	    Vector2 originalPosition = new Vector2(shopSlider.transform.localPosition.x, shopSlider.transform.localPosition.y);
        PositionHelper.AdjustElement(shopSlider, PositionHelper.Top, 
            MainMenuManager.Instance.MenuCamera, PositionHelper.Bottom, new Axis[] { Axis.Y });
        MainMenuManager.Instance.Menus["GameGui"].Elements["BottomSlider"].gameObject.SetActiveRecursively(true);
        // SHOP_START is set only after the slide. AfterTransition waits for that state before
        // calling NotifyShopOpen when the shop opens.
        TutorialElement.RunMoveElementAnimation(shopSlider, 1.5f, originalPosition, delegate() {
            Finger.ChangePosition(PositionHelper.Bottom, shopSlider, PositionHelper.Center, 180, Vector3.zero);
            Finger.RunTapAnimation();
            Finger.SetEnabled(enabled);
            ChangeTutorialState(TutorialState.SHOP_START);
        });
    }

    private void NotifyShopOpen()
    {
        // Reached from AfterTransition in SHOP_START. The top slider is deactivated while the shop
        // is open.
        Help.SetEnabled(false);    // use text fade out in next line
        SetOkButtonEnabled(false);
        Finger.SetEnabled(false);
        Finger.StopTapAnimation();
        
        MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].gameObject.SetActiveRecursively(false);
        
        // Once the claim text is in, the finger is moved over the shop's ButtonGold1 and SHOP_IN
        // is set.
        Help.TextFadeIn(TutorialText.HELP_CLAIM, delegate() {
            // position finger + animation
            GameObject firstBuyButton = ((MainMenuManager.Instance.Menus["Shop"].EventCallback as ShopMenu).Elements["ButtonGold1"]).gameObject;
            Finger.ChangePosition(PositionHelper.Top, firstBuyButton, PositionHelper.Center, 0, Vector3.zero);
            Finger.RunTapAnimation();
            Finger.SetEnabled(enabled);
            ChangeTutorialState(TutorialState.SHOP_IN);
        });
        Help.SetEnabled(true);
    }
    
    public void NotifyCurrencyBought()
    {
        // SHOP_STOP is set before the fade, so the next menu transition runs NotifyShopFinish.
        ChangeTutorialState(TutorialState.SHOP_STOP);
        Help.TextFadeOut(OnShopBuyFadeOutFinished);
    }

    private void OnShopBuyFadeOutFinished()
    {
        // position help bellow slider
        Help.TextFadeIn(TutorialText.HELP_CLAIM_ARMOR, 2.5f, 0.7f, null);
        // Finger's left-top is aligned on X and Y with the left of the top slider background. Its
        // tap animation keeps running until NotifyShopFinish stops it.
        GameObject shopSlider = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("TopSlider/Background").gameObject;
        PositionHelper.AdjustElement(Finger.gameObject, PositionHelper.LeftTop, shopSlider, PositionHelper.Left, new Axis[] { Axis.X, Axis.Y });
    }
    
    private void NotifyShopFinish()
    {                
        // All tank menu renderers are marked out of date, the finger and help are tidied away, and
        // the state moves to BUY_REFUEL before the finish event.
        TankMenu.NotifyAllMenusRendererNonActual();
        
        Finger.StopTapAnimation();
        Finger.SetEnabled(false);
        SetOkButtonEnabled(true);
        Help.HideText();
        
        ChangeTutorialState(TutorialState.BUY_REFUEL);

        if (OnTutorialShopFinish != null && !pauseTutorial)    // do not continue if tutorial was stopped
            OnTutorialShopFinish();        
    }

    // move left
    public void StartTutorialMoveLeft()
    {
        Help.TextFadeIn(TutorialText.HELP_DRIVE_LEFT, -2.5f, 0.95f, null);    // use fadeout in next line
        Help.SetEnabled(true);
        
        // While input is off, the finger taps at the refuel button and the sniper shot is charged.
        // NotifyRefuelFinish turns input back on.
        GameObject refuelButton = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("Refuel").gameObject;
        Finger.ChangePosition(PositionHelper.Bottom, refuelButton, PositionHelper.RightBottom, 135, Vector3.zero);
        Finger.RunTapAnimation();
        Finger.SetEnabled(enabled);
        UserInput.Instance.IsEnabled = false;
        CurrentPlayer.WeaponsTimer.ChargeWeapon(MoveType.SniperShot);
    }
    
    public void NotifyRefuelFinish()
    {
        Finger.StopTapAnimation();
        Finger.SetEnabled(false);
        Help.ChangeText(TutorialText.HELP_AFTER_REFUEL, null);
        
        // With left set to true, the signpost is placed at the tank's angle plus 0.65 and starts
        // hidden. ShowSignpost(true, ...) reveals it after the camera move, and MOVE_LEFT and
        // input come back last.
        CreateSignpost(true);
        SetCameraDrivePostion(delegate() {
            Signpost.ShowSignpost(true, delegate() {
                Signpost.RunScaleAnimation();
            });
            Finger.RunDriveLeftAnimation();
            Finger.SetEnabled(true);
            ChangeTutorialState(TutorialState.MOVE_LEFT);
            UserInput.Instance.IsEnabled = true;
        });
    }

    public void NotifyMoveLeftFinish()
    {
        ChangeTutorialState(TutorialState.MOVE_LEFT_END);   // for preventing multiple finish called
        Finger.StopDriveAnimation();
        Finger.SetEnabled(false);
        
        Signpost.StopScaleAnimation();
        Signpost.HideSignpost(true, delegate() {
                DestroySignpost();
            });
        
        Help.TextFadeOut(delegate() {
                if (OnTutorialMoveLeftFinish != null && !pauseTutorial)    // do not continue if tutorial was stopped
                    OnTutorialMoveLeftFinish();
            });        
    }

    // weapons
    public void StartTutorialWeapons()
    {
        Help.TextFadeIn(TutorialText.HELP_WEAPONS, null);
        
        // The weapons panel is hidden immediately, marked visible, then shown with an animation
        // that ends in OnWeaponsShow. Meanwhile only the fire controls respond.
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.HideImmediately();
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.SetVisible(true);
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.Show(OnWeaponsShow);
        
        GUIResponsiveness(false, true, false);
    }
    
    private void OnWeaponsShow()
    {
        // The finger points at TapToFireButton from its left, rotated 270 with offset (1, -1, 0).
        // ARM_BASE is set once it is in place.
        GameObject tapToArmButton = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("Weapons2/Top/TapToFireButton").gameObject;
        Finger.RunTapAnimation();
        Finger.ChangePosition(PositionHelper.RightBottom, tapToArmButton, PositionHelper.Left, 270, new Vector3(1,-1,0));
        Finger.SetEnabled(true);
        
        ChangeTutorialState(TutorialState.ARM_BASE);
    }
    
    // shot with basic weapon
    public void MakeShot(Shot shot)
    {
        // hide finger and arrow
        Finger.SetEnabled(false);
        Finger.StopAimAnimation();
        if (Arrow != null)
        {
            Arrow.SetEnabled(false);
            Arrow.StopArrowAnimation();
        }
        SoundManager.Instance.PlaySound("Shot");

        // The current tank fires with the shot's power and angle. The returned bullet drives the
        // camera through StartCameraFollowing.
        Bullet bullet = Map.Instance.CurrentTank.Shoot(shot.Power, shot.Angle, null);

        StartCameraFollowing(bullet);
        UserInput.Instance.IsEnabled = false;  // don't allow to make shot while crashing to tree
        
        // For the seed shot the weapons panel is hidden as well.
        if (TutorialMode.State == TutorialState.SHOT_SEED)
        {
            MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.Hide(null);
        }
    }
    
    public void NotifyHitTree(bool isDisintegrator)
    {
        // Any tree hit removes the arrow and counts. The step moves on only when the weapon
        // matches it: a base hit in SHOT_BASE_2, or a disintegrator hit in SHOT_DISINTEGRATOR,
        // each with one mode toggle before the disarm handler.
        DestroyArrow();
        treeHitCounter++;
        
        if (TutorialMode.State == TutorialState.SHOT_BASE_2 && !isDisintegrator)
        {
            MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.OnUserChangedMode();
		    NotifyBaseShotDisarmed();
        }
        
        if (TutorialMode.State == TutorialState.SHOT_DISINTEGRATOR && isDisintegrator)
        {
            MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.OnUserChangedMode();
		    NotifyDisintegratorShotDisarmed();
        }
    }
    
    public void NotifyMiss(bool isDisintegrator)
    {
        // In SHOT_BASE_2 a miss still completes the step if a tree was hit earlier. Otherwise the
        // hint is shown again; CheckText keeps the text and finger from restarting on repeated
        // misses, while the arrow animation reruns every time.
        if (TutorialMode.State == TutorialState.SHOT_BASE_2)
        {
            if (treeHitCounter > 0)     // hit the tree previously
            {
                MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.OnUserChangedMode();
		        NotifyBaseShotDisarmed();
            }
            else
            {
                if (!Help.CheckText(TutorialText.HELP_TREE_MISSED))
                {
                    Help.ChangeText(TutorialText.HELP_TREE_MISSED, null);
                    Finger.RunAimAnimation();
                    Finger.SetEnabled(true);
                }
                if (Arrow != null)
                {
                    Arrow.SetEnabled(true);
                    Arrow.RunArrowAnimation();
                }
            }
        }
        // In SHOT_DISINTEGRATOR a miss never completes the step; only the hint is shown.
        if (TutorialMode.State == TutorialState.SHOT_DISINTEGRATOR)
        {
            if (!Help.CheckText(TutorialText.HELP_TREE_MISSED))
            {
                Help.ChangeText(TutorialText.HELP_TREE_MISSED, null);
                Finger.RunAimAnimation();
                Finger.SetEnabled(true);
            }
            if (Arrow != null)
            {
                Arrow.SetEnabled(true);
                Arrow.RunArrowAnimation();
            }
        }
    }
    
    public void NotifyBaseShotArmed()
    {
        // The finger switches from tapping to aiming, and the arrow is created at height 3.7 over
        // the tree. SHOT_BASE_1 is then entered with every weapons control locked.
        Finger.SetEnabled(false);
        Finger.StopTapAnimation();
        
        Help.ChangeText(TutorialText.HELP_FIRE_1, null);

        Finger.RunAimAnimation();
        Finger.SetEnabled(true);

        CreateArrow(3.7f);
        Arrow.RunArrowAnimation();
        ChangeTutorialState(TutorialState.SHOT_BASE_1);
        
        GUIResponsiveness(false, false, false);        
    }
    
    public void NotifyBaseShot1Explosion(bool treeHit)
    {
        // A tree hit counts whatever the state, and the arrow is removed on every call.
        if (treeHit)                
            treeHitCounter++;
        
        DestroyArrow();
        
        if (TutorialMode.State == TutorialState.SHOT_BASE_1)
        {
            Finger.StopAimAnimation();
            Finger.SetEnabled(false);
            
            // The sniper shot is blocked until the server's current time plus TutorialRechargeTime
            // seconds; a value of 10, for example, ends the block 10 s from now.
            CurrentPlayer.WeaponsTimer.Block(MoveType.SniperShot, ServerTimer.Instance.Now.AddSeconds(Balance.CurrentBalance.TutorialRechargeTime),
                Balance.CurrentBalance.TutorialRechargeTime);
            MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.OnUserChangedMode();
            // The mode is toggled a second time when the first toggle left it on Aiming, so the
            // player sees a switch to another weapon.
            if (GameGui.Instance.CurrentMode == GameGui.Mode.Aiming)    // not reason to switch to disintegrator, simulate it
                MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.OnUserChangedMode();
            MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.Show(null);
            
            // After the wait text, the finger points at the fire button. ChangeWeaponButon is then
            // switched off again, overriding GUIResponsiveness, which had turned it on together
            // with fire. Last, WAIT_FOR_CHARGE is set.
            Help.ChangeText(TutorialText.HELP_WAIT_FOR_CHARGE, delegate() {
                GameObject tapToArmButton = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("Weapons2/Top/TapToFireButton").gameObject;
                Finger.RunTapAnimation();
                Finger.ChangePosition(PositionHelper.RightBottom, tapToArmButton, PositionHelper.Left, 270, new Vector3(1,-1,0));
                Finger.SetEnabled(true);
                
                GUIResponsiveness(false, true, false);
                MainMenuManager.Instance.Menus["GameGui"].Elements["ChangeWeaponButon"].ResponseForEvents = false;  // wait until base is ready with keeping decision control
                
                ChangeTutorialState(TutorialState.WAIT_FOR_CHARGE);
            });
        }
    }
    
    public void NotifyBaseShotCharged(bool changeMode)
    {
        // Acts only in WAIT_FOR_CHARGE, which is set inside the text callback of
        // NotifyBaseShot1Explosion; a call that comes earlier is ignored.
        if (TutorialMode.State == TutorialState.WAIT_FOR_CHARGE)
        {
            GUIResponsiveness(false, false, false);

            ChangeTutorialState(TutorialState.SHOT_BASE_2);

            // The arrow is at height 3.7 when no tree has been hit and 2.8 after a hit.
            // CreateArrow does nothing while an arrow still exists.
            if (treeHitCounter == 0)
                CreateArrow(3.7f);
            else
                CreateArrow(2.8f);

            Arrow.RunArrowAnimation();
            Arrow.SetEnabled(true);
            
            // switch decision to player
            if (changeMode)
            {
                // A 0.1 s delay lets the GUI finish its own switch first. Afterwards the mode is
                // toggled until it lands on Aiming.
                Scheduler.Instance.AddTask(0.1f, delegate() {      // for switching
                    MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.OnUserChangedMode();
                    if (GameGui.Instance.CurrentMode != GameGui.Mode.Aiming)
                        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.OnUserChangedMode();
                });
            }
            else if (GameGui.Instance.CurrentMode != GameGui.Mode.Aiming)
            {
                // Without changeMode, a single toggle is scheduled 0.1 s later, and only when the
                // mode is not already Aiming.
                Scheduler.Instance.AddTask(0.1f, delegate()
                {      
                    MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.OnUserChangedMode();
                });
            }
            SoundManager.Instance.PlaySound("WeaponArmed");
            Finger.SetEnabled(false);
            Finger.StopTapAnimation();
            Help.ChangeText(TutorialText.HELP_FIRE_2, null);

            Finger.RunAimAnimation();
            Finger.SetEnabled(true);
            
            // Input comes back on here after MakeShot turned it off.
            UserInput.Instance.IsEnabled = true;
        }
    }
    
    public void NotifyBaseShotDisarmed()
    {
        // Reached after a tree hit, or an accepted miss, in SHOT_BASE_2. Input stops, only the
        // weapon swipe responds, the disintegrator is charged and CHOOSE_DISINTEGRATOR is set; the
        // swipe finger waits for the new text.
        Finger.StopAimAnimation();
        Finger.SetEnabled(false);
        UserInput.Instance.IsEnabled = false;
        
        // show weapons, switch to choose disintwegrator            
        
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.Show(null);
        
        ChangeTutorialState(TutorialState.CHOOSE_DISINTEGRATOR);
        GUIResponsiveness(true, false, false);
        CurrentPlayer.WeaponsTimer.ChargeWeapon(MoveType.DisintegratorShot);
        
        Help.ChangeText(428, delegate() {
            Finger.RunSwipeAnimation();
            Finger.SetEnabled(true);
        });
    }
    
    public void NotifyWeaponChange(bool isSeedShot, bool isDisintegratorShot)
    {
        // Every weapon change cancels any pending swipe hint first. A seed choice in CHOOSE_SEED
        // leads to closing the info, and a disintegrator choice in CHOOSE_DISINTEGRATOR leads to
        // arming it. Any other change shows the special info text, unless that or the 428 text is
        // already up, and repeats the swipe hint after 2 s.
        Finger.SetEnabled(false);
        Finger.StopSwipeAnimaiton();
        Scheduler.Instance.CancelTask(swipeFingerTaskId);
        
        if (isSeedShot && TutorialMode.State == TutorialState.CHOOSE_SEED)
        {
            GUIResponsiveness(false, false, false);
            
            ChangeTutorialState(TutorialState.INFO_SEED);
            Help.ChangeText(TutorialText.HELP_SPECIAL_INFO_CLOSE, delegate() {
                GameObject closeInfo = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("Weapons2/TapToCloseButton").gameObject;
                Finger.RunTapAnimation();
                Finger.ChangePosition(PositionHelper.RightBottom, closeInfo, PositionHelper.Left, 270, new Vector3(1,-1,0));
                Finger.SetEnabled(true);
                
                // Once the finger is on it, only the info close button responds.
                GUIResponsiveness(false, false, true);
            });
        }
        else if (isDisintegratorShot && TutorialMode.State == TutorialState.CHOOSE_DISINTEGRATOR)
        {
            GUIResponsiveness(false, false, false);
            
            // ARM_DISINTEGRATOR is set at once, but the fire button responds only after the 0.5 s
            // task below.
            ChangeTutorialState(TutorialState.ARM_DISINTEGRATOR);
            Scheduler.Instance.AddTask(0.5f, delegate() {   // after info is closed
                GameObject tapToArmButton = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("Weapons2/Top/TapToFireButton").gameObject;
                Finger.ChangePosition(PositionHelper.RightBottom, tapToArmButton, PositionHelper.Left, 270, new Vector3(1,-1,0));
                Finger.RunTapAnimation();
                Finger.SetEnabled(true);
                GUIResponsiveness(false, true, false);
            });
        }
        else
        {
            if (!Help.CheckText(TutorialText.HELP_SPECIAL_INFO) && !Help.CheckText(428))   // details text was not diplayed
                Help.ChangeText(TutorialText.HELP_SPECIAL_INFO, null);
            swipeFingerTaskId = Scheduler.Instance.AddTask(2f, delegate() { // wait
                Finger.RunSwipeAnimation();
                Finger.SetEnabled(true);
            });
        }
    }
    
    public void NotifyDisintegratorShotArmed()
    {
        // The arrow height depends on the hits so far: exactly one hit gives 2.8, any other count
        // gives 1.6. Input comes on only when the fire text has changed.
        GUIResponsiveness(false, false, false);
        
        ChangeTutorialState(TutorialState.SHOT_DISINTEGRATOR);
        Finger.SetEnabled(false);
        Finger.StopTapAnimation();
        
        if (treeHitCounter == 1)
            CreateArrow(2.8f);  // close tree
        else
            CreateArrow(1.6f);   // far away
            
        Arrow.RunArrowAnimation();
        Arrow.SetEnabled(true);
        
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.Show(null);
    
        Help.ChangeText(TutorialText.HELP_FIRE_DISINTEGRATOR, delegate() {
            UserInput.Instance.IsEnabled = true;
        });
        Finger.RunAimAnimation();
        Finger.SetEnabled(true);
    }
    
    public void NotifyDisintegratorShotDisarmed()
    {      
        // Same pattern as NotifyBaseShotDisarmed for the seed: CHOOSE_SEED, swipe only, seed
        // charged. OnTutorialShotFinish fires after the seed help text.
        Finger.SetEnabled(false);
        Finger.StopTapAnimation();
        UserInput.Instance.IsEnabled = false;
        
        // show weapons
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.Show(null);
        
        ChangeTutorialState(TutorialState.CHOOSE_SEED);
        GUIResponsiveness(true, false, false);
        CurrentPlayer.WeaponsTimer.ChargeWeapon(MoveType.SeedShot);
        
        Help.ChangeText(TutorialText.HELP_SPECIAL_INFO_SEED, delegate() {
            Finger.RunSwipeAnimation();
            Finger.SetEnabled(true);
            
            // tell narrator
            if (OnTutorialShotFinish != null && !pauseTutorial)    // do not continue if tutorial was stopped
                OnTutorialShotFinish(); 
        });
    }
    
    public void NotifyWeaponInfoOpen()
    {
        // All weapons controls are locked while the text changes; afterwards only the info close
        // button responds.
        Finger.SetEnabled(false);
        
        GUIResponsiveness(false, false, false);

        Help.ChangeText(TutorialText.HELP_AFTER_WEAPON_INFO, delegate() {
            Finger.SetEnabled(true);
            GUIResponsiveness(false, false, true);
        });
    }
    
    public void NotifyWeaponInfoClose()
    {
        Finger.SetEnabled(false);
        
        // ARM_SEED is set immediately, before the text callback runs and leaves only the fire
        // controls active.
        Help.ChangeText(TutorialText.HELP_ARM_SEED, delegate() {
            GameObject tapToArmButton = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("Weapons2/Top/TapToFireButton").gameObject;
            Finger.ChangePosition(PositionHelper.RightBottom, tapToArmButton, PositionHelper.Left, 270, new Vector3(1,-1,0));
            Finger.SetEnabled(true);
            
            GUIResponsiveness(false, true, false);
        });
        
        ChangeTutorialState(TutorialState.ARM_SEED);
    }
    
    public void NotifySeedShotArmed()
    {
        // Same pattern as NotifyDisintegratorShotArmed, without an arrow. SHOT_SEED also makes
        // StartCameraFollowing use the seed zoom and OnExplosion return to the default camera.
        GUIResponsiveness(false, false, false);
        
        ChangeTutorialState(TutorialState.SHOT_SEED);
        Finger.SetEnabled(false);
        Finger.StopTapAnimation();
        
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.Show(null);
        Help.ChangeText(TutorialText.HELP_FIRE_SEED, delegate() {
            UserInput.Instance.IsEnabled = true;
        });
        Finger.RunAimAnimation();
        Finger.SetEnabled(true);
    }
    
    public void NotifySeedExplosion()
    {
        Finger.SetEnabled(false);
        Finger.StopAimAnimation();
        
        // zoom out camera
        Scheduler.Instance.AddTask(1, delegate() {  // wait after bullet is out
	        SetDefaultCameraPosition(null);
        });
        
        // show help
        Help.ChangeText(TutorialText.HELP_TUTORIAL_EXPLAIN, 2.5f, 0.7f, null);

        // show slider 
        GameObject optionsSlider = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("TopSlider/Background").gameObject;
	    // The top slider is treated like the shop slider: aligned on Y with its bottom at the
	    // camera's top, activated, made responsive and slid back to its saved position. The tap
	    // finger then points at it.
	    Vector2 originalPosition = new Vector2(optionsSlider.transform.localPosition.x, optionsSlider.transform.localPosition.y);
        PositionHelper.AdjustElement(optionsSlider, PositionHelper.Bottom, 
            MainMenuManager.Instance.MenuCamera, PositionHelper.Top, new Axis[] { Axis.Y });
        MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].gameObject.SetActiveRecursively(true);
        MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].ResponseForEvents = true;
        TutorialElement.RunMoveElementAnimation(optionsSlider, 1.5f, originalPosition, delegate() {
            Finger.ChangePosition(PositionHelper.LeftTop, optionsSlider, PositionHelper.Left, 0, new Vector3(1, -0, 0));
            Finger.RunTapAnimation();
            Finger.SetEnabled(true);
        });
        
        // Input stays off from here on. Once OPTIONS is set, Back no longer offers the skip
        // dialog, although the OK button still does until OPTIONS_IN.
        UserInput.Instance.IsEnabled = false;
        
        // tutorial finished, continue in narrator 
        ChangeTutorialState(TutorialState.OPTIONS);
    }
    
    public void NotifyOptionsOpen()
    {
        // Reached from AfterTransition in OPTIONS. Both fingers are hidden, and CanShowFinger is
        // cleared so that the pause path in ChangeTutorialState can't reveal Finger2 during the 3
        // s wait.
        Finger.StopAllAnimationsAndHide();
        Finger2.StopAllAnimationsAndHide();
        Finger2.SetEnabled(false);
        // don't show it although it's in waiting list for OPTIONS_IN (during tutorial pause)
        Finger2.CanShowFinger = false;
        
        HideAll();
        gameObject.SetActiveRecursively(false);

        // wait after slider is open and narrator had finished
        GameObject bottomSlider = MainMenuManager.Instance.Menus["GameGui"].transform.FindChild("BottomSlider/Background").gameObject;
        // Finger2 appears at the bottom slider after 3 s and CanShowFinger is set again, unless
        // NotifyOptionsClose cancels the task through optionsFingerId first.
        optionsFingerId = Scheduler.Instance.AddTask(3, delegate() {
            Finger2.ChangePosition(PositionHelper.Bottom, bottomSlider, PositionHelper.Center, 180, Vector3.zero);
            Finger2.RunTapAnimation();
            Finger2.gameObject.SetActiveRecursively(true);
            Finger2.SetEnabled(true);
            Finger2.CanShowFinger = true;
        });
        
        // The refuel button, both health bars and the weapons panel are hidden for the last part.
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Refuel.SetVisibleImmediately(false);
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().playerBars.SetVisible(false, null);
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().enemyBars.SetVisible(false, null);
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.SetVisible(false);
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.gameObject.SetActiveRecursively(false);
        
        UserInput.Instance.IsEnabled = false;
        
        // OPTIONS_IN makes the next AfterTransition call run NotifyOptionsClose.
        ChangeTutorialState(TutorialState.OPTIONS_IN);
    }
    
    public void NotifyOptionsClose()
    {
        // FINAL_SCREEN is set first. The pending Finger2 task is then cancelled, and the
        // FinalScreen menu is added and activated.
        ChangeTutorialState(TutorialState.FINAL_SCREEN);

        Scheduler.Instance.CancelTask(optionsFingerId);
        Finger2.StopTapAnimation();
        Finger2.gameObject.SetActiveRecursively(false);
        Finger2.SetEnabled(false);
        MainMenuManager.Instance.AddActiveMenu("FinalScreen");
        MainMenuManager.Instance.Menus["FinalScreen"].gameObject.SetActiveRecursively(true);
    }

    // utils

    // set camera on Tank position
    public void SetDefaultCameraPosition(ActionDelegate onFinish)
    {
        // Input is disabled on every call and never re-enabled here. The camera goes TankHeight
        // above the surface at the tank's angle, with scale 10% of the way from min to max; for
        // example, 10 and 50 give 14.
        UserInput.Instance.IsEnabled = false;
        Complex cameraPosition = Complex.FromPolar(Map.Instance.Planet.Radius + Balance.CurrentBalance.TankHeight, Map.Instance.PlayerTank.Position);
        float cameraAngle = Map.Instance.PlayerTank.Position - GameCamera.Instance.GetUpAngle();
        float cameraScale = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.1f);
        GameCamera.Instance.SetCamera(cameraPosition, cameraAngle, cameraScale, 5, 5, 5, onFinish);
    }
    
    // set camera between tank and tree
    public void SetCameraShootPosition(ActionDelegate onFinish)
    {
        // Uses whichever Tree FindObjectOfType returns first, with scale factor 0.45.
        Tree tree = (Tree)FindObjectOfType(typeof(Tree));
        SetCameraBetweenObjects(tree.Position, 0.45f, -Balance.CurrentBalance.TankHeight / 5, onFinish);    // move camera down when zoom down
    }
    
    public void SetCameraDrivePostion(ActionDelegate onFinish)
    {
        // Frames the tank and the signpost with a closer zoom (0.15), with the camera TankHeight
        // above the surface.
        SetCameraBetweenObjects(Signpost.Position, 0.15f, Balance.CurrentBalance.TankHeight, onFinish);
    }
    
    public void SetCameraBetweenObjects(float objectPosition, float scale, float heightOffset, ActionDelegate onFinish)
    {
        // set camera between
        float cameraPosition = 0;
        // Midpoint of two angles on the planet. When they differ by less than π the plain average
        // is used; otherwise π is added so the camera lands on the short arc. For example, tank
        // 0.2 and object 6.0 give (0.2 + 6.0) / 2 + π ≈ 6.24, which lies between 6.0 and 0.2
        // through 0.
        if (Mathf.Abs(Map.Instance.PlayerTank.Position- objectPosition) < Mathf.PI)
        {
            cameraPosition = (Map.Instance.PlayerTank.Position+  objectPosition) / 2;
        }
        else
        {
            cameraPosition = (Map.Instance.PlayerTank.Position + objectPosition) / 2 + Mathf.PI;
        }
        // The position is polar: planet radius plus heightOffset, at that angle. The view angle is
        // made relative to the camera's up angle.
        Complex demandPosition = Complex.FromPolar(Map.Instance.Planet.Radius + heightOffset, cameraPosition);
        float cameraAngle = cameraPosition - GameCamera.Instance.GetUpAngle();
        float cameraScale = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, scale);
        GameCamera.Instance.SetCamera(demandPosition, cameraAngle, cameraScale, 5, 5, 5, onFinish);
    }
    
    private void FitToResolution()
    {
        // All items share targetItemSize: the BFIT logo's size after it is scaled to a fraction of
        // the camera width based on 0.95 with aspect applied. The logos, the OK button and both
        // fingers are resized to it.
        Vector3 targetItemSize = PositionHelper.AdjustSizePerserveAspect(BFITLogo.gameObject, MenuCamera, Axis.X, 
                                     ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MenuCamera, 0.95f), new Axis[]{Axis.X, Axis.Y, Axis.Z});
        
        PositionHelper.AdjustElement(BFITLogo.gameObject, PositionHelper.Center, MainMenuManager.Instance.MenuCamera, 
                                     PositionHelper.Center, new Axis[] {Axis.X, Axis.Y});

        // Help gets the full width on X, and its top is placed at the bottom of GameGui's top
        // slider background.
        Vector3 helpSize = PositionHelper.AdjustSizePerserveAspect(Help.gameObject, MenuCamera, Axis.X, 1.0f, new Axis[] { Axis.X, Axis.Z });
        PositionHelper.AdjustElement(Help.gameObject, PositionHelper.Top, 
                                     Menus["GameGui"].transform.FindChild("TopSlider/Background").gameObject, PositionHelper.Bottom, 
                                     new Axis[] {Axis.X, Axis.Y});
        
        // The OK button goes below Help, right-aligned to the camera, then is lowered by a tenth
        // of its sprite's height, and its touch box is resized to the new width.
        PositionHelper.Resize(Elements["OkButton"].gameObject, targetItemSize, new Axis[] {Axis.X, Axis.Y});
        PositionHelper.AdjustElement(Elements["OkButton"].gameObject, PositionHelper.Top, Help.gameObject, PositionHelper.Bottom, new Axis [] { Axis.Y });
        PositionHelper.AdjustElement(Elements["OkButton"].gameObject, PositionHelper.Right, 
                                     MainMenuManager.Instance.MenuCamera, PositionHelper.Right, new Axis[] { Axis.X } );
        float offset = Elements["OkButton"].gameObject.GetComponent<tk2dSprite>().gameObject.renderer.bounds.size.y * 0.1f;
        Elements["OkButton"].transform.position = new Vector3(Elements["OkButton"].transform.position.x,
                                                              Elements["OkButton"].transform.position.y - offset,
                                                              Elements["OkButton"].transform.position.z);
        Elements["OkButton"].ResizeTouchBox(targetItemSize.x);

        // help and logos vertical pos
        Vector3 offsetBetweenButtonHelp = PositionHelper.GetAdjustElement(Help.gameObject, PositionHelper.Bottom, BFITLogo.gameObject, PositionHelper.Top, new Axis[] { Axis.Y} ) / 2;
        
        // offsetBetweenButtonHelp is half the Y shift that would put Help's bottom on BFITLogo's
        // top. Each side logo sits just above BFITLogo, then both move by minus that Y and by a
        // third of it sideways in opposite directions (TG +y/3, TM −y/3).
        PositionHelper.Resize(TGLogo.gameObject, targetItemSize, new Axis[] {Axis.X, Axis.Y});
        PositionHelper.AdjustElement(TGLogo.gameObject, PositionHelper.Right, 
                                     MainMenuManager.Instance.MenuCamera, PositionHelper.Right, new Axis[] { Axis.X } );
        PositionHelper.AdjustElement(TGLogo.gameObject, PositionHelper.Bottom, 
                                     BFITLogo.gameObject, PositionHelper.Top, new Axis[] { Axis.Y } );
        TGLogo.gameObject.transform.position -= new Vector3(-offsetBetweenButtonHelp.y / 3, offsetBetweenButtonHelp.y, 0);
        
        PositionHelper.Resize(TMLogo.gameObject, targetItemSize, new Axis[] {Axis.X, Axis.Y});
        PositionHelper.AdjustElement(TMLogo.gameObject, PositionHelper.Left, 
                                     MainMenuManager.Instance.MenuCamera, PositionHelper.Left, new Axis[] { Axis.X } );
        PositionHelper.AdjustElement(TMLogo.gameObject, PositionHelper.Bottom, 
                                     BFITLogo.gameObject, PositionHelper.Top, new Axis[] { Axis.Y } );
        TMLogo.gameObject.transform.position -= new Vector3(offsetBetweenButtonHelp.y / 3, offsetBetweenButtonHelp.y, 0);

        // finger
        PositionHelper.Resize(Finger.gameObject, targetItemSize, new Axis[] { Axis.X, Axis.Y });
        // Both fingers take the same size as the logos.
        PositionHelper.Resize(Finger2.gameObject, targetItemSize, new Axis[] { Axis.X, Axis.Y });
    }
    
    private void RunOkButtonEnterAnimation()
    {
        // The button's local position is saved, then the button is moved so its left edge meets
        // the camera's right edge and slid back over 1.2 s. Only at the end does it respond and
        // blockInput clear.
        Vector2 originalPosition = new Vector2(Elements["OkButton"].transform.localPosition.x, Elements["OkButton"].transform.localPosition.y);
        PositionHelper.AdjustElement(Elements["OkButton"].gameObject, PositionHelper.Left, 
            MainMenuManager.Instance.MenuCamera, PositionHelper.Right, new Axis[] { Axis.X });
        TutorialElement.RunMoveElementAnimation(Elements["OkButton"].gameObject, 1.2f, originalPosition, delegate() {
            Elements["OkButton"].ResponseForEvents = true;
            blockInput = false;
        });
    }
    
    private void SetOkButtonEnabled(bool enabled)
    {
        // Only the renderers of the button and its OkIcon child change; event response is set
        // separately.
        Elements["OkButton"].renderer.enabled = enabled;
        Elements["OkButton"].transform.FindChild("OkIcon").renderer.enabled = enabled;
    }
    
    private void MoveSunToDefaultPositionAndRun()
    {
        // The sun's height is reset to SunDefaultHeight, the sun is snapped there at its current
        // angle, and the environment is allowed to move it again.
        Map.Instance.Environment.Sun.Height = Map.Instance.Environment.SunDefaultHeight;
        Map.Instance.Environment.Sun.MoveToPositionImmediately(Map.Instance.Environment.Sun.Position, 
                                                               Map.Instance.Environment.Sun.Height);
        Map.Instance.Environment.MoveSun = true;
    }

    private void ProcessOkButton()
    {
        // The OK button offers the skip dialog until OPTIONS_IN; after that, presses are ignored.
        if ((int)TutorialMode.State < (int)TutorialState.OPTIONS_IN)
            ShowSkipTutorialDialog();
    }
    
    private void ShowSkipTutorialDialog()
    {   
        // Dialog button 0 skips the tutorial. The intro sound stops, everything is hidden, the
        // joystick is hidden and the state jumps to OPTIONS, which ChangeTutorialState accepts
        // from any earlier state. Then the WorldScene shows TopSlider. Button 1 does nothing here.
        MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[198], delegate (DialogWindow dialog, int button) {
            if (button == 0)
            {
                SoundManager.Instance.StopSound("Intro");
                Finger.StopAllAnimationsAndHide();
                Finger2.StopAllAnimationsAndHide();
                HideAll();
                gameObject.SetActiveRecursively(false);
                Joystick.Instance.Hide(false, false);
                // prevent tutorial freeze on HP/getting bullet
                ChangeTutorialState(TutorialState.OPTIONS);
                WorldScene scene = GameObject.Find("WorldScene").GetComponent<WorldScene>();
                scene.ShowMenu("TopSlider");
            }
        }, new int[] {0, 1});
    }

    private void HideAll()
    {
        // Disables help, all logos, the OK button renderers and Finger. Finger2 is disabled only
        // before OPTIONS, so its options hint survives.
        Help.SetEnabled(false);
        TGLogo.SetEnabled(false);
        TMLogo.SetEnabled(false);
        BFITLogo.SetEnabled(false);
        SetOkButtonEnabled(false);
        if ((int)TutorialMode.State < (int)TutorialState.OPTIONS)     // in final tutorial part, don't hide this controls
            Finger2.SetEnabled(false);
        Finger.SetEnabled(false);
    }

    // camera
    private void OnExplosion(Bullet bullet)
    {
        // One second after the explosion, the camera is set again. Before SHOT_SEED it returns to
        // the shooting view and, in SHOT_BASE_2 or SHOT_DISINTEGRATOR, turns input on when it
        // arrives. From SHOT_SEED on it returns to the default tank view, which leaves input off.
        GameCamera.Instance.StopFollowing();
        Scheduler.Instance.AddTask(1f, delegate() { //wait after explosion finish and camera zoom out
            if ((int)TutorialMode.State < (int)TutorialState.SHOT_SEED)
            SetCameraShootPosition(delegate() {
                if (TutorialMode.State == TutorialState.SHOT_BASE_2 || TutorialMode.State == TutorialState.SHOT_DISINTEGRATOR)
                    UserInput.Instance.IsEnabled = true;
            } );	// set camera again after explosiion, don't enable input until it's set
            else
            SetDefaultCameraPosition(null);	// set camera again after explosiion, don't enable input until it's set
        });
    }
    
    private void CreateSignpost(bool left)
    {
        // Left signposts sit at the tank's angle plus 0.65 and start hidden; right ones sit at
        // minus 0.65 and start visible. For example, a tank at 1.0 gives 1.65 or 0.35.
        float signpostOffset = 0;
        // initialize signpost
        if (left)
            signpostOffset = 0.65f;
        else
            signpostOffset = -0.65f;
            
        GameObject signpostRes = AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/TutorialSignpost");
        GameObject clone = Instantiate(signpostRes) as GameObject;
        // The clone replaces the Signpost reference and is parented to the Map.
        Signpost = clone.GetComponent<TutorialSignpost>();
        Signpost.Position = Map.Instance.PlayerTank.Position + signpostOffset;
        Signpost.transform.parent = Map.Instance.transform;
        Signpost.SetHidden(left);   // if signpost is on the left, hide it
    }
    
    private void DestroySignpost()
    {
        // Destroyed at once rather than at the end of the frame; it is called from the hide
        // animation's callback.
        DestroyImmediate(Signpost.gameObject);
    }
    
    private void CreateArrow(float height)
    {
        if ((FindObjectOfType(typeof(TutorialArrow)) as TutorialArrow) == null) // don't create arrow if already present (if shoot percentage is lower than 30, player will attempt 2. shot -> crash)
        {
            // The new arrow is placed over the first Tree found, at the given height, and parented
            // to the Map.
            GameObject arrowPrefb = AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/TutorialArrow");
            GameObject clone = Instantiate(arrowPrefb) as GameObject;
            Arrow = clone.GetComponent<TutorialArrow>();
            Tree tree = (Tree)FindObjectOfType(typeof(Tree));
            Arrow.MoveToPositionImmediately(tree.Position - 0.05f, height); // -0.05 to fit fine
            Arrow.transform.parent = Map.Instance.transform;
        }
    }
    
    private void DestroyArrow()
    {
        // Destroy removes the object only at the end of the frame, so Arrow still refers to it
        // until then.
        Destroy(Arrow.gameObject);
    }
    
    /// <summary>
    /// swipe controls weapon choosing, info controls the info close button, and fire controls both
    /// the fire button and the circular ChangeWeaponButon. Each call sets all of them; for example,
    /// (false, true, false) leaves only firing available.
    /// </summary>
    private void GUIResponsiveness(bool swipe, bool fire, bool info)
    {
        // weapons (not lock button)
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.WeaponChoose.ResponseForEvents = swipe;
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.TapToCloseButton.ResponseForEvents = info;
        MainMenuManager.Instance.Menus["GameGui"].transform.GetComponent<GameGui>().Weapons2.TapToFireButton.ResponseForEvents = fire;
        
        // circular weapons
        MainMenuManager.Instance.Menus["GameGui"].Elements["ChangeWeaponButon"].ResponseForEvents = fire;
    }
}
