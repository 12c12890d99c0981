/*
 * Base component for anything placed on the planet: it keeps an angle Position, a Height above the
 * planet radius and a Life, and turns angle and height into a world transform. Animated moves and
 * life changes are queued on TransformManager, and the id of each is kept so that a new request or
 * OnDestroy can cancel the running one. Subclasses add behaviour through the empty virtual hooks
 * for bullets, triggers and creation, and implement ToData to produce their saved form.
 */
using UnityEngine;

public abstract class WorldObject : MonoBehaviour
{
    public float Position { get; private set; }
    public float Height { get; private set; }
    public float Life { get; private set; }

    /// <summary>
    /// Hides Component.transform with a copy cached in Awake, so methods that use it before Awake
    /// would see null.
    /// </summary>
    protected Transform transform;

    /// <summary>
    /// Ids of the latest move and life transforms; each new request cancels the previous one by id.
    /// </summary>
    private int moveTransformId;
    private int lifeChangeTransformId;

    public int LifeChangeTransformId
    {
        get { return lifeChangeTransformId; }
    }

    private LifeProgressBar lifeBar;
    /// <summary>
    /// Lower bound for Life in SetLifeImmediately; as a public field Unity lets it be set per
    /// instance in the editor.
    /// </summary>
    public float MinLife;

    private bool isLifeAnimating;
    private float targetLife;

    public bool IsLifeAnimating
    {
        get { return isLifeAnimating; }
    }

    public float TargetLife
    {
        // While a SetLife animation runs, this returns the value it is heading to; otherwise it
        // returns the current Life.
        get { return isLifeAnimating ? targetLife : Life; }
    }

    public void Awake()
    {
        transform = base.transform;
        lifeBar = GetComponent<LifeProgressBar>();
    }

    public void OnDestroy()
    {
        CancelCurrentMove();
        CancelCurrentLifeChange();
    }

    public void MoveToPositionImmediately(float position)
    {
        // Keeps the current Height and changes only the angle.
        MoveToPositionImmediately(position, Height);
    }

    public virtual void MoveToPositionImmediately(float position, float height)
    {
        float tempZ = transform.position.z;

        Position = CircleHelper.ToBaseAngle(position);
        Height = height;
        // The offset uses the raw angle, while Position keeps the ToBaseAngle form.
        Complex offset = Complex.FromPolar(Map.Instance.Planet.Radius + height, position);
        transform.up = offset.ToVector3().normalized;
        // Pointing up along the radius and then keeping only the z Euler angle removes x and y
        // tilt, so the object stands upright on the planet in the 2D plane.
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, transform.rotation.eulerAngles.z));

        Complex worldPosition = Complex.FromCartesian(Map.Instance.Planet.transform.position) + offset;
        transform.position = worldPosition.ToVector3();
        // The original z is restored so that only x and y change.
        transform.position = new Vector3(transform.position.x, transform.position.y, tempZ);
    }

    public void MoveToPosition(float position, RotateDirection direction,
        float velocity, WorldObjectActionDelegate onFinish)
    {
        MoveToPosition(position, Height, direction, velocity, onFinish);
    }

    public void MoveToPosition(float position, float height, RotateDirection direction,
		                           float velocity, WorldObjectActionDelegate onFinish)
    {
        // Cancelling first leaves at most one tracked move; the cancelled move's onFinish does not
        // run, because its callback reacts only to OnListFinished.
        CancelCurrentMove();
        var moveTransform = new WorldObjectPositionTransform(position, height, direction, velocity);

        moveTransformId = TransformManager.Instance.AddTransform(gameObject,
                                                                 (id, obj, transform, t) =>
                                                                     {
                                                                         if (t == TransformEventType.OnListFinished && onFinish != null) onFinish(this);
                                                                     },
                                                                 moveTransform);
    }

    public void CancelCurrentMove()
    {
        TransformManager.Instance.Cancel(moveTransformId);
    }

    public void CancelCurrentLifeChange()
    {
        TransformManager.Instance.Cancel(lifeChangeTransformId);
    }

    public void SetVector3Position(Vector3 pos)
    {
        transform.position = pos;
    }

    public void SetLife(float life, float velocity, WorldObjectActionDelegate onFinish)
    {
        CancelCurrentLifeChange();
        var lifeTransform = new WorldObjectLifeTransform(life, velocity);

        // The flags are set after the cancel so that, if the old change's cancel notification
        // arrives during Cancel, it cannot clear them for the new change.
        targetLife = life;
        isLifeAnimating = true;
        lifeChangeTransformId = TransformManager.Instance.AddTransform(gameObject,
                                                                       (id, obj, transform, t) =>
                                                                           {
                                                                               // Unlike moves, a cancelled life change also clears
                                                                               // the flag and calls onFinish.
                                                                               if (t == TransformEventType.OnListFinished || t == TransformEventType.OnTransformCancel)
                                                                               {
                                                                                   isLifeAnimating = false;
                                                                                   if (onFinish != null)
                                                                                       onFinish(this);
                                                                               }
                                                                           },
                                                                       lifeTransform);
    }

    public void SetLifeImmediately(float life)
    {
        // Life is clamped to MinLife but the bar gets the unclamped value: with MinLife 1 and life
        // -3, Life becomes 1 while the bar is sent -3.
        Life = Mathf.Max(MinLife, life);
        if (lifeBar != null)
        {
            lifeBar.SetLife(life);
        }
    }

    public void RunHideWorldObjectAnimation(float height)
    {
        RunHideWorldObjectAnimation(height, 1.2f, null);
    }

    public void RunHideWorldObjectAnimation(float height, ActionDelegate onFinish)
    {
        RunHideWorldObjectAnimation(height, 1.2f, onFinish);
    }

    public void RunHideWorldObjectAnimation(float height, float timeScale, ActionDelegate onFinish)
    {
        var deltaStep = default(Vector2);

        // step is the planet centre minus a polar offset of the given height at Position, so with
        // the planet at the origin it is just that offset negated; the same vector is passed for
        // both legs.
        var offset = Complex.FromPolar(height, Position);
        var step = Complex.FromCartesian(Map.Instance.Planet.transform.position) - offset;

        deltaStep = new Vector2(step.ToVector3().x, step.ToVector3().y);

        var moveUpDownAnimation = new MoveUpDownAnimation(false, deltaStep, deltaStep, timeScale);

        TransformManager.Instance.AddTransform(gameObject,
                                               (id, obj, transform, t) =>
                                               {
                                                   if (t == TransformEventType.OnListFinished && onFinish != null) 
                                                   onFinish();
                                               },
                                               moveUpDownAnimation);
    }

    /// <summary>
    /// The empty virtual hooks below do nothing by default, and subclasses override only the events
    /// they need.
    /// </summary>
    public virtual void OnBulletExplosion(Bullet bullet, float power, float height)
    {
    }

    public virtual void OnBulletHitAndExplosion(Bullet bullet)
    {
    }

    public virtual void OnBulletBounce(Bullet bullet)
    {
    }

    public abstract WorldObjectData ToData();

    public virtual void AfterCreate()
    {
    }

    public virtual void OnTriggerStart(Collider trigger, Collider otherCollider, bool isSelfCollision)
    {
    }

    public virtual void OnTriggerStop(Collider trigger, Collider otherCollider, bool isSelfCollision)
    {
    }

    public virtual void OnTriggerStill(Collider trigger, Collider otherCollider, bool isSelfCollision)
    {
    }

    public virtual void OnObjectMovedWithAnimation(float deltaAngle, float deltaHeight)
    {
    }

    public virtual void RunExplosionAnimation(Bullet bullet)
    {
    }
}
