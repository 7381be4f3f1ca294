// The host's game scene (shared/SCENE.md): builds in code the objects, prefabs and references that the
// game's scripts expect, the way the engine would load them from the scene file. Sprites are blank
// placeholders with names; the numbers are placeholders chosen so that the course can be played.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets._2D;

/// <summary>
/// Builds the Game scene's objects in code and wires their serialized references, with the
/// constructor calling three builders in an order the later steps depend on. BuildPrefabs fills
/// GemPrefab and HoopPrefab and returns the obstacle and ball-card templates. BuildCanvas needs the
/// GameController already made and creates BallShop. BuildPlayer creates Player, which the camera
/// follow and BallManager read afterwards. Register gives SceneManager a builder that stores the
/// new scene in Current, where Program finds the public fields it drives and reports. Non-public
/// and base-class fields are written through Set, which searches the type chain by reflection and
/// throws when a name is not declared anywhere in it.
/// </summary>
public class GameScene
{
    public const string Name = "Game";
    /// <summary>
    /// These layer numbers are also bit positions in BuildPlayer's masks: 1 &lt;&lt; BlockLayer is
    /// 1, and 1 &lt;&lt; BlockLayer | 1 &lt;&lt; HoopLayer is 1 + 1024 = 1025.
    /// </summary>
    public const int BlockLayer = 0, PlayerLayer = 8, PickupLayer = 9, HoopLayer = 10;

    /// <summary>The scene built last, so the one on screen.</summary>
    public static GameScene Current { get; private set; }

    /// <summary>
    /// These fields must stay public. BuildCanvas looks seven of them up by name with GetField to
    /// copy them to UIManager, and Program reads them for its commands and the state line.
    /// </summary>
    public GameObject Player, StartScreen, GameplayScreen, GameOverScreen, JumpButton, MuteButton, UnmuteButton;
    public GameObject HoopPrefab, GemPrefab;
    public Text GameplayScore, GameOverScore, HighScore, GemCount, ComboText;
    public GameController GameController;
    public UIManager UIManager;
    public BlockGridManager Course;
    public BallManager BallManager;
    public UIBallManager BallShop;
    public ScrollRectSnap Snap;
    public Camera Camera;
    public List<SpriteRenderer> Backgrounds = new List<SpriteRenderer>();

    /// <summary>Registers the builder for the scene name; keyboard picks the PlayerController variant.</summary>
    public static void Register(bool keyboard) => SceneManager.Register(Name, () => Current = new GameScene(keyboard));

