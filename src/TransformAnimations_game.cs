/*
 * Animation steps driven through the ITransform hooks. Fuel and life tween linearly through static
 * getter and setter pairs, and a position move walks an object through (angle, height) space at
 * constant speed. DoActivate must run before DoTransform, since it captures the object and works
 * out the velocity and duration.
 */
using UnityEngine;

public class TankFuelTransform : LinearFloatTransform<Tank>
{
    public TankFuelTransform(float target, float velocity) : base(target, velocity, GetValue, SetValue)
    {
    }

    private static float GetValue(Tank tank)
    {
        return tank.Fuel;
    }

    private static void SetValue(Tank tank, float v)
    {
        tank.Fuel = v;
    }
}

public class WorldObjectLifeTransform : LinearFloatTransform<WorldObject>
{
    public WorldObjectLifeTransform(float target, float velocity) : base(target, velocity, GetValue, SetValue)
    {
    }

    private static float GetValue(WorldObject wObject)
    {
        return wObject.Life;
    }

    private static void SetValue(WorldObject wObject, float v)
    {
        wObject.SetLifeImmediately(v);
    }
}

public class WorldObjectPositionTransform : ITransform
{
    private Vector2 target;
    private Vector2 velocity;
    private float velocityMagnitude;
    private RotateDirection direction;

    private WorldObject worldObject;
    private float time;

    public WorldObjectPositionTransform(float targetPosition, float targetHeight, RotateDirection direction, float velocity)
    {
        target = new Vector2(targetPosition, targetHeight);
        velocityMagnitude = velocity;
        this.direction = direction;
    }

    /// <summary>
    /// Example: covering 0.6 rad of angle and 0.8 of height gives a path length of 1.0; at speed 2
    /// that takes 0.5 s with a velocity of (1.2, 1.6).
    /// </summary>
    protected override void DoActivate(GameObject obj)
    {
        worldObject = obj.GetComponent<WorldObject>();

        Vector2 startVector = new Vector2(worldObject.Position, worldObject.Height);
        Vector2 delta = new Vector2(CircleHelper.GetDistance(startVector.x, target.x, direction), target.y - startVector.y);
        time = delta.magnitude / velocityMagnitude;
        velocity = velocityMagnitude * delta.normalized;
        if (direction == RotateDirection.Clockwise)
        {
            // Clockwise moves make angular velocity negative.
            velocity.x *= -1;
        }
    }

    /// <summary>
    /// Each step moves the object by velocity·dt and reports the same delta. Once the time runs
    /// out, it snaps to the target and returns true.
    /// </summary>
    protected override bool DoTransform(GameObject obj, float dt)
    {
        Vector2 currentVector = new Vector2(worldObject.Position, worldObject.Height);

        Vector2 currentDelta = new Vector2(velocity.x * dt, velocity.y * dt);
        currentVector += currentDelta;

        worldObject.MoveToPositionImmediately(currentVector.x, currentVector.y);
        worldObject.OnObjectMovedWithAnimation(currentDelta.x, currentDelta.y);

        time -= dt;
        if (time < 0)
        {
            worldObject.MoveToPositionImmediately(target.x, target.y);
            return true;
        }

        return false;
    }
}
