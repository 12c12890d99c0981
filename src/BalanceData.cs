/*
 * Holds gameplay tuning numbers as public fields on one object: world size, gravity, per-weapon
 * mass, power, blast distance, aim line and reload time, tank stats, and touch and camera limits.
 * LoadDefaultBalance fills the fields from built-in constants. LoadBalance lays a numbered server
 * balance on top of them: if SFSAPIBalance already holds that version's key/value object it parses
 * it, and otherwise it asks the server and resumes through BalanceSychronizeResponse when the
 * reply arrives. Two static fields carry the pending callback and version across that round trip,
 * so a callback given before the request fires when the resumed load ends. Server values arrive as
 * strings; most are parsed as invariant-culture floats, load times go through HHMMSSToSeconds, and
 * a few are scaled by screen height or by pi.
 */
using System;
using System.Globalization;
using UnityEngine;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Core;

/// <summary>
/// One instance holds a full set of values, and Version records which server balance it holds, with
/// 0 standing for the built-in defaults. Version and the tuning fields belong to each instance, but
/// the sync state and the subscribe-once flag are static and so are shared by all instances.
/// </summary>
public class BalanceData
{

	//Balance

	static bool isSynchronize;
	/// <summary>
	/// Callback stored when a load has to wait for the server. It runs and is cleared when a load
	/// of _syncVersion completes, either through the same-version early return or at the end of a
	/// full parse.
	/// </summary>
	static ActionDelegate _onFinish;
	/// <summary>
	/// Version that the pending server request was made for. 0 means nothing is pending:
	/// LoadBalance only requests versions of 1 and up, and it resets this to 0 after running the
	/// stored callback.
	/// </summary>
	static int _syncVersion;

	/// <summary>
	/// Balance version currently applied to this object. LoadDefaultBalance sets it to 0 and a
	/// parsed server load sets it to the requested version, which is why asking for the current
	/// version again returns without reloading.
	/// </summary>
	public int Version;
	
	/// <summary>
	/// Planet1Radius and TowerHeight also feed the MaxCameraSize formula, both in the defaults and
	/// when the server sends a MaxCameraSize factor.
	/// </summary>
	public float 	Planet1Radius;
	public float 	TowerHeight;
	public float 	Gravity;			// measured in meter/sec^2 ehich is used as AcceleratinoNewton

	/// <summary>
	/// Parsed with Int32.Parse, so the server must send a whole number here; a string such as
	/// "10.5" throws.
	/// </summary>
	public int		InitObstacleWeight;
	public float 	MinimalDistanceBetweenInitialWorldElements;
	
	//shots amount
	
	public float 	BaseShotMass;
	public float 	BaseShotPowerMax;
	public float 	BaseShotPowerMin;
	public float 	BaseShotExplosionDistance;
	public float 	BaseShotTargetLineLength;
	/// <summary>
	/// Load times are held in seconds. The defaults are written as plain seconds, while every
	/// *LoadTime string from the server goes through HHMMSSToSeconds, so "0:30" and "30" both give
	/// 30.
	/// </summary>
	public float	BaseShotLoadTime;

	/// <summary>
	/// Each projectile weapon below repeats the base shot's pattern of mass, power bounds,
	/// explosion distance, aim line length and load time, with a few extra fields for some weapons.
	/// LoadBalance reads each field under a key spelled like the field name.
	/// </summary>
	public float 	SniperShotMass;
	public float 	SniperShotPowerMax;
	public float 	SniperShotPowerMin;
	public float 	SniperShotExplosionDistance;
	public float 	SniperShotTargetLineLength;
	public float	SniperShotLoadTime;

	public float 	SplashShotMass;
	public float 	SplashShotPowerMax;
	public float 	SplashShotPowerMin;
	public float 	SplashShotExplosionDistance;
	/// <summary>
	/// Both splash velocity values are stored exactly as the server sends them, with no scaling;
	/// the defaults are -0.4 and 0.4.
	/// </summary>
	public float	SplashCloserVelocityPercent;
	public float 	SplashFurtherVelocityPercent;
	public float 	SplashShotTargetLineLength;
	public float	SplashShotLoadTime;

	public float 	GrenadeShotMass;
	public float 	GrenadeShotPowerMax;
	public float 	GrenadeShotPowerMin;
	public float 	GrenadeShotExplosionDistance;
	public float 	GrenadeShotTargetLineLength;
	public float	GrenadeShotLoadTime;
	/// <summary>
	/// GrenadeFireLifeInTurns is parsed as a float, so a server string such as "2.5" is accepted
	/// and not rejected, even though the default is the whole number 3.
	/// </summary>
	public float	GrenadeFireLifeInTurns;
	public float	GrenadeFireDamagePerUpdate;
	public float	GrenadeFireMinimalTankLifeToLeft;

	public float 	SeedShotMass;
	public float 	SeedShotPowerMax;
	public float 	SeedShotPowerMin;
	public float 	SeedShotExplosionDistance;
	public float 	SeedShotTargetLineLength;
	public float	SeedShotLoadTime;

	public float 	MineShotMass;
	public float 	MineShotPowerMax;
	public float 	MineShotPowerMin;
	public float 	MineShotExplosionDistance;
	public float 	MineShotTargetLineLength;
	/// <summary>
	/// The activate distance and the explosion delay are read with Single.Parse, not
	/// HHMMSSToSeconds, so a colon-form delay string would throw.
	/// </summary>
	public float 	MineShotActivateDistance;
	public float 	MineShotExplosionDelayTime;
	public float	MineShotLoadTime;

	public float 	SuperShotMass;
	public float 	SuperShotPowerMax;
	public float 	SuperShotPowerMin;
	public float 	SuperShotExplosionDistance;
	public float 	SuperShotTargetLineLength;
	public float	SuperShotLoadTime;
	
	public float 	MegaShotMass;
	public float 	MegaShotPowerMax;
	public float 	MegaShotPowerMin;
	public float 	MegaShotExplosionDistance;
	public float 	MegaShotTargetLineLength;
	public float	MegaShotLoadTime;
	
