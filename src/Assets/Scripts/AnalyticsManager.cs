/*
 * Singleton that initializes GameAnalytics and reports the run's events. When a game begins it
 * sends a progression start plus a design event naming the selected skyline. When a game ends it
 * sends a failed progression plus the match's highest difficulty.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager Instance;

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
        GameAnalytics.Initialize();
    }

    public void GameStarted()
    {
        Debug.Log("gameAnalytic game Started");
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Game Started");
        GameAnalytics.NewDesignEvent("Skyline:" + ShopManager.Instance.GetSelectedSkyline(), 1);
    }

    public void GameFinished()
    {
        Debug.Log("gameAnalytic game Finished " + FireworksManager.Instance.diffLevel + " " + FireworksManager.Instance.matchHighestDiffLevel);
        // Every finished game is reported as Fail, labelled by the current difficulty, e.g.
        // "Level3".
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "Level" + FireworksManager.Instance.diffLevel);
        GameAnalytics.NewDesignEvent("HighestMatchDiff:" + FireworksManager.Instance.matchHighestDiffLevel.ToString(), 1);
    }
}
