/*
 * Saves a graphics level and then maps it to one QualitySettings value for that type.
 */
using UnityEngine;

//Настройки графики: уровень каждой хранится в PlayerPrefs "Quality_" + тип, 0 - самое низкое качество
public static class QualityWindow
{
    public class QualityField
    {
        public enum QualityType
        {
            QualityDistance,
            TextureQuality,
            ShadowDistance,
            ShadowResolution,
            Resolution
        }
    }

    public static void SetSettingStatic(QualityField.QualityType type, int value)
    {
        PlayerPrefs.SetInt("Quality_" + type, value);
        switch (type)
        {
            case QualityField.QualityType.QualityDistance:
                // Level 0 gives lodBias 0.5, and level 3 gives 2.
                QualitySettings.lodBias = 0.5f * (value + 1);
                break;
            case QualityField.QualityType.TextureQuality:
                // Level 0 drops three mip levels, and level 3 or higher uses full-size textures;
                // Max keeps the limit from going below 0.
                QualitySettings.masterTextureLimit = System.Math.Max(0, 3 - value);
                break;
            case QualityField.QualityType.ShadowDistance:
                // Level 0 gives a shadow distance of 0, and level 4 gives 100.
                QualitySettings.shadowDistance = 25f * value;
                break;
            case QualityField.QualityType.ShadowResolution:
                // The level is cast straight to Unity's ShadowResolution, where 0 is Low and 3 is
                // VeryHigh.
                QualitySettings.shadowResolution = (ShadowResolution)value;
                break;
            case QualityField.QualityType.Resolution:
                // Level 0 gives 0.5, level 2 gives 1, and level 4 gives 1.5.
                QualitySettings.resolutionScalingFixedDPIFactor = 0.5f + 0.25f * value;
                break;
        }
    }
}
