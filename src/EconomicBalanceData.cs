/// <summary>
/// Klasa przechowująca balans gospodarki. Na podstawie tej klasy można dostosować ceny produktów 
/// jak i regulować ilość pieniedzy i doświadczenia gracza.
/// </summary>
using Sfs2X.Entities.Data;
using UnityEngine;
/// <summary>
/// Version 0 means the built-in defaults are loaded; LoadBalance replaces fields from a server
/// table whose values arrive as strings.
/// </summary>
public class EconomicBalanceData
{
	/// <summary>
	/// LoadBalance returns at once when asked for the version already held, so the same table is
	/// never parsed twice in a row.
	/// </summary>
	public int Version;

	/// <summary>
	/// Pack amounts pair by number with the Price and Bonus fields below; there is no bonus field
	/// for pack 1.
	/// </summary>
	public int GoldPack1Amount;

	public int GoldPack2Amount;

	public int GoldPack3Amount;

	public int GoldPack4Amount;

	public int GoldPack5Amount;

	public int GoldPack1Price;

	public int GoldPack2Price;

	public int GoldPack3Price;

	public int GoldPack4Price;

	public int GoldPack5Price;
	/// <summary>
	/// Extra gold per pack; in the defaults pack 5 gets 0.
	/// </summary>
	public int GoldPack2Bonus;
	public int GoldPack3Bonus;
	public int GoldPack4Bonus;
	public int GoldPack5Bonus;

	public int GoldForInvite;

	public int GoldForRate;

	public int GoldForLike;
	public int GoldForShareFacebook;

	public int GoldForShareTwitter;

	public int GoldForChat;


	/// <summary>
	/// Nagroda za kupienie premium.
	/// </summary>
	public int GoldForPremium;

	/// <summary>
	/// Darmowy złoty na starcie gry.
	/// </summary>
	public int GoldOnStart;

	/// <summary>
	/// Ilość exp przyznawana za jedno zwycięstwo w rundzie.
	/// </summary>
	public int ExperiencePerRound;

	/// <summary>
	/// Exp naliczane przy przejściu z rangi 1 do 2. Również obowiązuje to przy pozostałej progresji.
	/// </summary>
	public int ExperienceRank2;

	/// <summary>
	/// In the defaults these rise from 10 here to 5000 at rank 11.
	/// </summary>
	public int ExperienceRank3;

	public int ExperienceRank4;

	public int ExperienceRank5;

	public int ExperienceRank6;

	public int ExperienceRank7;

	public int ExperienceRank8;

	public int ExperienceRank9;

	public int ExperienceRank10;

	public int ExperienceRank11;

	/// <summary>
	/// Koszt ulepszenia do czołgu 3.
	/// </summary>
	public int Tank3ToUnlock;

	public int Tank5ToUnlock;

	public int Tank7ToUnlock;

	public int Tank8ToUnlock;

	public int Tank11ToUnlock;

	public int Tank13ToUnlock;

	public int Tank14ToUnlock;
	public int Planet2ToUnlock;	

	/// <summary>
	/// Cena paliwa w szopie.
	/// </summary>
	public int FuelBuy;

	/// <summary>
	/// Cena zakupu różnych butelek w sklepie.
	/// </summary>
	public int ShotBasic;
	/// <summary>
	/// Each of these is read from a server key of the same name; among the shot prices only
	/// ShotMine is optional.
	/// </summary>
	public int ShotSniper;
	public int ShotGrenade;
	public int ShotSeed;
	public int ShotMine;
	public int ShotShrapnel;
	public int ShotSuper;
	public int ShotMega;
	public int ShotGrenadeRegular;
	public int ShotGun;
    public int ShotDisintegrator;
	/// <summary>
	/// Ile wynosi nagroda za ułamanie wrogiego czołgu.
	/// </summary>
	public int GoldForHit;		

    /// <summary>
    /// A server table must contain IndependentLifeReward, while IndependentMoneyReward may be left
    /// out.
    /// </summary>
    public int IndependentLifeReward;
	public int IndependentMoneyReward;

	/// <summary>
	/// Optional in server tables; keeps its default of 50 when the key is absent.
	/// </summary>
	public int UnitTimeLoadPrice;

