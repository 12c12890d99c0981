/*
 * Shows a player's lobby list as a scrollable column of pooled LobbyElement rows inside a
 * VerticalButtonsWindow, with one extra trailing button that either loads more rows or pads out a
 * one-row list. SetPlayers replaces the player list and rebuilds everything through Refresh.
 * Refresh takes rows from LobbyElementPool, sorts players, binds each row to a player, lays the
 * rows out and sizes the grid and the scroll area. Expand and DeleteFriend change the list in
 * place with scale animations run by TransformManager, while a nested per-frame transform keeps
 * re-laying out the window until they end. Facebook avatar loads arrive through a static delegate
 * and are routed to rows by Fbid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LinearSizeTransform = ST.LinearSizeTransform;

public class LobbyBookmark : MonoBehaviour
{
    /// <summary>
    /// Per-frame layout driver attached to the bookmark's own GameObject while rows grow or shrink.
    /// Each step repositions title and buttons, resizes the grid, moves the changing rows, re-lays
    /// out the whole lobby window and re-centers the one-element button. It reports completion once
    /// its countdown drops below zero.
    /// </summary>
    private class UpdateButtonWindowTransform : ITransform
    {
        private Lobby lobby;
        private LobbyBookmark bookmark;
        /// <summary>
        /// Remaining seconds; callers pass slightly more than the size animation's duration so that
        /// a layout step still runs after the scaling ends.
        /// </summary>
        private float time;
        /// <summary>
        /// addMore selects the expand path or the delete path; oneElement is true when a delete
        /// will leave exactly one row, the one case where OneElementButton stays active.
        /// </summary>
        private bool addMore;
        private bool oneElement;

        /// <summary>
        /// Bounds of the first row, captured once at construction before any shrinking, so the
        /// deleted row is steered toward a fixed point even while other rows shift.
        /// </summary>
        private Vector3 firstElementMin;
        private Vector3 firstElementMax;

        public UpdateButtonWindowTransform(Lobby lobby, LobbyBookmark bookmark, float time, bool addMore, bool oneElement)
        {
            this.lobby = lobby;
            this.bookmark = bookmark;
            this.time = time;
            this.addMore = addMore;
            this.oneElement = oneElement;

            if (!addMore)
            {
                firstElementMin = bookmark.elements[0].gameObject.renderer.bounds.min;
                firstElementMax = bookmark.elements[0].gameObject.renderer.bounds.max;
            }
        }

        protected override bool DoTransform(GameObject obj, float dt)
        {
            time -= dt;

            bookmark.ButtonsWindow.PositionTitleAndButtons();
            bookmark.Resize();
            if (addMore)
                bookmark.AdjustElementsProcessedAddMore();
            else
                bookmark.AdjustElementDeleted(firstElementMin, firstElementMax);

            lobby.Window.EmplaceElements();

            bookmark.AdjustOneElement();

            // Resize reactivates the bookmark recursively, which turns OneElementButton on too, so
            // it is switched off again each frame unless the delete leaves a single row.
            if (!oneElement)
                bookmark.DisableOneElementButton();

            // True once the countdown passes below zero, marking this transform as done.
            return time < 0;
        }
    }

    /// <summary>
    /// Rows added per Expand and also the starting cap on visible rows; maxElementsToShow only
    /// grows from here, in steps of this size.
    /// </summary>
    private const int ElementsToShowForAddMore = 5;

    public GridTexture Grid;
    public VerticalButtonsWindow ButtonsWindow;
    public ScrollableWindowElement ScrollableElement;
    public GameObject AddMoreButton;
    public GameObject OneElementButton;
    public tk2dTextMesh AddMoreText;

    public tk2dTextMesh TitleText;

    public int TitleId;

    /// <summary>
    /// Rows currently bound, in display order; after Refresh, index i shows players[i].
    /// </summary>
    private List<LobbyElement> elements = new List<LobbyElement>();
    private List<TankPlayer> players = new List<TankPlayer>();
    /// <summary>
    /// Rows shown by the last Refresh, equal to min(maxElementsToShow, players.Count); IsVisible
    /// and the trailing-button choices read it.
    /// </summary>
    private int currentShownElements;
    private int maxElementsToShow = ElementsToShowForAddMore;
    /// <summary>
    /// Rows created by the latest Expand that are still animating in; they are appended to elements
    /// from that animation's finish callback.
    /// </summary>
    private LobbyElement[] elementsToProcessInAddMore;
    /// <summary>
    /// Lookups rebuilt on each Refresh from the shown rows: fbid routes avatar loads, uuid finds
    /// the row to delete.
    /// </summary>
    private Dictionary<string, LobbyElement> fbidToElement = new Dictionary<string, LobbyElement>();
    private Dictionary<string, LobbyElement> uuidToElement = new Dictionary<string, LobbyElement>();
    /// <summary>
    /// Row shrinking away in the current delete animation; AdjustElementDeleted moves it each
    /// frame.
    /// </summary>
    private LobbyElement elementToDelete;

    /// <summary>
    /// Extra height added to the scroll touch box, 2% of the menu camera width, set in
    /// FitToResolution.
    /// </summary>
    private float marginV;

    public bool IsVisible { get { return currentShownElements > 0; } }

    public void Awake()
    {
        // Paired with the removal in OnDestroy so the static delegate no longer calls into a
        // destroyed bookmark.
        SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate += OnAvatarLoaded;
    }

    public void OnDestroy()
    {
        SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate -= OnAvatarLoaded;
    }

    public void Initialize()
    {
        TitleText.text = LanguageManager.Instance.Text[TitleId];
        TitleText.Commit(true);

        // Sets marginV, which every later Resize adds to the scroll box height.
        FitToResolution();
    }

    public void SetPlayers(TankPlayer[] players)
    {
        // Copies the array so later sorting and removals leave the caller's array alone; null
        // means an empty lobby, which Resize turns into a hidden bookmark.
        this.players = players != null ? new List<TankPlayer>(players) : new List<TankPlayer>();

        Refresh();
    }

    /// <summary>
    /// Example: with 12 players and 5 rows, maxElementsToShow becomes 10 and increment is
    /// min(10,12)-5 = 5; the next call gives min(15,12)-10 = 2; a third gives 0 and only calls
    /// onFinish.
    /// </summary>
    public void Expand(ActionDelegate onFinish)
    {
        maxElementsToShow += ElementsToShowForAddMore;

        var increment = Math.Min(maxElementsToShow, players.Count) - elements.Count;

        if (increment == 0)
        {
            if (onFinish != null)
                onFinish();

            return;
        }

        CreateLobbyElementsForShowMore(increment);

        InsertShowMoreElementsIntoButtonWindow();

        StartShowMoreAnimation(onFinish);

        InitButtonsWindowToShowMore();
    }

    /// <summary>
    /// Unknown uuids are ignored and onFinish is not called; the player leaves players at once,
    /// while the row stays in elements until its shrink finishes.
    /// </summary>
    public void DeleteFriend(string uuid, ActionDelegate onFinish)
    {
        LobbyElement element;
        if (uuidToElement.TryGetValue(uuid, out element))
        {
            RemovePlayer(uuid);
            elementToDelete = element;
            DeleteFriendAnimation(element, onFinish);
        }
    }

    private void RemovePlayer(string uuid)
    {
        // Only the first matching player is removed; the break is required because removing from a
        // List during foreach makes the next MoveNext throw InvalidOperationException.
        foreach (var player in players)
        {
            if (player.UUID == uuid)
            {
                players.Remove(player);
                break;
            }
        }
    }

    /// <summary>
    /// New rows continue the numbering: with 5 rows present, count 3 binds players[5..7] at
    /// positions 5, 6 and 7, which keeps the alternating background stripes.
    /// </summary>
    private void CreateLobbyElementsForShowMore(int count)
    {
        elementsToProcessInAddMore = new LobbyElement[count];
        for (int i = 0; i < count; i++)
        {
            elementsToProcessInAddMore[i] = LobbyElementPool.Instance.Pop();
            elementsToProcessInAddMore[i].Initialize(players[elements.Count + i], elements.Count + i);
        }
    }

    private void InsertShowMoreElementsIntoButtonWindow()
    {
        GameObject[] elementObjects = new GameObject[elementsToProcessInAddMore.Length];
        for (int i = 0; i < elementsToProcessInAddMore.Length; i++)
            elementObjects[i] = elementsToProcessInAddMore[i].gameObject;

        ButtonsWindow.Buttons = ButtonsWindow.Buttons.Insert(elements.Count - 1, elementObjects);
    }

    /// <summary>
    /// With two or more rows, the row shrinks while the window re-lays out around it; with a single
    /// row, the whole bookmark shrinks over 1 s instead.
    /// </summary>
    private void DeleteFriendAnimation(LobbyElement element, ActionDelegate onFinish)
    {
        float duration = 0.5f;

        if (elements.Count > 1)
        {
            TransformManager.Instance.AddTransform(element.gameObject, new LinearSizeTransform(Vector3.zero, duration));

            UpdateButtonWindowTransform buttonWindowUpdateTransform = new UpdateButtonWindowTransform(MainMenuManager.Instance.Menus["Lobby"].EventCallback as Lobby, this, duration + 0.01f, false, elements.Count == 2);
            TransformManager.Instance.AddTransform(gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType type)
            {
                if (type == TransformEventType.OnListFinished && onFinish != null)
                {
                    // Goes back to the pool only after the shrink; the pool resets its scale and
                    // parent for reuse.
                    LobbyElementPool.Instance.Push(element);

                    elements.Remove(element);

                    onFinish();
                }

            }, buttonWindowUpdateTransform);

            // Going from two rows to one brings back OneElementButton: it starts at zero scale, is
            // inserted before the last window button and grows to its original scale alongside the
            // shrinking row.
            if (elements.Count == 2)
            {
                var endScale = OneElementButton.transform.localScale;
                OneElementButton.transform.localScale = Vector3.zero;

                EnableOneElementButton();
                ButtonsWindow.SetButtons(ButtonsWindow.Buttons.Insert(ButtonsWindow.Buttons.Length - 1, OneElementButton));

                TransformManager.Instance.AddTransform(OneElementButton, delegate(int id, GameObject obj, ITransform transform, TransformEventType type)
                {
                }, new LinearSizeTransform(endScale, duration));
            }
        }
        else
        {
            // oldScale is put back in the callback because LinearSizeTransform leaves the bookmark
            // at zero scale.
            var oldScale = transform.localScale;
            TransformManager.Instance.AddTransform(gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType type)
            {
                if (type == TransformEventType.OnListFinished && onFinish != null)
                {
                    this.transform.localScale = oldScale;
                    onFinish();
                }
            }, new LinearSizeTransform(Vector3.zero, 1f));
        }
    }

    private void StartShowMoreAnimation(ActionDelegate onFinish)
    {
        float duration = 0.5f;

        // Each new row is set to zero scale and grows back over half a second to the scale it had
        // after being popped and fitted.
        for (int i = 0; i < elementsToProcessInAddMore.Length; i++)
        {
            var endScale = elementsToProcessInAddMore[i].transform.localScale;

            elementsToProcessInAddMore[i].transform.localScale = Vector3.zero;

            TransformManager.Instance.AddTransform(elementsToProcessInAddMore[i].gameObject, new LinearSizeTransform(endScale, duration));
        }

        UpdateButtonWindowTransform buttonWindowUpdateTransform = new UpdateButtonWindowTransform(MainMenuManager.Instance.Menus["Lobby"].EventCallback as Lobby, this, duration + 0.001f, true, false);
        TransformManager.Instance.AddTransform(gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType type)
        {
            if (type == TransformEventType.OnListFinished && onFinish != null)
            {
                elements.AddRange(elementsToProcessInAddMore);

                onFinish();
            }
        }, buttonWindowUpdateTransform);

        // When this batch reaches the end of the player list, AddMore shrinks away. Once it is
        // disabled, its scale is restored about a frame later so a later Refresh can show it at
        // full size.
        if (elementsToProcessInAddMore.Length + elements.Count >= players.Count)
        {
            Vector3 tmpAddMoreLocalScale = AddMoreButton.transform.localScale;
            TransformManager.Instance.AddTransform(AddMoreButton, delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
            {
                if (t != TransformEventType.OnListFinished)
                    return;
                DisableAddMoreButton();
                Scheduler.Instance.AddTask(0.011f /*wait about a frame*/, delegate()
                {
                    AddMoreButton.transform.localScale = tmpAddMoreLocalScale;
                });
            }, new LinearSizeTransform(Vector3.zero, duration));
        }
    }

    /// <summary>
    /// Reparents the new rows under the bookmark, as InsertElementsIntoWindow does for Refresh
    /// rows, then lays the window out once.
    /// </summary>
    private void InitButtonsWindowToShowMore()
    {
        for (int i = 0; i < elementsToProcessInAddMore.Length; i++)
            elementsToProcessInAddMore[i].transform.parent = transform;

        ButtonsWindow.PositionTitleAndButtons();
    }

    /// <summary>
    /// Reads elements[0], so at least one bound row must exist; aligns each new row and AddMore to
    /// the first row's center along default(Axis).
    /// </summary>
    private void AdjustElementsProcessedAddMore()
    {
        foreach (var element in elementsToProcessInAddMore)
            PositionHelper.AdjustElement(element.gameObject, PositionHelper.Center, elements[0].gameObject, PositionHelper.Center, default(Axis));

        PositionHelper.AdjustElement(AddMoreButton, PositionHelper.Center, elements[0].gameObject, PositionHelper.Center, default(Axis));
    }

    private void AdjustOneElement()
    {
        // Also reads elements[0], so it needs a bound row.
        PositionHelper.AdjustElement(OneElementButton, PositionHelper.Center, elements[0].gameObject, PositionHelper.Center, default(Axis));
    }

    /// <summary>
    /// Moves the deleted row so its center sits at the center point of the first row's bounds
    /// recorded when the delete began, found by interpolating min..max with PositionHelper.Center.
    /// </summary>
    private void AdjustElementDeleted(Vector3 min, Vector3 max)
    {
        var s = PositionHelper.GetPosition(elementToDelete.gameObject, PositionHelper.Center);
        var e = new Vector3(MathHelper.LerpNonBounds(min.x, max.x, PositionHelper.Center.x),
                            MathHelper.LerpNonBounds(min.y, max.y, PositionHelper.Center.y),
                            MathHelper.LerpNonBounds(min.z, max.z, PositionHelper.Center.z));

        PositionHelper.Move(elementToDelete.gameObject, e - s, default(Axis));
    }

    /// <summary>
    /// Scales both trailing buttons with the same width rule as LobbyElement.FitToResolution so
    /// they match the rows, and rebuilds their touch boxes after scaling so taps follow the new
    /// size.
    /// </summary>
    private void FitToResolution()
    {
        PositionHelper.AdjustSizePerserveAspect(AddMoreButton.gameObject, MainMenuManager.Instance.MenuCamera, Axis.X,
            0.8032224f * (ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MainMenuManager.Instance.MenuCamera, 0.92f) / 0.92f), Axis.X, Axis.Y);

        PositionHelper.AdjustSizePerserveAspect(OneElementButton.gameObject, MainMenuManager.Instance.MenuCamera, Axis.X,
            0.8032224f * (ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MainMenuManager.Instance.MenuCamera, 0.92f) / 0.92f), Axis.X, Axis.Y);

        AddMoreButton.GetComponent<MenuElement>().GenerateTouchbox();
        OneElementButton.GetComponent<MenuElement>().GenerateTouchbox();

        marginV = 0.02f * PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x;
    }

    private void Refresh()
    {
        // Order matters: rows exist before binding, players are sorted before binding, layout
        // follows binding, and the two button setters run after Resize because Resize activates
        // the whole hierarchy.
        AllocLobbyElements(Math.Min(maxElementsToShow, players.Count));
        SortPlayers();
        InitializeElementsWithPlayers();
        InsertElementsIntoWindow();
        Resize();
        SetAddMoreButton();
        SetOneElementButton();
    }

    /// <summary>
    /// Trims from the front or pops from the pool until there are count rows. With 7 rows and count
    /// 5, diff is 2 and elements[0] is pushed twice; with 2 rows and count 5, diff is -3 and three
    /// rows are popped.
    /// </summary>
    private void AllocLobbyElements(int count)
    {
        int diff = elements.Count - count;
        for (; diff > 0; diff--)
        {
            LobbyElementPool.Instance.Push(elements[0]);
            elements.RemoveAt(0);
        }

        for (; diff < 0; diff++)
            elements.Add(LobbyElementPool.Instance.Pop());

        currentShownElements = count;
    }

    private void SortPlayers()
    {
        // Most recent LastChangeTime first, because the comparison is negated; ties are broken by
        // Name ascending.
        players.Sort(delegate(TankPlayer x, TankPlayer y)
        {
            int res = Comparer<DateTime>.Default.Compare(x.LastChangeTime, y.LastChangeTime);
            if (res != 0)
                return -res;

            return Comparer<string>.Default.Compare(x.Name, y.Name);
        });
    }

    private void InitializeElementsWithPlayers()
    {
        // Dictionary.Add throws ArgumentException if two shown players share a non-empty Fbid or
        // UUID; players without one are left out of that lookup.
        fbidToElement.Clear();
        uuidToElement.Clear();

        for (int i = 0; i < currentShownElements; i++)
        {
            if (!String.IsNullOrEmpty(players[i].Fbid))
                fbidToElement.Add(players[i].Fbid, elements[i]);

            if (!String.IsNullOrEmpty(players[i].UUID))
                uuidToElement.Add(players[i].UUID, elements[i]);

            elements[i].Initialize(players[i], i);
        }
    }

    /// <summary>
    /// Slots are the shown rows plus at most one trailing button. maxElementsToShow starts at 5 and
    /// only grows, so one shown row means exactly one player and the two increments never both
    /// apply: 1 player gives [row, OneElementButton], while 7 players with 5 shown give [5 rows,
    /// AddMore].
    /// </summary>
    private void InsertElementsIntoWindow()
    {
        int count = currentShownElements;

        if (currentShownElements < players.Count)
            count++;

        if (currentShownElements == 1)
            count++;

        var buttons = new GameObject[count];
        for (int i = 0; i < currentShownElements; i++)
        {
            buttons[i] = elements[i].gameObject;
            buttons[i].transform.parent = transform;
        }

        if (currentShownElements < players.Count)
            buttons[count - 1] = AddMoreButton;
        if (currentShownElements == 1)
            buttons[count - 1] = OneElementButton;

        ButtonsWindow.SetButtons(buttons);
        ButtonsWindow.PositionTitleAndButtons();

        // Each button is aligned to the window on Z and then shifted 2 units toward negative Z.
        for (int i = 0; i < buttons.Length; i++)
        {
            PositionHelper.AdjustElement(buttons[i], PositionHelper.Center, ButtonsWindow.gameObject, Vector3.zero, Axis.Z);
            buttons[i].transform.position = buttons[i].transform.position - new Vector3(0, 0, 2);
        }
    }

    private void SetOneElementButton()
    {
        if (currentShownElements == 1)
        {
            EnableOneElementButton();
        }
        else
        {
            DisableOneElementButton();
        }
    }

    private void EnableOneElementButton()
    {
        OneElementButton.SetActiveRecursively(true);
        OneElementButton.GetComponent<MenuElement>().ResponseForEvents = true;
    }

    private void DisableOneElementButton()
    {
        OneElementButton.SetActiveRecursively(false);
        OneElementButton.GetComponent<MenuElement>().ResponseForEvents = false;
    }

    private void SetAddMoreButton()
    {
        if (currentShownElements < players.Count)
            EnabledAddMoreButton();
        else
            DisableAddMoreButton();
    }

    /// <summary>
    /// The label counts the next batch: with 12 players and 5 shown, toShow is 7 and [x] becomes 5;
    /// with 6 players and 5 shown, a separate single-item text is used. The sprite continues the
    /// stripes by the parity of the shown count.
    /// </summary>
    private void EnabledAddMoreButton()
    {
        int toShow = players.Count - currentShownElements;

        AddMoreButton.SetActiveRecursively(true);

        if (toShow == 1)
            AddMoreText.text = LanguageManager.Instance.Text[21];
        else
            AddMoreText.text = LanguageManager.Instance.Text[20].Replace("[x]", Math.Min(ElementsToShowForAddMore, toShow).ToString());

        AddMoreText.Commit();

        AddMoreButton.GetComponent<MenuElement>().ResponseForEvents = true;
        AddMoreButton.GetComponent<tk2dSprite>().spriteId = AddMoreButton.GetComponent<tk2dSprite>().GetSpriteIdByName(
            (currentShownElements % 2 == 0) ? "bar_C1" : "bar_C2");
    }

    private void DisableAddMoreButton()
    {
        AddMoreButton.SetActiveRecursively(false);
        AddMoreButton.GetComponent<MenuElement>().ResponseForEvents = false;
    }

    private void Resize()
    {
        Resize(true);
    }

    /// <summary>
    /// changeActive switches the whole hierarchy on or off depending on whether any players remain.
    /// SetActiveRecursively would also wake AddMore, so an AddMore that was inactive is disabled
    /// again.
    /// </summary>
    private void Resize(bool changeActive)
    {
        Vector3 factor = PositionHelper.AdjustSizePerserveAspect(Grid.gameObject, MainMenuManager.Instance.MenuCamera, Axis.X,
            ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MainMenuManager.Instance.MenuCamera, 0.92f), Axis.X, Axis.Y);

        ButtonsWindow.ResizeTitleByFactor(factor, Axis.X, Axis.Y);

        if (players.Count > 0)
        {
            if (changeActive)
            {
                var wasAddMoreActive = AddMoreButton.active;

                gameObject.SetActiveRecursively(true);

                if (!wasAddMoreActive)
                    DisableAddMoreButton();
            }

            ButtonsWindow.PositionTitleAndButtons();

            // The scroll touch area starts at the grid's local Y and spans the grid height plus
            // marginV.
            Vector3 gridSize = PositionHelper.GetSize(Grid.gameObject);
            ScrollableElement.TouchBoxX = 0;
            ScrollableElement.TouchBoxY = Grid.gameObject.transform.localPosition.y;
            ScrollableElement.TouchBoxHeight = gridSize.y + marginV;
        }
        else
        {
            if (changeActive)
            {
                var wasAddMoreActive = AddMoreButton.active;

                gameObject.SetActiveRecursively(false);

                if (!wasAddMoreActive)
                    DisableAddMoreButton();
            }

            // No players means nothing to scroll.
            ScrollableElement.TouchBoxHeight = 0;
        }
    }

    /// <summary>
    /// Rows not shown by the last Refresh are absent from fbidToElement and ignore the load; the
    /// row reads the avatar from its player, not from the texture argument.
    /// </summary>
    private void OnAvatarLoaded(string fbid, Texture2D avatar)
    {
        LobbyElement element = null;
        if (fbidToElement.TryGetValue(fbid, out element))
            element.UpdateAvatar();
    }
}
