/*
 * Static game rules and small UI helpers. Ranks come from experience measured against economic
 * balance thresholds, and the player is ordered against an enemy by UUID. Per-weapon tables give
 * names, descriptions, load times, unlock ranks and reload prices. The cash animation adds to the
 * pending synchronized cash at once, spawns a gold sprite on the menu camera and registers two
 * transform lists on it. The experience animation counts the pending synchronized experience up
 * through a nested float transform that refreshes the tank menu on every step.
 */
using System;
using System.Collections.Generic;
using ST;
using UnityEngine;

public static class GameHelper
{
	public static int MinRank = 1;

	public static int MaxRank = 10;

	public static string GetRankName(int rankNumber)
	{
		rankNumber = Math.Max(Math.Min(rankNumber, MaxRank), MinRank);
		// The rank is clamped to 1..10 first, so out-of-range ranks take the nearest end; names
		// sit at text indices 31 through 40.
		return LanguageManager.Instance.Text[30 + rankNumber];
	}

	public static int GetMinimalExpForRank(int rankNumber)
	{
		// Thresholds are read from the current economic balance on every call. Any rank outside
		// 1..10, including 0 and negatives, returns the rank-11 threshold, which GetRankDetails
		// uses as the top of rank 10.
		switch (rankNumber)
		{
		case 1:
			return 0;
		case 2:
			return Balance.CurrentEconomicBalance.ExperienceRank2;
		case 3:
			return Balance.CurrentEconomicBalance.ExperienceRank3;
		case 4:
			return Balance.CurrentEconomicBalance.ExperienceRank4;
		case 5:
			return Balance.CurrentEconomicBalance.ExperienceRank5;
		case 6:
			return Balance.CurrentEconomicBalance.ExperienceRank6;
		case 7:
			return Balance.CurrentEconomicBalance.ExperienceRank7;
		case 8:
			return Balance.CurrentEconomicBalance.ExperienceRank8;
		case 9:
			return Balance.CurrentEconomicBalance.ExperienceRank9;
		case 10:
			return Balance.CurrentEconomicBalance.ExperienceRank10;
		default:
			return Balance.CurrentEconomicBalance.ExperienceRank11;
		}
	}

	public static int GetRank(int exp)
	{
		int rank = MinRank;
		// Counts up while exp reaches the next threshold, then steps back one. Example: with rank
		// 2 at 100 and rank 3 at 300, exp 150 passes ranks 1 and 2, stops at 3 and returns 2.
		// Negative exp returns 0 because rank 1 needs 0, and exp above every threshold stops at 11
		// and is capped to 10.
		while (rank <= MaxRank && exp >= GetMinimalExpForRank(rank))
		{
			rank++;
		}
		return Math.Min(rank - 1, MaxRank);
	}

	public static void GetRankDetails(int exp, out int rankNumber, out string rankName, out float percent)
	{
		rankNumber = GetRank(exp);
		rankName = GetRankName(rankNumber);
		float nextRankExp = GetMinimalExpForRank(rankNumber + 1);
		float rankExp = GetMinimalExpForRank(rankNumber);
		// The fraction of the way from this rank's threshold to the next, clamped to 0..1; for
		// example, thresholds 100 and 300 with exp 150 give 50 / 200 = 0.25.
		percent = MathHelper.Bound((exp - rankExp) / (nextRankExp - rankExp), 0f, 1f);
	}

	public static int ComparePlayerAndEnemyUUID(TankPlayer enemy)
	{
		// Offline the player is the fixed id UUID0; Comparer<string>.Default compares
		// culture-sensitively and returns negative, zero or positive.
		string playerUUID = ((!OfflineMode.IsOffline) ? CurrentPlayer.UUID : "UUID0");
		return Comparer<string>.Default.Compare(playerUUID, enemy.UUID);
	}

	public static int ComparePlayerAndCurrentEnemyUUID()
	{
		string playerUUID = ((!OfflineMode.IsOffline) ? CurrentPlayer.UUID : "UUID0");
		// Offline both ids are fixed, UUID0 against UUID1, so the result there is negative; in an
		// online tutorial the real player id is compared with UUID1.
		string enemyUUID = ((!OfflineMode.IsOffline && !TutorialMode.IsTutorial) ? GameManager.CurrentEnemy.UUID : "UUID1");
		return Comparer<string>.Default.Compare(playerUUID, enemyUUID);
	}

