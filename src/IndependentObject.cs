/*
 * Drives a floating pickup that drifts along the map, sways its balloon and icon, and carries its
 * reward to the receiver once it is hit. A bullet hit freezes the pickup and moves it in z.
 * RunAnimation or RunAnimationIfNeeded then starts either a sprite hit animation or a dissolve,
 * after a scheduled delay. Both paths end in the same chain: swap the icon sprite, spring-scale
 * it, fly it to a target while shrinking it, grant money or health, remove the object from the Map
 * and call the caller's callback. isAnimationStarted stops those two entry points from starting
 * the chain twice.
 */
using System;
using UnityEngine;


public abstract class IndependentObject : WorldObject
{
    /// <summary>
    /// Passed to the balloon's SineFunction as its first argument; Update uses the function's
    /// result directly as a z rotation in degrees.
    /// </summary>
    private const float MaxBaloonAplitute = 10;
    
    /// <summary>
    /// Period at which Update wraps the sway clock, keeping time within 0 to 4.
    /// </summary>
    private const float BaloonRotateTime = 4;

    /// <summary>
    /// Money selects the gold icon, the cash reward and the flight to the menu camera; every other
    /// value selects the heal icon, the health reward and a flight that also moves the game camera.
    /// </summary>
    public IndependentObjectType Type;

    /// <summary>
    /// Added to Position for each second of Time.deltaTime in FixedUpdate while ShouldMove is set,
    /// so its sign decides which way the pickup drifts.
    /// </summary>
    public float Velocity;

    private float time;

    public GameObject Baloon;

    public GameObject VirtualGood;

    /// <summary>
    /// Clearing it parks the pickup: FixedUpdate stops moving it, but Update keeps it swaying.
    /// </summary>
    public bool ShouldMove = true;

    private MathFunction baloonRotateFunction;

    private MathFunction virtualGoodsRotateFunction;

    /// <summary>
    /// Set by StartHitAnimation and StartDisintegrationAnimation before their delay; RunAnimation
    /// and RunAnimationIfNeeded check it, so any later request does nothing.
    /// </summary>
    private bool isAnimationStarted = false;

    /// <summary>
    /// Set by the first bullet hit, so OnBulletHitAndExplosion runs its body only once.
    /// </summary>
    private bool wasShifted = false;

    /// <summary>
    /// Holds the caller's callback for the dissolve path, because OnDisintagrateAnimationFinished
    /// is subscribed as a method and cannot capture it. The field is read only when the chain ends,
    /// so a later dissolve start on the same object would replace it.
    /// </summary>
    private ActionDelegate onFinishDelegateForDesintegrationAnimation;

    protected IndependentObject()
    {
        
    }

    /// <summary>
    /// Disabling this component stops Unity from calling Update and FixedUpdate, so drifting and
    /// swaying stop. The object is moved to z = -3, and its child "Collider" is switched off so
    /// later bullets pass through it.
    /// </summary>
    public override void OnBulletHitAndExplosion(Bullet bullet)
    {
        if (wasShifted == true)
        {
            return;
        }
        
        enabled = false;
        Vector3 pos = transform.position;
        pos.z = -3.0f;
        transform.position = pos;
        Collider collider = transform.FindChild("Collider").collider;
        collider.enabled = false;
        
        wasShifted = true;
    }

    /// <summary>
    /// Hides WorldObject.Awake and calls it first. The sway function gets 90 degrees converted to
    /// radians (π/2) as its second argument.
    /// </summary>
    public new void Awake()
    {
        base.Awake();
        
        baloonRotateFunction = new SineFunction(MaxBaloonAplitute, 90.0f / 360.0f * Mathf.PI * 2, 0);
    }

    /// <summary>
    /// Skips movement while the game is paused. The height is read from the current Balance on
    /// every step, so a balance change applies at once.
    /// </summary>
    public new void FixedUpdate()
    {
        if (GameManager.IsGamePaused == true)
        {
            return;
        }

        if (ShouldMove == true)
        {
            MoveToPositionImmediately(this.Position + Velocity * Time.deltaTime, Balance.CurrentBalance.IndependentObjectHeight);
        }
    }

    public new void Update()
    {
        // The icon turns the opposite way at 1.6 times the balloon's angle; a balloon at 5 degrees
        // puts the icon at -8.
        Baloon.transform.localEulerAngles = new Vector3(0, 0, baloonRotateFunction.GetValue(time));
        VirtualGood.transform.localEulerAngles = new Vector3(0, 0, -1.6f * baloonRotateFunction.GetValue(time));

        // Wraps by subtraction rather than resetting to zero, so the overshoot is kept: 4.03
        // becomes 0.03.
        time += Time.deltaTime;
        if (time > BaloonRotateTime)
        {
            time -= BaloonRotateTime;
        }
    }