	/// <summary>
	/// The shotgun has no mass, power or aim-line fields; only these four values tune it.
	/// </summary>
	public float 	ShotgunRange;
	public float 	ShotgunRangeDegrees;
	public float	ShotgunDamage;
	public float	ShotgunLoadTime;
	
	public float 	DisintegratorMass;
	public float 	DisintegratorPowerMax;
	public float 	DisintegratorPowerMin;
	public float 	DisintegratorExplosionDistance;
	public float 	DisintegratorTargetLineLength;
	public float	DisintegratorLoadTime;
	
	public float 	NukeShotMass;
	public float 	NukeShotPowerMax;
	public float 	NukeShotPowerMin ;
	public float 	NukeShotExplosionDistance;
	public float 	NukeShotTargetLineLength;
	public float	NukeShotLoadTime;
	
	/// <summary>
	/// GrenadeRegular defaults match GrenadeShot's except for load time (200 against 240). The two
	/// sets are separate fields with separate keys, so a server balance can change one without the
	/// other.
	/// </summary>
	public float 	GrenadeRegularMass;
	public float 	GrenadeRegularPowerMax;
	public float 	GrenadeRegularPowerMin;
	public float 	GrenadeRegularExplosionDistance;
	public float 	GrenadeRegularTargetLineLength;
	public float	GrenadeRegularLoadTime;

	/// <summary>
	/// Read from the server as plain floats with no rescaling; the defaults are 10, 0.1 and 20.
	/// </summary>
	public float	BulletExplosionScaleFactor;
	public float	BulletSwirlSpeed;
	public float	BulletOrbitTime;


	#region OLD

	/// <summary>
	/// Backing store for InitialTankFuel. It keeps the loaded value during the tutorial, so when
	/// tutorial mode ends the balance value shows again without a reload.
	/// </summary>
	float _InitialTankFuel;
	public float	InitialTankFuel 	{ get { 
			// While TutorialMode.IsTutorial is true the getter returns a fixed 2.2, whatever was
			// loaded or set. The setter still writes the backing field in that mode.
			if(TutorialMode.IsTutorial) {
				return 2.2f;
			} 
			return _InitialTankFuel; 
		} set { 
			_InitialTankFuel = value; 
		} }
	public float	InitialTankLife;
	public float 	TankVelocity;
	public float 	TankHeight;
	public float 	FuelBurning;
	public float 	ArmorUnit;
	public float 	PowerUnit;
	public float 	FuelUnit;

	/// <summary>
	/// Per-tank stat levels. The defaults range from 0 to 5, and server values are parsed with
	/// Int32.Parse, so they must be whole numbers.
	/// </summary>
	public int GrassEaterArmor;
	public int GrassEaterPower;
	public int GrassEaterFuel;
	
	public int GreyGoliathArmor;
	public int GreyGoliathPower;
	public int GreyGoliathFuel;
	
	public int KingsRansomArmor;
	public int KingsRansomPower;
	public int KingsRansomFuel;
	
	public int PeaceMakerArmor;
	public int PeaceMakerPower;
	public int PeaceMakerFuel;
	
	public int DesertTigerArmor;
	public int DesertTigerPower;
	public int DesertTigerFuel;

	public int SeaConquerorArmor;
	public int SeaConquerorPower;
	public int SeaConquerorFuel;
	
	public int FieryDevilArmor;
	public int FieryDevilPower;
	public int FieryDevilFuel;
	
	public int VioletFuryArmor;
	public int VioletFuryPower;
	public int VioletFuryFuel;
	
	public int BigBrainArmor;
	public int BigBrainPower;
	public int BigBrainFuel;
	
	public int ChromeJusticeArmor;
	public int ChromeJusticePower;
	public int ChromeJusticeFuel;
	
	/// <summary>
	/// Holds pixels, but the default and the server value are both given as a fraction of
	/// Screen.height and multiplied when loaded. The result is not recomputed if the screen size
	/// changes later.
	/// </summary>
	public float	ThicknessOfRotateArea ; //in pixels
	public float	RotateInertiaAcceleration ; // in degree / sec^2
	public float	RotateInertiaInitVelocityFactor ; // in % % must be < 1;
	public float	RotateInertiaMaxInitVelocity ; // initial rotation velocity;

	public float 	ThicknessOfDriveArea;
	/// <summary>
	/// Both the default and the server value are multiples of pi: a factor of 0.5 gives about
	/// 1.571.
	/// </summary>
	public float	AngularSizeOfDriveArea ; // in radians
	public float	CameraSizeChangeVelocityWhenDriving ;
	public float	CameraVelocityFactorWhenDriving ;
	
	public float 	TankControllColliderRadius;

	public float 	MinTargetAngle; // deg
	public float	MaxTargetAngle; // deg
	public float 	CameraSizeChangeVelocityOnTarget;
	public float 	TargetAreaSizeWithResizeCamera;

	public float	DelayBeforeTankDrive;
	
	public float 	TargetInnerCircleRadius ;// in % in partiy to ChunkSize
	public float 	TargetOuterCircleRadius ;// in % in partiy to ChunkSize
	
	public  float   MaxShotPower; // Measured in power units
	public  float   MaxTwoClickTime;
	public  float	MaxTwoClickScreenDistance;
	
	/// <summary>
	/// The camera X/Y bounds are taken as sent, with no screen scaling; the defaults give a 40 by
	/// 44 box centred on the origin.
	/// </summary>
	public float 	MinCameraX ; // Screens Left border in SRS coordinates // 
	public float 	MaxCameraX ; // Screens Right border in SRS coordinates //
	public float 	MinCameraY ; // Screens Bottom border in SRS coordinates // 
	public float 	MaxCameraY ; // Screens Top border in SRS coordinates // 
	public float 	MinCameraSize ; // Screens Near border in return coefficient to local matrix // 
	/// <summary>
	/// Derived, not stored as sent: both the default and the server path compute it from
	/// Planet1Radius, TowerHeight and the screen aspect ratio.
	/// </summary>
	public float 	MaxCameraSize ;// Screens Far border in return coefficient to local matrix // 
	/// <summary>
	/// Set with Mathf.Lerp between MinCameraSize and MaxCameraSize, using whatever those two hold
	/// at load time; it does not follow later changes to them.
	/// </summary>
	public float 	TargetCameraScaleForSeed;

