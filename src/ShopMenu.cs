using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// the controller for the shop.
/// </summary>
public class ShopMenu: TankMenu
{
    /// <summary>
    /// the margin between the rectangles, relative to the camera width
    /// </summary>
    private const float MARGIN_BETWEEN_RECTANGLES = 0.02f;

    /// <summary>
    /// how many buttons stay visible from the bottom during the tutorial
    /// </summary>
    private const float VISIBLE_BUTTONS_FROM_BOTTOM = 2.5f;

    private Color colorGreen;
    private Color colorBlue;
    private Color colorRed;
    private Color colorOrange;

    /// <summary>
    /// the tank currently shown in the tank swipe
    /// </summary>
    private TankType currentTank;

    /// <summary>
    /// the planet currently shown in the planet swipe
    /// </summary>
    private PlanetType currentPlanet;

    private bool blockInput;

    /// <summary>
    /// the original scale of the bonus buttons
    /// </summary>
    private Vector3 scaleFactor;

    private GameObject[] tankStatistics;
    private int tankArmor;
    private int tankPower;
    private int tankFuel;
    private int i;

    /// <summary>
    /// if set, the experience of the current round is added to the player's experience
    /// </summary>
    public static bool experienceNotCurrent;

    /// <summary>
    /// the singleton instance of the shop menu
    /// </summary>
    public static ShopMenu Instance {
        get;
        private set;
    }
	
    /// <summary>
    /// the number of tanks (for the current version)
    /// </summary>
	public int TanksNumber = 10;

    public void Awake()
    {
        base.Awake();
        // The most recently awakened shop becomes the static instance.
        Instance = this;
    }

    public void OnDestroy()
    {
        base.OnDestroy();
    }
	
	public override void Initialize()
	{
		base.Initialize();
		// Window must be set before FitToResolution, which lays it out.
		Window = Elements["ScrollWindow"] as ScrollableWindow;
		colorGreen = new Color(101.0f / 255.0f, 209.0f / 255.0f, 9.0f / 255.0f);
		colorBlue = new Color(68.0f / 255.0f, 204.0f / 255.0f, 238.0f / 255.0f);
		colorRed = new Color(3.0f, 1.0f / 255.0f, 34.0f / 255.0f);
		colorOrange = new Color(1.0f, 153.0f / 255.0f, 0.0f);
		FitToResolution();
		SetSlidersEnabled(false, true);
		// Prices are requested up front so the store price texts can be filled when the shop is
		// shown.
		ShopHelper.Instance.RetrievePrices();
	}

	/** a flag to determine if this menu should have greater priority than gui.
	 * this is only required when getting back from tank selection screen */
	private static bool moveToTank = false;

    /**
     * called when the shop is opened.
     * getting back from the tank screen shows the tanks immediately,
     * otherwise the shop starts at the beginning.
     * */
	public override void OnLoad()
	{
		base.OnLoad();

		// moveToTank is a static one-shot flag. It is cleared after use so that the next plain
		// open starts at the beginning again.
		if(!moveToTank)
			MoveScrollableWindowToBegin();
		else
		{
			MoveScrollableWindowToMaximum();
			moveToTank = false; // reset flag
		}


		// The stat bars must be collected before UpdateTankInfo, otherwise setTankLevel leaves
		// them unchanged.
		initTankStatistics();
		currentTank = GetChoosenTankType();
		UpdateTankInfo();
		UpdatePlanetInfo();
    }
	
    /// <summary>
    /// a method to set the priority flag.
    /// </summary>
	public static void MoveToTank() {
		moveToTank = true;
	}

	public override void OnUnload()
	{
		base.OnUnload();
	}
	
    /// <summary>
    /// a shop listener to react on the gui interaction.
    /// </summary>
    /// <param name="element">the gui element acted upon</param>
    /// <param name="evt">the event itself</param>
	public override void OnMenuEvent (MenuElement element, MenuEvent evt)
	{
		// The tutorial purchase of the first pack is handled before the tutorial gate below, so it
		// is credited even while other shop input is still ignored.
		if (TutorialMode.IsTutorial && TutorialMode.State == TutorialState.SHOP_IN && evt.Type == MenuEventType.Special &&
            evt.SpecialValue == 2 && element.name.Equals("ButtonGold1"))
		{
			OnTutorialCurrencyBought ();
		}
		
		// Before SHOP_IN the shop ignores everything, including the shared tank menu handling.
		if (TutorialMode.IsTutorial && (int)TutorialMode.State < (int)TutorialState.SHOP_IN)
			return;

        ProcessTankMenuEvent (element, evt);

		
		// Tutorial stages before GREY_GOOLIATOR_AVALIABLE get only the shared tank menu handling,
		// not the shop's own buttons and swipes.
		if (blockInput || (TutorialMode.IsTutorial && (int)TutorialMode.State < (int)TutorialState.GREY_GOOLIATOR_AVALIABLE))
			return;

		// A swipe reports SpecialValue 1 when it settles, and the chosen element is read again at
		// that point. Buttons below react to SpecialValue 2.
		if (element.name == "TanksSwipe" && evt.Type == MenuEventType.Special && evt.SpecialValue == 1)
		{
			currentTank = GetChoosenTankType ();
			UpdateTankInfo ();
		}
		
		if (element.name == "PlanetsSwipe" && evt.Type == MenuEventType.Special && evt.SpecialValue == 1)
		{
			currentPlanet = GetChoosenPlanetType ();
			UpdatePlanetInfo ();
		}
		
		
		if (evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			if (element.name.StartsWith("ButtonGold"))
			{
				// Button names are "ButtonGold" plus a 1-based number, and ShopHelper arrays are
				// 0-based, so "ButtonGold3" buys pack id 2.
				int id = Convert.ToInt32(element.name.Substring("ButtonGold".Length)) - 1;
				ShopHelper.Instance.BuyGold(id, OnCurrencyBought);
			}
			
			if (element.name == "InviteButton")
				OnInviteButton ();

			if (element.name == "LikeButton")
				OnLikeButton();
			
			if (element.name == "RateButton")
				OnRateButton ();
			
			if (element.name == "MoreButton")
				OnMoreButton ();

			if (element.name == "NextTank") 
			{
				// The lock icon is hidden while the swipe moves. UpdateTankInfo sets it again for
				// the new tank once the swipe settles.
				hideLockIcon();
				(Elements["TanksSwipe"] as SwipeChoose2).MoveToNextObject(null);
			}

			if (element.name == "PreviousTank")
			{
				hideLockIcon();
				(Elements["TanksSwipe"] as SwipeChoose2).MoveToPreviousObject(null);
			}

			if (element.name == "TankChooser" || element.name == "TankInfo")
			{				
				OnTank();
			}

			if (element.name == "NextPlanet")
				(Elements["PlanetsSwipe"] as SwipeChoose2).MoveToNextObject(null);

			if (element.name == "PreviousPlanet")
				(Elements["PlanetsSwipe"] as SwipeChoose2).MoveToPreviousObject(null);
				
			if (element.name == "PlanetChooser" || element.name == "PlanetInfo")
				OnPlanet ();
		}
	}
	
	public override void OnUncaughtEvent(MenuEvent evt)
	{
		// While loading, Back is ignored. Otherwise it closes the bottom slider.
		if (Loading.Instance.IsEnabled)
			return;
		
		if (evt.Type == MenuEventType.Back)
		{
            CloseSlider("BottomSlider");
		}
	}