	/// <summary>
	/// Wczytuje balans domyslny.
	/// </summary>
	public void LoadDefaultBalance()
	{
		// Because defaults carry Version 0, a later LoadBalance(0) returns early, and any other
		// version below 1 reloads these values.
		Version = 0;

		GoldPack1Amount = 100;
		GoldPack2Amount = 250;
		GoldPack3Amount = 500;
		GoldPack4Amount = 1000;
		GoldPack5Amount = 10000;
		GoldPack1Price = 199;
		GoldPack2Price = 499;
		GoldPack3Price = 999;
		GoldPack4Price = 1999;
		GoldPack5Price = 4999;

		GoldPack2Bonus = 100;
		GoldPack3Bonus = 250;
		GoldPack4Bonus = 500;
		GoldPack5Bonus = 0;

		GoldForInvite = 5;
		GoldForRate = 20;
		GoldForLike = 20;
		GoldForShareFacebook = 5;
		GoldForShareTwitter = 5;
		GoldForChat = 5;
		GoldForPremium = 450;

		GoldOnStart = 0;

		ExperiencePerRound = 1;
		ExperienceRank2 = 2;
		ExperienceRank3 = 10;
		ExperienceRank4 = 25;
		ExperienceRank5 = 50;
		ExperienceRank6 = 100;
		ExperienceRank7 = 200;
		ExperienceRank8 = 450;
		ExperienceRank9 = 950;
		ExperienceRank10 = 2000;
		ExperienceRank11 = 5000;

		Tank3ToUnlock = 100;
		Tank5ToUnlock = 499;
		Tank7ToUnlock = 499;
		Tank8ToUnlock = 250;
		Tank11ToUnlock = 499;
		Tank13ToUnlock = 500;
		Tank14ToUnlock = 999;
		Planet2ToUnlock = 499;

		FuelBuy = 10;

		ShotBasic = 0;
		ShotSniper = 30;
		ShotGrenade = 40;
		ShotSeed = 30;
		ShotMine = 0;
		ShotShrapnel = 30;
		ShotSuper = 60;
		ShotMega = 80;
		ShotGrenadeRegular = 30;
		ShotGun = 70;
	    ShotDisintegrator = 50;

		GoldForHit = 15;

		IndependentLifeReward = 50;
		IndependentMoneyReward = 10;

		UnitTimeLoadPrice = 50;
	}
	