	public float	MaxCameraFollowVelocity ; // must be less than min size in radious ;
	public float	MaxCameraRotateVelocity ; // rad/sec

	public int		MaxFriendsToUseRandom;

	public float	IndependentObjectHeight;
	public float	IndependentObjectVelocity;
	public float	IndependentObjectProbability;

	/// <summary>
	/// Also a duration in seconds. The server string goes through HHMMSSToSeconds, so the default
	/// 60 matches "1:00".
	/// </summary>
	public float 	WeaponLoadUnitTime;		
	
	/// <summary>
	/// Read with Single.Parse, not HHMMSSToSeconds, so unlike the load times it must arrive as a
	/// plain number.
	/// </summary>
	public float 	TutorialRechargeTime;
	public int		TutorialRechargePrice;

	#endregion

	/// <summary>
	/// Resets the tuning fields to built-in values and Version to 0. LoadBalance calls it before
	/// parsing any server data, so a key missing from a server balance falls back to these values
	/// and not to the previous version's. The screen-based fields use Screen.width and
	/// Screen.height as they are at call time.
	/// </summary>
	public void LoadDefaultBalance ()
	{
				Version = 0;
				Planet1Radius = 8.7f;
				TowerHeight = 3f;
				Gravity = 2.75f;			// measured in meter/sec^2 ehich is used as AcceleratinoNewton

				InitObstacleWeight = 10;
				MinimalDistanceBetweenInitialWorldElements = 3f;
				
				//shots amount
				
				BaseShotMass = 1.2f;
				// Several weapons below use equal minimum and maximum power (sniper 25, both
				// grenade sets 30, nuke 50), and seed and disintegrator default to 0 for both.
				BaseShotPowerMax = 35f;
				BaseShotPowerMin = 17f;
				BaseShotExplosionDistance = 0.2f;
				BaseShotTargetLineLength = 7f;
				BaseShotLoadTime = 30;
				
				SniperShotMass = 0.3f;
				SniperShotPowerMax = 25f;
				SniperShotPowerMin = 25f;
				SniperShotExplosionDistance = 0.15f;
				SniperShotTargetLineLength = 25f;
				SniperShotLoadTime = 60;
				
				SplashShotMass = 1f;
				SplashShotPowerMax = 20f;
				SplashShotPowerMin = 10f;
				SplashShotExplosionDistance = 0.1f;
				SplashCloserVelocityPercent = -0.4f;
				SplashFurtherVelocityPercent = 0.4f;
				SplashShotTargetLineLength = 10f;
				SplashShotLoadTime = 180;
				
				GrenadeShotMass = 0.75f;
				GrenadeShotPowerMax = 30f;
				GrenadeShotPowerMin = 30f;
				GrenadeShotExplosionDistance = 0.5f;
				GrenadeShotTargetLineLength = 10f;
				GrenadeShotLoadTime = 240;
				GrenadeFireLifeInTurns = 3;
				GrenadeFireDamagePerUpdate = 0.5f;
				GrenadeFireMinimalTankLifeToLeft = 1f;
				
				SeedShotMass = 0.75f;
				SeedShotPowerMax = 0f;
				SeedShotPowerMin = 0f;
				SeedShotExplosionDistance = 0.2f;
				SeedShotTargetLineLength = 5f;
				SeedShotLoadTime = 500;
				
				MineShotMass = 2f;
				MineShotPowerMax = 20f;
				MineShotPowerMin = 10f;
				MineShotExplosionDistance = 0.4f;
				MineShotTargetLineLength = 10f;
				MineShotActivateDistance = 2f;
				MineShotExplosionDelayTime = 6f;
				// 2500 seconds is the same value that a server string of "41:40" gives through
				// HHMMSSToSeconds (41 * 60 + 40).
				MineShotLoadTime = 2500f;
				
				SuperShotMass = 1.2f;
				SuperShotPowerMax = 55f;
				SuperShotPowerMin = 27f;
				SuperShotExplosionDistance = 0.2f;
				SuperShotTargetLineLength = 7f;
				SuperShotLoadTime = 3000;
				
				MegaShotMass = 1.2f;
				MegaShotPowerMax = 75f;
				MegaShotPowerMin = 37f;
				MegaShotExplosionDistance = 0.2f;
				MegaShotTargetLineLength = 7f;
				MegaShotLoadTime = 4000;
				
				ShotgunRange = 3f;
				ShotgunRangeDegrees = 45f;
				ShotgunDamage = 90f;
				ShotgunLoadTime = 4000f;
				
				DisintegratorMass = 1f;
				DisintegratorPowerMax = 0f;
				DisintegratorPowerMin = 0f;
				DisintegratorExplosionDistance = 0.2f;
				DisintegratorTargetLineLength = 7f;
				DisintegratorLoadTime = 2500;
				
				NukeShotMass = 0.5f;
				NukeShotPowerMax = 50f;
				NukeShotPowerMin = 50f;
				NukeShotExplosionDistance = 2f;
				NukeShotTargetLineLength = 6f;
				// 10000 seconds matches a server string of "2:46:40": 2 * 3600 + 46 * 60 + 40.
				NukeShotLoadTime = 10000;
				
				GrenadeRegularMass = 0.75f;
				GrenadeRegularPowerMax = 30f;
				GrenadeRegularPowerMin = 30f;
				GrenadeRegularExplosionDistance = 0.5f;
				GrenadeRegularTargetLineLength = 10f;
				GrenadeRegularLoadTime = 200;
				
				
				BulletExplosionScaleFactor = 10f;
				BulletSwirlSpeed = 0.1f;
				BulletOrbitTime = 20f;

				#region old

				// Goes through the property setter, so the backing field is set even in tutorial
				// mode, where the getter still reports 2.2.
				InitialTankFuel = 5f;
				InitialTankLife = 100f;
				TankVelocity = 1.5f;
				TankHeight = 1.7f;
				FuelBurning = 5f;
				ArmorUnit = 8f;
				PowerUnit = 10f;
				FuelUnit = 2f;
				
				GrassEaterArmor = 0;
				GrassEaterPower = 0;
				GrassEaterFuel = 0;
				
				GreyGoliathArmor = 0;
				GreyGoliathPower = 2;
				GreyGoliathFuel = 1;
				
				KingsRansomArmor =	3;
				KingsRansomPower =	1;
				KingsRansomFuel = 	0;
				
				PeaceMakerArmor =	1;
				PeaceMakerPower =	2;
				PeaceMakerFuel = 	3;
				
				DesertTigerArmor =	3;
				DesertTigerPower =	3;
				DesertTigerFuel =	2;
				
				SeaConquerorArmor =	2;
				SeaConquerorPower =	3;
				SeaConquerorFuel =	4;
				
				FieryDevilArmor =	3;
				FieryDevilPower =	4;
				FieryDevilFuel =	3;
				
				VioletFuryArmor = 	3;
				VioletFuryPower = 	3;
				VioletFuryFuel =	5;
				
				BigBrainArmor = 	3;
				BigBrainPower = 	5;
				BigBrainFuel =		4;
				
				ChromeJusticeArmor = 	5;
				ChromeJusticePower = 	4;
				ChromeJusticeFuel =		5;
				
				// Screen-relative: on a 1080-pixel-tall screen 0.09 gives 97.2 pixels, and 0.2 on
				// the next statement gives 216.
				ThicknessOfRotateArea = 0.09f * Screen.height ; //in pixels
				ThicknessOfDriveArea = 0.2f * Screen.height;
				AngularSizeOfDriveArea = (float) System.Math.PI * 0.5f ; // in radians
				CameraSizeChangeVelocityWhenDriving = 0.25f;
				CameraVelocityFactorWhenDriving = 1.4f;
				// Pi-based defaults: 0.4 * pi is about 1.257 and pi about 3.142. The server keys
				// for these carry only the multiplier, so sending "0.4" reproduces this default.
				RotateInertiaAcceleration = (float) System.Math.PI * 0.4f; // in degree / sec^2
				RotateInertiaInitVelocityFactor = 0.8f ; // in % % must be < 1;
				RotateInertiaMaxInitVelocity = (float) System.Math.PI ; // initial rotation velocity;
				TankControllColliderRadius = 1f;
				MinTargetAngle = 0;
				MaxTargetAngle = 180;
				CameraSizeChangeVelocityOnTarget = 4f;
				TargetAreaSizeWithResizeCamera =  0.05f * Screen.height;
				MaxTwoClickTime = 0.4f;
				MaxTwoClickScreenDistance = 10f;

				DelayBeforeTankDrive = 0.3f;
				
				TargetInnerCircleRadius = 1f ; // in % in partiy to ChunkSize
				TargetOuterCircleRadius = 4f ; // in % in partiy to ChunkSize
				
				MaxShotPower = 300f; // Measured in power units
				
				MinCameraX = -20; // Screens Left border in SRS coordinates // 
				MaxCameraX = 20 ; // Screens Right border in SRS coordinates //
				MinCameraY = -22; // Screens Bottom border in SRS coordinates // 
				MaxCameraY = 22 ; // Screens Top border in SRS coordinates // 
				MinCameraSize = 4; // Screens Near border in return coefficient to local matrix // 
				// Width over height. MaxCameraSize is divided by it, so a wider screen gets a
				// smaller MaxCameraSize.
				float aspect = (float)Screen.width / (float)Screen.height;
				// With the defaults on a 1920x1080 screen: (8.7 + 1.8 * 3) / 1.778 = 14.1 / 1.778,
				// about 7.93. Planet1Radius and TowerHeight must be assigned before this
				// statement.
				MaxCameraSize = ( Planet1Radius + 1.8f * TowerHeight)/aspect; // Screens Far border in return coefficient to local matrix // 
				// A fraction of 0.3 puts the seed camera 30% of the way from MinCameraSize to
				// MaxCameraSize: 4 + 0.3 * (7.93 - 4), about 5.18, for the numbers above.
				TargetCameraScaleForSeed =  Mathf.Lerp(MinCameraSize, MaxCameraSize, 0.3f);

				MaxCameraFollowVelocity = 10f; // must be less than min size in radious ;
				// 2 * pi per second. The server key sends only the multiplier, so "2" gives the
				// same value.
				MaxCameraRotateVelocity = 2f * (float) System.Math.PI; // rad/sec

				MaxFriendsToUseRandom = 50;
				IndependentObjectHeight = 8.75f;
				IndependentObjectVelocity = 0.15f;
				IndependentObjectProbability = 0.2f;

				WeaponLoadUnitTime = 60f;		
				
				TutorialRechargeTime = 6;
				TutorialRechargePrice = 13;

				#endregion
	}

