/*
 * Drives the in-battle menu. Awake wires up the sibling window, weapon and text components and
 * creates one life-bar panel for each tank. LateUpdate then refreshes both panels every frame from
 * the map's two tanks. Menu events go first to the shared tank-menu handling, then to the weapon
 * panel, and a refuel request ends in BuyFuel. During transitions it toggles the sliders and moves
 * the options, shop and tutorial objects to layer 1 and back, while the Notify methods switch the
 * refuel button and the current tank's bars as a turn goes on.
 */
using System;
using UnityEngine;

public class GameGui : TankMenu
{
	public static GameGui Instance
	{
		get;
		private set;
	}

	public GameGuiWindows Windows
	{
		get;
		private set;
	}

	public GameGuiWeapons2 Weapons2
	{
		get;
		private set;
	}

	public GameGuiText Texts
	{
		get;
		private set;
	}

	public TankBars playerBars;
	public TankBars enemyBars;

    private Mode currentMode;

    /// <summary>
    /// Every assignment, even of the same value, refreshes the mode window, so Windows must already
    /// be set.
    /// </summary>
    public Mode CurrentMode
    {
        get
        {
            return currentMode;
        }
        set
        {
            currentMode = value;
            Windows.UpdateModeWindow();
        }
    }
	
	// Refuel
	public Refuel Refuel;

    /// <summary>
    /// Index of the Menu layer, cached in Awake and used to put moved objects back after a
    /// transition.
    /// </summary>
    private int layer;

	public TutorialFinger Finger
	{
		get;
		private set;
	}

	public void Awake()
	{
		base.Awake();

		Instance = this;

		Windows       = GetComponent<GameGuiWindows>();
        Weapons2      = GetComponent<GameGuiWeapons2>();
		Texts 	 	  = GetComponent<GameGuiText>();

		CreateTankBars();

        // Comes after the GetComponent calls because the setter calls Windows.UpdateModeWindow.
        CurrentMode = Mode.Moving;

        layer = LayerMask.NameToLayer("Menu");
		Finger = transform.FindChild("Finger").GetComponent<TutorialFinger>();
	}

	public void LateUpdate()
	{
		// Both panels are refreshed each frame from the map's tanks, so Map.Instance must exist
		// while this menu is active.
		playerBars.UpdateForTank(Map.Instance.PlayerTank);
		enemyBars.UpdateForTank(Map.Instance.EnemyTank);

		enemyBars.transform.position -= new Vector3(0, 0, 0.3f);
	}

	public void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void OnMenuEvent (MenuElement element, MenuEvent evt)
	{
		ProcessTankMenuEvent(element, evt);

		Weapons2.ProcessEvent(element, evt);

		// Refuel runs only for a Special event with value 2 on the element named RefuelButton,
		// after the shared handlers have already seen the event.
		if(element.name == "RefuelButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
            BuyFuel();
		}
	}

	public override void OnUncaughtEvent (MenuEvent evt)
	{
		// Back has no action in battle; it only plays the error sound.
		if(evt.Type == MenuEventType.Back)
		{
            SoundManager.Instance.PlaySound("Error");
		}
	}

	/*
	 * Setups the menu, moves sliders and fits to screen resolution
	 */
    public override void Initialize()
    {
        Weapons2.Initialize();
        FitToResolution();
        SetSlidersEnabled(true, true);
        Weapons2.Initialize();
    }

	public override void OnLoad ()
	{
		base.OnLoad ();

		SetSlidersEnabled(true, true);
		FillPlayerInfo();

        // A transition can leave the options menu on layer 1, so loading returns it to the Menu
        // layer.
        SetLayerRecursively(GameObject.Find("OptionsMenu"), layer);
	}
	
	public override void OnUnload ()
	{
		base.OnUnload ();
		SetSlidersEnabled(false, false);
	}

