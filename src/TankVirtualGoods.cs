/*
 * Records purchases and weapon first uses as bits in one 80-flag set built with key "b", split
 * into ranges: tanks from bit 0, planets from bit 20 and weapons from bit 30.
 */
using Sfs2X.Entities.Data;

public class TankVirtualGoods : ToggleServerValues
{
    public static int VirtualGoodsCount = 80;

    public TankVirtualGoods(SFSObject data) : base(data, "b")
    {
    }

    #region tanks

    public bool IsTankBought(TankType tankType)
    {
        return this[(int)tankType];
    }

    public void MarkTankAsBought(TankType tankType)
    {
        this[(int)tankType] = true;
    }

    public void UnmarkTank(TankType tankType)
    {
        this[(int)tankType] = false;
    }

    #endregion

    #region planets

    public bool IsPlanetBought(PlanetType planetType)
    {
        // Example: a planet with enum value 2 maps to bit 22; tank values below 20 and planet
        // values below 10 keep the ranges apart.
        return this[20 + (int)planetType];
    }

    public void MarkPlanetAsBought(PlanetType planetType)
    {
        this[20 + (int)planetType] = true;
    }

    public void UnmarkPlanet(PlanetType planetType)
    {
        this[20 + (int)planetType] = false;
    }

    #endregion

    #region weapons

    public bool WasWeaponUsed(MoveType move)
    {
        // Offline every weapon counts as already used, and MarkWeaponAsUsed stores nothing.
        if (OfflineMode.IsOffline)
        {
            return true;
        }

        return this[30 + (int)move];
    }

    public void MarkWeaponAsUsed(MoveType move)
    {
        if (!OfflineMode.IsOffline)
        {
            this[30 + (int)move] = true;
        }
    }

    #endregion

    protected override void CreateNew()
    {
        // New records start with all 80 flags clear and are copied back at once.
        bitData = new System.Collections.BitArray(VirtualGoodsCount, false);
        CopyBitDataToPlayerData();
    }
}