	/// <summary>
	/// Receives every extension response and ignores all but the balance-sync reply. On success it
	/// re-enters LoadBalance for the stored _syncVersion through the one-argument overload, so only
	/// the stored _onFinish signals completion. It is subscribed once, bound to the instance that
	/// first needed a sync, so replies are applied to that instance.
	/// </summary>
	private void BalanceSychronizeResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters) {
		if(type == RequestType.REQUEST_SYNCHRONIZE_BALANCE) {
			if(errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR) {
				LoadBalance(_syncVersion);
			} else {
				// On failure a dialog shows text entry 292 from LanguageManager, and button 2
				// loads MenuScene. The stored _onFinish and _syncVersion are left as they are, so
				// the callback does not fire here.
				MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[292], delegate(DialogWindow dialog, int button) {
					if(button == 2)
					{ 
						SceneManager.Instance.LoadScene("MenuScene");
					}		
				}, 2);
			}
		}
	}

	/// <summary>
	/// Static, so the response handler is added to SFSAPIExtensionResponses.onRequestResponse at
	/// most once, however many instances or sync requests there are.
	/// </summary>
	static bool first = true;

	/// <summary>
	/// Overload with no completion callback. BalanceSychronizeResponse uses it so that the stored
	/// callback, not a new one, finishes the sync.
	/// </summary>
	public void LoadBalance(int version) {
		LoadBalance(version, null);
	}

	/// <summary>
	/// Applies balance version version and reports completion through onFinish, or through the
	/// stored callback when this call resumes a sync. The checks run in order: offline mode, same
	/// version, version below 1, data not yet held, and finally a full parse. All paths but the
	/// missing-data one finish before returning; that one returns at once and completes later from
	/// the server reply.
	/// </summary>
	public void LoadBalance(int version, ActionDelegate onFinish) {
		if(OfflineMode.IsOffline) {
			// Offline, nothing is loaded and Version is untouched, so the caller goes on with
			// whatever values the object already holds.
			if(onFinish != null) onFinish();
			return;
		}

		// Asking again for the version already applied does no work. If a sync had been requested
		// earlier for this version, its stored callback runs and the pending state is cleared; the
		// onFinish passed to this call is then never invoked.
		if(version == Version) {
			if(_syncVersion == version && _onFinish != null)
			{
				_onFinish();
				_onFinish = null;
				_syncVersion = 0;
			}
			else if(onFinish != null) onFinish();
			return;
		}
		
		// Versions 0 and below mean built-in defaults.
		if(version < 1) {
			// LoadDefaultBalance sets Version to 0, so a negative request such as -3 leaves
			// Version at 0, and a later request for 0 takes the same-version return.
			LoadDefaultBalance();
			if(onFinish != null) onFinish();
			return;
		}
		
		// A null result means SFSAPIBalance does not yet hold this version, and the server must be
		// asked for it.
		SFSObject data = SFSAPIBalance.GetGameplayBalance(version);
		if(data == null)
		{
			// The handler is attached on the first miss only; later misses reuse it.
			if(first) {
				first = false;
				SFSAPIExtensionResponses.onRequestResponse += BalanceSychronizeResponse;
			}
			// Overwrites any callback still pending from an earlier request, so if two versions
			// are requested before the first reply, only the later callback is kept and the
			// earlier one never runs.
			_onFinish = onFinish;
			_syncVersion = version;

			// Returns without calling onFinish. The reply handler starts the load, which then runs
			// the stored callback.
			SFSAPIExtensionRequests.SynchronizeGameplayBalance(version);
			return;
		}

		// Defaults come first, so keys absent from data keep built-in values and not leftovers
		// from the previous version.
		LoadDefaultBalance();
		
		// The object goes to BalanceHelper before any key is checked, so each lookup below sees
		// data as that call leaves it.
		BalanceHelper.RemoveCommentsFromBalanceSFSObject(data);
		
		// Assigned before any parsing. If a parse below throws, Version already names the new
		// version, and a repeat request for it takes the same-version return without reloading.
		Version = version;
		// Holds the key being read. Each key string is written once and used for both the presence
		// check and the lookup.
		string param = string.Empty;
		
		#region read params
		
		param = "Planet1Radius";
		// Every key that is present is parsed with Single.Parse in the invariant culture, as the
		// server sends dot-decimal values. A malformed string throws and stops the rest of the
		// load, and no callback fires.
		if(data.ContainsKey(param)) Planet1Radius = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "TowerHeight";
		if(data.ContainsKey(param)) TowerHeight = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		
		param = "Gravity";
		if(data.ContainsKey(param)) Gravity = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);

		param = "InitObstacleWeight";
		// Int32.Parse uses the current culture and accepts only whole numbers.
		if(data.ContainsKey(param)) InitObstacleWeight = Int32.Parse(data.GetUtfString(param));
		
		param = "MinimalDistanceBetweenInitialWorldElements";
		if(data.ContainsKey(param)) MinimalDistanceBetweenInitialWorldElements = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		
		//shots amount
		
		param = "BaseShotMass";
		if(data.ContainsKey(param)) BaseShotMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "BaseShotPowerMax";
		if(data.ContainsKey(param)) BaseShotPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "BaseShotPowerMin";
		if(data.ContainsKey(param)) BaseShotPowerMin = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "BaseShotExplosionDistance";
		if(data.ContainsKey(param)) BaseShotExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "BaseShotTargetLineLength";
		if(data.ContainsKey(param)) BaseShotTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "BaseShotLoadTime";
		// A server string of "1:30" becomes 90 seconds here, while "30" stays 30.
		if(data.ContainsKey(param)) BaseShotLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		
		param = "SniperShotMass";
		if(data.ContainsKey(param)) SniperShotMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SniperShotPowerMax";
		if(data.ContainsKey(param)) SniperShotPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SniperShotPowerMin";
		if(data.ContainsKey(param)) SniperShotPowerMin = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SniperShotExplosionDistance";
		if(data.ContainsKey(param)) SniperShotExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SniperShotTargetLineLength";
		if(data.ContainsKey(param)) SniperShotTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SniperShotLoadTime";
		if(data.ContainsKey(param)) SniperShotLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		
		param = "SplashShotMass";
		if(data.ContainsKey(param)) SplashShotMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SplashShotPowerMax";
		if(data.ContainsKey(param)) SplashShotPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SplashShotPowerMin";
		if(data.ContainsKey(param)) SplashShotPowerMin = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SplashShotExplosionDistance";
		if(data.ContainsKey(param)) SplashShotExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SplashCloserVelocityPercent";
		if(data.ContainsKey(param)) SplashCloserVelocityPercent = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SplashFurtherVelocityPercent";
		if(data.ContainsKey(param)) SplashFurtherVelocityPercent = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SplashShotTargetLineLength";
		if(data.ContainsKey(param)) SplashShotTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SplashShotLoadTime";
		if(data.ContainsKey(param)) SplashShotLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		Debug.LogError("splash shot time = " + SplashShotLoadTime + ", text = " + data.GetUtfString(param));

		param = "GrenadeShotMass";
		if(data.ContainsKey(param)) GrenadeShotMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeShotPowerMax";
		if(data.ContainsKey(param)) GrenadeShotPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeShotPowerMin";
		if(data.ContainsKey(param)) GrenadeShotPowerMin = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeShotExplosionDistance";
		if(data.ContainsKey(param)) GrenadeShotExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeShotTargetLineLength";
		if(data.ContainsKey(param)) GrenadeShotTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeFireLifeInTurns";
		if(data.ContainsKey(param)) GrenadeFireLifeInTurns = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeFireDamagePerUpdate";
		if(data.ContainsKey(param)) GrenadeFireDamagePerUpdate = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeFireMinimalTankLifeToLeft";
		if(data.ContainsKey(param)) GrenadeFireMinimalTankLifeToLeft = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeShotLoadTime";
		if(data.ContainsKey(param)) GrenadeShotLoadTime = HHMMSSToSeconds(data.GetUtfString(param));

		param = "SeedShotMass";
		if(data.ContainsKey(param)) SeedShotMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SeedShotPowerMax";
		if(data.ContainsKey(param)) SeedShotPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SeedShotPowerMin";
		if(data.ContainsKey(param)) SeedShotPowerMin = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SeedShotExplosionDistance";
		if(data.ContainsKey(param)) SeedShotExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SeedShotTargetLineLength";
		if(data.ContainsKey(param)) SeedShotTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SeedShotLoadTime";
		if(data.ContainsKey(param)) SeedShotLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		
		param = "MineShotMass";
		if(data.ContainsKey(param)) MineShotMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MineShotPowerMax";
		if(data.ContainsKey(param)) MineShotPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MineShotPowerMin";
		if(data.ContainsKey(param)) MineShotPowerMin = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MineShotExplosionDistance";
		if(data.ContainsKey(param)) MineShotExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MineShotTargetLineLength";
		if(data.ContainsKey(param)) MineShotTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MineShotActivateDistance";
		if(data.ContainsKey(param)) MineShotActivateDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MineShotExplosionDelayTime";
		// A plain float: this delay does not go through HHMMSSToSeconds, unlike the load time that
		// follows.
		if(data.ContainsKey(param)) MineShotExplosionDelayTime = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MineShotLoadTime";
		if(data.ContainsKey(param)) MineShotLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		
		param = "SuperShotMass";
		if(data.ContainsKey(param)) SuperShotMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SuperShotPowerMax";
		if(data.ContainsKey(param)) SuperShotPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SuperShotPowerMin";
		if(data.ContainsKey(param)) SuperShotPowerMin = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SuperShotExplosionDistance";
		if(data.ContainsKey(param)) SuperShotExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SuperShotTargetLineLength";
		if(data.ContainsKey(param)) SuperShotTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "SuperShotLoadTime";
		if(data.ContainsKey(param)) SuperShotLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		
		param = "MegaShotMass";
		if(data.ContainsKey(param)) MegaShotMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MegaShotPowerMax";
		if(data.ContainsKey(param)) MegaShotPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MegaShotPowerMin";
		if(data.ContainsKey(param)) MegaShotPowerMin = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MegaShotExplosionDistance";
		if(data.ContainsKey(param)) MegaShotExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MegaShotTargetLineLength";
		if(data.ContainsKey(param)) MegaShotTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MegaShotLoadTime";
		if(data.ContainsKey(param)) MegaShotLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		
		param = "ShotgunRange";
		if(data.ContainsKey(param)) ShotgunRange = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "ShotgunRangeDegrees";
		if(data.ContainsKey(param)) ShotgunRangeDegrees = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "ShotgunDamage";
		if(data.ContainsKey(param)) ShotgunDamage = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "ShotgunLoadTime";
		if(data.ContainsKey(param)) ShotgunLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		
		param = "DisintegratorMass";
		if(data.ContainsKey(param)) DisintegratorMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "DisintegratorPowerMax";
		if(data.ContainsKey(param)) DisintegratorPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "DisintegratorPowerMin";
		if(data.ContainsKey(param)) DisintegratorPowerMin = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "DisintegratorExplosionDistance";
		if(data.ContainsKey(param)) DisintegratorExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "DisintegratorTargetLineLength";
		if(data.ContainsKey(param)) DisintegratorTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "DisintegratorLoadTime";
		if(data.ContainsKey(param)) DisintegratorLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		
		param = "NukeShotMass";
		if(data.ContainsKey(param)) NukeShotMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "NukeShotPowerMax";
		if(data.ContainsKey(param)) NukeShotPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "NukeShotPowerMin";
		if(data.ContainsKey(param)) NukeShotPowerMin = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "NukeShotExplosionDistance";
		if(data.ContainsKey(param)) NukeShotExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "NukeShotTargetLineLength";
		if(data.ContainsKey(param)) NukeShotTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "NukeShotLoadTime";
		if(data.ContainsKey(param)) NukeShotLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		
		param = "GrenadeRegularMass";
		if(data.ContainsKey(param)) GrenadeRegularMass = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeRegularPowerMax";
		if(data.ContainsKey(param)) GrenadeRegularPowerMax = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeRegularPowerMin";
		if(data.ContainsKey(param)) GrenadeRegularPowerMin =Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeRegularExplosionDistance";
		if(data.ContainsKey(param)) GrenadeRegularExplosionDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeRegularTargetLineLength";
		if(data.ContainsKey(param)) GrenadeRegularTargetLineLength = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "GrenadeRegularLoadTime";
		if(data.ContainsKey(param)) GrenadeRegularLoadTime = HHMMSSToSeconds(data.GetUtfString(param));
		
		
		param = "BulletExplosionScaleFactor";
		if(data.ContainsKey(param)) BulletExplosionScaleFactor = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "BulletSwirlSpeed";
		if(data.ContainsKey(param)) BulletSwirlSpeed = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "BulletOrbitTime";
		if(data.ContainsKey(param)) BulletOrbitTime = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);

		#region old
		
		param = "InitialTankFuel";
		// Assigned through the property, so tutorial mode still reports 2.2 whatever value is set
		// here.
		if(data.ContainsKey(param)) InitialTankFuel = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "InitialTankLife";
		if(data.ContainsKey(param)) InitialTankLife = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "TankVelocity";
		if(data.ContainsKey(param)) TankVelocity = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "TankHeight";
		if(data.ContainsKey(param)) TankHeight = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "FuelBurning";
		if(data.ContainsKey(param)) FuelBurning = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "ArmorUnit";
		if(data.ContainsKey(param)) ArmorUnit = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "PowerUnit";
		if(data.ContainsKey(param)) PowerUnit = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "FuelUnit";
		if(data.ContainsKey(param)) FuelUnit = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		
		param = "GrassEaterArmor";
		if(data.ContainsKey(param)) GrassEaterArmor = Int32.Parse(data.GetUtfString(param));
		param = "GrassEaterPower";
		if(data.ContainsKey(param)) GrassEaterPower = Int32.Parse(data.GetUtfString(param));
		param = "GrassEaterFuel";
		if(data.ContainsKey(param)) GrassEaterFuel = Int32.Parse(data.GetUtfString(param));
		
		param = "GreyGoliathArmor";
		if(data.ContainsKey(param)) GreyGoliathArmor = Int32.Parse(data.GetUtfString(param));
		param = "GreyGoliathPower";
		if(data.ContainsKey(param)) GreyGoliathPower = Int32.Parse(data.GetUtfString(param));
		param = "GreyGoliathFuel";
		if(data.ContainsKey(param)) GreyGoliathFuel = Int32.Parse(data.GetUtfString(param));
		
		param = "KingsRansomArmor";
		if(data.ContainsKey(param)) KingsRansomArmor = Int32.Parse(data.GetUtfString(param));
		param = "KingsRansomPower";
		if(data.ContainsKey(param)) KingsRansomPower = Int32.Parse(data.GetUtfString(param));
		param = "KingsRansomFuel";
		if(data.ContainsKey(param)) KingsRansomFuel = Int32.Parse(data.GetUtfString(param));
		
		param = "PeaceMakerArmor";
		if(data.ContainsKey(param)) PeaceMakerArmor = Int32.Parse(data.GetUtfString(param));
		param = "PeaceMakerPower";
		if(data.ContainsKey(param)) PeaceMakerPower = Int32.Parse(data.GetUtfString(param));
		param = "PeaceMakerFuel";
		if(data.ContainsKey(param)) PeaceMakerFuel = Int32.Parse(data.GetUtfString(param));
		
		param = "DesertTigerArmor";
		if(data.ContainsKey(param)) DesertTigerArmor = Int32.Parse(data.GetUtfString(param));
		param = "DesertTigerPower";
		if(data.ContainsKey(param)) DesertTigerPower = Int32.Parse(data.GetUtfString(param));
		param = "DesertTigerFuel";
		if(data.ContainsKey(param)) DesertTigerFuel = Int32.Parse(data.GetUtfString(param));
		
		param = "SeaConquerorArmor";
		if(data.ContainsKey(param)) SeaConquerorArmor = Int32.Parse(data.GetUtfString(param));
		param = "SeaConquerorPower";
		if(data.ContainsKey(param)) SeaConquerorPower = Int32.Parse(data.GetUtfString(param));
		param = "SeaConquerorFuel";
		if(data.ContainsKey(param)) SeaConquerorFuel = Int32.Parse(data.GetUtfString(param));
		
		param = "FieryDevilArmor";
		if(data.ContainsKey(param)) FieryDevilArmor = Int32.Parse(data.GetUtfString(param));
		param = "FieryDevilPower";
		if(data.ContainsKey(param)) FieryDevilPower = Int32.Parse(data.GetUtfString(param));
		param = "FieryDevilFuel";
		if(data.ContainsKey(param)) FieryDevilFuel = Int32.Parse(data.GetUtfString(param));
		
		param = "VioletFuryArmor";
		if(data.ContainsKey(param)) VioletFuryArmor = Int32.Parse(data.GetUtfString(param));
		param = "VioletFuryPower";
		if(data.ContainsKey(param)) VioletFuryPower = Int32.Parse(data.GetUtfString(param));
		param = "VioletFuryFuel";
		if(data.ContainsKey(param)) VioletFuryFuel = Int32.Parse(data.GetUtfString(param));
		
		param = "BigBrainArmor";
		if(data.ContainsKey(param)) BigBrainArmor = Int32.Parse(data.GetUtfString(param));
		param = "BigBrainPower";
		if(data.ContainsKey(param)) BigBrainPower = Int32.Parse(data.GetUtfString(param));
		param = "BigBrainFuel";
		if(data.ContainsKey(param)) BigBrainFuel = Int32.Parse(data.GetUtfString(param));
		
		param = "ChromeJusticeArmor";
		if(data.ContainsKey(param)) ChromeJusticeArmor = Int32.Parse(data.GetUtfString(param));
		param = "ChromeJusticePower";
		if(data.ContainsKey(param)) ChromeJusticePower = Int32.Parse(data.GetUtfString(param));
		param = "ChromeJusticeFuel";
		if(data.ContainsKey(param)) ChromeJusticeFuel = Int32.Parse(data.GetUtfString(param));
		
		param = "ThicknessOfRotateArea";
		// The server sends a fraction of screen height, as the default does: "0.1" on a
		// 1080-pixel-tall screen gives 108 pixels.
		if(data.ContainsKey(param)) ThicknessOfRotateArea = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture) * Screen.height;
		param = "ThicknessOfDriveArea";
		if(data.ContainsKey(param)) ThicknessOfDriveArea = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture) * Screen.height;
		param = "AngularSizeOfDriveArea";
		// The server value is a multiple of pi: "0.5" gives about 1.571.
		if(data.ContainsKey(param)) AngularSizeOfDriveArea = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture) * (float)Math.PI;
		param = "CameraSizeChangeVelocityWhenDriving";
		if(data.ContainsKey(param)) CameraSizeChangeVelocityWhenDriving = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "CameraVelocityFactorWhenDriving";
		if(data.ContainsKey(param)) CameraVelocityFactorWhenDriving = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "RotateInertiaAcceleration";
		if(data.ContainsKey(param)) RotateInertiaAcceleration = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture) * (float)Math.PI;
		param = "RotateInertiaInitVelocityFactor";
		if(data.ContainsKey(param)) RotateInertiaInitVelocityFactor = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "RotateInertiaMaxInitVelocity";
		if(data.ContainsKey(param)) RotateInertiaMaxInitVelocity = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture) * (float)Math.PI;
		param = "TankControllColliderRadius";
		if(data.ContainsKey(param)) TankControllColliderRadius = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MinTargetAngle";
		if(data.ContainsKey(param)) MinTargetAngle = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MaxTargetAngle";
		if(data.ContainsKey(param)) MaxTargetAngle = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "CameraSizeChangeVelocityOnTarget";
		if(data.ContainsKey(param)) CameraSizeChangeVelocityOnTarget = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "TargetAreaSizeWithResizeCamera";
		// Also scaled by Screen.height: "0.05" gives 54 pixels on a 1080-pixel-tall screen.
		if(data.ContainsKey(param)) TargetAreaSizeWithResizeCamera = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture) * Screen.height;
		param = "MaxTwoClickTime";
		if(data.ContainsKey(param)) MaxTwoClickTime = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MaxTwoClickScreenDistance";
		if(data.ContainsKey(param)) MaxTwoClickScreenDistance = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "DelayBeforeTankDrive";
		if(data.ContainsKey(param)) DelayBeforeTankDrive = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "TargetInnerCircleRadius";
		if(data.ContainsKey(param)) TargetInnerCircleRadius = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "TargetOuterCircleRadius";
		if(data.ContainsKey(param)) TargetOuterCircleRadius = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MaxShotPower";
		if(data.ContainsKey(param)) MaxShotPower = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MinCameraX";
		if(data.ContainsKey(param)) MinCameraX = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MaxCameraX";
		if(data.ContainsKey(param)) MaxCameraX = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MinCameraY";
		if(data.ContainsKey(param)) MinCameraY = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MaxCameraY";
		if(data.ContainsKey(param)) MaxCameraY = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MinCameraSize";
		if(data.ContainsKey(param)) MinCameraSize = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MaxCameraSize";
		// The server string is the tower factor, not a size: with radius 8.7, height 3 and "2" on
		// a 16:9 screen, (8.7 + 2 * 3) / 1.778 is about 8.27. It uses Planet1Radius and
		// TowerHeight as read above, so this key must stay after theirs. If the key is absent, the
		// default stays, and that default was computed from the built-in radius and height even if
		// the server changed them.
		if(data.ContainsKey(param)) MaxCameraSize = (Planet1Radius + Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture) * TowerHeight) / ((float)Screen.width / (float)Screen.height);
		param = "TargetCameraScaleForSeed";
		// The server value is the Lerp fraction, which Mathf.Lerp clamps to 0..1: "0.5" with sizes
		// 4 and 7.93 gives about 5.97, and "1.5" gives 7.93. MinCameraSize and MaxCameraSize must
		// be read before it. If the key is absent, the default built from the default sizes stays.
		if(data.ContainsKey(param)) TargetCameraScaleForSeed = Mathf.Lerp(MinCameraSize, MaxCameraSize, Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture));
		param = "MaxCameraFollowVelocity";
		if(data.ContainsKey(param)) MaxCameraFollowVelocity = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "MaxCameraRotateVelocity";
		// A multiple of pi: the default 2 * pi corresponds to a server value of "2".
		if(data.ContainsKey(param)) MaxCameraRotateVelocity = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture) * (float)Math.PI;
		param = "MaxFriendsToUseRandom";
		if(data.ContainsKey(param)) MaxFriendsToUseRandom = Int32.Parse(data.GetUtfString(param));
		param = "IndependentObjectHeight";
		if(data.ContainsKey(param)) IndependentObjectHeight = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "IndependentObjectVelocity";
		if(data.ContainsKey(param)) IndependentObjectVelocity = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "IndependentObjectProbability";
		if(data.ContainsKey(param)) IndependentObjectProbability = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "WeaponLoadUnitTime";
		// Accepts the colon form, so "1:00" gives 60.
		if(data.ContainsKey(param)) WeaponLoadUnitTime = HHMMSSToSeconds(data.GetUtfString(param));
		param = "TutorialRechargeTime";
		// A plain float, not the colon form.
		if(data.ContainsKey(param)) TutorialRechargeTime = Single.Parse(data.GetUtfString(param), CultureInfo.InvariantCulture);
		param = "TutorialRechargePrice";
		if(data.ContainsKey(param)) TutorialRechargePrice = Int32.Parse(data.GetUtfString(param));
		
		#endregion
		#endregion
		// Completion has two paths. When this load is of the version a sync was requested for, the
		// callback stored before the request runs, once, and is cleared. Otherwise the caller's
		// onFinish runs. Only one of the two ever fires.
		if(_syncVersion == version && _onFinish != null)
		{
			// _syncVersion goes back to 0, the no-pending marker, so a later load of this version
			// does not run the callback again.
			_onFinish();
			_onFinish = null;
			_syncVersion = 0;
		}
		else if(onFinish != null) onFinish();
	}

	/// <summary>
	/// Converts a colon-separated time to seconds by walking the fields from the right and
	/// multiplying them by 1, 60, 3600 and so on. "01:02:03" gives 3 + 2 * 60 + 1 * 3600 = 3723,
	/// and "45" gives 45. Fractions are kept, so "1:30.5" gives 90.5. An empty field, as in "1::30"
	/// or "", makes float.Parse throw.
	/// </summary>
	private float HHMMSSToSeconds(string time) {
		string[] arr = time.Split(':');

		float seconds = 0;
		float mul = 1;
		for(int i = arr.Length - 1; i >= 0; i--) {
			seconds += float.Parse(arr[i], CultureInfo.InvariantCulture) * mul;
			mul *= 60;
		}
		
		return seconds;
	}
}
