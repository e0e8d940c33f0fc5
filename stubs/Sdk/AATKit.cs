// Stand-in for the AddApptr AATKit ads SDK: a placement has an ad once auto-reload was started on it;
// showing it sends the ad callbacks to the object named in Init; a banner added to or removed from the view is logged.
using System.Collections.Generic;
using UnityEngine;

namespace AATKit
{
    public class AATKitConfiguration
    {
        public enum Consent
        {
            WITHHELD
        }

        public bool ShouldReportUsingAlternativeBundleId;
        public Consent SimpleConsent;
        public bool ConsentRequired;
    }

    public static class AATKitBinding
    {
        public enum PlacementSize
        {
            BannerAuto,
            Fullscreen,
            Rewarded
        }

        public enum BannerAlignment
        {
            BottomCenter
        }

        public static bool ScriptLogEnabled;
        static string receiver;
        static readonly Dictionary<string, PlacementSize> placements = new Dictionary<string, PlacementSize>();
        internal static readonly HashSet<string> loaded = new HashSet<string>();
        internal static readonly HashSet<string> inView = new HashSet<string>();

        /// <summary>
        /// The configuration, consent included, is ignored in this stub, unlike the real SDK, which
        /// applies it.
        /// </summary>
        public static void Init(string gameObjectName, AATKitConfiguration configuration)
        {
            receiver = gameObjectName;
            placements.Clear();
            loaded.Clear();
            inView.Clear();
        }

        public static void CreatePlacement(string placementName, PlacementSize size)
        {
            placements[placementName] = size;
        }

        /// <summary>
        /// Empty in this stub, so the alignment is ignored, unlike the real SDK, which positions
        /// the banner.
        /// </summary>
        public static void SetPlacementAlignment(string placementName, BannerAlignment alignment)
        {
        }

        /// <summary>
        /// This stub marks the placement loaded at once and sends OnHaveAd during the call, unlike
        /// the real SDK, which loads ads over the network and reports later.
        /// </summary>
        public static void StartPlacementAutoReload(string placementName)
        {
            loaded.Add(placementName);
            Send("OnHaveAd", placementName);
        }

        public static void AddPlacementToView(string placementName)
        {
            inView.Add(placementName);
            Debug.Log("ads: banner shown");
        }

        public static void RemovePlacementFromView(string placementName)
        {
            inView.Remove(placementName);
            Debug.Log("ads: banner removed");
        }

        public static bool HasAdForPlacement(string placementName)
        {
            return loaded.Contains(placementName);
        }

        public static bool ShowPlacement(string placementName)
        {
            if (!loaded.Contains(placementName))
            {
                Send("OnShowingEmpty", placementName);
                return false;
            }
            Debug.Log("ads: showing " + placementName);
            if (placements[placementName] == PlacementSize.Rewarded)
            {
                Send("OnUserEarnedIncentive", placementName);
            }
            else
            {
                Send("OnPauseForAd", placementName);
                Send("OnResumeAfterAd", placementName);
            }
            return true;
        }

        static void Send(string message, string placementName)
        {
            GameObject target = GameObject.Find(receiver);
            if (target != null)
            {
                target.SendMessage(message, placementName);
            }
        }
    }
}