	public override void AfterTranslation (Language language)
	{
		base.AfterTranslation (language);

		Weapons2.Refresh();
        // SendMessage reaches every component on this GameObject that has an UpdateModeWindow
        // method, not only Windows.
        SendMessage("UpdateModeWindow");
        TouchMenuManager settingsMenu = MainMenuManager.Instance.GetMenuFromActiveMenusList(1);
        if (settingsMenu != null)
        {
            settingsMenu.Translate(true);
        }
    }

    
    public override void BeforeRenderMenuAsDestination (bool upDirection)
    {
        // While this menu renders as a transition destination, these objects sit on layer 1;
        // AfterRenderMenuAsDestination returns them to the cached Menu layer.
        SetLayerRecursively(GameObject.Find("OptionsMenu"), 1);
        SetLayerRecursively(GameObject.Find("Shop"), 1);

        if (TutorialMode.IsTutorial && GameObject.Find("TutorialMenu") != null)
            SetLayerRecursively(GameObject.Find("TutorialMenu"), 1);
        else if (TutorialMode.IsTutorial && GameObject.Find("AnotherFinger") != null)
            SetLayerRecursively(GameObject.Find("AnotherFinger"), 1);
        // Only one of the two slider flags is set during the transition, chosen by direction;
        // AfterRenderMenuAsSource sets both again.
        if (upDirection)
            SetSlidersEnabled(false, true);
        else
            SetSlidersEnabled(true, false);
    }

    public override void BeforeRenderMenuAsSource(bool upDirection)
    {
        if (upDirection)
            SetSlidersEnabled(false, true);
        else
            SetSlidersEnabled(true, false);
    }

    public override void AfterRenderMenuAsSource (bool upDirection)
    {
        SetSlidersEnabled(true, true);
    }
    
    public override void AfterRenderMenuAsDestination (bool upDirection)
    {
        SetLayerRecursively(GameObject.Find("OptionsMenu"), layer);
        SetLayerRecursively(GameObject.Find("Shop"), layer);

        if (TutorialMode.IsTutorial && GameObject.Find("TutorialMenu") != null)
            SetLayerRecursively(GameObject.Find("TutorialMenu"), layer);
        else if (TutorialMode.IsTutorial && GameObject.Find("AnotherFinger") != null)
            SetLayerRecursively(GameObject.Find("AnotherFinger"), layer);
    }
	public override void AfterTransition (bool isDestination)
	{
        // In the tutorial, arriving here activates the tutorial menu and passes it the same
        // AfterTransition call.
        if (TutorialMode.IsTutorial && isDestination)
        {
            MainMenuManager.Instance.AddActiveMenu("TutorialMenu");
            MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback.AfterTransition(isDestination);
        }

        // The finger is hidden on every transition and shown again only on arrival in Moving mode
        // during the player's turn.
        Finger.HideTapToArmFinger();

        if (isDestination && currentMode == Mode.Moving && Map.Instance.CurrentTank == Map.Instance.PlayerTank)
        {
            Finger.ShowTapToArmFinger();
        }
	}

	public void SetSliders(bool top, bool bottom)
	{
        SetSlidersInputEnabled(top, bottom);
	}

	public void NotifyTankStartDriving()
	{
		if(Map.Instance.CurrentTank == Map.Instance.PlayerTank)
			playerBars.NotifyTankStartDriving();
		else
			enemyBars.NotifyTankStartDriving();
	}
	
	public void NotifyTrankStopDriving()
	{
		if(Map.Instance.CurrentTank == Map.Instance.PlayerTank)
			playerBars.NotifyTrankStopDriving();
		else
			enemyBars.NotifyTrankStopDriving();
	}
	
	public void NotifyShotStarted()
	{
		// The refuel button ignores input from the start of a shot until NotifyShotCanceled or
		// NotifyStopTargeting turns it back on.
		Elements["RefuelButton"].ResponseForEvents = false;
	}

	public void NotifyShotCanceled()
	{
		Elements["RefuelButton"].ResponseForEvents = true;
		FillPlayerInfo();
	}


	public void NotifyStartTargeting()
	{
		Elements["RefuelButton"].ResponseForEvents = false;
        if (Map.Instance.CurrentTank == Map.Instance.PlayerTank)
            playerBars.SetVisible(false, null);
        else
            enemyBars.SetVisible(false, null);
	}

	public void NotifyStopTargeting()
	{
		// In the tutorial the early return leaves the refuel button unresponsive and the bars
		// hidden.
		if(TutorialMode.IsTutorial)
		{
			return;
		}

		Elements["RefuelButton"].ResponseForEvents = true;
        if (Map.Instance.CurrentTank == Map.Instance.PlayerTank)
            playerBars.SetVisible(true, null);
        else
            enemyBars.SetVisible(true, null);
	}

	public void InitializeGuiAfterMapCreation()
	{
	}

	public void FillInfo()
	{
		FillPlayerInfo();
	}

	public static void SetLayerRecursively(GameObject go, int layerNumber)
	{
		// Passing true includes inactive children, and the list also holds go's own Transform, so
		// go itself changes layer too; go must not be null.
		foreach(Transform trans in go.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = layerNumber;
		}
	}

