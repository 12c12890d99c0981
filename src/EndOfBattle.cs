/*
 * Shows the end-of-battle result bar with both players' names, avatars and a win or loss message,
 * and raises OnEndOfBattleClosed when its OK button is pressed. Initialize caches the child
 * components that the other methods use, so it must run before OnLoad or ApplyState. OnLoad fits
 * the layout once and then either advances the battle counters or saves data, depending on whose
 * tank is current. ApplyState fills in the texts, avatars and bar tint.
 */
using UnityEngine;
using System;

public class EndOfBattle : MenuEventCallback {

    private tk2dTextMesh playerName;
    private GameObject playerAvatar;

    private tk2dTextMesh enemyName;
    private GameObject enemyAvatar;

    private tk2dTextMesh resultText;
    private tk2dSprite resultSprite;

    private tk2dTextMesh vs;

    private bool victory;

    private Color colorGreen = new Color(71f / 255, 144f / 255, 0f / 255, 255f / 255);
    private Color colorRed = new Color(213f / 255, 50f / 255, 0f / 255, 255f / 255);

    public event ActionDelegate OnEndOfBattleClosed;

    /// <summary>
    /// Stays true until the first OnLoad, so FitToResolution's scaling and moves are applied only
    /// once.
    /// </summary>
    private bool firstLoad = true;
   
    public override void Initialize() {
        // Starts hidden. FindChild still finds inactive children, but a missing path makes the
        // following GetComponent call throw.
        gameObject.SetActiveRecursively(false);

        playerName = transform.FindChild("ResultBar/Player/Name").GetComponent<tk2dTextMesh>();
        playerAvatar = transform.FindChild("ResultBar/Player/Avatar").gameObject;

        enemyName = transform.FindChild("ResultBar/Enemy/Name").GetComponent<tk2dTextMesh>();
        enemyAvatar = transform.FindChild("ResultBar/Enemy/Avatar").gameObject;

        resultText = transform.FindChild("ResultBar/ResultText").GetComponent<tk2dTextMesh>();
        resultSprite = transform.FindChild("ResultBar").GetComponent<tk2dSprite>();

        vs = transform.FindChild("ResultBar/VS").GetComponent<tk2dTextMesh>();
    }

    public override void OnLoad() {
        if (firstLoad) {
            FitToResolution();
            firstLoad = false;
        }
        

        // If the current tank is the player's, the enemy's game moves to the next battle and its
        // round count restarts at zero. If it is the enemy's, data is saved for synchronization
        // instead.
        if (Map.Instance.CurrentTank == Map.Instance.PlayerTank) {
            GameManager.CurrentEnemy.Game.BattleNumber++;
            GameManager.CurrentEnemy.Game.RoundNumber = 0; 
        }

        if (Map.Instance.CurrentTank == Map.Instance.EnemyTank) {
            GameManager.SaveDataToSynchronize();
        }
    }

    public override void BeforeTransition(bool isDestination) {
        gameObject.SetActiveRecursively(isDestination);
    }

    public override void OnMenuEvent(MenuElement element, MenuEvent evt) {
        Debug.Log("evt.Type: " + evt.Type + ", evt.SpecialValue: " + evt.SpecialValue);
        // Acts only on a special event with value 2 from the OK button, and only when the event
        // has a subscriber, because it is invoked without another null check.
        if (element.name == "OkButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2 && OnEndOfBattleClosed != null) {

            (Elements["OkButton"] as ProcedurallyAnimatedButton).CancelPress();
            (Elements["OkButton"] as ProcedurallyAnimatedButton).CancelTransform();
            Elements["OkButton"].gameObject.GetComponent<tk2dSprite>().color = Color.white;

            OnEndOfBattleClosed();
        }
    }

    public void ApplyState(bool victory)
    {
        this.victory = victory;

        string playerNick = CurrentPlayer.Name;
        // Only the enemy's name goes through the character filter; the player's name is shown as
        // stored.
        string enemyNick = InputFieldValidation.Instance.hideNotAllowedCharacters(GameManager.CurrentEnemy.Name);

        playerName.text = playerNick;
        playerName.Commit();

        enemyName.text = enemyNick;
        enemyName.Commit();
        
        UpdateAvatars();

        vs.text = LanguageManager.Instance.Text[283];
        vs.Commit();

        // Both result texts put the player's nick in place of [NAME]. A win tints the bar with
        // colorGreen and a loss with colorRed.
        if (victory) {
            resultText.text = LanguageManager.Instance.Text[281].Replace("[NAME]", playerNick);
            resultText.Commit(true);

            resultSprite.color = colorGreen;
        }
        else {
            resultText.text = LanguageManager.Instance.Text[282].Replace("[NAME]", playerNick);
            resultText.Commit(true);

            resultSprite.color = colorRed;
        }
    }

    private void FitToResolution() {
        // The returned factor from resizing ResultBar against the menu camera is reused to grow
        // the OK button's touch box by the same amount.
        Vector3 factor = PositionHelper.AdjustSizePerserveAspect(transform.FindChild("ResultBar").gameObject, MenuCamera, Axis.X, 0.56f, new [] { Axis.X, Axis.Y });
        // The bar's X scale becomes the width of the result text's mesh, while Y and Z both take
        // the bar's previous X scale.
        resultSprite.scale = new Vector3(resultText.GetComponent<MeshFilter>().mesh.bounds.size.x, resultSprite.scale.x, resultSprite.scale.x);
        Elements["OkButton"].ResizeTouchBox(factor.x);
        
        Vector3 translateOffset = PositionHelper.GetAdjustElement(gameObject, PositionHelper.Bottom, Menus["GameGui"].transform.FindChild("BottomSlider/Background").gameObject,
                                PositionHelper.Top, new Axis[]{Axis.Y});

        // Only three quarters of the offset measured against GameGui's BottomSlider/Background is
        // applied, and the depth is then fixed at -0.5.
        transform.position += translateOffset * 0.75f;

        transform.position = new Vector3(transform.position.x, transform.position.y, -0.5f);

        PositionHelper.AdjustElement(gameObject, PositionHelper.Top, Menus["GameGui"].transform.FindChild("BottomSlider/Background").gameObject,
                                        PositionHelper.Bottom, new Axis[1]);
    }

    private void UpdateAvatars()
    {
        Material playerFaceMaterial = playerAvatar.renderer.material;
        playerFaceMaterial.mainTexture = (CurrentPlayer.Avatar != null) ? CurrentPlayer.Avatar : GetTankAvatar(CurrentPlayer.ChoosenTank);
        // A scale of -1 with an offset of 1 maps each u to 1 - u and each v to 1 - v, flipping the
        // image on both axes. The enemy avatar below uses the same mapping.
        playerFaceMaterial.mainTextureScale = new Vector2(-1, -1);
        playerFaceMaterial.mainTextureOffset = new Vector2(1, 1);

        Material enemyFaceMaterial = enemyAvatar.renderer.material;
        enemyFaceMaterial.mainTexture = (GameManager.CurrentEnemy.Avatar != null) ? GameManager.CurrentEnemy.Avatar : GetTankAvatar(GameManager.CurrentEnemy.ChoosenTank);
        enemyFaceMaterial.mainTextureScale = new Vector2(-1, -1);
        enemyFaceMaterial.mainTextureOffset = new Vector2(1, 1);
    }
    
    private Texture GetTankAvatar(TankType tank)
    {
        return AvatarHelper.GetAvatarForTank(tank);   
    }
    
}