	public static bool IsShot(MoveType type)
	{
		// MineShot counts as a shot here, although IsWeapon returns false for it.
		return type == MoveType.BaseShot || type == MoveType.MineShot || type == MoveType.SuperShot || type == MoveType.MegaShot || type == MoveType.GrenadeShot || type == MoveType.GrenadeRegularShot || type == MoveType.SeedShot || type == MoveType.SniperShot || type == MoveType.DisintegratorShot || type == MoveType.NukeShot || type == MoveType.ShotgunShot || type == MoveType.SplashShot;
	}

	public static void StartAddCashAnimation(int cash, Vector3 worldPosition, ActionDelegate onFinish)
	{
		StartAddCashAnimation(cash, worldPosition, onFinish, false);
	}

	public static int GetMinimalRankForWeaponOld(MoveType type)
	{
		switch (type)
		{
		case MoveType.SplashShot:
			return 3;
		case MoveType.SuperShot:
			return 7;
		case MoveType.MegaShot:
			return 10;
		case MoveType.DisintegratorShot:
			return 5;
		case MoveType.NukeShot:
			return 10;
		case MoveType.ShotgunShot:
			return 9;
		case MoveType.MineShot:
			return 6;
		default:
			return 0;
		}
	}

	public static int GetMinimalRankForWeaponNew(MoveType type)
	{
		switch (type)
		{
		case MoveType.BaseShot:
			return 2;
		case MoveType.ShotgunShot:
			return 4;
		case MoveType.GrenadeRegularShot:
			return 6;
		case MoveType.SplashShot:
			return 8;
		case MoveType.NukeShot:
			return 10;
		default:
			return 0;
		}
	}

	/// <summary>
	/// The old table applies only to players with a positive LevelOld who already meet its
	/// requirement. Example: LevelOld 5 with SplashShot needs old rank 3, so 3 is returned; with
	/// MegaShot the old rank 10 exceeds 5, so the new table's 0 is returned.
	/// </summary>
	public static int GetMinimalRankForWeapon(MoveType type)
	{
		int minimalRankForWeaponOld = GetMinimalRankForWeaponOld(type);
		int minimalRankForWeaponNew = GetMinimalRankForWeaponNew(type);
		if (CurrentPlayer.LevelOld > 0 && minimalRankForWeaponOld <= CurrentPlayer.LevelOld)
		{
			return minimalRankForWeaponOld;
		}
		return minimalRankForWeaponNew;
	}

	public static int GetShotPrice(MoveType type)
	{
		return 0;
	}

	/// <summary>
	/// Reload time from the current balance; any move type without an entry gets 0.
	/// </summary>
	public static float GetWeaponLoadType(MoveType type)
	{
		switch (type)
		{
		case MoveType.BaseShot:
			return Balance.CurrentBalance.BaseShotLoadTime;
		case MoveType.SniperShot:
			return Balance.CurrentBalance.SniperShotLoadTime;
		case MoveType.SplashShot:
			return Balance.CurrentBalance.SplashShotLoadTime;
		case MoveType.GrenadeShot:
			return Balance.CurrentBalance.GrenadeShotLoadTime;
		case MoveType.SeedShot:
			return Balance.CurrentBalance.SeedShotLoadTime;
		case MoveType.SuperShot:
			return Balance.CurrentBalance.SuperShotLoadTime;
		case MoveType.MegaShot:
			return Balance.CurrentBalance.MegaShotLoadTime;
		case MoveType.DisintegratorShot:
			return Balance.CurrentBalance.DisintegratorLoadTime;
		case MoveType.GrenadeRegularShot:
			return Balance.CurrentBalance.GrenadeRegularLoadTime;
		case MoveType.ShotgunShot:
			return Balance.CurrentBalance.ShotgunLoadTime;
		case MoveType.MineShot:
			return Balance.CurrentBalance.MineShotLoadTime;
		case MoveType.NukeShot:
			return Balance.CurrentBalance.NukeShotLoadTime;
		default:
			return 0f;
		}
	}

