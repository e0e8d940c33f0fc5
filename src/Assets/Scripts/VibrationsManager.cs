/*
 * Single shared instance that plays haptics through MMVibrationManager.Haptic; a second instance
 * destroys its whole GameObject, not just itself.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;

public class VibrationsManager : MonoBehaviour
{
    public static VibrationsManager Instance;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    internal void Vibrate(HapticTypes type)
    {
        MMVibrationManager.Haptic(type);
    }
}
