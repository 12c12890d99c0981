/*
 * Runs the level-up drop-down screen. It works out the rank reached after this round's experience
 * and shows the previous, current and next unlockables with icons, numbers and localized texts. On
 * odd ranks from 3 up it adds a claim button that jumps into the shop's tank choice. Initialize
 * caches child objects by path and hides the screen. OnLoad and BeforeTransition show it again,
 * and FitToResolution lays it out on the first load and again after each translation. Closing
 * happens only through OnLevelUpClosed.
 */
using UnityEngine;

public class LevelUp : MenuEventCallback {
	
/// <summary>
/// These children are found by path in Initialize and stay null until it runs.
/// </summary>
private tk2dSprite Unlockable1;
private tk2dSprite Unlockable2;
private tk2dSprite Unlockable3;

private GameObject Level1;
private GameObject Level3;

private tk2dTextMesh Level1num;
private tk2dTextMesh Level2num;
private tk2dTextMesh Level3num;
	
private tk2dTextMesh NextText;

/// <summary>
/// OnLoad overwrites this value before anything reads it.
/// </summary>
public int level = 2;

/// <summary>
/// When SpriteCollection1 is null, setUnlockable keeps each sprite in its current collection and
/// only changes the sprite id.
/// </summary>
public tk2dSpriteCollectionData SpriteCollection1;
public tk2dSpriteCollectionData SpriteCollection2;
public tk2dSpriteCollectionData SpriteCollection3;
public tk2dSpriteCollectionData SpriteCollection4;

GameObject claim;

/// <summary>
/// This flag limits the first-load layout to one run; later layouts come from AfterTranslation.
/// </summary>
bool firstLoad = true;
/*OnLevelUpClosed trigger closes this drop-down screen.
 * dispatcher must subscribe to this event.
 */
public event ActionDelegate OnLevelUpClosed;

public override void Initialize() {
	Unlockable1 = transform.FindChild("Frame/Unlock1").gameObject.GetComponent<tk2dSprite>();
   	Unlockable2 = transform.FindChild("Frame/Unlock2").gameObject.GetComponent<tk2dSprite>();
   	Unlockable3 = transform.FindChild("Frame/Unlock3").gameObject.GetComponent<tk2dSprite>();
	
   	Level1 = transform.FindChild("Frame/Level1").gameObject;
   	Level3 = transform.FindChild("Frame/Level3").gameObject;
   	
   	Level1num = transform.FindChild("Frame/Level1/Num").gameObject.GetComponent<tk2dTextMesh>();
   	Level2num = transform.FindChild("Frame/Level2/Num").gameObject.GetComponent<tk2dTextMesh>();
   	Level3num = transform.FindChild("Frame/Level3/Num").gameObject.GetComponent<tk2dTextMesh>();
		
   	
   	NextText = transform.FindChild("Frame/Next").gameObject.GetComponent<tk2dTextMesh>();
   	
	claim = transform.FindChild("Frame/Claim").gameObject;
   	
   	// The screen stays hidden until OnLoad or BeforeTransition shows it.
   	gameObject.SetActiveRecursively(false);
   	
}

/*
 * Can bee called after or before appearance animation. Reset all related fields
 * according to concrete existing state 
 */
public override void OnLoad() {
	
	gameObject.SetActiveRecursively(true);
	// Turns event handling back on for both GameGui sliders while this screen is up.
	MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].ResponseForEvents = true;
	MainMenuManager.Instance.Menus["GameGui"].Elements["BottomSlider"].ResponseForEvents = true;
		
	ShopMenu.experienceNotCurrent = true;
	
	// The rank counts this round's experience reward as already added.
	level = GameHelper.GetRank(CurrentPlayer.Experience + Balance.CurrentEconomicBalance.ExperiencePerRound);
	
	setLevel(level);
	
	// The claim button shows for odd levels of 3 or more, such as 3, 5, 7 and 9; BeforeTransition
	// and SetTexts use the same test.
	claim.SetActiveRecursively(level >= 3 && level%2==1);
			
	if (firstLoad) {
		// Passing false lets FitToResolution move the OK button down by six button heights.
		FitToResolution(false);
		firstLoad = false;
	}
			
}
	
/*
 * Can bee called after disappearance animation
 */
public override void OnUnload() {
	gameObject.SetActiveRecursively(false);
}

