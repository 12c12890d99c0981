/*
 * Drives the sun's face as a state machine. ChangeState filters each transition, resets the eyes,
 * tears and Zzz sprites, cancels running animations and plays the clips for the new state. Update
 * makes the eyes track the current tank or a followed bullet, and after 22 seconds of following
 * the tank the sun falls asleep. Reaction states go back to following the tank when the mouth clip
 * ends, unless a splash fragment is still flying. The snore sound starts only when the sun is
 * asleep and visible, and it stops when the sun becomes invisible, leaves sleep or is destroyed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Sun : EnvironmentObject 
{
	private tk2dAnimatedSprite leftEye;
	private tk2dAnimatedSprite rightEye;
	private tk2dAnimatedSprite mouth;
	private tk2dAnimatedSprite eyes;
	private tk2dSprite leftTear;
	private tk2dSprite rightTear;

	private tk2dSprite zzz1;
	private tk2dSprite zzz2;
	private tk2dSprite zzz3;
	
	/// <summary>
	/// Starting at None lets the first ChangeState call pass CheckChangeStateLogic whatever the
	/// requested state is.
	/// </summary>
	private SunState currentState = SunState.None;

	private Vector3 leftEyeDefaultPosition;
	private Vector3 rightEyeDefaultPosition;

	/// <summary>
	/// These hold the ids of running TransformManager animations and pending scheduler tasks, so
	/// that CancelAnimations can stop both on every applied state change and on destroy.
	/// </summary>
	private List<int> animationIds;
	private List<int> schedulerIds;

	private Transform bulletToFollow;

	private Vector2 defaultZzzPosition;

	/// <summary>
	/// This is reset on every ChangeState call, even a rejected one, so asking again for FollowTank
	/// restarts the 22-second sleep timer.
	/// </summary>
	private DateTime stateStartTime;

	private bool isVisible;
	
	private void Start()
	{
		leftEye = this.transform.FindChild("Eyes/EyeLeft/EyeLeftAnimation").gameObject.GetComponent<tk2dAnimatedSprite>();
		rightEye = this.transform.FindChild("Eyes/EyeRight/EyeRightAnimation").gameObject.GetComponent<tk2dAnimatedSprite>();
		mouth = this.transform.FindChild("Mouth").gameObject.GetComponent<tk2dAnimatedSprite>();
		eyes = this.transform.FindChild("Eyes").gameObject.GetComponent<tk2dAnimatedSprite>();

		leftEyeDefaultPosition = leftEye.transform.localPosition;
		rightEyeDefaultPosition = rightEye.transform.localPosition;

		leftTear = this.transform.FindChild("Eyes/TearLeft").gameObject.GetComponent<tk2dSprite>();
		rightTear = this.transform.FindChild("Eyes/TearRight").gameObject.GetComponent<tk2dSprite>();

		zzz1 = this.transform.FindChild("Mouth/Zzz1").gameObject.GetComponent<tk2dSprite>();
		zzz2 = this.transform.FindChild("Mouth/Zzz2").gameObject.GetComponent<tk2dSprite>();
		zzz3 = this.transform.FindChild("Mouth/Zzz3").gameObject.GetComponent<tk2dSprite>();

		// The Zzz1 position is used as the shared start point for all three Zzz sprites in
		// ZzzStartAnimation.
		defaultZzzPosition = new Vector2(zzz1.transform.localPosition.x, zzz1.transform.localPosition.y);

		animationIds = new List<int>();
		schedulerIds = new List<int>();

		// Finishing a mouth clip is what returns a reaction state to FollowTank.
		mouth.animationCompleteDelegate += OnMouthAnimationFinish;

		if (TutorialMode.IsTutorial)
			ChangeState(SunState.Sleep);
		else
			ChangeState(SunState.FollowTank);
		// This runs once right away so the eyes face the tank even when the tutorial starts the
		// sun asleep, because Update only tracks in the two follow states.
		ProcessFollowTank();
	}

	public void OnBecameVisible()
	{
		isVisible = true;
		if (currentState == SunState.Sleep)
		{
			SoundManager.Instance.PlaySound("Snore", 1f, 1f, true);
		}
	}

	public void OnBecameInvisible()
	{
		isVisible = false;
		SoundManager.Instance.StopSound("Snore", 1f);
	}

	/// <summary>
	/// The snore is restarted when sound is turned back on, but only if the sun is both asleep and
	/// on screen.
	/// </summary>
	public void OnSoundEnabled()
	{
		if (currentState == SunState.Sleep && isVisible)
		{
			SoundManager.Instance.PlaySound("Snore", 1f, 1f, true);
		}
	}

	/// <summary>
	/// Eye positions change only in the two follow states; every other state keeps the positions
	/// that ChangeState set.
	/// </summary>
	private void Update()
	{
		switch (currentState)
		{
		case SunState.FollowTank:
			ProcessFollowTank();
			break;
		case SunState.FollowBullet:
			ProcessFollowBullet();
			break;
		}
	}

	private void OnDestroy()
	{
		CancelAnimations();
		SoundManager.Instance.StopSound("Snore");
	}

	public override void MoveToPositionImmediately(float position, float height)
	{
		// The current z is kept so that only x and y follow the planet: the sun is placed Radius
		// plus Height from the planet centre in the direction of the given angle.
		float z = this.transform.position.z;

		Position = CircleHelper.ToBaseAngle(position);
		Height = height;
		Complex offset = Complex.FromPolar(Map.Instance.Planet.Radius + Height, position);
		Complex worldPosition = Complex.FromCartesian(Map.Instance.Planet.transform.position) + offset;
		this.transform.position = worldPosition.ToVector3();
		this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, z);
	}

	public void ChangeState(SunState nextState, Transform bullet)
	{
		// The bullet is stored before the transition check, so it is replaced even when the state
		// change is rejected.
		bulletToFollow = bullet;
		ChangeState(nextState);
	}

	public void ChangeState(SunState nextState)
	{
		bool needChange = CheckChangeStateLogic(nextState);

		stateStartTime = System.DateTime.Now;

		if (!needChange)
			return;

		if (nextState == SunState.Sleep)
		{
			if (isVisible)
			{
				SoundManager.Instance.PlaySound("Snore", 1f, 1f, true);
			}
		}
		else
		{
			SoundManager.Instance.StopSound("Snore", 1f);
		}

		// Eye positions go back to their defaults on every applied change, which undoes
		// MoveDownAngryEyes and any LookAt offsets.
		leftEye.transform.localPosition = leftEyeDefaultPosition;
		rightEye.transform.localPosition = rightEyeDefaultPosition;	

		RandomAnimationPlay leftEyeAnimation = leftEye.gameObject.GetComponent<RandomAnimationPlay>();
		RandomAnimationPlay rightEyeAnimation = rightEye.gameObject.GetComponent<RandomAnimationPlay>();

		// The random eye animation is paused for every state except FollowTank, and it is resumed
		// below only when entering FollowTank from another state, because only then was it paused.
		if (nextState != SunState.FollowTank)
		{
			leftEyeAnimation.PauseAnimation(true);
			rightEyeAnimation.PauseAnimation(true);
		}

		// All Zzz and tear sprites are hidden first; NoFuel and Sleep turn their own sprites back
		// on.
		zzz1.renderer.enabled = false;
		zzz2.renderer.enabled = false;
		zzz3.renderer.enabled = false;
		leftTear.renderer.enabled = false;
		rightTear.renderer.enabled = false;

		CancelAnimations();

		switch (nextState)
		{
		case SunState.FollowTank:
			ChangeMouthAnimation("None");
			ChangeLeftEyeAnimation("SunLeftBlink");
			ChangeRightEyeAnimation("SunRightBlink");
			ChangeEyesAnimation("None");
			
			if (currentState != SunState.FollowTank)
			{
				leftEyeAnimation.ResumeAnimation(true);
				rightEyeAnimation.ResumeAnimation(true);
			}
			break;

		case SunState.FollowBullet:
			ChangeMouthAnimation("SunOhNo");
			ChangeLeftEyeAnimation("None");
			ChangeRightEyeAnimation("None");
			ChangeEyesAnimation("SunOhNo");
			break;
			
		case SunState.GetHit:
			ChangeMouthAnimation("SunSad2");
			ChangeLeftEyeAnimation("None");
			ChangeRightEyeAnimation("None");
			ChangeEyesAnimation("SunAngry");
			MoveDownAngryEyes();
			break;
			
		case SunState.HitItself:
			ChangeMouthAnimation("SunWtf");
			ChangeLeftEyeAnimation("None");
			ChangeRightEyeAnimation("None");
			ChangeEyesAnimation("SunWtf");
			break;
			
		case SunState.HitObstacle:
			ChangeMouthAnimation("SunSmile1");
			ChangeLeftEyeAnimation("None");
			ChangeRightEyeAnimation("None");
			ChangeEyesAnimation("None");
			break;
			
		case SunState.HitEnemy:
			ChangeMouthAnimation("SunSmile2");
			ChangeLeftEyeAnimation("SunSmile");
			ChangeRightEyeAnimation("SunSmile");
			ChangeEyesAnimation("None");
			break;
			
		case SunState.Miss:
			ChangeMouthAnimation("SunAngry");
			ChangeLeftEyeAnimation("None");
			ChangeRightEyeAnimation("None");
			ChangeEyesAnimation("SunAngry");
			MoveDownAngryEyes();
			break;
			
		case SunState.NoFuel:
			ChangeMouthAnimation("SunSad1");
			ChangeLeftEyeAnimation("SunSad");
			ChangeRightEyeAnimation("SunSad");
			ChangeEyesAnimation("None");
			
			leftTear.renderer.enabled = true;
			rightTear.renderer.enabled = true;
			// The tears start at zero scale so that TearsAnimation can grow them.
			leftTear.transform.localScale = Vector3.zero;
			rightTear.transform.localScale = Vector3.zero;
			
			RunTearsAnimation(OnTearsAnimationFinish);
			break;
			
		case SunState.Sleep:
			ChangeMouthAnimation("SunSleep");
			ChangeLeftEyeAnimation("SunSleep");
			ChangeRightEyeAnimation("SunSleep");
			ChangeEyesAnimation("None");
			
			// The three Zzz appear one after another, at 0.9, 1.3 and 1.7 seconds.
			ZzzStartAnimation(zzz1, 0.9f);
			ZzzStartAnimation(zzz2, 1.3f);
			ZzzStartAnimation(zzz3, 1.7f);
			break;
		}
		// The state is updated last, so the FollowTank branch above still sees the previous state.
		currentState = nextState;
	}
	
	public SunState GetCurrentState()
	{
		return currentState;
	}

	/// <summary>
	/// Sleep, FollowBullet, FollowTank, NoFuel and GetHit replace any different state. Among the
	/// other reactions, HitItself blocks them all, HitEnemy gives way only to HitItself, and
	/// HitObstacle gives way only to HitEnemy or HitItself. For example, HitObstacle followed by
	/// HitEnemy switches, but HitEnemy followed by HitObstacle is refused.
	/// </summary>
	bool CheckChangeStateLogic(SunState nextState)
	{
		if (currentState == SunState.None)
			return true;
		
		if (nextState == currentState)
			return false;
		
		if (nextState == SunState.Sleep || nextState == SunState.FollowBullet || nextState == SunState.FollowTank || nextState == SunState.NoFuel || nextState == SunState.GetHit)
			return true;
		
		if (currentState == SunState.HitItself)
			return false;
		
		if (currentState == SunState.HitEnemy && nextState != SunState.HitItself)
			return false;
		
		if (currentState == SunState.HitObstacle && nextState != SunState.HitEnemy && nextState != SunState.HitItself)
			return false;
		
		return true;
	}
	
	void ProcessFollowTank()
	{
		LookAt(Map.Instance.CurrentTank.transform);

		// The two binary forms are compared so that d becomes non-negative 22 seconds after
		// stateStartTime.
		long d = System.DateTime.Now.ToBinary() - stateStartTime.AddSeconds(22).ToBinary();

		if (d >= 0)
		{
			ChangeState(SunState.Sleep);
		}
	}
	
	void ProcessFollowBullet()
	{
		if (bulletToFollow != null)
			LookAt(bulletToFollow);
	}
	
	/// <summary>
	/// The animation id is captured by the delegate and reported to onFinish when the transform
	/// list ends, and it is also kept in animationIds so that a state change can cancel the tears.
	/// </summary>
	void RunTearsAnimation(TearsAnimationDelegate onFinish)
	{
		TearsAnimation anim = new TearsAnimation();
		int animationId = 0;

		animationId = TransformManager.Instance.AddTransform(gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType eventType) {
			if (eventType == TransformEventType.OnListFinished)
			{
				if (onFinish != null)
				{
					onFinish(animationId);
				}
			}
		}, anim);

		animationIds.Add(animationId);
	}
	
	
	/// <summary>
	/// This works like RunTearsAnimation, but for one Zzz sprite, and it passes that sprite to
	/// onFinish so the loop can restart it.
	/// </summary>
	void RunSleepAnimation(tk2dSprite sprite, SleepAnimationDelegate onFinish)
	{
		SleepAnimation anim = new SleepAnimation(sprite);
		int animationId = 0;
		
		animationId = TransformManager.Instance.AddTransform(gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType eventType) {
			if (eventType == TransformEventType.OnListFinished)
			{
				if (onFinish != null)
				{
					onFinish(sprite, animationId);
				}
			}
		}, anim);
		
		animationIds.Add(animationId);
	}

	void OnTearsAnimationFinish(int animationId)
	{
		animationIds.Remove(animationId);
	}
	
	/// <summary>
	/// Each Zzz restarts itself when its run ends, for as long as the sun stays asleep.
	/// </summary>
	void OnSleepAnimationFinish(tk2dSprite sprite, int animationId)
	{
		if (currentState == SunState.Sleep)
			RunSleepAnimation(sprite, OnSleepAnimationFinish);
		
		animationIds.Remove(animationId);
	}

	void OnMouthAnimationFinish(tk2dAnimatedSprite sprite, int clipId)
	{
		switch (currentState)
		{
		case SunState.HitObstacle:
		case SunState.HitEnemy:
		case SunState.GetHit:
		case SunState.Miss:
		case SunState.NoFuel:
		case SunState.HitItself:
			// If a splash fragment is still in flight, CheckAnotherBulletIsFlying has already
			// switched to FollowBullet, so the sun must not go back to the tank.
			if (!CheckAnotherBulletIsFlying())
			{
				ChangeState(SunState.FollowTank);
			}
			break;
		}
	}

	/// <summary>
	/// This finds any SmallSplashShotBullet that is not waiting for a life bar animation and, as a
	/// side effect, starts following it.
	/// </summary>
	bool CheckAnotherBulletIsFlying()
	{
		SmallSplashShotBullet splashFragment = GameObject.FindObjectOfType(typeof(SmallSplashShotBullet)) as SmallSplashShotBullet;
		if (splashFragment != null && !splashFragment.WaitingForLifeBarAnimationEnd())
		{
			ChangeState(SunState.FollowBullet, splashFragment.transform);
			return true;
		}
		return false;
	}
	
	void CancelAnimations()
	{
		foreach (int id in animationIds)
		{
			TransformManager.Instance.Cancel(id);
		}
		animationIds.Clear();

		foreach (int id in schedulerIds)
		{
			Scheduler.Instance.CancelTask(id);
		}
		schedulerIds.Clear();
	}

	/// <summary>
	/// The Zzz sprite is reset to half scale, the shared start position and zero rotation before
	/// its delayed start. The scheduler id is kept so that leaving sleep before the delay ends
	/// cancels the start.
	/// </summary>
	void ZzzStartAnimation(tk2dSprite zzz, float startTime)
	{
		AnimationHelper animHelper = new AnimationHelper();
		animHelper.AnimatePartScale(zzz.gameObject, 0.5f);
		animHelper.AnimatePartPosition(zzz.gameObject, defaultZzzPosition);
		animHelper.AnimatePartRotation(zzz.gameObject, 0f);
		
		zzz.color = animHelper.Fade(1f);

		int task = Scheduler.Instance.AddTask(startTime, delegate() {
			zzz.renderer.enabled = true;
			RunSleepAnimation(zzz, OnSleepAnimationFinish);
		});

		schedulerIds.Add(task);
	}

	void MoveDownAngryEyes()
	{
		// The downward shift of 0.07 lasts only until the next ChangeState call resets the eyes.
		float shift = -0.07f;
		leftEye.transform.localPosition += new Vector3(0f, shift, 0f);
		rightEye.transform.localPosition += new Vector3(0f, shift, 0f);
	}
	
	void ChangeMouthAnimation(string clipName)
	{
		mouth.clipId = mouth.GetClipIdByName(clipName);
		mouth.Play();
	}
	
	void ChangeLeftEyeAnimation(string clipName)
	{
		leftEye.clipId = leftEye.GetClipIdByName(clipName);
		leftEye.Play();
	}
	
	void ChangeRightEyeAnimation(string clipName)
	{
		rightEye.clipId = rightEye.GetClipIdByName(clipName);
		rightEye.Play();
	}
	
	void ChangeEyesAnimation(string clipName)
	{
		eyes.clipId = eyes.GetClipIdByName(clipName);
		eyes.Play();
	}
	
	/// <summary>
	/// Each eye is placed at a fixed radius from its parent in the direction from the Eyes object
	/// to the target, using 0.12 for the left eye and 0.08 for the right. Its local x is then
	/// clamped to ±0.19 for the left eye and ±0.11 for the right, and its local z is zeroed. For
	/// example, a left eye whose local x comes out at 0.25 is set to 0.19.
	/// </summary>
	void LookAt(Transform lookAtThis)
	{
		float leftEyeRadius = 0.12f;
		float rightEyeRadius = 0.08f;
		
		float leftEyeLimit = 0.19f;
		float rightEyeLimit = 0.11f;
		
		float angle = Complex.FromCartesian((lookAtThis.position - transform.FindChild("Eyes").transform.position).normalized).Argument;
		
		Complex leftEyeLimitPosition = Complex.FromPolar(leftEyeRadius, angle);
		Complex leftEyeParentPosition = Complex.FromCartesian(leftEye.transform.parent.transform.position);
		Complex leftEyeResult = leftEyeParentPosition + leftEyeLimitPosition;
		leftEye.transform.position = leftEyeResult.ToVector3();

		if (Mathf.Abs(leftEye.transform.localPosition.x) > leftEyeLimit)
		{
			if (leftEye.transform.localPosition.x < 0)
				leftEye.transform.localPosition = new Vector3(-leftEyeLimit, leftEye.transform.localPosition.y);
			else
				leftEye.transform.localPosition = new Vector3(leftEyeLimit, leftEye.transform.localPosition.y);
		}
		else
		{
			leftEye.transform.localPosition = new Vector3(leftEye.transform.localPosition.x, leftEye.transform.localPosition.y, 0f);
		}


		Complex rightEyeLimitPosition = Complex.FromPolar(rightEyeRadius, angle);
		Complex rightEyeParentPosition = Complex.FromCartesian(rightEye.transform.parent.transform.position);
		Complex rightEyeResult = rightEyeParentPosition + rightEyeLimitPosition;		
		rightEye.transform.position = rightEyeResult.ToVector3();

		if (Mathf.Abs(rightEye.transform.localPosition.x) > rightEyeLimit)
		{
			if (rightEye.transform.localPosition.x < 0)
				rightEye.transform.localPosition = new Vector3(-rightEyeLimit, rightEye.transform.localPosition.y);
			else
				rightEye.transform.localPosition = new Vector3(rightEyeLimit, rightEye.transform.localPosition.y);
		}
		else
		{
			rightEye.transform.localPosition = new Vector3(rightEye.transform.localPosition.x, rightEye.transform.localPosition.y, 0f);
		}
	}
}