	public static bool IsWeapon(MoveType type)
	{
		switch (type)
		{
		case MoveType.BaseShot:
			return true;
		case MoveType.SniperShot:
			return true;
		case MoveType.SplashShot:
			return true;
		case MoveType.GrenadeShot:
			return true;
		case MoveType.SeedShot:
			return true;
		case MoveType.SuperShot:
			return true;
		case MoveType.MegaShot:
			return true;
		case MoveType.DisintegratorShot:
			return true;
		case MoveType.NukeShot:
			return true;
		case MoveType.GrenadeRegularShot:
			return true;
		case MoveType.ShotgunShot:
			return true;
		default:
			return false;
		}
	}

	public static int GetPriceForLoadWeapon(MoveType weapon)
	{
		// A usable weapon costs nothing; otherwise the remaining seconds round up to whole load
		// units. Example: 95 s left with a 30 s unit at price 2 gives ceil(3.17) = 4 units, so 8.
		// The tutorial sniper price replaces this result.
		if (CurrentPlayer.WeaponsTimer.CanWeaponBeUsed(weapon))
		{
			return 0;
		}
		float secondsToLoad = (float)CurrentPlayer.WeaponsTimer.GetTimeToUseWeapon(weapon).Subtract(ServerTimer.Instance.Now).TotalSeconds;
		float weaponLoadUnitTime = Balance.CurrentBalance.WeaponLoadUnitTime;
		int unitTimeLoadPrice = Balance.CurrentEconomicBalance.UnitTimeLoadPrice;
		int units = (int)Mathf.Ceil(secondsToLoad / weaponLoadUnitTime);
		if (TutorialMode.IsTutorial && weapon == MoveType.SniperShot)
		{
			return Balance.CurrentBalance.TutorialRechargePrice;
		}
		return unitTimeLoadPrice * units;
	}

	public static string GetShotName(MoveType type)
	{
		switch (type)
		{
		case MoveType.BaseShot:
			return LanguageManager.Instance.Text[141];
		case MoveType.SniperShot:
			return LanguageManager.Instance.Text[142];
		case MoveType.SplashShot:
			return LanguageManager.Instance.Text[143];
		case MoveType.GrenadeShot:
			return LanguageManager.Instance.Text[144];
		case MoveType.SeedShot:
			return LanguageManager.Instance.Text[145];
		case MoveType.SuperShot:
			return LanguageManager.Instance.Text[325];
		case MoveType.MegaShot:
			return LanguageManager.Instance.Text[326];
		case MoveType.DisintegratorShot:
			return LanguageManager.Instance.Text[323];
		case MoveType.GrenadeRegularShot:
			return LanguageManager.Instance.Text[322];
		case MoveType.ShotgunShot:
			return LanguageManager.Instance.Text[324];
		case MoveType.NukeShot:
			return LanguageManager.Instance.Text[418];
		default:
			return string.Empty;
		}
	}

	public static string GetShotInfo(MoveType type)
	{
		switch (type)
		{
		case MoveType.NukeShot:
			return LanguageManager.Instance.Text[419];
		case MoveType.BaseShot:
			return LanguageManager.Instance.Text[136];
		case MoveType.SniperShot:
			return LanguageManager.Instance.Text[137];
		case MoveType.SplashShot:
			return LanguageManager.Instance.Text[138];
		case MoveType.GrenadeShot:
			return LanguageManager.Instance.Text[139];
		case MoveType.SeedShot:
			return LanguageManager.Instance.Text[140];
		case MoveType.SuperShot:
			return LanguageManager.Instance.Text[337];
		case MoveType.MegaShot:
			return LanguageManager.Instance.Text[338];
		case MoveType.DisintegratorShot:
			return LanguageManager.Instance.Text[334];
		case MoveType.GrenadeRegularShot:
			return LanguageManager.Instance.Text[336];
		case MoveType.ShotgunShot:
			return LanguageManager.Instance.Text[335];
		default:
			return string.Empty;
		}
	}

