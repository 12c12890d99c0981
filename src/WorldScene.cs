/*
 * Scene for a battle. Before loading, it can set up an offline game against a random enemy, and it
 * turns the first menu plane's texture. In tutorial mode it also loads the current gameplay
 * balance and sets GrassEaterFuel to 0. After loading, it builds two DataProviders, feeds them to
 * a Simulator, places the camera and starts play. Before unloading, it renders the game camera
 * into the menu background and quits the game; after unloading, it forces a garbage collection.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using System;


public class WorldScene : Scene
{
    #region Constructors

    public WorldScene()
    {
    }

    #endregion

    #region MonoBehaviour members

    public void Awake()
    {
        AddQualityDependentObjects();
    }

    #endregion

    #region Scene methods

    public override void BeforeLoad()
    {
        if (OfflineMode.IsOffline && OfflineMode.OnlyGame)
        {
            TankPlayer enemy = TankPlayer.CreateRandom();
            // This runs only when both OfflineMode flags are set; the enemy is random and the
            // player is initialized with no data.
            GameManager.InitializeGameWithEnemy(enemy);

            if (OfflineMode.IsOffline)
            {
                CurrentPlayer.Initialize(null);
            }
        }

        // A scale of (−1, −1) with an offset of (1, 1) maps each texture coordinate u to 1 − u,
        // which turns the texture 180 degrees on that plane's material.
        ChangeMenuPlanes.Instance.Planes[0].renderer.material.mainTextureScale = new Vector2(-1, -1);
        ChangeMenuPlanes.Instance.Planes[0].renderer.material.mainTextureOffset = new Vector2(1, 1);
		
        if (TutorialMode.IsTutorial)
        {
            Balance.CurrentBalance.LoadBalance(SFSAPIBalance.CurrentGameplayBalanceVersion);
            Balance.CurrentBalance.GrassEaterFuel = 0;
        }
    }

    public override void AfterLoad()
    {
        // Same placement as in MenuScene, but one menu-camera width to the right of the GameGui
        // menu instead of the Lobby.
        MainMenuManager.Instance.Menus["FacebookMenu"].transform.position = MainMenuManager.Instance.Menus["GameGui"].gameObject.transform.position +
                                                                            new Vector3(PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x, 0, 0);
        MainMenuManager.Instance.Menus["FacebookMenu"].GetComponent<FacebookInvitationMenu>().AfterPosition();


        DataProvider userProvider = CreateFirstProvider();
        DataProvider enemyProvider = CreateSecondProvider();

        // The first provider carries scripted or recorded moves; the second is built with no moves
        // and is fed by the user.
        Simulator sim = new Simulator(userProvider, enemyProvider);

        sim.Init();

        // Tutorials, and games whose enemy has no recorded moves, open on the player's tank. When
        // the current enemy has MoveRawData, the camera opens on the enemy tank instead. Every
        // view is offset by GetUpAngle and uses MaxCameraSize.
        if (TutorialMode.IsTutorial)
        {
            GameCamera.Instance.SetCameraImmediately(
                Complex.Zero,
                Map.Instance.PlayerTank.Position - GameCamera.Instance.GetUpAngle(),
                Balance.CurrentBalance.MaxCameraSize);
        }
        else if( GameManager.CurrentEnemy != null && GameManager.CurrentEnemy.Game.MoveRawData != null )
        {
            GameCamera.Instance.SetCameraImmediately(
                Complex.Zero,
                Map.Instance.EnemyTank.Position - GameCamera.Instance.GetUpAngle(),
                Balance.CurrentBalance.MaxCameraSize);
        }
        else
        {
            GameCamera.Instance.SetCameraImmediately(
                Complex.Zero,
                Map.Instance.PlayerTank.Position - GameCamera.Instance.GetUpAngle(),
                Balance.CurrentBalance.MaxCameraSize);
        }

        
        sim.StartSimulation();
        
        GameManager.InitializeGameWithSimulator(sim);

        GameGui.Instance.InitializeGuiAfterMapCreation();

        // User input starts disabled; nothing in this method turns it back on.
        UserInput.Instance.IsEnabled = false;

        SoundManager.Instance.PlayMusic("AmbientLake", 1, 3);
        Joystick.Instance.Initialize();

        if (!TutorialMode.IsTutorial)
        {
            GameGui.Instance.SetSliders(false, false);
        }
    }

    public override void BeforeUnload()
    {
        SoundManager.Instance.StopMusic("AmbientLake", 1.5f);

        // An existing render texture is reused; otherwise a screen-sized one with a 32-bit depth
        // buffer is created. MakeScreenshot takes it by ref, and the delegate selects the game
        // camera alone.
        RenderTexture background = MenuBackground.Instance.GetRenderTexture();

        if (background == null)
        {
            background = new RenderTexture(Screen.width, Screen.height, 32);
        }
 
        RenderToTextureHelper.MakeScreenshot(
            delegate(Camera camera)
            {
                return (camera == GameCamera.Instance.camera);
            },
            ref background);

        // The capture happens before QuitGame, and LoginScene clears this image again after it
        // loads.
        MenuBackground.Instance.SetRenderedBackground(background);

        GameManager.QuitGame();
    }

    public override void AfterUnload()
    {
        // Forces a full collection once the battle scene is gone.
        System.GC.Collect();
    }

    #endregion

    #region Methods

    public void ShowMenu(string menu)
    {
        // Nothing happens when the GameGui menu's callback is not a TankMenu.
        TankMenu tankMenu = MainMenuManager.Instance.Menus["GameGui"].EventCallback as TankMenu;
        if (tankMenu != null)
        {
            tankMenu.OpenSlider(menu);
        }
    }

    private void AddQualityDependentObjects()
    {
        GameObject[] prefabsToLoad = new GameObject[]
        {            
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menu/GameGui"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menu/Summary"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menu/FinalScreen"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menu/EndOfBattle"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/TutorialMenu"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/FacebookMenu"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menu/VirtualPad"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menu/LevelUp"),
        };
            
        ManagedElements = ArrayHelper.Merge(ManagedElements, prefabsToLoad);
    }

    private DataProvider CreateFirstProvider()
    {
        // The tutorial check comes first, so an offline tutorial still gets the scripted provider.
        if (TutorialMode.IsTutorial)
        {
            return CreateTutorialProvider();
        }
        else if (OfflineMode.IsOffline)
        {
            return CreateOfflineProvider();
        }
        else
        {
            return CreateProviderForEnemy(GameManager.CurrentEnemy);
        }
    }

    private DataProvider CreateSecondProvider()
    {
        DataProvider userProvider = new UserDataProvider();
        userProvider.InitMoves(null); // User gives all the moves.

        return userProvider;
    }

    private DataProvider CreateTutorialProvider()
    {
        DataProvider res = new TutorialDataProvider();

        int MovesCount = 7;
        TutorialBegin beginMove = new TutorialBegin();
        beginMove.MoveId = MoveType.TutorialBegin;

        TutorialScale scaleMove = new TutorialScale();
        scaleMove.MoveId = MoveType.TutorialScale;
        
        TutorialMove moveMove = new TutorialMove();
        moveMove.MoveId = MoveType.TutorialMove;

        TutorialShop shopMove = new TutorialShop();
        shopMove.MoveId = MoveType.TutorialShop;

        TutorialMove moveMove2 = new TutorialMove();
        moveMove2.MoveId = MoveType.TutorialMove;

        TutorialShot shotMove = new TutorialShot();
        shotMove.MoveId = MoveType.TutorialShot;

        TutorialSpecialWeapons specialMove = new TutorialSpecialWeapons();
        specialMove.MoveId = MoveType.TutorialSpecialWeapons;

        // Stream layout, shared with CreateOfflineProvider: one count byte, then for each move a
        // 4-byte Int32 length, that many bytes of object data, and the move's own bytes. Every
        // tutorial entry uses length 0, so no object data follows and the move bytes come straight
        // after the four zero bytes.
        byte[] numMoves     = new byte[] { (byte)MovesCount };
        byte[] beginRaw     = ArrayHelper.Merge(BitConverter.GetBytes(0), beginMove.ToBytes());
        byte[] scaleRaw     = ArrayHelper.Merge(BitConverter.GetBytes(0), scaleMove.ToBytes());
        byte[] moveRaw      = ArrayHelper.Merge(BitConverter.GetBytes(0), moveMove.ToBytes());
        byte[] shopRaw      = ArrayHelper.Merge(BitConverter.GetBytes(0), shopMove.ToBytes());
        byte[] move2Raw     = ArrayHelper.Merge(BitConverter.GetBytes(0), moveMove2.ToBytes());
        byte[] shotRaw      = ArrayHelper.Merge(BitConverter.GetBytes(0), shotMove.ToBytes());
        byte[] specialRaw   = ArrayHelper.Merge(BitConverter.GetBytes(0), specialMove.ToBytes());

        // Entries are concatenated in this order. Adding or removing a move requires MovesCount to
        // match, and the byte cast limits the count to 255.
        byte[] TutorialRaw = ArrayHelper.Merge(numMoves, 
                                           beginRaw, 
                                           scaleRaw,
                                           moveRaw,
                                           shopRaw,
                                           move2Raw,
                                           shotRaw,
                                           specialRaw);

        res.InitMoves(TutorialRaw);

        return res;
    }

    private DataProvider CreateOfflineProvider()
    {
        // One scripted base shot at angle 17.4 and power 56.2, preceded by serialized
        // IndependentLifeData and its length. If that data is N bytes, the stream is 1 + 4 + N
        // bytes plus the shot's bytes.
        int MovesCount = 1;

        Shot move = new Shot();
        move.MoveId = MoveType.BaseShot;
        move.Angle = 17.4f;
        move.Power = 56.2f;

        byte[] numMoves = new byte[] { (byte)MovesCount };

        IndependentObjectData independentObject = new IndependentLifeData();
        byte[] objectRaw = independentObject.ToBytes();

        byte[] objectSize = BitConverter.GetBytes(objectRaw.Length);
        byte[] shieldsRaw = ArrayHelper.Merge(objectSize, objectRaw);

        byte[] shotRaw = ArrayHelper.Merge(shieldsRaw, move.ToBytes());
        byte[] offlineRaw = ArrayHelper.Merge(numMoves, shotRaw);

        DataProvider res = new ServerDataProvider();  // For the offline mode create ServerProvider
        res.InitMoves(offlineRaw);

        return res;
    }

    private DataProvider CreateProviderForEnemy(TankPlayer enemy)
    {
        ServerDataProvider res = new ServerDataProvider();

        // Only this provider is given map data, which is taken together with the moves from the
        // enemy's stored game.
        byte[] moveRawData = enemy.Game.MoveRawData;
        byte[] mapRawData = enemy.Game.MapRawData;

        res.InitMoves(moveRawData);
        res.InitMap(mapRawData);

        return res;
    }

    #endregion
}
