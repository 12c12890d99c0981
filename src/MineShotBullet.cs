/*
 * Mine shell that bounces until BounceStop and then stops its physics. Near the surface it hides
 * itself and places a Mine at the bullet's angle, position and sprite rotation, and the bullet
 * finishes when the mine's shot move ends. Elsewhere it shows a dialog whose callback undoes the
 * move outside the tutorial, raises both bullet events and returns input and camera to the current
 * tank.
 */
using UnityEngine;

public class MineShotBullet : BouncingBullet
{
    public static MineShotBullet Create(Vector3 position, Vector3 initialForce)
    {
        return Create("MineShotBullet", position, initialForce) as MineShotBullet;
    }

    protected override void LoadBalance()
    {
        rigidbody.mass = Balance.CurrentBalance.MineShotMass;
        PowerMax = Balance.CurrentBalance.MineShotPowerMax;
        PowerMin = Balance.CurrentBalance.MineShotPowerMin;
        ExplosionDistance = Balance.CurrentBalance.MineShotExplosionDistance;
    }

    protected override void BounceStop(float distanceFromPlanet, bool onPlanet)
    {
        TurnOffPhysics();
        // Within 0.5 of the radius counts as landed: with radius 10, a distance of 10.3 plants a
        // mine and 10.6 does not.
        if (Mathf.Abs(distanceFromPlanet - Map.Instance.Planet.Radius) < 0.5f)
        {                        
            ExplodeAndLeaveMine();
        }
		else
        {
			CanNotLeaveMine();
        }
    }

    private void CanNotLeaveMine()
    {        
        // The callback runs only when the dialog button is pressed; until then the shell stays
        // visible but has no physics.
        MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[UITexts.CANT_PLANT_A_MINE], 
                                            delegate(DialogWindow dialog, int button)
                                            {
												if (!TutorialMode.IsTutorial)
												{
													GameManager.CurrentEnemy.Game.RoundNumber--;
													GameManager.CancelLastMove();
												}
                                           
                                                TurnOffGraphics();
                                                TurnOffPhysics();
												
                                                OnExplosion(this);
                                                OnFinish(this);
												
                                                UserInput.Instance.IsEnabled = true;
                                                GameGui.Instance.Weapons2.Show(null);
                                                Complex targetPosition = Complex.FromCartesian(Map.Instance.CurrentTank.GetAimCenter());
                                                float targetUpAngle = Map.Instance.CurrentTank.Position - GameCamera.Instance.GetUpAngle();
                                                // Lerp with t 0 returns MinCameraSize.
                                                float targetSize = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0);
                                                GameCamera.Instance.SetCamera(targetPosition, targetUpAngle, targetSize, null);},
                                            new int[] { 2 });
    }


	private void ExplodeAndLeaveMine()
	{
		TurnOff();
		LeaveMine();
	}
	
	/// <summary>
	/// The angle is the argument of the bullet's position about the world origin, with z dropped.
	/// The mine's life reuses the grenade-fire turn count, truncated to an int.
	/// </summary>
	private void LeaveMine()
    {
         Vector3 flatPosition = new Vector3(transform.position.x, transform.position.y, 0);
         Complex complexVector = Complex.FromCartesian(flatPosition);

         MineData mineData = new MineData();         
         mineData.Position = complexVector.Argument;
         mineData.Life = (int)Balance.CurrentBalance.GrenadeFireLifeInTurns;

		 Mine mine = (Mine) mineData.ToObject();
         mine.AfterCreate();
        
        // The transform is copied after AfterCreate so the mine sits where the shell stopped,
        // rotated like the shell's first child.
        mine.transform.position = transform.position;
        mine.transform.rotation = transform.GetChild(0).transform.rotation;

         Map.Instance.AddWorldObject(mine);

        // OnExplosionAnimationFinished is handed to the mine, so destroying the bullet and raising
        // OnFinish wait for the mine.
        mine.FinishShotMove(OnExplosionAnimationFinished);
    }

    /// <summary>
    /// Physics and graphics are switched off separately so that a failed landing keeps the shell
    /// visible during the dialog.
    /// </summary>
    private void TurnOffPhysics()
    {
        rigidbody.Sleep();
        collider.enabled = false;
    }

    private void TurnOffGraphics()
    {
        enabled = false;
        transform.FindChild("Sprite").renderer.enabled = false;
    }
}
