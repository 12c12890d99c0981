/*
 * Holds the single live map. It builds the scene from a MapData (planet, world objects, seeded
 * background scenery, flowers and environment), keeps the lists of world and independent objects
 * that other code queries and edits, and tracks which tank is taking its turn. LoadMap is the one
 * build path; CreateMap and CreateTutorialMap differ only in where the MapData comes from.
 * MakeSnapshot turns the live objects back into MapData for MapCreator's placement checks.
 * Instance is set in Awake, so this component must have woken before static callers use it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Map : MonoBehaviour
{
    /// <summary>
    /// Background scenery kinds picked by weighted random in CreateNextBackgroundObject; each maps
    /// to one of the prefab path arrays below.
    /// </summary>
    private enum BackgroundObjectType { Mountain, NormalTree, Pine, Rafinery };

    public event ActionDelegate OnCurrentPlayerChanged;
	public event ActionDelegate OnMapLoaded;

    public static Map Instance
    { 
        get; 
        private set;
    }
	/// <summary>
	/// Sibling component fetched in Awake; it supplies generated MapData and the tree placement
	/// check.
	/// </summary>
	private MapCreator creator;
	
    /// <summary>
    /// Parents for flowers and for non-refinery scenery; each batcher is committed once, after its
    /// children are added, in CreateFlowers and CreateBackgroundObjects.
    /// </summary>
    private GameObject StaticFlowerBatcher, StaticTreeBatcher;
    private string[] MountainsPath = {"Prefabs/BackgroundObjects/Mountain1",
                                       "Prefabs/BackgroundObjects/Mountain2",
                                       "Prefabs/BackgroundObjects/Mountain3",
                                       "Prefabs/BackgroundObjects/Mountain4",
                                       "Prefabs/BackgroundObjects/Mountain5"};
    private string[] NormalTreePath = {"Prefabs/BackgroundObjects/NormalTree1",
                                        "Prefabs/BackgroundObjects/NormalTree2"};
    private string[] PinePath = {"Prefabs/BackgroundObjects/Pine1",
                                  "Prefabs/BackgroundObjects/Pine2"};
    private string[] RafineryPath = {"Prefabs/BackgroundObjects/Rafinery1"};

    /// <summary>
    /// Sprite names looked up on the flower prefab's sprite; one is picked uniformly for each
    /// flower.
    /// </summary>
    private string[] FlowerTypes = {"flower1_1", "flower1_2", "flower1_3", "flower1_4", "flower2_1", "flower2_2", "flower2_3"};

    public  Planet Planet
    { 
        get; 
        private set;
    }

    public Environment Environment
    {
        get;
        private set;
    }

    public Tank PlayerTank
    {
        get;
        set;
    }

    public Tank EnemyTank
    {
        get;
        set;
    }

    /// <summary>
    /// Tank whose turn it is; SwitchPlayer toggles it and SetCurrentPlayer sets it, and both raise
    /// OnCurrentPlayerChanged.
    /// </summary>
    public Tank CurrentTank
    {
        get;
        set;
    }

    /// <summary>
    /// Objects placed by LoadMap or AddWorldObject; this is the list that MakeSnapshot, the hide
    /// and fire passes and FindNearestObject walk.
    /// </summary>
    private List<WorldObject> worldObjects = new List<WorldObject>();
    /// <summary>
    /// Kept apart from worldObjects, so these never appear in snapshots or in the placement checks
    /// built on them.
    /// </summary>
    private List<IndependentObject> independentObjects = new List<IndependentObject>();

    
    /// <summary>
    /// Instance is overwritten on each Awake, so the last Map to wake is the one all static callers
    /// see.
    /// </summary>
    public void Awake()
    {
        Instance = this;
        creator = GetComponent<MapCreator>();
    }

    /// <summary>
    /// Order matters. The batchers must exist before scenery and flowers are parented to them, and
    /// the planet must exist before flowers and environment, which read its radius and position.
    /// OnMapLoaded fires only after everything is built.
    /// </summary>
    public void LoadMap(MapData data)
    {
        CreateBatchers();
        CreatePlanet(data.planet);
        CreateRiver(data.river);

        CreateObjects(data.objects);

        CreateBackgroundObjects();
        CreateFlowers();

        CreateEnvironment();
		
		if(OnMapLoaded != null)
	 		OnMapLoaded();
	}
    /// <summary>
    /// Each entry must produce an IndependentObject; objects are created standing still (ShouldMove
    /// false) and parented to the map.
    /// </summary>
    public void CreateIndependentObjects(List<IndependentObjectData> data)
    {
        foreach (var objData in data)
        {
            var independent = objData.ToObject() as IndependentObject;
            independent.ShouldMove = false;
            AddIndependentObject(independent);
        }
    }
	public void CreateMap()
	{
		MapData data = creator.CreateMap();
		LoadMap(data);
	}

    public void CreateTutorialMap()
    {
        MapData data = creator.CreateTutorialMap();

        LoadMap(data);
    }
	
    /// <summary>
    /// Only world objects are captured; planet and river are written as fixed values, and
    /// independent objects are left out.
    /// </summary>
    public MapData MakeSnapshot()
    {
        MapData data = new MapData();

        data.planet = PlanetType.Planet1;
        data.river = RiverType.River1;
        data.objects = new List<WorldObjectData>();

        foreach (WorldObject worldObject in worldObjects)
            data.objects.Add(worldObject.ToData());

        return data;
    }

	public WorldObject[] GetAllWorldObjects()
    {
        return worldObjects.ToArray();
    }
	
    public IndependentObject[] GetAllIndependentObjects()
    {
        return independentObjects.ToArray();
    }

    /// <summary>
    /// If CurrentTank is neither tank, for example null, the toggle selects EnemyTank.
    /// </summary>
    public void SwitchPlayer()
    {
        CurrentTank = (CurrentTank == EnemyTank) ? PlayerTank : EnemyTank;

        if (OnCurrentPlayerChanged != null)
            OnCurrentPlayerChanged(); 
    }

    /// <summary>
    /// true selects PlayerTank, false selects EnemyTank.
    /// </summary>
    public void SetCurrentPlayer(bool player)
    {
        CurrentTank = player ? PlayerTank : EnemyTank;

        if (OnCurrentPlayerChanged != null)
            OnCurrentPlayerChanged();
    }

    public void AddWorldObject(WorldObject worldObject)
    {
        worldObject.transform.parent = transform;
        worldObjects.Add(worldObject);
    }

    /// <summary>
    /// Only unlinks the object from the list; unlike RemoveIndependentObject, its GameObject is not
    /// destroyed here.
    /// </summary>
    public void RemoveWorldObject(WorldObject worldObject)
    {
        worldObjects.Remove(worldObject);
    }

    public void AddIndependentObject(IndependentObject obj)
    {
        obj.transform.parent = transform;
        independentObjects.Add(obj);
    }

    public void RemoveIndependentObject(IndependentObject obj)
    {
        independentObjects.Remove(obj);
        Destroy(obj.gameObject);
    }

    /// <summary>
    /// Applies the same collider state to every Bridge; other world objects are skipped.
    /// </summary>
    public void BridgeCollidersEnabled(bool state, bool forced)
    {
        foreach (WorldObject wo in worldObjects)
        {
            if (wo is Bridge)
            {
                (wo as Bridge).ColliderEnabled(state, forced);
            }
        }
    }
	/// <summary>
	/// Builds a fresh snapshot on each call, so the check sees the objects as they are now,
	/// including their current Life.
	/// </summary>
	public bool CanTreeBePlacedOnPosition(float position)
    {
        return creator.CanTreeBePlacedOnPosition(MakeSnapshot(), position);
    }
	 
    /// <summary>
    /// Positions are compared as a plain difference against a fixed half-width of 0.261. For
    /// example, a bridge at 1.62 and a tank at 1.50 differ by 0.12, so the result is true. Both
    /// tanks must be registered, because each one is dereferenced.
    /// </summary>
    public bool IsTankStandingOnBridge(float bridgePosition)
    {
        float tankSize = 0.261f;
      
        if (Mathf.Abs(PlayerTank.Position - bridgePosition) < tankSize)
        { 
            return true;
        }
        
        if (Mathf.Abs(EnemyTank.Position - bridgePosition) < tankSize) 
        { 
          	return true; 
        } 
       
        return false; 
    }

    /// <summary>
    /// Starts the hide animation on each obstacle with a value chosen by its type: trees 4, walls
    /// 3, stones and fire 1.5, towers 5.5. Non-obstacles and obstacle kinds not listed are left as
    /// they are.
    /// </summary>
    public void HideAllObctacles()
    {
        foreach(WorldObject worldObject in worldObjects)
        {
            if(worldObject is Obstacle)
            {
                if(worldObject is Tree)
                    worldObject.RunHideWorldObjectAnimation(4.0f);
                if(worldObject is Wall)
                    worldObject.RunHideWorldObjectAnimation(3.0f);
                if(worldObject is Stone)
                    worldObject.RunHideWorldObjectAnimation(1.5f);
                if(worldObject is Tower)
                    worldObject.RunHideWorldObjectAnimation(5.5f);
                if(worldObject is Fire)
                    worldObject.RunHideWorldObjectAnimation(1.5f);
            }
        }
    }

    /// <summary>
    /// Hides obstacles first, then spawns the result banner under the map at the player tank's
    /// position. On victory the banner effect is placed at the player tank. On defeat it is placed
    /// at the first TankDestroyed found in the scene, and if none exists CreateDefeat is not
    /// called. onFinish is passed on to the banner's show animation.
    /// </summary>
    public void ShowEndOfBattle(bool victory, ActionDelegate onFinish)
    {
        HideAllObctacles();

        GameObject vdGameObject = AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/VictoryDefeatTransparent");
        GameObject vdClone = Instantiate(vdGameObject) as GameObject;
        VictoryDefeat vd = vdClone.GetComponent<VictoryDefeat>();
        vd.transform.parent = transform;

        vd.Position = PlayerTank.Position;

        if (victory)
            vd.CreateVictory(new Vector2(PlayerTank.transform.position.x, PlayerTank.transform.position.y));
        else if (FindObjectOfType(typeof(TankDestroyed)) as TankDestroyed)
            vd.CreateDefeat(new Vector2((FindObjectOfType(typeof(TankDestroyed)) as TankDestroyed).transform.position.x, (FindObjectOfType(typeof(TankDestroyed)) as TankDestroyed).transform.position.y));
        if (victory)
            SoundManager.Instance.PlaySound("Victory");
        else
            SoundManager.Instance.PlaySound("Defeat");
        vd.RunShowVictoryDefeatAnimation(-3.0f, onFinish);
    }

    /// <summary>
    /// Fires whose DecreaseFireLife returns true are collected first and removed afterwards,
    /// because removing from worldObjects inside the foreach would throw. They leave the list, but
    /// their GameObjects are not destroyed here.
    /// </summary>
    public void DecreaseFireLife()
    {
        List<WorldObject> fireToDelete = new List<WorldObject>();
        foreach (WorldObject worldObject in worldObjects)
        {
            if (worldObject is Fire && (worldObject as Fire).DecreaseFireLife())
            {
                fireToDelete.Add(worldObject);
            }
        }
        foreach (WorldObject wo in fireToDelete)
        {
            if (worldObjects.Contains(wo))
            {
                worldObjects.Remove(wo);
            }
        }
    }

    /// <summary>
    /// The prefab path uses the enum's integer value plus one. On High quality the asset is loaded
    /// as a Planet and its GameObject is taken; otherwise it is loaded as a GameObject directly.
    /// The radius is forced to 8.7 in the tutorial, the same radius MapCreator uses for tutorial
    /// spacing, and to the balance's Planet1Radius otherwise.
    /// </summary>
    private void CreatePlanet(PlanetType planetType)
    {
        GameObject planetPrefab = null;

        if (AssetQualityManager.Instance.Quality == AssetQuality.High)
            planetPrefab = AssetQualityManager.Instance.Load<Planet>("Prefabs/Planets/Planet" + ((int)planetType + 1)).gameObject;
        else
            planetPrefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Planets/Planet" + ((int)planetType + 1));

        GameObject planetClone = Instantiate(planetPrefab) as GameObject;

        Planet = planetClone.GetComponent<Planet>();
        Planet.transform.parent = transform;
        if (TutorialMode.IsTutorial)
        {
            Planet.SetRadiusImmediately(8.7f);
        }
        else
        {
            Planet.SetRadiusImmediately(Balance.CurrentBalance.Planet1Radius);
        }
    }

    /// <summary>
    /// Needs Planet to exist already, because the environment is centred on the planet before its
    /// objects are created.
    /// </summary>
    private void CreateEnvironment()
    {
        GameObject environmentGameObject = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Environment/Environment");

        GameObject environmentClone = Instantiate(environmentGameObject) as GameObject;

        Environment = environmentClone.GetComponent<Environment>();
        Environment.transform.parent = transform;
        Environment.transform.position = Planet.transform.position;
        Environment.CreateEnvironmentObjects();
    }

    private void CreateRiver(RiverType riverType)
    {

    }

    private void CreateObjects(List<WorldObjectData> data)
    {
        foreach (WorldObjectData objectData in data)
            CreateObject(objectData);
    }

    /// <summary>
    /// Tank data may have its TankId rewritten before instancing. Offline games keep the stored id,
    /// while the tutorial and enemy games with Version 0 force Tank1; MapCreator.CreateMap sets
    /// Version 1. The object runs AfterCreate and is added to worldObjects directly rather than
    /// through AddWorldObject. Tanks are then sorted into player or enemy.
    /// </summary>
    private void CreateObject(WorldObjectData objectData)
    {
        if (objectData is TankData)
        {
            if (OfflineMode.IsOffline)
            {
            }
            else if (TutorialMode.IsTutorial)
            {
                (objectData as TankData).TankId = TankType.Tank1;
            }
            else if (GameManager.CurrentEnemy.Game.Version == 0)
            {
                (objectData as TankData).TankId = TankType.Tank1;
            }
        }

        WorldObject instance = objectData.ToObject();
        instance.AfterCreate();
        instance.transform.parent = transform;
        
        worldObjects.Add(instance);

        if (instance is Tank)
            RegisterTank(instance as Tank, (objectData as TankData).TankNumber);
    }

    /// <summary>
    /// Tank 0 is the enemy when the UUID comparison is negative, and tank 1 is the enemy when it is
    /// positive; MapCreator.RandomTanks uses the same rule to pick each tank's model. Every other
    /// case, including a comparison of zero, makes it the player tank, which in online games also
    /// gets its last power and angle restored. CurrentTank is reset to PlayerTank after each
    /// registration.
    /// </summary>
    private void RegisterTank(Tank tank, int tankNumber)
    {
        int userIdComparation = GameHelper.ComparePlayerAndCurrentEnemyUUID();

        if ((userIdComparation < 0 && tankNumber == 0) || (userIdComparation > 0 && tankNumber == 1))
        {
            EnemyTank = tank;
        }
        else
        {
            PlayerTank = tank;
            if (!OfflineMode.IsOffline && !TutorialMode.IsTutorial)
            {
                PlayerTank.UpdateAim(GameManager.CurrentEnemy.Game.LastPlayerPower, GameManager.CurrentEnemy.Game.LastPlayerAngle);
            }
        }

        CurrentTank = PlayerTank;
    }

    /// <summary>
    /// Temporarily reseeds Unity's global Random so the same game seed reproduces the same scenery,
    /// then restores the previous seed at the end. Without a current game, the seed comes from the
    /// clock. Scenery is laid around the full circle from a random start angle until the position
    /// has advanced by 2π; each step places one group and moves the position forward.
    /// </summary>
    private void CreateBackgroundObjects()
    {
        int originalSeed = Random.seed;
        if (GameManager.CurrentEnemy != null && GameManager.CurrentEnemy.Game != null)
        {
            Random.seed = GameManager.CurrentEnemy.Game.Seed;
        }
        else
        {
            Random.seed = (int) System.DateTime.Now.Ticks;
        }

        float startingPosition = Random.Range(0.0f, 2 * Mathf.PI);
        float position = startingPosition;
        var types = new BackgroundObjectType[] {BackgroundObjectType.Mountain, BackgroundObjectType.NormalTree, BackgroundObjectType.Pine, BackgroundObjectType.Rafinery};
        float[] weights = {
            0.3f,
            0.20f,
            0.3f,
            0.20f
        };
        
        var random = new ObjectRandom<BackgroundObjectType>(types);
        // Only the refinery's weight is set here; the other types' weights are not set in this
        // method.
        random[BackgroundObjectType.Rafinery] = 0.4f;
        
        while (position < startingPosition + 2*Mathf.PI)
            CreateNextBackgroundObject(random, ref position);
        // Refinery objects are not under this batcher, so they are not part of this commit.
        StaticTreeBatcher.GetComponent<tk2dStaticSpriteBatcher>().Commit();
        Random.seed = originalSeed;
    }

    private void CreateBatchers()
    {
        StaticFlowerBatcher = Instantiate(AssetQualityManager.Instance.Load<GameObject>("Prefabs/BackgroundObjects/StaticFlowerBatcher")) as GameObject;
        StaticFlowerBatcher.transform.parent = transform;

        StaticTreeBatcher = Instantiate(AssetQualityManager.Instance.Load<GameObject>("Prefabs/BackgroundObjects/StaticTreeBatcher")) as GameObject;
        StaticTreeBatcher.transform.parent = transform; 
    }

    /// <summary>
    /// Flowers are drawn after CreateBackgroundObjects has restored the seed, so they are not tied
    /// to the game seed. Half are placed in the sector 126°–252° and half in 297°–450°, which wraps
    /// past 360° to 90°. Each sits at a random distance between an inner limit and 0.95 of the
    /// planet radius.
    /// </summary>
    private void CreateFlowers()
    {
        int count = 50;
        for (int i = 0; i < count / 2; ++i)
        {
            float angular = Random.Range(126.0f * Mathf.Deg2Rad, 252.0f * Mathf.Deg2Rad);
            float radius = 0.37f * Instance.Planet.Radius;
            // Example with radius 10: below 144° the inner limit grows from 3.7 to 5.18.
            if (angular < 144.0f * Mathf.Deg2Rad)
                radius *= 1.4f;
            float range = Random.Range(radius, 0.95f * Instance.Planet.Radius);
            CreateFlower(Complex.FromPolar(range, angular).ToVector3());
        }

        for (int i = 0; i < count / 2; ++i)
        {
            float angular = Random.Range(297.0f * Mathf.Deg2Rad, 450.0f * Mathf.Deg2Rad);
            float radius = 0.37f * Instance.Planet.Radius;
            // Within 45° of 360° (315°–405°) the inner limit shrinks, e.g. from 3.7 to 1.48 with
            // radius 10. Angles under 315° have it raised to 5.92 instead. The two conditions
            // never both hold.
            if (Mathf.Abs(angular - Mathf.PI * 2.0f) < 45.0f * Mathf.Deg2Rad)
                radius *= 0.4f;
            if (angular < 315.0f * Mathf.Deg2Rad)
                radius *= 1.6f;
            float range = Random.Range(radius, 0.95f * Instance.Planet.Radius);
            CreateFlower(Complex.FromPolar(range, angular).ToVector3());
        }

        StaticFlowerBatcher.GetComponent<tk2dStaticSpriteBatcher>().Commit();
    }

    /// <summary>
    /// Flowers sit at z -1 with a random scale of 0.6–1.6 and a random spin. They are parented to
    /// the flower batcher so its Commit includes them.
    /// </summary>
    private void CreateFlower(Vector3 position)
    {
        GameObject flower = Instantiate(AssetQualityManager.Instance.Load<GameObject>("Prefabs/BackgroundObjects/Flower")) as GameObject;
        flower.transform.position = new Vector3(position.x, position.y, -1f);
        flower.transform.localScale = Random.Range(0.6f, 1.6f) * Vector3.one;
        
        var localEulerAngles = flower.transform.localEulerAngles;
        localEulerAngles.z = Random.Range(0f, 360f);
        flower.transform.localEulerAngles = localEulerAngles;

        tk2dSprite flowerSprite = flower.GetComponent<tk2dSprite>();
        flowerSprite.spriteId = flowerSprite.GetSpriteIdByName(FlowerTypes[Random.Range(0, FlowerTypes.Length)]);
        flower.transform.parent = StaticFlowerBatcher.transform;
    }

    /// <summary>
    /// The chosen type's weight is halved after each pick, so a type that keeps coming up grows
    /// less likely.
    /// </summary>
    private void CreateNextBackgroundObject(ObjectRandom<BackgroundObjectType> random, ref float position)
    {
        BackgroundObjectType type = random.Random();
        random[type] = random[type] * 0.5f;

        switch (type)
        {
            case BackgroundObjectType.Mountain:
                CreateBackgroundObjectGroup(1, 3, MountainsPath, ref position, 18.0f * Mathf.Deg2Rad, 37.8f * Mathf.Deg2Rad);
                break;
            case BackgroundObjectType.NormalTree:
                CreateBackgroundObjectGroup(3, 5, NormalTreePath, ref position, 9.0f * Mathf.Deg2Rad, 30.6f * Mathf.Deg2Rad);
                break;
            case BackgroundObjectType.Pine:
                CreateBackgroundObjectGroup(3, 5, PinePath, ref position, 6.3f * Mathf.Deg2Rad, 30.6f * Mathf.Deg2Rad);
                break;
            case BackgroundObjectType.Rafinery:
                CreateBackgroundObjectGroup(1, 2, RafineryPath, ref position, 18.0f * Mathf.Deg2Rad, 30.6f * Mathf.Deg2Rad);
                break;
        }
    }



    /// <summary>
    /// Random.Range with ints excludes the maximum, so mountains come in groups of 1–2, trees and
    /// pines 3–4, and refineries exactly 1. Objects in a group are spaced by between half and all
    /// of maxSubdistance. After the group, the position jumps by exactly twice maxOutDistance,
    /// since both range bounds are the same value.
    /// </summary>
    private void CreateBackgroundObjectGroup(int minCount, int maxCount, string[] paths, ref float position, float maxSubdistance, float maxOutDistance)
    {
        int count = Random.Range(minCount, maxCount);

        for (int i = 0; i < count; ++i)
        {
            BackgroundObject bgObject = CreateBackgroundObject(paths[Random.Range(0, paths.Length)]);
            bgObject.SetPositionImmediately(position);
            position += Random.Range(0.5f * maxSubdistance, maxSubdistance);
        }

        position += 2 * Random.Range(maxOutDistance, maxOutDistance);
    }

    /// <summary>
    /// Refinery prefabs are recognised by their path and parented straight to the map instead of
    /// the tree batcher, which keeps them out of the static batch.
    /// </summary>
    private BackgroundObject CreateBackgroundObject(string path)
    {
        GameObject bgObjectClone = Instantiate(AssetQualityManager.Instance.Load<GameObject>(path)) as GameObject;
        if (!path.Equals(RafineryPath[0]))
        {
            bgObjectClone.transform.parent = StaticTreeBatcher.transform;
        }
        else
        {
            bgObjectClone.transform.parent = Instance.transform;
        }
        return bgObjectClone.GetComponent<BackgroundObject>();
    }

    /// <summary>
    /// Angles up to 90 search clockwise from startingPosition, and larger angles search
    /// counterclockwise. The player tank is skipped; every other world object, including the enemy
    /// tank, competes on distance in that direction. Returns null when no candidate is closer than
    /// 9999.
    /// </summary>
    public WorldObject FindNearestObject(float startingPosition, float angle)
    {
        bool counterWise = false;
        if (angle <= 90.0f) { }
        else if (angle > 90.0f) { counterWise = true; }
        WorldObject objectFound = null;
        float nearestDistance = 9999.0f;

        foreach (WorldObject wo in worldObjects)
        {
            if (wo is Tank)
            {
                if (wo == Instance.PlayerTank) { }
                else 
                {
                    if (!counterWise)
                    {
                        float distanceclockwise = CircleHelper.GetDistance(startingPosition, wo.Position, RotateDirection.Clockwise);
                        if (distanceclockwise < nearestDistance)
                        {
                            objectFound = wo;
                            nearestDistance = distanceclockwise;
                        }
                    }
                    else
                    {
                        float distancecounterclockwise = CircleHelper.GetDistance(startingPosition, wo.Position, RotateDirection.Counterclockwise);
                        if (distancecounterclockwise < nearestDistance)
                        {
                            objectFound = wo;
                            nearestDistance = distancecounterclockwise;
                        }
                    }
                }
            }
            else
            {
                if (!counterWise)
                {
                    float distanceclockwise = CircleHelper.GetDistance(startingPosition, wo.Position, RotateDirection.Clockwise);
                    if (distanceclockwise < nearestDistance)
                    {
                        objectFound = wo;
                        nearestDistance = distanceclockwise;
                    }
                }
                else
                {
                    float distancecounterclockwise = CircleHelper.GetDistance(startingPosition, wo.Position, RotateDirection.Counterclockwise);
                    if (distancecounterclockwise < nearestDistance)
                    {
                        objectFound = wo;
                        nearestDistance = distancecounterclockwise;
                    }
                }
            }

        }

        return objectFound;
    }
    
}