public override void BeforeTransition(bool isDestination) {
    gameObject.SetActiveRecursively(isDestination);
	if (isDestination) {
		if (level >=3 && level%2==1 ) {
			claim.SetActiveRecursively(true);
		} else {
			claim.SetActiveRecursively(false);
		}
	}
}

public override void OnMenuEvent(MenuElement element, MenuEvent evt) {
	// Only Special events with value 2 act; every other event is ignored.
	if (element.name == "OkButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2) {
        ProcessOkButton();
    } else if (element.name == "Claim" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2) {
        ProcessClaimButton();
    }
}

/*
 * This method can be called by OnAfterTranslation trigger, but only when level up screen
 * is visible. So no race between OnLoad and OnAfterTranslation events
 */
public override void AfterTranslation(Language language) {
	// Passing true sets the OK button's extra downward shift to zero.
	FitToResolution(true);
	SetTexts();
}

// ================================================
// Private methods
// ================================================

public void setLevel(int level) {
	// SetTexts reads the level field, not this parameter; OnLoad sets the field before calling.
	SetTexts();
	
	// At level 1 the previous slot is hidden, and its icon and number stay unset.
	if (level==1) {
		Unlockable1.gameObject.SetActiveRecursively(false);
		Level1.SetActiveRecursively(false);
	} else {
		Unlockable1.gameObject.SetActiveRecursively(true);
		Level1.SetActiveRecursively(true);
		// The side slots use getScale and the middle slot uses getScale2. For example, at level 4
		// the previous slot shows rank 3 (a tank) at 0.6, the middle slot shows 4 (a weapon) at
		// 1.6, and the next slot shows 5 (a tank) at 0.6.
		setUnlockable(Unlockable1, level-1);
		Unlockable1.gameObject.transform.localScale = getScale(level-1); 
		Level1num.text = ""+(level-1);
		Level1num.Commit();
	}
	
	setUnlockable(Unlockable2, level);
	Unlockable2.gameObject.transform.localScale = getScale2(level);
	Level2num.text = ""+level;
	Level2num.Commit();
	
	// The next slot is always shown. For example, at level 10 it asks for level 11, which gets
	// "ico_howtoplay" from SpriteCollection4.
	Unlockable3.gameObject.SetActiveRecursively(true);
	Level3.SetActiveRecursively(true);
	setUnlockable(Unlockable3, level+1);
	Unlockable3.gameObject.transform.localScale = getScale(level+1);
	Level3num.text = ""+(level+1);
	Level3num.Commit();
	
}

private void SetTexts() {
	
	// Rank names sit at text index 30 plus level, and the rank is put into the [RANK] placeholder
	// of text 288.
	string rank = LanguageManager.Instance.Text[30+level];
	transform.FindChild("Frame/Rank").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.Instance.Text[288].Replace("[RANK]", rank);
	transform.FindChild("Frame/Rank").gameObject.GetComponent<tk2dTextMesh>().Commit();
        
	//unlocked part
	string unlocked = LanguageManager.Instance.Text[rewardId(level)];
	// The current reward name replaces [REWARD] in text 289.
	transform.FindChild("Frame/Unlocked").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.Instance.Text[289].Replace("[REWARD]", unlocked);
	transform.FindChild("Frame/Unlocked").gameObject.GetComponent<tk2dTextMesh>().Commit();
        
        
	//next texts
	if (level <= 9) {
		string next = LanguageManager.Instance.Text[rewardId(level+1)];
		// When the claim button shows, the next-reward text is wrapped at 40; otherwise three
		// newlines are added after it.
		if (level >= 3 && level%2==1) { //two buttons
			transform.FindChild("Frame/Next").gameObject.GetComponent<tk2dTextMesh>().text = (LanguageManager.Instance.Text[290].Replace("[NEXTREWARD]", next)).LineBreaks(40);
		} else {
			transform.FindChild("Frame/Next").gameObject.GetComponent<tk2dTextMesh>().text = (LanguageManager.Instance.Text[290].Replace("[NEXTREWARD]", next)).LineBreaks(40) + "\n\n\n";
		}
		transform.FindChild("Frame/Next").gameObject.GetComponent<tk2dTextMesh>().Commit();
	} else {
		// From level 10 up, text 328 is shown in place of a next-reward line.
		transform.FindChild("Frame/Next").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.Instance.Text[328];
		transform.FindChild("Frame/Next").gameObject.GetComponent<tk2dTextMesh>().Commit();
	}
}

