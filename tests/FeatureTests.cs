/*
 * Plays the game through the GameTest helpers, one test per feature. Each test starts the game on
 * its own prefs file with seed 3. It then drives the game with text commands such as play, tap,
 * swipe, wait, retry and shop. Finally it checks the shown labels, the GameManager state, the
 * saved PlayerPrefs, the captured console log and AATKitBinding's loaded and inView sets. Where no
 * command can set up a case, a test reaches into the scene instead, for example by spawning a bomb
 * directly or by removing a placement name from the loaded set so that no ad is ready.
 */
using System.Collections.Generic;
using System.Linq;
using AATKit;
using Facebook.Unity;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// One test for each thing the game does, played as the host plays it.
public class FeatureTests : GameTest
{
    [Fact]
    public void StartShowsTheMenuWithSavedHighscoreCoinsAndBanner()
    {
        // Prefs are space-separated key=value pairs. With tutorial_done=1 the tutorial is skipped,
        // so the game opens in the menu.
        Start("tutorial_done=1 highscore=1500 coins=2500");
        string show = Show();
        Assert.Contains("tapToStart: TAP TO START", show);
        // The highscore gets a thousands separator (1500 gives 1,500), while coins are shortened
        // (2500 gives 2.5K) by the rule that CoinLabelsAreShortenedByRange pins down.
        Assert.Contains("highscoreLabel: 1,500", show);
        Assert.Contains("coins: 2.5K", show);
        Assert.Equal(1f, Scene.ui.logo.transform.localScale.x);
        Assert.Equal(GameState.Menu, Manager.currentState);
        // Nothing in these prefs sets premium, so starting up adds the banner placement to the
        // view.
        Assert.True(AATKitBinding.inView.Contains("BannerPlacement"));
    }

