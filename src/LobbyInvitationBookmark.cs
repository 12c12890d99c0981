/*
 * Lays out the lobby's fixed invitation buttons as a striped, scrollable column. Awake drops the
 * SMS button when the device cannot send SMS, then stripes the remaining buttons so the stripes
 * alternate without a gap. FitToResoulution resizes the grid and window, then scales two other
 * lobby touch boxes by how much the Facebook invitation button grew.
 */
using System.Collections.Generic;

using UnityEngine;

public class LobbyInvitationBookmark : MonoBehaviour
{
    public VerticalButtonsWindow ButtonsWindow;
    public GridTexture Grid;

    public ScrollableWindowElement ScrollableElement;

    public tk2dTextMesh Title;

    public ProcedurallyAnimatedButton[] Buttons;

    public void Awake()
    {
        RemoveSmsButtonIfNeeded();
        SetElementsBackground();
    }

    public void Initialize()
    {
        Title.text = LanguageManager.Instance.Text[30];
        Title.Commit(true);
    }

    public void FitToResoulution()
    {
        // Read before resizing so the ratio below measures this resize; e.g. an x scale going from
        // 1.0 to 1.25 gives 1.25.
        Vector3 referenceScale = MainMenuManager.Instance.Menus["Lobby"].Elements["FacebookInvitationButton"].transform.localScale;

        Vector3 factor = PositionHelper.AdjustSizePerserveAspect(Grid.gameObject, MainMenuManager.Instance.MenuCamera, Axis.X,
            ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MainMenuManager.Instance.MenuCamera, 0.92f), Axis.X, Axis.Y);

        ButtonsWindow.ResizeByFactor(factor, Axis.X, Axis.Y);
        ButtonsWindow.PositionTitleAndButtons();

        Vector3 gridSize = PositionHelper.GetSize(Grid.gameObject);
        ScrollableElement.TouchBoxX = 0;
        ScrollableElement.TouchBoxY = Grid.gameObject.transform.localPosition.y;
        float marginV = 0.02f * PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x;
        // Same scroll-area rule as the friends list: grid height plus 2% of the camera width.
        ScrollableElement.TouchBoxHeight = gridSize.y + marginV;

        Vector3 newScale = MainMenuManager.Instance.Menus["Lobby"].Elements["FacebookInvitationButton"].transform.localScale;
        float resizeFactor = newScale.x / referenceScale.x;

        MainMenuManager.Instance.Menus["Lobby"].Elements["EmailOkButton"].ResizeTouchBox(resizeFactor);
        MainMenuManager.Instance.Menus["Lobby"].Elements["NicknameOkButton"].ResizeTouchBox(resizeFactor);
    }

    private void RemoveSmsButtonIfNeeded()
    {
        if (!SmsSender.Instance.CanSendSMS())
        {
            // Removed from both button arrays before being destroyed so neither keeps a reference
            // to it.
            var button = transform.FindChild("SmsInvitationButton").gameObject;
            Buttons = Buttons.Remove(button.GetComponent<ProcedurallyAnimatedButton>());
            ButtonsWindow.Buttons = ButtonsWindow.Buttons.Remove(button);
            DestroyImmediate(button);
        }
    }

    private void SetElementsBackground()
    {
        // Buttons alternate bar_B1 and bar_B2 in window order, starting with bar_B1.
        string[] images = new string[2]{"bar_B1", "bar_B2"};
        int current = 0;
        foreach (var button in ButtonsWindow.Buttons)
        {
            var sprite = button.GetComponent<tk2dSprite>();
            sprite.spriteId = sprite.GetSpriteIdByName(images[current]);
            current = (current + 1) % images.Length;
        }
    }
}
