/*
 * Loads the avatar texture for a tank type, choosing the folder by asset quality.
 */
using UnityEngine;

public static class AvatarHelper{

    public static Texture GetAvatarForTank(TankType tank)
    {
        int textureNumber = TankToTextureNumber(tank);
        
        // The lowest quality reads from a separate folder; for example, Tank15 at Lowest loads
        // "NoToolkitTextures/TankAvatars/av_15".
        string texturesDirectory = AssetQualityManager.Instance.Quality == AssetQuality.Lowest ? "NoToolkitTextures/TankAvatars/" : "Textures/TankAvatars/";

        return AssetQualityManager.Instance.Load<Texture2D>(texturesDirectory + "av_" + textureNumber);
    }

    private static int TankToTextureNumber(TankType tank)
    {
        // Each listed tank maps to its own number; any other tank type falls back to avatar 1.
        switch (tank)
        {
            case TankType.Tank1:
                return 1;
            case TankType.Tank3:
                return 3;
            case TankType.Tank15:
                return 15;
            case TankType.Tank5:
                return 5;
            case TankType.Tank8:
                return 8;
            case TankType.Tank2:
                return 2;
            case TankType.Tank7:
                return 7;
            case TankType.Tank13:
                return 13;
            case TankType.Tank11:
                return 11;
            case TankType.Tank14:
                return 14;
            default:
                return 1;
        }
    }

}
