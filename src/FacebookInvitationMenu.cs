/*
 * Shows a scrolling, name-sorted list of friends who can be invited, and sends an invite when a
 * row is clicked. The friend list is either 50 generated players (offline) or the friend list
 * data, minus friends whose FBID already maps to a UUID. Only enough rows to cover the camera are
 * created; Update recycles them from one end of the list to the other as the window scrolls, and
 * `first` tracks which player the top row shows. An invite subscribes to the response delegate,
 * then the response handler may grant cash, add the invited enemy or start a game, and rebuild the
 * list. The transition hooks save and restore which world-scene menus were active around this
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FacebookInvitationMenu : TankMenu {
  private class FacebookElementPool: Pool<FacebookElement> {
    private Transform transform;
    public FacebookElementPool(Transform transform) {
      this.transform = transform;
    }
    protected override FacebookElement CreateElement() {
      // Each new row comes from the prefab and is parented at local origin under the transform
      // passed to the constructor, which Awake sets to the buttons window.
      FacebookElement element = ((GameObject)MonoBehaviour.Instantiate(AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/FacebookElement"))).GetComponent<FacebookElement>();
      element.transform.parent = transform;
      element.transform.localPosition = Vector3.zero;
      return element;
    }
  }

  // Element
  private List<FacebookElement> elements = new List<FacebookElement>();
  private FacebookElementPool pool;
  /// <summary>
  /// Static, so the row height is measured once and reused by later instances of this menu.
  /// </summary>
  private static bool wasHeightSet = false;

  // Connections
  private int first;
  /// <summary>
  /// Window position from the previous Update, compared against the current one to tell the scroll
  /// direction.
  /// </summary>
  private float lastWindowPosition = 0;
  /// <summary>
  /// Stays -1 until AfterPosition measures the first row.
  /// </summary>
  private static float elementHeight = -1;
  /// <summary>
  /// Set by BeforeRenderMenuAsDestination, which has already rebuilt the menu, so the next OnLoad
  /// skips a second rebuild; OnLoad clears it.
  /// </summary>
  private bool suppressOnLoad;
  
  // Data
  private static bool wasOfflinePlayersCreated;
  /// <summary>
  /// Static cache, so offline mode shows the same generated friends every time the menu opens.
  /// </summary>
  private static List<TankFacebookFriend> offlinePlayers;
  private List<TankFacebookFriend> players = new List<TankFacebookFriend>();
  /// <summary>
  /// Kept across the asynchronous invite so the response handler knows which friend it answers for;
  /// the flag below marks a first-ever invite, which earns the cash reward.
  /// </summary>
  private TankFacebookFriend currentlyInvitedFriend;
  private bool addCashAfterInvite;

  // Design
  public VerticalButtonsWindow ButtonsWindow;
  public GridTexture Grid;

  // Other
  private bool summaryActive;
  private bool finalActive;
  private bool levelUpActive;
  private bool endOfBattleActive;


  #region Unity 

  public void Awake () {
    base.Awake();

    pool = new FacebookElementPool(ButtonsWindow.transform);

    // Removed again in OnDestroy, so avatar callbacks never reach a destroyed menu.
    SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate 
      += OnAvatarLoaded;
  }

  public void OnDestroy () {
    base.OnDestroy();

    SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate 
      -= OnAvatarLoaded; 
  }

  public void Update() {
    // Recycling only runs while this menu is the top menu.
    if (MainManager != null && IsActive && MainManager.TopMenuName == name) {
      var windowPosition = Window.Position;

      // Up
      if (windowPosition > lastWindowPosition) {
        while (PositionHelper.GetPosition(elements[elements.Count - 1].gameObject, PositionHelper.Bottom).y > 
          PositionHelper.GetPosition(MenuCamera, PositionHelper.Bottom).y && first + elements.Count < players.Count)
        {
          ShowNextElement();
        }
      }

      // Down
      if (windowPosition < lastWindowPosition) {
        // This is the mirror case: while the top row is below the camera's top edge, the bottom
        // row is moved above it, until first is 0.
        while (PositionHelper.GetPosition(elements[0].gameObject, PositionHelper.Top).y < 
          PositionHelper.GetPosition(MenuCamera, PositionHelper.Top).y && first > 0) {
          ShowPreviousElement();
        }
      }

      // Updated on every active frame, so a direction is only seen when the position actually
      // changes.
      lastWindowPosition = windowPosition;
    }
  }

  #endregion

  #region TankMenu

  public override void Initialize() {
    // Offline, the list is filled before base initialization. Online, it is left to BuildMenu.
    if (OfflineMode.IsOffline) {
      RetrievePlayers();
    }

    base.Initialize();

    // One row exists before layout, so AfterPosition can measure a row's height.
    elements.Add(pool.Pop());
  }

  public void AfterPosition() {

    // Runs one frame later. It adds ceil(camera height / row height) + 1 rows: camera 10 and row
    // 1.5 gives ceil(6.67) + 1 = 8, for 9 rows in all.
    Scheduler.Instance.AddTaskAtFrame(1, delegate {
      int count = (int)Mathf.Ceil(PositionHelper.GetSize(MainMenuManager.Instance.camera).y
        / PositionHelper.GetSize(elements[0].gameObject).y) + 1;

      for(int i = 0; i < count; i++) {
        elements.Add(pool.Pop()); 
      }

      // Only the first instance to get here records the height.
      if (!wasHeightSet) {
        elementHeight = PositionHelper.GetSize(elements[0].gameObject).y;
        wasHeightSet = true;
      }

      // Layout is fitted only after all rows exist.
      FitToResolution();
    });

    SetSlidersEnabled(false, false);
  }

  public override void OnLoad() {
    base.OnLoad();

    RebuildMenuIfNeeded();

    suppressOnLoad = false;
  }

  public override void BeforeTransition(bool isDestination) {
    // The list is rebuilt every time the menu is entered.
    if (isDestination) {
      RebuildMenuIfNeeded();
    }

    // Save menus states from FinalScreenMenu and SummaryMenu
    if (isDestination && SceneManager.Instance.CurrentSceneName == "WorldScene") {
      summaryActive = Menus["Summary"].IsActive;
      finalActive = Menus["FinalScreen"].IsActive;
      levelUpActive = Menus["LevelUp"].IsActive;
      endOfBattleActive = Menus["EndOfBattle"].IsActive;
      Background.renderer.enabled = true;
    }

    if (SceneManager.Instance.CurrentSceneName == "WorldScene") {
      // GameGui is parented to the menu camera during the transition, and AfterTransition detaches
      // it again.
      GameGui.Instance.transform.parent = MenuCamera.transform;
    }
  }

  public override void AfterTransition(bool isDestination) {
    // Each branch clears the active menus, so if several flags are set, the last one checked
    // (EndOfBattle) wins.
    if (!isDestination && SceneManager.Instance.CurrentSceneName == "WorldScene") {
      Background.renderer.enabled = false;

      // Restore states
      if (summaryActive) {
        MainManager.ClearActiveMenus();
        MainManager.AddActiveMenu("GameGui");
        MainManager.AddActiveMenu("Summary");
        MainManager.AddActiveMenu("Shop");
      }

      if (finalActive) {
        MainManager.ClearActiveMenus();
        MainManager.AddActiveMenu("GameGui");
        MainManager.AddActiveMenu("FinalScreen");
        MainManager.AddActiveMenu("Shop");
      }

      if (levelUpActive) {
        MainManager.ClearActiveMenus();
        MainManager.AddActiveMenu("GameGui");
        MainManager.AddActiveMenu("LevelUp");
        MainManager.AddActiveMenu("Shop");
      }

      if (endOfBattleActive) {
        MainManager.ClearActiveMenus();
        MainManager.AddActiveMenu("GameGui");
        MainManager.AddActiveMenu("EndOfBattle");
        MainManager.AddActiveMenu("Shop");
      }
    }

    if (SceneManager.Instance.CurrentSceneName == "WorldScene") {
      GameGui.Instance.transform.parent = null;
    }
  }

  public override void OnUnload() {
    base.OnUnload();
  }

  public override void OnMenuEvent(MenuElement element, MenuEvent evt) {
    ProcessTankMenuEvent(element, evt);

    // Shared element clicked
    if (evt.Type == MenuEventType.Special && evt.SpecialValue == 2 && element.name.StartsWith("FacebookItem")) {
      TankFacebookFriend friend = element.GetComponent<FacebookElement>().Player;

      if(!friend.WasInvitedLast24Hours){
        InviteFriend(friend);
      }
      else{
        ShowInviteToSoonDialog(friend);
      }
    }

    // Back
    if (evt.Type == MenuEventType.Special && evt.SpecialValue == 2 && element.name == "BackButton") {
      OnBack();
    }
  }

  public override void OnUncaughtEvent(MenuEvent evt) {
    // Back is ignored while the loading overlay is up, for example during an invite.
    if (Loading.Instance.IsEnabled) {
      return;
    }

    if (evt.Type == MenuEventType.Back) {
      OnBack();
    }
  }

  public override void BeforeRenderMenuAsDestination(bool upDirection) {
    RebuildMenuIfNeeded();

    // The list was just rebuilt, so the OnLoad that follows skips its own rebuild.
    suppressOnLoad = true;
  }

  #endregion

  #region Build

  private void RebuildMenuIfNeeded() {
    if (!suppressOnLoad) {
      Translate(true);
      BuildMenu(false);
      // A full rebuild always scrolls back to the top.
      Window.MoveToPositionImmediately(Window.Minimum);
    }
  }

  private void FitToResolution() {
    // The camera is centred on this menu only while the sliders and back button are fitted against
    // it, then it is put back.
    var previousPosition = MenuCamera.transform.position;    

    PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, gameObject, PositionHelper.Center, Axis.X, Axis.Y);

    var factor3d = FitSlidersToResolution();

    EmplaceSliders(true);
    FitBackButtonToResolution(factor3d);

    MenuCamera.transform.position = previousPosition;
  }

  private void FitBackButtonToResolution(Vector3 factor3d){
    // The back button is scaled by the same factor as the sliders before it is anchored to the
    // camera's left-bottom corner.
    PositionHelper.Resize(Elements["BackButton"].gameObject, factor3d, Axis.X, Axis.Y);
    Elements["BackButton"].GenerateTouchbox();

    PositionHelper.AdjustElement(Elements["BackButton"].gameObject, 
      PositionHelper.LeftBottom, 
      MenuCamera, 
      new Vector3(0, 0.55f, 0), 
      Axis.X, Axis.Y);
  }

  /// <summary>
  /// With savePosition, the rows keep their current `first` (used after an invite). Otherwise they
  /// start from the first player.
  /// </summary>
  private void BuildMenu(bool savePosition) {
    RetrievePlayers(); 

    ResizeBookmark();
    EmplaceAndSetElements(savePosition ? first : 0);
    RebuildScroll();

    // Resetting this stops the next Update from reading the rebuild as a scroll.
    lastWindowPosition = Window.Position;
    
    }

  private void RetrievePlayers() {
    if (OfflineMode.IsOffline) {
      players = CreateOfflinePlayers();
    } else {
      players = GetPlayersFromServer();
    }

    // Sorting uses the default string comparer on names. Offline, this sorts the shared cached
    // list in place.
    players.Sort((p1, p2) => 
      Comparer<string>.Default.Compare(p1.Name, p2.Name)
    );
  }

  private void ResizeBookmark(){
    var factor = PositionHelper.AdjustSizePerserveAspect(Grid.gameObject, MainMenuManager.Instance.MenuCamera,
      Axis.X, ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MainMenuManager.Instance.MenuCamera, 0.92f),
      Axis.X, Axis.Y);

    ButtonsWindow.ResizeTitleByFactor(factor, Axis.X, Axis.Y);
    ButtonsWindow.ExpandRowToFitTitle(ButtonsWindow.TitleRowToExpand);

    Debug.LogError("elementHeight = " + elementHeight);
    // Row 4 is sized to elementHeight × player count, so the scroll range covers every player even
    // though only a few rows exist. With a 1.5 row height and 50 players, that is 75.
    ButtonsWindow.ExpandRowToFitButtonsVertically(4, () => {
      return elementHeight * players.Count;
    });

    ButtonsWindow.PositionTitle();
  }

  private void RebuildScroll() {
    // The scroll touch area is taken from the grid's renderer bounds.
    Window.Elements[0].GenerateTouchbox(Grid.gameObject.renderer.bounds);
    Window.EmplaceElements();
    MenuManager.RetrieveElements();

    RecalculateScrollBounds();
  }

  #endregion

  #region Emplace

  private void EmplaceAndSetElements(int first){
    Debug.Log("EmplaceAndSetElements: first = " + first + " player.count = " + players.Count);

    // `first` is stored before layout because EmplaceElements offsets the first row by it.
    this.first = first;
    EmplaceElements();
    FillElementsWithData();
  }

  private void EmplaceElements() {
    var width = PositionHelper.GetSize(Grid.gameObject).x;
    var paddingFactor = ButtonsWindow.TopPadding * width / PositionHelper.GetSize(Grid.gameObject).y;
    
    // The top padding is scaled by the grid's width-to-height ratio. TopPadding 0.05 on a 10×20
    // grid gives 0.025, so the first row's top sits at 0.975 of the grid height.
    PositionHelper.AdjustElement(elements[0].gameObject,
      PositionHelper.LeftTop, Grid.gameObject, new Vector3(ButtonsWindow.LeftPadding, 1 - paddingFactor), Axis.X, Axis.Y);
    
    var position = elements[0].transform.position;
    // Rows are placed 0.3 units below the window's z.
    position.z = Window.transform.position.z - 300 * 1.0f / 1000.0f;
    elements[0].gameObject.transform.position = position;

    // The first row is pushed down by `first` row heights, so it lands where players[first] would
    // sit in the full list. With first 5 and height 1.5, that is 7.5 units.
    elements[0].transform.position -= PositionHelper
      .FilterVector(PositionHelper.GetSize(elements[0].gameObject), 0, Axis.Y) * first;
    
    // Each further row hangs from the bottom of the one before it.
    for (int i = 1; i < elements.Count; i++) {
      PositionHelper.AdjustElement(elements[i].gameObject,
        PositionHelper.LeftTop, elements[i - 1].gameObject, PositionHelper.LeftBottom, Axis.X, Axis.Y, Axis.Z);
    }
  }

  private void FillElementsWithData() {
    var unused = 0;

    for (int i = 0; i < elements.Count; i++) {
      // Rows past the end of the list are hidden and renamed Unused0, Unused1 and so on.
      if (i + first < players.Count) {
        elements[i].gameObject.SetActiveRecursively(true);
        elements[i].Initialize(players[i + first], i + first);
      } else {
        elements[i].name = "Unused" + unused;
        elements[i].gameObject.SetActiveRecursively(false);
        unused++;
      }
    }
  }
  #endregion

  #region Data

  private List<TankFacebookFriend> CreateOfflinePlayers() {
    // Fifty random friends are generated once per process, then returned from the cache.
    if (wasOfflinePlayersCreated) {
      return offlinePlayers;
    }

    wasOfflinePlayersCreated = true;

    var playersCount = 50;

    offlinePlayers = new List<TankFacebookFriend>(playersCount);

    for (int i = 0; i < playersCount; i++) {
      offlinePlayers.Add(TankFacebookFriend.Random());
    }

    return offlinePlayers;
  }

  private List<TankFacebookFriend> GetPlayersFromServer() {
    var shareableFriends = new List<TankFacebookFriend>(SFSAPIData.FacebookFriendList.Count);

    foreach (var dataFriend in SFSAPIData.FacebookFriendList.Values) {
      // Friends whose FBID already has a UUID mapping are left out.
      if (!SFSAPIData.FBIDtoUUID.ContainsKey(dataFriend.FBID)) {
        shareableFriends.Add(new TankFacebookFriend(dataFriend));
      }
    }

    return shareableFriends;
  }

  #endregion

  #region Scroll

  private void RecalculateScrollBounds() {
    // The scroll limits are read at 75% and 25% of the top and bottom slider backgrounds.
    Window.SetMinimumAndMaximumWithPosition(
      PositionHelper.GetPosition(Elements["TopSlider"].transform.FindChild("Background").gameObject, new Vector3(0.5f, 0.75f, 0)),
      PositionHelper.GetPosition(Elements["BottomSlider"].transform.FindChild("Background").gameObject, new Vector3(0.5f, 0.25f, 0))
    );

    // Scrolling may overshoot by half the camera height, expressed as a fraction of the window
    // length.
    Window.MaxPositionOutOfRange = (0.5f * PositionHelper.GetSize(MenuCamera).y) / Window.Length;
  }

  private void ShowNextElement() {
    // After RemoveAt, elements.Count is one less, so first + Count indexes the player just past
    // the last remaining row. With first 0 and 9 rows, first becomes 1, Count 8, and player 9 is
    // loaded.
    if (first + elements.Count < players.Count) {
      var element = elements[0];
      first++;
      elements.RemoveAt(0);
      element.Initialize(players[first + elements.Count], first + elements.Count);

      PositionHelper.AdjustElement(element.gameObject,
        PositionHelper.LeftTop, elements[elements.Count - 1].gameObject, PositionHelper.LeftBottom, Axis.X, Axis.Y);

      elements.Add(element);
    }
  }

  private void ShowPreviousElement() {
    if (first > 0) {
      var element = elements[elements.Count - 1];
      first--;
      elements.RemoveAt(elements.Count - 1);
      // The bottom row is reused for the new top player, players[first].
      element.Initialize(players[first], first);

      PositionHelper.AdjustElement(element.gameObject,
        PositionHelper.LeftBottom, elements[0].gameObject, PositionHelper.LeftTop, Axis.X, Axis.Y);

      elements.Insert(0, element);
    }
  }

  #endregion

  #region FacebookSharing

  private void InviteFriend(TankFacebookFriend player) {
    Loading.Instance.Show(TankLoading.FriendInviting, 3, "Inviting...");

    currentlyInvitedFriend = player;
    // The cash reward applies only if this friend was never invited before.
    addCashAfterInvite = !currentlyInvitedFriend.WasInvitedAnyTime;

    // The handler is subscribed before the request is sent, and it unsubscribes itself on the
    // matching response.
    SFSAPIExtensionResponses.onRequestResponse += OnInviteFriendResponse;

    if (!OfflineMode.IsOffline) {
      SFSAPIExtensionRequests.IniviteByFacebook(player.FbId);
    }

    // Offline, a successful response with an empty object is raised after one second. It has no
    // "d" key, so it takes the cash-and-rebuild path.
    if (OfflineMode.IsOffline) {
      Scheduler.Instance.AddTask(1.0f, delegate {
        SFSAPIExtensionResponses.onRequestResponse(
          RequestType.REQUEST_INVITE_FRIEND,
          SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR,
          new Sfs2X.Entities.Data.SFSObject()
        );
      });
    }
  }

  private void ShowInviteToSoonDialog(TankFacebookFriend friend){ 
    // The [X], [Y] and [Z] placeholders become two-digit hours, minutes and seconds: 3h 7m 45s
    // gives 03, 07, 45.
    string dialogText = LanguageManager.Instance.Text[(int)DialogID.YOU_CAN_SHARE_AFTER];

    dialogText = dialogText.Replace(
      "[X]", friend.TimeToNextInvite.Hours<10 ? "0"+friend.TimeToNextInvite.Hours : ""+friend.TimeToNextInvite.Hours);
    dialogText = dialogText.Replace(
      "[Y]", friend.TimeToNextInvite.Minutes<10 ? "0"+friend.TimeToNextInvite.Minutes : ""+friend.TimeToNextInvite.Minutes);
    dialogText = dialogText.Replace(
      "[Z]", friend.TimeToNextInvite.Seconds<10 ? "0"+friend.TimeToNextInvite.Seconds : ""+friend.TimeToNextInvite.Seconds);

    ShowInfoDialog(dialogText);
  }

  #endregion

  #region Events

  private void OnAvatarLoaded(string fbid, Texture2D avatar) {
    // Through the scheduler, only rows currently showing this FBID refresh their avatar.
    Scheduler.Instance.AddTaskAtFrame(0, delegate {
      foreach (var element in elements) {
        if (element.Player != null && element.Player.FbId == fbid) {
          element.UpdateAvatar();
        }
      }
    });
  }

  private void OnInviteFriendResponse(RequestType type,  SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, Sfs2X.Entities.Data.SFSObject parameters) {
    // Responses of other request types are ignored, and the subscription stays in place.
    if (type != RequestType.REQUEST_INVITE_FRIEND) {
      return;
    }

    SFSAPIExtensionResponses.onRequestResponse -= OnInviteFriendResponse;

    if (errorCode != SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR) {
      OnInviteError(errorCode, 0);
    } else {
      OnInviteSuccess(parameters);
    }
  }
  
  /// <summary>
  /// On an error, the only step is hiding the loading overlay.
  /// </summary>
  private void OnInviteError(SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, byte status) {
    Loading.Instance.Hide(TankLoading.FriendInviting);
  }
  
  private void OnInviteSuccess(Sfs2X.Entities.Data.SFSObject parameters) {
    Loading.Instance.Hide(TankLoading.FriendInviting);

    // With a "d" payload, cash is added unless the friend was deleted. If "d" holds a UUID "u",
    // the enemy is added to the final screen with a dialog in the world scene; elsewhere, the
    // lobby refreshes and a game with that enemy starts loading.
    if (parameters.ContainsKey("d")) {
      if (addCashAfterInvite && !currentlyInvitedFriend.WasDeleted) {
        CurrentPlayer.Cash += Balance.CurrentEconomicBalance.GoldForInvite;
      }

      var info = parameters.GetSFSObject("d") as Sfs2X.Entities.Data.SFSObject;

      if (info.ContainsKey("u")) {
        var enemyUUID = info.GetUtfString("u");
        TankPlayer enemy = TankPlayer.GetPlayerForUUID(enemyUUID);

        if (SceneManager.Instance.CurrentSceneName == "WorldScene") {
          (MainMenuManager.Instance.Menus["FinalScreen"].EventCallback as FinalScreen)
            .AddInvitedEnemy(enemy);

          MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[(int)DialogID.INVITED_ENEMY_WILL_APPEAR].Replace("[NAME]", enemy.Name),
            (DialogWindow dialog, int button) => {}, new [] {2});

          BuildMenu(true);
        } else {
          (Menus["Lobby"].EventCallback as Lobby).Refresh(false);
          
          GameManager.InitializeGameWithEnemy(enemy);
          Loading.Instance.Show(TankLoading.StartGame, 1, LanguageManager.Instance.Text[277]);    
          SceneManager.Instance.LoadSceneAsync("WorldScene", (oldScene, newScene) => {
            Loading.Instance.Hide(TankLoading.StartGame);
          });
        }
      } 
    } else {
      // Without "d", any cash reward is synchronized first, and the menu is rebuilt once
      // synchronization calls back.
      if (addCashAfterInvite) {
        CurrentPlayer.Cash += Balance.CurrentEconomicBalance.GoldForInvite;
        CurrentPlayer.Synchronize((successed, obj) => {
          Loading.Instance.Hide(TankLoading.FriendInviting);

          BuildMenu(true);
        });
      } else {
        BuildMenu(true);
      }
    }
  }

  private void OnBack() {
    // In the world scene, Back returns to the shop; elsewhere, it returns to the previous menu.
    TransitionManager.ChangeMenu(SceneManager.Instance.CurrentSceneName == "WorldScene" ? "Shop" : MainManager.PreviousMenu);
  }

  #endregion
}
