/*
 * Drives the game's screens with DOTween animations: the main menu, the shop drawer, the HUD and
 * HP bars, the pause panel, the game-over screen and the rewarded-video continue panel. The usual
 * loop is ShowMainMenu at Start, then Play hides the menu and shows the HUD. After a run,
 * ShowGameOver or the rewarded-video panel appears, and Retry fades to black, resets the game-over
 * widgets and shows the main menu again. Most transitions first set GameManager's state to
 * Animating and switch to Menu, Tutorial or Playing only when their tweens finish. Retry and
 * ShowRewardedVideoPanel need Menu and ShowGameOver needs Playing, so calls made during an
 * animation return early. Tweens are killed by target or by string id ("ShowShop", "HideShop",
 * "scoreScale") so a newer animation on the same object cancels the older one, along with its
 * callbacks.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager: MonoBehaviour
{
    /// <summary>
    /// Static handle to the single live instance, assigned in Awake.
    /// </summary>
    public static UIManager Instance;

    #region main menu
    [Header("Main Menu")]
    public RectTransform mainMenu;
    public Image logo;
    public Image logo1;
    public Image tapToStartBackground;
    public Text tapToStart;
    public CanvasGroup highscore;
    #endregion

    #region shop
    [Header("Shop")]
    public RectTransform shopContainer;
    #endregion

    #region HUD
    [Header("HUD")]
    public BackgroundParallax currentBackground;
    public RectTransform HUDTopContainer;
    public Text scoreText;
    public Image[] livesImages;
    public Sprite lifeOn;
    public Sprite lifeOff;
    /// <summary>
    /// lifeHPSlider jumps straight to the new HP while lifeDamageSlider trails behind it through
    /// lifeTween, so the gap between the two bars shows the damage just taken.
    /// </summary>
    public Slider lifeHPSlider;
    public Slider lifeDamageSlider;
    public Text currentHPText;
    public Text damageText;
    public Image pauseButton;
    #endregion

    #region gameover
    [Header("GameOver")]
    public Transform gameOverParent;
    public RectTransform continuePanel;
    public Image blackGlow;
    public Text gameOverHeaderText;
    public Text highscoreGameOverText;
    public Image tapToContinueBackdrop;
    public Text tapToContinue;
    public Text newHighScoreText;
    public CanvasGroup highscorePanel;
    public Button continueButton;
    public Button bonusCoinsButton;
    public Text bonusCoinsAmount;
    public Text bonusCoinsText;
#endregion

    #region rewarded video
    [Header("Rewarded video")]
    public RectTransform rewardedVidPanel;
    public CanvasGroup rewardedVideoCircle;
    public RectTransform rewardedVideoCircleRect;
    public RectTransform retryButton;
    public Image rewardedVideoProgressCircle;
    #endregion

    #region pause menu
    [Header("Pause menu")]
    public RectTransform pausePanel;
    public Text tapToContinuePause;
#endregion

    #region others
    [Header("Other")]
    public Text[] coinLabels;
    public Text[] highscoreLabels;
    public Image shopFade;
    public Image fade;
    public RectTransform skylineContainer;
    #endregion

    /// <summary>
    /// The tween currently draining lifeDamageSlider. SetHP kills it before starting a new one, and
    /// it is nulled on completion so a finished tween is never killed.
    /// </summary>
    Tween lifeTween = null;

    /// <summary>
    /// Sums the negative HP changes while the damage text is visible. For example, hits of 10 and
    /// then 15 inside the fade window show "-25". It resets when the fade completes and again on
    /// Retry.
    /// </summary>
    float damageTaken = 0f;
    /// <summary>
    /// Read by ShowHideShop to decide the toggle direction. ShowShop sets it and HideShop clears
    /// it.
    /// </summary>
    bool showingShop = false;

    /// <summary>
    /// The first instance claims Instance and any later copy destroys its GameObject.
    /// GameManager.Instance must already exist here. The state stays Animating until HideShop's
    /// tween completes during the main-menu routine and sets Menu.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
        GameManager.Instance.SetCurrentGameState(GameState.Animating);
    }

    /// <summary>
    /// Both sliders use GameManager.maxHP as their maximum, so the values passed to SetHP share
    /// that scale.
    /// </summary>
    void Start()
    {
        lifeHPSlider.maxValue = GameManager.Instance.maxHP;
        lifeDamageSlider.maxValue = GameManager.Instance.maxHP;
        ShowMainMenu();
        LoadAds();
    }

    internal void SetLogo(Sprite sprite)
    {
        logo1.sprite = sprite;
    }

    /// <summary>
    /// A missing "premium" key reads as 0, so the banner is requested unless the flag was stored as
    /// nonzero.
    /// </summary>
    internal void LoadAds()
    {
        if (PlayerPrefs.GetInt("premium", 0) == 0)
        {
            AddApptrManager.Instance.ShowBanner();
        }
    }

    /// <summary>
    /// Hiding the menu is the whole start of play. HideMainMenuRoutine shows the HUD and sets
    /// Tutorial or Playing.
    /// </summary>
    internal void Play()
    {
        HideMainMenu();
    }

    #region main menu

    void ShowMainMenu()
    {
        StartCoroutine(ShowMainMenuRoutine());
    }

    /// <summary>
    /// Timeline: shuffle the skyline and wait 0.3 s, then fade the cover out and fade tap-to-start
    /// in. The logos pop with OutBack, the second 0.05 s after the first, and the high score fades
    /// in after them. After another 0.4 s, HideShop slides the drawer home, and its completion
    /// callback sets the Menu state that ends this routine's Animating state.
    /// </summary>
    IEnumerator ShowMainMenuRoutine()
    {
        ShopManager.Instance.ShuffleSkyline(currentBackground);
        GameManager.Instance.SetCurrentGameState(GameState.Animating);
        yield return new WaitForSeconds(0.3f);
        fade.DOFade(0f, 0.2f).SetDelay(0.1f);
        tapToStartBackground.DOFade(1f, 1f);
        tapToStart.DOFade(1f, 1f).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            // Loops forever between alpha 0.1 and 1. It stops only when HideMainMenuRoutine kills
            // tweens on tapToStart.
            tapToStart.DOFade(0.1f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        });
        logo.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        logo1.transform.DOScale(1f, 0.2f).SetDelay(0.05f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            highscore.DOFade(1f, 0.2f).SetEase(Ease.Linear);
        });
        yield return new WaitForSeconds(0.4f);
        HideShop();
    }

    void HideMainMenu()
    {
        StartCoroutine(HideMainMenuRoutine());
    }

    /// <summary>
    /// The infinite yoyo tweens on the tap-to-start widgets are killed by target first, or they
    /// would keep fighting the 0.1 s fade-out. The shop's running tween is killed before the drawer
    /// is sent off to y 385.
    /// </summary>
    IEnumerator HideMainMenuRoutine()
    {
        GameManager.Instance.SetCurrentGameState(GameState.Animating);
        SetScoreText(GameManager.Instance.score);
        DOTween.Kill(tapToStart, false);
        DOTween.Kill(tapToStartBackground, false);
        tapToStart.DOFade(0f, 0.1f);
        tapToStartBackground.DOFade(0f, 0.1f);
        logo.transform.DOScale(0f, 0.2f).SetEase(Ease.InBack);
        logo1.transform.DOScale(0f, 0.2f).SetDelay(0.05f).SetEase(Ease.InBack);
        highscore.DOFade(0f, 0.2f).SetEase(Ease.Linear);
        DOTween.Kill(shopContainer, false);
        shopContainer.DOAnchorPosY(385f, 0.25f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.1f);
        currentBackground.FoldOut();
        ShowHUD();
        // A missing "tutorial_done" key reads as 0, so a first run enters the Tutorial state.
        if (PlayerPrefs.GetInt("tutorial_done", 0) == 0)
        {
            GameManager.Instance.SetCurrentGameState(GameState.Tutorial);
        } else
        {
            GameManager.Instance.SetCurrentGameState(GameState.Playing);
        }
    }

    #endregion main menu

    /// <summary>
    /// Every label receives the same string produced by StringUtils from the coin count.
    /// </summary>
    internal void SetCoinLabels(int coins)
    {
        for (int i = 0; i < coinLabels.Length; i++)
        {
            coinLabels[i].text = StringUtils.GetFormattedIntToString(coins);
        }
    }

    /// <summary>
    /// "{0:n0}" adds group separators and drops decimals using the current culture, for example
    /// 12345 becomes "12,345" under en-US.
    /// </summary>
    internal void SetHighscoreLabels()
    {
        for (int i = 0; i < highscoreLabels.Length; i++)
        {
            highscoreLabels[i].text = string.Format("{0:n0}", GameManager.Instance.GetHighScore());
        }
    }

    /// <summary>
    /// The top bar slides to y -100 when AspectRatioCheck reports isIPhoneX, otherwise to 0. The
    /// pause button fades in unless the state at call time is Tutorial.
    /// </summary>
    void ShowHUD()
    {
        if (AspectRatioCheck.Instance.isIPhoneX)
        {
            HUDTopContainer.DOAnchorPosY(-100f, 0.3f).SetEase(Ease.OutBack);
        } else
        {
            HUDTopContainer.DOAnchorPosY(0f, 0.3f).SetEase(Ease.OutBack);

        }
        if (GameManager.Instance.currentState != GameState.Tutorial)
        {
            FadeInPauseButton();
        }
    }

    /// <summary>
    /// OnPlay fires when the tween actually starts, after its 0.25 s delay, so the button becomes
    /// clickable as the fade begins rather than immediately.
    /// </summary>
    internal void FadeInPauseButton()
    {
        pauseButton.DOFade(1f, 0.2f).SetDelay(0.25f).OnPlay(() =>
        {
            pauseButton.GetComponentInParent<Button>().interactable = true;
        });
    }

    /// <summary>
    /// Mirrors ShowHUD: the bar slides up to y 480 and the pause button is disabled once its
    /// delayed fade-out begins.
    /// </summary>
    void HideHUD()
    {
        HUDTopContainer.DOAnchorPosY(480f, 0.3f).SetEase(Ease.InBack);
        pauseButton.DOFade(0f, 0.2f).SetDelay(0.25f).OnPlay(() =>
        {
            pauseButton.GetComponentInParent<Button>().interactable = false;
        });
    }

    /// <summary>
    /// The previous punch is killed by id and the scale reset to one before punching again. Without
    /// this, overlapping punches during rapid score changes would start from an already enlarged
    /// scale.
    /// </summary>
    internal void SetScoreText(int score)
    {
        DOTween.Kill("scoreScale", false);
        scoreText.transform.localScale = Vector3.one;
        scoreText.transform.DOPunchScale(new Vector3(0.2f, 0.2f), 0.2f, 10, 1f).SetEase(Ease.OutCirc).SetId("scoreScale");
        scoreText.text =  string.Format("{0:n0}", score);
    }

    /// <summary>
    /// The current background must be non-null. The old one is deactivated and the new one
    /// activated and stored.
    /// </summary>
    internal void SetParallax(BackgroundParallax parallax)
    {
        currentBackground.gameObject.SetActive(false);
        currentBackground = parallax;
        currentBackground.gameObject.SetActive(true);
    }

    /// <summary>
    /// SetUpdate(true) runs these tweens on unscaled time, so they keep animating while
    /// Time.timeScale is zero. The zero-length fade snaps the alpha to 0 before the 0.2 s fade-in,
    /// and the 1.5 s yoyo loop starts after it.
    /// </summary>
    internal void ShowPauseMenu()
    {
        pausePanel.gameObject.SetActive(true);
        DOTween.Kill(tapToContinuePause, false);
        tapToContinuePause.DOFade(0f, 0f);
        tapToContinuePause.DOFade(1f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            tapToContinuePause.DOFade(0f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true).timeScale = 1f;
        }).timeScale = 1f;
    }

    internal void HidePauseMenu()
    {
        pausePanel.gameObject.SetActive(false);
    }


    #region lives

    /// <summary>
    /// Damage is measured against the front slider before clamping. For example, slider 80 and hp
    /// 65 give -15, shown as "-15". The text snaps to full alpha and fades over 0.25 s after 0.5 s.
    /// A further hit inside that window kills the fade without completing it, so damageTaken keeps
    /// accumulating. Overkill counts in full: slider 10 and hp -20 show "-30" while the label reads
    /// "HP 0". Healing skips the damage text.
    /// </summary>
    internal void SetHP(float hp)
    {
        float damage = hp - lifeHPSlider.value;
        if (damage < 0f)
        {
            damageTaken += damage;
            damageText.text = damageTaken.ToString("F0");
            DOTween.Kill(damageText, false);
            damageText.DOFade(1f, 0f);
            damageText.DOFade(0f, 0.25f).SetDelay(0.5f).OnComplete(() =>
            {
                damageTaken = 0f;
            });
        }
        if (hp < 0f)
        {
            hp = 0f;
        }
        currentHPText.text = "HP " + hp.ToString("F0");
            lifeHPSlider.value = hp;
        // Killing the old trailing tween makes the back bar head for the newest value, starting
        // from wherever it currently sits, after 0.25 s and over 0.5 s.
        if (lifeTween != null)
        {
            lifeTween.Kill();
        }
        lifeTween = DOTween.To(() => lifeDamageSlider.value, x => lifeDamageSlider.value = x, hp, 0.5f).SetDelay(0.25f).SetEase(Ease.InOutExpo).OnComplete(() =>
        {
            lifeTween = null;
        });
    }



    #endregion

    #region shop

    public void ShowHideShop()
    {
        if (showingShop)
        {
            HideShop();
        }
        else
        {
            ShowShop();
        }
    }

    /// <summary>
    /// The selection and buy buttons are refreshed before the drawer opens. The HideShop tween is
    /// killed by id so its completion callback, which sets Menu and reorders the list, cannot fire
    /// partway through the opening. The drawer target is -1765 when isIPhoneX is set, otherwise
    /// -1470.
    /// </summary>
    public void ShowShop()
    {
        ShopManager.Instance.UpdateSelected();
        SetBuyButton();
        showingShop = true;
        shopFade.gameObject.SetActive(true);
        shopFade.DOFade(0.5f, 0.2f);
        DOTween.Kill("HideShop", false);
        if (AspectRatioCheck.Instance.isIPhoneX)
        {
            shopContainer.DOAnchorPosY(-1765f, 0.5f).SetEase(Ease.InOutExpo).SetId("ShowShop");
        } else
        {
            shopContainer.DOAnchorPosY(-1470f, 0.5f).SetEase(Ease.InOutExpo).SetId("ShowShop");
        }
    }

    /// <summary>
    /// One price from ShopManager applies to every item, and only locked items are touched. For
    /// example, 250 coins against a price of 300 dims every locked item to 40%-alpha black and
    /// disables it. At 300 or more coins they all get full colours and become clickable.
    /// </summary>
    public void SetBuyButton()
    {
        if (GameManager.Instance.coins >= ShopManager.Instance.price)
        {
            for (int i = 0; i < ShopManager.Instance.skylineShopItems.Count; i++)
            {
                ShopItem item = ShopManager.Instance.skylineShopItems[i];
                if (item.isLocked)
                {
                    item.buyButton.image.color = new Color(0.07450981f, 0.01176471f, 0.482353f, 1f);
                    item.priceText.color = new Color(0.9882354f, 0.9333334f, 0.1294118f, 1f);
                    item.priceCoinImage.color = new Color(0.9882354f, 0.9333334f, 0.1294118f, 1f);
                    item.buyButton.interactable = true;
                }
            }
        }
        else
        {
            for (int i = 0; i < ShopManager.Instance.skylineShopItems.Count; i++)
            {
                ShopItem item = ShopManager.Instance.skylineShopItems[i];
                if (item.isLocked)
                {
                    item.buyButton.image.color = new Color(0f, 0f, 0f, 0.4f);
                    item.priceText.color = new Color(0f, 0f, 0f, 0.4f);
                    item.priceCoinImage.color = new Color(0f, 0f, 0f, 0.4f);
                    item.buyButton.interactable = false;
                }
            }
        }
    }

    /// <summary>
    /// The ShowShop tween is killed by id so it cannot pull the drawer back down. Completion sets
    /// the Menu state and rebuilds the skyline list. The main-menu routine relies on this callback
    /// to leave Animating.
    /// </summary>
    public void HideShop()
    {
        showingShop = false;
        shopFade.DOFade(0f, 0.2f).OnComplete(() =>
        {
            shopFade.gameObject.SetActive(false);
        });
        DOTween.Kill("ShowShop", false);
        shopContainer.DOAnchorPosY(0f, 0.33f).SetEase(Ease.InOutBack).SetId("HideShop").OnComplete(() =>
        {
            GameManager.Instance.SetCurrentGameState(GameState.Menu);
            ShopManager.Instance.ReorderSkylineItems();
            ShopManager.Instance.UpdateSkylineScrollList();
            ShopManager.Instance.UpdateSelected();
        });
    }

    #endregion

    #region gameover

    /// <summary>
    /// Returns early unless the state is Playing, or overrideState is set, which the rewarded-video
    /// timeout passes because the state is Animating then. The score text is reparented with
    /// worldPositionStays so it stays visually in place before moving to y 350 and growing to size
    /// 200. Timeline: glow at 0.35 s, score at 0.9 s, the rest at 1.13 s. When the highscore panel
    /// fade ends, the state becomes Menu and Continue is enabled, which Retry and
    /// ShowRewardedVideoPanel require.
    /// </summary>
    public void ShowGameOver(bool overrideState)
    {
        if (GameManager.Instance.currentState != GameState.Playing && !overrideState)
        {
            return;
        }
        scoreText.transform.SetParent(gameOverParent, true);
        HideHUD();
        bonusCoinsButton.gameObject.SetActive(false);
        continueButton.interactable = false;
        GameManager.Instance.SetCurrentGameState(GameState.Animating);
        continuePanel.gameObject.SetActive(true);
        scoreText.GetComponent<RectTransform>().DOAnchorPosY(350, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack);
        DOTween.To(() => scoreText.fontSize, x => scoreText.fontSize = x, 200, 0.25f).SetDelay(0.9f).SetEase(Ease.OutExpo);
        gameOverHeaderText.DOFade(1f, 0.25f).SetDelay(1.13f);

        // Zero-duration tweens snap positions instantly, here and for the glow below.
        highscorePanel.GetComponent<RectTransform>().DOAnchorPosY(133f, 0);
        string score = string.Format("{0:n0}", GameManager.Instance.GetHighScore());
        highscoreGameOverText.text = score;
        tapToContinueBackdrop.DOFade(1f, 0.2f).SetDelay(1.13f);
        tapToContinue.DOFade(1f, 0.2f).SetDelay(1.13f).OnComplete(() =>
        {
            tapToContinue.DOFade(0f, 1f).SetLoops(-1, LoopType.Yoyo);
        });
        blackGlow.DOFade(1f, 0.25f).SetDelay(0.35f).SetEase(Ease.Linear);
        blackGlow.GetComponent<RectTransform>().DOScale(1f, 0.25f).SetDelay(0.35f).SetEase(Ease.InCirc);
        blackGlow.GetComponent<RectTransform>().DOAnchorPosY(251, 0f);
        highscorePanel.DOFade(1f, 0.25f).SetDelay(1.13f).SetEase(Ease.Linear).OnComplete(() =>
        {
            GameManager.Instance.SetCurrentGameState(GameState.Menu);
            continueButton.interactable = true;
        });

        AnalyticsManager.Instance.GameFinished();

        // The shown amount matches the 100 coins granted in OnRewardedSuccessCoins.
        bonusCoinsAmount.text = "100";
        bonusCoinsButton.gameObject.SetActive(true);
        bonusCoinsText.DOFade(1f, 0.3f).SetDelay(1.13f).SetEase(Ease.Linear);
        bonusCoinsButton.transform.DOScale(1, 0.3f).SetDelay(0.9f).SetEase(Ease.OutBack);
        // In the editor, or when no rewarded video is ready, the button is greyed out and disabled
        // but still shown.
        if (!AddApptrManager.Instance.IsRewardedVideoReady() || Application.isEditor)
        {
            bonusCoinsButton.image.color = Color.grey;
            bonusCoinsButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
            bonusCoinsButton.transform.GetChild(1).GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
            bonusCoinsButton.interactable = false;
        }
        else
        {
            bonusCoinsButton.image.color = new Color(0.4f, 0.9686275f, 0.9843138f, 1);
            bonusCoinsButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0.07450981f, 0.01176471f, 0.482353f, 1f);
            bonusCoinsButton.transform.GetChild(1).GetComponent<Image>().color = new Color(0.07450981f, 0.01176471f, 0.482353f, 1f);
            bonusCoinsButton.interactable = true;
        }
    }

    /// <summary>
    /// Only runs from Menu, after the game-over animation has finished. Everything is reset inside
    /// the callback, behind the fully opaque fade.
    /// </summary>
    internal void Retry()
    {
        if (GameManager.Instance.currentState != GameState.Menu)
        {
            return;
        }
        GameManager.Instance.SetCurrentGameState(GameState.Animating);
        blackGlow.DOFade(0f, 0.25f).SetEase(Ease.Linear);
        fade.DOFade(1f, 0.25f).OnComplete(() =>
        {
            // The counter goes back to 0 once it exceeds 1, whether or not an interstitial is
            // shown for a premium player.
            if (GameManager.Instance.interstitialCount > 1)
            {
                if (PlayerPrefs.GetInt("premium", 0) == 0)
                {
                    AddApptrManager.Instance.ShowInterstitial();
                }
                GameManager.Instance.interstitialCount = 0;
            }
            DOTween.Kill(tapToContinue, false);
            DOTween.Kill(tapToContinueBackdrop, false);
            gameOverHeaderText.DOFade(0f, 0f);
            tapToContinueBackdrop.DOFade(0f, 0f);
            tapToContinue.DOFade(0f, 0f);
            highscorePanel.DOFade(0f, 0f);
            continueButton.interactable = false;
            newHighScoreText.DOFade(0f, 0.001f);
        
            continuePanel.gameObject.SetActive(false);
            bonusCoinsButton.gameObject.SetActive(false);
            bonusCoinsText.DOFade(0f, 0.001f);
            // Scaled to zero so the next ShowGameOver's DOScale to 1 pops it in again.
            bonusCoinsButton.transform.localScale = new Vector3(0f, 0f, 1);
            // The score text returns to the HUD at (0, 70) with size 100, which are the values
            // ShowGameOver animates from.
            scoreText.transform.SetParent(HUDTopContainer, true);
            scoreText.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 70);
            scoreText.fontSize = 100;
            GameManager.Instance.SetCurrentGameState(GameState.Playing);
            FireworksManager.Instance.ClearAllFireworks();
            currentBackground.RevertToDefault(true);
            ShowMainMenu();
            damageTaken = 0f;
        });
    }

    /// <summary>
    /// Only runs from Menu. The circle drains over 10 s after a 0.76 s delay, and the retry button
    /// scales in after 3 s. If the circle empties, the panel hides and the game-over screen is
    /// forced with overrideState, because the state is still Animating.
    /// </summary>
    public void ShowRewardedVideoPanel()
    {
        if (GameManager.Instance.currentState != GameState.Menu)
        {
            return;
        }
        GameManager.Instance.SetCurrentGameState(GameState.Animating);
        rewardedVidPanel.gameObject.SetActive(true);
        rewardedVideoCircle.interactable = true;
        retryButton.GetComponent<Button>().interactable = true;
        // A zero-duration tween snaps the button to zero scale so it starts hidden.
        retryButton.DOScale(0f, 0f);
        rewardedVideoCircleRect.DOAnchorPosY(300, 0.2f).SetEase(Ease.OutBack);
        rewardedVideoCircle.DOFade(1f, 0.15f).SetEase(Ease.Linear);
        rewardedVideoProgressCircle.fillAmount = 1f;
        rewardedVideoProgressCircle.DOFillAmount(0f, 10f).SetDelay(0.76f).SetEase(Ease.Linear).OnComplete(()=>
        {
            HideRewardedVideoPanel(false);
            ShowGameOver(true);
        });
        retryButton.DOScale(1f, 0.2f).SetDelay(3f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Killing the progress-circle tween by target stops its OnComplete, so a closed panel never
    /// triggers the game-over fallback. The instant path uses near-zero durations rather than
    /// assigning values, so the same completion callback still deactivates the panel.
    /// </summary>
    public void HideRewardedVideoPanel(bool instant = false)
    {
        rewardedVideoCircle.interactable = false;
        retryButton.GetComponent<Button>().interactable = false;
        DOTween.Kill(rewardedVideoProgressCircle, false);
        if (instant)
        {
            rewardedVideoCircleRect.DOAnchorPosY(380, 0.0001f).SetEase(Ease.OutSine);
            rewardedVideoCircle.DOFade(0f, 0.0001f).SetEase(Ease.Linear);
            retryButton.DOScale(0, 0.0001f).SetEase(Ease.InBack).OnComplete(() =>
            {
                rewardedVidPanel.gameObject.SetActive(false);
            });
        } else
        {
            rewardedVideoCircleRect.DOAnchorPosY(380, 0.2f).SetEase(Ease.OutSine);
            rewardedVideoCircle.DOFade(0f, 0.1f).SetEase(Ease.Linear);
            retryButton.DOScale(0, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
            {
                rewardedVidPanel.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// OnRewardedSuccess is passed as the success callback for the continue flow.
    /// </summary>
    public void ShowRewardedVideoForRetry()
    {
        AddApptrManager.Instance.ShowRewardedVideo(OnRewardedSuccess, null);        
    }

    public void ShowRewardedVideoForCoins()
    {
        AddApptrManager.Instance.ShowRewardedVideo(OnRewardedSuccessCoins, null);
    }

    /// <summary>
    /// Grants the coins, then gives the button the same grey, disabled look used when no video is
    /// ready. This stops a second claim until ShowGameOver styles the button again.
    /// </summary>
    private void OnRewardedSuccessCoins()
    {
        GameManager.Instance.IncreaseDecreaseCoins(100);
        bonusCoinsButton.image.color = Color.grey;
        bonusCoinsButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
        bonusCoinsButton.transform.GetChild(1).GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
        bonusCoinsButton.interactable = false;
    }

    /// <summary>
    /// Continues the current run: hides the panel through the animated path, clears the fireworks,
    /// restores HP and returns to Playing.
    /// </summary>
    private void OnRewardedSuccess()
    {
        HideRewardedVideoPanel();
        FireworksManager.Instance.ClearAllFireworks();
        GameManager.Instance.ResetHP();
        GameManager.Instance.SetCurrentGameState(GameState.Playing);
    }

    #endregion

    /// <summary>
    /// A 0.06 s shake with strength 10 and vibrato 10. Completion snaps the container back to the
    /// origin, which is treated as its rest position.
    /// </summary>
    internal void ShakeSkyline()
    {
        skylineContainer.DOShakeAnchorPos(0.06f, 10f, 10).OnComplete(() =>
        {
            skylineContainer.anchoredPosition = Vector3.zero;
        });
    }

    /// <summary>
    /// Passes the request to whichever background is currently active.
    /// </summary>
    internal void LightUpSkyline()
    {
        currentBackground.LightUpOverlay();
    }
}