    [Fact]
    public void TutorialRunsOnTheFirstPlayAndIsSavedAsDone()
    {
        // Empty prefs leave tutorial_done unset, so the first play enters the tutorial instead of
        // the game.
        Start("");
        Run("play", "wait 3");
        Assert.Equal(GameState.Tutorial, Manager.currentState);
        Assert.True(Time.timeScale < 0.5f);
        // The tutorial is walked through in step order: tap a normal firework, read the warning
        // about red, tap a coin, then swipe. Each wait lets the next step's firework and text
        // appear.
        Tap(Await(f => f.type == FireworkType.Normal));
        Run("wait 3");
        Assert.Contains("DON'T TAP /  RED!", Show());
        Tap(Await(f => f.type == FireworkType.Coin));
        // The tutorial coin pays the same 10 coins as one in play, counted here from zero.
        Assert.Equal(10, Manager.coins);
        Run("wait 3");
        string y = At(Await(f => f.type == FireworkType.Normal).transform.position.y);
        // The swipe runs from x -4 to x 4 at the height of a normal firework in flight, so it
        // crosses that firework. At prints the height in invariant culture, so the command parses
        // on any locale.
        Run("swipe -4 " + y + " 4 " + y, "wait 1");
        Assert.Equal(GameState.Playing, Manager.currentState);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial_done"));
        // Finishing saves tutorial_done as 1, so later starts skip the tutorial, and the
        // TutorialManager singleton is gone.
        Assert.True(TutorialManager.Instance == null);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AFireworkTappedAtItsTopScoresPerfectWithLabelSoundAndHaptic()
    {
        Start("tutorial_done=1");
        Run("play");
        // TapTop waits for a normal firework whose vertical speed is below 0.8 either way, which
        // means it is near the top of its arc.
        TapTop(FireworkType.Normal);
        Assert.Equal(100, Manager.score);
        Assert.Contains("+100 /  PERFECT!", Show());
        Assert.Contains("scoreText: 100", Show());
        // The sound and the haptic are both read from the captured console log.
        Assert.Contains("sound: firework_", Log);
        Assert.Contains("haptic: LightImpact", Log);

        // While every pooled source still plays, a new one joins the pool and is used again.
        AudioSource[] pool = SoundManager.Instance.GetComponents<AudioSource>();
        foreach (AudioSource busy in pool)
        {
            busy.clip = new AudioClip { length = 60f };
            busy.Play();
        }
        for (int i = 0; i < 2; i++)
        {
            Run("wait 1");
            SoundManager.Instance.PlaySFX("firework_1", false);
        }
        // The 60-second clips keep the original sources busy through both waits. Only one extra
        // source is expected, which shows that the second call found the source added by the first
        // call free and did not add another.
        Assert.Equal(pool.Length + 1, SoundManager.Instance.GetComponents<AudioSource>().Length);
    }

    [Fact]
    public void CoinFireworksGiveTenSavedCoins()
    {
        Start("tutorial_done=1 coins=1195");
        Run("play", "wait 1");
        // The pattern is spawned with an explicit list of two coins, so a coin is sure to be in
        // flight. Waiting for y above 0 taps one only after it has risen past the centre.
        Scene.fireworks.SpawnFireWorkPattern(FireworkPattern.Horizontal, new List<FireworkType> { FireworkType.Coin, FireworkType.Coin });
        Tap(Await(f => f.type == FireworkType.Coin && f.transform.position.y > 0f));
        // The new total, 1195 + 10 = 1205, is saved at once. Its label keeps one decimal, giving
        // 1.2K.
        Assert.Equal(1205, PlayerPrefs.GetInt("coins"));
        Assert.Contains("coins: 1.2K", Show());
        Assert.Contains("+10  /  COINS", Show());
    }

    [Fact]
    public void AFallenFireworkCostsAThirdOfTheHpAndABombEndsTheGame()
    {
        Start("tutorial_done=1");
        Run("play");
        // Nobody taps, so the first HP loss comes from a firework leaving play untouched. One
        // third of 100 taken away leaves 66.67.
        Until(() => Manager.currentHP < 100f);
        Assert.Equal(66.67f, Manager.currentHP, 2);
        Assert.Equal(66.67f, Scene.ui.lifeHPSlider.value, 2);
        // The HP text rounds 66.67 to 67. The damage text, which appears a moment later, shows 33.
        Assert.Contains("currentHPText: HP 67", Show());
        Run("wait 0.1");
        Assert.Contains("damageText: -33", Show());
        Bomb();
        Assert.Equal(0f, Manager.currentHP);
        // A tapped bomb takes all HP at once. The state is only checked as not Playing, because
        // with an ad ready the continue panel comes before game over.
        Assert.NotEqual(GameState.Playing, Manager.currentState);
    }

    [Fact]
    public void EnoughPerfectHitsRaiseTheLevelAndTooFewLowerIt()
    {
        Start("tutorial_done=1", "--demo");
        // Level 1 gets an unreachable threshold of 1000 perfect hits. Once the demo's perfect hits
        // lift the game from level 0 to 1, the level can only fall back.
        Scene.fireworks.levels[1].perfectThreshold = 1000;
        Run("play");
        Until(() => Scene.fireworks.diffLevel == 1);
        // A newly reached level is saved as highestDiffLevel right away.
        Assert.Equal(1, PlayerPrefs.GetInt("highestDiffLevel"));
        // The level is still 1 after 29 more seconds and back at 0 within the next 2. This shows
        // the hits are judged over a span of about 30 seconds from reaching the level.
        Run("wait 29");
        Assert.Equal(1, Scene.fireworks.diffLevel);
        Until(() => Scene.fireworks.diffLevel == 0, 2f);
    }

    [Fact]
    public void HighscoreIsSavedAndShownOnGameOverAndInTheMenu()
    {
        Start("tutorial_done=1 highscore=50");
        Run("play");
        TapTop(FireworkType.Normal);
        // The highscore is saved as soon as the score passes the old 50, before the game ends.
        Assert.Equal(100, PlayerPrefs.GetInt("highscore"));
        GameOver();
        Assert.Contains("highscoreGameOverText: 100", Show());
        Run("retry", "wait 2");
        Assert.Contains("highscoreLabel: 100", Show());
    }

    [Fact]
    public void GameOverCountsDownTheContinuePanelWhenAnAdIsReadyElseShowsAtOnce()
    {
        Start("tutorial_done=1");
        Run("play");
        // StartPlacementAutoReload marked the rewarded placement loaded, so an ad is ready and the
        // continue panel opens instead of game over.
        Bomb();
        Assert.True(Scene.ui.rewardedVidPanel.gameObject.activeSelf);
        Run("wait 5");
        // After 5 seconds the circle is between 0.4 and 0.7 full, which fits a countdown near 10
        // seconds. The 13 seconds waited in all run past its end.
        Assert.InRange(Scene.ui.rewardedVideoProgressCircle.fillAmount, 0.4f, 0.7f);
        Assert.DoesNotContain("GAME OVER", Show());
        Run("wait 8");
        Assert.False(Scene.ui.rewardedVidPanel.gameObject.activeSelf);
        Assert.Contains("gameOverHeaderText: GAME OVER", Show());
        Assert.True(Scene.ui.bonusCoinsButton.interactable);

        Run("retry", "wait 2", "play");
        // Removing the name from AATKitBinding.loaded leaves no rewarded ad ready for this second
        // game over.
        AATKitBinding.loaded.Remove("RewardedVideoPlacement");
        Bomb();
        Run("wait 2");
        Assert.False(Scene.ui.rewardedVidPanel.gameObject.activeSelf);
        Assert.Contains("gameOverHeaderText: GAME OVER", Show());
        // Without a ready ad, the bonus-coins button is not usable.
        Assert.False(Scene.ui.bonusCoinsButton.interactable);
    }

    [Fact]
    public void ContinueByRewardedVideoRestoresHpClearsFireworksAndPlaysOn()
    {
        Start("tutorial_done=1");
        Run("play");
        Bomb();
        // The fireworks in flight at the moment of death are captured, so the test can check that
        // continuing removes every one of them.
        List<Firework> inFlight = Scene.fireworks.fireworkPool.activePool.Select(o => o.GetComponent<Firework>()).ToList();
        Run("continue");
        Assert.Equal(100f, Manager.currentHP);
        Assert.Equal(GameState.Playing, Manager.currentState);
        Assert.All(inFlight, f => Assert.True(f.removed));
        Assert.Contains("currentHPText: HP 100", Show());
        // Waiting for a firework outside that list shows that spawning resumes after the continue.
        Await(f => !inFlight.Contains(f));

        AATKitBinding.loaded.Remove("RewardedVideoPlacement");
        bool failed = false;
        // With the rewarded placement unloaded, the failure callback runs. The success callback
        // passed here is null.
        AddApptrManager.Instance.ShowRewardedVideo(null, () => failed = true);
        Assert.True(failed);
    }

    [Fact]
    public void BonusGivesOneHundredCoinsOnce()
    {
        Start("tutorial_done=1 coins=5");
        Run("play");
        GameOver();
        Run("bonus");
        Assert.Equal(105, PlayerPrefs.GetInt("coins"));
        // Run returns the command's output, and "not there" means the bonus button can no longer
        // be pressed, so a second press grants nothing.
        Assert.Contains("not there", Run("bonus"));
        Assert.Equal(105, Manager.coins);
    }

    [Fact]
    public void RetryReturnsToTheMenuResetAndShowsAnInterstitialEverySecondGameOver()
    {
        Start("tutorial_done=1", "--demo");
        Run("play", "wait 15");
        // Demo mode plays 15 seconds on its own, so the score and the level both need resetting on
        // retry.
        Assert.True(Manager.score > 0 && Scene.fireworks.diffLevel > 0);
        GameOver();
        Run("retry", "wait 2");
        Assert.Equal(GameState.Menu, Manager.currentState);
        Assert.Contains("tapToStart: TAP TO START", Show());
        Assert.Equal(0, Manager.score);
        Assert.Equal(0, Scene.fireworks.diffLevel);
        // The first retry shows no fullscreen ad, while the second retry logs one, so
        // interstitials come on every second game over.
        Assert.DoesNotContain("showing FullscreenPlacement", Log);
        Run("play", "wait 1");
        GameOver();
        Run("retry", "wait 2");
        Assert.Contains("ads: showing FullscreenPlacement", Log);
    }

    [Fact]
    public void PauseFreezesTheGameUntilResumedAlsoWhenTheAppGoesToTheBackground()
    {
        Start("tutorial_done=1");
        Run("play", "wait 1");
        // Any firework in flight serves to check motion. Its height must stay the same over 2
        // paused seconds and change after resume.
        Firework flying = Await(f => true);
        Run("pause");
        Assert.Equal(GameState.Paused, Manager.currentState);
        float y = flying.transform.position.y;
        Run("wait 2");
        Assert.Equal(y, flying.transform.position.y);
        Assert.Contains("tapToContinuePause: TAP TO CONTINUE", Show());
        Run("resume", "wait 0.5");
        Assert.Equal(GameState.Playing, Manager.currentState);
        Assert.NotEqual(y, flying.transform.position.y);
        // Sending the app to the background pauses it just as the button does, with the time scale
        // set to 0.
        Run("background");
        Assert.Equal(GameState.Paused, Manager.currentState);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void ShopBrowsesSkylinesAndAChosenUnlockedOneIsUsedAndRemembered()
    {
        // skyline_1=1 unlocks PARIS. NEW YORK needs no pref, since a fresh start shows it.
        Start("tutorial_done=1 skyline_1=1");
        Run("shop", "wait 1", "next");
        Assert.Contains("selectedLabel: PARIS", Show());
        Assert.Equal("PARIS", Scene.ui.currentBackground.name);
        Assert.Equal("PARIS logo", Scene.ui.logo1.sprite.name);
        // Choosing a skyline also replaces the firework colours with that skyline's list.
        Assert.Equal(Scene.shop.skylines[1].fireworkColors, ColorManager.Instance.colors);
        Run("next");
        // Moving on to a locked skyline shows LOCKED. As the restart below shows, it does not
        // replace the chosen PARIS.
        Assert.Contains("selectedLabel: LOCKED", Show());
        Run("shop", "wait 1");
        Assert.DoesNotContain("selectedLabel", Show());
        // Start(null) unloads and restarts on the prefs the game saved, so PARIS returning shows
        // that the choice was saved.
        Start(null);
        Assert.Equal("PARIS", Scene.ui.currentBackground.name);
    }

    [Fact]
    public void BuyingUnlocksARandomLockedSkylineRaisesThePriceAndGreysTheButton()
    {
        Start("tutorial_done=1 coins=600");
        Run("shop", "wait 1", "next", "buy");
        // The first skyline bought costs 200, taking the coins from 600 to 400.
        Assert.Equal(400, Manager.coins);
        // The bought skyline is picked at random from the locked ones, so the test reads which of
        // PARIS and TOKYO is now unlocked.
        string bought = Scene.shop.skylines[1].isLocked ? "TOKYO" : "PARIS";
        Assert.Contains("selectedLabel: " + bought, Show());
        // The next price, 500, is more than the 400 coins left.
        Assert.Equal(500, Scene.shop.price);
        Run("next");
        Assert.Contains("priceText: 500", Show());
        // With too few coins the buy button is not there. A direct BuyRandomItem spends nothing,
        // yet CheckIfRandomCanBeBought still returns true while a locked skyline remains.
        Assert.Contains("not there", Run("buy"));
        Scene.shop.BuyRandomItem();
        Assert.Equal(400, Manager.coins);
        Assert.True(Scene.shop.CheckIfRandomCanBeBought());
    }

    [Fact]
    public void ShufflePicksAnotherUnlockedSkylineEachTimeTheMenuShows()
    {
        Start("tutorial_done=1 skyline_1=1 skyline_2=1");
        Run("shop", "wait 1", "shuffle");
        // Shuffle replaces a fixed choice: from then on, each return to the menu shows a different
        // unlocked skyline.
        Assert.Contains("selectButtonText: SHUFFLE", Show());
        Run("shop", "wait 1");
        string before = Scene.ui.currentBackground.name;
        Run("play", "wait 1");
        GameOver();
        Run("retry", "wait 2");
        // With three skylines unlocked, the one shown after retry differs from the one shown
        // before play and is one of the three.
        Assert.NotEqual(before, Scene.ui.currentBackground.name);
        Assert.Contains(Scene.ui.currentBackground.name, new[] { "NEW YORK", "PARIS", "TOKYO" });

        // PARIS's buy button, beside the centred NEW YORK, buys TOKYO, which takes NEW YORK's place in the list.
        Start("tutorial_done=1 coins=1000");
        Run("shop", "wait 1");
        Scene.shop.skylineShopItems[1].Buy();
        Run("wait 1", "shuffle", "shop", "wait 1", "play", "wait 1");
        GameOver();
        Run("retry", "wait 2");
        // The logo is checked along with the background, because the purchase reordered the
        // skyline list.
        Assert.Equal("NEW YORK", Scene.ui.currentBackground.name);
        Assert.Equal("NEW YORK logo", Scene.ui.logo1.sprite.name);
    }

    [Fact]
    public void FireworksPanelBuysAndAChosenFireworkSetsTheColour()
    {
        Start("tutorial_done=1 coins=1000");
        // The panel command switches the shop from skylines to fireworks while keeping the same
        // next, prev and buy commands.
        Run("shop", "wait 1", "panel");
        Assert.Contains("selectSkylineFirework: SELECT FIREWORKS", Show());
        Run("next");
        Assert.Contains("selectedLabel: LOCKED", Show());
        Run("buy");
        // Here buy unlocks the firework on show, saved as firework_1, not a random locked one.
        Assert.Equal(1, PlayerPrefs.GetInt("firework_1"));
        // A chosen firework replaces the colour list with its single colour. Going back to the
        // first firework gives white.
        Assert.Equal(new List<Color> { Scene.shop.fireworks[1].fireworkColor }, ColorManager.Instance.colors);
        Run("prev");
        Assert.Equal(new List<Color> { Color.white }, ColorManager.Instance.colors);
    }

    [Fact]
    public void NoAdsIsUnpaidUnlessTheStoreTookThePaymentThenHidesBannerAndButtonAndIsRestored()
    {
        Start("tutorial_done=1");
        // GameTest's constructor calls UnityPurchasing.Pay(null), so this first purchase is
        // declined and premium stays 0.
        Run("shop", "wait 1", "noads");
        Assert.Contains("Failed to buy IAP PaymentDeclined", Log);
        Assert.Equal(0, PlayerPrefs.GetInt("premium"));
        // Paying for the no-ads product first lets the next noads purchase complete.
        UnityPurchasing.Pay(SceneBuilder.NoAdsProduct);
        Run("noads");
        Assert.Equal(1, PlayerPrefs.GetInt("premium"));
        Assert.False(Scene.iap.noAdsButton.activeSelf);
        Assert.False(AATKitBinding.inView.Contains("BannerPlacement"));
        // A restart on the same prefs keeps premium and does not add the banner at start.
        Start("tutorial_done=1");
        Assert.Equal(1, PlayerPrefs.GetInt("premium"));
        Assert.False(AATKitBinding.inView.Contains("BannerPlacement"));
    }

    [Fact]
    public void AnalyticsGetTheGameStartedWithSkylineAndFinishedWithLevels()
    {
        Start("tutorial_done=1");
        // Events are recorded as strings in order and the lists are compared whole, so any extra
        // or reordered event fails the test.
        Assert.Equal(new[] { "activate app", "Game Start" }, FB.events);
        Run("play");
        GameOver();
        // Game start sends a progression event and the chosen skyline. Game over sends the failed
        // level and the highest difficulty reached, 0 here since the game ended at once.
        Assert.Equal(new[] { "progression Start Game Started", "design Skyline:NEW YORK 1", "progression Fail Level0", "design HighestMatchDiff:0 1" }, GameAnalytics.events);
    }

    [Fact]
    public void TallScreensAndTabletsAdjustCameraCanvasAndHud()
    {
        // A 1125x2436 screen, about 2.17:1, widens the view to orthographic size 11.5. Once
        // playing, the top HUD moves down by 100.
        Start("tutorial_done=1", "--screen", "1125x2436");
        Assert.Equal(11.5f, Scene.camera.orthographicSize);
        Run("play", "wait 1");
        Assert.Equal(-100f, Scene.ui.HUDTopContainer.anchoredPosition.y, 1);
        // A 1536x2048 tablet screen, 3:4, gets size 9.5 and a canvas reference resolution equal to
        // the screen.
        Start(null, "--screen", "1536x2048");
        Assert.Equal(9.5f, Scene.camera.orthographicSize);
        Assert.Equal(new Vector2(1536f, 2048f), Scene.canvas.referenceResolution);
    }

    [Fact]
    public void TheTouchTrailFollowsTheFingerWhilePlaying()
    {
        Start("tutorial_done=1");
        Transform trail = GameObject.Find("InputTrail").transform;
        // A swipe in the menu leaves the trail at x 0. Once playing, the trail follows the touch
        // and rests at the swipe's end point.
        Run("swipe -2 -8 2 -8");
        Assert.Equal(0f, trail.position.x);
        Run("play", "wait 1", "swipe -2 -8 2 -8");
        Assert.Equal(2f, trail.position.x, 2);
        Assert.Equal(-8f, trail.position.y, 2);
    }

    [Fact]
    public void DemoModeExplodesFireworksAtTheirPerfectPoint()
    {
        Start("tutorial_done=1", "--demo");
        // Every demo hit is perfect, so the score is a multiple of 100. No firework is missed, so
        // HP stays full.
        Run("play", "wait 8");
        Assert.True(Manager.score >= 100);
        Assert.Equal(0, Manager.score % 100);
        Assert.Equal(100f, Manager.currentHP);
    }

    [Fact]
    public void DebugLabelShowsLevelAndAThresholdLoweredByTheHighestLevelReached()
    {
        Start("tutorial_done=1", "--debug");
        Run("play", "wait 1");
        Assert.Contains("DiffLevel: 0 /  HighestDiffLevel: 0", Show());
        Assert.Contains("Perfect hit threshold: 3", Show());
        // A saved highestDiffLevel of 4 lowers the threshold shown at level 0 from 3 to 1.
        Start("tutorial_done=1 highestDiffLevel=4", "--debug");
        Run("play", "wait 1");
        Assert.Contains("Perfect hit threshold: 1", Show());
    }
}
