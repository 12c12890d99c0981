/*
 * A bouncing bullet that tries to plant a tree once it stops. If it rests within 0.5 of the
 * surface and a placeable angle is found nearby, it rolls there, plays its explosion animation,
 * grows a tree and ends through the tree's grow callback. Otherwise a dialog is shown; when it is
 * dismissed, outside the tutorial the move is cancelled, and the bullet reports its explosion and
 * finish.
 */
using UnityEngine;

public class SeedShotBullet : BouncingBullet
{
	public static SeedShotBullet Create(Vector3 position, Vector3 initialForce)
	{
		return Bullet.Create("SeedShotBullet", position, initialForce) as SeedShotBullet;
	}

	protected override void LoadBalance()
	{
		rigidbody.mass = Balance.CurrentBalance.SeedShotMass;
		PowerMax = Balance.CurrentBalance.SeedShotPowerMax;
		PowerMin = Balance.CurrentBalance.SeedShotPowerMin;
		ExplosionDistance = Balance.CurrentBalance.SeedShotExplosionDistance;
	}

	protected override void BounceStop(float distanceFromPlanet, bool onPlanet)
	{
		// Physics goes off first, so the body cannot move during the roll or while the dialog is
		// open.
		TurnOffPhysics();
		
		// distanceFromPlanet is compared with the radius, so only a bullet resting near the
		// surface may plant.
		if(Mathf.Abs(distanceFromPlanet - Map.Instance.Planet.Radius) < 0.5f)
		{
			Vector3 position = new Vector3(transform.position.x, transform.position.y, 0f);
			Complex polarPosition = Complex.FromCartesian(position);

			float finalPosition = FindObstaclePosition(polarPosition.Argument);

			// This check is still needed because FindObstaclePosition returns the original angle
			// when it finds nothing.
			if (Map.Instance.CanTreeBePlacedOnPosition(finalPosition))
			{
				RollSeedToPosition(polarPosition.Argument, finalPosition, new ActionDelegate(SeedPlacedInFinalPosition));
			}
			else
			{
				CanNotCreateTree();
			}
		}
		else
		{
			CanNotCreateTree();
		}
	}
	
	private void CanNotCreateTree()
	{
		DialogDelegate dialogEventCallback = delegate(DialogWindow dialog, int button)
		{
			// Outside the tutorial the round counter is stepped back and the last move is
			// cancelled.
			if(!TutorialMode.IsTutorial)
			{
				(GameManager.CurrentEnemy.Game).RoundNumber--;
				GameManager.CancelLastMove();
			}
			this.TurnOffGraphics();
			OnExplosion.Invoke(this);
			OnFinish.Invoke(this);
			UserInput.Instance.IsEnabled = true;
			
            // In the seed tutorial step the tutorial menu is notified and the method returns, so
            // the weapon panel and camera are left as they are.
            if(TutorialMode.IsTutorial && TutorialMode.State == TutorialState.SHOT_SEED)
            {
                (MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).NotifySeedShotArmed();
				return;
            }
			
			GameGui.Instance.Weapons2.Show(null);
			
			Complex cameraCenter = Complex.FromCartesian(Map.Instance.CurrentTank.GetAimCenter());
			float cameraAngle = Map.Instance.CurrentTank.Position - GameCamera.Instance.GetUpAngle();
			
			// With t = 0 the Lerp yields MinCameraSize.
			float size = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0f);
	
			GameCamera.Instance.SetCamera(cameraCenter, cameraAngle, size, null);
		};
		
		MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[(int)LanguageManager.ReactionTexts.SeedCanNotPlace], dialogEventCallback, new int[]{(int)DialogResult.OK});	
	}

	private void SeedPlacedInFinalPosition()
	{
		TurnOffGraphics();
		
		ExplosionAnimation anim = GetComponent<ExplosionAnimation>();
		if(anim != null){
			anim.StartAnimation(wasObstacleHit, new ActionDelegate(CreateTree));
		}
		else{
			CreateTree();
		}
	}
	
	private void CreateTree()
	{
		Vector3 position = new Vector3(transform.position.x, transform.position.y, 0f);
		Complex polarPosition = Complex.FromCartesian(position);
		
		TreeData data = new TreeData();
		data.Position = polarPosition.Argument;
		data.Life = 3;
		
		Tree tree = data.ToObject() as Tree;
		tree.AfterCreate();
		
		Map.Instance.AddWorldObject(tree);
		
		// The tree's positions before and after MoveToPositionImmediately are the grow animation's
		// endpoints, and the bullet's finish handler is chained to the end of the grow.
		Vector3 from = tree.transform.position;
		tree.MoveToPositionImmediately(tree.Position, -4f);
		Vector3 to = tree.transform.position;
		
		tree.OnGrowAnimationFinished += OnExplosionAnimationFinished;
		
		tree.RunGrowAnimation(from, to);
		
	}
	
	/// <summary>
	/// Searches outward from position in 0.001 rad steps up to π/8, trying the + side before the −
	/// side at each distance; from 1.0, if both 1.003 and 0.997 fit, the result is 1.003. The start
	/// angle itself is not tested, and if nothing fits it is returned unchanged.
	/// </summary>
	private float FindObstaclePosition(float position)
	{
		float pos = position;
		
		float posDiff = 0.001f;
		float posIter = 0.001f;
		
		while(posDiff <= Mathf.PI/8.0f)
		{
			if (Map.Instance.CanTreeBePlacedOnPosition(pos + posDiff))
			{
				pos = pos + posDiff;
				break;
			}
			else if (Map.Instance.CanTreeBePlacedOnPosition(pos - posDiff))
			{
				pos = pos - posDiff;
				break;
			}
			else
			{
				posDiff += posIter;
			}
		}
		
		return pos;
	}
	
	
	private void RollSeedToPosition(float startPosition, float stopPosition, ActionDelegate onFinish)
	{
		SeedRollAnimation rollAnimation = new SeedRollAnimation(startPosition, stopPosition);
		
		int transformId = TransformManager.Instance.AddTransform(gameObject,
			delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
            {
                // onFinish runs only once the whole transform list, here the single roll, has
                // finished.
                if (t == TransformEventType.OnListFinished)
                {
					if(onFinish != null)
					{
						onFinish.Invoke();
					}
				}
			},
			new ITransform[] {rollAnimation});
	}

	private void TurnOffPhysics()
	{
		rigidbody.Sleep();
		collider.enabled = false;
	}
	
	/// <summary>
	/// Disabling this component stops its per-frame callbacks, and only the child named Sprite is
	/// hidden.
	/// </summary>
	private void TurnOffGraphics()
	{
		enabled = false;
		transform.FindChild("Sprite").renderer.enabled = false;
	}
}
