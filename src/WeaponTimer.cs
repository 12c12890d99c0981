/*
 * Tracks cooldowns for rechargeable weapons: per weapon, the moment it can next be used and its
 * full regeneration time in seconds. State is loaded once at construction, from fixed offline
 * defaults or from the "wt" byte array in the player record. Every change through ChargeWeapon,
 * CancelLastCharge or Block is written back to that record and then reschedules local
 * notifications. A weapon absent from nextUseTime is ready. ChargeWeapon removes a weapon's timer
 * and keeps a one-step backup so CancelLastCharge can restore it.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Util;
using UnityEngine;

public class WeaponTimer
{
    private SFSObject data;

    /// <summary>
    /// Backup for CancelLastCharge; only the latest ChargeWeapon is kept, and wasLastCharge is
    /// false when that call found no timer to remove.
    /// </summary>
    private bool wasLastCharge;

    private MoveType lastChargeWeapon;

    private DateTime lastChargeNextTime;

    private float lastChargeTime;

    /// <summary>
    /// Used weapons
    /// </summary>
    private Dictionary<MoveType, DateTime> nextUseTime = new Dictionary<MoveType, DateTime>();

    /// <summary>
    /// Regeneration time for rechargable weapons (in seconds)
    /// </summary>
    private Dictionary<MoveType, float> regenerationTime = new Dictionary<MoveType, float>();

    public WeaponTimer(SFSObject data)
    {
        this.data = data;

        if (OfflineMode.IsOffline)
        {
            InitializeOffline();
        }
        else
        {
            InitializeFromPlayerInfo();
        }
    }

    public bool CanWeaponBeUsed(MoveType weapon)
    {
        if (!nextUseTime.ContainsKey(weapon))
        {
            return true;
        }

        DateTime timeOfRegeneration = nextUseTime[weapon];
        DateTime currentTime = ServerTimer.Instance.Now;
        // Ready when the stored time is at or before the server clock's current time.
        return timeOfRegeneration.CompareTo(currentTime) <= 0;
    }

    public DateTime GetTimeToUseWeapon(MoveType weapon)
    {
        if (!nextUseTime.ContainsKey(weapon))
        {
            // Ready weapons report the current server time.
            return ServerTimer.Instance.Now;
        }

        return nextUseTime[weapon];
    }

    public float GetWeaponChargePercent(MoveType weapon)
    {

        if (CanWeaponBeUsed(weapon))
        {
            return 1f;
        }
        else
        {
            DateTime nextTime = nextUseTime[weapon];
            DateTime currentTime = ServerTimer.Instance.Now;
            // Example: full regeneration 200 s with 50 s still to wait gives 1 - 50/200 = 0.75.
            // Needs a regenerationTime entry for every weapon in nextUseTime.
            return 1f - ((float)nextTime.Subtract(currentTime).TotalSeconds) / regenerationTime[weapon];
        }
    }

    public void ChargeWeapon(MoveType weapon)
    {
        // Removing both entries makes the weapon usable at once; the removed values are copied
        // first so the charge can be undone.
        wasLastCharge = true;
        lastChargeWeapon = weapon;
        if (nextUseTime.ContainsKey(weapon))
        {
            lastChargeNextTime = nextUseTime[weapon];
            nextUseTime.Remove(weapon);
        }
        else
        {
            wasLastCharge = false;
        }

        if (regenerationTime.ContainsKey(weapon))
        {
            lastChargeTime = regenerationTime[weapon];
            regenerationTime.Remove(weapon);
        }

        // Persists, then refreshes notifications through CurrentPlayer.WeaponsTimer rather than
        // this instance.
        SaveToPlayerInfo();
        CurrentPlayer.WeaponsTimer.SetNotifications();
    }

    /// <summary>
    /// Restores the timer saved by the last ChargeWeapon, in memory and in the player record.
    /// </summary>
    public void CancelLastCharge()
    {
        // Restores only when the last charge actually removed a timer; saving and rescheduling
        // happen either way.
        if (wasLastCharge)
        {
            nextUseTime.SetValue(lastChargeWeapon, lastChargeNextTime);
            regenerationTime.SetValue(lastChargeWeapon, lastChargeTime);
        }

        SaveToPlayerInfo();
        CurrentPlayer.WeaponsTimer.SetNotifications();
    }

    /// <summary>
    /// Blocks using weapon till specific time.
    /// </summary>
    public void Block(MoveType weapon, DateTime nextUseTime, float regenerationTime)
    {
        InitWeapon(weapon, nextUseTime, regenerationTime);
        SaveToPlayerInfo();
        CurrentPlayer.WeaponsTimer.SetNotifications();
    }

    public void SetNotifications()
    {
        foreach (MoveType weapon in Enum.GetValues(typeof(MoveType)))
        {
            if (GameHelper.IsWeapon(weapon))
            {
                // One notification id per weapon value, such as "WeaponPush3"; the earlier one is
                // cancelled first so each call replaces rather than adds.
                string scheduleId = "WeaponPush" + ((int)weapon);
                LocalNotifications.Cancel(scheduleId);
                if (!CanWeaponBeUsed(weapon) && GameSettings.PushEnabled)
                {
                    DateTime weaponRestoreTime = GetTimeToUseWeapon(weapon);
                    // The remaining wait is measured on the server clock but added to the device's
                    // local clock, where the notification fires.
                    TimeSpan timeToRestore = weaponRestoreTime.Subtract(ServerTimer.Instance.Now);
                    DateTime timeToNotification = DateTime.Now.Add(timeToRestore);
                    string message = LanguageManager.Instance.Text[423].Replace("[WEAPON]", GameHelper.GetShotName(weapon));
                    LocalNotifications.Schedule(scheduleId, timeToNotification, message, message, message);
                }
            }
        }
    }

    #region Private methods

    private void InitializeOffline()
    {
        regenerationTime.Clear();
        nextUseTime.Clear();
        // Second argument is the full regeneration in seconds, third the fraction already
        // regenerated: SniperShot (60, 0.5) becomes usable 30 s from now.
        InitWeapon(MoveType.SniperShot, 60f, 0.5f);
        InitWeapon(MoveType.SplashShot, 200f, 0.3f);
        InitWeapon(MoveType.GrenadeShot, 400f, 0.3f);
        InitWeapon(MoveType.SeedShot, 500f, 0.45f);
        InitWeapon(MoveType.SuperShot, 2000f, 0.1f);
        InitWeapon(MoveType.MegaShot, 5000f, 0.95f);
        InitWeapon(MoveType.DisintegratorShot, 6000f, 0.3f);
        InitWeapon(MoveType.GrenadeRegularShot, 80f, 0.8f);
        InitWeapon(MoveType.ShotgunShot, 500f, 0.25f);
    }

    private void InitializeFromPlayerInfo()
    {
        if (data.ContainsKey("wt"))
        {
            int position = 0;
            byte[] serverData = data.GetByteArray("wt").Bytes;
            // Each record is 13 bytes: 1-byte weapon id, 8-byte UTC file time of next use, 4-byte
            // float regeneration seconds, in BitConverter's machine byte order.
            while (position < serverData.Length)
            {
                MoveType weapon = (MoveType)serverData[position];
                position++;
                DateTime nextUse = DateTime.FromFileTimeUtc(BitConverter.ToInt64(serverData, position));
                position += 8;
                float regeneration = BitConverter.ToSingle(serverData, position);
                position += 4;

                nextUseTime.SetValue(weapon, nextUse);
                regenerationTime.SetValue(weapon, regeneration);
            }
        }
    }

    private void SaveToPlayerInfo()
    {
        // Same 13-byte layout InitializeFromPlayerInfo reads; the array is sized exactly, so an
        // empty dictionary writes an empty array.
        int recordSize = 13;
        int recordCount = nextUseTime.Count;
        int arraySize = recordSize * recordCount;
        byte[] serverData = new byte[arraySize];

        int position = 0;
        foreach (MoveType weapon in nextUseTime.Keys)
        {
            byte[] weaponData = new byte[] { (byte)weapon };
            byte[] nextTime = BitConverter.GetBytes(nextUseTime[weapon].ToFileTimeUtc());
            // Every key in nextUseTime must also be in regenerationTime, or this lookup throws.
            byte[] regenTime = BitConverter.GetBytes(regenerationTime[weapon]);

            CopyToByteArray(ref serverData, weaponData, position);
            position += 1;
            CopyToByteArray(ref serverData, nextTime, position);
            position += 8;
            CopyToByteArray(ref serverData, regenTime, position);
            position += 4;
        }

        data.PutByteArray("wt", new ByteArray(serverData));
    }

    private void CopyToByteArray(ref byte[] dst, byte[] src, int pos)
    {
        for (int i = 0; i < src.Length; i++)
        {
            dst[pos + i] = src[i];
        }
    }

    private void InitWeapon(MoveType weapon, float fullRegeneration, float regeneration)
    {
        regenerationTime.Add(weapon, fullRegeneration);
        // Next use is now plus the remaining fraction of the full time: 0.8 regenerated of 80 s
        // leaves 16 s.
        nextUseTime.Add(weapon, DateTime.Now.AddSeconds((1f - regeneration) * fullRegeneration));
    }

    /// <summary>
    /// Goes through SetValue, while the float overload uses Dictionary.Add, which throws if the
    /// weapon already has an entry.
    /// </summary>
    private void InitWeapon(MoveType weapon, DateTime nextTime, float regeneration)
    {
        nextUseTime.SetValue(weapon, nextTime);
        regenerationTime.SetValue(weapon, regeneration);
    }


    #endregion
}