/// <summary>
/// Maps a level to a reward text index. Levels 2 to 10 each have an entry, and every other level,
/// including 1, falls back to 49, the same as level 3.
/// </summary>
private int rewardId(int level) {
	switch (level) {
	case 3:
		return 49;
	case 5:
		return 52;
	case 7:
		return 55;
	case 9:
		return 57;
	case 2:
		return 141;
	case 4:
		return 324;
	case 6:
		return 322;
	case 8:
		return 143;
	case 10:
		return 418;
	default:
		return 49;
	}
}

/// <summary>
/// The id given to SwitchCollectionAndSprite is looked up before the switch, so it is looked up
/// again and set afterwards.
/// </summary>
private void setUnlockable(tk2dSprite sprite, int level) {
	if (SpriteCollection1 != null) {
		sprite.SwitchCollectionAndSprite(getUnlockableCollection(level), sprite.GetSpriteIdByName(getUnlockableName(level)));
		sprite.spriteId = sprite.GetSpriteIdByName(getUnlockableName(level));
	} else {
		sprite.spriteId =  sprite.GetSpriteIdByName(getUnlockableName(level));
	}
}

/// <summary>
/// Even levels 2 to 10 name weapon sprites, odd levels 1 to 9 name tank sprites, and levels of 0 or
/// below give "EMPTY". Every other level gets "ico_howtoplay".
/// </summary>
private string getUnlockableName(int level) {
	if (level <= 0) {
		return "EMPTY";
	}
	
	if (level == 2) {
		return "basic_1";
	}
	if (level == 4) {
		return "shotgun";
	}
	if (level == 6) {
		return "grenade";
	}
	if (level == 8) {
		return "shrapnel";
	}
	if (level == 10) {
		return "nuke";
	}
	
	if (level == 1) {
		return "TANK_1";
	}
	if (level == 3) {
		return "TANK_3";
	}
	if (level == 5) {
		return "TANK_8";
	}
	if (level == 7) {
		return "TANK_13";
	}
	if (level == 9) {
		return "TANK_14";
	}
	
	return "ico_howtoplay";
}

/// <summary>
/// Levels 1 and 3 use collection 1, and 5, 7 and 9 use collection 2. Levels above 10 use collection
/// 4, and everything else, such as the even levels or 0, uses collection 3.
/// </summary>
private tk2dSpriteCollectionData getUnlockableCollection(int level) {
	if (level == 1 || level == 3) {
		return SpriteCollection1;
	}
	if (level == 5 || level == 7 || level == 9) {
		return SpriteCollection2;
	}
	if (level > 10) {
		return SpriteCollection4;
	}
	
	return SpriteCollection3;
	
}

/// <summary>
/// Side slots draw odd levels, which are tanks, at 0.6 and all other levels at 1.
/// </summary>
private Vector3 getScale(int level) {
	if (level == 1 || level == 3 || level == 5 || level == 7 || level == 9) {
		return new Vector3(0.6f, 0.6f, 0.6f);
	}
	return new Vector3(1f, 1f, 1f);
}

/// <summary>
/// The middle slot draws odd levels at 1 and all other levels at 1.6.
/// </summary>
private Vector3 getScale2(int level) {
	if (level == 1 || level == 3 || level == 5 || level == 7 || level == 9) {
		return new Vector3(1.0f, 1.0f, 1.0f);
	}
	return new Vector3(1.6f, 1.6f, 1.6f);
}
		

/// <summary>
/// Does nothing when no listener is subscribed.
/// </summary>
private void ProcessOkButton() {
	if (OnLevelUpClosed != null) {
		OnLevelUpClosed();
    }
}

/*
 * Source: ShopMenu, ProcessClaimButton
 */
