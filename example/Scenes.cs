/*
 * Builds each scene and prefab as the Unity editor's files would hold them: the objects, names,
 * tags, colliders and Inspector fields the scripts look up, with blank placeholder art and sound.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Read only when the Menu builder runs, where it becomes TGCustomAds.m_getListUrl. Changing it
    /// later affects only later Menu loads.
    /// </summary>
    public static string AdsListUrl;

    /// <summary>
    /// The registered names are the ones Engine.LoadLevelNow takes. Host loads "Menu" right after
    /// this call.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Menu", Menu);
        Engine.RegisterScene("GamePlay", GamePlay);
        Engine.RegisterScene("Leaderboard", Leaderboard);
        Engine.RegisterScene("Store", Store);
        Engine.RegisterScene("Achievements", Achievements);
    }

    // ---- building blocks ----
    static GameObject Obj(string name, Transform parent, float x, float y, float z, string tag = null)
    {
        GameObject go = new GameObject(name);
        // The tag is set only when one is given, so untagged helpers keep the default tag.
        if (tag != null) go.tag = tag;
        // The parent is set before localPosition, so the coordinates are relative to the parent.
        // With a null parent they are world coordinates.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Each texture is a blank 64x64 image whose name records which art it stands for, such as
    /// "PlayButtonNormal".
    /// </summary>
    static Texture2D Tex(string name) { return new Texture2D(64, 64) { name = name }; }
    static AudioClip Clip(string name) { return new AudioClip(name); }

    static Renderer Shown(GameObject go)
    {
        // Every shown object gets its own material and texture named after the object, so changing
        // one object's texture leaves the others alone.
        Renderer r = go.AddComponent<Renderer>();
        r.sharedMaterial = new Material { name = go.name, mainTexture = Tex(go.name) };
        return r;
    }

    static BoxCollider Box(GameObject go, float sx, float sy, float sz, bool trigger = false)
    {
        // Boxes are solid colliders unless trigger is passed. Flat UI pieces use a depth of 0.05.
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(sx, sy, sz);
        box.isTrigger = trigger;
        return box;
    }

    static GameObject Area(string tag, Transform parent, float x, float y, float z, float sx, float sy, float sz)
    {
        // The area's name and its tag are both the given tag, and its box is a trigger, so it
        // detects entry without blocking movement.
        GameObject go = Obj(tag, parent, x, y, z, tag);
        Box(go, sx, sy, sz, true);
        return go;
    }

    static GameObject Button(string name, Transform parent, float x, float y, float z, float w = 1.5f, float h = 0.6f, bool toggle = false)
    {
        // Buttons carry the "Button" tag, a renderer and a w by h collider, so Host.Tap's raycast
        // can hit them. ButtonState gets separate normal and pressed textures. Toggle is used for
        // the sound buttons.
        GameObject go = Obj(name, parent, x, y, z, "Button");
        Shown(go);
        Box(go, w, h, 0.05f);
        ButtonState state = go.AddComponent<ButtonState>();
        state.m_texture1 = Tex(name + "Normal");
        state.m_texture2 = Tex(name + "Pressed");
        state.m_isToggle = toggle;
        return go;
    }

    static TextMesh Text(string name, Transform parent, float x, float y, float z, string text = "")
    {
        GameObject go = Obj(name, parent, x, y, z);
        Shown(go);
        TextMesh t = go.AddComponent<TextMesh>();
        // Text defaults to empty, and Host.Show leaves empty texts out.
        t.text = text;
        return t;
    }

    static Camera OrthoCamera()
    {
        // The camera sits at z -10 with the "MainCamera" tag, so Camera.main finds it. Objects at
        // smaller z are nearer to it and win raycasts over objects behind.
        Camera cam = Obj("Main Camera", null, 0, 0, -10, "MainCamera").AddComponent<Camera>();
        cam.orthographic = true;
        return cam;
    }

    static GameObject Background(Transform parent, float z)
    {
        GameObject bg = Obj("Background", parent, 0, 0, z);
        Shown(bg);
        // The 20 by 12 box fills the view, so it takes taps that would otherwise reach objects
        // behind an overlay.
        Box(bg, 20, 12, 0.05f);
        return bg;
    }

    /// <summary>A full-screen prefab with its script, a background that takes the taps, and a message.</summary>
    static GameObject Overlay<T>(string name, string message) where T : MonoBehaviour
    {
        // The builder is handed to Engine.Prefab rather than run here, so nothing is built at
        // scene load.
        return Engine.Prefab(() =>
        {
            // At z -3 the overlay stands in front of scene items at z 0. Its message, at -0.1
            // relative, is in front of its own background.
            GameObject overlay = Obj(name, null, 0, 0, -3);
            overlay.AddComponent<T>();
            Background(overlay.transform, 0);
            Text("Message", overlay.transform, 0, 0, -0.1f, message);
            return overlay;
        });
    }

    // ---- Menu ----
    static void Menu()
    {
        OrthoCamera();
        GameObject menuGO = Obj("MenuController", null, 0, 0, 0, "MenuController");
        // The menu music plays from an AudioSource on the same object as MenuController.
        menuGO.AddComponent<AudioSource>().clip = Clip("MenuMusic");
        MenuController menu = menuGO.AddComponent<MenuController>();
        menu.m_buttonAudioClip = Clip("ButtonClick");
        // The play button is 3 by 1, larger than the default 1.5 by 0.6.
        Button("PlayButton", null, 0, 1.5f, 0, 3, 1);
        Button("HelpButton", null, -3, -1, 0);
        Button("LeaderboardButton", null, 0, -1, 0);
        // The sound toggle is the only menu button kept in a MenuController field.
        menu.m_soundButton = Button("SoundButton", null, 3, -1, 0, 1.5f, 0.6f, true);
        Button("MoreFreeAppsButton", null, 6, -1, 0);
        menu.m_helpScreenPrefab = Engine.Prefab(() =>
        {
            // The help screen sits at z -2, in front of the menu. Its close button, at -0.1
            // relative, lies in front of its own background and so can be hit.
            GameObject help = Obj("HelpScreen", null, 0, 0, -2);
            help.AddComponent<HelpScreenController>().m_buttonAudioClip = Clip("ButtonClick");
            Background(help.transform, 0);
            Button("CloseButton", help.transform, 6.5f, 3.5f, -0.1f, 1, 1);
            return help;
        });
        menu.m_loadingScreenPrefab = Overlay<LoadingScreenController>("LoadingScreen", "Loading...");

        GameObject bar = Obj("AdsBar", null, 0, -3.5f, 0, "TGAdsBar");
        TGAdsBarController barController = bar.AddComponent<TGAdsBarController>();
        barController.m_buttons = Enumerable.Range(0, 7).Select(i => Button("AppImage" + (i + 1), bar.transform, -6 + 2 * i, 0.3f, 0, 1.2f, 0.8f)).ToArray();
        barController.m_titles = Enumerable.Range(0, 7).Select(i => Text("AppTitle" + (i + 1), bar.transform, -6 + 2 * i, -0.6f, 0)).ToArray();
        menu.m_adsBar = bar;
        menu.m_adsBarController = barController;

        // The ticker sits in the top-right corner, with a tappable 1.5 square collider.
        GameObject ticker = Obj("AdTicker", null, 6.5f, 3.5f, 0, "TGAdTicker");
        Shown(ticker);
        Box(ticker, 1.5f, 1.5f, 0.05f);
        ticker.AddComponent<TGAdTicker>();

        GameObject adsGO = Obj("TGCustomAds", null, 0, 0, 0, "TGCustomAds");
        // TGCustomAds, TGChartboost and TGVungleAds share one object, which is also the
        // full-screen ad's parent.
        TGCustomAds ads = adsGO.AddComponent<TGCustomAds>();
        ads.m_getListUrl = AdsListUrl;
        adsGO.AddComponent<TGChartboost>();
        adsGO.AddComponent<TGVungleAds>();
        // The ad shows over GamePlay before a run, and TGCustomAds moves it only to the camera's x: it faces
        // GamePlay's camera (at (0, 1.8, -11), looking at the player) just nearer than the in-game menu and fills its view.
        Vector3 view = new Vector3(0, -1.5f, 3).normalized;
        GameObject fullScreen = Obj("FullScreenAd", adsGO.transform, 0, 0, 0);
        FullScreenAdController fullScreenController = fullScreen.AddComponent<FullScreenAdController>();
        // The ad image is 0.8 by 0.5. The close button at (0.25, 0.15) falls inside its top-right
        // quarter, whose half extents are 0.4 and 0.25. At z -0.02 the close button lies in front
        // of the image.
        fullScreenController.m_imageGO = Button("FullScreenAdImageButton", fullScreen.transform, 0, 0, 0, 0.8f, 0.5f);
        Button("CloseButton", fullScreen.transform, 0.25f, 0.15f, -0.02f, 0.05f, 0.05f);
        // Moving 0.36 along the view gives about (0, 1.8 - 0.161, -11 + 0.322), which is (0,
        // 1.639, -10.678).
        fullScreen.transform.position = new Vector3(0, 1.8f, -11) + view * 0.36f;
        // LookRotation turns the ad's forward axis along the view, away from the camera. Its
        // negative local z then faces the camera, which is why the close button's -0.02 puts it in
        // front.
        fullScreen.transform.rotation = Quaternion.LookRotation(view);
        ads.m_fullScreenAdsController = fullScreenController;
        // The ads script and the menu hold the same FullScreenAdController instance.
        menu.m_fullScreenAdsController = fullScreenController;

        // BackWork's atlas list names "MenuAtlas", the atlas that the title and runner sprites
        // read from.
        Obj("BackWork", null, 0, 0, 0).AddComponent<BackWork>().atlasJSONs = new[] { "MenuAtlas" };
        GameObject title = Obj("Title", null, 0, 3.5f, 1);
        SpriteSheet sheet = title.AddComponent<SpriteSheet>();
        // The sprite sheet is given the renderer's own material, so the image it picks is what
        // gets drawn.
        sheet.material = Shown(title).sharedMaterial;
        sheet.atlasFilePath = "MenuAtlas";
        sheet.imageFileName = "title.png";
        GameObject runner = Obj("RunnerIcon", null, -6.5f, 3.5f, 1);
        SpriteSheetAnimation animation = runner.AddComponent<SpriteSheetAnimation>();
        animation.material = Shown(runner).sharedMaterial;
        animation.atlasFilePath = "MenuAtlas";
        // Four frames at 10 fps make one run cycle every 0.4 seconds.
        animation.imageFileName = new[] { "run1.png", "run2.png", "run3.png", "run4.png" };
        animation.enableAnimation = true;
        animation.fps = 10;
    }

    // ---- GamePlay ----
    static GameObject Road(RoadType type, int n)
    {
        // kType1 and kType5 are 20-unit straight pieces. Every other type is a 4-unit turn piece.
        bool straight = type == RoadType.kType1 || type == RoadType.kType5;
        float length = straight ? 20 : 4;
        // Pool pieces start at y -100, out of view. The name carries the enum's integer value and
        // the copy index.
        GameObject road = Obj("Road" + (int)type + "_" + n, null, 0, -100, 0, "Road");
        RoadInfo info = road.AddComponent<RoadInfo>();
        info.m_type = type;
        info.m_length = length;
        GameObject floor = Obj("Floor", road.transform, 0, -0.25f, 0);
        Shown(floor);
        // The floor is 4 wide and 0.5 thick, centred at y -0.25, so its top is at y 0 and it spans
        // -length/2 to length/2 along z.
        Box(floor, 4, 0.5f, length);
        info.m_GOs = new[] { floor };
        // Every piece is entered from the north. kType2 exits west, kType3 east, kType4 both ways,
        // and the straights north.
        info.m_entry = new[] { Direction.kNorth };
        info.m_exit = type == RoadType.kType2 ? new[] { Direction.kWest } : type == RoadType.kType3 ? new[] { Direction.kEast }
            : type == RoadType.kType4 ? new[] { Direction.kWest, Direction.kEast } : new[] { Direction.kNorth };
        // Turn pieces keep these empty arrays rather than nulls. The straight branch below
        // replaces them.
        info.m_goldCoins = new GameObject[0];
        info.m_goldCoinShadows = new GameObject[0];
        info.m_goldCoinPositions = new GameObject[0];
        info.m_hurdlePositions = new GameObject[0];
        info.m_lampPositions = new GameObject[0];
        if (straight)
        {
            var coins = new List<GameObject>();
            var shadows = new List<GameObject>();
            for (int i = 0; i < 5; i++)
            {
                // Five coins at z = -8 + 4i give -8, -4, 0, 4 and 8 along the 20-unit floor, which
                // spans -10 to 10.
                GameObject coin = Obj("GoldCoin", road.transform, 0, 0.3f, -8 + 4 * i, "GoldCoin");
                Shown(coin);
                Box(coin, 1, 0.3f, 0.3f, true);
                GameObject shadow = Obj("GoldCoinShadow", road.transform, 0, 0.01f, -8 + 4 * i);
                Shown(shadow);
                coin.AddComponent<GoldCoin>().m_shadow = shadow;
                coins.Add(coin);
                shadows.Add(shadow);
            }
            info.m_goldCoins = coins.ToArray();
            // One shadow array serves as both the coin shadows and the coin positions, so both
            // fields refer to the same array object.
            info.m_goldCoinShadows = info.m_goldCoinPositions = shadows.ToArray();
            // Straights get one hurdle spot at the centre, one lamp spot at x -2.3 beside the
            // floor's edge, and a power spot 5 units along.
            info.m_hurdlePositions = new[] { Obj("HurdlePosition", road.transform, 0, 0, 0) };
            info.m_lampPositions = new[] { Obj("LampPosition", road.transform, -2.3f, 0, 0) };
            info.m_powerPositioner = Obj("PowerPosition", road.transform, 0, 0, 5);
            // The two side strips are centred at x ±2.5 and are 1 wide, covering 2 to 3 on each
            // side, just outside the 4-wide floor, for the whole length.
            Area("FallOverArea2", road.transform, -2.5f, 0.5f, 0, 1, 1, length);
            Area("FallOverArea2", road.transform, 2.5f, 0.5f, 0, 1, 1, length);
        }
        else
        {
            // The turn area covers the piece's centre. A T piece (kType4) tags it TShapeTurnArea,
            // and single turns tag it TurnArea.
            Area(type == RoadType.kType4 ? "TShapeTurnArea" : "TurnArea", road.transform, 0, 0.5f, 0, 4, 1, 3);
            // The floor spans z -2 to 2, so this 1-deep strip at z 2.5 lies just past the far end.
            Area("FallOverArea", road.transform, 0, 0.5f, 2.5f, 4, 1, 1);
            if (type != RoadType.kType4)
                Area("FallOverArea2", road.transform, type == RoadType.kType2 ? 2.5f : -2.5f, 0.5f, 0, 1, 1, 4);
        }
        return road;
    }

    static GameObject Hurdle(HurdleType type, string tag, float y, float height, bool trigger, bool body)
    {
        // Hurdles share their name and tag and wait at z -100, out of view.
        GameObject hurdle = Obj(tag, null, 0, y, -100, tag);
        Shown(hurdle);
        // A height of 0, used for lamp posts, leaves the hurdle with no collider.
        if (height > 0)
            Box(hurdle, 4, height, 0.3f, trigger);
        hurdle.AddComponent<HurdleInfo>().m_type = type;
        // Barricades and bicycles get a Rigidbody with gravity off, so they keep their height.
        if (body)
            hurdle.AddComponent<Rigidbody>().useGravity = false;
        return hurdle;
    }

    static GameObject Power(PowerType type, string tag)
    {
        // The power's trigger is 1.2 tall and centred at y 0.6, so it spans y 0 to 1.2, the
        // player's full height.
        GameObject power = Obj(tag, null, 0, 0.6f, -100, tag);
        Shown(power);
        Box(power, 1.5f, 1.2f, 0.5f, true);
        power.AddComponent<PowerInfo>().m_type = type;
        return power;
    }

    static PowerBar Bar(int i, Transform parent)
    {
        // Bars 1 to 4 stack at y = 0.12 - 0.04i, which gives 0.08, 0.04, 0 and -0.04.
        PowerBar bar = Obj("PowerBar" + i, parent, -0.34f, 0.12f - 0.04f * i, 0).AddComponent<PowerBar>();
        bar.m_fill = Obj("Fill", bar.transform, 0, 0, 0);
        Shown(bar.m_fill);
        bar.m_heightWhenFull = 0.2f;
        bar.m_thumnail = Obj("Thumbnail", bar.transform, -0.03f, 0, 0);
        Shown(bar.m_thumnail);
        bar.m_flyingPowerThumbnailImage = Tex("FlyingPowerThumbnail");
        bar.m_magnetPowerThumbnailImage = Tex("MagnetPowerThumbnail");
        bar.m_fastRunPowerThumbnailImage = Tex("FastRunPowerThumbnail");
        bar.m_2XScoringPowerThumbnailImage = Tex("2XScoringPowerThumbnail");
        return bar;
    }

    static void GamePlay()
    {
        RoadType[] roads = { RoadType.kType1, RoadType.kType2, RoadType.kType3, RoadType.kType4 };
        var pool = new List<GameObject>();
        foreach (RoadType type in roads)
            for (int i = 0; i < (type == RoadType.kType1 ? 10 : 3); i++) pool.Add(Road(type, i));

        var hurdles = new List<GameObject>();
        for (int i = 0; i < 6; i++)
        {
            hurdles.Add(Hurdle(HurdleType.kType1, "ObstacleLeg", 0.15f, 0.3f, false, false));
            hurdles.Add(Hurdle(HurdleType.kType2, "ObstacleHead", 0.9f, 1.1f, true, false));
            hurdles.Add(Hurdle(HurdleType.kType3, "Barricade1", 0.15f, 0.3f, true, true));
            hurdles.Add(Hurdle(HurdleType.kType4, "Bicycle", 0.2f, 0.4f, true, true));
            hurdles.Add(Hurdle(HurdleType.kType5, "LampPost", 1, 0, false, false));
            hurdles.Add(Hurdle(HurdleType.kType6, "LampPost", 1, 0, false, false));
        }

        var powers = new List<GameObject>();
        // Two of each of the four powers make 8.
        for (int i = 0; i < 2; i++)
        {
            powers.Add(Power(PowerType.kPowerType1, "MagnetPower"));
            powers.Add(Power(PowerType.kPowerType2, "FlyingPower"));
            powers.Add(Power(PowerType.kPowerType3, "FastInvisiblePower"));
            powers.Add(Power(PowerType.kPowerType4, "ScoreMultiplierPower"));
        }

        // The follower starts at the player's start, z -8, 0.3 up, which is the middle of the
        // player's capsule.
        GameObject follower = Obj("Follower", null, 0, 0.3f, -8);
        Camera cam = Obj("Main Camera", null, 0, 1.8f, -11, "MainCamera").AddComponent<Camera>();
        SmoothFollow follow = cam.gameObject.AddComponent<SmoothFollow>();
        follow.target = follower.transform;
        // Three behind the follower's z -8 is -11, and 1.5 above its y 0.3 is 1.8. That matches
        // the camera's starting place, so there is no jump on the first frame.
        follow.distance = 3;
        follow.height = 1.5f;
        // The HUD and in-game buttons are children of the camera at local z 0.4, so they stay in
        // front of it as it follows.
        Transform ui = cam.transform;
        GameObject[] buttons = {
            Button("PlayButton", ui, 0, 0.06f, 0.4f, 0.1f, 0.05f), Button("StatsButton", ui, -0.2f, -0.08f, 0.4f, 0.08f, 0.04f),
            Button("StoreButton", ui, 0, -0.08f, 0.4f, 0.08f, 0.04f), Button("AchievementsButton", ui, 0.2f, -0.08f, 0.4f, 0.08f, 0.04f) };
        GameObject scoreBoard = Obj("ScoreBoard", ui, 0, 0, 0.4f);
        TextMesh scoreText = Text("ScoreText", scoreBoard.transform, -0.3f, 0.18f, 0, "0");
        TextMesh coinsText = Text("CoinsText", scoreBoard.transform, 0.25f, 0.18f, 0);
        GameObject coinTarget = Obj("CoinTarget", scoreBoard.transform, 0.2f, 0.18f, 0);
        Button("PauseButton", scoreBoard.transform, 0.33f, 0.18f, 0, 0.04f, 0.04f);
        PowerBar[] bars = Enumerable.Range(1, 4).Select(i => Bar(i, scoreBoard.transform)).ToArray();
        TextMesh loadingText = Text("LoadingText", ui, 0, 0, 0.4f);

        GameObject playerGO = Obj("Player", null, 0, 0.01f, -8, "Player");
        CharacterController controller = playerGO.AddComponent<CharacterController>();
        // A capsule centred at y 0.3 with height 0.6 reaches from the player's feet to y 0.6, with
        // a radius of 0.15.
        controller.center = new Vector3(0, 0.3f, 0);
        controller.height = 0.6f;
        controller.radius = 0.15f;
        Animator animator = playerGO.AddComponent<Animator>();
        // The keys are integer state ids, each mapped to a full state path.
        animator.states = new Dictionary<int, string> {
            { 1, "Base Layer.Running" }, { 3, "Base Layer.Sliding" }, { 4, "Base Layer.Jumping" },
            { 5, "Base Layer.FallOver" }, { 6, "Base Layer.FallDown" }, { 7, "Base Layer.Flying" } };
        PlayerControl player = playerGO.AddComponent<PlayerControl>();
        player.m_playerBody = Obj("Body", playerGO.transform, 0, 0.3f, 0);
        Shown(player.m_playerBody);
        player.m_normalBodyMaterial = new Material { name = "NormalBody" };
        player.m_fastRunBodyMaterial = new Material { name = "FastRunBody" };
        player.m_jet = Obj("Jet", playerGO.transform, 0, 0.4f, -0.1f);
        Shown(player.m_jet);
        player.m_magneticPowerTrigger = Obj("MagnetTrigger", playerGO.transform, 0, 0, 0);
        // The 3 by 1.2 by 6 trigger, centred 2 ahead, covers z -1 to 5 around the player and y 0
        // to 1.2.
        Box(player.m_magneticPowerTrigger, 3, 1.2f, 6, true).center = new Vector3(0, 0.6f, 2);
        player.m_magneticPowerTrigger.AddComponent<MagneticPowerTrigger>().m_playerControl = player;
        // The skybox and shadow have no parent, so they do not inherit the player's transform.
        player.m_skybox = Obj("Skybox", null, 0, 0, 0);
        player.m_shadow = Obj("Shadow", null, 0, 0.01f, -8);
        Shown(player.m_shadow);
        player.m_follower = follower;
        player.m_scoreTextMesh = scoreText;
        player.m_goldCoinAnimateTarget = coinTarget;
        player.m_powerBarsLoaded = bars;
        player.m_hitWallAudioClip = Clip("HitWall");
        player.m_hitCycleAudioClip = Clip("HitCycle");
        player.m_hitTrafficConesAudioClip = Clip("HitTrafficCones");
        player.m_hitJumpAudioClip = Clip("Jump");
        player.m_hitSlideAudioClip = Clip("Slide");
        player.m_goldCoinAudioClip = Clip("GoldCoin");
        player.m_turnAudioClip = Clip("Turn");
        player.m_jumpSteppedAudioClip = Clip("JumpStepped");
        player.m_powerPickupAudioClip = Clip("PowerPickup");

        // The GPU loader sits at y -200 with its camera disabled, apart from the track, which
        // waits at y -100.
        GameObject gpu = Obj("AssetGPULoader", null, 0, -200, 0);
        Camera gpuCamera = gpu.AddComponent<Camera>();
        gpuCamera.enabled = false;
        AssetGPULoader loader = gpu.AddComponent<AssetGPULoader>();
        loader.activeCamera = gpuCamera;

        GameObject controllerGO = Obj("GameController", null, 0, 0, 0, "GameController");
        controllerGO.AddComponent<AudioSource>().clip = Clip("GameMusic");
        GameController game = controllerGO.AddComponent<GameController>();
        game.m_buttonAudioClip = Clip("ButtonClick");
        game.m_pauseScreenPrefab = Engine.Prefab(PauseScreen);
        game.m_roadsLoaded1 = pool.ToArray();
        game.m_roadsLoaded2 = Enumerable.Range(0, 2).Select(i => Road(RoadType.kType5, i)).ToArray();
        game.m_roadsRotating = new[] { RoadType.kType2, RoadType.kType3 };
        game.m_roadsTShapes = new[] { RoadType.kType4 };
        game.m_roadsStraights = new[] { RoadType.kType1, RoadType.kType5 };
        game.m_roadsEnvSeperators = new[] { RoadType.kType5 };
        game.m_player1 = playerGO;
        // All four environments share the same road-type array.
        game.m_env1Roads = game.m_env2Roads = game.m_env3Roads = game.m_env4Roads = roads;
        game.m_env1Hurdles = new[] { HurdleType.kType1, HurdleType.kType2 };
        game.m_env2Hurdles = new[] { HurdleType.kType1, HurdleType.kType3 };
        game.m_env3Hurdles = new[] { HurdleType.kType2, HurdleType.kType4 };
        game.m_env4Hurdles = new[] { HurdleType.kType1, HurdleType.kType2, HurdleType.kType3, HurdleType.kType4 };
        // Straight, straight, straight, left turn, straight, straight, T, then the T's branches.
        game.m_env1Sequences = new[] { 0, 0, 0, 1, 0, 0, 3, 0, 0 };
        // Only environment 1 has a fixed piece sequence. The others get empty arrays rather than
        // nulls.
        game.m_env2Sequences = game.m_env3Sequences = game.m_env4Sequences = new int[0];
        game.m_leftLampPostType = HurdleType.kType5;
        game.m_rightLampPostType = HurdleType.kType6;
        game.m_goldCoinsTM = coinsText;
        game.m_hurdlesLoaded = hurdles.ToArray();
        game.m_maxHurdleTypeAdded = HurdleType.kType6;
        // Per the field name, the environment changes after 12 tiles.
        game.m_changeEnvironmentAfterTiles = 12;
        game.m_powersLoaded = powers.ToArray();
        game.m_maxPowerAllowed = PowerType.kPowerType4;
        game.m_maxTypeAdded = RoadType.kType5;
        game.m_envType = EnvType.kEnvType1;
        game.m_scoreBoardGO = scoreBoard;
        game.m_buttons = buttons;
        game.m_gpuLoader = loader;
        game.m_loadingTM = loadingText;
    }

    /// <summary>An overlay with its own camera, which is the main camera while the overlay stands.</summary>
    static GameObject PauseScreen()
    {
        // At y 500 the pause screen is far from the track and the GPU loader, so its own camera
        // shows only the pause screen.
        GameObject pause = Obj("PauseScreen", null, 0, 500, 0);
        Camera cam = Obj("PauseCamera", pause.transform, 0, 0, -10, "MainCamera").AddComponent<Camera>();
        cam.orthographic = true;
        // Depth 1 draws after cameras of the default depth 0, so the pause view is drawn on top.
        cam.depth = 1;
        PauseScreenController controller = pause.AddComponent<PauseScreenController>();
        controller.m_buttonAudioClip = Clip("ButtonClick");
        // From the camera at z -10, the background at z 0.5 lies behind the buttons at z 0.
        Background(pause.transform, 0.5f);
        Button("ContinueButton", pause.transform, 0, 1, 0);
        Button("MenuButton", pause.transform, 0, -0.5f, 0);
        controller.m_soundButton = Button("SoundButton", pause.transform, 0, -2, 0, 1.5f, 0.6f, true);
        return pause;
    }

    // ---- Leaderboard ----
    static GameObject AchievementTile(string name, Transform parent, float x, float y, float z)
    {
        GameObject go = Obj(name, parent, x, y, z);
        AchievementsTile tile = go.AddComponent<AchievementsTile>();
        tile.m_title = Text("Title", go.transform, 0, 0.2f, 0);
        // Each shadow is offset 0.02 right, 0.02 down and 0.01 farther from the camera, so it sits
        // behind its text.
        tile.m_titleShadow = Text("TitleShadow", go.transform, 0.02f, 0.18f, 0.01f);
        tile.m_subtitle = Text("Subtitle", go.transform, 0, -0.2f, 0);
        tile.m_subtitleShadow = Text("SubtitleShadow", go.transform, 0.02f, -0.22f, 0.01f);
        tile.m_thumbnailImage = Obj("Thumbnail", go.transform, -2, 0, 0);
        Shown(tile.m_thumbnailImage);
        return go;
    }

    static void Leaderboard()
    {
        OrthoCamera();
        GameObject go = Obj("LeaderboardController", null, 0, 0, 0, "LeaderboardController");
        LeaderboardController board = go.AddComponent<LeaderboardController>();
        // Ten rows run from y 4 down in steps of 0.6 to -1.4. Names sit at x -4 and scores at x 0,
        // on matching rows.
        board.m_names = Enumerable.Range(0, 10).Select(i => Text("Name" + i, null, -4, 4 - 0.6f * i, 0)).ToArray();
        board.m_scores = Enumerable.Range(0, 10).Select(i => Text("Score" + i, null, 0, 4 - 0.6f * i, 0)).ToArray();
        board.m_buttonAudioClip = Clip("ButtonClick");
        board.m_gameOverSoundAudioClip = Clip("GameOver");
        board.m_completedThumbnail = Tex("AchievementComplete");
        board.m_incompletedThumbnail = Tex("AchievementIncomplete");
        board.m_achievementsTile = AchievementTile("AchievementTile", null, 5, 0, 0);
        // The Animation component sits on the leaderboard's own tile and not on the Achievements
        // scene's tile prefab.
        board.m_achievementsTile.AddComponent<Animation>();
        Button("AchievementsButton", null, -4, -2.6f, 0);
        Button("StoreButton", null, 0, -2.6f, 0);
        Button("GlobalScoreButton", null, 4, -2.6f, 0);
        // Without a replay, the script centres the menu button and moves the replay button off screen.
        Button("ReplayButton", null, -2, -3.9f, 0);
        Button("MenuButton", null, 2, -3.9f, 0);
        board.m_ratingScreenPrefab = Engine.Prefab(() =>
        {
            GameObject rating = Obj("RatingScreen", null, 0, 0, -2);
            RatingScreenController controller = rating.AddComponent<RatingScreenController>();
            Background(rating.transform, 0.1f);
            controller.m_appUX = Obj("AppUX", rating.transform, 0, 1.5f, 0);
            controller.m_AppGOs = Enumerable.Range(1, 3).Select(i =>
            {
                // For i = 1 to 3, x = -8 + 4i gives -4, 0 and 4 within AppUX. Each app is a 3 by 2
                // button with a RatingScreenFeaturedApp added.
                RatingScreenFeaturedApp app = Button("FeaturedApp" + i, controller.m_appUX.transform, -8 + 4 * i, 0, -0.1f, 3, 2).AddComponent<RatingScreenFeaturedApp>();
                app.m_appTitle = Text("AppTitle", app.transform, 0, 0.6f, -0.01f);
                app.m_appDescription = Text("AppDescription", app.transform, 0, -0.6f, -0.01f);
                app.m_image = Obj("AppImage", app.transform, 0, 0, -0.01f);
                Shown(app.m_image);
                return app;
            }).ToArray();
            controller.m_dialogUX = Obj("DialogUX", rating.transform, 0, -2.5f, 0);
            // The three dialog buttons sit at x -3, 0 and 3, just in front of the rating
            // background.
            controller.m_cancelButton = Button("CancelButton", controller.m_dialogUX.transform, -3, 0, -0.1f);
            controller.m_quitButton = Button("QuitButton", controller.m_dialogUX.transform, 0, 0, -0.1f);
            controller.m_reviewButton = Button("ReviewButton", controller.m_dialogUX.transform, 3, 0, -0.1f);
            return rating;
        });
    }

    // ---- Store ----
    static GameObject StoreTileObject(int i)
    {
        // Each upgrade tile is a 10 by 1 button, so Host.Tap can hit the whole row.
        GameObject go = Button("UpgradeTile" + i, null, 0, 0, 0, 10, 1);
        StoreTile tile = go.AddComponent<StoreTile>();
        tile.m_title = Text("Title", go.transform, -2, 0.2f, -0.01f);
        tile.m_titleShadow = Text("TitleShadow", go.transform, -1.98f, 0.18f, 0);
        tile.m_subtitle = Text("Subtitle", go.transform, -2, -0.2f, -0.01f);
        tile.m_subtitleShadow = Text("SubtitleShadow", go.transform, -1.98f, -0.22f, 0);
        tile.m_coinsRequired = Text("Price", go.transform, 3, 0, -0.01f);
        tile.m_coinsRequiredShadow = Text("PriceShadow", go.transform, 3.02f, -0.02f, 0);
        tile.m_thumbnailImage = Obj("Thumbnail", go.transform, -4, 0, -0.01f);
        Shown(tile.m_thumbnailImage);
        // Five level pips sit at x = 1 + 0.3p, from 1.3 to 2.5. Each starts with its own
        // empty-level texture in its own material.
        GameObject[] pips = Enumerable.Range(1, 5).Select(p => Obj("Level" + p, go.transform, 1 + 0.3f * p, -0.3f, -0.01f)).ToArray();
        foreach (GameObject pip in pips) Shown(pip).sharedMaterial.mainTexture = Tex("LevelEmpty");
        tile.m_level1Image = pips[0]; tile.m_level2Image = pips[1]; tile.m_level3Image = pips[2]; tile.m_level4Image = pips[3]; tile.m_level5Image = pips[4];
        tile.m_emptyLevelImage = Tex("LevelEmpty");
        tile.m_fillLevelImage = Tex("LevelFill");
        return go;
    }

    static GameObject Tab(string name, float x)
    {
        // Tabs are toggle buttons at y 4.2 and z -2, in front of the tiles at z 0.
        GameObject go = Button(name, null, x, 4.2f, -2, 3, 0.8f, true);
        Tab tab = go.AddComponent<Tab>();
        // The active and inactive titles both show the tab's name, so Host.Show lists both unless
        // a renderer is disabled.
        tab.m_titleActive = Text("TitleActive", go.transform, 0, 0, -0.01f, name).gameObject;
        tab.m_titleInActive = Text("TitleInActive", go.transform, 0, 0, -0.01f, name).gameObject;
        return go;
    }

    static void Store()
    {
        OrthoCamera();
        Background(null, 1);
        GameObject[] coinTiles = Enumerable.Range(0, 5).Select(i =>
        {
            GameObject go = Button("CoinTile" + i, null, 0, 0, 0, 10, 1);
            go.AddComponent<BuyCoinTile>().m_index = i;
            // A tile past the end of Unibiller's item list gets an empty title, which Host.Show
            // skips.
            Text("Title", go.transform, 0, 0, -0.01f, Unibiller.AllPurchasableItems.Length > i ? Unibiller.AllPurchasableItems[i].name : "");
            return go;
        }).ToArray();
        // The Select passes each index straight in, giving UpgradeTile0 to UpgradeTile5.
        GameObject[] upgradeTiles = Enumerable.Range(0, 6).Select(StoreTileObject).ToArray();
        GameObject storeGO = Obj("StoreController", null, 0, 0, 0, "StoreController");
        StoreController store = storeGO.AddComponent<StoreController>();
        store.m_buttonAudioClip = Clip("ButtonClick");
        store.m_tab1Tiles = coinTiles;
        store.m_tab2Tiles = upgradeTiles;
        store.m_yTop = 2.5f;
        store.m_distanceBetweenLevelScreens = 1.2f;
        // The bottom is 2.5 - 6 = -3.5, five steps of 1.2 below the top. That matches six rows at
        // 2.5, 1.3, 0.1, -1.1, -2.3 and -3.5.
        store.m_yBottom = 2.5f - 1.2f * 5;
        store.m_magnetPowerThumbnail = Tex("MagnetPower");
        store.m_flyingPowerThumbnail = Tex("FlyingPower");
        store.m_fastRunPowerThumbnail = Tex("FastRunPower");
        store.m_scoreMultiplierThumbnail = Tex("ScoreMultiplier");
        store.m_coinMultiplierThumbnail = Tex("CoinMultiplier");
        store.m_powerSpawnThumbnail = Tex("PowerSpawn");
        store.m_coinsLeftTM = Text("CoinsLeft", null, 6, 4.2f, -2);
        // The shadow is 0.02 right and down and at z -1.9, farther from the camera than the text
        // at -2.
        store.m_coinsLeftShadowTM = Text("CoinsLeftShadow", null, 6.02f, 4.18f, -1.9f);
        store.m_coinsPurchaseTab = Tab("TabCoinsPurchase", -2);
        store.m_upgradesTab = Tab("TabUpgrades", 2);
        Button("BackButton", null, -7, 4.2f, -2, 1, 0.8f);
        // Both dialogs are prefabs from Overlay, so each gets a full-screen background that takes
        // taps.
        store.m_notEnoughCoinsScreenPrefab = Overlay<NotEnoughCoinsScreenController>("NotEnoughCoinsScreen", "Not enough coins");
        store.m_waitingDialogPrefab = Overlay<InAppCommunicationWait>("WaitDialog", "Please wait");
    }

    // ---- Achievements ----
    static void Achievements()
    {
        OrthoCamera();
        Background(null, 1);
        AchievementsController controller = Obj("AchievementsController", null, 0, 0, 0).AddComponent<AchievementsController>();
        controller.m_buttonAudioClip = Clip("ButtonClick");
        // Achievement tiles come from a prefab here, while the leaderboard builds its single tile
        // directly.
        controller.m_tilePrefab = Engine.Prefab(() => AchievementTile("AchievementTile", null, 0, 0, 0));
        controller.m_yTop = 3;
        controller.m_distanceBetweenLevelScreens = 1.2f;
        // The bottom is 3 - 15.6 = -12.6, thirteen steps of 1.2 below the top of 3.
        controller.m_yBottom = 3 - 1.2f * 13;
        controller.m_completeThumbnail = Tex("AchievementComplete");
        controller.m_incompleteThumbnail = Tex("AchievementIncomplete");
        // The back button uses the same place and size as the Store's.
        Button("BackButton", null, -7, 4.2f, -2, 1, 0.8f);
    }
}
