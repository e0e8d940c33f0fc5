using UnityEngine;
using AATKit;

/// <summary>
/// Single scene object that creates the AATKit placements and receives the On... callbacks listed
/// below.
/// </summary>
public class AddApptrManager : MonoBehaviour
{
    public static AddApptrManager Instance;

    /// <summary>
    /// Set on each ShowRewardedVideo call, so a later call replaces the previous pair of actions.
    /// </summary>
    System.Action rewardedSuccess;
    System.Action rewardedFailed;

    /// <summary>
    /// Placement names must match across create, show, reload and view calls; changing one here
    /// changes every use.
    /// </summary>
    const string bannerId = "BannerPlacement";
    const string interstitialId = "FullscreenPlacement";
    const string rewardedId = "RewardedVideoPlacement";

    /// <summary>
    /// Keeps the first instance; later copies destroy their whole game object, so nothing else
    /// should live on it.
    /// </summary>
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

    // Use this for initialization
    void Start()
    {
        AATKitConfiguration configuration = new AATKitConfiguration
        {
            ShouldReportUsingAlternativeBundleId = false,
            SimpleConsent = AATKitConfiguration.Consent.WITHHELD,
            ConsentRequired = false,
        };

        // Initialize AATKit
        AATKitBinding.Init(gameObject.name, configuration);

        // The banner is only created here; ShowBanner puts it on screen and starts its reloading.
        AATKitBinding.CreatePlacement(bannerId, AATKitBinding.PlacementSize.BannerAuto);
        AATKitBinding.SetPlacementAlignment(bannerId, AATKitBinding.BannerAlignment.BottomCenter);

        AATKitBinding.CreatePlacement(interstitialId, AATKitBinding.PlacementSize.Fullscreen);
        // Fullscreen and rewarded placements reload on their own, so ShowInterstitial and
        // IsRewardedVideoReady do no loading themselves.
        AATKitBinding.StartPlacementAutoReload(interstitialId);

        AATKitBinding.CreatePlacement(rewardedId, AATKitBinding.PlacementSize.Rewarded);
        AATKitBinding.StartPlacementAutoReload(rewardedId);

        AATKitBinding.ScriptLogEnabled = true;
    }

    #region AATKIT CALLBACKS

    // These callbacks are triggered by scripts attached to corresponding placements.

    /**
	  * Triggered when an ad has become available for the underlying placement.
	  *
	  * @param placementName
	  * 	Placement Name
	  */
    public void OnHaveAd(string placementName)
    {
        Debug.Log("onHaveAd event: " + placementName);
    }

    /**
  * Triggered when an ad for the multi-size banner has become available for the underlying placement.
  *
  * @param placementName
  * 	Placement name
  */
    public void OnHaveAdOnMultiSizeBanner(string placementName)
    {
        Debug.Log("onHaveAdOnMultiSizeBanner event: " + placementName);
    }

    /**
	  * Triggered when an ad could not be served for a reason for the underlying placement.
	  *
	  * @param placementName
	  * 	Placement Name
	  */
    public void OnNoAd(string placementName)
    {
        Debug.Log("onNoAd event: " + placementName);
    }

    /**
	  * Triggered when an ad was displayed over your running app, blocking user interaction with the app,
	  * user may decide to leave the app for the underlying placement.
	  *
	  * @param placementName
	  * 	Placement Name
	  */
    public void OnPauseForAd(string placementName)
    {
        Debug.Log("onPauseForAd event: " + placementName);
    }

    /**
	  * Triggered when an ad extravaganza is done - the user has seen the ad and closed the ad UI for the underlying placement.
	  * Your app may now resume any activity that was suspended in onPauseForAd.
	  *
	  * @param placementName
	  * 	Placement Name
	  */
    public void OnResumeAfterAd(string placementName)
    {
        Debug.Log("onResumeAfterAd event: " + placementName);
    }

    /**
	  * Call-back tells the requesting app that there is no ad currently in the pipeline). 
	  *
	  * @param placementName
	  * 	Placement Name
	  */
    public void OnShowingEmpty(string placementName)
    {
        Debug.Log("onShowingEmpty event: " + placementName);
    }

    /// <summary>
    /// Runs the success action stored by the latest ShowRewardedVideo; the failure action is only
    /// run there.
    /// </summary>
    public void OnUserEarnedIncentive(string placementName)
    {
        if (rewardedSuccess != null)
            rewardedSuccess();
    }

    /**
	  * A 'one-of' callback arriving after AATKit finishes loading its configuration from the server.
	  * This informs about the current country being or not being a part of the GDPR region.
	  *
	  * @param fromTheServer
	  * 	The response string from the server indicating if it's or not a GDPR region.
	  */
    public void OnObtainedAdRules(string fromTheServer)
    {
        // Parse the parameter
        bool isServerGDPRRegion = (fromTheServer == "true");

        // Log the AATKit event
        Debug.Log("onObtainedAdRules event: " + fromTheServer);
    }

#endregion

    public void ShowInterstitial ()
    {
        AATKitBinding.ShowPlacement(interstitialId);
    }

	internal void ShowBanner ()
	{
		AATKitBinding.AddPlacementToView(bannerId);
		// Reloading starts when the banner is first shown; HideBanner removes it from view but
		// does not stop reloading.
		AATKitBinding.StartPlacementAutoReload(bannerId);
	}

	internal void HideBanner ()
	{
		AATKitBinding.RemovePlacementFromView(bannerId);
	}

	internal bool IsRewardedVideoReady ()
	{
		return AATKitBinding.HasAdForPlacement(rewardedId);
	}

	internal void ShowRewardedVideo (System.Action rewardedSuccess = null, System.Action rewardedFailed = null)
	{
        this.rewardedSuccess = rewardedSuccess;
        this.rewardedFailed = rewardedFailed;

        // When ShowPlacement returns false the failure action runs at once; otherwise the result
        // arrives later through OnUserEarnedIncentive.
        if (!AATKitBinding.ShowPlacement(rewardedId) && rewardedFailed != null)
            rewardedFailed();
	}
}
