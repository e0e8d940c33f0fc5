/*
 * Reads commands as text and drives the scene with them. Start parses the options, builds the
 * scene through SceneBuilder and runs 120 frames. Execute then turns each command into one of
 * three things: a simulated touch, a drag of the shop list, or a direct call on a manager or UI
 * object. A direct call only happens when the matching control is currently usable. Every command
 * that acts is followed by at least one 1/60 s EngineLoop step, so its effects have run before
 * Show reads the state and prints it as plain lines with invariant-culture numbers.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The host: starts the scene, runs frames of 1/60 s, and delivers the player's touches and button presses.
internal sealed class Game
{
    /// <summary>
    /// Program prints this on bad options and unreadable commands, and Execute returns it for
    /// unknown ones; it lists the switches handled in Start and Execute.
    /// </summary>
    internal const string Usage = "options: --screen WxH --prefs FILE --seed N --demo --debug\n"
        + "commands: wait S | show | tap X Y | swipe X1 Y1 X2 Y2 | play retry pause resume background continue skip bonus shop next prev buy panel shuffle noads restore quit";

    /// <summary>
    /// Set once by Start; every command reaches the managers and UI through it.
    /// </summary>
    internal SceneBuilder scene;

    /// <summary>
    /// Options are read left to right, and each option that takes a value consumes the next
    /// argument. A missing value throws IndexOutOfRangeException and a bad number throws
    /// FormatException, which Program reports with the usage text. The screen defaults to 1080x1920
    /// before parsing, and --seed reseeds UnityEngine.Random at once, before the scene exists.
    /// </summary>
    internal static Game Start(params string[] args)
    {
        Screen.width = 1080;
        Screen.height = 1920;
        bool demo = false, debug = false;
        string prefs = "flashyfireworks.prefs";
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--screen":
                    // "720x1280" splits on lowercase x into 720 and 1280; an upper-case X leaves
                    // one part, so size[1] throws IndexOutOfRangeException.
                    string[] size = args[++i].Split('x');
                    Screen.width = int.Parse(size[0]);
                    Screen.height = int.Parse(size[1]);
                    break;
                case "--prefs":
                    prefs = args[++i];
                    break;
                case "--seed":
                    UnityEngine.Random.InitState(int.Parse(args[++i]));
                    break;
                case "--demo":
                    demo = true;
                    break;
                case "--debug":
                    debug = true;
                    break;
                default:
                    throw new ArgumentException("unknown option " + args[i]);
            }
        }
        // Chosen before Build, so anything the scene reads or writes through PlayerPrefs while it
        // is activated uses this file.
        PlayerPrefs.UseFile(prefs);
        Game game = new Game { scene = SceneBuilder.Build(demo, debug) };
        // 2 s at 60 frames per second is 120 engine steps before the first command or Show.
        game.Wait(2f);
        return game;
    }

    /// <summary>
    /// Rounds to whole frames: 1/60 s gives exactly one step, 0.5 s gives 30, and anything below
    /// about 1/120 s (or negative) gives none. Each step advances the engine by a fixed 1/60 s,
    /// whatever the real time.
    /// </summary>
    internal void Wait(float seconds)
    {
        for (int frame = Mathf.RoundToInt(seconds * 60f); frame > 0; frame--)
        {
            EngineLoop.Step(1f / 60f);
        }
    }

    /// <summary>
    /// Splits on runs of spaces and tabs, so extra whitespace is harmless, and a blank line returns
    /// empty output. Numeric arguments are parsed only when read, by index: a missing one throws
    /// IndexOutOfRangeException and a non-number throws FormatException, which Program catches for
    /// each line. Success returns an empty string, and a refused or unknown command returns a
    /// message.
    /// </summary>
    internal string Execute(string line)
    {
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
        GameManager game = scene.gameManager;
        UIManager ui = scene.ui;
        switch (words[0])
        {
            case "wait":
                Wait(number(1));
                return "";
            case "show":
                return Show();
            case "tap":
                // A tap is a swipe from and to the same point: touched for two frames, then
                // released.
                Swipe(new Vector2(number(1), number(2)), new Vector2(number(1), number(2)), 1);
                return "";
            case "swipe":
                // Twelve steps of movement give thirteen touch frames plus one release frame.
                Swipe(new Vector2(number(1), number(2)), new Vector2(number(3), number(4)), 12);
                return "";
            case "play":
                // Always allowed; calls GameManager.Play directly.
                return Press(true, game.Play);
            case "retry":
                return Press(Usable(ui.continueButton), game.Retry);
            case "pause":
                // pauseButton is the Image; GetComponentInParent also searches its own object,
                // where SceneBuilder adds the Button.
                return Press(Usable(ui.pauseButton.GetComponentInParent<Button>()), game.PauseGame);
            case "resume":
                return Press(ui.pausePanel.gameObject.activeInHierarchy, game.UnPauseGame);
            case "background":
                // Sends OnApplicationPause(true) to the GameManager object; no command sends
                // false.
                return Press(true, () => game.SendMessage("OnApplicationPause", true));
            case "continue":
                // Needs the rewarded-video panel active and its circle's CanvasGroup interactable.
                return Press(ui.rewardedVidPanel.gameObject.activeInHierarchy && ui.rewardedVideoCircle.interactable, ui.ShowRewardedVideoForRetry);
            case "skip":
                // Guarded by the Button that SceneBuilder adds on the retryButton transform; hides
                // the video panel before showing game over.
                return Press(Usable(ui.retryButton.GetComponent<Button>()), () =>
                {
                    ui.HideRewardedVideoPanel();
                    ui.ShowGameOver(true);
                });
            case "bonus":
                return Press(Usable(ui.bonusCoinsButton), ui.ShowRewardedVideoForCoins);
            case "shop":
                return Press(true, ui.ShowHideShop);
            case "next":
                return Drag(1);
            case "prev":
                return Drag(-1);
            case "buy":
                // Buys the item of the visible list nearest world x 0; use next or prev first to
                // choose it.
                ShopItem item = CentredItem();
                return Press(Usable(item.buyButton), item.Buy);
            case "panel":
                return Press(true, scene.shop.SwitchActivePanel);
            case "shuffle":
                return Press(true, scene.shop.Shuffle);
            case "noads":
                // The no-ads button is a plain GameObject, so only its active state is checked.
                return Press(scene.iap.noAdsButton.activeInHierarchy, () => scene.iap.BuyIAP(SceneBuilder.NoAdsProduct));
            case "restore":
                return Press(true, scene.iap.RestorePurchases);
            default:
                return "unknown command " + words[0] + "\n" + Usage + "\n";
        }
    }

    /// <summary>
    /// A button under an inactive parent counts as unusable even while it is interactable.
    /// </summary>
    static bool Usable(Selectable button)
    {
        return button.interactable && button.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// An unavailable button leaves the game untouched and returns a message. Otherwise the action
    /// runs and one frame follows, so its immediate effects are in place.
    /// </summary>
    string Press(bool available, Action press)
    {
        if (!available)
        {
            return "that button is not there now\n";
        }
        press();
        Wait(1f / 60f);
        return "";
    }

    // A touch at a world point, held for the given number of frames while it moves to the end point.
    void Swipe(Vector2 from, Vector2 to, int frames)
    {
        for (int frame = 0; frame <= frames; frame++)
        {
            // Linear interpolation: with 12 frames, frame 6 lies halfway. Math.Max keeps 0 frames
            // from giving 0/0.
            Vector2 at = from + (to - from) * ((float)frame / Math.Max(frames, 1));
            // Points are world coordinates, converted to screen pixels through the main camera, so
            // the same command lands differently with another --screen size.
            Input.Touch(Camera.main.WorldToScreenPoint(at));
            Wait(1f / 60f);
        }
        // The release comes after the last touch frame, and one more frame runs after it.
        Input.Release();
        Wait(1f / 60f);
    }

    /// <summary>
    /// Skyline selects the skyline list; any other active panel selects the fireworks list.
    /// </summary>
    HorizontalScrollSnap ActiveList()
    {
        return scene.shop.activePanel == ItemType.Skyline ? scene.shop.skylineScrollList : scene.shop.fireworksScrollList;
    }

    // Drags the shop's list one page to the left (1) or right (-1), as far as its first and last items.
    string Drag(int pages)
    {
        HorizontalScrollSnap list = ActiveList();
        RectTransform content = list.GetComponent<ScrollRect>().content;
        // The page arithmetic treats every item as wide as the first one.
        float width = ((RectTransform)content.GetChild(0)).sizeDelta.x;
        // The current page is minus the content x over the width, rounded, then moved and clamped
        // to the items. For example, at x -600 with width 600 and four items, next gives page 2
        // and a target x of -1200, while prev on page 0 stays 0.
        int page = Mathf.Clamp(Mathf.RoundToInt(-content.anchoredPosition.x / width) + pages, 0, content.childCount - 1);
        float from = content.anchoredPosition.x;
        PointerEventData data = new PointerEventData(EventSystem.current);
        // The content is moved by hand between OnBeginDrag and OnEndDrag over ten frames, and the
        // last frame lands exactly on -page * width.
        list.OnBeginDrag(data);
        for (int frame = 1; frame <= 10; frame++)
        {
            content.anchoredPosition = new Vector2(from + (-page * width - from) * frame / 10f, 0f);
            Wait(1f / 60f);
        }
        list.OnEndDrag(data);
        // Half a second (30 frames) runs after the drag ends, before the next command.
        Wait(0.5f);
        return "";
    }

    /// <summary>
    /// Keeps the child whose world x is closest to 0, taking the earlier one on a tie; with no
    /// children, GetChild(0) throws.
    /// </summary>
    ShopItem CentredItem()
    {
        Transform content = ActiveList().GetComponent<ScrollRect>().content;
        Transform centred = content.GetChild(0);
        for (int i = 1; i < content.childCount; i++)
        {
            if (Math.Abs(content.GetChild(i).position.x) < Math.Abs(centred.position.x))
            {
                centred = content.GetChild(i);
            }
        }
        return centred.GetComponent<ShopItem>();
    }

    /// <summary>
    /// The first line holds the state, the shown skyline, the logo sprite (default when none) and
    /// the firework colours. The second holds the camera size and aspect, the canvas resolution and
    /// the HUD height. Then come each visible Text among EngineLoop.components, with line breaks
    /// printed as " / ", and each live firework.
    /// </summary>
    internal string Show()
    {
        UIManager ui = scene.ui;
        StringBuilder s = new StringBuilder();
        s.AppendLine("state " + scene.gameManager.currentState + " | skyline " + ui.currentBackground.name
            + " | logo " + (ui.logo1.sprite == null ? "default" : ui.logo1.sprite.name)
            + " | firework colours " + string.Join(" ", ColorManager.Instance.colors));
        s.AppendLine("camera size " + F(scene.camera.orthographicSize) + " aspect " + F(scene.camera.aspect)
            + " | canvas " + scene.canvas.referenceResolution.x + "x" + scene.canvas.referenceResolution.y
            + " | HUD y " + F(ui.HUDTopContainer.anchoredPosition.y));
        foreach (Component c in EngineLoop.components)
        {
            if (c is Text text && Visible(text))
            {
                s.AppendLine("  " + text.name + ": " + text.text.Replace("\n", " / "));
            }
        }
        foreach (GameObject f in scene.fireworks.fireworkPool.activePool)
        {
            Rigidbody2D body = f.GetComponent<Rigidbody2D>();
            // A firework is listed only when it is active, its body is Dynamic, it is not marked
            // removed and it is above y -20.
            if (f.activeInHierarchy && body.bodyType == RigidbodyType2D.Dynamic && !f.GetComponent<Firework>().removed && f.transform.position.y > -20f)
            {
                s.AppendLine("  firework " + f.GetComponent<Firework>().type + " x " + F(f.transform.position.x) + " y " + F(f.transform.position.y) + " vy " + F(body.velocity.y));
            }
        }
        return s.ToString();
    }

    // On screen, not transparent, not scaled to nothing and not in a faded-out canvas group.
    bool Visible(Text text)
    {
        Vector3 p = text.transform.position;
        // World position is compared with half the reference resolution: for 1080x1920, a point is
        // on screen within ±540 by ±960.
        Vector2 half = scene.canvas.referenceResolution * 0.5f;
        if (!text.isActiveAndEnabled || text.color.a < 0.01f || string.IsNullOrEmpty(text.text) || Math.Abs(p.x) > half.x || Math.Abs(p.y) > half.y)
        {
            return false;
        }
        for (Transform t = text.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            // Checks the text's own transform and then every ancestor up to the root; only the x
            // scale is tested.
            if (t.localScale.x == 0f || (group != null && group.alpha < 0.01f))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Two decimals with a dot on any machine culture: 9.5 prints as 9.50.
    /// </summary>
    static string F(float value)
    {
        return value.ToString("F2", CultureInfo.InvariantCulture);
    }
}
