/*
 * Holds one game session's HP, score, coins and current and previous GameState, and pushes each
 * change to UIManager and the other managers. Awake keeps the first instance in the static
 * Instance and destroys later copies, loads coins from PlayerPrefs and starts Facebook init, and
 * Update logs one start event once init completes. Play moves from Menu into Tutorial or Playing.
 * HP at zero returns to Menu with a rewarded-video or game-over panel, and pausing freezes
 * Time.timeScale around the Paused state.
 */
using Facebook.Unity;
using UnityEngine;

[RequireComponent(typeof(AnalyticsManager))]
[RequireComponent(typeof(AddApptrManager))]
[RequireComponent(typeof(ShareManager))]
public class GameManager : MonoBehaviour
{
    public bool demoMode = false;

    public static GameManager Instance;
    public int maxHP = 100;
    public GameState currentState;
    GameState prevState;

    internal float currentHP;
    internal int score, coins;
    /// <summary>
    /// Set the first frame Facebook reports initialized, so "Game Start" is logged at most once per
    /// instance.
    /// </summary>
    bool eventSent;
    /// <summary>
    /// Counts deaths that happen while Playing.
    /// </summary>
    internal int interstitialCount = 0;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        currentHP = maxHP;
        coins = PlayerPrefs.GetInt("coins", 0);

        FB.Init(() =>{ FB.ActivateApp(); });
    }

    internal DG.Tweening.Tween pauseTween;
    void Update()
    {
        if (FB.IsInitialized && !eventSent)
        {
            eventSent = true;
            FB.LogAppEvent("Game Start");
        }
    }

    private void Start()
    {
        UIManager.Instance.SetCoinLabels(this.coins);
        UIManager.Instance.SetHighscoreLabels();
    }

    public void Play()
    {
        // Play acts only from Menu, so presses during a run do nothing.
        if (Instance.currentState == GameState.Menu)
        {
            currentHP = maxHP;
            UIManager.Instance.SetHP(currentHP);

            if (TutorialManager.Instance != null)
            {
                TutorialManager.Instance.StartTutorial();
                this.SetCurrentGameState(GameState.Tutorial);
            }
            else
            {
                this.SetCurrentGameState(GameState.Playing);
            }

            UIManager.Instance.Play();
            AnalyticsManager.Instance.GameStarted();
        }
    }

    public void Retry()
    {
        if (Instance.currentState == GameState.Menu)
        {
            score = 0;

            UIManager.Instance.Retry();
            FireworksManager.Instance.Retry();
        }
    }

    internal void SetCurrentGameState(GameState newState)
    {
        // Returning early keeps prevState from being overwritten with the current state, so
        // UnPauseGame still sees the state held before pausing.
        if (newState == currentState)
            return;

        prevState = currentState;
        currentState = newState;
    }

    internal void IncreaseDecreaseScore(int amount)
    {
        // With diffLevel 2 the multiplier is 3, so an amount of 5 adds 15 and -5 removes 15.
        score += (amount * GetMultiplier());

        UIManager.Instance.SetScoreText(score);

        int highScore = PlayerPrefs.GetInt("highscore", 0);

        if (score > highScore)
        {
            highScore = score;
            PlayerPrefs.SetInt("highscore", score);
            UIManager.Instance.SetHighscoreLabels();
        }
    }

    int GetMultiplier()
    {
        return FireworksManager.Instance.diffLevel + 1;
    }

    internal void IncreaseDecreaseHP(float amount)
    {
        currentHP += amount;

        // With maxHP 100, HP 30 and an amount of -50, the result -20 clamps to 0.
        currentHP = Mathf.Clamp(currentHP, 0, maxHP);

        UIManager.Instance.SetHP(currentHP);

        // Game over fires only while Playing, so HP can reach 0 in Tutorial without ending the
        // run; switching to Menu first stops later hits from firing it again.
        if (currentHP < 1 && currentState == GameState.Playing)
        {
            interstitialCount++;

            this.SetCurrentGameState(GameState.Menu);
            
            if (AddApptrManager.Instance.IsRewardedVideoReady())
            {
                UIManager.Instance.ShowRewardedVideoPanel();
            }
            else
            {
                UIManager.Instance.ShowGameOver(true);
            }
        }
    }

    internal void ResetHP()
    {
        currentHP = maxHP;
        UIManager.Instance.SetHP(currentHP);
    }

    internal void IncreaseDecreaseCoins(int amount)
    {
        coins += amount;
        PlayerPrefs.SetInt("coins", coins);
        UIManager.Instance.SetCoinLabels(coins);
    }

    public void PauseGame()
    {
        if (Instance.currentState == GameState.Playing)
        {
            DG.Tweening.DOTween.Kill(pauseTween);
            Time.timeScale = 0;
            Instance.SetCurrentGameState(GameState.Paused);
            UIManager.Instance.ShowPauseMenu();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            PauseGame();
        }
    }

    public void UnPauseGame()
    {
        if (Instance.currentState != GameState.Paused)
        {
            return;
        }
        UIManager.Instance.HidePauseMenu();

        // When prevState is Tutorial the state stays Paused and only time resumes.
        if (prevState != GameState.Tutorial)
        {
            Instance.SetCurrentGameState(GameState.Playing);
        }

        Time.timeScale = 1f;
    }

    internal int GetHighScore()
    {
        return PlayerPrefs.GetInt("highscore", 0);
    }

    internal void BombHit()
    {
        // Subtracting maxHP always clamps HP to 0, ending the run if Playing.
        IncreaseDecreaseHP(-maxHP);
    }
}
