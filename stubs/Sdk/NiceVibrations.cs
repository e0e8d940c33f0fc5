// Stand-in for MoreMountains NiceVibrations (device haptics): a haptic is logged, as no device is here.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        LightImpact,
        HeavyImpact
    }

    public static class MMVibrationManager
    {
        /// <summary>
        /// Logs instead of vibrating the device.
        /// </summary>
        public static void Haptic(HapticTypes type)
        {
            Debug.Log("haptic: " + type);
        }
    }
}