    /// <summary>
    /// Static entry point that works from a bullet. It acts only when the bullet's LastHitObject is
    /// an IndependentObject whose animation has not started. It then changes the sun state and
    /// picks the dissolve path for a DisintegratorShotBullet and the hit path for any other bullet.
    /// A null onFinish is allowed, because the wrapper lambdas check for it.
    /// </summary>
    public static void RunAnimationIfNeeded(Bullet bullet, ActionDelegate onFinish)
    {
        if (bullet.LastHitObject != null && bullet.LastHitObject is IndependentObject)
        {
            IndependentObject independentObjectLastHit = bullet.LastHitObject as IndependentObject;
            if (independentObjectLastHit.isAnimationStarted == false)
            {
                Map.Instance.Environment.Sun.ChangeState(SunState.HitObstacle);
                if (bullet is DisintegratorShotBullet)
                {
                    independentObjectLastHit.StartDisintegrationAnimation(() => 
                                                                          {
                        if (onFinish != null)
                        {
                            onFinish();
                        }
                    });
                }
                else
                {
                    independentObjectLastHit.StartHitAnimation(() =>
                                                   {
                        if (onFinish != null)
                        {
                            onFinish();
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Explosions always take the hit path and pass no callback.
    /// </summary>
    public override void RunExplosionAnimation(Bullet bullet)
    {
        RunAnimation(false, null);
    }

    /// <summary>
    /// Same flow as RunAnimationIfNeeded, except that the caller chooses the path; after an
    /// animation has started, the call does nothing.
    /// </summary>
    public void RunAnimation(bool isDesintegrator, ActionDelegate onFinish)
    {
        if (isAnimationStarted == false)
        {
            Map.Instance.Environment.Sun.ChangeState(SunState.HitObstacle);

            if (isDesintegrator == true)
            {
                StartDisintegrationAnimation(() =>
                                             {
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                });
            }
            else
            {
                StartHitAnimation(() => 
                                               {
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Marks the animation as started at once and defers the real start by 0.15 on the Scheduler,
    /// so RunAnimation refuses a second request made during that wait. This method does not check
    /// the flag itself.
    /// </summary>
    public void StartHitAnimation(ActionDelegate onFinish)
    {
        isAnimationStarted = true;
        Scheduler.Instance.AddTask(0.15f, () =>
                                   {
            DoStartHitAnimation(onFinish);
        });
    }

    /// <summary>
    /// Same deferral and the same flag as StartHitAnimation, leading to the dissolve sequence
    /// instead.
    /// </summary>
    public void StartDisintegrationAnimation(ActionDelegate onFinish)
    {
        isAnimationStarted = true;
        Scheduler.Instance.AddTask(0.15f, () =>
                                   {
            DoStartDesintegrationAnimation(onFinish);
        });
    }

    /// <summary>
    /// Plays the balloon's tk2d clip and hides the balloon when the clip completes. The icon chain
    /// starts right away and does not wait for the clip.
    /// </summary>
    private void DoStartHitAnimation(ActionDelegate onFinish)
    {
        tk2dAnimatedSprite sprite = Baloon.GetComponent<tk2dAnimatedSprite>();
        sprite.animationCompleteDelegate += (tk2dAnimatedSprite spriteDele, int clipId) =>
                                              {
                                                    Baloon.renderer.enabled = false;
                                              };
        sprite.Play();
                
        // On the player's turn, money is moved to the menu camera before the target is computed,
        // because GetTargetVirtualGoodPosition then returns a point in that camera's space.
        if (Type == IndependentObjectType.Money)
        {
            if (Map.Instance.CurrentTank == Map.Instance.PlayerTank)
            {
                AttachVirtualGoodsToMenuCamera();
            }
        }
        
        ChangeVirtualGoodTextureBeforeHitAnimation();
        
        // The spring scale runs first, then the flight. The shrink is started right after the move
        // with 95% of the travel time (0.5 of travel gives 0.475 of shrink), so the shrink is
        // timed to end ahead of the move. Only the move's completion leads on to
        // FinishHitAnimation and the caller's callback.
        DoInitialResizeAfterHit(1f, () =>
        {
            float time;
            Vector3 targetPosition = GetTargetVirtualGoodPosition();
            DoMoveAfterHit(targetPosition, out time, () => {
                FinishHitAnimation(() => {
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                });
            });
            DoFinishResizeAfterHit(0.95f * time, null);
        });
    }

    /// <summary>
    /// Finds the balloon by its child name instead of through the Baloon field, adds a Dissolve
    /// component by type name and gives it the disintegration material before starting it. The
    /// reward chain resumes in OnDisintagrateAnimationFinished.
    /// </summary>
    private void DoStartDesintegrationAnimation(ActionDelegate onFinish)
    {
		GameObject baloon = (gameObject.transform.Find("Baloon")).gameObject;
		baloon.AddComponent("Dissolve");
		baloon.renderer.material = AssetQualityManager.Instance.Load<Material>("Materials/DisintegrationMaterialIndependent");
        baloon.GetComponent<Dissolve>().StartAnimation(3f, false);
				
		// Stored before subscribing, because the finish handler reads this field instead of a
		// captured value.
		onFinishDelegateForDesintegrationAnimation = onFinish;
		baloon.GetComponent<Dissolve>().OnAnimationFinished += OnDisintagrateAnimationFinished;
		
		// A separate explosion effect is added to this object at the balloon's world position. It
		// is started without a callback, so it does not hold up the reward chain.
		gameObject.AddComponent("ObstacleDisintegrationAnimation");
        GetComponent<ObstacleDisintegrationAnimation>().ExplosionPrefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Effects/ObstacleDisintegrationAnimation");
        GetComponent<ObstacleDisintegrationAnimation>().InitialPosition = (gameObject.transform.Find("Baloon")).transform.position;
        GetComponent<ObstacleDisintegrationAnimation>().ExplosionTime = 0.85f;

        GetComponent<ObstacleDisintegrationAnimation>().StartAnimation(false, null);
    }
    
	/// <summary>
	/// Runs when the dissolve ends and repeats the end of the hit path. It hides the balloon, moves
	/// money to the menu camera on the player's turn and swaps the icon. Then it scales, flies and
	/// shrinks the icon and grants the reward before calling the stored callback.
	/// </summary>
	private void OnDisintagrateAnimationFinished()
	{
		Baloon.renderer.enabled = false;
				
		if (Type == IndependentObjectType.Money && Map.Instance.CurrentTank == Map.Instance.PlayerTank)
			AttachVirtualGoodsToMenuCamera();
        ChangeVirtualGoodTextureBeforeHitAnimation();

        DoInitialResizeAfterHit(1f, () =>
        {
            float time;
            Vector3 targetPosition = GetTargetVirtualGoodPosition();
            DoMoveAfterHit(targetPosition, out time, () => {
                FinishHitAnimation(() => {
                    if (onFinishDelegateForDesintegrationAnimation != null)
                    {
                        onFinishDelegateForDesintegrationAnimation();
                    }
                });
            });
            
            DoFinishResizeAfterHit(0.95f * time, null);
        });
	}
	
	

    /// <summary>
    /// Moves the icon from the game camera to the menu camera, parents it to the Map and puts it on
    /// the Menu layer. The menu camera then draws it, and it no longer sits under this object's
    /// hierarchy, which is why DeleteObject destroys it separately.
    /// </summary>
    private void AttachVirtualGoodsToMenuCamera()
    {
        GameObjectHelper.ChangeCamera(VirtualGood,
                                      GameCamera.Instance.camera,
                                      MainMenuManager.Instance.MenuCamera);

        VirtualGood.transform.parent = Map.Instance.transform;
        VirtualGood.layer = LayerMask.NameToLayer("Menu");
    }

    /// <summary>
    /// Money shows "gold_icon" and every other Type shows "heal_icon", each looked up by name in
    /// the sprite's collection.
    /// </summary>
    private void ChangeVirtualGoodTextureBeforeHitAnimation()
    {
        tk2dSprite sprite = VirtualGood.GetComponent<tk2dSprite>();
        sprite.spriteId = sprite.GetSpriteIdByName(Type == IndependentObjectType.Money ? "gold_icon" : "heal_icon");
    }

    /// <summary>
    /// Builds a spring scale from factor times the current scale and 1.1 times that size. onFinish
    /// fires only on OnListFinished, once the icon's transform list is done.
    /// </summary>
    private void DoInitialResizeAfterHit(float factor, ActionDelegate onFinish)
    {
        Vector3 initialSize = factor * VirtualGood.transform.localScale;
        
        ST.ITransform sizeTransform = 
            new ST.SpringScaleTransform(initialSize, 0.45f, 1.1f * initialSize, 0.35f, false);
        
        TransformManager.Instance.AddTransform(VirtualGood,
                                          new TransformExecutionDelegate((id, obj, transform, t) =>
                                          {
                                     if (t == TransformEventType.OnListFinished)
                                     {
                                         if (onFinish != null)
                                         {
                                             onFinish();
                                         }
                                     }
                                 }),
                                 sizeTransform);
    }
    
    /// <summary>
    /// Shrinks the icon linearly to zero scale over the given time; both hit chains pass null, so
    /// nothing waits for it.
    /// </summary>
    private void DoFinishResizeAfterHit(float time, ActionDelegate onFinish)
    {
        ST.ITransform sizeTransform = 
            new ST.LinearSizeTransform(Vector3.zero, time);
        TransformManager.Instance.AddTransform(VirtualGood,
                                          new TransformExecutionDelegate((id, obj, transform, t) =>
                                          {
                                     if (t == TransformEventType.OnListFinished)
                                     {
                                         if (onFinish != null)
                                         {
                                             onFinish();
                                         }
                                     }
                                 }),
                                 sizeTransform);
    }

    /// <summary>
    /// Both branches set time as distance divided by a speed taken from the game camera's height.
    /// Money flies in a straight line; every other Type uses LifeTransform, which also moves the
    /// camera.
    /// </summary>
    private void DoMoveAfterHit(Vector3 target, out float time, ActionDelegate onFinish)
    {
        if (Type == IndependentObjectType.Money)
        {
            DoMoveAfterHitWithoutCameraResize(target, out time, onFinish);
        }
        else
        {
            DoMoveAfterHitWithCameraResize(target, out time, onFinish);
        }
    }
    
    private void DoMoveAfterHitWithoutCameraResize(Vector3 target, out float time, ActionDelegate onFinish)
    {
        // Speed is the game camera's y size divided by 0.8, so crossing one full screen height
        // takes 0.8. A size of 10 and a distance of 5 give a speed of 12.5 and a time of 0.4; a
        // zero distance gives a time of 0.
        float velocity = PositionHelper.GetSize(GameCamera.Instance.camera).y / 0.8f;
        float dist = (target - VirtualGood.transform.position).magnitude;
        time = dist / velocity;
        ST.ITransform moveTransform = new ST.PositionTransform(target, time, false);                                                              
        TransformManager.Instance.AddTransform(VirtualGood,
                                          new TransformExecutionDelegate((id, obj, transform, t) =>
                                          {
                                     if (t == TransformEventType.OnListFinished)
                                     {
                                         if (onFinish != null)
                                         {
                                             onFinish();
                                         }
                                     }
                                 }),
                                 moveTransform);
    }

    private void DoMoveAfterHitWithCameraResize(Vector3 target, out float time, ActionDelegate onFinish)
    {
        // Half the camera's y size per unit of time, slower than the money flight: a size of 10
        // and a distance of 5 give a speed of 5 and a time of 1.
        float velocity = PositionHelper.GetSize(GameCamera.Instance.camera).y / 2;
        float dist = (target - VirtualGood.transform.position).magnitude;
        time = dist / velocity;
        ST.ITransform moveTransform = new LifeTransform(target, time);
        TransformManager.Instance.AddTransform(VirtualGood,
                                          new TransformExecutionDelegate((id, obj, transform, t) =>
                                          {
                                     if (t == TransformEventType.OnListFinished)
                                     {
                                         if (onFinish != null)
                                         {
                                             onFinish();
                                         }
                                     }
                                 }),
                                 moveTransform);
    }

    /// <summary>
    /// Grants the reward first and only when that completes removes the object and calls onFinish,
    /// so callers see the reward already applied.
    /// </summary>
    private void FinishHitAnimation(ActionDelegate onFinish)
    {
		AddVirtualGoods(() => {
			DeleteObject();
			if (onFinish != null)
			{
				onFinish();
			}
		});
    }

    /// <summary>
    /// The icon is destroyed explicitly because it may have been reparented to the Map; this object
    /// is only removed from the Map here.
    /// </summary>
    private void DeleteObject()
    {
        GameObject.Destroy(VirtualGood);
        Map.Instance.RemoveIndependentObject(this);
    }
    
    private void AddVirtualGoods(ActionDelegate onFinish)
    {
        // Money on the enemy's turn grants nothing and just completes.
        if (Map.Instance.CurrentTank == Map.Instance.EnemyTank && Type == IndependentObjectType.Money)
        {
            if (onFinish != null)
            {
                 onFinish();
            }
            return;  
        }
        
        if (Type == IndependentObjectType.Money)
        {
            // Adds IndependentMoneyReward to the cash waiting to be synchronized, refreshes the
            // tank menu and completes at once.
            GameManager.DataToSynchronize.CashToSynchronize += Balance.CurrentEconomicBalance.IndependentMoneyReward;
            GameGui.Instance.RefreshTankMenu();
            
            if (onFinish != null)
            {
                onFinish();
            }
        }
        else
        {
            // Heals the current tank up to InitialTankLife: a life of 80, a reward of 30 and a cap
            // of 100 give 100. Completion waits for SetLife's callback.
            float life = Mathf.Min(Map.Instance.CurrentTank.Life + Balance.CurrentEconomicBalance.IndependentLifeReward, Balance.CurrentBalance.InitialTankLife);
            Map.Instance.CurrentTank.SetLife(life, Balance.CurrentBalance.InitialTankLife, (worldObject) =>
           {
                if (onFinish != null)
                {
                    onFinish();
                }
            });
        }
    }
    
    /// <summary>
    /// Money on the player's turn flies to the point the menu camera maps from (0.4, 0, 0), keeping
    /// the icon's z; everything else flies to the current tank.
    /// </summary>
    private Vector3 GetTargetVirtualGoodPosition()
    {
        if (Type == IndependentObjectType.Money && Map.Instance.CurrentTank == Map.Instance.PlayerTank)
        {
            Vector3 res = PositionHelper.GetPosition(MainMenuManager.Instance.MenuCamera, new Vector3(0.4f, 0, 0));
            res.z = VirtualGood.transform.position.z;
            return res;
        }
        else
        {
            return Map.Instance.CurrentTank.transform.position;
        }
    }

    /// <summary>
    /// Position transform for the health icon that also pans the game camera, and zooms it when the
    /// icon starts near the screen edge.
    /// </summary>
    private class LifeTransform : ST.PositionTransform
    {
        private Vector3 lastPosition;
        
        private Complex cameraSpeed;

        /// <summary>
        /// Total flight time, kept to turn the camera pan into a speed per unit of time.
        /// </summary>
        private float fullTime;
        
        private bool shouldChangeSize;

        public LifeTransform(Vector3 target, float time)
            : base(target, time, false)
        {
            this.fullTime = time;
        }

        /// <summary>
        /// Both values are fixed at activation. The pan moves the camera by 60% of the icon-to-tank
        /// offset over fullTime: an offset of 10 and a time of 2 give a speed of 3 and a total pan
        /// of 6. Zoom is enabled only when the icon starts outside the 0.1 to 0.9 band of the
        /// camera's relative position on either axis.
        /// </summary>
        protected override void DoActivate(GameObject obj)
        {
            base.DoActivate(obj);
            lastPosition = obj.transform.position;
            
            cameraSpeed = 0.6f * Complex.FromCartesian(Map.Instance.CurrentTank.transform.position - obj.transform.position) / fullTime;
            
            Vector3 relativeVec = PositionHelper.GetRelativePosition(GameCamera.Instance.camera, obj.transform.position);
            shouldChangeSize = (relativeVec.x > 0.9f || relativeVec.x < 0.1f ||
                relativeVec.y > 0.9f || relativeVec.y < 0.1f);
        }
        
        /// <summary>
        /// Returns the base move's completion flag unchanged, so the camera effects stop when the
        /// move stops.
        /// </summary>
        protected override bool DoTransform(GameObject obj, float dt)
        {
            bool res = base.DoTransform(obj, dt);
            if (shouldChangeSize == true)
            {
                ChangeCameraSizeIfNeeded(obj, dt);
            }
            MoveCamera(obj, dt);
            return res;
        }

        /// <summary>
        /// Raises the camera Scale by 12 per unit of dt, so a 0.5 flight adds 6.
        /// </summary>
        private void ChangeCameraSizeIfNeeded(GameObject obj, float dt)
        {
            Vector3 pos = obj.transform.position;
            Vector3 move = pos - lastPosition;
            GameCamera.Instance.Scale += 12.0f * dt;
            lastPosition = pos;
        }

        /// <summary>
        /// Adds the precomputed pan speed times dt to the camera position on each step.
        /// </summary>
        private void MoveCamera(GameObject obj, float dt)
        {
            GameCamera.Instance.Position += cameraSpeed * dt;
        }
    }
}
