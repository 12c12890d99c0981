/*
 * Generates MapData for a new match or for the tutorial: two fixed bridges, two tanks and, for
 * matches, obstacles scattered over two half-circles with a minimum spacing. The spacing
 * minAngularDistance is set from the balance distance and the planet radius before any obstacle is
 * placed, so RandomPlanetType or the tutorial setup must run first. CreateMap also writes a new
 * seed and Version 1 into the current enemy game, and Map uses that seed for the background. Map
 * additionally calls CanTreeBePlacedOnPosition with a snapshot of live objects.
 */
using UnityEngine;

public class MapCreator : MonoBehaviour
{
    private float minAngularDistance = 0;
    /// <summary>
    /// Shared by both obstacle half-circles, so weights lowered while filling the first half carry
    /// into the second.
    /// </summary>
    private ObjectRandom<int> weightRandomizer;

	public MapData CreateMap()
    {
        MapData data = new MapData();

        RandomPlanetType(data);
        RandomRiverType(data);

        CreateBridges(data);

        RandomTanks(data);
        RandomObstacles(data);

        GameManager.CurrentEnemy.Game.Seed = (int) System.DateTime.Now.Ticks;
        GameManager.CurrentEnemy.Game.Version = 1;
        return data;
    }

    public MapData CreateTutorialMap()
    {
        MapData data = new MapData();
        
        data.planet = PlanetType.Planet1;

        // Tutorial spacing uses radius 8.7 to match the tutorial planet; the tutorial's fixed
        // placements below do not go through the spacing check.
        minAngularDistance = CircleHelper.ToAngularUnit(Balance.CurrentBalance.MinimalDistanceBetweenInitialWorldElements, 8.7f);

        RandomRiverType(data);
        CreateBridges(data);
        TankData playerTank = new TankData();
        playerTank.TankId = TankType.Tank1;
        playerTank.Position = 14.4f * Mathf.Deg2Rad;
        playerTank.Life = Balance.CurrentBalance.InitialTankLife;
        playerTank.TankNumber = 1;
        data.objects.Add(playerTank);
        StoneData stone = new StoneData();
        stone.Position = 207.0f * Mathf.Deg2Rad;
        stone.Life = 1;
        data.objects.Add(stone);
        TreeData tree = new TreeData();
        tree.Position = 324.0f * Mathf.Deg2Rad;
        tree.Life = 3;
        data.objects.Add(tree);
        TowerData tower = new TowerData();
        tower.Position = 144.0f * Mathf.Deg2Rad;
        tower.Life = 4;
        data.objects.Add(tower);

        return data;
    }


    private void RandomPlanetType(MapData data)
    {
        data.planet = PlanetType.Planet1;
        minAngularDistance = CircleHelper.ToAngularUnit(Balance.CurrentBalance.MinimalDistanceBetweenInitialWorldElements, Balance.CurrentBalance.Planet1Radius);
    }

    private void RandomRiverType(MapData data)
    {
        data.river = RiverType.River1;
    }

    private void CreateBridges(MapData data)
    {
        BridgeData bridgeData = new BridgeData();
        bridgeData.CanBeDestroyed = true;
        bridgeData.Position = 92.7f * Mathf.Deg2Rad;
        bridgeData.Life = 10f;
        data.objects.Add(bridgeData);

        BridgeData bridge2Data = new BridgeData();
        bridge2Data.CanBeDestroyed = false;
        bridge2Data.Position = 270.36f * Mathf.Deg2Rad;
        bridge2Data.Life = 10f;
        data.objects.Add(bridge2Data);
    }

    /// <summary>
    /// Tank 0 gets a random angle within ±72°, and tank 1 sits exactly opposite, e.g. 0.5 rad and
    /// 3.64 rad. Each tank gets the enemy's chosen model if Map.RegisterTank would treat it as the
    /// enemy, and the local player's model otherwise.
    /// </summary>
    private void RandomTanks(MapData data)
    {
        int userIdComparation = GameHelper.ComparePlayerAndCurrentEnemyUUID();

        TankData playerTank = new TankData();
        playerTank.TankId = TankType.Tank1;
        playerTank.Position = Random.Range(-72.0f * Mathf.Deg2Rad, 72.0f * Mathf.Deg2Rad);
        playerTank.Life = Balance.CurrentBalance.InitialTankLife;
        playerTank.TankNumber = 0;
        if ((userIdComparation < 0 && playerTank.TankNumber == 0) || (userIdComparation > 0 && playerTank.TankNumber == 1))
        {
            playerTank.TankId = GameManager.CurrentEnemy.ChoosenTank;
        }
        else
        {
            playerTank.TankId = CurrentPlayer.ChoosenTank;
        }
        data.objects.Add(playerTank);

        TankData enemyTank= new TankData();
        enemyTank.TankId = TankType.Tank1;
        enemyTank.Position = Mathf.PI + playerTank.Position;
        enemyTank.Life = Balance.CurrentBalance.InitialTankLife;
        enemyTank.TankNumber = 1;
        if ((userIdComparation < 0 && enemyTank.TankNumber == 0) || (userIdComparation > 0 && enemyTank.TankNumber == 1))
        {
            enemyTank.TankId = GameManager.CurrentEnemy.ChoosenTank;
            
        }
        else
        {
            enemyTank.TankId = CurrentPlayer.ChoosenTank;
        }
        data.objects.Add(enemyTank);
    }