	public void LoadBalance(int version)
	{
		// Offline play uses the defaults whatever version is asked for.
		if (OfflineMode.IsOffline)
		{
			LoadDefaultBalance();
			return;
		}

		// Same version already loaded: nothing is fetched or reset.
		if (version == Version)
			return;

		// If no table comes back, the defaults are used and Version becomes 0.
		SFSObject data = SFSAPIBalance.GetEconomicBalance(version);
		
		if (data == null)
		{
			LoadDefaultBalance();
			return;
		}

		// This check comes after the fetch, so GetEconomicBalance is still called for versions
		// below 1 before they fall back to defaults.
		if (version < 1)
		{
			LoadDefaultBalance();
			return;
		}

		// Defaults first, so an optional key missing from this table keeps its built-in value.
		LoadDefaultBalance();

		// Values go through int.Parse, which throws on text that is not an integer; Version is
		// already set by then, so an exception leaves a partly updated table.
		Version = version;
		BalanceHelper.RemoveCommentsFromBalanceSFSObject(data);

		GoldPack1Amount = int.Parse(data.GetUtfString("GoldPack1Amount"));
		GoldPack2Amount = int.Parse(data.GetUtfString("GoldPack2Amount"));
		GoldPack3Amount = int.Parse(data.GetUtfString("GoldPack3Amount"));
		GoldPack4Amount = int.Parse(data.GetUtfString("GoldPack4Amount"));
		GoldPack5Amount = int.Parse(data.GetUtfString("GoldPack5Amount"));
		GoldPack1Price = int.Parse(data.GetUtfString("GoldPack1Price"));
		GoldPack2Price = int.Parse(data.GetUtfString("GoldPack2Price"));
		GoldPack3Price = int.Parse(data.GetUtfString("GoldPack3Price"));
		GoldPack4Price = int.Parse(data.GetUtfString("GoldPack4Price"));
		GoldPack5Price = int.Parse(data.GetUtfString("GoldPack5Price"));
		GoldPack2Bonus = int.Parse(data.GetUtfString("GoldPack2Bonus"));
		GoldPack3Bonus = int.Parse(data.GetUtfString("GoldPack3Bonus"));
		GoldPack4Bonus = int.Parse(data.GetUtfString("GoldPack4Bonus"));
		GoldPack5Bonus = int.Parse(data.GetUtfString("GoldPack5Bonus"));
		GoldForInvite = int.Parse(data.GetUtfString("GoldForInvite"));
		GoldForRate = int.Parse(data.GetUtfString("GoldForRate"));
		GoldForLike = int.Parse(data.GetUtfString("GoldForLike"));
		GoldForPremium = int.Parse(data.GetUtfString("GoldForPremium"));
		GoldOnStart = int.Parse(data.GetUtfString("GoldOnStart"));
		GoldForShareFacebook = int.Parse(data.GetUtfString("GoldForShareFacebook"));
		GoldForShareTwitter = int.Parse(data.GetUtfString("GoldForShareTwitter"));
		GoldForChat = int.Parse(data.GetUtfString("GoldForChat"));

		ExperiencePerRound = int.Parse(data.GetUtfString("ExperiencePerRound"));
		ExperienceRank2 = int.Parse(data.GetUtfString("ExperienceRank2"));
		ExperienceRank3 = int.Parse(data.GetUtfString("ExperienceRank3"));
		ExperienceRank4 = int.Parse(data.GetUtfString("ExperienceRank4"));
		ExperienceRank5 = int.Parse(data.GetUtfString("ExperienceRank5"));
		ExperienceRank6 = int.Parse(data.GetUtfString("ExperienceRank6"));
		ExperienceRank7 = int.Parse(data.GetUtfString("ExperienceRank7"));
		ExperienceRank8 = int.Parse(data.GetUtfString("ExperienceRank8"));
		ExperienceRank9 = int.Parse(data.GetUtfString("ExperienceRank9"));
		ExperienceRank10 = int.Parse(data.GetUtfString("ExperienceRank10"));
		ExperienceRank11 = int.Parse(data.GetUtfString("ExperienceRank11"));

		// Server keys for tank unlocks differ from the field names, e.g. TankGreyToUnlock fills
		// Tank3ToUnlock and TankFlyingToUnlock fills Tank14ToUnlock.
		Tank3ToUnlock = int.Parse(data.GetUtfString("TankGreyToUnlock"));
		Tank5ToUnlock = int.Parse(data.GetUtfString("TankPinkToUnlock"));
		Tank7ToUnlock = int.Parse(data.GetUtfString("TankSkullToUnlock"));
		Tank8ToUnlock = int.Parse(data.GetUtfString("TankTigerToUnlock"));
		Tank11ToUnlock = int.Parse(data.GetUtfString("TankBrainToUnlock"));
		Tank13ToUnlock = int.Parse(data.GetUtfString("TankVioletToUnlock"));		
		Tank14ToUnlock = int.Parse(data.GetUtfString("TankFlyingToUnlock"));
		Planet2ToUnlock = int.Parse(data.GetUtfString("Planet2ToUnlock"));

		FuelBuy = int.Parse(data.GetUtfString("FuelBuy"));

		// ShotMine is not read here; it is read further down only when its key is present.
		ShotBasic = int.Parse(data.GetUtfString("ShotBasic"));
		ShotSniper = int.Parse(data.GetUtfString("ShotSniper"));
		ShotGrenade = int.Parse(data.GetUtfString("ShotGrenade"));
		ShotSeed = int.Parse(data.GetUtfString("ShotSeed"));
		ShotShrapnel = int.Parse(data.GetUtfString("ShotShrapnel"));
		ShotSuper = int.Parse(data.GetUtfString("ShotSuper"));
		ShotMega = int.Parse(data.GetUtfString("ShotMega"));
		ShotGrenadeRegular = int.Parse(data.GetUtfString("ShotGrenadeRegular"));
		ShotGun = int.Parse(data.GetUtfString("ShotGun"));
		ShotDisintegrator = int.Parse(data.GetUtfString("ShotDisintegrator"));
		// ShotMine, IndependentMoneyReward and UnitTimeLoadPrice are optional. When absent they
		// keep their default value.
		if(data.ContainsKey("ShotMine"))
			ShotMine = int.Parse(data.GetUtfString("ShotMine"));

		GoldForHit = int.Parse(data.GetUtfString("GoldForHit"));

		IndependentLifeReward = int.Parse(data.GetUtfString("IndependentLifeReward"));
			
		if(data.ContainsKey("IndependentMoneyReward"))
			IndependentMoneyReward = int.Parse(data.GetUtfString("IndependentMoneyReward"));

		if(data.ContainsKey("UnitTimeLoadPrice"))
			UnitTimeLoadPrice = int.Parse(data.GetUtfString("UnitTimeLoadPrice"));
	}

}
