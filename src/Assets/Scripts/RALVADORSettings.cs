/*
 * Keeps the first instance as a shared holder of the sound and no-ads flags; any later instance
 * destroys its whole GameObject.
 */
using UnityEngine;

public class RALVADORSettings : MonoBehaviour
{
    public static RALVADORSettings Instance;

    public bool IsSoundOnOff = true;
    internal bool DisableNoAds;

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
}