	public static void StartAddCashAnimation(int cash, Vector3 worldPosition, ActionDelegate onFinish, bool isInMenu)
	{
		// The pending cash grows at once; only the sound, removing the sprite, the menu refresh
		// and onFinish wait for the end of the first list.
		GameManager.DataToSynchronize.CashToSynchronize += cash;
		GameObject gold = CreateGoldForAnimation(worldPosition, isInMenu);
		Vector3 targetAnimationPosition = GetTargetAnimationPosition(gold);
		Vector3 localScale = gold.transform.localScale;
		float animationTime = GetAnimationTime(gold.transform.position, targetAnimationPosition);
		// The first list grows then moves the sprite and its end triggers cleanup; the second list
		// holds for 0.45 s, then shrinks to 30% of the start scale over 90% of the flight time.
		SpringScaleTransform growTransform = new SpringScaleTransform(localScale, 0.45f, 1.4f * localScale, 0.45f, false);
		PositionTransform moveTransform = new PositionTransform(targetAnimationPosition, animationTime, false);
		Wait waitTransform = new Wait(0.45f);
		LinearSizeTransform shrinkTransform = new LinearSizeTransform(0.3f * gold.transform.localScale, 0.9f * animationTime);
		TransformManager.Instance.AddTransform(gold, delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
		{
			if (t == TransformEventType.OnListFinished)
			{
				SoundManager.Instance.PlaySound("PlusGold");
				UnityEngine.Object.Destroy(gold);
				GameGui.Instance.RefreshTankMenu();
				if (onFinish != null)
				{
					onFinish();
				}
			}
		}, growTransform, moveTransform);
		TransformManager.Instance.AddTransform(gold, waitTransform, shrinkTransform);
	}

	public static void AddExpWithAnimation(int exp, ActionDelegate onFinish)
	{
		// The target is read once from the pending experience plus exp; ExpTransform then drives
		// that pending value toward it.
		ExpTransform expTransform = new ExpTransform(GameManager.DataToSynchronize.ExpToSynchronize + exp);
		TransformManager.Instance.AddTransform(GameGui.Instance.gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
		{
			if (t == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
			}
		}, expTransform);
	}

	private static GameObject CreateGoldForAnimation(Vector3 worldPosition, bool isInMenu)
	{
		GameObject original = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/RewardGold");
		GameObject gold = UnityEngine.Object.Instantiate(original) as GameObject;
		PositionHelper.AdjustSizePerserveAspect(gold, MainMenuManager.Instance.MenuCamera, Axis.X, 0.1f, Axis.X, Axis.Y);
		if (!isInMenu)
		{
			// Outside menus the point is mapped through the game camera to the screen and back
			// through the menu camera, so the gold appears over the same spot in the menu layer.
			Vector3 screenPoint = GameCamera.Instance.camera.WorldToScreenPoint(worldPosition);
			gold.transform.position = MainMenuManager.Instance.MenuCamera.ScreenToWorldPoint(screenPoint);
		}
		else
		{
			gold.transform.position = worldPosition;
		}
		return gold;
	}

	private static Vector3 GetTargetAnimationPosition(GameObject gold)
	{
		// The destination is the menu camera point at relative (0.4, 0), with the sprite's own z
		// so the move stays in one depth plane.
		Vector3 position = PositionHelper.GetPosition(MainMenuManager.Instance.MenuCamera, new Vector3(0.4f, 0f, 0f));
		position.z = gold.transform.position.z;
		return position;
	}

	private static float GetAnimationTime(Vector3 initPosition, Vector3 targetPosition)
	{
		// Speed is the menu view height divided by 0.8, so crossing the full height takes 0.8 s; a
		// height of 10 gives 12.5 units per second, and a 5-unit trip takes 0.4 s.
		float speed = PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).y / 0.8f;
		float magnitude = (initPosition - targetPosition).magnitude;
		return magnitude / speed;
	}

	private class ExpTransform : LinearFloatTransform<GameGui>
	{
		public ExpTransform(int target)
			: base(target, 2f * Balance.CurrentEconomicBalance.ExperiencePerRound, GetValue, SetValue)
		{
		}

		protected override bool DoTransform(GameObject obj, float dt)
		{
			bool result = base.DoTransform(obj, dt);
			GameGui.Instance.RefreshTankMenu();
			return result;
		}

		private static void SetValue(GameGui gui, float v)
		{
			// The animated float is truncated to an int when written back; GetValue reads that
			// same field.
			GameManager.DataToSynchronize.ExpToSynchronize = (int)v;
		}

		private static float GetValue(GameGui gui)
		{
			return GameManager.DataToSynchronize.ExpToSynchronize;
		}
	}
}
