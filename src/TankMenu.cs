/*
 * Drives the vertical drag-to-switch transitions between a central menu (Lobby or GameGui) and the
 * OptionsMenu above it or the Shop below it. It also keeps the player name, cash, rank bar and
 * avatar on the two slider bars up to date. When a drag starts, the current and next menus are
 * rendered into textures shown on two planes ("MenuChangePlane/Center" and
 * "MenuChangePlane/Other"). The Other plane follows the finger and is clamped, while the Center
 * plane is cropped to the part still uncovered. On release, the drag either animates through to
 * the next menu or snaps back. The slide fields (upDirection, nextMenuName, backToCenter,
 * initNextMenuPosition) are set in ProcessSliderStart and read by every later step, including the
 * nested transform, so a start must precede any move or finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TankMenu : MenuEventCallback
{
	/// <summary>
	/// Tinted black at alpha 0.85 in Awake and while being rendered to a texture, and at 0.72 after
	/// rendering. Initialize scales it to the camera size.
	/// </summary>
	public GameObject Background;
	/// <summary>
	/// Optional scroll window. While this menu is rendered as a destination, the window is scrolled
	/// to its minimum for the snapshot and then restored, except in FacebookMenu.
	/// </summary>
	public ScrollableWindow Window;
	public Texture2D DefaultAvatar;

	/// <summary>
	/// Texture holding this menu's last snapshot. Each RenderThisMenuToTexture call replaces it
	/// with a new fullscreen texture popped from RenderTexturePool, and OnDestroy discards its
	/// contents.
	/// </summary>
	public RenderTexture Rendered { get; private set; }
	
	/// <summary>
	/// Target used only when the next menu's callback is not a TankMenu. It is static, so every
	/// instance renders into the same texture through the ref parameter.
	/// </summary>
	private static RenderTexture sharedRenderTexture = null;
	private static Dictionary<string, RenderTexture> renderedTexturesForAllMenus = new Dictionary<string, RenderTexture>();

	/// <summary>
	/// When normalOrder is false, the elements named TopSlider and BottomSlider swap roles, so
	/// placement code goes through these two properties instead of the names.
	/// </summary>
	protected MenuChangeSlider RealTopSlider { get { return normalOrder ? Elements["TopSlider"] as MenuChangeSlider : Elements["BottomSlider"] as MenuChangeSlider; } }
	public MenuChangeSlider RealBottomSlider { get { return normalOrder ? Elements["BottomSlider"] as MenuChangeSlider : Elements["TopSlider"] as MenuChangeSlider; } }

	/// <summary>
	/// Fields set at slide start by ProcessSliderStart and GetDirectionAndNextMenuName, and read
	/// during move and finish.
	/// </summary>
	private bool isDuringSlide;
	private MenuChangeSlider currentSlider;
	private bool upDirection;
	private string nextMenuName;
	/// <summary>
	/// World position of the Other plane when the drag began. A cancelled slide animates back to
	/// it, and a committed slide targets it plus or minus the slider offset.
	/// </summary>
	private Vector3 initNextMenuPosition;

	/// <summary>
	/// Found by path in Start, so they are null before Start runs; every slide step depends on
	/// them.
	/// </summary>
	private GameObject centerRenderedMenu;
	private GameObject otherRenderedMenu;
	/// <summary>
	/// The value -1 means not yet measured. The first FitSlidersToResolution call on any TankMenu
	/// stores 80% of the slider background height, and all instances then share that value as the
	/// margin kept visible when clamping the Other plane.
	/// </summary>
	private static float topSliderSize = -1.0f;
	private static float bottomSliderSize = -1.0f;

	private Vector3 initPosition;
	/// <summary>
	/// True when the destination is the central menu (Lobby or GameGui), i.e. when the slide starts
	/// from OptionsMenu or Shop. It flips which plane carries which texture and how the crop ratio
	/// is read.
	/// </summary>
	private bool backToCenter;

	private tk2dTextMesh playerNameText;
	private tk2dTextMesh moneyText;
	private tk2dTextMesh rankNumberText;
	private tk2dTextMesh nextRankNumberText;
	private tk2dTextMesh rankNameText;
	private GameObject topSliderBackground;
	private GameObject avatar;
	private GameObject rankBar;
	/// <summary>
	/// Captured in FindElements at the bar's prefab scale. FillPlayerInfo always scales from these
	/// values, so repeated calls don't compound.
	/// </summary>
	private Vector3 rankBarInitPosition;
	private Vector3 rankBarInitScale;
	/// <summary>
	/// Cleared by NotifyRenderNonActual. While false, RenderMenusToTexture renders this menu again
	/// when it is the destination, even if Rendered already exists.
	/// </summary>
	private bool isRenderedTextureActual = false;
	private bool normalOrder;

	/// <summary>
	/// CreateSliders must run before FindElements, because FindElements looks up children under the
	/// TopSlider and BottomSlider objects that CreateSliders instantiates. The avatar subscription
	/// made here is removed in OnDestroy.
	/// </summary>
	public void Awake()
	{
		CreateSliders();
		FindElements();

		if (Background != null)
		{
			Background.renderer.material.color = new Color(0.0f, 0.0f, 0.0f, 0.85f);
		}

		SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate += OnAvatarLoaded;
	}

	public void OnDestroy()
	{
		// Unsubscribing stops the static delegate from calling into a destroyed menu.
		SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate -= OnAvatarLoaded;

		if (Rendered != null)
		{
			Rendered.DiscardContents();
		}
	}
	
	public void Start()
	{
		centerRenderedMenu = GameObject.Find("MenuChangePlane/Center");
		otherRenderedMenu = GameObject.Find("MenuChangePlane/Other");
	}

	/// <summary>
	/// Cancels every button press on both pause and resume. If the app resumes mid-drag, the slider
	/// is marked released and the slide is finished from the plane's current position, so it
	/// commits or snaps back instead of staying half-open.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus)
	{
		CancelOtherButtons(null);

		if (!pauseStatus)
		{
			if (isDuringSlide)
			{
				currentSlider.MarkAsReleased();
				ProcessSliderFinish(currentSlider);
			}
		}
    }

	public override void Initialize()
	{
		// Saved so that OnUnload can put a WorldScene menu back after OnLoad moved it onto
		// GameGui.
		initPosition = transform.position;

		if (Background != null)
		{
			Vector3 size = PositionHelper.GetSize(MenuCamera);
			Background.transform.localScale = new Vector3(0.1f * size.x, 1.0f, 0.1f * size.y);
			Background.transform.localPosition = new Vector3(0.0f, 0.0f, 20.0f);
		}
	}

    public override void OnLoad()
    {
        FillPlayerInfo();

        // In WorldScene, every menu except GameGui is centred on GameGui and the menu camera is
        // centred on it. OnUnload undoes the menu move.
        if (SceneManager.Instance.CurrentSceneName == "WorldScene" && name != "GameGui")
        {
            PositionHelper.AdjustElement(gameObject, PositionHelper.Center, Menus["GameGui"].gameObject, PositionHelper.Center, Axis.X, Axis.Y);
            PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, gameObject, PositionHelper.Center, Axis.X, Axis.Y);
        }
    }

    public override void OnUnload()
    {
        if (SceneManager.Instance.CurrentSceneName == "WorldScene" && name != "GameGui")
        {
			gameObject.transform.position = initPosition;
        }
    }

	/// <summary>
	/// Marks the cached snapshot of every TankMenu in MainMenuManager as stale, so the next slide
	/// that targets a menu renders it again instead of reusing its old texture.
	/// </summary>
	public static void NotifyAllMenusRendererNonActual()
	{
		foreach (TouchMenuManager menuManager in MainMenuManager.Instance.Menus.Values)
		{
			if (menuManager.EventCallback != null && menuManager.EventCallback is TankMenu)
			{
				(menuManager.EventCallback as TankMenu).NotifyRenderNonActual();
			}
		}
	}

	/// <summary>
	/// Overridable hooks around a snapshot. When reached through RenderMenusToTexture, the
	/// destination hooks run both there and inside RenderThisMenuToTexture, so overrides should
	/// tolerate being called twice.
	/// </summary>
	public virtual void BeforeRenderMenuAsDestination(bool upDirection)
	{
	}
	
	public virtual void BeforeRenderMenuAsSource(bool upDirection)
	{
	}

	public virtual void AfterRenderMenuAsDestination(bool upDirection)
	{
	}
	
	public virtual void AfterRenderMenuAsSource(bool upDirection)
	{
	}

	public void RefreshTankMenu()
	{
		FillPlayerInfo();
	}

	public void NotifyRenderNonActual()
	{
		isRenderedTextureActual = false;
	}

	/// <summary>
	/// Snapshot sequence: set the background to the rendering tint, refresh player info, run the
	/// before-hook, scroll a destination's window to its minimum, render into a fresh pooled
	/// texture, restore the window, run the after-hook and lighten the background. Finally, the
	/// result screens that still report active are re-enabled along with GameGui's sliders.
	/// </summary>
	public void RenderThisMenuToTexture(bool destination)
	{
		if (Background != null)
		{
			Background.renderer.material.color = new Color(0.0f, 0.0f, 0.0f, 0.85f);
		}

		FillPlayerInfo();

		if (!destination)
		{
			BeforeRenderMenuAsSource(upDirection);
		}
		else
		{
			BeforeRenderMenuAsDestination(upDirection);
		}

		float initWindowPos = 0.0f;

		if (destination && Window != null)
		{
			initWindowPos = Window.Position;
			Window.MoveToPositionImmediately(Window.Minimum);
		}

		RenderTexture newRenderedTexture = RenderTexturePool.PopFullscreen();
		RenderMenuToTexture(name, ref newRenderedTexture);
		Rendered = newRenderedTexture;

		if (destination && Window != null && name != "FacebookMenu")
		{
			Window.MoveToPositionImmediately(initWindowPos);
		}

		if (!destination)
		{
			AfterRenderMenuAsSource(upDirection);
		}
		else
		{
			AfterRenderMenuAsDestination(upDirection);
		}

		if (Background != null)
		{
			Background.renderer.material.color = new Color(0.0f, 0.0f, 0.0f, 0.72f);
		}

		// SetMenuActive acts only on menus that report active, so result screens that are not
		// shown stay untouched.
		SetMenuActive("EndOfBattle", true);
		SetMenuActive("Summary", true);
		SetMenuActive("FinalScreen", true);
		SetMenuActive("LevelUp", true);
	}

	/// <summary>
	/// A start immediately followed by a forced finish: force makes the slide commit to the next
	/// menu without a drag and without the button sound. CloseSlider does the same.
	/// </summary>
	public void OpenSlider(string sliderName)
	{
		if (Elements.ContainsKey(sliderName))
		{
			ProcessSliderStart(Elements[sliderName] as MenuChangeSlider);
			ProcessSliderFinish(Elements[sliderName] as MenuChangeSlider, true);
		}
	}

	/// <summary>
	/// Passing null cancels every ProcedurallyAnimatedButton in this menu.
	/// </summary>
	protected void CancelOtherButtons(ProcedurallyAnimatedButton button)
	{
		List<ProcedurallyAnimatedButton> buttonsToCancel = FindElements<ProcedurallyAnimatedButton>();
		
		foreach (ProcedurallyAnimatedButton buttonToCancel in buttonsToCancel)
		{
			if (buttonToCancel != button)
			{
				buttonToCancel.CancelPress();
			}
		}
	}

	/// <summary>
	/// Does nothing when the window is already at or below its minimum. The duration is distance
	/// divided by a speed of 1.0, e.g. a distance of 3 gives a duration of 3. Completion clears
	/// MenuManager.BlockInput.
	/// </summary>
	protected void MoveScrollableWindowToBegin()
	{
		if (Window.Position <= Window.Minimum)
		{
			return;
		}

		float windowScrollSpeed = 1.0f;
		
		Window.MoveToPosition(Window.Minimum, () => { MenuManager.BlockInput = false; }, Mathf.Abs(Window.Position - Window.Minimum) / windowScrollSpeed);
	}

	/// <summary>
	/// No early return here: when the window is already at its maximum, the duration is 0.
	/// </summary>
	protected void MoveScrollableWindowToMaximum()
	{
		float windowScrollSpeed = 1.0f;
		
		Window.MoveToPosition(Window.Maximum, () => { MenuManager.BlockInput = false; }, Mathf.Abs(Window.Position - Window.Maximum) / windowScrollSpeed);
	}

	/// <summary>
	/// Slider events arrive as Special events whose SpecialValue 1, 2 and 3 map to start, move and
	/// finish. MoreGamesButton opens only on SpecialValue 2.
	/// </summary>
	protected void ProcessTankMenuEvent(MenuElement element, MenuEvent evt)
	{
		if (TutorialMode.IsTutorial)
		{
			// During the tutorial, outside the SHOP_START..SHOP_STOP range (compared by enum
			// order), only TopSlider events in the OPTIONS or OPTIONS_IN states get through.
			if (TutorialMode.State < TutorialState.SHOP_START || TutorialMode.State > TutorialState.SHOP_STOP)
			{
				if ((TutorialMode.State != TutorialState.OPTIONS && TutorialMode.State != TutorialState.OPTIONS_IN) || element.name != "TopSlider")
				{
					return;
				}
			}
		}

		if (evt.Type == MenuEventType.Press && element is ProcedurallyAnimatedButton)
		{
			CancelOtherButtons(element as ProcedurallyAnimatedButton);
		}

		if (element.name == "TopSlider" || element.name == "BottomSlider")
		{
			if (evt.Type == MenuEventType.Special)
			{
				switch (evt.SpecialValue)
				{
				case 1:
					ProcessSliderStart(element as MenuChangeSlider);
					break;
				case 2:
					ProcessSliderMove(element as MenuChangeSlider);
					break;
				case 3:
					ProcessSliderFinish(element as MenuChangeSlider);
					break;
				}
			}
		}

		if (element.name == "MoreGamesButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			OnMoreGamesClicked();
		}
	}

	protected void CloseSlider(string sliderName)
	{
		if (Elements.ContainsKey(sliderName))
		{
			ProcessSliderStart(Elements[sliderName] as MenuChangeSlider);
			ProcessSliderFinish(Elements[sliderName] as MenuChangeSlider, true);
		}
	}

	/// <summary>
	/// Top-slider changes are applied when no tutorial is running, when the tutorial has reached
	/// OPTIONS, or when disabling, so the tutorial can hide the top slider but not show it early.
	/// Disabling the bottom slider also mutes MoreGamesButton, but enabling it does not restore the
	/// button.
	/// </summary>
	protected void SetSlidersEnabled(bool topSlider, bool bottomSlider)
	{
		Elements["BottomSlider"].gameObject.SetActiveRecursively(bottomSlider);
		Elements["BottomSlider"].ResponseForEvents = bottomSlider;

		if (!TutorialMode.IsTutorial || TutorialMode.State >= TutorialState.OPTIONS || !topSlider)
		{
			Elements["TopSlider"].gameObject.SetActiveRecursively(topSlider);
			Elements["TopSlider"].ResponseForEvents = topSlider;
		}

		if (!bottomSlider)
		{
			Elements["MoreGamesButton"].ResponseForEvents = false;
		}
	}

	/// <summary>
	/// Unlike SetSlidersEnabled, MoreGamesButton input follows the bottom-slider flag both ways,
	/// and game objects stay active.
	/// </summary>
	protected void SetSlidersInputEnabled(bool topSlider, bool bottomSlider)
	{
		Elements["BottomSlider"].ResponseForEvents = bottomSlider;

		if (!TutorialMode.IsTutorial || TutorialMode.State >= TutorialState.OPTIONS || !topSlider)
		{
			Elements["TopSlider"].ResponseForEvents = topSlider;
		}
		
		Elements["MoreGamesButton"].ResponseForEvents = bottomSlider;
	}

	/// <summary>
	/// Scales both slider backgrounds to the full camera width while keeping their aspect ratio,
	/// widens the MoreGamesButton and NameBouds touch boxes to match, and returns the top slider's
	/// new size.
	/// </summary>
	protected Vector3 FitSlidersToResolution()
	{
		GameObject topSliderBG = Elements["TopSlider"].transform.FindChild("Background").gameObject;
		// This local shadows the static field of the same name, which is why the statics below are
		// written as TankMenu.topSliderSize and TankMenu.bottomSliderSize.
		Vector3 topSliderSize = PositionHelper.AdjustSizePerserveAspect(topSliderBG, MenuCamera, Axis.X, 1.0f, Axis.X, Axis.Y);
		GameObject bottomSliderBG = Elements["BottomSlider"].transform.FindChild("Background").gameObject;
		PositionHelper.AdjustSizePerserveAspect(bottomSliderBG, MenuCamera, Axis.X, 1.0f, Axis.X, Axis.Y);

		Elements["MoreGamesButton"].ResizeTouchBox(topSliderSize.x);
		Elements["NameBouds"].ResizeTouchBox(topSliderSize.x);

		if (TankMenu.topSliderSize < 0.0f)
		{
			TankMenu.topSliderSize = 0.8f * PositionHelper.GetSize(topSliderBG).y;
		}
		
		if (TankMenu.bottomSliderSize < 0.0f)
		{
			TankMenu.bottomSliderSize = 0.8f * PositionHelper.GetSize(bottomSliderBG).y;	
		}

		OptimizeSliders();

		return topSliderSize;
	}

	/// <summary>
	/// Anchors the real top slider's top edge at height 0.95 and the real bottom slider's bottom
	/// edge at 0.05, or at 0.8 and 0.15 when the order is swapped. Touch boxes are regenerated from
	/// the moved backgrounds, and both arrows are shown at once.
	/// </summary>
	protected void EmplaceSliders(bool normalOrder)
	{
		this.normalOrder = normalOrder;

		GameObject topSliderBG = RealTopSlider.transform.FindChild("Background").gameObject;
		float top = normalOrder ? 0.95f : 0.8f;
		Vector3 topSliderPos = PositionHelper.GetAdjustElement(topSliderBG, new Vector3(0.5f, top, 0.0f), MenuCamera, PositionHelper.Top, Axis.X, Axis.Y);
		PositionHelper.Move(RealTopSlider.gameObject, topSliderPos, Axis.X, Axis.Y);
		RealTopSlider.GenerateTouchbox(topSliderBG.renderer.bounds);

		GameObject bottomSliderBG = RealBottomSlider.transform.FindChild("Background").gameObject;
		float bottom = normalOrder ? 0.05f : 0.15f;
		Vector3 bottomSliderPos = PositionHelper.GetAdjustElement(bottomSliderBG, new Vector3(0.5f, bottom, 0.0f), MenuCamera, PositionHelper.Bottom, Axis.X, Axis.Y);
		PositionHelper.Move(RealBottomSlider.gameObject, bottomSliderPos, Axis.X, Axis.Y);
		RealBottomSlider.GenerateTouchbox(bottomSliderBG.renderer.bounds);

		RealTopSlider.ShowArrowImmediately(true, true);
		RealBottomSlider.ShowArrowImmediately(true, false);
	}

	/// <summary>
	/// Online, nothing is filled until SFSAPIData.PlayerInfo exists. In WorldScene, pending
	/// synchronisation amounts are added to the cash shown and, when online, to the experience. The
	/// rank data then drives the labels and the progress bar. An avatar request is sent on every
	/// call while an FBID is known, and the current avatar is applied right away.
	/// </summary>
	protected void FillPlayerInfo()
	{
        if (!OfflineMode.IsOffline && SFSAPIData.PlayerInfo == null)
        {
            return;
        }

		int exp;
		int money = 0;

        if (OfflineMode.IsOffline)
        {
            playerNameText.text = "OfflinePlayer";
            money = CurrentPlayer.Cash;
            exp = 1587;
        }
        else
        {
			playerNameText.text = InputFieldValidation.Instance.hideNotAllowedCharacters(SFSAPIData.Name());

			if (SceneManager.Instance.CurrentSceneName == "WorldScene")
			{
				exp = CurrentPlayer.Experience + GameManager.DataToSynchronize.ExpToSynchronize;
			}
			else
			{
				exp = CurrentPlayer.Experience;
			}

            money = CurrentPlayer.Cash;
        }

	    if (SceneManager.Instance.CurrentSceneName == "WorldScene")
	    {
			money += GameManager.DataToSynchronize.CashToSynchronize;
	    }
		
		moneyText.text = money.ToString();
		moneyText.Commit();

		int curRank;
		float positionInRank;
		string rankName;
		GameHelper.GetRankDetails(exp, out curRank, out rankName, out positionInRank);

        // Capped so that the top rank shows itself as the next rank, e.g. curRank 5 gives 6 but
        // curRank equal to MaxRank gives MaxRank.
        int nextRank = Math.Min(curRank + 1, GameHelper.MaxRank);

		playerNameText.Commit();
		// The name is committed before the width check so that the new text is what gets measured
		// and shortened with dots to the NameBouds width.
		TextHelper.EndWithDotsIfNeeded(playerNameText, Elements["NameBouds"].TouchBoxWidth);
		moneyText.Commit();

		rankNumberText.text = curRank.ToString();
		rankNumberText.Commit();
		nextRankNumberText.text = nextRank.ToString();
		nextRankNumberText.Commit();
		rankNameText.text = rankName;
		rankNameText.Commit();

		// For example, positionInRank 0.25 gives a bar a quarter of its initial width.
		// Re-anchoring its left edge to the stored point makes it grow from the left.
		rankBar.transform.localScale = new Vector3(rankBarInitScale.x * positionInRank, rankBarInitScale.y, rankBarInitScale.z);
		PositionHelper.AdjustElement(rankBar, PositionHelper.Left, topSliderBackground, rankBarInitPosition, Axis.X);

		playerNameText.Commit();

		if (!OfflineMode.IsOffline && SFSAPIData.FBID() != null)
		{
			SFSAPISocialRequestsAndResponses.FacebookLoadAvatar(SFSAPIData.FBID());
		}

		UpdatePlayerAvatar();
	}

	/// <summary>
	/// Instantiate appends "(Clone)" to names, so they are reset to match the Elements keys and the
	/// "TopSlider/..." paths used in FindElements.
	/// </summary>
	private void CreateSliders()
	{
		GameObject topSlider = Instantiate(AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/TopSlider")) as GameObject;
		GameObject bottomSlider = Instantiate(AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/BottomSlider")) as GameObject;
		topSlider.name = "TopSlider";
		bottomSlider.name = "BottomSlider";
		topSlider.transform.parent = transform;
		bottomSlider.transform.parent = transform;
	}

	private void FindElements()
	{
		playerNameText = transform.FindChild("TopSlider/Background/Name").GetComponent<tk2dTextMesh>();
		moneyText = transform.FindChild("BottomSlider/Background/Money").GetComponent<tk2dTextMesh>();
		rankNumberText = transform.FindChild("TopSlider/Background/RankNumber").GetComponent<tk2dTextMesh>();
		nextRankNumberText = transform.FindChild("TopSlider/Background/NextRankNumber").GetComponent<tk2dTextMesh>();
		rankNameText = transform.FindChild("TopSlider/Background/RankName").GetComponent<tk2dTextMesh>();
		avatar = transform.FindChild("TopSlider/Background/Avatar").gameObject;
		rankBar = transform.FindChild("TopSlider/Background/RankBar").gameObject;

		topSliderBackground = transform.FindChild("TopSlider/Background").gameObject;
		// The bar's left edge relative to the top slider background, taken at full scale before
		// FillPlayerInfo shrinks it.
		rankBarInitPosition = PositionHelper.GetRelativePosition(topSliderBackground, PositionHelper.GetPosition(rankBar, PositionHelper.Left));
		rankBarInitScale = rankBar.transform.localScale;
	}

	/// <summary>
	/// GetDirectionAndNextMenuName must run first, because the arrow and texture steps index Menus
	/// by nextMenuName. The camera is centred on the Center plane so that the two textured planes
	/// fill the view. The Center plane starts fully shown (1) when leaving and hidden (0) when
	/// returning.
	/// </summary>
	private void ProcessSliderStart(MenuChangeSlider slider)
	{
		isDuringSlide = true;
		currentSlider = slider;

		GetDirectionAndNextMenuName(slider);
		DisableArrowsBeforeSlide(slider);
		PrepareTextures(slider);
		// Cancels all presses except MoreGamesButton, when that button exists.
		CancelOtherButtons(Elements.ContainsKey("MoreGamesButton") ? Elements["MoreGamesButton"] as ProcedurallyAnimatedButton : null);

		PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, centerRenderedMenu, PositionHelper.Center, Axis.X, Axis.Y);
		initNextMenuPosition = otherRenderedMenu.transform.position;

		if (!backToCenter)
		{
			AdjustBackgroundMode(slider, 1.0f, false);
		}
		else
		{
			AdjustBackgroundMode(slider, 0.0f, false);
		}
	}

	/// <summary>
	/// Moves the Other plane by the slider's vertical world delta for this frame, then clamps it. A
	/// slide up to Options or down from Options uses the Options rule; any other slide uses the
	/// Shop rule.
	/// </summary>
	private void ProcessSliderMove(MenuChangeSlider slider)
	{
		Vector3 moveVector = new Vector3(0.0f, slider.LastFrameWorldDelta.y, 0.0f);
		otherRenderedMenu.transform.position += moveVector;
		
		if ((backToCenter && !upDirection) || (!backToCenter && upDirection))
		{
			ConstraintChangeMenuPlanesPositionForOptions(slider);
		}
		else
		{
			ConstraintChangeMenuPlanesPositionForShop(slider);
		}

		AdjustBackgroundMode(slider);
	}

	/// <summary>
	/// Keeps the Other plane's bottom edge between the camera bottom and topSliderSize below the
	/// camera top, so at least that much of the plane stays in view.
	/// </summary>
	private void ConstraintChangeMenuPlanesPositionForOptions(MenuChangeSlider slider)
	{
		if (PositionHelper.GetPosition(otherRenderedMenu, PositionHelper.Bottom).y + topSliderSize > PositionHelper.GetPosition(MenuCamera, PositionHelper.Top).y)
		{
			PositionHelper.AdjustElement(otherRenderedMenu, PositionHelper.Bottom, MenuCamera, PositionHelper.Top, Axis.Y);
			otherRenderedMenu.transform.position -= new Vector3(0.0f, topSliderSize, 0.0f);
		}

		if (PositionHelper.GetPosition(otherRenderedMenu, PositionHelper.Bottom).y < PositionHelper.GetPosition(MenuCamera, PositionHelper.Bottom).y)
		{
			PositionHelper.AdjustElement(otherRenderedMenu, PositionHelper.Bottom, MenuCamera, PositionHelper.Bottom, Axis.Y);
		}
	}

	/// <summary>
	/// Mirror of the Options rule: keeps the Other plane's top edge between bottomSliderSize above
	/// the camera bottom and the camera top.
	/// </summary>
	private void ConstraintChangeMenuPlanesPositionForShop(MenuChangeSlider slider)
	{
		if (PositionHelper.GetPosition(otherRenderedMenu, PositionHelper.Top).y - bottomSliderSize < PositionHelper.GetPosition(MenuCamera, PositionHelper.Bottom).y)
		{
			PositionHelper.AdjustElement(otherRenderedMenu, PositionHelper.Top, MenuCamera, PositionHelper.Bottom, Axis.Y);
			otherRenderedMenu.transform.position += new Vector3(0.0f, bottomSliderSize, 0.0f);
		}

		if (PositionHelper.GetPosition(otherRenderedMenu, PositionHelper.Top).y > PositionHelper.GetPosition(MenuCamera, PositionHelper.Top).y)
		{
			PositionHelper.AdjustElement(otherRenderedMenu, PositionHelper.Top, MenuCamera, PositionHelper.Top, Axis.Y);
		}
	}

	/// <summary>
	/// Only runs in MenuScene or while a result screen is active. The ratio is the gap between the
	/// Other plane's top and the camera top, in camera heights; e.g. a 4-unit gap with a 10-unit
	/// camera gives 0.4. It is negated in the same cases as the transform's starting percent.
	/// </summary>
	private void AdjustBackgroundMode(MenuChangeSlider slider)
	{
		if (SceneManager.Instance.CurrentSceneName != "MenuScene" && 
			!IsMenuActive("FinalScreen") 
			&& !IsMenuActive("LevelUp") 
			&& !IsMenuActive("Summary")
			&& !IsMenuActive("EndOfBattle"))
		{
			return;
		}

		float ratio = (PositionHelper.GetPosition(otherRenderedMenu, PositionHelper.Top).y - PositionHelper.GetPosition(MenuCamera, PositionHelper.Top).y) / PositionHelper.GetSize(MenuCamera).y;

		if ((backToCenter && upDirection) || (!backToCenter && !upDirection))
		{
			ratio = -ratio;
		}

		AdjustBackgroundMode(slider, ratio, false);
	}

	/// <summary>
	/// Crops the Center plane to the given fraction: its z scale becomes percent of the base plane
	/// scale, and its flipped texture samples only that fraction. The plane is pinned to the camera
	/// bottom for up-leaving and down-returning slides and to the camera top otherwise; e.g. 0.5
	/// samples v from 0.5 to 0 or from 1 to 0.5.
	/// </summary>
	private void AdjustBackgroundMode(MenuChangeSlider slider, float percent, bool back)
	{
		if (SceneManager.Instance.CurrentSceneName != "MenuScene" && 
			!IsMenuActive("FinalScreen") 
			&& !IsMenuActive("LevelUp") 
			&& !IsMenuActive("Summary")
			&& !IsMenuActive("EndOfBattle"))
		{
			return;
		}

		if (upDirection && !backToCenter)
		{
			Vector3 newScale = new Vector3(MenuChangePlane.Instance.PlaneLocalScale.x, MenuChangePlane.Instance.PlaneLocalScale.y, percent * MenuChangePlane.Instance.PlaneLocalScale.z);
			centerRenderedMenu.transform.localScale = newScale;
			centerRenderedMenu.renderer.material.mainTextureScale = new Vector2(-1.0f, -percent);
			centerRenderedMenu.renderer.material.mainTextureOffset = new Vector2(1.0f, percent);
			PositionHelper.AdjustElement(centerRenderedMenu, PositionHelper.Bottom, MenuCamera, PositionHelper.Bottom, Axis.X, Axis.Y);
		}
		
		if (!upDirection && !backToCenter)
		{
			Vector3 newScale = new Vector3(MenuChangePlane.Instance.PlaneLocalScale.x, MenuChangePlane.Instance.PlaneLocalScale.y, percent * MenuChangePlane.Instance.PlaneLocalScale.z);
			centerRenderedMenu.transform.localScale = newScale;
			centerRenderedMenu.renderer.material.mainTextureScale = new Vector2(-1.0f, -percent);
			centerRenderedMenu.renderer.material.mainTextureOffset = new Vector2(1.0f, 1.0f);
			PositionHelper.AdjustElement(centerRenderedMenu, PositionHelper.Top, MenuCamera, PositionHelper.Top, Axis.X, Axis.Y);
		}

		if (!upDirection && backToCenter)
		{
			Vector3 newScale = new Vector3(MenuChangePlane.Instance.PlaneLocalScale.x, MenuChangePlane.Instance.PlaneLocalScale.y, percent * MenuChangePlane.Instance.PlaneLocalScale.z);
			centerRenderedMenu.transform.localScale = newScale;
			centerRenderedMenu.renderer.material.mainTextureScale = new Vector2(-1.0f, -percent);
			centerRenderedMenu.renderer.material.mainTextureOffset = new Vector2(1.0f, percent);
			PositionHelper.AdjustElement(centerRenderedMenu, PositionHelper.Bottom, MenuCamera, PositionHelper.Bottom, Axis.X, Axis.Y);
		}

		if (upDirection && backToCenter)
		{
			Vector3 newScale = new Vector3(MenuChangePlane.Instance.PlaneLocalScale.x, MenuChangePlane.Instance.PlaneLocalScale.y, percent * MenuChangePlane.Instance.PlaneLocalScale.z);
			centerRenderedMenu.transform.localScale = newScale;
			centerRenderedMenu.renderer.material.mainTextureScale = new Vector2(-1.0f, -percent);
			centerRenderedMenu.renderer.material.mainTextureOffset = new Vector2(1.0f, 1.0f);
			PositionHelper.AdjustElement(centerRenderedMenu, PositionHelper.Top, MenuCamera, PositionHelper.Top, Axis.X, Axis.Y);
		}
	}

	private void ProcessSliderFinish(MenuChangeSlider slider)
	{
		ProcessSliderFinish(slider, false);
	}

	/// <summary>
	/// The ratio is how far the Other plane's top is from the camera top, in camera heights. For
	/// leaving slides it is inverted so that it measures how far the next menu has come in; e.g.
	/// 0.3 away gives 0.7 and the slide commits. A quick tap (SummaryTime under 0.2 while
	/// AllowClick) or force also commits. Only a tap plays the sound.
	/// </summary>
	private void ProcessSliderFinish(MenuChangeSlider slider, bool force)
	{
		isDuringSlide = false;

		float ratio = (PositionHelper.GetPosition(otherRenderedMenu, PositionHelper.Top).y - PositionHelper.GetPosition(MenuCamera, PositionHelper.Top).y) / PositionHelper.GetSize(MenuCamera).y;
		ratio = Mathf.Abs(ratio);

		if (!backToCenter)
		{
			ratio = 1.0f - ratio;
		}

		bool moveToNextWindow = ratio > 0.5f;

		if ((slider.SummaryTime < 0.2f && slider.AllowClick) || force)
		{
			moveToNextWindow = true;

			if (!force)
			{
				SoundManager.Instance.PlaySound("Button");
			}
		}

		if (moveToNextWindow)
		{
			MoveSliderToNextWindow(slider, null);
		}
		else
		{
			ReturnSliderToStandardPosition(slider, null);
		}

		// Called right after the animation is queued, not when it completes.
		ChangeMenuPlanes.Instance.ReleaseTextures();
	}

	/// <summary>
	/// From OptionsMenu or Shop, either slider leads to the central menu (Lobby in MenuScene,
	/// GameGui otherwise). From anywhere else, TopSlider leads up to OptionsMenu and BottomSlider
	/// leads down to Shop. For example, Lobby with BottomSlider gives down, Shop and backToCenter
	/// false; Shop with BottomSlider gives up, Lobby and backToCenter true.
	/// </summary>
	private void GetDirectionAndNextMenuName(MenuChangeSlider slider)
	{
		upDirection = ((slider.name == "TopSlider" && name != "OptionsMenu") ||
			(slider.name == "BottomSlider" && name == "Shop"));

		nextMenuName = string.Empty;

		string gameScene = SceneManager.Instance.CurrentSceneName == "MenuScene" ? "Lobby" : "GameGui";
		
		if (upDirection && name != "Shop")
		{
			nextMenuName = "OptionsMenu";
		}
		
		if (upDirection && name == "Shop")
		{
			nextMenuName = gameScene;
		}
		
		if (!upDirection && name != "OptionsMenu")
		{
			nextMenuName = "Shop";
		}
		
		if (!upDirection && name == "OptionsMenu")
		{
			nextMenuName = gameScene;
		}

		backToCenter = nextMenuName == gameScene;
	}

	/// <summary>
	/// Hides the arrow on the dragged slider and on the next menu's slider that faces this menu, so
	/// neither shows during the drag.
	/// </summary>
	private void DisableArrowsBeforeSlide(MenuChangeSlider slider)
	{
		slider.ShowArrowImmediately(false, false);

		if (upDirection)
		{
			(Menus[nextMenuName].EventCallback as TankMenu).RealBottomSlider.ShowArrowImmediately(false, false);
		}
		else
		{
			(Menus[nextMenuName].EventCallback as TankMenu).RealTopSlider.ShowArrowImmediately(false, false);
		}
	}

	/// <summary>
	/// After a committed slide, fades in the arrow on the destination's facing slider.
	/// </summary>
	private void EnableArrowsAfterChangeMenu(MenuChangeSlider slider)
	{
		slider.ShowArrowImmediately(false, false);

		if (upDirection)
		{
			(Menus[nextMenuName].EventCallback as TankMenu).RealBottomSlider.ShowArrow(false);
		}
		else
		{
			(Menus[nextMenuName].EventCallback as TankMenu).RealTopSlider.ShowArrow(true);
		}
	}

	/// <summary>
	/// After a cancelled slide, restores this slider's arrow with a fade and the next menu's facing
	/// arrow at once.
	/// </summary>
	private void EnableArrowsAfterBackToPreviousMenu(MenuChangeSlider slider)
	{
		slider.ShowArrow(upDirection);
		
		if (upDirection)
		{
			(Menus[nextMenuName].EventCallback as TankMenu).RealBottomSlider.ShowArrowImmediately(true, false);
		}
		else
		{
			(Menus[nextMenuName].EventCallback as TankMenu).RealTopSlider.ShowArrowImmediately(true, true);
		}
	}

	/// <summary>
	/// Order matters: textures are assigned first, then the planes are positioned, and only then
	/// are they made visible.
	/// </summary>
	private void PrepareTextures(MenuChangeSlider slider)
	{
		RenderMenusToTexture();
		EmplaceTextures(slider);
		SetTexturesEnabled(true);
	}

	/// <summary>
	/// The current menu is always rendered again. A TankMenu destination is rendered only if it has
	/// no snapshot or it is stale, while any other destination always goes through the shared
	/// texture. The moving Other plane always carries the menu that is not staying put: the
	/// destination when leaving, the current menu when returning.
	/// </summary>
	private void RenderMenusToTexture()
	{
		RenderThisMenuToTexture(false);

		TankMenu nextTankMenu = Menus[nextMenuName].EventCallback as TankMenu;
		Texture renderedTexture = null;

		if (nextTankMenu != null)
		{
			if (nextTankMenu.Rendered == null || !nextTankMenu.isRenderedTextureActual)
			{
				(Menus[nextMenuName].EventCallback as TankMenu).BeforeRenderMenuAsDestination(upDirection);
				(Menus[nextMenuName].EventCallback as TankMenu).FillPlayerInfo();
				Menus[nextMenuName].Translate(false);
				nextTankMenu.RenderThisMenuToTexture(true);
				(Menus[nextMenuName].EventCallback as TankMenu).AfterRenderMenuAsDestination(upDirection);
			}

			renderedTexture = nextTankMenu.Rendered;
		}
		else
		{
			RenderMenuToTexture(nextMenuName, ref sharedRenderTexture);
			renderedTexture = sharedRenderTexture;
		}

		Material centerMaterial = centerRenderedMenu.renderer.material;
		Material otherMaterial = otherRenderedMenu.renderer.material;
		
		if (backToCenter)
		{
			centerMaterial.mainTexture = renderedTexture;
			otherMaterial.mainTexture = Rendered;
		}
		else
		{
			centerMaterial.mainTexture = Rendered;
			otherMaterial.mainTexture = renderedTexture;
		}
	}

	/// <summary>
	/// When returning, the Other plane starts exactly over the Center plane. Otherwise it sits just
	/// above the Center plane (up) or below it (down), overlapping it by 75% of the slider
	/// background height so the slider stays visible at the edge.
	/// </summary>
	private void EmplaceTextures(MenuChangeSlider slider)
	{
		GameObject sliderBG = slider.transform.FindChild("Background").gameObject;

		if (backToCenter)
		{
			PositionHelper.AdjustElement(otherRenderedMenu, PositionHelper.Center, centerRenderedMenu, PositionHelper.Center, Axis.X, Axis.Y);
		}
		else if (upDirection)
		{
			PositionHelper.AdjustElement(otherRenderedMenu, PositionHelper.Bottom, centerRenderedMenu, PositionHelper.Top, Axis.X, Axis.Y);
			otherRenderedMenu.transform.position -= new Vector3(0.0f, 0.75f * PositionHelper.GetSize(sliderBG).y, 0.0f);
		}
		else
		{
			PositionHelper.AdjustElement(otherRenderedMenu, PositionHelper.Top, centerRenderedMenu, PositionHelper.Bottom, Axis.X, Axis.Y);
			otherRenderedMenu.transform.position += new Vector3(0.0f, 0.75f * PositionHelper.GetSize(sliderBG).y, 0.0f);
		}
	}

	private void SetTexturesEnabled(bool enabled)
	{
		otherRenderedMenu.renderer.enabled = enabled;
		centerRenderedMenu.renderer.enabled = enabled;
	}

	/// <summary>
	/// Uses a temporary copy of MenuCamera centred on the named menu and cleared to transparent
	/// black. The filter restricts the screenshot to this camera, and the camera object is
	/// destroyed afterwards. The texture goes by ref, so the helper may replace it.
	/// </summary>
	private void RenderMenuToTexture(string menuName, ref RenderTexture renderTexture)
	{
		GameObject cameraGameObject = new GameObject("tmpCamera");
		Camera tmpCamera = cameraGameObject.AddComponent<Camera>();
		tmpCamera.CopyFrom(MenuCamera);
		tmpCamera.clearFlags = CameraClearFlags.SolidColor;
		tmpCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		PositionHelper.AdjustElement(tmpCamera.gameObject, PositionHelper.Center, Menus[menuName].gameObject, PositionHelper.Center, Axis.X, Axis.Y);
		RenderToTextureHelper.MakeScreenshot(camera => camera == tmpCamera, ref renderTexture);
		Destroy(cameraGameObject);
	}

	/// <summary>
	/// The target is the drag-start position moved by the vector from the bottom slider to the top
	/// slider. It is added when leaving a central menu (Lobby, GameGui, FacebookMenu) downward or
	/// another menu upward, and subtracted otherwise. The completion handler then switches menus
	/// and resets the planes.
	/// </summary>
	private void MoveSliderToNextWindow(MenuChangeSlider slider, ActionDelegate onFinish)
	{
		Loading.Instance.Show(TankLoading.MenuSlider, 3, null);

		Vector3 direction = Elements["TopSlider"].transform.position - Elements["BottomSlider"].transform.position;
		Vector3 translation = initNextMenuPosition;
		
		if (((name == "Lobby" || name == "GameGui" || name == "FacebookMenu") && !upDirection) ||
			(name != "Lobby" && name != "GameGui" && name != "FacebookMenu" && upDirection))
		{
			translation += direction;
		}
		else
		{
			translation -= direction;
		}
		
		// If a result screen is the top menu and the destination is Options or Shop, that menu is
		// pushed over it and the result screen is hidden. If a result screen is active under Shop
		// or Options and the destination is GameGui, the top menu is closed and the camera is put
		// 95 units behind GameGui along the forward axis. Any other case goes through
		// TransitionManager.ChangeMenu.
		MoveNextMenuTexture(slider, translation, false, () => 
		{
			if (FindObjectOfType(typeof(FinalScreen)) as FinalScreen != null &&
			    MainMenuManager.Instance.TopMenuName == "FinalScreen" &&
			    (nextMenuName == "OptionsMenu" || nextMenuName == "Shop"))
			{
				MainMenuManager.Instance.AddActiveMenu(nextMenuName);
				SetMenuActive("FinalScreen", false);
			}
			else if (FindObjectOfType(typeof(LevelUp)) as LevelUp != null &&
			         MainMenuManager.Instance.TopMenuName == "LevelUp" &&
			         (nextMenuName == "OptionsMenu" || nextMenuName == "Shop"))
			{
				MainMenuManager.Instance.AddActiveMenu(nextMenuName);
				SetMenuActive("LevelUp", false);
			}
			else if (FindObjectOfType(typeof(Summary)) as Summary != null &&
			         MainMenuManager.Instance.TopMenuName == "Summary" &&
			         (nextMenuName == "OptionsMenu" || nextMenuName == "Shop"))
			{
				MainMenuManager.Instance.AddActiveMenu(nextMenuName);
				SetMenuActive("Summary", false);
			}
			else if (FindObjectOfType(typeof(EndOfBattle)) as EndOfBattle != null &&
				MainMenuManager.Instance.TopMenuName == "EndOfBattle" &&
				(nextMenuName == "OptionsMenu" || nextMenuName == "Shop"))
			{
				MainMenuManager.Instance.AddActiveMenu(nextMenuName);
				SetMenuActive("EndOfBattle", false);
			}
			else if ((IsMenuActive("FinalScreen") ||
			         IsMenuActive("LevelUp") ||
			         IsMenuActive("Summary")
				 	 || IsMenuActive("EndOfBattle")) &&
				(MainMenuManager.Instance.TopMenuName == "Shop" || MainMenuManager.Instance.TopMenuName == "OptionsMenu") &&
				nextMenuName == "GameGui")
			{
				MainMenuManager.Instance.CloseMenu(MainMenuManager.Instance.TopMenuName);
				MenuCamera.transform.position = -Vector3.forward * 95.0f + GameGui.Instance.transform.position;
			}
			else
			{
				TransitionManager.ChangeMenu(nextMenuName);
			}
			
			Loading.Instance.Hide(TankLoading.MenuSlider);
			MainManager.SetMenuOwners(null);

			EnableArrowsAfterChangeMenu(slider);

			// Copies the Other plane's scale to the Center plane and aligns the two, so the next
			// slide starts from matching planes.
			centerRenderedMenu.transform.localScale = otherRenderedMenu.transform.localScale;
			PositionHelper.AdjustElement(otherRenderedMenu, PositionHelper.Center, centerRenderedMenu, PositionHelper.Center, Axis.X, Axis.Y);
		});
	}

	/// <summary>
	/// Animates the Other plane back to where the drag began. If a result screen is active while
	/// Shop or Options is on top, all result screens are hidden so the player stays in that menu.
	/// The camera is then recentred on this menu and the planes are hidden.
	/// </summary>
	private void ReturnSliderToStandardPosition(MenuChangeSlider slider, ActionDelegate onFinish)
	{
		Loading.Instance.Show(TankLoading.MenuSlider, 3, null);

		MoveNextMenuTexture(slider, initNextMenuPosition, true, () =>
        {
			if (IsMenuActive("FinalScreen") ||
			    IsMenuActive("LevelUp") ||
			    IsMenuActive("Summary")
				|| IsMenuActive("EndOfBattle"))
			{
				if (MainMenuManager.Instance.TopMenuName == "Shop" || MainMenuManager.Instance.TopMenuName == "OptionsMenu")
				{
					SetMenuActive("FinalScreen", false);
					SetMenuActive("LevelUp", false);
					SetMenuActive("Summary", false);
					SetMenuActive("EndOfBattle", false);
				}
			}

			Loading.Instance.Hide(TankLoading.MenuSlider);
            PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, gameObject, PositionHelper.Center, Axis.X, Axis.Y);
			SetTexturesEnabled(false);
            EnableArrowsAfterBackToPreviousMenu(slider);
        });
	}

	/// <summary>
	/// The duration is the vertical distance over the camera width, times 0.7; e.g. 5 units with a
	/// width of 10 gives 0.35. At a fraction of 0.02 or less, the plane jumps and onFinish runs
	/// synchronously; otherwise onFinish runs when the transform list finishes.
	/// </summary>
	private void MoveNextMenuTexture(MenuChangeSlider slider, Vector3 position, bool back, ActionDelegate onFinish)
	{
		position.z = otherRenderedMenu.transform.position.z;
		float slideDuration = 0.7f;
		float length = Mathf.Abs((position - otherRenderedMenu.transform.position).y);
		float time = length / PositionHelper.GetSize(MenuCamera).x;

		if (time > 0.02f)
		{
			float percentMoveTime = time * slideDuration;

			SliderPositionTransform slideTransform = new SliderPositionTransform(this, slider, position, percentMoveTime, false, back);
			TransformManager.Instance.AddTransform(otherRenderedMenu, delegate(int id, GameObject obj, ITransform currentTransform, TransformEventType type)
			{
				if (type == TransformEventType.OnListFinished && onFinish != null)
				{
					onFinish.Invoke();
				}
			}, slideTransform);		
		}
		else
		{
			otherRenderedMenu.transform.position = position;
			
			if (onFinish != null)
			{
				onFinish.Invoke();
			}
		}
	}

	/// <summary>
	/// Ignores avatars of other ids. The current avatar is then read from SFSAPIData.Avatar, not
	/// from the argument.
	/// </summary>
	private void OnAvatarLoaded(string fbid, Texture2D avatar)
	{
		if (fbid == SFSAPIData.FBID())
		{
			UpdatePlayerAvatar();
		}
	}

	/// <summary>
	/// Falls back to the chosen tank's avatar when no social avatar is loaded. A scale of -1,-1
	/// with offset 1,1 flips the texture on both axes, the same mapping used for the slide planes.
	/// </summary>
	private void UpdatePlayerAvatar()
	{
		Texture2D avatarFacebook = SFSAPIData.Avatar;
		Material avatarMaterial = avatar.renderer.material;
		avatarMaterial.mainTexture = (avatarFacebook != null) ? avatarFacebook : AvatarHelper.GetAvatarForTank(CurrentPlayer.ChoosenTank);
		avatarMaterial.mainTextureScale = new Vector2(-1.0f, -1.0f);
		avatarMaterial.mainTextureOffset = new Vector2(1.0f, 1.0f);
	}

	/// <summary>
	/// The loading overlay is hidden by a task scheduled 3.0 after the request, whatever becomes of
	/// the ad call.
	/// </summary>
	private void OnMoreGamesClicked()
	{
		if (TutorialMode.IsTutorial)
		{
			return;
		}

		Loading.Instance.Show(gameObject, 2, null);
		Scheduler.Instance.AddTask(3.0f, () => { Loading.Instance.Hide(gameObject); });
		AdsManager.Instance.ShowMoreApps();
	}

	/// <summary>
	/// Acts only on a registered menu that reports active. It also toggles GameGui's two sliders,
	/// so GameGui with those elements must exist whenever such a menu is active.
	/// </summary>
	private void SetMenuActive(string name, bool active)
	{
		if (IsMenuActive(name))
		{
			MainMenuManager.Instance.Menus[name].gameObject.SetActiveRecursively(active);
			MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].gameObject.SetActiveRecursively(active);
			MainMenuManager.Instance.Menus["GameGui"].Elements["BottomSlider"].gameObject.SetActiveRecursively(active);
		}
	}

	/// <summary>
	/// An unregistered name counts as inactive.
	/// </summary>
	private bool IsMenuActive(string name)
	{
		if (MainMenuManager.Instance.Menus.ContainsKey(name) && MainMenuManager.Instance.Menus[name].IsActive)
		{
			return true;
		}
		
		return false;
	}

	private void OptimizeSliders()
	{

	}

	/// <summary>
	/// Position animation for the Other plane that also updates the Center plane's crop on every
	/// step, so the background keeps matching the plane while it glides to its target.
	/// </summary>
	private class SliderPositionTransform : ST.PositionTransform
	{
		private TankMenu menu;
		private MenuChangeSlider slider;
		private float initPercent;
		private float time;
		private bool back;

		private LinearInterpolation lInt;
		
		public SliderPositionTransform(TankMenu menu, MenuChangeSlider slider, Vector3 target, float time, bool objectSpace, bool back) : base(target, time, objectSpace)
		{
			this.menu = menu;
			this.slider = slider;
			this.time = time;
			this.back = back;

			// Same ratio as in AdjustBackgroundMode: the gap between the Other plane's top and the
			// camera top, in camera heights.
			this.initPercent = (PositionHelper.GetPosition(menu.otherRenderedMenu, PositionHelper.Top).y - PositionHelper.GetPosition(MainMenuManager.Instance.MenuCamera, PositionHelper.Top).y) / PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).y;

			// As in the slider update: negated for up-to-center or down-from-center slides.
			if ((menu.backToCenter && menu.upDirection) || (!menu.backToCenter && !menu.upDirection))
			{
				initPercent = -initPercent;
			}

			lInt = new LinearInterpolation(time, initPercent, 0.0f, 1.0f);
			
            // A cancelled leaving slide interpolates toward 0 instead of 1, which keeps 1 minus
            // the value at 1 so that the current menu ends fully shown.
            if (back && !menu.backToCenter)
            {
				lInt = new LinearInterpolation(time, initPercent, 0.0f, 0.0f);
            }
		}

		/// <summary>
		/// Counts the remaining time down and feeds the interpolated value in directly when
		/// returning, or as 1 minus the value when leaving. On the last step it evaluates at time
		/// 0, so the final crop is exact even if the remaining time was not exactly zero.
		/// </summary>
		protected override bool DoTransform(GameObject obj, float dt)
		{
			bool finished = base.DoTransform(obj, dt);

			time -= dt;

			if (menu.backToCenter)
			{
				menu.AdjustBackgroundMode(slider, lInt.GetValue(time), back);
			}
			else
			{
				menu.AdjustBackgroundMode(slider, (1.0f - lInt.GetValue(time)), back);
			}

			if (finished)
			{
				if (menu.backToCenter)
				{
					menu.AdjustBackgroundMode(slider, lInt.GetValue(0.0f), back);
				}
				else
				{
					menu.AdjustBackgroundMode(slider, (1.0f - lInt.GetValue(0.0f)), back);
				}
			}

			return finished;
		}
	}
}
