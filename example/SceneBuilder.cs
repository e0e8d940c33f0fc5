/*
 * Keeps references to the built camera, canvas and managers so that Game can drive and inspect
 * them. BuildScene adds and configures every component under the root, and Build activates the
 * root only at the end. Small helpers do the wiring: Node makes a RectTransform child at a canvas
 * position, Fill creates children for named fields by reflection, and Label, Text and Fade set
 * text and colours. The builders depend on each other's results: BuildShop uses iap, and BuildUI
 * uses shop and its skyline items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Builds the game's one scene in code, as the Unity editor's scene file would: inactive, wired, then activated.
// Creation order is the order of Awake and Start: GameManager before UIManager, the shop's scroll lists before
// ShopManager and UIManager. UI positions are canvas units from the centre of the screen.
internal sealed class SceneBuilder
{
    /// <summary>
    /// The product id that Game's noads command passes to IAPManager.BuyIAP.
    /// </summary>
    internal const string NoAdsProduct = "com.ralvador.flashyfireworks.noads";

    /// <summary>
    /// Parent of every built object; it stays inactive until Build finishes.
    /// </summary>
    internal GameObject root;
    internal Camera camera;
    /// <summary>
    /// Its 1080x1920 reference resolution also sets the bounds of Show's visibility test.
    /// </summary>
    internal CanvasScaler canvas;
    internal GameManager gameManager;
    internal UIManager ui;
    internal FireworksManager fireworks;
    internal ShopManager shop;
    internal IAPManager iap;

    internal static SceneBuilder Build(bool demo, bool debug)
    {
        SceneBuilder scene = new SceneBuilder();
        scene.BuildScene(demo, debug);
        scene.root.SetActive(true);
        return scene;
    }

    void BuildScene(bool demo, bool debug)
    {
        root = new GameObject("Scene");
        // Components added below do not wake until Build activates this root.
        root.SetActive(false);
        Transform prefabs = Node("Prefabs", root.transform).transform;
        // Prefabs stays inactive even after the root is activated, so the templates kept here
        // never run; the pools receive them as objectForPooling.
        prefabs.gameObject.SetActive(false);

        GameObject cameraObject = Node("Main Camera", root.transform);
        camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 10f;
        AspectRatioCheck aspect = cameraObject.AddComponent<AspectRatioCheck>();
        aspect.orthoGraphicAdjustment = 1.5f;
        aspect.tabletAdjustment = 1f;

        gameManager = Node("GameManager", root.transform).AddComponent<GameManager>();
        gameManager.demoMode = demo;

        GameObject managers = Node("Managers", root.transform);
        // The starting firework colours are the same pair as the NEW YORK skyline's.
        managers.AddComponent<ColorManager>().colors = new List<Color> { new Color(1f, 0.3f, 0.3f), new Color(0.3f, 0.6f, 1f) };
        SoundManager sound = managers.AddComponent<SoundManager>();
        sound.soundCooldownTime = 0.05f;
        managers.AddComponent<VibrationsManager>();
        managers.AddComponent<RALVADORSettings>();
        iap = managers.AddComponent<IAPManager>();

        Transform canvasT = Node("Canvas", root.transform).transform;
        canvas = canvasT.gameObject.AddComponent<CanvasScaler>();
        canvas.referenceResolution = new Vector2(1080f, 1920f);
        aspect.canvas = canvas;

        // This order is required: BuildShop sets iap.noAdsButton, and BuildUI reads shop's
        // transform and skylines.
        BuildFireworks(prefabs, canvasT, debug);
        BuildShop(prefabs, canvasT);
        BuildUI(canvasT);
        BuildTutorial(canvasT);

        InputManager input = Node("InputManager", root.transform).AddComponent<InputManager>();
        input.inputTrail = Node("InputTrail", input.transform).AddComponent<TrailRenderer>();
    }

    void BuildFireworks(Transform prefabs, Transform canvasT, bool debug)
    {
        // Builds the firework template under the inactive prefabs node, then the three pools and
        // the difficulty levels.
        GameObject firework = Node("Firework", prefabs);
        firework.AddComponent<CircleCollider2D>();
        Firework script = firework.AddComponent<Firework>();
        script.maxPoints = 100;
        Node("Sprite", firework.transform).AddComponent<SpriteRenderer>();
        script.trail = Node("Trail", firework.transform).AddComponent<TrailRenderer>();
        script.trailParticles = Node("TrailParticles", firework.transform).AddComponent<ParticleSystem>();
        script.fireworks = Node("Fireworks", firework.transform);
        script.fireworksFail = Node("FireworksFail", firework.transform);
        script.fireworks.SetActive(false);
        // Both explosion groups start hidden.
        script.fireworksFail.SetActive(false);
        foreach (string name in new[] { "flash", "shockwave", "shockwave_in", "smoke", "expl1", "expl2", "expl3" })
        {
            // Sets each Firework field of these names to a ParticleSystem under the Fireworks
            // child. A name with no matching public field makes GetField return null, and SetValue
            // then throws.
            typeof(Firework).GetField(name).SetValue(script, Node(name, script.fireworks.transform).AddComponent<ParticleSystem>());
        }

        GameObject indicator = Node("Indicator", prefabs);
        // The indicator's image is fully transparent.
        indicator.AddComponent<Image>().color = Color.clear;

        GameObject label = Node("ScoreLabel", prefabs);
        label.AddComponent<ScoreLabel>();
        label.AddComponent<Outline>();

        GameObject managerObject = Node("FireworksManager", root.transform);
        fireworks = managerObject.AddComponent<FireworksManager>();
        // Each pool places its objects elsewhere: fireworks under a root node, indicators and
        // labels under the canvas.
        fireworks.fireworkPool = Pool("FireworkPool", firework, Node("Fireworks", root.transform).transform);
        fireworks.indicatorPool = Pool("IndicatorPool", indicator, Node("Indicators", canvasT).transform);
        fireworks.labelPool = Pool("LabelPool", label, Node("Labels", canvasT).transform);
        fireworks.timeBetweenSpawns = 3f;
        fireworks.horizontalSpacing = 3f;
        fireworks.waveSpacing = 3f;
        fireworks.fanSpread = 2f;
        fireworks.bulletColors = new[] { Color.white, new Color(1f, 0.9f, 0.1f), new Color(1f, 0.1f, 0.1f) };
        fireworks.textColors = new[] { Color.white, new Color(1f, 0.9f, 0.1f), new Color(1f, 0.1f, 0.1f) };
        fireworks.bulletGradients = new[] { new Gradient(), new Gradient(), new Gradient() };
        fireworks.rewardingWords = new List<string> { "NICE!", "GOOD!", "GREAT!", "COOL!" };
        // Basic is declared equal to Normal in FireworkType, so B and N are the same value.
        FireworkType N = FireworkType.Normal, B = FireworkType.Basic, X = FireworkType.Bomb;
        // Three levels, each with a perfect threshold and three patterns.
        fireworks.levels = new[]
        {
            Level(3, Pattern(FireworkPattern.None, N), Pattern(FireworkPattern.Horizontal, B, B, B), Pattern(FireworkPattern.Shape_Wave, B, X, B)),
            Level(4, Pattern(FireworkPattern.Shape_A, B, B, X, B, B), Pattern(FireworkPattern.Fan, B, B, B, B), Pattern(FireworkPattern.None, X)),
            Level(5, Pattern(FireworkPattern.Shape_V, B, X, B, X, B), Pattern(FireworkPattern.Burst, B, B, X, B), Pattern(FireworkPattern.DiagonalLeft, B, B, B)),
        };
        // The debug label exists only with --debug; otherwise debugLabel is left unset.
        if (debug)
        {
            fireworks.debugLabel = Node("debugLabel", canvasT, -300f, 600f).AddComponent<Text>();
        }
    }

    ObjectPool Pool(string name, GameObject prefab, Transform container)
    {
        // Every pool gets startAmount 10 and sits on its own node under the root.
        ObjectPool pool = Node(name, root.transform).AddComponent<ObjectPool>();
        pool.objectForPooling = prefab;
        pool.startAmount = 10;
        pool.container = container;
        return pool;
    }

    static DifficultyLevel Level(int perfectThreshold, params CustomizedFireworkPattern[] patterns)
    {
        return new DifficultyLevel { perfectThreshold = perfectThreshold, patterns = patterns };
    }

    /// <summary>
    /// numberOfFireworks is derived from the order, so the two always agree: Pattern(Fan, B, B, B,
    /// B) gives 4.
    /// </summary>
    static CustomizedFireworkPattern Pattern(FireworkPattern pattern, params FireworkType[] order)
    {
        return new CustomizedFireworkPattern { pattern = pattern, numberOfFireworks = order.Length, fireworkOrder = order.ToList() };
    }

    void BuildShop(Transform prefabs, Transform canvasT)
    {
        GameObject item = Node("ShopItem", prefabs);
        ((RectTransform)item.transform).sizeDelta = new Vector2(600f, 800f);
        ShopItem itemScript = item.AddComponent<ShopItem>();
        // Fill runs parent first: lockedRect must be set before its buyButton child, and buyButton
        // before priceText.
        Fill(itemScript, item.transform, "thumbnail", "outline", "unlockedRect", "lockedRect");
        Fill(itemScript, itemScript.lockedRect.transform, "buyButton");
        Fill(itemScript, itemScript.buyButton.transform, "priceText", "priceCoinImage");
        Label(Node("lockIcon", itemScript.lockedRect.transform), "LOCKED");

        // The anchor at y 1700 lies beyond the canvas half-height of 960, so the shop starts
        // outside Show's visible area.
        RectTransform shopContainer = (RectTransform)Node("shopContainer", Node("ShopAnchor", canvasT, 0f, 1700f).transform).transform;
        HorizontalScrollSnap skylineList = ScrollList("skylineScrollList", shopContainer);
        HorizontalScrollSnap fireworksList = ScrollList("fireworksScrollList", shopContainer);
        // Only the skyline list starts active.
        fireworksList.gameObject.SetActive(false);

        shop = shopContainer.gameObject.AddComponent<ShopManager>();
        shop.shopItemPrefab = item;
        shop.skylineScrollList = skylineList;
        shop.fireworksScrollList = fireworksList;
        shop.skylineContainer = skylineList.GetComponent<ScrollRect>().content;
        shop.fireworksContainer = fireworksList.GetComponent<ScrollRect>().content;
        shop.startPrice = 200;
        // Creates the shop's toggles, labels and panels as children of the container, one per
        // named field.
        Fill(shop, shopContainer, "skylineActive", "fireworksActive", "selectSkylineFirework", "selectedLabel", "toggle", "toggleBackground", "selectButtonText");
        shop.fireworksActive.SetActive(false);
        shop.selectSkylineFirework.text = "SELECT SKYLINE";
        Sprite[] logos = { new Sprite("NEW YORK logo"), new Sprite("PARIS logo"), new Sprite("TOKYO logo") };
        // The first three skylines get parallax backgrounds in BuildUI by index. COMING SOON has
        // no logo and no colours and is set locked.
        shop.skylines = new List<SkylineShopItem>
        {
            Skyline("NEW YORK", logos[0], new Color(1f, 0.3f, 0.3f), new Color(0.3f, 0.6f, 1f)),
            Skyline("PARIS", logos[1], new Color(1f, 0.8f, 0.2f), new Color(0.9f, 0.4f, 1f)),
            Skyline("TOKYO", logos[2], new Color(1f, 0.4f, 0.7f), new Color(0.4f, 1f, 0.6f)),
            new SkylineShopItem { name = "COMING SOON", thumbnail = new Sprite("COMING SOON thumbnail"), isLocked = true, fireworkColors = new List<Color>() },
        };
        // GOLD is the only fireworks item set locked here.
        shop.fireworks = new List<FireworksShopItem>
        {
            new FireworksShopItem { name = "CLASSIC", thumbnail = new Sprite("CLASSIC thumbnail"), fireworkColor = new Color(1f, 1f, 1f) },
            new FireworksShopItem { name = "GOLD", thumbnail = new Sprite("GOLD thumbnail"), fireworkColor = new Color(1f, 0.84f, 0f), isLocked = true },
        };

        // The no-ads button sits under the shop container, 650 units below its centre.
        GameObject noAds = Node("noAdsButton", shopContainer, 0f, -650f);
        Label(noAds, "NO ADS");
        iap.noAdsButton = noAds;
    }

    /// <summary>
    /// The content child is what ScrollRect scrolls, what ShopManager receives as a container and
    /// what Game's Drag moves.
    /// </summary>
    static HorizontalScrollSnap ScrollList(string name, Transform parent)
    {
        GameObject list = Node(name, parent);
        GameObject content = Node("content", list.transform);
        content.AddComponent<HorizontalLayoutGroup>();
        list.AddComponent<ScrollRect>().content = (RectTransform)content.transform;
        return list.AddComponent<HorizontalScrollSnap>();
    }

    /// <summary>
    /// The thumbnail is named after the skyline, and the colours become its firework colour list in
    /// order.
    /// </summary>
    static SkylineShopItem Skyline(string name, Sprite logo, params Color[] colors)
    {
        return new SkylineShopItem { name = name, thumbnail = new Sprite(name + " thumbnail"), logoReplacement = logo, fireworkColors = colors.ToList() };
    }

    void BuildUI(Transform canvasT)
    {
        ui = canvasT.gameObject.AddComponent<UIManager>();
        ui.shopContainer = (RectTransform)shop.transform;
        Fill(ui, canvasT, "skylineContainer", "mainMenu", "gameOverParent", "rewardedVidPanel", "pausePanel", "shopFade", "fade");
        ((RectTransform)ui.skylineContainer).anchoredPosition = new Vector2(0f, -560f);
        // Only the first of the three parallax backgrounds is active, and it becomes the current
        // background; each one is also stored on its shop item.
        for (int i = 0; i < 3; i++)
        {
            BackgroundParallax parallax = Parallax(shop.skylines[i].name, ui.skylineContainer);
            parallax.gameObject.SetActive(i == 0);
            shop.skylines[i].parallax = parallax;
        }
        ui.currentBackground = shop.skylines[0].parallax;

        Fill(ui, ui.mainMenu, "logo", "logo1", "tapToStartBackground", "tapToStart", "highscore");
        // Logos start at zero scale and the tap-to-start text fully transparent, so Show lists
        // neither until something scales or fades them in.
        ui.logo.transform.localScale = Vector3.zero;
        ui.logo1.transform.localScale = Vector3.zero;
        Fade(ui.tapToStartBackground);
        Text(ui.tapToStart, "TAP TO START", 0f);
        ui.highscore.alpha = 0f;
        Label(Node("best", ui.highscore.transform), "BEST");
        // UIManager gets arrays: one high score label, and two coin labels, one on the main menu
        // and one in the shop.
        ui.highscoreLabels = new[] { Label(Node("highscoreLabel", ui.highscore.transform), "") };
        ui.coinLabels = new[] { Label(Node("coins", ui.mainMenu), ""), Label(Node("shopCoins", shop.transform), "") };

        Fill(ui, Node("HUDAnchor", canvasT, 0f, 710f).transform, "HUDTopContainer");
        // The container at y 480 under an anchor at 710 sits at 1190, beyond the half-height of
        // 960, so the HUD starts out of view.
        ui.HUDTopContainer.anchoredPosition = new Vector2(0f, 480f);
        Fill(ui, ui.HUDTopContainer, "scoreText", "currentHPText", "damageText", "lifeHPSlider", "lifeDamageSlider", "pauseButton");
        ((RectTransform)ui.scoreText.transform).anchoredPosition = new Vector2(0f, 70f);
        ui.scoreText.fontSize = 100;
        Text(ui.damageText, "", 0f);
        // The Button uses the pauseButton Image and starts non-interactable, so Game's pause
        // command is refused until it is enabled.
        Button pause = ui.pauseButton.gameObject.AddComponent<Button>();
        pause.image = ui.pauseButton;
        pause.interactable = false;
        Fade(ui.pauseButton);

        Fill(ui, ui.gameOverParent, "continuePanel");
        // The continue panel and everything filled into it next start inactive.
        ui.continuePanel.gameObject.SetActive(false);
        Fill(ui, ui.continuePanel, "blackGlow", "gameOverHeaderText", "highscorePanel", "tapToContinueBackdrop", "tapToContinue", "continueButton", "bonusCoinsButton", "bonusCoinsText");
        Fade(ui.blackGlow);
        ui.blackGlow.transform.localScale = Vector3.zero;
        Text(ui.gameOverHeaderText, "GAME OVER", 0f);
        ui.highscorePanel.alpha = 0f;
        Label(Node("best", ui.highscorePanel.transform), "BEST");
        Fill(ui, ui.highscorePanel.transform, "highscoreGameOverText", "newHighScoreText");
        Text(ui.newHighScoreText, "NEW HIGHSCORE!", 0f);
        Fade(ui.tapToContinueBackdrop);
        Text(ui.tapToContinue, "TAP TO CONTINUE", 0f);
        // A non-interactable continue button makes Game's retry command refused.
        ui.continueButton.interactable = false;
        Fill(ui, ui.bonusCoinsButton.transform, "bonusCoinsAmount");
        Node("coinIcon", ui.bonusCoinsButton.transform).AddComponent<Image>();
        // The bonus coins button starts both inactive and at zero scale.
        ui.bonusCoinsButton.gameObject.SetActive(false);
        ui.bonusCoinsButton.transform.localScale = Vector3.zero;
        Text(ui.bonusCoinsText, "BONUS COINS", 0f);

        // Game's continue command is refused while this panel is inactive.
        ui.rewardedVidPanel.gameObject.SetActive(false);
        Fill(ui, ui.rewardedVidPanel, "rewardedVideoCircle", "retryButton");
        ui.rewardedVideoCircle.alpha = 0f;
        ui.rewardedVideoCircleRect = (RectTransform)ui.rewardedVideoCircle.transform;
        ui.rewardedVideoCircleRect.anchoredPosition = new Vector2(0f, 380f);
        Label(Node("continueQuestion", ui.rewardedVideoCircleRect), "CONTINUE? WATCH A VIDEO");
        Fill(ui, ui.rewardedVideoCircleRect, "rewardedVideoProgressCircle");
        // retryButton is a Transform field, so Fill gave it no Button; one is added here, and the
        // button starts at zero scale.
        ui.retryButton.gameObject.AddComponent<Button>();
        ui.retryButton.localScale = Vector3.zero;
        Label(Node("noThanks", ui.retryButton), "NO THANKS");

        ui.pausePanel.gameObject.SetActive(false);
        Label(Node("paused", ui.pausePanel), "PAUSED");
        Fill(ui, ui.pausePanel, "tapToContinuePause");
        ui.tapToContinuePause.text = "TAP TO CONTINUE";
        ui.shopFade.gameObject.SetActive(false);
        Fade(ui.shopFade);
        // The full-screen fade starts as opaque black.
        ui.fade.color = new Color(0f, 0f, 0f, 1f);
    }

    /// <summary>
    /// Two layers under the mask, with targetY 120 and 240; the overlay starts as transparent
    /// black.
    /// </summary>
    BackgroundParallax Parallax(string name, Transform parent)
    {
        BackgroundParallax parallax = Node(name, parent).AddComponent<BackgroundParallax>();
        Fill(parallax, parallax.transform, "background", "maskContainer", "overlay");
        parallax.maskContainer.anchoredPosition = new Vector2(0f, -131f);
        parallax.layersToMove = new[]
        {
            new ParallaxLayer { rect = (RectTransform)Node("layer1", parallax.maskContainer).transform, targetY = 120f },
            new ParallaxLayer { rect = (RectTransform)Node("layer2", parallax.maskContainer).transform, targetY = 240f },
        };
        parallax.overlay.color = new Color(0f, 0f, 0f, 0f);
        parallax.foldInOutDuration = 0.5f;
        return parallax;
    }

    /// <summary>
    /// The tutorial masks and labels all start hidden, and its overlay is transparent.
    /// </summary>
    void BuildTutorial(Transform canvasT)
    {
        TutorialManager tutorial = Node("Tutorial", root.transform).AddComponent<TutorialManager>();
        SpriteRenderer overlay = Node("overlay", tutorial.transform).AddComponent<SpriteRenderer>();
        overlay.color = new Color(0f, 0f, 0f, 0f);
        tutorial.renderers = new[] { overlay };
        tutorial.roundMask = Node("roundMask", tutorial.transform).transform;
        tutorial.squareMask = Node("squareMask", tutorial.transform).transform;
        tutorial.roundMask.gameObject.SetActive(false);
        tutorial.squareMask.gameObject.SetActive(false);
        tutorial.actionTextLabel = new[] { Label(Node("tutorialLabel0", canvasT), ""), Label(Node("tutorialLabel1", canvasT), "") };
        foreach (Text label in tutorial.actionTextLabel)
        {
            label.gameObject.SetActive(false);
        }
    }

    // Creates, under the parent, one child for each named field of the script, named as the field,
    // holding the field's type (a GameObject, a RectTransform, or a component on its own RectTransform).
    static void Fill(MonoBehaviour script, Transform parent, params string[] fields)
    {
        foreach (string name in fields)
        {
            // GetField finds only public fields, so each name must match one exactly; otherwise
            // field is null and the next line that uses it throws.
            FieldInfo field = script.GetType().GetField(name);
            GameObject node = Node(name, parent);
            object value = node;
            // Transform and RectTransform fields receive the node's own transform, which Node made
            // a RectTransform.
            if (typeof(Transform).IsAssignableFrom(field.FieldType))
            {
                value = node.transform;
            }
            else if (field.FieldType != typeof(GameObject))
            {
                Component component = node.AddComponent(field.FieldType);
                if (component is Button button)
                {
                    // A Button also gets an Image as its target graphic.
                    button.image = node.AddComponent<Image>();
                }
                value = component;
            }
            field.SetValue(script, value);
        }
    }

    /// <summary>
    /// Every node has a RectTransform, so the casts to RectTransform in the builders hold.
    /// SetParent with false keeps local values, so x and y are offsets in the parent's space.
    /// </summary>
    static GameObject Node(string name, Transform parent, float x = 0f, float y = 0f)
    {
        GameObject node = new GameObject(name, typeof(RectTransform));
        node.transform.SetParent(parent, false);
        ((RectTransform)node.transform).anchoredPosition = new Vector2(x, y);
        return node;
    }

    static Text Label(GameObject node, string text)
    {
        Text label = node.AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// White text at the given alpha; 0 makes it count as invisible in Show.
    /// </summary>
    static void Text(Text label, string text, float alpha)
    {
        label.text = text;
        label.color = new Color(1f, 1f, 1f, alpha);
    }

    /// <summary>
    /// Transparent black, so Show does not list it.
    /// </summary>
    static void Fade(Graphic graphic)
    {
        graphic.color = new Color(0f, 0f, 0f, 0f);
    }
}
