/*
 * Builds the whole game scene in code between Engine.BeginScene and Engine.EndScene. It first
 * registers the explosion, ship, identifier and asteroid templates under the names Game loads them
 * by, then creates the camera, the Game component with its settings, localization, the black hole,
 * four trigger boundaries, the ship selector and the UI canvas with every menu. Small helpers
 * create a GameObject with its components in one call, and UI ones always get a RectTransform.
 * Later steps depend on earlier ones, such as Game needing its black hole and the MenuManager its
 * menu list.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WonkyShip.Shared;

/// <summary>
/// The start: builds what the game's scene holds, with the real components and their settings, and
/// registers the prefab templates. Nothing is drawn, so there is no art; images are blank.
/// </summary>
public static class SceneSetup
{
    /// <summary>
    /// Handed to Game.positionY and used for the top boundary, so the ship's drop height and the
    /// boundaries agree.
    /// </summary>
    public const float positionY = 2f;

    public static void Load()
    {
        Engine.BeginScene();

        // Templates come first so anything built later that looks them up by name finds them.
        RegisterTemplates();

        Camera camera = Node("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
        camera.tag = "MainCamera";
        // Orthographic size 10 shows 20 units of height, from -10 to 10 around the camera at y 0.
        camera.orthographicSize = 10;
        // z -10 puts the camera in front of the 2D scene at z 0.
        camera.transform.position = new Vector3(0, 0, -10);
        Node("EventSystem", null, typeof(EventSystem));

        // Settings are written after the component exists, overriding its field defaults; several
        // only repeat them.
        Game game = Node("Game", null, typeof(Game)).GetComponent<Game>();
        game.serverUrl = "localhost";
        game.maxPlayers = Constants.maxPlayers;
        game.positionY = positionY;
        game.gamesBetweenAds = 3;
        game.versionNumber = "1.0.0";
        // Seven values, as many as there are ship templates, rising from 0.
        game.shipUnlockPoints = new[] { 0, 500, 1000, 2000, 3500, 5000, 7500 };

        BuildLocalizationSetter();

        // Game's Update reads blackHole.inDanger on every running frame, so this must be set.
        game.blackHole = Node("BlackHole", null, typeof(BlackHole)).GetComponent<BlackHole>();
        // Below the camera's lower edge at -10.
        game.blackHole.transform.position = new Vector3(0, -14);

        // Around the play area; the top one above where a ship drops in from.
        Boundary("BoundaryTop", new Vector2(0, positionY + 24), new Vector2(20, 4));
        // Boxes are centred on their positions: with positionY 2 the top one spans y 24 to 28,
        // above the drop height of 22, and this one spans -14 to -10.
        Boundary("BoundaryBottom", new Vector2(0, -12), new Vector2(20, 4));
        // The side boxes are 4 wide and 28 tall: left spans x -10 to -6 and right 6 to 10, both
        // from y -14 to 14.
        Boundary("BoundaryLeft", new Vector2(-8, 0), new Vector2(4, 28));
        Boundary("BoundaryRight", new Vector2(8, 0), new Vector2(4, 28));

        BuildShipSelector();
        BuildCanvas();

        Node("KeyChainDebug", null, typeof(KeyChainDebug));

        Engine.EndScene();
    }

    static GameObject Node(string name, Transform parent, params Type[] components)
    {
        // Passing the types makes the object with those components already added.
        GameObject go = new GameObject(name, components);
        // false keeps the local position, rotation and scale as set; a null parent leaves the
        // object at the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject UINode(string name, Transform parent, params Type[] components)
    {
        // RectTransform comes first so the object is made with it instead of a plain Transform,
        // which UI layout needs.
        return Node(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = UINode(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static Text Localized(string name, Transform parent, Localization.Keys key, int cjkSize = 0)
    {
        // Every localized label gets size 40 and upper-cased text.
        Text label = Label(name, parent);
        label.fontSize = 40;
        LocalizedText localized = label.gameObject.AddComponent<LocalizedText>();
        localized.localizationKey = key;
        localized.textOperation = LocalizedText.TextOperation.ToUpper;
        // cjkSize 0 means no overrides, as an empty array rather than null; 48 gives four
        // overrides of 48, one per CJK language.
        localized.sizeOverrrides = cjkSize == 0 ? new LocalizedText.FontSizeOverride[0] : CjkSizes(cjkSize);
        return label;
    }

    static LocalizedText.FontSizeOverride[] CjkSizes(int size)
    {
        // The same four languages that get the CJK font in BuildLocalizationSetter.
        return new[] { Localization.Languages.Japanese, Localization.Languages.Korean, Localization.Languages.SimplifiedChinese, Localization.Languages.TraditionalChinese }
            .Select(language => new LocalizedText.FontSizeOverride { language = language, size = size }).ToArray();
    }

    static T Widget<T>(string name, Transform parent, params Type[] more) where T : Component
    {
        // T leads the type list and the extra types are added beside it; the T component is
        // returned.
        return UINode(name, parent, new[] { typeof(T) }.Concat(more).ToArray()).GetComponent<T>();
    }

    static void Boundary(string name, Vector2 position, Vector2 size)
    {
        // Made directly, not through Node, so it sits at the root at a world position.
        GameObject boundary = new GameObject(name);
        boundary.transform.position = position;
        BoxCollider2D box = boundary.AddComponent<BoxCollider2D>();
        box.size = size;
        // A trigger reports overlaps without blocking; ShipBoundary sits on the same object.
        box.isTrigger = true;
        boundary.AddComponent<ShipBoundary>();
    }

    static void BuildLocalizationSetter()
    {
        LocalizationSetter setter = Node("LocalizationSetter", null, typeof(LocalizationSetter)).GetComponent<LocalizationSetter>();
        // English until the setter picks another.
        setter.language = Localization.Languages.English;
        // Each entry maps one or more system languages to a game language; plain Chinese goes to
        // Simplified Chinese.
        setter.languageAssignments = new[]
        {
            Assign(Localization.Languages.English, SystemLanguage.English),
            Assign(Localization.Languages.French, SystemLanguage.French),
            Assign(Localization.Languages.German, SystemLanguage.German),
            Assign(Localization.Languages.Italian, SystemLanguage.Italian),
            Assign(Localization.Languages.Japanese, SystemLanguage.Japanese),
            Assign(Localization.Languages.Korean, SystemLanguage.Korean),
            Assign(Localization.Languages.Portugese, SystemLanguage.Portuguese),
            Assign(Localization.Languages.Russian, SystemLanguage.Russian),
            Assign(Localization.Languages.SimplifiedChinese, SystemLanguage.ChineseSimplified, SystemLanguage.Chinese),
            Assign(Localization.Languages.Spanish, SystemLanguage.Spanish),
            Assign(Localization.Languages.TraditionalChinese, SystemLanguage.ChineseTraditional)
        };
        // One font object, only named, shared by all four CJK languages.
        Font cjk = new Font { name = "CJK" };
        setter.fontReplacements = new[] { Localization.Languages.Japanese, Localization.Languages.Korean, Localization.Languages.SimplifiedChinese, Localization.Languages.TraditionalChinese }
            .Select(language => new LocalizationSetter.FontReplacement { language = language, font = cjk }).ToArray();
    }

    static LocalizationSetter.LanguageAssignments Assign(Localization.Languages language, params SystemLanguage[] systemLanguages)
    {
        // params lets one game language take several system languages; the comment field holds the
        // language's name as a label.
        return new LocalizationSetter.LanguageAssignments { comment = language.ToString(), systemLanguages = systemLanguages, assignedLanguage = language };
    }

    /// <summary>
    /// Ship id n is "Ship" + n; the booster strength lifts it with both boosters on and flips it with one.
    /// </summary>
    static void RegisterTemplates()
    {
        // One explosion template shared by all ships and asteroids.
        GameObject explosion = Node("Explosion", null, typeof(ParticleSystem));
        Resources.Register("Explosion", explosion);

        // Ids 0 to 6 give Ship0 to Ship6; Game loads "Ship" plus the selected id, and its store
        // table maps items to ids 1 to 6, leaving 0 without a store item.
        for (int id = 0; id <= 6; id++)
        {
            // The PhotonView lets PhotonNetwork.Instantiate create these ships.
            GameObject root = Node("Ship" + id, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(PhotonView));
            Rigidbody2D body = root.GetComponent<Rigidbody2D>();
            // The same physics for every ship; only the name differs between templates.
            body.inertia = 0.1f;
            body.drag = 1f;
            body.angularDrag = 1f;
            Ship ship = root.AddComponent<Ship>();
            ship.boosterStrength = 1.1f;
            ship.explosionPrefab = explosion;
            // Three colour choices: white and light red and blue tints.
            ship.shipPlayerColors = new[] { Color.white, new Color(1, 0.4f, 0.4f, 1), new Color(0.4f, 0.6f, 1, 1) };
            ship.shipVisual = Node("Visual", root.transform, typeof(MeshRenderer)).transform;
            ship.shipRenderer = ship.shipVisual.GetComponent<MeshRenderer>();

            // Boosters sit half a unit left and right of centre; their audio, particles, light and
            // flame renderers are looked up once so Ship holds direct references.
            ship.leftBooster = Booster("LeftBooster", root.transform, -0.5f);
            ship.leftBoosterAudio = ship.leftBooster.GetComponent<AudioSourceController>();
            ship.leftBoosterParticles = ship.leftBooster.GetComponent<ParticleSystem>();
            ship.leftBoosterLight = ship.leftBooster.GetComponent<Light>();
            ship.leftBoosterObjects = ship.leftBooster.GetComponentsInChildren<MeshRenderer>();
            ship.rightBooster = Booster("RightBooster", root.transform, 0.5f);
            ship.rightBoosterAudio = ship.rightBooster.GetComponent<AudioSourceController>();
            ship.rightBoosterParticles = ship.rightBooster.GetComponent<ParticleSystem>();
            ship.rightBoosterLight = ship.rightBooster.GetComponent<Light>();
            ship.rightBoosterObjects = ship.rightBooster.GetComponentsInChildren<MeshRenderer>();

            // A trigger circle of radius 2 around the ship, much wider than an asteroid's 0.4,
            // with ShipCloseCall pointing back at its ship.
            CircleCollider2D closeCall = Node("CloseCall", root.transform, typeof(CircleCollider2D)).GetComponent<CircleCollider2D>();
            closeCall.radius = 2f;
            closeCall.isTrigger = true;
            closeCall.gameObject.AddComponent<ShipCloseCall>().ship = ship;
            Resources.Register("Ship" + id, root);
        }

        GameObject identifier = Node("PlayerIdentifier", null, typeof(PointConstraint), typeof(SpriteRenderer));
        // The name text floats 1.2 units above the identifier.
        Node("Name", identifier.transform, typeof(TextMesh)).transform.localPosition = new Vector3(0, 1.2f);
        Resources.Register("PlayerIdentifier", identifier);

        GameObject asteroid = Node("Asteroid", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(GravityObject));
        // Registered as "Asteroid", the name Game's asteroidPrefab defaults to.
        asteroid.tag = "Obstacle";
        asteroid.GetComponent<CircleCollider2D>().radius = 0.4f;
        // A trigger, so it reports overlaps but gets no collision response.
        asteroid.GetComponent<CircleCollider2D>().isTrigger = true;
        asteroid.GetComponent<GravityObject>().explosionPrefab = explosion;
        Resources.Register("Asteroid", asteroid);
    }

    static Transform Booster(string name, Transform ship, float x)
    {
        GameObject booster = Node(name, ship, typeof(ParticleSystem), typeof(Light), typeof(AudioSource), typeof(AudioSourceController));
        // y -0.5 puts both boosters below the ship's centre.
        booster.transform.localPosition = new Vector3(x, -0.5f);
        Node("Flame", booster.transform, typeof(MeshRenderer));
        return booster.transform;
    }

    /// <summary>
    /// Seven ships side by side; ships 1 to 6 carry a lock icon and an unlock text with a coin icon.
    /// </summary>
    static void BuildShipSelector()
    {
        GameObject carousel = new GameObject("ShipSelector");
        carousel.transform.position = new Vector3(0, 0);
        Camera noBloom = Node("NoBloomCamera", null, typeof(Camera)).GetComponent<Camera>();
        // Six slots for ships 1 to 6; ship 0 has no lock, so slot i - 1 belongs to ship i.
        Image[] lockIcons = new Image[6];
        Text[] unlockText = new Text[6];

        for (int i = 0; i <= 6; i++)
        {
            GameObject display = Node("Ship" + i, carousel.transform);
            // Displays 3 units apart: ship 0 at x 0, ship 6 at x 18.
            display.transform.localPosition = new Vector3(i * 3f, 0);
            Node("Model", display.transform, typeof(MeshRenderer));
            if (i > 0)
            {
                lockIcons[i - 1] = Widget<Image>("Lock", display.transform);
                unlockText[i - 1] = Label("UnlockText", display.transform);
                // The coin icon hangs under the unlock text.
                UINode("Coin", unlockText[i - 1].transform, typeof(Image));
            }
        }

        // Added after the displays and arrays exist, then handed them.
        ShipSelector selector = carousel.AddComponent<ShipSelector>();
        selector.scrollSpeed = 0.5f;
        selector.noBloomCamera = noBloom;
        selector.lockIcons = lockIcons;
        selector.unlockText = unlockText;
    }

    static void BuildCanvas()
    {
        // Both the size and the scaler's reference resolution are 720 by 1280, a portrait layout.
        GameObject canvas = UINode("Canvas", null, typeof(CanvasScaler), typeof(AudioSource));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(720, 1280);
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(720, 1280);
        Transform root = canvas.transform;

        MenuManager manager = canvas.AddComponent<MenuManager>();
        manager.flashingColors = new[] { Color.white, new Color(1, 0.85f, 0.2f, 1), new Color(0.3f, 0.9f, 1, 1) };
        manager.speechBubbleOffset = new Vector2(0, 150);

        manager.gameLogo = Widget<CanvasGroup>("GameLogo", root, typeof(Image));
        Label("Coins", manager.gameLogo.transform, "0");
        // The logo image and the coin icon together.
        manager.logoImages = new[] { manager.gameLogo.GetComponent<Image>(), Widget<Image>("CoinIcon", manager.gameLogo.transform) };
        manager.mainMenuButton = Widget<CanvasGroup>("MainMenuButton", root, typeof(Button));
        Localized("Label", manager.mainMenuButton.transform, Localization.Keys.MENU);

        // One instance of each menu, in this order.
        manager.menus = new Menu[]
        {
            BuildBoot(root),
            BuildMain(root),
            BuildHUD(root),
            BuildGameOver(root),
            BuildLeaderboard(root),
            BuildCredits(root),
            BuildNewShip(root),
            BuildDebug(root),
            BuildResults(root)
        };

        manager.PopupDialog = UINode("PopupDialog", root, typeof(Image));
        Label("Header", manager.PopupDialog.transform);
        Label("Body", manager.PopupDialog.transform);
        UINode("Animation", manager.PopupDialog.transform, typeof(DOTweenVisualManager));
        Button close = Widget<Button>("CloseButton", manager.PopupDialog.transform);
        Localized("Close", close.transform, Localization.Keys.CLOSE);
        GameObject popup = manager.PopupDialog;
        // The lambda captures the local popup, so Close hides this dialog.
        close.onClick.AddListener(() => popup.SetActive(false));

        manager.speechBubble = UINode("SpeechBubble", root, typeof(Image));
        Label("Speech", manager.speechBubble.transform);
        // Hidden until needed.
        manager.speechBubble.SetActive(false);
        manager.fpsText = Label("FPS", root);
    }

    static T Menu<T>(string name, Transform root) where T : Menu
    {
        // Every menu gets a CanvasGroup beside its menu component.
        return Widget<T>(name, root, typeof(CanvasGroup));
    }

    static Menu BuildBoot(Transform root)
    {
        Menu_Boot boot = Menu<Menu_Boot>("BootMenu", root);
        boot.displayDuration = 2f;
        Localized("Title", boot.transform, Localization.Keys.WONKY_SHIP);
        return boot;
    }

    static Menu BuildMain(Transform root)
    {
        Menu_Main main = Menu<Menu_Main>("MainMenu", root);
        Transform menu = main.transform;

        main.playButtonLayout = Widget<LayoutElement>("PlayPanel", menu, typeof(CanvasGroup));
        // The play label gets CJK size 48.
        Localized("Label", Widget<Button>("PlayButton", main.playButtonLayout.transform).transform, Localization.Keys.PLAY, 48);

        main.multiplayerLayout = Widget<LayoutElement>("MultiplayerPanel", menu, typeof(CanvasGroup));
        main.multiplayerLayout.preferredHeight = 120;
        main.multiplayerButton = Widget<Button>("MultiplayerButton", main.multiplayerLayout.transform);
        main.multiplayerText = Localized("Label", main.multiplayerButton.transform, Localization.Keys.MULTIPLAYER);
        main.searchingText = Label("SearchingText", main.multiplayerLayout.transform);
        main.backMenuButtonGroup = Widget<CanvasGroup>("CancelButton", main.multiplayerLayout.transform, typeof(Button));

        main.iconPanelLayout = Widget<LayoutElement>("IconPanel", menu, typeof(CanvasGroup));
        Transform icons = main.iconPanelLayout.transform;
        main.audioButton = Widget<Toggle>("AudioToggle", icons, typeof(Image));
        main.restorePurchaseButton = Widget<Button>("RestorePurchasesButton", icons, typeof(Image));
        main.invertControlsButton = Widget<Button>("InvertControlsButton", icons, typeof(Image));
        Localized("Label", Widget<Button>("LeaderboardButton", icons).transform, Localization.Keys.LEADERBOARDS);
        Localized("Label", Widget<Button>("CreditsButton", icons).transform, Localization.Keys.CREDITS);
        Widget<Button>("FacebookShareButton", icons, typeof(Image));

        // A named clip with no sound data.
        main.countDownAudio = new AudioClip { name = "countdown" };
        main.nameShipReminder = UINode("NameShipReminder", menu, typeof(Image));
        Localized("Label", main.nameShipReminder.transform, Localization.Keys.NAME_YOUR_SHIP);
        // Starts hidden.
        main.nameShipReminder.SetActive(false);
        return main;
    }

    static Menu BuildHUD(Transform root)
    {
        Menu_HUD hud = Menu<Menu_HUD>("HUD", root);
        Transform menu = hud.transform;
        hud.scoreText = Label("Score", menu, "0");
        hud.scoreMultiplier = Label("Multiplier", menu);
        hud.countdownText = Label("Callout", menu);
        hud.warningImage = Widget<Image>("AsteroidWarning", menu);

        hud.helpPanel = UINode("HelpPanel", menu, typeof(CanvasGroup));
        UINode("LeftHand", hud.helpPanel.transform, typeof(Image), typeof(DOTweenVisualManager));
        UINode("RightHand", hud.helpPanel.transform, typeof(Image), typeof(DOTweenVisualManager));
        hud.leftBoosterText = Label("LeftThruster", hud.helpPanel.transform);
        hud.rightBoosterText = Label("RightThruster", hud.helpPanel.transform);
        return hud;
    }

    static Menu BuildGameOver(Transform root)
    {
        Menu_GameOver gameOver = Menu<Menu_GameOver>("GameOverMenu", root);
        Transform menu = gameOver.transform;
        Localized("Title", menu, Localization.Keys.GAME_OVER);
        gameOver.scoreHeader = Localized("ScoreHeader", menu, Localization.Keys.SCORE);
        gameOver.scoreText = Label("Score", menu);
        gameOver.flipBonusText = Label("FlipBonus", menu);
        gameOver.nearMissBonusText = Label("NearMissBonus", menu);
        gameOver.highScoreText = Label("HighScore", menu);
        gameOver.doubleCurrency = Label("Coins", menu);

        gameOver.retryButton = Widget<Button>("RetryButton", menu);
        gameOver.replayButtonText = Localized("Label", gameOver.retryButton.transform, Localization.Keys.RETRY);
        gameOver.removeAdsButton = UINode("RemoveAdsButton", menu, typeof(Button));
        Label("Label", gameOver.removeAdsButton.transform);
        gameOver.watchAdButton = UINode("WatchAdButton", menu, typeof(Button));
        Localized("Label", gameOver.watchAdButton.transform, Localization.Keys.WATCH_AD);
        gameOver.rateButton = UINode("RateButton", menu, typeof(Button));
        Localized("Label", gameOver.rateButton.transform, Localization.Keys.RATE_GAME);
        Widget<Button>("ShareTwitterButton", menu, typeof(Image));
        Widget<Button>("ShareFacebookButton", menu, typeof(Image));
        Widget<Button>("ShareGoogleButton", menu, typeof(Image));
        return gameOver;
    }

    static Menu BuildLeaderboard(Transform root)
    {
        Menu_Leaderboard leaderboard = Menu<Menu_Leaderboard>("LeaderboardMenu", root);
        Transform menu = leaderboard.transform;

        // Tabs in order weekly, global, friends, each named after its key, e.g. "WEEKLYTab".
        Localization.Keys[] tabs = { Localization.Keys.WEEKLY, Localization.Keys.GLOBAL, Localization.Keys.FRIENDS };
        leaderboard.leaderboards = tabs.Select(key =>
        {
            Button tab = Widget<Button>(key + "Tab", menu, typeof(CanvasGroup), typeof(DOTweenAnimation));
            Localized("Label", tab.transform, key).gameObject.AddComponent<ColorFlash>();
            return tab;
        }).ToArray();

        leaderboard.leadersCanvas = Widget<CanvasGroup>("Leaders", menu);
        // Ten rows, Row1 to Row10, each with a name and a score label.
        leaderboard.items = Enumerable.Range(1, 10).Select(row =>
        {
            LeaderBoardItem item = Widget<LeaderBoardItem>("Row" + row, leaderboard.leadersCanvas.transform);
            item.playerName = Label("Name", item.transform);
            item.score = Label("Score", item.transform);
            return item;
        }).ToArray();

        leaderboard.fbLogin = UINode("FacebookLogin", menu, typeof(Button));
        Localized("Label", leaderboard.fbLogin.transform, Localization.Keys.LOGIN_TO_PLAY);
        leaderboard.loadingImage = UINode("Loading", menu, typeof(Image));
        leaderboard.nameInput = Widget<InputField>("NameInput", menu);
        Localized("Placeholder", leaderboard.nameInput.transform, Localization.Keys.ENTER_NAME_TEXT);
        leaderboard.previousPageButton = Widget<Button>("PreviousPage", menu);
        leaderboard.nextPageButton = Widget<Button>("NextPage", menu);
        // The rank label sits inside a button panel.
        leaderboard.currentRank = Label("Rank", UINode("RankPanel", menu, typeof(Button)).transform);
        Widget<Button>("ChallengeButton", menu, typeof(Image));
        return leaderboard;
    }

    static Menu BuildCredits(Transform root)
    {
        Menu_Credits credits = Menu<Menu_Credits>("CreditsMenu", root);
        Transform menu = credits.transform;
        Localized("Title", menu, Localization.Keys.CREDITS);
        Localized("Developer", menu, Localization.Keys.DEVELOPER);
        Localized("Publisher", menu, Localization.Keys.PUBLISHED_BY);
        // Its LocalizedText has no size overrides; the added LocalizedFont carries CJK size 30.
        Localized("Support", menu, Localization.Keys.SUPPORT_WS).gameObject.AddComponent<LocalizedFont>().sizeOverrrides = CjkSizes(30);
        credits.image1 = Widget<Image>("DeveloperLogo", menu);
        credits.image2 = Widget<Image>("PublisherLogo", menu);
        return credits;
    }

    static Menu BuildNewShip(Transform root)
    {
        Menu_NewShipMenu newShip = Menu<Menu_NewShipMenu>("NewShipMenu", root);
        Transform menu = newShip.transform;
        Localized("Title", menu, Localization.Keys.NEW_SHIP_UNLOCKED);
        newShip.shipImage = Widget<RawImage>("ShipImage", menu);
        Localized("TapToContinue", menu, Localization.Keys.TAP_TO_CONTINUE);
        return newShip;
    }

    static Menu BuildDebug(Transform root)
    {
        Menu_Debug debug = Menu<Menu_Debug>("DebugMenu", root);
        // Shows the language current when the scene is built.
        debug.languageText = Label("Language", debug.transform, Localization.currentLanguage.ToString());
        Widget<InputField>("GamesBetweenAds", debug.transform);
        return debug;
    }

    static Menu BuildResults(Transform root)
    {
        Menu_MultiplayerResultMenu results = Menu<Menu_MultiplayerResultMenu>("MultiplayerResultsMenu", root);
        Transform menu = results.transform;
        UINode("Animation", menu, typeof(DOTweenVisualManager));
        results.playerNameText = Label("Winner", menu);
        // One place label per player, Place1 to PlaceN for N = Constants.maxPlayers, each named
        // "Name".
        results.playerPositions = Enumerable.Range(1, Constants.maxPlayers)
            .Select(place => Label("Name", UINode("Place" + place, menu).transform)).ToArray();
        Localized("TapToContinue", menu, Localization.Keys.TAP_TO_CONTINUE);
        return results;
    }
}
