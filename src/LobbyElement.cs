/*
 * Fills one pooled lobby row from a TankPlayer: a sanitized and shortened name, battle and round
 * numbers, rank level and name, a colored play-state label, an avatar and an alternating
 * background. Initialize does the binding and requests the Facebook avatar, whose arrival
 * LobbyBookmark routes back to UpdateAvatar. FitToResolution sizes the row and its touch boxes on
 * Awake and each time the pool hands the row out.
 */
using System;

using UnityEngine;

public class LobbyElement : MonoBehaviour
{
    public tk2dSprite Background;
    public GameObject Avatar;
    public tk2dTextMesh NameText;
    public tk2dTextMesh BattleText;
    public tk2dTextMesh LevelText;
    public tk2dTextMesh PlayText;
    public tk2dTextMesh RankName;

    public ProcedurallyAnimatedButton Button;
    public ProcedurallyAnimatedButton DeleteButton;

    public Texture2D DefaultAvatar;

    private TankPlayer data;
    private int position;

    public TankPlayer Player { get { return data; } }

    public void Awake()
    {
        FitToResolution();
    }

    public void Reinitialize()
    {
        Initialize(Player, position);
    }

    public void Initialize(TankPlayer data, int position)
    {
        this.data = data;
        this.position = position;

        if (data.Game.Turn == GameTurn.MyTurn)
        {
            data.ClearPokeSent();
        }

        name = "LobbyElement" + position;

        NameText.text = InputFieldValidation.Instance.hideNotAllowedCharacters(data.Name);

        NameText.Commit();
        // The name is cut with dots to fit 40% of the background width, measured after Commit so
        // the mesh holds the new text.
        TextHelper.EndWithDotsIfNeeded(NameText, 0.4f * 
            PositionHelper.GetSize(Background.gameObject).x);

        BattleText.text = LanguageManager.Instance.Text[148].Replace("[X]", data.Game.BattleNumber.ToString()) + " " +
                          LanguageManager.Instance.Text[149].Replace("[X]", data.Game.RoundNumber.ToString());

        BattleText.Commit();

        int level = GameHelper.GetRank(data.Experience);
        LevelText.text = level.ToString();
        LevelText.Commit();

        RefreshPlayText();

        RankName.text = GameHelper.GetRankName(level);
        RankName.Commit();

        // When offline or without an Fbid, only the player's stored avatar or the tank fallback is
        // shown.
        if (!OfflineMode.IsOffline && Player.Fbid != null)
            SFSAPISocialRequestsAndResponses.FacebookLoadAvatar(Player.Fbid);

        UpdateAvatar();
        SetPosition(position);
    }

    public void RefreshPlayText()
    {
        // Three states, each with its own color: startable, pokeable, or neither; poke state
        // matters only when the game cannot start.
        PlayText.text = LanguageManager.Instance.Text[data.Game.CanStartGame() ? 19 : 18];

        if (data.Game.CanStartGame())
        {
            PlayText.color = new Color(0.40392157f, 0.8235294f, 0.03529412f);
        }
        else
        {
            if (data.CanBePoked)
            {
                PlayText.color = new Color(1f, 0.4392157f, 0.14901961f);
            }
            else
            {
                PlayText.color = new Color(0.39215687f, 0.39215687f, 0.39215687f);
            }
        }

        PlayText.Commit();
    }

    public void UpdateAvatar()
    {
        Material avatarMaterial = Avatar.renderer.material;
        avatarMaterial.mainTexture = Player.Avatar != null ? Player.Avatar : AvatarHelper.GetAvatarForTank(Player.ChoosenTank);
        // Scale (-1,-1) with offset (1,1) flips the texture on both axes while keeping the sampled
        // range at 0..1.
        avatarMaterial.mainTextureScale = new Vector2(-1, -1);
        avatarMaterial.mainTextureOffset = new Vector2(1, 1);
    }

    private void SetPosition(int position)
    {
        // Names carry M or T depending on whether the game can start, plus the position, e.g.
        // LobbyButtonM3 for a startable game at position 3.
        Button.name = "LobbyButton" + (data.Game.CanStartGame() ? "M" : "T") + position;
        DeleteButton.name = "DeleteButton" + (data.Game.CanStartGame() ? "M" : "T") + position;

        // Even positions use bar_A1 and odd ones bar_A2, giving striped rows.
        Background.spriteId = Background.GetSpriteIdByName((position % 2 == 0) ? "bar_A1" : "bar_A2");
    }

    public void FitToResolution()
    {
        var factor = PositionHelper.AdjustSizePerserveAspect(gameObject, MainMenuManager.Instance.MenuCamera, Axis.X,
            0.8032224f * (ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MainMenuManager.Instance.MenuCamera, 0.92f) / 0.92f), Axis.X, Axis.Y);

        // The main button's touch box takes the background's bounds; the delete button's box is
        // enlarged by 1.5 after being built.
        Button.GenerateTouchbox(Background.renderer.bounds);

        DeleteButton.GenerateTouchbox();
        DeleteButton.ResizeTouchBox(1.5f);
    }
}