    private GameScene(bool keyboard)
    {
        // The template root is made inactive, so Engine.Wake skips every prefab under it and
        // templates get no Awake, OnEnable or Start. Each template keeps activeSelf true, and
        // Engine.Clone copies activeSelf, so a copy placed outside this root does wake.
        var prefabs = Make("Prefabs", null);
        prefabs.SetActive(false);
        // This runs first because the course, the pools and the canvas below all read the
        // templates it returns and the GemPrefab field it sets.
        BuildPrefabs(prefabs.transform, out var obstaclePrefab, out var cardPrefab);

        var cameraObject = Make("Main Camera", null, new Vector3(3.3f, 0, -10));
        cameraObject.tag = "MainCamera";
        cameraObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -17.8f));
        Camera = cameraObject.AddComponent<Camera>();
        var follow = cameraObject.AddComponent<CameraFollow>();
        follow.startXOffset = 2;

        var gameControllerObject = Make("GameController", null);
        gameControllerObject.tag = "GameController";
        GameController = gameControllerObject.AddComponent<GameController>();
        // Written through Set, which also reaches a non-public field and throws
        // MissingFieldException when GameController declares no field of this name.
        Set(GameController, "hoopCountForWorld", new[] { 5, 10, 15, 20, 25, 30 });
        GameController.combos = new List<Combo>
        {
            new Combo { hoopCount = 3, text = "Cool!", textColor = new Color(0.3f, 0.8f, 1f) },
            new Combo { hoopCount = 5, text = "Great!", textColor = new Color(1f, 0.8f, 0.2f) },
            new Combo { hoopCount = 8, text = "Awesome!", textColor = new Color(1f, 0.3f, 0.3f) }
        };

        var course = Make("Course", null);
        Course = course.AddComponent<BlockGridManager>();
        Set(Course, "ObstaclePrefab", obstaclePrefab);
        Set(Course, "GridStartPosition", new Vector3(0, -3, 0));
        Course.PossibleJumps = new List<BlockGridManager.IntVector2>
        {
            new BlockGridManager.IntVector2 { x = 2, y = 0 },
            new BlockGridManager.IntVector2 { x = 3, y = 1 },
            new BlockGridManager.IntVector2 { x = 2, y = -1 }
        };
        // PoolManager sits on the Course object itself. Its block and spike templates are found by
        // the names BuildPrefabs gave them; if either name changes there, Find returns null and
        // this line throws.
        var pools = course.AddComponent<PoolManager>();
        pools.blockPrefab = prefabs.transform.Find("Block").gameObject;
        pools.spikePrefab = prefabs.transform.Find("Spike").gameObject;
        pools.gemPrefab = GemPrefab;

        // Parented to the camera, so the backgrounds move with it. The local z of 10 against the
        // camera's z of -10 puts them at world z 0.
        var backgrounds = Make("Backgrounds", cameraObject.transform, new Vector3(0, 0, 10));
        // One background per world. Only index 0 is enabled, and sortingOrder -100 draws these
        // behind renderers left at the default order of 0.
        for (int i = 0; i < Enums.WorldCount; i++)
        {
            var background = Make("Background" + i, backgrounds.transform).AddComponent<SpriteRenderer>();
            background.sprite = Placeholder("Background" + i, 10, 20);
            background.sortingOrder = -100;
            background.enabled = i == 0;
            background.gameObject.AddComponent<FullscreenSprite>();
            Backgrounds.Add(background);
        }
        var backgroundController = backgrounds.AddComponent<BackgroundController>();
        Set(backgroundController, "Backgrounds", Backgrounds);
        Set(backgroundController, "gameController", GameController);

        // BuildCanvas needs GameController, which it wires to UIManager and the combo text, and it
        // needs the card template. It creates BallShop, which is linked to BallManager below.
        BuildCanvas(cardPrefab);
        BuildPlayer(keyboard);
        Set(follow, "FollowTransform", Player.transform);

        BallManager = Make("BallManager", null).AddComponent<BallManager>();
        BallManager.PlayerSprite = Player.GetComponent<SpriteRenderer>();
        BallManager.PlayerParticles = Player.GetComponent<ParticleSystem>();
        BallManager.Balls = new List<Ball>();
        // Thirteen balls: indices 0 to 11 get sprites Ball0 to Ball11 and index 12 gets
        // PotatoBall. The particle colour runs (i/12, 0.5, 1 - i/12), so i = 0 gives (0, 0.5, 1),
        // i = 6 gives (0.5, 0.5, 0.5) and i = 12 gives (1, 0.5, 0).
        for (int i = 0; i < 13; i++)
        {
            BallManager.Balls.Add(new Ball { Sprite = Placeholder(i == 12 ? "PotatoBall" : "Ball" + i), particleColor = new Color(i / 12f, 0.5f, 1 - i / 12f) });
        }
        BallShop.ballManager = BallManager;

        var audio = Make("AudioManager", null).AddComponent<AudioManager>();
        var sounds = new List<Sound>();
        foreach (var sound in new[] { "BallJump", "BallLand", "CoinPickup", "HoopPickup1", "HoopPickup2", "PlayerDeath", "BlocksMoving", "BlockFadeIn" })
        {
            sounds.Add(new Sound { name = sound, clip = new AudioClip { name = sound }, volumeVariance = 0.2f, pitchVariance = 0.1f });
        }
        audio.sounds = sounds.ToArray();

        var ads = Make("Ads", null);
        var adManager = ads.AddComponent<AdManager>();
        adManager.androidSettings = AdIds(Enums.OS.Android, "android");
        adManager.iOSSettings = AdIds(Enums.OS.iOS, "ios");
        // DunkJumpAds shares this object with AdManager because Program's rewarded command reaches
        // AdManager through DunkJumpAds.Instance.GetComponent.
        ads.AddComponent<DunkJumpAds>();

        Make("InputManager", null).AddComponent<InputManager>();
    }

    private void BuildPrefabs(Transform prefabs, out GameObject obstacle, out GameObject card)
    {
        foreach (var name in new[] { "Block", "Spike" })
        {
            var block = Make(name, prefabs);
            // Blocks are tagged Block and spikes KillZone, but both sit on BlockLayer, so any mask
            // built from BlockLayer matches spikes too.
            block.tag = name == "Block" ? Enums.Tags.Block : Enums.Tags.KillZone;
            block.layer = BlockLayer;
            Box(block, Enums.GridSize.x, Enums.GridSize.y, false);
            block.AddComponent<BlockSprite>();
            block.AddComponent<BlockAnimationController>();
            Make("Sprite", block.transform).AddComponent<SpriteRenderer>().sprite = Placeholder(name);
        }

        GemPrefab = Make("Gem", prefabs);
        GemPrefab.layer = PickupLayer;
        Box(GemPrefab, 0.5f, 0.5f, true);
        GemPrefab.AddComponent<SpriteRenderer>().sprite = Placeholder("Gem");
        Set(GemPrefab.AddComponent<CoinManager>(), "animator", GemPrefab.AddComponent<Animator>());

        HoopPrefab = Make("Hoop", prefabs);
        HoopPrefab.tag = Enums.Tags.Hoop;
        HoopPrefab.layer = HoopLayer;
        HoopPrefab.AddComponent<Animator>();
        var hoop = HoopPrefab.AddComponent<HoopManager>();
        // Box returns the collider it adds, so the hoop's single trigger box is both on the prefab
        // and the only entry in HoopColliders.
        Set(hoop, "HoopColliders", new List<Collider2D> { Box(HoopPrefab, 1.2f, 0.3f, true) });
        hoop.particles = Make("Particles", HoopPrefab.transform).AddComponent<ParticleSystem>();
        hoop.specialParticles = Make("SpecialParticles", HoopPrefab.transform).AddComponent<ParticleSystem>();
        hoop.scoreText = Make("ScoreText", HoopPrefab.transform).AddComponent<Text>();
        Make("Back", HoopPrefab.transform).AddComponent<SpriteRenderer>().sprite = Placeholder("HoopBack");
        Make("Front", HoopPrefab.transform).AddComponent<SpriteRenderer>().sprite = Placeholder("HoopFront");

        // A tall trigger, 1 wide and 40 high, on PickupLayer. No field keeps it; it is reachable
        // only through the obstacle template.
        var trigger = Make("NewWorldTrigger", prefabs);
        trigger.layer = PickupLayer;
        Box(trigger, 1, 40, true);
        trigger.AddComponent<NewWorldTrigger>();

        obstacle = Make("Obstacle", prefabs);
        var obstacleScript = obstacle.AddComponent<Obstacle>();
        Set(obstacleScript, "HoopPrefab", HoopPrefab);
        Set(obstacleScript, "NewWorldTriggerPrefab", trigger);
        var sprites = new List<Sprite>();
        for (int i = 0; i < Enums.WorldCount; i++)
        {
            sprites.Add(Placeholder("Block" + i));
        }
        Set(obstacleScript, "WorldBlockSprite", sprites);

        card = Make("BallCard", prefabs, default, true);
        card.AddComponent<Image>();
        card.AddComponent<Animator>();
        var uiBall = card.AddComponent<UIBall>();
        uiBall.priceTag = Make("PriceTag", card.transform, default, true);
        uiBall.lockedImage = Placeholder("LockedBall");
    }

    private void BuildCanvas(GameObject cardPrefab)
    {
        var canvas = Make("Canvas", null, default, true);
        // UIManager must be on the canvas before the first MakeScreen, because MakeScreen looks it
        // up there to store each screen's Animator.
        UIManager = canvas.AddComponent<UIManager>();
        StartScreen = MakeScreen("StartScreen", canvas, true);
        GameplayScreen = MakeScreen("GameplayScreen", canvas, false);
        GameOverScreen = MakeScreen("GameOverScreen", canvas, false);
        // PauseScreen has no field in this class, yet MakeScreen still stores its Animator on
        // UIManager under that name.
        MakeScreen("PauseScreen", canvas, false);
        GameplayScore = Label("GameplayScore", GameplayScreen);
        GameOverScore = Label("GameOverScore", GameOverScreen);
        HighScore = Label("HighScore", GameOverScreen);
        GemCount = Label("GemCount", StartScreen);
        JumpButton = Make("JumpButton", canvas.transform, default, true);
        MuteButton = Make("MuteButton", canvas.transform, default, true);
        UnmuteButton = Make("UnmuteButton", canvas.transform, default, true);
        // Each name is used twice. GetType().GetField reads this class's public field, and Set
        // writes that value to UIManager's field of the same name, so both classes must keep every
        // name in this list.
        foreach (var field in new[] { "GameplayScore", "GameOverScore", "HighScore", "GemCount", "JumpButton", "MuteButton", "UnmuteButton" })
        {
            Set(UIManager, field, GetType().GetField(field).GetValue(this));
        }

        var comboText = Make("ComboText", canvas.transform, default, true);
        ComboText = comboText.AddComponent<Text>();
        Set(GameController, "UIManager", UIManager);
        Set(GameController, "ComboAnimator", comboText.AddComponent<Animator>());
        Set(GameController, "comboText", ComboText);

        var ballSelect = Make("BallSelect", StartScreen.transform, default, true);
        BallShop = ballSelect.AddComponent<UIBallManager>();
        BallShop.uiBallPrefab = cardPrefab;
        BallShop.xDifference = 200;
        var view = Make("ScrollView", ballSelect.transform, default, true);
        view.AddComponent<ScrollRect>();
        Snap = view.AddComponent<ScrollRectSnap>();
        var content = Make("Content", view.transform, default, true);
        Snap.panel = (RectTransform)content.transform;
        // Ball cards go into Balls, a child of Content, and Content is the panel the snap moves.
        // Center is a sibling of Content inside the view.
        BallShop.ballsContainer = (RectTransform)Make("Balls", content.transform, default, true).transform;
        Snap.center = (RectTransform)Make("Center", view.transform, default, true).transform;
        Snap.center.sizeDelta = new Vector2(180, 180);
    }

    private void BuildPlayer(bool keyboard)
    {
        Player = Make("Player", null, new Vector3(1.3f, -1.26f, 0));
        Player.tag = Enums.Tags.Player;
        Player.layer = PlayerLayer;
        Player.AddComponent<Rigidbody2D>();
        Player.AddComponent<CircleCollider2D>().radius = 0.4f;
        Player.AddComponent<SpriteRenderer>();
        Player.AddComponent<Animator>();
        Player.AddComponent<ParticleSystem>();
        foreach (var (name, x) in new[] { ("Player", 0f), ("Mid", 4f), ("Front", 8f) })
        {
            var trigger = Make(name, Player.transform, new Vector3(x, 0, 0));
            trigger.tag = Enums.Tags.BlockAnimTrigger;
            trigger.layer = PlayerLayer;
            Box(trigger, 0.2f, 20, true);
        }
        // The keyboard variant gets PlayerController and returns early. The other variant gets
        // PlatformerCharacter2D, Platformer2DUserControl and PlayerDeathCheck instead.
        // Program.State reads isAlive from whichever of PlayerDeathCheck and PlayerController is
        // present.
        if (keyboard)
        {
            var controller = Player.AddComponent<PlayerController>();
            // GroundPosition sits at local y -0.4, which is the bottom of the collider with radius
            // 0.4.
            Set(controller, "GroundPosition", Make("GroundPosition", Player.transform, new Vector3(0, -0.4f, 0)).transform);
            Set(controller, "MaxGroundDistance", 0.1f);
            Set(controller, "MoveVelocity", 5f);
            Set(controller, "MinJumpVelocity", 3f);
            Set(controller, "MaxJumpVelocity", 8f);
            Set(controller, "DeathHeight", -10f);
            return;
        }
        Make("GroundCheck", Player.transform, new Vector3(0, -0.3f, 0));
        Make("DeathCheck", Player.transform, new Vector3(0.5f, 0, 0));
        var character = Player.AddComponent<PlatformerCharacter2D>();
        Set(character, "m_MaxSpeed", 5f);
        // Mask 1 << 0 = 1, so only BlockLayer counts as ground.
        Set(character, "m_WhatIsGround", (LayerMask)(1 << BlockLayer));
        Player.AddComponent<Platformer2DUserControl>();
        var deathCheck = Player.AddComponent<PlayerDeathCheck>();
        // Mask 1 << 0 | 1 << 10 = 1025, covering blocks and hoops.
        Set(deathCheck, "m_blockLayerMask", (LayerMask)(1 << BlockLayer | 1 << HoopLayer));
        Set(deathCheck, "DeathHeight", -10f);
    }

    private static GameObject Make(string name, Transform parent, Vector3 position = default, bool ui = false)
    {
        var gameObject = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // With worldPositionStays false the local values are kept; with a null parent the object
        // stays a root.
        gameObject.transform.SetParent(parent, false);
        gameObject.transform.localPosition = position;
        return gameObject;
    }

    /// <summary>
    /// The screen name doubles as the UIManager field that receives its Animator, so it must match
    /// a field there or Set throws.
    /// </summary>
    private static GameObject MakeScreen(string name, GameObject canvas, bool active)
    {
        var screen = Make(name, canvas.transform, default, true);
        Set(canvas.GetComponent<UIManager>(), name, screen.AddComponent<Animator>());
        screen.SetActive(active);
        return screen;
    }

    private static Text Label(string name, GameObject screen) => Make(name, screen.transform, default, true).AddComponent<Text>();

    private static BoxCollider2D Box(GameObject gameObject, float width, float height, bool trigger)
    {
        var box = gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// The bounds are centred on the origin with the given size, for example 10 by 20 for the
    /// backgrounds and 1 by 1 by default.
    /// </summary>
    private static Sprite Placeholder(string name, float width = 1, float height = 1) =>
        new Sprite { name = name, bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0)) };

    /// <summary>
    /// Each id is a prefix plus the platform word, so android gives app-android, banner-android,
    /// interstitial-android and rewarded-android.
    /// </summary>
    private static AdSettings AdIds(Enums.OS os, string platform) => new AdSettings
    {
        OS = os,
        appId = "app-" + platform,
        bannerId = "banner-" + platform,
        interstitialId = "interstitial-" + platform,
        rewardedVideoId = "rewarded-" + platform
    };

    /// <summary>Sets a serialized field, private ones too, as the scene file would.</summary>
    public static void Set(object target, string field, object value)
    {
        // Searches from the runtime type up through each base type with DeclaredOnly, because
        // GetField with NonPublic does not return private fields declared in a base class. The
        // first type that declares the name wins, so a derived field hides a base field with the
        // same name.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        // Reached only when no type in the chain declares the name. A value of the wrong type
        // fails inside SetValue instead.
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