    /// <summary>
    /// Obstacle weights 1–4 map to stone, wall, tree and tower in DoCreateObstacle. Each
    /// half-circle gets half the balance budget using integer division, e.g. a budget of 11 gives 5
    /// per side.
    /// </summary>
    private void RandomObstacles(MapData data)
    {
        weightRandomizer = new ObjectRandom<int>(new int[]{1, 2, 3, 4});

        RandomObstaclesWithConstraints(data, -90.0f * Mathf.Deg2Rad, 90.0f * Mathf.Deg2Rad, Balance.CurrentBalance.InitObstacleWeight / 2);
        RandomObstaclesWithConstraints(data, 90.0f * Mathf.Deg2Rad, 270.0f * Mathf.Deg2Rad, Balance.CurrentBalance.InitObstacleWeight / 2);
    }

    /// <summary>
    /// Each draw is limited to weights no larger than the remaining budget. For example, with 5
    /// left, a tree (3) leaves 2, and the next draw can only be a stone or a wall. A picked
    /// weight's chance is then halved. The budget is spent even when no free position is found and
    /// the obstacle is dropped.
    /// </summary>
    private void RandomObstaclesWithConstraints(MapData data, float minPosition, float maxPosition, int weight)
    {
        int numWeightOneObjects = 0;
        while (weight > 0)
        {
            // After three weight-one objects, stones are disabled while more than one point
            // remains.
            if (numWeightOneObjects >= 3 && weight > 1)
            {
                weightRandomizer[1] = 0;
            }

            int randomWeight = weightRandomizer.Random(w => w <= weight);

            weight -= randomWeight;
            weightRandomizer[randomWeight] -= 0.5f * weightRandomizer[randomWeight];

            if (randomWeight == 1)
            {
                numWeightOneObjects++;
            }

            float position;
            if (RandomPosition(data, minPosition, maxPosition, out position))
            {
                DoCreateObstacle(data, randomWeight, position);
            }
        }
    }
    private void DoCreateObstacle(MapData data, int weight, float position)
    {
        ObstacleData obstacle = null;
        switch (weight)
        {
            case 1:
                obstacle = new StoneData();
                break;
            case 2:
                obstacle = new WallData();
                break;
            case 3:
                obstacle = new TreeData();
                break;
            case 4:
                obstacle = new TowerData();
                break;
        }

        obstacle.Position = position;
        // An obstacle's Life equals its weight: stone 1, wall 2, tree 3, tower 4.
        obstacle.Life = weight;
        data.objects.Add(obstacle);
    }


    /// <summary>
    /// Makes up to 20 random tries, each normalised with ToBaseAngle. On failure, position is 0 and
    /// the false result tells the caller to skip the obstacle.
    /// </summary>
    private bool RandomPosition(MapData data, float min, float max, out float position)
    {
        for (int attempt = 0; attempt < 20; ++attempt)
        {
            position = CircleHelper.ToBaseAngle(Random.Range(min, max));
            if (CanObstacleBePlacedOnPosition(data, position))
                return true;
        }

        position = 0;
        return false;
    }
    
    /// <summary>
    /// Checks against everything already in data, including obstacles placed earlier; bridges need
    /// 2.5 times the base spacing and tanks 1.3 times.
    /// </summary>
    private bool CanObstacleBePlacedOnPosition(MapData data, float position)
    {
        foreach (WorldObjectData checkedData in data.objects)
        {
            float adjustedAngularMinimalDistance = minAngularDistance;
            if (checkedData.Type == WorldObjectType.Bridge)
                adjustedAngularMinimalDistance = 2.5f * minAngularDistance;
            if (checkedData.Type == WorldObjectType.Tank)
                adjustedAngularMinimalDistance = 1.3f * minAngularDistance;

            if (CircleHelper.GetDistance(position, checkedData.Position) < adjustedAngularMinimalDistance)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Only objects with Life above 0 block a tree; each type has its own minimum distance, with
    /// 0.26 as the default.
    /// </summary>
    public bool CanTreeBePlacedOnPosition(MapData data, float position)
    {
        foreach (WorldObjectData checkedData in data.objects)
        {
            if (checkedData.Life > 0)
            {
                float min = 0.26f;

                if (checkedData.Type == WorldObjectType.Tank)
                    min = 0.31f;

                if (checkedData.Type == WorldObjectType.Stone || checkedData.Type == WorldObjectType.Fire
                    || checkedData.Type == WorldObjectType.Mine)
                    min = 0.23f;

                if (checkedData.Type == WorldObjectType.Wall || checkedData.Type == WorldObjectType.Tower)
                    min = 0.26f;
                if (checkedData.Type == WorldObjectType.Tree)
                    min = 0.3f;

                if (checkedData.Type == WorldObjectType.Bridge)
                    min = 0.39f;

                if (CircleHelper.GetDistance(position, checkedData.Position) < min)
                    return false;
            }
        }

        return true;
    }
}