	public override void BeforeRenderMenuAsDestination (bool upDirection)
	{
		if (!IsLikeAvaliable ())
		{
			// Hidden bonus buttons are shrunk to zero and stop receiving events rather than being
			// deactivated, so the layout still finds them.
			Elements["LikeButton"].gameObject.transform.localScale = Vector3.zero;
            Elements["LikeButton"].ResponseForEvents = false;
		}
		else
		{
			Elements["LikeButton"].gameObject.transform.localScale = scaleFactor;
            Elements["LikeButton"].ResponseForEvents = true;
		}
		
		if (!IsRateAvaliable ())
		{
			Elements["RateButton"].gameObject.transform.localScale = Vector3.zero;
            Elements["RateButton"].ResponseForEvents = false;
		}
		else
		{
			Elements["RateButton"].gameObject.transform.localScale = scaleFactor;
            Elements["RateButton"].ResponseForEvents = true;
		}
		
		if (GameGui.Instance != null)
        {
			// The game HUD's refuel and weapon controls are hidden while the shop transition
			// renders and shown again once it ends.
			GameGui.Instance.Refuel.gameObject.SetActiveRecursively(false);
			GameGui.Instance.Weapons2.WeaponComponent.gameObject.SetActiveRecursively(false);
		}
		
		// Texts are translated first so that SetShopElementsState finds fresh "[X]" templates.
		// Layout and scroll bounds follow because they depend on text and slider sizes.
		Translate();
		
		FitBookmarksToResolution();
		SetShopElementsState();
		FitSlidersToResolution();
		Window.EmplaceElements();
		RecalculateScrollBounds (Window);
		Window.MoveToPositionImmediately(Window.Minimum);
	}

	public override void AfterRenderMenuAsDestination (bool upDirection)
	{
		if (GameGui.Instance != null)
        {
			GameGui.Instance.Refuel.gameObject.SetActiveRecursively(true);
			GameGui.Instance.Weapons2.WeaponComponent.gameObject.SetActiveRecursively(true);
		}
	}

	public override void BeforeRenderMenuAsSource (bool upDirection)
	{
		if (GameGui.Instance != null)
        {
			GameGui.Instance.Refuel.gameObject.SetActiveRecursively(false);
			GameGui.Instance.Weapons2.WeaponComponent.gameObject.SetActiveRecursively(false);
		}
	}

	public override void AfterRenderMenuAsSource (bool upDirection)
	{
		if (GameGui.Instance != null)
        {
			GameGui.Instance.Refuel.gameObject.SetActiveRecursively(true);
			GameGui.Instance.Weapons2.WeaponComponent.gameObject.SetActiveRecursively(true);
		}
	}

	public override void AfterTranslation(Language language)
	{
		// Changed text lengths require the bookmarks and window to be laid out again.
		RefreshTankMenu();
		FitBookmarksToResolution();
		SetShopElementsState();
		Window.EmplaceElements();
	}
	
    /// <summary>
    /// a method to translate the elements.
    /// </summary>
	public void TranslateTexts()
	{
		Translate();
	}

    /// <summary>
    /// a method to fit the gui elements into the screen.
    /// tank and gold elements should fit properly (moved aside if required).
    /// </summary>
	private void FitBookmarksToResolution()
	{
		Vector3 size = FitBackgroundWithButtons(transform.FindChild("ScrollWindow/Root/PremiumGold/ResizableMenuWindow").gameObject, "PremiumGold");
		FitBackgroundWithButtons(transform.FindChild("ScrollWindow/Root/FreeGold/ResizableMenuWindow").gameObject, "FreeGold");
		FitBackgroundWithButtons(transform.FindChild("ScrollWindow/Root/Tanks/ResizableMenuWindow").gameObject, "Tanks");
		FitBackgroundWithButtons(transform.FindChild("ScrollWindow/Root/Planets/ResizableMenuWindow").gameObject, "Planets");
		Window.ResizeTouchBox(size.x);
	}
	
	public void FitToResolution()
	{
		// The camera position is saved so the layout pass below leaves the menu camera where it
		// was.
		Vector3 pos = MenuCamera.transform.position;
		PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, gameObject, PositionHelper.Center, Axis.X, Axis.Y);
		// The width of the PremiumGold background sizes every touch box, so all backgrounds are
		// expected to share that width.
		Vector3 size = FitBackgroundWithButtons(transform.FindChild("ScrollWindow/Root/PremiumGold/ResizableMenuWindow").gameObject, "PremiumGold");
		FitBackgroundWithButtons(transform.FindChild("ScrollWindow/Root/FreeGold/ResizableMenuWindow").gameObject, "FreeGold");
		FitBackgroundWithButtons(transform.FindChild("ScrollWindow/Root/Tanks/ResizableMenuWindow").gameObject, "Tanks");
		FitBackgroundWithButtons(transform.FindChild("ScrollWindow/Root/Planets/ResizableMenuWindow").gameObject, "Planets");
		Elements["NextTank"].ResizeTouchBox(size.x);
		Elements["PreviousTank"].ResizeTouchBox(size.x);
		Elements["NextPlanet"].ResizeTouchBox(size.x);
		Elements["PreviousPlanet"].ResizeTouchBox(size.x);
		Elements["TankRenderRectangle"].ResizeTouchBox(size.x);
		Elements["PlanetRenderRectangle"].ResizeTouchBox(size.x);
		// The swipe touch boxes are built from the render planes' bounds and kept at full size.
		Elements["TanksSwipe"].GenerateTouchbox(((SwipeChoose2)(Elements["TanksSwipe"])).RenderPlane.renderer.bounds);
		Elements["TanksSwipe"].ResizeTouchBox(1.0f);
		Elements["PlanetsSwipe"].GenerateTouchbox(((SwipeChoose2)(Elements["PlanetsSwipe"])).RenderPlane.renderer.bounds);
		Elements["PlanetsSwipe"].ResizeTouchBox(1.0f);
		
		Window.ResizeTouchBox(size.x);
		Window.EmplaceElements();
		
		// Sliders are fitted and placed before the scroll bounds are computed, because the bounds
		// are measured from the slider backgrounds.
		FitSlidersToResolution();
		EmplaceSliders(false);
		RecalculateScrollBounds (Window);
		Window.MoveToPositionImmediately(Window.Minimum);
		MenuCamera.transform.position = pos;