private void ProcessClaimButton() {
	//copied from ProcessOkButton
	if (OnLevelUpClosed != null) {
		// The screen is closed first, and only then is the tank chosen in the shop.
		OnLevelUpClosed();
    }
	
	// Maps odd levels 3 to 9 to a tank child of TanksSwipe by name; any other level picks "Tank1".
	string tank = "Tank1";
	if (level == 3) {
		tank = "Tank2";
	}
	if (level == 5) {
		tank = "Tank5";
	}
	if (level == 7) {
		tank = "Tank8";
	}
	if (level == 9) {
		tank = "Tank10";
	}
	SwipeChoose2 tanksSwipe = ((ShopMenu.Instance.Elements["TanksSwipe"]) as SwipeChoose2);
	GameObject toChoose = ShopMenu.Instance.Elements["TanksSwipe"].transform.FindChild(tank).gameObject;
	// The tank is selected before MoveToTank opens the shop.
	tanksSwipe.SetChoosenElementImmediately(toChoose);
	
	ShopMenu.MoveToTank();
	OnShopMenuOpen();
}

/*
 * Source: GameGUI, OnShopMenuOpened
 */
private void OnShopMenuOpen() {
	// The WorldScene object is looked up by name on each call.
	WorldScene sceneScript = GameObject.Find("WorldScene").GetComponent<WorldScene>();
	sceneScript.ShowMenu("BottomSlider");
}

    /// <summary>
    /// Fits the level up screen and its content to the resolution,
    /// i.e. resizes and repositions the background and buttons.
    /// </summary>
    public void FitToResolution(bool afterTranslation) {
        // Resize background and its buttons according to its content;
        // then place background below the top slider.

        Vector3 resizeFactor = FitBackgroundWithButtons(transform.FindChild("ResizableMenuWindow").gameObject, "LevelUp");
        // The offset moves the background's top onto the bottom of the top slider's background
        // along Y.
        Vector3 delta = PositionHelper.GetAdjustElement(transform.FindChild("ResizableMenuWindow/Background").gameObject, PositionHelper.Top, Menus["GameGui"].transform.FindChild("TopSlider/Background").gameObject, PositionHelper.Bottom, Axis.Y);
        transform.position += delta;
		// After the move, z is set to 1.05.
		transform.position = new Vector3(transform.position.x, transform.position.y, 1.05f);

        // adjust level up screen to topslider
        PositionHelper.AdjustElement(gameObject, PositionHelper.Top, Menus["GameGui"].transform.FindChild("TopSlider/Background").gameObject, PositionHelper.Bottom, Axis.X);

        // Resize OK button according to its buttons; then align it to the right of a screen.
        PositionHelper.Resize(Elements["OkButton"].gameObject, resizeFactor, Axis.X, Axis.Y);
        // The OK button is first scaled by the background's factor and then aligned to the
        // camera's right edge.
        PositionHelper.AdjustElement(Elements["OkButton"].gameObject, PositionHelper.Right, MainMenuManager.Instance.MenuCamera, PositionHelper.Right, Axis.X);
        //make space for close text button
        float y = Elements["OkButton"].gameObject.GetComponent<tk2dSprite>().gameObject.renderer.bounds.size.y*6;
		
		// After a translation the drop is zero.
		if (afterTranslation) {
        	y = 0;
		}
		
        Elements["OkButton"].transform.position = new Vector3(Elements["OkButton"].transform.position.x, Elements["OkButton"].transform.position.y - y,
                Elements["OkButton"].transform.position.z);
        // The touch box grows by the same width factor as the background.
        Elements["OkButton"].ResizeTouchBox(resizeFactor.x);
    }

    /// <summary>
    /// Fits the background (and the buttons inside it) to an agreed resolution:
    /// 1) resizes a background according to its content,
    /// 2) position title and buttons within a new background components.
    /// </summary>
    /// <returns>Returns a factor by which width of a menu was changed.</returns>
    Vector3 FitBackgroundWithButtons(GameObject background, string backgroundName) {

        // Resize and position the background from buttons content.
        Vector3 resizeFactor = PositionHelper.AdjustSizePerserveAspect(background.transform.FindChild("Background").gameObject, MenuCamera, Axis.X, ScaleWithAppliedAspect.GetScaleWithAppliedAspect(GameCamera.Instance.camera, 0.92f), Axis.X, Axis.Y);

        //NOTE: resizing window and repositioning should actually be the same step

        VerticalButtonsWindow buttonWindowScript = background.GetComponent<VerticalButtonsWindow>();
        // The buttons are resized first, so PositionTitleAndButtons lays them out at their new
        // size.
        buttonWindowScript.ResizeByFactor(resizeFactor, Axis.X, Axis.Y);
        buttonWindowScript.PositionTitleAndButtons();

        // The caller reuses this factor to size the OK button and its touch box.
        return resizeFactor;
    }
}
