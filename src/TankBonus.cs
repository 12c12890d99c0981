/*
 * Tracks which bonuses were awarded as bits in a ToggleServerValues set built on the given data
 * with key "n", indexed by each Type's numeric value.
 */
using Sfs2X.Entities.Data;

public class TankBonus : ToggleServerValues
{
    public static int BonusCount = 4;

    public enum Type
    {
        ConnectToFacebook,
        RateGame,
        RateGameHD,
        LikeGame,
        GetFKD,
        PremiumLogin,
        Login,
    }

    public TankBonus(SFSObject data) : base(data, "n")
    {
    }

    public bool WasBonusAwarded(Type bonusType) 
    {
        return this[(int)bonusType];
    }

    public void MarkTBonusAsAwarded(Type bonusType)
    {
        this[(int)bonusType] = true;
    }

    public void UnmarkTBonus(Type bonusType)
    {
        this[(int)bonusType] = false;
    }

    protected override void CreateNew()
    {
        // A new record starts with BonusCount (4) cleared flags and is copied back to player data
        // at once.
        bitData = new System.Collections.BitArray(BonusCount, false);
        CopyBitDataToPlayerData();
    }
}
