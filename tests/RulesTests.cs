/*
 * Each test gets a freshly reset engine, and Dispose puts back the default balance and switches
 * the tutorial off, because the tests write into the shared Balance.CurrentBalance and tutorial
 * state. Private members (Tank.SetUpModifiers, AssetQualityManager.GetQualityDirectory) are called
 * through reflection, and balance fields are read and written by name. The tests check tank
 * modifiers against balance fields, who may start a game, the tutorial sniper shell's values and
 * every asset quality's directory.
 */
using System;
using System.Reflection;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of the game that a member used under another name now reaches: a tank's modifiers from
/// its own balance fields, who may start a game, the tutorial's fixed sniper shell, and the
/// directory of every asset quality.
/// </summary>
public class RulesTests : IDisposable
{
    public RulesTests()
    {
        Engine.Reset();
    }

    public void Dispose()
    {
        // The default balance is reloaded here because the tank and sniper tests overwrite fields
        // of the shared balance object.
        Balance.CurrentBalance.LoadDefaultBalance();
        TutorialMode.DeactivateTutorial();
        Engine.Reset();
    }

    /// <summary>
    /// Each row pairs a tank type with the prefix of its Armor, Power and Fuel balance fields.
    /// </summary>
    [Theory]
    [InlineData(TankType.Tank1, "GrassEater")]
    [InlineData(TankType.Tank3, "GreyGoliath")]
    [InlineData(TankType.Tank15, "KingsRansom")]
    [InlineData(TankType.Tank5, "PeaceMaker")]
    [InlineData(TankType.Tank8, "DesertTiger")]
    [InlineData(TankType.Tank2, "SeaConqueror")]
    [InlineData(TankType.Tank7, "FieryDevil")]
    [InlineData(TankType.Tank13, "VioletFury")]
    [InlineData(TankType.Tank11, "BigBrain")]
    [InlineData(TankType.Tank14, "ChromeJustice")]
    public void TankTakesArmourPowerAndFuelFromItsOwnBalanceFields(TankType type, string nickname)
    {
        // Every tank's fields get values no other tank has.
        string[] nicknames = { "GrassEater", "GreyGoliath", "KingsRansom", "PeaceMaker", "DesertTiger",
                               "SeaConqueror", "FieryDevil", "VioletFury", "BigBrain", "ChromeJustice" };
        BalanceData balance = Balance.CurrentBalance;
        for (int i = 0; i < nicknames.Length; i++)
        {
            // Values are 1+3i, 2+3i and 3+3i. For example, GrassEater (i=0) gets 1, 2, 3 and
            // ChromeJustice (i=9) gets 28, 29, 30. No two fields share a value, so a tank that
            // reads another tank's field fails the asserts.
            SetBalanceField(nicknames[i] + "Armor", 1 + 3 * i);
            SetBalanceField(nicknames[i] + "Power", 2 + 3 * i);
            SetBalanceField(nicknames[i] + "Fuel", 3 + 3 * i);
        }

        Tank tank = new GameObject("Tank").AddComponent<Tank>();
        tank.TankId = type;
        // TankId is set first, then the non-public SetUpModifiers is invoked with no arguments.
        typeof(Tank).GetMethod("SetUpModifiers", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tank, null);

        // The expected modifier is the raw field value times the matching balance unit.
        Assert.Equal(GetBalanceField(nickname + "Armor") * balance.ArmorUnit, tank.ArmorModifier);
        Assert.Equal(GetBalanceField(nickname + "Power") * balance.PowerUnit, tank.PowerModifier);
        Assert.Equal(GetBalanceField(nickname + "Fuel") * balance.FuelUnit, tank.FuelModifier);
    }

    [Theory]
    [InlineData(GameTurn.MyTurn, true)]
    [InlineData(GameTurn.EnemyTurn, false)]
    [InlineData(GameTurn.NotSpecified, true)]
    public void GameCanBeStartedOnTheLocalPlayersTurnOrBeforeAnyTurn(GameTurn turn, bool canStart)
    {
        TankPlayer player = new TankPlayer(new SFSAPIFriend("rules-uuid", "Nick", string.Empty));
        player.Game.Turn = turn;

        // CanStartGame is true on MyTurn and NotSpecified and false on EnemyTurn.
        Assert.Equal(canStart, player.Game.CanStartGame());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TutorialSniperShellHasFixedMassAndBlastAtEveryStep(bool tutorial)
    {
        if (tutorial)
        {
            TutorialMode.ActivateTutorial();
            // The last step of this tutorial script.
            TutorialMode.State = TutorialState.FINAL_SCREEN;
        }
        // These balance values are only expected without the tutorial; in the tutorial the shell
        // must keep 0.6 and 0.15 whatever the balance says.
        Balance.CurrentBalance.SniperShotMass = 2.5f;
        Balance.CurrentBalance.SniperShotExplosionDistance = 0.7f;

        GameObject shell = new GameObject("SniperShot");
        shell.AddComponent<Rigidbody>();
        SniperShotBullet bullet = shell.AddComponent<SniperShotBullet>();

        Assert.Equal(tutorial ? 0.6f : 2.5f, shell.rigidbody.mass);
        Assert.Equal(tutorial ? 0.15f : 0.7f, bullet.ExplosionDistance);
    }

    [Fact]
    public void EveryAssetQualityNamesItsDirectory()
    {
        AssetQualityManager manager = new GameObject("AssetQuality").AddComponent<AssetQualityManager>();
        MethodInfo directory = typeof(AssetQualityManager).GetMethod("GetQualityDirectory", BindingFlags.NonPublic | BindingFlags.Instance);

        // Every enum value must map to a non-empty directory name, and Lowest must map to exactly
        // "Lowest".
        foreach (AssetQuality quality in Enum.GetValues(typeof(AssetQuality)))
        {
            Assert.False(string.IsNullOrEmpty((string)directory.Invoke(manager, new object[] { quality })));
        }
        Assert.Equal("Lowest", directory.Invoke(manager, new object[] { AssetQuality.Lowest }));
    }

    private static void SetBalanceField(string name, int value)
    {
        // Convert.ChangeType turns the int into the field's own type, so the same call works for
        // int and float fields.
        typeof(BalanceData).GetField(name).SetValue(Balance.CurrentBalance, Convert.ChangeType(value, typeof(BalanceData).GetField(name).FieldType));
    }

    private static float GetBalanceField(string name)
    {
        // Convert.ToSingle turns any numeric field into a float for the product with the unit.
        return Convert.ToSingle(typeof(BalanceData).GetField(name).GetValue(Balance.CurrentBalance));
    }
}