	public enum Mode
	{
		Aiming,
		Moving,
	}

	private void CreateTankBars()
	{
		// Both panels come from the same prefab; only the names and, for the player's panel, the
		// local position are set afterwards.
		playerBars = ((GameObject)Instantiate(AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/TankBars"))).GetComponent<TankBars>();
		enemyBars = ((GameObject)Instantiate(AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/TankBars"))).GetComponent<TankBars>();

		playerBars.transform.parent = transform;
		enemyBars.transform.parent  = transform;

        playerBars.LifeBar.SetPlayerName(CurrentPlayer.Name);
        // Outside the tutorial the enemy name goes through hideNotAllowedCharacters before it is
        // shown; in the tutorial no enemy name is set here.
        if(!TutorialMode.IsTutorial)
            enemyBars.LifeBar.SetPlayerName(InputFieldValidation.Instance.hideNotAllowedCharacters(GameManager.CurrentEnemy.Name));
	   
		playerBars.transform.localPosition = Vector3.zero;
	}

	void FitToResolution()
	{
        // The menu camera is centred on this menu only while the layout is measured, and its saved
        // position is restored at the end.
        Vector3 menuCameraPosition = MenuCamera.transform.position;
		PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, this.gameObject, PositionHelper.Center, new Axis[2] { Axis.X, Axis.Y });

		// The returned slider position is used further down to size the tutorial finger.
		Vector3 startSliderPosition = FitSlidersToResolution();
		EmplaceSliders(true);
		Weapons2.FitToResolution();
		Texts.FitToResolution();
		Windows.FitToResolution();

		// Finger fit
		PositionHelper.Resize(Finger.gameObject, startSliderPosition, new Axis[2] { Axis.X, Axis.Y });
		Finger.SetEnabled(false);
        MenuCamera.transform.position = menuCameraPosition;
	}

    private void BuyFuel()
    {
        // The check allows equality: with 100 cash and a price of 100 the purchase goes ahead and
        // leaves 0.
        if (GameManager.CurrentPlayerCash >= Balance.CurrentEconomicBalance.FuelBuy)
        {
            SoundManager.Instance.PlaySound("Transaction");

            // Input stays off until SetFuel calls back; UserInput then returns to its saved state,
            // while MainManager.EnableInput is simply set to true.
            bool prevInput = UserInput.Instance.IsEnabled;
            UserInput.Instance.IsEnabled = false;
            MainManager.EnableInput = false;

            GameManager.NotifyBuyFuel();

            // Both arguments are the initial fuel plus the tank's modifier, for example 100 + 20 =
            // 120.
            Map.Instance.PlayerTank.SetFuel(Balance.CurrentBalance.InitialTankFuel + Map.Instance.PlayerTank.FuelModifier, Balance.CurrentBalance.InitialTankFuel + Map.Instance.PlayerTank.FuelModifier, tank =>
            {
                UserInput.Instance.IsEnabled = prevInput;
                MainManager.EnableInput = true;

                ((Elements["Refuel"] as Refuel)).SetVisible(false, null);
                // In the tutorial the price is taken from the player's cash directly; otherwise it
                // is subtracted from the amount queued for synchronization.
                if (TutorialMode.IsTutorial)
                {
                    CurrentPlayer.Cash -= Balance.CurrentEconomicBalance.FuelBuy;
                }
                else
                {
                    GameManager.DataToSynchronize.CashToSynchronize -= Balance.CurrentEconomicBalance.FuelBuy;
                }
                FillPlayerInfo();

                if (TutorialMode.IsTutorial && TutorialMode.State == TutorialState.BUY_REFUEL)
                {
                    (MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).NotifyRefuelFinish();
                }
            });
        }
        else if (!TutorialMode.IsTutorial)
        {
            // If cash is short outside the tutorial, the error sound plays and a dialog opens; its
            // button 0 shows the world scene's BottomSlider menu. In the tutorial a short balance
            // does nothing.
            SoundManager.Instance.PlaySound("Error");
            ShowDialog(LanguageManager.Instance.Text[135], (dialog, button) =>
            {
                if (button == 0)
                {
                    WorldScene scene = GameObject.Find("WorldScene").GetComponent<WorldScene>();
                    scene.ShowMenu("BottomSlider");
                }
            }, new int[] { 0, 1 });
        }
    }
}