		// The Rate button's scale is read here while it still has its authored size.
		// BeforeRenderMenuAsDestination later shrinks hidden bonus buttons to zero and restores
		// them with this value.
		scaleFactor = Elements["RateButton"].gameObject.transform.localScale;
	}

    /** a method to check if the rate for app bonus is avaliable. */
    public bool IsRateAvaliable()
    {
		if (OfflineMode.IsOffline)
			return true;
		
		return !CurrentPlayer.Bonus.WasBonusAwarded(TankBonus.Type.RateGame);
	}
	
    /// <summary>
    /// a method to reload the shop elements.
    /// </summary>
	public void ReloadMenu()
	{
		FitBookmarksToResolution();
		SetShopElementsState();
		Window.EmplaceElements();
	}
	
    /// <summary>
    /// a method to reset the swipe menus to the first tank and the first planet.
    /// </summary>
	public void ResetShopSwipesState()
	{
		currentTank = TankType.Tank1;
		currentPlanet = PlanetType.Planet1;
		(Elements["TanksSwipe"] as SwipeChoose2).SetChoosenElementImmediately(Elements["TanksSwipe"].transform.FindChild("Tank1").gameObject);
		(Elements["PlanetsSwipe"] as SwipeChoose2).SetChoosenElementImmediately(Elements["PlanetsSwipe"].transform.FindChild("Planet1").gameObject);
	}

    /// <summary>
    /// a method to hid the icon on the selected tank.
    /// </summary>
	private void hideLockIcon()
	{
		tk2dSprite lockSprite = Elements["TankInfo"].transform.FindChild("LockIcon").GetComponent<tk2dSprite>();
		lockSprite.renderer.enabled = false;
	}

    /// <summary>
    /// initialize the tank stats.
    /// </summary>
	private void initTankStatistics()
	{
		// Three bars of six segments each: indices 0 to 5 are Life, 6 to 11 Fuel and 12 to 17
		// Power, loaded from children named level0 to level5.
		tankStatistics = new GameObject[18];
		for(i = 0; i < 6; i++)
		{
			tankStatistics[i] = transform.FindChild("ScrollWindow/Root/Tanks/TankChooser/StatsBar/Life/level" + i).gameObject;
			tankStatistics[i + 6] = transform.FindChild("ScrollWindow/Root/Tanks/TankChooser/StatsBar/Fuel/level" + i).gameObject;
			tankStatistics[i + 12] = transform.FindChild("ScrollWindow/Root/Tanks/TankChooser/StatsBar/Power/level" + i).gameObject;
		}
	}

    /// <summary>
    /// set the tank stats to the new levels.
    /// </summary>
    /// <param name="life">life level</param>
    /// <param name="fuel">fuel level</param>
    /// <param name="power">power level</param>
	private void setTankLevel(int life, int fuel, int power)
	{
		// The bars exist only after OnLoad has run initTankStatistics. Before that, updating the
		// stats is skipped.
		if(tankStatistics == null)
			return;
		
		for(i = 0; i < 6; i++)
		{
			// A level segment is lit when its index is at most the stat value. A value of 2 lights
			// segments 0 to 2, a negative value lights none, and 5 or more lights all six. The
			// armor value drives the Life bar.
			tankStatistics[i].active = i <= life;
			tankStatistics[i + 6].active = i <= fuel;
			tankStatistics[i + 12].active = i <= power;
		}
	}

    /// <summary>
    ///  a method to check if the like bonus is avaliable
    /// </summary>
    /// <returns>if like avaliable</returns>
	private bool IsLikeAvaliable()
	{
		if (OfflineMode.IsOffline)
			return true;

		return !CurrentPlayer.Bonus.WasBonusAwarded(TankBonus.Type.LikeGame);
	}
	
	/// <summary>
    /// a method to remove an element from gui.
    /// </summary>
    /// <param name="name">element to remove name</param>
	private void RemoveElement(string name)
	{
		Elements[name].gameObject.transform.localScale = Vector3.zero;
		Elements[name].ResponseForEvents = false;
		// The menu is laid out again so the remaining elements close the gap left by the
		// zero-scaled one.
		ReloadMenu();
	}
	
	/// <summary>
    /// a method to fit the all buttons into the screen, and adapt the window accordingly.
    /// </summary>
    /// <param name="background">the object to the background</param>
    /// <param name="backgroundName">the name of the object</param>
    /// <returns>the size of the background</returns>
	private Vector3 FitBackgroundWithButtons(GameObject background, string backgroundName)
	{
		// The gap is relative to camera width: a 10-unit-wide camera gives a 0.2-unit margin.
		float margin = MARGIN_BETWEEN_RECTANGLES * PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x;
		Vector3 size = PositionHelper.AdjustSizePerserveAspect(background.transform.FindChild("Background").gameObject, MenuCamera, Axis.X, ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MenuCamera,0.92f), Axis.X, Axis.Y);
		VerticalButtonsWindow verticalButtonsWindow = background.GetComponent<VerticalButtonsWindow>();
		verticalButtonsWindow.ResizeByFactor(size, Axis.X, Axis.Y);
		verticalButtonsWindow.PositionTitleAndButtons();

		// fit the touchbox to the background.
		Vector3 nSize = PositionHelper.GetSize(background.transform.FindChild("Background").gameObject);
		Elements[backgroundName].TouchBoxX = 0.0f;
		Elements[backgroundName].TouchBoxY = background.transform.FindChild("Background").gameObject.transform.localPosition.y;
		// Adding the margin to the height makes neighbouring touch boxes cover the gap between
		// rectangles.
		Elements[backgroundName].TouchBoxHeight = nSize.y + margin;
		
		return size;
	}
	
	/// <summary>
    /// a method to recalculate the scroll bounds.
    /// </summary>
    /// <param name="window">the scroll window</param>
	private void RecalculateScrollBounds(ScrollableWindow window)
	{
		Vector3 margin = new Vector3(0.0f, MARGIN_BETWEEN_RECTANGLES * PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x, 0.0f);
		float visibleFromBottom = 0.0f;
		// Before SHOP_IN the window cannot be scrolled, and its minimum is lowered by 2.5 bottom
		// slider heights. With a slider height of 1 and a margin of 0.2, the minimum lies 2.7
		// units below the slider's bottom edge.
		if (TutorialMode.IsTutorial && TutorialMode.State < TutorialState.SHOP_IN)
		{
			visibleFromBottom = VISIBLE_BUTTONS_FROM_BOTTOM;
			window.ResponseForEvents = false;
		}
		else
		{
			visibleFromBottom = 0.0f;
			window.ResponseForEvents = true;
		}
		
 		window.SetMinimumAndMaximumWithPosition((PositionHelper.GetPosition(Elements["BottomSlider"].transform.FindChild("Background").gameObject, PositionHelper.Bottom) - margin - Vector3.up * PositionHelper.GetSize(Elements["BottomSlider"].transform.FindChild("Background").gameObject).y * visibleFromBottom),
												(PositionHelper.GetPosition(Elements["TopSlider"].transform.FindChild("Background").gameObject, PositionHelper.Bottom) + 1.5f * margin));
		// The allowed overscroll is half the camera height, expressed as a fraction of the window
		// length. A camera height of 8 and a length of 20 give 0.2.
		window.MaxPositionOutOfRange = 0.5f * PositionHelper.GetSize(MenuCamera).y / window.Length;
	}
	
	/// <summary>
    /// a method to get the amount of gold of a goldpack
    /// </summary>
    /// <param name="id">the id of the goldpack</param>
    /// <returns>the amount of gold</returns>
	private int GetGoldPackAmount(int id)
	{
		return ShopHelper.GPAmounts[id];
	}
	
	/// <summary>
    /// a method to get the bonus gold of a goldpack
    /// </summary>
    /// <param name="id">the id of the goldpack</param>
    /// <returns>the amount of bonus gold</returns>
    private int GetGoldPackBonus(int id)
    {
        return ShopHelper.GPBonuses[id];
    }
	
	/// <summary>
    /// a method to get the price of a goldpack
    /// </summary>
    /// <param name="id">the id of the goldpack</param>
    /// <returns>the price of gold</returns>
	private string GetGoldPackPrice(int id)
	{
		string szReturn = string.Empty;
		// Dollar prices are prefixed and all other currencies suffixed, as in "$ 1.99" versus
		// "1.99" followed by the currency sign.
		if (ShopHelper.Currency.Equals("$"))
		{
			szReturn = ShopHelper.Currency + " " + ShopHelper.GPPrices[id];
		}
		else
		{
			szReturn = ShopHelper.GPPrices[id] + " " + ShopHelper.Currency;
		}

		return szReturn; 
	}
	
	/// <summary>
    /// a method to set the state of the elements.
    /// this is both when in tutorial and nope.
    /// sets the prices and other details.
    /// </summary>
	private void SetShopElementsState()
	{
		ShopHelper.Instance.UpdateGoldAmounts ();
		// set buy buttons
		for (int i = 0; i < 5; i++)
		{
			// During SHOP_START the first pack shows a fixed text in place of its price.
			if (TutorialMode.IsTutorial && TutorialMode.State == TutorialState.SHOP_START && i == 0)
				SetTexts(Elements["ButtonGold" + (i + 1)].gameObject,
			        	 Elements["ButtonGold" + (i + 1)].gameObject.transform.FindChild("Text").GetComponent<tk2dTextMesh>().text.Replace("[X]", string.Empty + GetGoldPackAmount(i)), 
			         	LanguageManager.Instance.Text[216]);
			else
				SetTexts(Elements["ButtonGold" + (i + 1)].gameObject, 
			         	Elements["ButtonGold" + (i + 1)].gameObject.transform.FindChild("Text").GetComponent<tk2dTextMesh>().text.Replace("[X]", string.Empty + GetGoldPackAmount(i)), 
			         	GetGoldPackPrice(i));
			// Buttons 2 to 4 show the bonus of the previous index: ButtonGold3 (i = 2) uses
			// GPBonuses[1]. Button 5 gets a fixed text instead of a bonus.
			if (i >= 1 && i <= 3) {
				Elements["ButtonGold" + (i + 1)].gameObject.transform.FindChild("FreeText").GetComponent<tk2dTextMesh>().text = Elements["ButtonGold" + (i + 1)].gameObject.transform.FindChild("FreeText").GetComponent<tk2dTextMesh>().text.Replace("[X]", string.Empty + GetGoldPackBonus (i - 1));
				Elements["ButtonGold" + (i + 1)].gameObject.transform.FindChild("FreeText").GetComponent<tk2dTextMesh>().Commit();
			}
			if (i == 4) {
				Elements["ButtonGold" + (i + 1)].gameObject.transform.FindChild("FreeText").GetComponent<tk2dTextMesh>().text = LanguageManager.Instance.Text[313];
				Elements["ButtonGold" + (i + 1)].gameObject.transform.FindChild("FreeText").GetComponent<tk2dTextMesh>().Commit();
			}
		}
		SetTexts(Elements["InviteButton"].gameObject,
		         LanguageManager.Instance.Text[44].Replace("[X]", string.Empty + Balance.CurrentEconomicBalance.GoldForInvite),
		         LanguageManager.Instance.Text[109]);
		
		if (IsRateAvaliable())
		{
            SetTexts(Elements["RateButton"].gameObject,
			         LanguageManager.Instance.Text[45].Replace("[X]", string.Empty + Balance.CurrentEconomicBalance.GoldForRate),
			         LanguageManager.Instance.Text[110]);
		}

		if (IsLikeAvaliable ())
		{
			SetTexts(Elements["LikeButton"].gameObject,
			         LanguageManager.Instance.Text[45].Replace("[X]", string.Empty + Balance.CurrentEconomicBalance.GoldForLike),
			         LanguageManager.Instance.Text[111]);
		}

        SetTexts(Elements["MoreButton"].gameObject,
		         LanguageManager.Instance.Text[46].Replace("[X]", string.Empty + Balance.CurrentEconomicBalance.GoldForInvite),
		         LanguageManager.Instance.Text[112]);
		
		UpdateTankInfo ();
		UpdatePlanetInfo ();
	}
	
	/// <summary>
    /// a method used to set the texts of an element.
    /// NOTE: the element has already childs titled 'Text' and 'TextBig'.
    /// </summary>
    /// <param name="go">the given element</param>
    /// <param name="text">first text</param>
    /// <param name="textBig">second text</param>
	private void SetTexts(GameObject go, string text, string textBig)
	{
		go.transform.FindChild("Text").GetComponent<tk2dTextMesh>().text = text;
		go.transform.FindChild("Text").GetComponent<tk2dTextMesh>().Commit();
		go.transform.FindChild("TextBig").GetComponent<tk2dTextMesh>().text = textBig;
		go.transform.FindChild("TextBig").GetComponent<tk2dTextMesh>().Commit();
	}
	
	/// <summary>
    /// a method to do the stuff whenever the player clicks 'invite' button.
    /// </summary>
	private void OnInviteButton()
	{
		if (OfflineMode.IsOffline)
		{
			OpenFacebookWindow ();
		}
		else
		{
			// Friends are loaded again only when they were never synchronized or a refresh is
			// flagged.
			if (Lobby.wasFacebookFriendsSynchronized && !SFSAPIData.ShouldRefreshFacebookFriendList)
			{
				OpenFacebookWindow ();
			}
			else
			{
				Loading.Instance.Show(TankLoading.FacebookSynchronize, 2, string.Empty);
				// The handler is subscribed before the request is sent and removes itself on the
				// first response, so each request is answered once.
				SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate += OnFacebookFriendsLoaded;
				SFSAPISocialRequestsAndResponses.FacebookLoadFriends ();
			}
		}
	}
	
	/// <summary>
    /// a method set as the responder when facebook friends are loaded.
    /// </summary>
	private void OnFacebookFriendsLoaded(bool success, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode errorCode, string message)
	{
		// The list counts as synchronized even when loading failed, so a later tap opens the
		// window without loading again.
		Lobby.wasFacebookFriendsSynchronized = true;
		SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate -= OnFacebookFriendsLoaded;
		Loading.Instance.Hide(TankLoading.FacebookSynchronize);
		if (success)
		{
			OpenFacebookWindow ();
		}
		else if (errorCode == SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.FACEBOOK_INVALID_LOGIN)
		{
			ShowInfoDialog (LanguageManager.Instance.Text[120]);
		}
	}
	
	/// <summary>
    /// a method to open (and initialize) the facebook friend window.
    /// </summary>
	private void OpenFacebookWindow()
	{
		List< TankFacebookFriend> friends = new List< TankFacebookFriend>(SFSAPIData.FacebookFriendList.Count);
		foreach (SFSAPIFacebookFriend friend in SFSAPIData.FacebookFriendList.Values)
		{
			// Friends whose FBID already has an entry in FBIDtoUUID are not counted. The window
			// opens only if others remain, or always when offline.
			if(!SFSAPIData.FBIDtoUUID.ContainsKey(friend.FBID))
				friends.Add(new TankFacebookFriend(friend));
		}
				
		if (friends.Count > 0 || OfflineMode.IsOffline)
		{
			TransitionManager.ChangeMenu("FacebookMenu");
		}
		else
		{
			if (SFSAPIFacebookInternal.IsInvalidUserLogged)
			{
				ShowInfoDialog (LanguageManager.Instance.Text[120]);
			}
			else
			{
				ShowInfoDialog (LanguageManager.Instance.Text[166]);
			}
		}
	}
	
	/// <summary>
    /// a method to retrieve gold from clicking 'like' button.
    /// </summary>
	private void OnLikeButton()
	{
		Application.OpenURL("http://m.facebook.com/garravel?v=feed");
		
		// The reward is granted and the bonus marked before the sync, then both are undone if the
		// sync fails. Offline nothing is marked and the button is only hidden.
		CurrentPlayer.Cash += Balance.CurrentEconomicBalance.GoldForLike;

		if (OfflineMode.IsOffline)
			RemoveElement("LikeButton");
		else
		{
			CurrentPlayer.Bonus.MarkTBonusAsAwarded(TankBonus.Type.LikeGame);
			CurrentPlayer.Synchronize((bool successed, SFSAPIExtensionResponses.ExtensionResponseErrorCode obj) => {
					if (successed)
					{
						FillPlayerInfo();
						RemoveElement("LikeButton");
					}
					else
					{
						CurrentPlayer.Cash -= Balance.CurrentEconomicBalance.GoldForLike;
						CurrentPlayer.Bonus.UnmarkTBonus(TankBonus.Type.LikeGame);
					}
			});
		}
	}

    /// <summary>
    /// a method to retrieve gold from clicking 'rate game' button.
    /// </summary>
    public void OnRateButton ()
    {
        string url;
		url = "market://details?id=com.ralvavex.battlefriendsintanks";
        Debug.Log("ShopMenu RateGame address=" + url);

        Application.OpenURL(url);
		
		CurrentPlayer.Cash += Balance.CurrentEconomicBalance.GoldForRate;
		
		if (OfflineMode.IsOffline)
		{
            RemoveElement("RateButton");
		}
		else
		{
			CurrentPlayer.Bonus.MarkTBonusAsAwarded(TankBonus.Type.RateGame);
			CurrentPlayer.Synchronize((bool successed, SFSAPIExtensionResponses.ExtensionResponseErrorCode obj) => {
					if (successed)
					{
						// The rate handler is public and can run while another menu is on top. The
						// player info is then refreshed through GameGui instead.
						if( MainMenuManager.Instance.TopMenuName == "Shop")
							FillPlayerInfo();
						else
							GameGui.Instance.RefreshTankMenu();
						RemoveElement("RateButton");
					}
					else
					{
						CurrentPlayer.Cash -= Balance.CurrentEconomicBalance.GoldForRate;
						CurrentPlayer.Bonus.UnmarkTBonus(TankBonus.Type.RateGame);
					}
			});
		}
	}
	
	/// <summary>
    /// a method to open the tapjoy offerwall
    /// </summary>
    private void OnMoreButton()
    {
		TapjoyPlugin.ShowOffers();
    }
	
	/// <summary>
    /// a method to do the stuff whenever we try to change the tank.	
    /// </summary>
	private void OnTank()
	{
		switch (CheckTankStatus())
		{
		case ShopHelper.TankShopStatus.ACTIVE :
			SoundManager.Instance.PlaySound("Error");
			MainMenuManager.Instance.ShowDialog (LanguageManager.Instance.Text[129], (DialogWindow dialog, int button) => {
					// nothing
			}, new int[]{2});
			break;
		case ShopHelper.TankShopStatus.AVALIABLE :
			SoundManager.Instance.PlaySound("Button");
			ChangeTank ();
			break;
		case ShopHelper.TankShopStatus.BFAS :
			SoundManager.Instance.PlaySound("Button");
			Application.OpenURL("market://details?id=com.ralvavex.warshipslive");
		    break;
		case ShopHelper.TankShopStatus.PREMIUM :
			SoundManager.Instance.PlaySound("Button");
			Application.OpenURL("market://details?id=com.ralvavex.battlefriendsintankshd");
			break;
		case ShopHelper.TankShopStatus.COSTGOLD :
			if (CurrentPlayer.Cash >= GetTankPrice())
			{
				SoundManager.Instance.PlaySound("Button");
				// The tank and price are captured before the asynchronous sync. If the player
				// swipes while it is pending, the callback still grants or rolls back the tank
				// that was actually paid for.
				TankType boughtTank = currentTank;
				int boughtPrice = GetTankPrice();
				CurrentPlayer.Cash -= boughtPrice;
				CurrentPlayer.VirtualGoods.MarkTankAsBought(boughtTank);
				CurrentPlayer.Synchronize((bool successed, SFSAPIExtensionResponses.ExtensionResponseErrorCode obj) => {
						if (successed)
						{
							SoundManager.Instance.PlaySound("Transaction");
							FillPlayerInfo();
							TankType shownTank = currentTank;
							// ChangeTank works on currentTank, so the bought tank is swapped in
							// for the call. The tank being shown is then put back, so the swipe
							// and its info stay on the element in view.
							currentTank = boughtTank;
							ChangeTank ();
							currentTank = shownTank;
							UpdateTankInfo();
						}
						else
						{
							// Rollback of the optimistic deduction when the sync fails: the gold
							// is returned and the tank unmarked, so local state matches the server
							// again.
							CurrentPlayer.Cash += boughtPrice;
							CurrentPlayer.VirtualGoods.UnmarkTank(boughtTank);
							UpdateTankInfo();
						}
				});
			}
			else
			{
				SoundManager.Instance.PlaySound("Error");
				MainMenuManager.Instance.ShowDialog (LanguageManager.Instance.Text[125], (DialogWindow dialog, int button) => {
					// Button 0 scrolls back to the window minimum, the position the shop is reset
					// to when it is shown.
					if (button == 0)
						Window.MoveToPosition (Window.Minimum, null);
				}, new int[]{0,1});
			}
			break;
		case ShopHelper.TankShopStatus.COSTSTORE :
			SoundManager.Instance.PlaySound("Button");
			ShopHelper.Instance.BuyItem(GetTankPriceId(), delegate(ShopPurchaseStatus status, int count, string price, int productIndex){
					if (status == ShopPurchaseStatus.Purchased)
					{
						// MATindex must equal what GetTankPriceId returns for the same tank.
						// GPPrices and the tracking price array hold the five gold packs first and
						// the store tanks at 5, 6 and 7. Only Tank5, Tank7 and Tank11 reach this
						// branch, so the final else covers Tank11.
						int MATindex = 0;
						string tankName = string.Empty;
                        if (currentTank == TankType.Tank5)
                        {
							MATindex = 5;
							tankName = "PEACE_MAKER";
						}
                        else if (currentTank == TankType.Tank7)
                        {
							MATindex = 6;
							tankName = "FIERY_DEVIL";
						}
                        else
                        {
							MATindex = 7;
							tankName = "BIG_BRAIN";
						}



						FillPlayerInfo();
						CurrentPlayer.VirtualGoods.MarkTankAsBought(currentTank);
						ChangeTank ();


						//----------MOBILE APP TRACKER START
						if (ShopHelper.Currency.Equals("€")){
							// A decimal comma in the store price string is turned into a point
							// before parsing. Other currencies report the balance price, converted
							// from cents, as USD.
							MobileAppTrackerScipt.trackActionMAT("BUY_TANK_" + tankName , false, double.Parse(ShopHelper.GPPrices[MATindex].Replace(",",".")), "EUR");
						}else{
							double[] currentPrice = new double[] { Balance.CurrentEconomicBalance.GoldPack1Price/100f, Balance.CurrentEconomicBalance.GoldPack2Price/100f,Balance.CurrentEconomicBalance.GoldPack3Price/100f, Balance.CurrentEconomicBalance.GoldPack4Price/100f, Balance.CurrentEconomicBalance.GoldPack5Price/100f, Balance.CurrentEconomicBalance.Tank5ToUnlock/100f, Balance.CurrentEconomicBalance.Tank7ToUnlock/100f, Balance.CurrentEconomicBalance.Tank11ToUnlock/100f };
							MobileAppTrackerScipt.trackActionMAT("BUY_TANK_" + tankName  , false, currentPrice[MATindex], "USD");
						}
						//----------MOBILE APP TRACKER END
						

						if (SceneManager.Instance.CurrentSceneName != "WorldScene")
						{
							ShowSetMailDialog();
						}
					}
					else if (status == ShopPurchaseStatus.Failed)
					{
						MainMenuManager.Instance.ShowInfoDialog (LanguageManager.Instance.Text[413]);
					}
			});
			break;
		case ShopHelper.TankShopStatus.NEEDRANK :
			SoundManager.Instance.PlaySound("Error");
			string text = LanguageManager.Instance.Text[122].Replace("[RANK]", GetRankName(GetNeededRankToUnlock()));
			MainMenuManager.Instance.ShowDialog (text,
			   (DialogWindow dialog, int button) => {
					//nothing
				}, new int[]{2});
			break;
		}
	}
	
	/// <summary>
    /// a method to do when we change a tank
    /// </summary>
	private void ChangeTank()
	{
		if (!OfflineMode.IsOffline)
		{
			// Online, the chosen tank is stored and synced. In WorldScene the change is also kept
			// under "ChangePlayerTank", and offline that is the only record.
			CurrentPlayer.ChoosenTank = currentTank;
			CurrentPlayer.Synchronize(null);
			UpdateTankInfo();			
		}
		
		if (SceneManager.Instance.CurrentSceneName == "WorldScene")
		{
			MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[425],
			 	(DialogWindow dialog, int button) => {
					//nothing
				}, new int[]{2});
			UserPlayerPrefs.SetUserInt("ChangePlayerTank", (int)currentTank);
		}
	}
	
	/// <summary>
    /// a method to do when we try do change planets.
    /// </summary>
	private void OnPlanet()
	{
		switch (CheckPlanetStatus())
		{
		case ShopHelper.PlanetShopStatus.ACTIVE :
			SoundManager.Instance.PlaySound("Error");
			MainMenuManager.Instance.ShowDialog (LanguageManager.Instance.Text[130], (DialogWindow dialog, int button) => {
					// nothing
			}, new int[]{2});
			break;
		case ShopHelper.PlanetShopStatus.COMMINGSOON :
			SoundManager.Instance.PlaySound("Button");
			MainMenuManager.Instance.ShowDialog (LanguageManager.Instance.Text[131], (DialogWindow dialog, int button) => {
					//nothing
				}, new int[]{2});			
			break;
		}
	}
	
	/// <summary>
    /// a method to check current planet status.
    /// disabled planets are not implemented now.
    /// </summary>
	private ShopHelper.PlanetShopStatus CheckPlanetStatus()
	{
		// Only the first planet is playable. Every other planet reports COMMINGSOON.
		if (currentPlanet == PlanetType.Planet1)
			return ShopHelper.PlanetShopStatus.ACTIVE;
		
		return ShopHelper.PlanetShopStatus.COMMINGSOON;
	}

	/// <summary>
    /// a method to check the current tank status.
    /// checks local tank (as to reset the choosen tank after coming from garage) for game,
    /// checks the store tank for the tanks.
    /// NOTE: this implementation checks the tanks every time, cause the tanks could get variously bought.
    /// store flow:
    /// 1. check active
    /// 2. check if bought
    ///     if user has the tank, he is ok
    /// 3. check the rank unlock
    /// 4. check if this is the pro graphics
    /// 5. check if this is the bfas graphics
    ///     if the game is installed, then we should mark this as bought, since this actually restored the tank.
    /// 6. check if store tank (tank which can be bought from store)
    /// 7. try unlock with gold.
    /// </summary>
    private ShopHelper.TankShopStatus CheckTankStatus()
	{
		// Offline outside WorldScene every tank reports ACTIVE and cannot be changed. In
		// WorldScene only the tank the map's player is using is ACTIVE.
		if (OfflineMode.IsOffline)
		{
			if (SceneManager.Instance.CurrentSceneName != "WorldScene")
				return ShopHelper.TankShopStatus.ACTIVE;
			else
			{
				if(currentTank == Map.Instance.PlayerTank.TankId)
					return ShopHelper.TankShopStatus.ACTIVE;
				else
					return ShopHelper.TankShopStatus.AVALIABLE;
			}
		}
		
		// The order of checks decides the status. Chosen wins over bought, bought wins over rank,
		// and rank is checked before the special premium, other-game, store and gold tanks.
		if (currentTank == CurrentPlayer.ChoosenTank)
			return ShopHelper.TankShopStatus.ACTIVE;
		if (CurrentPlayer.VirtualGoods.IsTankBought(currentTank))
			return ShopHelper.TankShopStatus.AVALIABLE;
		if (!CheckRankStatus())
			return ShopHelper.TankShopStatus.NEEDRANK;
		
		if (currentTank == TankType.Tank15)
		{
			return ShopHelper.TankShopStatus.PREMIUM;
		}
		
		if (currentTank == TankType.Tank2)
		{
			// This has a side effect. CheckTankStatus also runs from UpdateTankInfo, so merely
			// showing Tank2 while that game is installed marks the tank as bought and syncs it.
			if (InstalledGames.IsGameInstalled ("battlefriends_at_sea"))
			{
				CurrentPlayer.VirtualGoods.MarkTankAsBought (currentTank);
				CurrentPlayer.Synchronize (null);
				return ShopHelper.TankShopStatus.AVALIABLE;
			}
			return ShopHelper.TankShopStatus.BFAS;
		}

		if (currentTank == TankType.Tank5 || currentTank == TankType.Tank7  || currentTank == TankType.Tank11)
		{
			return ShopHelper.TankShopStatus.COSTSTORE;
		}

		return ShopHelper.TankShopStatus.COSTGOLD;
	}
	
	/// <summary>
    /// a method checking the rank for a tank.
    /// </summary>
    /// <returns>if player can unlock a tank</returns>
	private bool CheckRankStatus()
	{		
		if (currentTank == TankType.Tank3 || currentTank == TankType.Tank8 || currentTank == TankType.Tank13 || currentTank == TankType.Tank14)
		{
			if (GetPlayerRank() < GetNeededRankToUnlock())
				return false;
		}
		
		return true;
	}
	
	/// <summary>
    /// a method to get the player rank to be able to unlock the tank.
    /// </summary>
    private int GetPlayerRank()
    {
		// A rank of 9 meets the highest requirement in GetNeededRankToUnlockNew, so offline no
		// tank is rank-locked.
		if (OfflineMode.IsOffline)
			return 9;

        if (experienceNotCurrent)
        {
            // When the flag is set, the rank is computed as if the current round's experience were
            // already credited.
            return GameHelper.GetRank(CurrentPlayer.Experience + Balance.CurrentEconomicBalance.ExperiencePerRound);
        }
        
        return GameHelper.GetRank(CurrentPlayer.Experience);
	}

    /// <summary>
    /// method to get the needed rank to unlock the tanks in the old rank system
    /// </summary>
    private int GetNeededRankToUnlockOld()
    {
        if (currentTank == TankType.Tank3)
            return 2;
        else if (currentTank == TankType.Tank8)
            return 4;
        else if (currentTank == TankType.Tank13)
            return 6;
        else if (currentTank == TankType.Tank14)
            return 8;

        return 0;
    }
	
	/// <summary>
    /// method to get the needed rank to unlock the tanks.
    /// </summary>
	private int GetNeededRankToUnlockNew()
	{
		if (currentTank == TankType.Tank3)
			return 3;
		else if (currentTank == TankType.Tank8)
			return 5;
		else if (currentTank == TankType.Tank13)
			return 7;
		else if (currentTank == TankType.Tank14)
			return 9;
		
		return 0;
	}

    /// <summary>
    /// a method to get the rank to unlock the given tank.
    /// </summary>
    /// <returns>the old rank if the account reached it in the old rank system, otherwise the new rank</returns>
    private int GetNeededRankToUnlock()
    {
        // checking if the level is created in the old system and already reaches the old rank.
        if (CurrentPlayer.LevelOld > 0 && GetNeededRankToUnlockOld() <= CurrentPlayer.LevelOld)
            return GetNeededRankToUnlockOld();
        
        return GetNeededRankToUnlockNew();
	}
	
	/// <summary>
    /// a method to get the tank price.
    /// matches tanks 3, 8, 13, 14.
    /// </summary>
    /// <returns>the price of the tank if the player is able</returns>
    private int GetTankPrice()
    {
        switch (currentTank) {
        case TankType.Tank3: return Balance.CurrentEconomicBalance.Tank3ToUnlock;
        case TankType.Tank8: return Balance.CurrentEconomicBalance.Tank8ToUnlock;
        case TankType.Tank13: return Balance.CurrentEconomicBalance.Tank13ToUnlock;
        case TankType.Tank14: return Balance.CurrentEconomicBalance.Tank14ToUnlock;
        // Any tank other than the four listed is charged Tank3's unlock price.
        default: return Balance.CurrentEconomicBalance.Tank3ToUnlock;
        }
	}
	
	/// <summary>
    /// a method to get the store product id of the tank.
    /// matches tanks 5, 7, 11.
    /// </summary>
    /// <returns>the store product id of the tank</returns>
    private int GetTankPriceId()
	{
        switch (currentTank) {
        case TankType.Tank5: return 5;
        case TankType.Tank7: return 6;
        case TankType.Tank11: return 7;
        default: return 5;
        }
	}

    /// <summary>
    /// a method to get the text for the ranks.
    /// </summary>
    /// <param name="rank">the number of the rank</param>
    /// <returns>the lower case text for the rank</returns>
    private string GetRankName(int rank)
    {
        // Rank names are consecutive texts starting at index 31 for rank 1, so rank 3 reads
        // Text[33].
        return LanguageManager.Instance.Text[31 + rank - 1];
    }
	
    /// <summary>
    /// a method to update the tank info text
    /// </summary>
	private void UpdateTankInfo()
	{
		tk2dTextMesh tankNumber = Elements["TankChooser"].transform.FindChild("TankNumber").GetComponent<tk2dTextMesh>();
		// currentTank is 0-based and the counter is 1-based, so TankType value 2 shows "3/10" with
		// the default TanksNumber.
		tankNumber.text = "" + ((int)currentTank + 1) + "/" + TanksNumber;
		tankNumber.Commit();
		
		SetUpStats(currentTank);
		setTankLevel(tankArmor, tankFuel, tankPower);
		
		tk2dTextMesh tankName = Elements["TankInfo"].transform.FindChild("Name").GetComponent<tk2dTextMesh>();
		// Tank names are consecutive texts indexed by the 0-based tank value.
		tankName.text = LanguageManager.Instance.Text[48 + (int)currentTank];
		tankName.Commit();
		
		tk2dTextMesh costText = Elements["TankInfo"].transform.FindChild("CostText").GetComponent<tk2dTextMesh>();
		tk2dTextMesh price = Elements["TankInfo"].transform.FindChild("Price").GetComponent<tk2dTextMesh>();
		tk2dTextMesh textBig = Elements["TankInfo"].transform.FindChild("TextBig").GetComponent<tk2dTextMesh>();
		
		tk2dSprite costIcon = Elements["TankInfo"].transform.FindChild("CostIcon").GetComponent<tk2dSprite>();
		tk2dSprite goldIcon = Elements["TankInfo"].transform.FindChild("GoldIcon").GetComponent<tk2dSprite>();
		tk2dSprite lockSprite = Elements["TankInfo"].transform.FindChild("LockIcon").GetComponent<tk2dSprite>();
	
		switch (CheckTankStatus())
		{
		case ShopHelper.TankShopStatus.ACTIVE :
			costText.renderer.enabled = true;
			price.renderer.enabled = false;
			textBig.renderer.enabled = true;
			costIcon.renderer.enabled = true;
			goldIcon.renderer.enabled = false;
			lockSprite.renderer.enabled = false;
			
			costText.text = LanguageManager.Instance.Text[121];
			costText.Commit();
			textBig.color = colorBlue;
			textBig.text = LanguageManager.Instance.Text[123];
			textBig.Commit();
			break;
		case ShopHelper.TankShopStatus.BFAS :
			costText.renderer.enabled = true;
			price.renderer.enabled = false;
			textBig.renderer.enabled = true;
			costIcon.renderer.enabled = true;
			goldIcon.renderer.enabled = false;
			lockSprite.renderer.enabled = true;
			
			costText.text = LanguageManager.Instance.Text[299];
			costText.Commit();
			textBig.color = colorGreen;
			textBig.text = LanguageManager.Instance.Text[301];
			textBig.Commit();
			break;
		case ShopHelper.TankShopStatus.PREMIUM :
			costText.renderer.enabled = true;
			price.renderer.enabled = false;
			textBig.renderer.enabled = true;
			costIcon.renderer.enabled = true;
			goldIcon.renderer.enabled = false;
			lockSprite.renderer.enabled = true;
			
			costText.text = LanguageManager.Instance.Text[300];
			costText.Commit();
			textBig.color = colorGreen;
			textBig.text = LanguageManager.Instance.Text[301];
			textBig.Commit();
			break;
		case ShopHelper.TankShopStatus.AVALIABLE :
			costText.renderer.enabled = true;
			price.renderer.enabled = false;
			textBig.renderer.enabled = true;
			costIcon.renderer.enabled = true;
			goldIcon.renderer.enabled = false;
			lockSprite.renderer.enabled = false;
			
			costText.text = LanguageManager.Instance.Text[126];
			costText.Commit();
			textBig.color = colorOrange;
			textBig.text = LanguageManager.Instance.Text[127];
			textBig.Commit();
			break;
		case ShopHelper.TankShopStatus.COSTGOLD :
			costText.renderer.enabled = true;
			price.renderer.enabled = true;
			textBig.renderer.enabled = true;
			costIcon.renderer.enabled = true;
			goldIcon.renderer.enabled = true;
			lockSprite.renderer.enabled = true;
			
			costText.text = LanguageManager.Instance.Text[114];
			costText.Commit();
			textBig.color = colorGreen;
			textBig.text = LanguageManager.Instance.Text[113];
			textBig.Commit();
			price.text = string.Empty + GetTankPrice();
			price.Commit();
			break;
		case ShopHelper.TankShopStatus.COSTSTORE :
			costText.renderer.enabled = true;
			price.renderer.enabled = true;
			textBig.renderer.enabled = true;
			costIcon.renderer.enabled = true;
			goldIcon.renderer.enabled = false;
			lockSprite.renderer.enabled = true;
			
			costText.text = LanguageManager.Instance.Text[114];
			costText.Commit();
			textBig.color = colorGreen;
			textBig.text = LanguageManager.Instance.Text[113];
			textBig.Commit();

			if (ShopHelper.Currency.Equals("$"))
			{
				price.text = ShopHelper.Currency + " " + ShopHelper.GPPrices[GetTankPriceId()];
			}
			else
			{
				price.text = ShopHelper.GPPrices[GetTankPriceId()] + " " + ShopHelper.Currency;
			}
			price.Commit();

			break;
		case ShopHelper.TankShopStatus.NEEDRANK :
			costText.renderer.enabled = true;
			price.renderer.enabled = false;
			textBig.renderer.enabled = true;
			costIcon.renderer.enabled = true;
			goldIcon.renderer.enabled = false;
			lockSprite.renderer.enabled = true;
			
			costText.text = LanguageManager.Instance.Text[115].Replace("[X]", string.Empty + GetNeededRankToUnlock());
			costText.Commit();
			textBig.color = colorRed;
			textBig.text = LanguageManager.Instance.Text[124];
			textBig.Commit();
			break;
		}
	}
	
	/// <summary>
    /// a method to update the planet info text.
    /// </summary>
	private void UpdatePlanetInfo()
	{
		tk2dTextMesh planetName = Elements["PlanetInfo"].transform.FindChild("Name").GetComponent<tk2dTextMesh>();
		tk2dTextMesh infoText = Elements["PlanetInfo"].transform.FindChild("InfoText").GetComponent<tk2dTextMesh>();
		
		switch (CheckPlanetStatus())
		{
		case ShopHelper.PlanetShopStatus.ACTIVE :
			planetName.text = LanguageManager.Instance.Text[64];
			planetName.Commit();
			infoText.text = LanguageManager.Instance.Text[128];
			infoText.Commit();
			break;
		case ShopHelper.PlanetShopStatus.COMMINGSOON :
			planetName.text = LanguageManager.Instance.Text[65];
			planetName.Commit();
			infoText.text = LanguageManager.Instance.Text[66];
			infoText.Commit();
			break;
		}
	}

    /// <summary>
    /// a method to be invoked when the gold is bought during tutorial.
    /// </summary>
	private void OnTutorialCurrencyBought ()
	{
        if (TutorialMode.IsTutorial)
        {
            // During the tutorial the first pack's gold is credited locally without any store
            // purchase or sync. Outside the tutorial the regular purchase handler runs with the
            // first pack's amount.
            CurrentPlayer.Cash += ShopHelper.GPAmounts[0];
            FillPlayerInfo();
        }
        else
            OnCurrencyBought(ShopPurchaseStatus.Purchased, ShopHelper.GPAmounts[0], LanguageManager.Instance.Text[216], 0);
        (MainMenuManager.Instance.Menus["TutorialMenu"]).gameObject.GetComponent<TutorialMenu>().NotifyCurrencyBought();
    }
	
    /// <summary>
    /// a method to show a dialog to set mail.
    /// </summary>
    private void ShowSetMailDialog(){
        // Both null and empty mean no mail is set. Accepting with button 0 closes the slider and
        // waits for the shop to unload.
        if (SFSAPIData.Email() == null || SFSAPIData.Email() == string.Empty) //show mail prompt
        {
			ShowDialog(LanguageManager.Instance.Text[407], (DialogWindow dialog, int button) =>
                {
					if (button == 0){
						CloseSlider("BottomSlider");
						MainMenuManager.Instance.OnMenuUnloaded += OnMenuUnloaded; 
					}
			
				}, new int[]{0,1});

		}
		else
		{
				//show satisfied player dialog
				MainMenuManager.Instance.ShowInfoDialog(LanguageManager.Instance.Text[412]);
		}
	}
	
	/// <summary>
	/// invoked when the shop is unloaded
	/// </summary>
	private void OnMenuUnloaded(TouchMenuManager menu){
		// The slider opens 0.2 s after unloading. The handler unsubscribes inside the task, so it
		// runs once, and it prefers GameGui over Lobby.
		Scheduler.Instance.AddTask(0.2f, ()=>{
			MainMenuManager.Instance.OnMenuUnloaded -= OnMenuUnloaded;
			if(MainMenuManager.Instance.Menus.ContainsKey("GameGui")){
				(MainMenuManager.Instance.Menus["GameGui"].EventCallback as TankMenu).OpenSlider("TopSlider");
			}
			else if(MainMenuManager.Instance.Menus.ContainsKey("Lobby")){
				(MainMenuManager.Instance.Menus["Lobby"].EventCallback as TankMenu).OpenSlider("TopSlider");
			}
		});
	}
	
	/** a method to add the bought gold.
	 * only considered when the bought was successfull. */
	private void OnCurrencyBought(ShopPurchaseStatus status , int count, string price, int productIndex){
		if (status == ShopPurchaseStatus.Purchased) {
			SoundManager.Instance.PlaySound ("Transaction");
			CurrentPlayer.Cash += count;
			FillPlayerInfo ();
			CurrentPlayer.Synchronize ((bool success, SFSAPIExtensionResponses.ExtensionResponseErrorCode obj) => {
				if (!success){
					// The gold moves from the unsynchronised player info to the pending cash.
					CurrentPlayer.Cash -= count;
					GameManager.DataToSynchronize.CashToSynchronize += count;
					SoundManager.Instance.PlaySound ("Transaction");
				}
			}
		                           );

			// search for the index, cause the bought amount includes the bonus of the goldpack
			int MATindex = 0, bonus = 0;
			// The bought count includes the pack bonus, so the pack is found by matching amount
			// plus bonus. Packs 2 to 4 (indices 1 to 3) use GPBonuses[index - 1]. For example, if
			// GPAmounts[2] were 500 and GPBonuses[1] were 50, a count of 550 gives index 2,
			// reported as "MONEY_PACK_3". With no match the loop stops at the last index.
			for (; MATindex < ShopHelper.GPAmounts.Length - 1; MATindex++) {
				bonus = 0;
				if (MATindex >= 1 && MATindex <= 3) {
					bonus = ShopHelper.GPBonuses[MATindex-1];
				}
				if (ShopHelper.GPAmounts[MATindex] + bonus == count)
					break;
			}

			if (ShopHelper.Currency.Equals("€")){
				MobileAppTrackerScipt.trackActionMAT("MONEY_PACK_" + (MATindex+1), false, double.Parse(ShopHelper.GPPrices[MATindex].Replace(",",".")), "EUR");
			}else{
				// Balance prices are whole cents, so 199 becomes 1.99. The array has one entry per
				// gold pack, in the same order as GPAmounts.
				double[] currentPrice = new double[] { Balance.CurrentEconomicBalance.GoldPack1Price/100f, Balance.CurrentEconomicBalance.GoldPack2Price/100f,Balance.CurrentEconomicBalance.GoldPack3Price/100f, Balance.CurrentEconomicBalance.GoldPack4Price/100f, Balance.CurrentEconomicBalance.GoldPack5Price/100f };
				MobileAppTrackerScipt.trackActionMAT("MONEY_PACK_" + (MATindex+1), false, currentPrice[MATindex], "USD");
			}

			ShowSetMailDialog ();
		} else if (status == ShopPurchaseStatus.Failed) {
			MainMenuManager.Instance.ShowInfoDialog (LanguageManager.Instance.Text[413]);
		}

	}
	
	/// <summary>
    /// a method to get the currently choosen tank type.
    /// </summary>
    private TankType GetChoosenTankType()
    {
         SwipeChoose2 swipe = Elements["TanksSwipe"] as SwipeChoose2;
         // Swipe children must be named "Tank" plus a 1-based number. The four-character prefix is
         // cut off and the number is made 0-based, so "Tank3" gives TankType value 2. A suffix
         // that is not a number makes int.Parse throw.
         return (TankType)(int.Parse(swipe.ChoosenElement.name.Substring(4)) - 1);
    }

    /// <summary>
    /// a method to get the curretly choosen planet.
    /// </summary>
    private PlanetType GetChoosenPlanetType()
    {
        SwipeChoose2 swipe = Elements["PlanetsSwipe"] as SwipeChoose2;
        // The same convention with the six-character prefix "Planet": "Planet2" gives PlanetType
        // value 1.
        return (PlanetType)(int.Parse(swipe.ChoosenElement.name.Substring(6)) - 1);
    }

    /// <summary>
    /// a method to set up the tank stats.
    /// </summary>
    /// <param name="tankId">the id of the tank</param>
    private void SetUpStats(TankType tankId) {
        // Cases follow the 0-based TankType values 0 to 9. Any other value leaves the previous
        // tank's stats in the fields.
        switch ((int)tankId)
        {		
				
        case 0:
            tankArmor = Balance.CurrentBalance.GrassEaterArmor;
            tankPower = Balance.CurrentBalance.GrassEaterPower;
            tankFuel = Balance.CurrentBalance.GrassEaterFuel;
                break;
				
        case 1:
            tankArmor = Balance.CurrentBalance.GreyGoliathArmor;
            tankPower = Balance.CurrentBalance.GreyGoliathPower;
            tankFuel = Balance.CurrentBalance.GreyGoliathFuel;
                break;
				
        case 2:
            tankArmor = Balance.CurrentBalance.KingsRansomArmor;
            tankPower = Balance.CurrentBalance.KingsRansomPower;
            tankFuel = Balance.CurrentBalance.KingsRansomFuel;
                break;
				
        case 3:
            tankArmor = Balance.CurrentBalance.PeaceMakerArmor;
            tankPower = Balance.CurrentBalance.PeaceMakerPower;
            tankFuel = Balance.CurrentBalance.PeaceMakerFuel;
                break;
				
        case 4:
            tankArmor = Balance.CurrentBalance.DesertTigerArmor;
            tankPower = Balance.CurrentBalance.DesertTigerPower;
            tankFuel = Balance.CurrentBalance.DesertTigerFuel;
                break;
				
        case 5:
            tankArmor = Balance.CurrentBalance.SeaConquerorArmor;
            tankPower = Balance.CurrentBalance.SeaConquerorPower;
            tankFuel = Balance.CurrentBalance.SeaConquerorFuel;
                break;
				
        case 6:
            tankArmor = Balance.CurrentBalance.FieryDevilArmor;
            tankPower = Balance.CurrentBalance.FieryDevilPower;
            tankFuel = Balance.CurrentBalance.FieryDevilFuel;
                break;
				
        case 7:
            tankArmor = Balance.CurrentBalance.VioletFuryArmor;
            tankPower = Balance.CurrentBalance.VioletFuryPower;
            tankFuel = Balance.CurrentBalance.VioletFuryFuel;
                break;
				
        case 8:
            tankArmor = Balance.CurrentBalance.BigBrainArmor;
            tankPower = Balance.CurrentBalance.BigBrainPower;
            tankFuel = Balance.CurrentBalance.BigBrainFuel;
                break;
				
        case 9:
			 tankArmor = Balance.CurrentBalance.ChromeJusticeArmor;
			 tankPower = Balance.CurrentBalance.ChromeJusticePower;
			 tankFuel = Balance.CurrentBalance.ChromeJusticeFuel;
                break;
		}	
	}
}
