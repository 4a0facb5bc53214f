using UnityEngine;

namespace UnityStandardAssets.Water
{
    /// <summary>
    /// Water quality, higher values meaning higher quality.
    /// </summary>
    public enum WaterQuality
    {
        High = 2, //pixel light per object
        Medium = 1, //piexel light for main directional light only
        Low = 0, //vertex light
    }
}
