// Builds what the Unity editor would hold: the scenes "StartScene" and "scene0" with every
// inspector field that the game reads, and the prefabs that it loads.
using System.Collections.Generic;
using IapExtension;
using UnityEngine;

/// <summary>
/// Each builder makes plain GameObjects through Make and wires the components' public fields by
/// hand.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Scenes are keyed by the names Application.LoadLevel is given; the three popup paths end in
    /// the popup class names, after PopupManager's Prefabs/&lt;class name&gt; rule.
    /// </summary>
    public static void Register()
    {
        World.RegisterScene("StartScene", BuildStartScene);
        World.RegisterScene("scene0", BuildScene0);
        World.RegisterPrefab("Prefabs/Effects/GainScoreEffect", BuildGainScoreEffect);
        World.RegisterPrefab("Prefabs/ShopChargePopup", BuildShopChargePopup);
        World.RegisterPrefab("Prefabs/ExitPopup", BuildExitPopup);
        World.RegisterPrefab("Prefabs/MessagePopup", BuildMessagePopup);
    }

    static void BuildStartScene()
    {
        // No parent, so Make leaves it a root at the origin; all of the start screen but the HUD
        // hangs under it.
        GameObject root = Make("UI Root", null, 0, 0);

        ScoreBoard scoreBoard = Make("ScoreBoard", root, 0, 300).AddComponent<ScoreBoard>();
        scoreBoard.scoreLabel = Label("BestScoreLabel", scoreBoard.gameObject, "0");

        StartScene startScene = Make("StartScene", root, 0, 0).AddComponent<StartScene>();
        startScene.scoreBoard = scoreBoard;
        startScene.introlAnimation = Make("IntroAnimation", root, 0, 100);
        Sprite(startScene.introlAnimation, "intro");
        // The intro sprite is built but starts inactive.
        startScene.introlAnimation.SetActive(false);
        Button("StartButton", root, startScene.OnStartButtonPressed);
        // The lambda looks up ShopChargeManager.Instance when clicked, not while the scene is
        // built.
        Button("ExitButton", root, () => ShopChargeManager.Instance.ShowExitPopup());

        // The HUD keeps itself across scene loads.
        GameObject hud = Make("HUD", null, 0, 900);
        // The HUD is made with no parent, so it is a root of its own rather than a child of UI
        // Root, at y 900.
        StatsHUD statsHUD = hud.AddComponent<StatsHUD>();
        statsHUD.gemLabel = Label("GemLabel", hud, "0");
        statsHUD.gemChangeEffect = Make("GemChangeEffect", hud, 100, 0).AddComponent<GemChangeEffect>();
        statsHUD.gemChangeEffect.changeLabel = Label("GemChangeLabel", statsHUD.gemChangeEffect.gameObject, "");
        // The change label starts hidden; GemChangeEffect.Show activates it and its Update hides
        // it again.
        statsHUD.gemChangeEffect.changeLabel.gameObject.SetActive(false);
        Button("AddButton", hud, statsHUD.AddButtonClick);

        GameObject languagePopup = Make("LanguagePopup", root, 0, -300);
        // No UIPopupList is added in this method; the GetComponent below needs one on the object
        // by now, and the select command must match these two item texts exactly.
        languagePopup.AddComponent<LanguageSelection>();
        languagePopup.GetComponent<UIPopupList>().items.AddRange(new[] { "English", "中文" });
        // Hidden at start; SettingsButton's UIButtonActivate holds it as target.
        languagePopup.SetActive(false);
        UIButtonActivate settingsButton = Make("SettingsButton", root, 0, -200).AddComponent<UIButtonActivate>();
        settingsButton.target = languagePopup;
    }

    static void BuildScene0()
    {
        GameObject root = Make("UI Root", null, 0, 0);
        GameManager gameManager = Make("GameManager", root, 0, 0).AddComponent<GameManager>();

        // Each themed component below gets the same prefix as the name of the art it starts with.
        UITexture background = Make("Background", root, 0, 0).AddComponent<UITexture>();
        background.mainTexture = Resources.Load<Texture2D>("Textures/Background");
        background.gameObject.AddComponent<ThemedTexture>().texturePrefix = "Background";
        SpriteRenderer backdrop = Make("Backdrop", root, 0, 0).AddComponent<SpriteRenderer>();
        backdrop.sprite = Resources.Load<Sprite>("Textures/Backdrop");
        backdrop.gameObject.AddComponent<ThemedUnitySprite>().texturePrefix = "Backdrop";

        // The view point moves between the three view positions; the cloud layers follow it.
        ParallaxViewRoot parallaxRoot = Make("ParallaxRoot", root, 0, 0).AddComponent<ParallaxViewRoot>();
        // The view point and the three view positions share z -100; only x differs: -100, 0 and
        // 100.
        parallaxRoot.viewPoint = Make("ViewPoint", parallaxRoot.gameObject, 0, 0, -100).transform;
        gameManager.parallaxRoot = parallaxRoot;
        gameManager.parallaxViewPosLeft = Make("ViewPosLeft", root, -100, 0, -100).transform;
        gameManager.parallaxViewPosRight = Make("ViewPosRight", root, 100, 0, -100).transform;
        gameManager.parallaxViewPosCenter = Make("ViewPosCenter", root, 0, 0, -100).transform;
        for (int layer = 1; layer <= 3; layer++)
        {
            // Layers 1 to 3 give y 300, 0 and -300 and z -25, -50 and -75.
            GameObject clouds = Make("Clouds" + layer, parallaxRoot.gameObject, 0, 600 - 300 * layer, -25 * layer);
            Sprite(clouds, "clouds");
            clouds.AddComponent<Clouds>();
            clouds.AddComponent<ParallaxViewObject>();
        }

        // The play field: the ship's row at y 400, rocks rising from -960 to 960.
        GameObject foreGround = Make("Foreground", root, 0, 0);
        gameManager.foreGround = foreGround;
        // Trunk and SplitBar are each built by Bar as two scrolling pieces.
        gameManager.trunk = Bar("Trunk", foreGround, "trunk");
        gameManager.splitBar = Bar("SplitBar", foreGround, "splitbar");

        // Starts at (-200, 400), the same spot as UfoLeft, which agrees with ufoPosition Left
        // below.
        UFO ufo = Make("UFO", foreGround, -200, 400).AddComponent<UFO>();
        ufo.sprite = Sprite(ufo.gameObject, "躲避_0001");
        ufo.spriteAnimation = ufo.gameObject.AddComponent<UISpriteAnimation>();
        ufo.tweenScale = ufo.gameObject.AddComponent<TweenScale>();
        // Kept off until something enables it.
        ufo.tweenScale.enabled = false;
        // The ship's and the score zone's colliders are triggers; the rocks' are not.
        Collider(ufo.gameObject, 100, 100, true);
        ufo.leftPosition = Make("UfoLeft", foreGround, -200, 400).transform;
        ufo.rightPosition = Make("UfoRight", foreGround, 200, 400).transform;
        ufo.ufoPosition = UFO.UfoPosition.Left;
        // Placed 80 above the ship as its child, so it moves with it.
        ufo.effectPos = Make("EffectPos", ufo.gameObject, 0, 80);
        ufo.gameManager = gameManager;
        gameManager.ufoLeft = ufo;

        // Lanes sit at x -200 and 200, the same as UfoLeft and UfoRight; rocks travel from y -960
        // to 960.
        Transform rockLeft = Make("RockLaneLeft", foreGround, -200, 0).transform;
        Transform rockRight = Make("RockLaneRight", foreGround, 200, 0).transform;
        Transform rockStart = Make("RockStart", foreGround, 0, -960).transform;
        Transform rockEnd = Make("RockEnd", foreGround, 0, 960).transform;
        string[] rockNames = { "Rock-Left1", "Rock-Right1", "Rock-Left2", "Rock-Right2" };
        gameManager.rocks = new Rock[rockNames.Length];
        // For i from 0 to 3 the rocks are parked at y 200, -180, -560 and -940, 380 apart, all at
        // x -200.
        for (int i = 0; i < rockNames.Length; i++)
        {
            // Parked below the ship's row, so no rock wraps in a round's first 1.2 s.
            Rock rock = Make(rockNames[i], foreGround, -200, 200 - 380 * i).AddComponent<Rock>();
            rock.sprite = Sprite(rock.gameObject, "rock");
            rock.leftPosition = rockLeft;
            rock.rightPosition = rockRight;
            rock.startPosition = rockStart;
            rock.endPosition = rockEnd;
            rock.scrollDirection = Scroller.ScrollDirection.Vertical;
            // The same speed as the bar pieces that Bar makes.
            rock.speed = 600;
            Collider(rock.gameObject, 100, 100, false);
            gameManager.rocks[i] = rock;
        }
        RockLimiter rockLimiter = Make("RockLimiter", foreGround, 0, 0).AddComponent<RockLimiter>();
        // The limiter gets the two rocks named Right, rocks[1] and rocks[3].
        rockLimiter.rock1 = gameManager.rocks[1];
        rockLimiter.rock2 = gameManager.rocks[3];

        gameManager.scoreZone = Make("ScoreZone", foreGround, 0, 510).AddComponent<ScoreZone>();
        // A trigger strip 600 wide and 20 high at y 510, 110 above the ship's row.
        Collider(gameManager.scoreZone.gameObject, 600, 20, true);

        KeyboardController keyboard = Make("KeyboardController", root, 0, 0).AddComponent<KeyboardController>();
        keyboard.ufoLeft = ufo;
        TouchController touch = Make("TouchZone", root, 0, 0).AddComponent<TouchController>();
        touch.ufo = ufo;
        // Both controllers drive the same UFO.
        gameManager.controllers = new InputController[] { keyboard, touch };

        gameManager.hintsPanel = Make("HintsPanel", root, 0, 0).AddComponent<HintsPanel>();
        Label("HintsLabel", gameManager.hintsPanel.gameObject, "A / D / Ctrl / touch: switch lanes");
        // The method group binds this GameManager instance when the scene is built.
        Button("HintsButton", gameManager.hintsPanel.gameObject, gameManager.GameStart);

        GameOverPanel gameOverPanel = Make("GameOverPanel", root, 0, 0).AddComponent<GameOverPanel>();
        gameOverPanel.scoreLabel = Label("FinalScoreLabel", gameOverPanel.gameObject, "0");
        gameOverPanel.bestScoreLabel = Label("BestScoreLabel", gameOverPanel.gameObject, "0");
        gameOverPanel.newHighScoreSprite = Sprite(Make("NewHighScore", gameOverPanel.gameObject, 0, 100), "newrecord");
        Button("RestartButton", gameOverPanel.gameObject, gameManager.GameRestart);
        gameManager.gameOverPanel = gameOverPanel;

        gameManager.getReadyLabel = Label("GetReadyLabel", root, "");
        // Starts hidden with empty text.
        gameManager.getReadyLabel.gameObject.SetActive(false);
        gameManager.scoreLabel = Label("ScoreLabel", root, "0");
        gameManager.bgMask = Make("BgMask", root, 0, 0);
        Sprite(gameManager.bgMask, "mask");
    }

    static GameObject BuildGainScoreEffect()
    {
        // Prefab builders return an unparented root object, which Register keys by its path.
        GameObject go = new GameObject("GainScoreEffect");
        GainScoreEffect effect = go.AddComponent<GainScoreEffect>();
        effect.gainScoreLabel = Label("GainScoreLabel", go, "");
        effect.animator = go.AddComponent<Animator>();
        effect.animator.clipLength = 0.5f;
        effect.animator.endMessage = "OnAnimationDone";
        return go;
    }

    static GameObject BuildShopChargePopup()
    {
        // The cell template is its own root, not a child of the popup, and goes to the table as
        // cellPrefab; its BuyButton is bound to this template's CellButtonClick.
        GameObject cell = new GameObject("ShopChargePopupCell");
        ShopChargePopupCell popupCell = cell.AddComponent<ShopChargePopupCell>();
        popupCell.nameLabel = Label("NameLabel", cell, "");
        popupCell.costLabel = Label("CostLabel", cell, "");
        popupCell.timeLeftLabel = Label("TimeLeftLabel", cell, "");
        popupCell.iconTexture = Make("Icon", cell, -200, 0).AddComponent<UITexture>();
        Button("BuyButton", cell, popupCell.CellButtonClick);

        GameObject go = Popup("ShopChargePopup");
        ShopChargePopup popup = go.AddComponent<ShopChargePopup>();
        popup.table = Make("Table", go, 0, 0).AddComponent<UITableEx>();
        // Scroll view and table sit on the Table object itself.
        popup.table.scrollView = popup.table.gameObject.AddComponent<UIScrollView>();
        popup.table.table = popup.table.gameObject.AddComponent<UITable>();
        popup.table.cellPrefab = cell;
        Button("ShopCloseButton", go, () => ShopChargeManager.Instance.HideShopChargePopup());
        return go;
    }

    static GameObject BuildExitPopup()
    {
        GameObject go = Popup("ExitPopup");
        go.AddComponent<ExitPopup>();
        Button("ConfirmButton", go, () => ShopChargeManager.Instance.TrueExitGame());
        Button("CancelButton", go, () => ShopChargeManager.Instance.HideExitPopup());
        return go;
    }

    static GameObject BuildMessagePopup()
    {
        GameObject go = Popup("MessagePopup");
        go.AddComponent<MessagePopup>().messageLabel = Label("MessageLabel", go, "");
        Button("MessageCloseButton", go, () => ShopChargeManager.Instance.HideMessagePopup());
        return go;
    }

    /// <summary>
    /// Popups are built inactive, so PopupBase.OnEnable, and with it FinishShowing, runs only once
    /// one is activated.
    /// </summary>
    static GameObject Popup(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Make(string name, GameObject parent, float x, float y, float z = 0)
    {
        GameObject go = new GameObject(name);
        // Parenting comes before localPosition, so x, y and z are relative to the parent; with no
        // parent they are world coordinates.
        if (parent != null)
            go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static UILabel Label(string name, GameObject parent, string text)
    {
        // Labels sit at their parent's origin.
        UILabel label = Make(name, parent, 0, 0).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static UISprite Sprite(GameObject go, string spriteName)
    {
        UISprite sprite = go.AddComponent<UISprite>();
        sprite.spriteName = spriteName;
        return sprite;
    }

    static void Button(string name, GameObject parent, EventDelegate.Callback onClick)
    {
        // Every button is placed 100 below its parent; UICamera.Click sends OnClick, which runs
        // this list.
        EventDelegate.Add(Make(name, parent, 0, -100).AddComponent<UIButton>().onClick, onClick);
    }

    static void Collider(GameObject go, float width, float height, bool isTrigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        // Depth is fixed at 100 for every box.
        box.size = new Vector3(width, height, 100);
        box.isTrigger = isTrigger;
    }

    /// <summary>
    /// Two scrolling pieces half a span apart, switched together.
    /// </summary>
    static SplitBar Bar(string name, GameObject parent, string spriteName)
    {
        // Start and end are children of the bar at y -960 and 960; piece i sits at -480 + 960 i,
        // so at -480 and 480, 960 apart in the 1920 span.
        SplitBar bar = Make(name, parent, 0, 0).AddComponent<SplitBar>();
        Transform start = Make(name + "Start", bar.gameObject, 0, -960).transform;
        Transform end = Make(name + "End", bar.gameObject, 0, 960).transform;
        Scroller[] pieces = new Scroller[2];
        for (int i = 0; i < 2; i++)
        {
            pieces[i] = Make(name + (i + 1), bar.gameObject, 0, -480 + 960 * i).AddComponent<Scroller>();
            Sprite(pieces[i].gameObject, spriteName);
            pieces[i].startPosition = start;
            pieces[i].endPosition = end;
            pieces[i].scrollDirection = Scroller.ScrollDirection.Vertical;
            pieces[i].speed = 600;
        }
        // splitBar01 gets the lower piece and splitBar02 the upper one.
        bar.splitBar01 = pieces[0];
        bar.splitBar02 = pieces[1];
        return bar;
    }
}
