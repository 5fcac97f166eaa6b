/*
 * Builds the whole game in code and then drives it one typed command at a time. Build clears the
 * scripts' static state, and Load creates every object and wires each script field, either
 * directly or by reflection through Set. EngineLoop.EndLoading is called only after Load returns.
 * Run takes a snapshot of Show, performs an action followed by one or more frames, and returns
 * only the lines of Show that are new. Frame advances the engine and works out the detectBottom
 * trigger enters and exits from box overlaps, remembering in inBottom who is inside. Land and Fall
 * move the ball and send the contact messages that physics would.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LetterboxCamera;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The engine's part of the game: the scene with its objects and Inspector wiring, the clips with
/// their events, and the physics contacts that the engine would report. Art is blank placeholders.
/// </summary>
public class Scene
{
    /// <summary>
    /// References kept from Load, so that Frame, Land, Fall, Touch, Show and Run reach the same
    /// manager instances the scene's objects were wired with.
    /// </summary>
    public GameManager gameManager;
    public SceneManager sceneManager;
    public AchievementManager achievementManager;
    public EffectManager effectManager;
    public SoundManager soundManager;
    public MusicManager musicManager;
    public MusicManager2 musicManager2;
    /// <summary>
    /// The main camera. Touch maps the viewport centre to world space through it, and Show reports
    /// its y.
    /// </summary>
    public Camera camera;
    /// <summary>
    /// The Shake child that Load hands to CameraShake.camTransform.
    /// </summary>
    public Transform shake;
    /// <summary>
    /// A trigger box under the camera at local y -10. With orthographicSize 10, that is the lower
    /// edge of the view. Being 4 high, it spans from 12 to 8 units below the camera centre.
    /// </summary>
    public BoxCollider2D detectBottom;
    /// <summary>
    /// Bodies now overlapping detectBottom. Frame adds a body to this set when it sends the enter
    /// message and removes it when it sends the exit message, so each crossing reports once.
    /// </summary>
    readonly HashSet<GameObject> inBottom = new HashSet<GameObject>();

    /// <summary>
    /// Writes a public or non-public instance field by its exact name. It returns the target so
    /// that calls can be nested, as on the ShaderInScript below, which gets two fields set.
    /// </summary>
    static T Set<T>(T target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    /// <summary>
    /// With ui set, the object is created with a RectTransform, and Panel relies on that when it
    /// casts. Passing false to SetParent keeps the local coordinates, and a null parent leaves the
    /// object at the root.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool active = true, bool ui = false)
    {
        var gameObject = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        gameObject.transform.SetParent(parent, false);
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// The cast holds only because Make is called with ui set to true.
    /// </summary>
    static RectTransform Panel(string name, Transform parent, bool active = true) =>
        (RectTransform)Make(name, parent, active, true).transform;

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent, true, true).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Adds an Image beside the Button. The listeners run in the order given when onClick fires,
    /// which matters for buttons such as ButtonExit that chain several calls.
    /// </summary>
    static Button Click(string name, Transform parent, params UnityAction[] calls)
    {
        var button = Make(name, parent, true, true).AddComponent<Button>();
        button.gameObject.AddComponent<Image>();
        foreach (UnityAction call in calls)
        {
            button.onClick.AddListener(call);
        }
        return button;
    }

    /// <summary>
    /// Each (function, time) pair becomes an AnimationEvent that fires that many seconds into a
    /// clip lasting length seconds.
    /// </summary>
    static AnimationClip Clip(string name, float length, params (string function, float time)[] events) =>
        new AnimationClip { name = name, length = length, events = events.Select(e => new AnimationEvent { functionName = e.function, time = e.time }).ToArray() };

    static Animator Animate(GameObject gameObject, params AnimationClip[] clips)
    {
        var animator = gameObject.AddComponent<Animator>();
        animator.clips.AddRange(clips);
        return animator;
    }

    /// <summary>
    /// Each state name becomes a 0.5-second clip with no events.
    /// </summary>
    static Animator Animate(GameObject gameObject, params string[] states) =>
        Animate(gameObject, states.Select(s => Clip(s, 0.5f)).ToArray());

    /// <summary>
    /// Nine 1-second clips named theme1 to theme9.
    /// </summary>
    static AnimationClip[] ThemeStates() => Enumerable.Range(1, 9).Select(i => Clip("theme" + i, 1f)).ToArray();

    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// Sample count is seconds times 44100 for two channels at 44100 Hz. For example, 0.5 s gives
    /// 22050 samples and 120 s gives 5292000.
    /// </summary>
    static AudioClip Sound(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);

    /// <summary>
    /// Gives an object the nine theme clips plus an AnimatorPlayer. It is used on the play,
    /// settings and pause buttons.
    /// </summary>
    static void ThemeColours(GameObject gameObject)
    {
        Animate(gameObject, ThemeStates());
        gameObject.AddComponent<AnimatorPlayer>();
    }

    /// <summary>
    /// A fresh start of the game: the engine and the scripts' static state as a new run has them.
    /// </summary>
    public static Scene Build()
    {
        // The static fields outlive any one Scene, so each Build puts them back to a new run's
        // values before any script starts.
        EngineLoop.Reset();
        AnimatorPlayer.PlayUI = false;
        AnimatorPlayer.theme = null;
        AnimatorPlayer.num = 0;
        AnimatorPlayer.PlayedNum = 0;
        AnimatorPlayer.NoramlizedTime = 0;
        AchievementManager.BoostCount = 0;
        AchievementManager.saveData = null;
        AchievementManager.AchievedStageScore = false;
        // Load runs between raising Loading and EndLoading, so every object and field exists
        // before EndLoading is reached.
        EngineLoop.Loading = true;
        var scene = new Scene();
        scene.Load();
        EngineLoop.EndLoading();
        return scene;
    }

    void Load()
    {
        // All seven managers sit under one root. MusicManager lives on the object named
        // MusicFiles, and MusicManager2 lives on the one named Music.
        var managers = Make("Managers", null);
        gameManager = Make("GameManager", managers.transform).AddComponent<GameManager>();
        sceneManager = Make("SceneManager", managers.transform).AddComponent<SceneManager>();
        achievementManager = Make("AchievementManager", managers.transform).AddComponent<AchievementManager>();
        effectManager = Make("EffectManager", managers.transform).AddComponent<EffectManager>();
        soundManager = Make("SoundManager", managers.transform).AddComponent<SoundManager>();
        musicManager = Make("MusicFiles", managers.transform).AddComponent<MusicManager>();
        musicManager2 = Make("Music", managers.transform).AddComponent<MusicManager2>();
        GameManager gm = gameManager;
        SceneManager sm = sceneManager;

        // The camera climbs with the play; CameraShake moves its child Shake, which holds the
        // world's backdrop, so the shake never pins the camera itself.
        var cameraObject = Make("Main Camera", null);
        // The camera sits at z -10, so Shake's local z of 10 puts it, and the objects under it, at
        // world z 0.
        cameraObject.transform.position = new Vector3(0, 0, -10);
        camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 10f;
        shake = Make("Shake", cameraObject.transform).transform;
        shake.localPosition = new Vector3(0, 0, 10);
        var cameraShake = cameraObject.AddComponent<CameraShake>();
        cameraShake.gameManager = gm;
        cameraShake.camTransform = shake;
        // Both image effects start disabled. Show reports "negative" only while
        // ColorCorrectionCurves is enabled.
        cameraObject.AddComponent<ColorCorrectionCurves>().enabled = false;
        cameraObject.AddComponent<ForceCameraRatio>().enabled = false;
        detectBottom = Make("detectBottom", cameraObject.transform).AddComponent<BoxCollider2D>();
        detectBottom.transform.localPosition = new Vector3(0, -10, 10);
        detectBottom.size = new Vector2(20, 4);
        detectBottom.isTrigger = true;
        // A point 3 units above the camera centre that moves with the camera. It is handed to
        // gm.boostDestination.
        var boostDestination = Make("boostDestination", cameraObject.transform).transform;
        boostDestination.localPosition = new Vector3(0, 3, 10);
        // A second camera carrying ADManager. Its Camera becomes sm.cameraAd.
        var adCamera = Make("AdCamera", null);
        adCamera.AddComponent<Camera>();
        adCamera.AddComponent<ADManager>();

        // The visualizer starts inactive. Show lists "visualizer" only once something activates
        // it.
        var visualizer = Make("Visualizer", null, false).AddComponent<VisualizerScript>();
        var background = Make("CanvasBackground", null, true, true);
        background.AddComponent<Canvas>();
        var backGround = Make("BackGround", background.transform, true, true);
        backGround.AddComponent<Image>();

        // Splash and loading: the splash clip's events open the loading screen and then the menu.
        var canvasSplash = Make("CanvasSplah", null, true, true).AddComponent<Canvas>();
        Label("TextSplash", canvasSplash.transform, "JAM Studio");
        var canvasLoading = Make("CanvasLoading", null, false, true).AddComponent<Canvas>();
        Label("TextLoading", canvasLoading.transform, "Loading...");
        var controller = Make("SceneController", null);
        controller.AddComponent<SceneController>().sceneManager = sm;
        // The clip is played at once. Its events, at 1 s and 2 s, reach the SceneController on the
        // same object, so they need enough frames to pass, as the opening "wait 180" allows.
        Animate(controller, Clip("Splash", 2f, ("ShowLoading", 1f), ("ShowMain", 2f))).Play("Splash");

        // Fade screen between the menu and the play.
        var screen = Make("Screen", null);
        // The fade sprite starts hidden. FadeOut is not played here. When it is, StartGame3 fires
        // halfway through and ScreenOff fires at 1 s.
        screen.AddComponent<SpriteRenderer>().enabled = false;
        screen.AddComponent<SceneAnimatorScript>().SceneManager = sm;
        Animate(screen, Clip("FadeOut", 1f, ("StartGame3", 0.5f), ("ScreenOff", 1f)));

        // The menu.
        var canvasMain = Make("CanvasMain", null, false, true).AddComponent<Canvas>();
        var sceneMain = Panel("SceneMain", canvasMain.transform);
        sceneMain.gameObject.AddComponent<SceneAnimatorScript>().SceneManager = sm;
        // The start clip calls StartGame2 at 0.5 s. The return clip calls AnimatorOff at its end.
        Animate(sceneMain.gameObject, Clip("Ani_Title_Start", 1f, ("StartGame2", 0.5f)), Clip("Ani_Title_Return", 1f, ("AnimatorOff", 1f)));
        var backgrounds = Panel("BackgroundPanels", sceneMain);
        var panels = new List<RectTransform>();
        // Nine inactive panels named "1" to "9", each with a decoration at local y equal to its
        // number. sm.BackgroundPanels[0] is panel "1".
        for (int i = 1; i <= 9; i++)
        {
            var panel = Panel("" + i, backgrounds, false);
            panel.gameObject.AddComponent<Image>().sprite = Art("background" + i);
            Panel("decoration" + i, panel).localPosition = new Vector3(0, i, 0);
            panels.Add(panel);
        }
        var items = Panel("SceneMain_MainItems", sceneMain);
        ThemeColours(Click("ButtonPlay", items, sm.GameStart).gameObject);
        var themeButtons = Panel("ThemeButtonPanel", items);
        // The theme buttons get no listeners here.
        for (int i = 1; i <= 9; i++)
        {
            Click("ButtonTheme" + i, themeButtons);
        }
        var textMaxScore = Label("TextMaxScore", items);
        var textStageScore = Label("TextStageScore", items);
        var textArtist = Label("TextArtist", items);
        var textAdCount = Label("TextAdCount", items);
        // The unpurchased mark starts shown and the purchased mark starts hidden.
        var adUnPurchased = Make("ad_UnPurchased", items, true, true);
        var adPurchased = Make("ad_Purchased", items, false, true);
        var purchaseButton = Click("ButtonRemoveAds", items);
        purchaseButton.gameObject.AddComponent<Animation>().Play();
        // Clicking starts the "remove_ads" purchase, and a completed purchase calls
        // sm.setPurchase.
        var removeAds = purchaseButton.gameObject.AddComponent<IAPButton>();
        removeAds.productId = "remove_ads";
        purchaseButton.onClick.AddListener(removeAds.PurchaseProduct);
        removeAds.onPurchaseComplete.AddListener(sm.setPurchase);

        var lockPanel = Panel("SceneMain_StageLockPanel", sceneMain, false);
        var textLockInfo = Label("TextLockInfo", lockPanel);
        var buyPanel = Panel("SceneMain_StageBuyPanel", sceneMain);
        // The buy panel stays active but has zero scale. OnScreen and Show's panel list both skip
        // anything of zero x scale, so it stays off screen until something scales it up.
        buyPanel.localScale = Vector3.zero;
        var textBuyInfo = Label("TextBuyInfo", buyPanel);
        var buyTheme8 = BuyButton("ButtonBuyTheme8", buyPanel, "theme8", achievementManager.AchieveTheme8);
        var buyTheme9 = BuyButton("ButtonBuyTheme9", buyPanel, "theme9", achievementManager.AchieveTheme9);

        var settings = Panel("SceneMain_Settings", sceneMain, false);
        var aboutUs = Panel("SceneMain_AboutUsPanel", sceneMain, false);
        ThemeColours(Click("ButtonSettings", items, () => sm.showPanel(settings)).gameObject);
        Click("ButtonSettingsClose", settings, () => sm.offPanel(settings));
        // Music and sound start off and shuffle starts on. Each change hands the Toggle itself to
        // the matching GameManager method.
        var music = Switch("ToggleMusic", settings, false, gm.MuteMusic);
        var sound = Switch("ToggleSound", settings, false, gm.MuteSound);
        var shuffle = Switch("ToggleShuffle", settings, true, gm.ToggleSuffle);
        Click("ButtonAbout", items, () => sm.showPanel(aboutUs));
        Click("ButtonAboutClose", aboutUs, () => sm.offPanel(aboutUs));
        Click("ButtonHomepage", aboutUs, () => sm.OpenURL("https://example.com/jam-studio"));

        var canvasRateUs = Make("CanvasRateUs", null, false, true).AddComponent<Canvas>();
        Label("TextRateUs", canvasRateUs.transform, "Enjoying the game? Rate us!");
        Click("ButtonRate", items, () => sm.showCanvas(canvasRateUs));
        // The listeners run in order: first the store page is opened, then the rate canvas is
        // closed.
        Click("ButtonRateNow", canvasRateUs.transform, () => sm.OpenURL("market://details?id=com.example.jumper"), () => sm.offCanvas(canvasRateUs));
        Click("ButtonRateLater", canvasRateUs.transform, () => sm.offCanvas(canvasRateUs));

        // The ad canvas starts active, unlike the other overlay canvases.
        var canvasAd = Make("CanvasAd", null, true, true).AddComponent<Canvas>();
        Label("TextAd", canvasAd.transform, "Ad");

        // The play.
        var canvasInGame = Make("CanvasInGame", null, false, true).AddComponent<Canvas>();
        var sceneInGame = Panel("SceneInGame", canvasInGame.transform);
        var scoreText = Label("ScoreText", sceneInGame);
        Animate(scoreText.gameObject, "ScoreChange");
        var firstClickImage = Make("firstClickImage", sceneInGame, false, true);
        var firstClickArrow = Make("firstClickArrow", sceneInGame, false, true);
        Label("TextTap", firstClickImage.transform, "Tap to jump");
        var pausePanel = Panel("SceneMain_PasePanel", sceneInGame, false);
        // Pause stops the game before showing the panel, and Resume restarts it before hiding the
        // panel.
        ThemeColours(Click("ButtonPause", sceneInGame, gm.Pause, () => sm.showPanel(pausePanel)).gameObject);
        Click("ButtonResume", pausePanel, gm.UnPause, () => sm.offPanel(pausePanel));
        // Exit closes the pause panel, ends the game, swaps the play canvas for the menu, and then
        // calls sm.GameEnd, in that order.
        var exit = Click("ButtonExit", pausePanel, () => sm.offPanel(pausePanel), gm.EndGame,
            () => sm.offCanvas(canvasInGame), () => sm.showCanvas(canvasMain), sm.GameEnd);
        // The banner object. Show reports "banner" while its Eff_New_Score state has normalized
        // time below 1.
        var achieve = Make("Eff_New_Score", sceneInGame, true, true);
        var achieveText = Label("AchieveText", achieve.transform);
        var touchOn = Make("Eff_Touch_On", sceneInGame, true, true);
        touchOn.AddComponent<Animation>();
        var touchOff = Make("Eff_Touch_Off", sceneInGame, true, true);
        touchOff.AddComponent<Animation>();
        var effects = Make("Effects", null);
        var titleOpening = Make("Eff_Title_Opening", effects.transform).AddComponent<ParticleSystem>();
        var titleLockOff = Make("Eff_Title_Lock_Off", effects.transform).AddComponent<ParticleSystem>();
        var danger = Make("Eff_Danger", effects.transform).AddComponent<ParticleSystem>();
        // The parent of the nine fall effects that are made further down.
        var fallEffects = Make("FallEffects", null).transform;

        var blocks = Make("Blocks", null).transform;
        var marker = Make("marker", null);

        gm.ExitButton = exit;
        gm.sceneManager = sm;
        gm.effectManager = effectManager;
        gm.soundManager = soundManager;
        gm.BackGround = backGround.transform;
        gm.blockParent = blocks;
        gm.musicManager = musicManager;
        gm.musicManager2 = musicManager2;
        gm.marker = marker;
        gm.camera = camera;
        gm.ballPrefab = BallPrefab();
        gm.blockPrefab = BlockPrefab();
        gm.ScoreText = scoreText;
        gm.boostDestination = boostDestination;
        // Eighteen sprites, two per theme. For index i, the name is "block" + (i / 2 + 1) + ('a' +
        // i % 2). For example, i = 5 gives "block3b", and i = 17 gives "block9b".
        gm.blockImages = Enumerable.Range(0, 18).Select(i => Art("block" + (i / 2 + 1) + (char)('a' + i % 2))).ToArray();
        // The fields written through Set are not reachable by plain assignment, so their names
        // must match the GameManager fields exactly as spelled.
        Set(gm, "firstClickImage", firstClickImage);
        Set(gm, "firstClickArrow", firstClickArrow);
        Set(gm, "SpriteObjectSuffle", shuffle.GetComponent<Image>());
        Set(gm, "SpriteObjectMusic", music.GetComponent<Image>());
        Set(gm, "SpriteObjectSound", sound.GetComponent<Image>());
        // Each of the six toggle sprites is named after the field it fills.
        foreach (string name in new[] { "SpritSuffleOn", "SpritSuffleOff", "SpriteMusicOn", "SpriteMusicOff", "SpriteSoundOn", "SpriteSoundOff" })
        {
            Set(gm, name, Art(name));
        }

        sm.Screen = screen;
        sm.BackgroundPanels = panels.ToArray();
        sm.ThemeButtonPanel = themeButtons;
        sm.TextAdCount = textAdCount;
        sm.gameMamager = gm;
        sm.achievementManager = achievementManager;
        sm.camera = camera;
        sm.cameraAd = adCamera.GetComponent<Camera>();
        sm.CanvasSplah = canvasSplash;
        sm.CanvasLoading = canvasLoading;
        sm.CanvasMain = canvasMain;
        sm.CanvasInGame = canvasInGame;
        sm.CanvasAd = canvasAd;
        sm.CanvasRateUs = canvasRateUs;
        sm.ad_UnPurchased = adUnPurchased;
        sm.ad_Purchased = adPurchased;
        sm.PurchaseButton = purchaseButton.gameObject;
        sm.SceneMain_PasePanel = pausePanel;
        sm.SceneMain_MainItems = items;
        sm.SceneMain_Settings = settings;
        sm.SceneMain_AboutUsPanel = aboutUs;
        sm.SceneMain = sceneMain;
        sm.SceneInGame = sceneInGame;
        sm.TextMaxScore = textMaxScore;
        sm.TextStageScore = textStageScore;
        sm.TextArtist = textArtist;
        sm.SceneMain_StageLockPanel = lockPanel;
        sm.TextLockInfo = textLockInfo;
        sm.SceneMain_StageBuyPanel = buyPanel;
        sm.TextBuyInfo = textBuyInfo;
        sm.ButtonBuyTheme8 = buyTheme8;
        sm.ButtonBuyTheme9 = buyTheme9;
        sm.MusicManager = musicManager;
        sm.MusicManager2 = musicManager2;

        // AchievementManager's gameManager field is written by reflection, like the other
        // non-public fields.
        Set(achievementManager, "gameManager", gm);
        achievementManager._EffectManager = effectManager;

        Set(effectManager, "Visualizer", visualizer.gameObject);
        // An empty array, so no UI colour animators are driven.
        effectManager.UiColorAnimator = new Animator[0];
        effectManager.Eff_Touch_On = Animate(touchOn, "Eff_Touch");
        effectManager.Eff_Touch_Off = Animate(touchOff, "Eff_Touch");
        effectManager._Achieve = Animate(achieve, "Eff_New_Score");
        effectManager.AchieveText = achieveText;
        effectManager.Eff_Title_Opening = titleOpening;
        effectManager.Eff_Title_Lock_Off = titleLockOff;
        effectManager.Eff_Danger = danger;
        effectManager.Eff_Danger_Object = danger.gameObject;
        // Nine inactive objects, Eff_Fall_1 to Eff_Fall_9, each with a ParticleSystem, under
        // FallEffects.
        effectManager.FallEffect = Enumerable.Range(1, 9).Select(i =>
        {
            var fall = Make("Eff_Fall_" + i, fallEffects, false);
            fall.AddComponent<ParticleSystem>();
            return fall;
        }).ToArray();

        // Ten AudioSources on the children Sound0 to Sound9, stored as one array in the field
        // named AudioSource.
        var sources = Enumerable.Range(0, 10).Select(i => Make("Sound" + i, soundManager.transform).AddComponent<AudioSource>()).ToArray();
        Set(soundManager, "AudioSource", sources);
        // Fourteen half-second clips, each named after the field it is written to.
        foreach (string name in new[] { "sound1_1", "sound1_2", "sound1_3", "sound2", "sound3", "sound4", "sound5_1", "sound5_2", "sound5_3", "sound6", "sound7", "sound8", "sound9", "sound10" })
        {
            Set(soundManager, name, Sound(name, 0.5f));
        }

        musicManager.gameObject.AddComponent<AudioSource>();
        musicManager.Visualizer = visualizer;
        // Only the second music manager's source loops. It receives nine 120-second clips, theme1
        // to theme9, in its Musics field.
        musicManager2.gameObject.AddComponent<AudioSource>().loop = true;
        musicManager2.gameManager = gm;
        musicManager2.Visualizer = visualizer;
        Set(musicManager2, "Musics", Enumerable.Range(1, 9).Select(i => Sound("theme" + i, 120f)).ToArray());
    }

    /// <summary>
    /// A hidden, zero-scale buy button. A click starts the purchase of the given product, and a
    /// completed purchase calls the given action.
    /// </summary>
    GameObject BuyButton(string name, Transform parent, string product, UnityAction bought)
    {
        var button = Click(name, parent);
        button.transform.localScale = Vector3.zero;
        var purchase = button.gameObject.AddComponent<IAPButton>();
        purchase.productId = product;
        button.onClick.AddListener(purchase.PurchaseProduct);
        purchase.onPurchaseComplete.AddListener(bought);
        return button.gameObject;
    }

    /// <summary>
    /// The listener is added after isOn is set, so the starting value never reaches changed. Later
    /// flips, such as Run's toggle command, pass the Toggle to changed.
    /// </summary>
    static GameObject Switch(string name, Transform parent, bool isOn, Action<Toggle> changed)
    {
        var toggle = Make(name, parent, true, true).AddComponent<Toggle>();
        toggle.gameObject.AddComponent<Image>();
        toggle.isOn = isOn;
        toggle.onValueChanged.AddListener(_ => changed(toggle));
        return toggle.gameObject;
    }

    /// <summary>
    /// The block template: children DangerGameObject, BoostGameObject, Check and Collider, in the
    /// order that block.checkBoostCollision counts on.
    /// </summary>
    Transform BlockPrefab()
    {
        // The template is inactive. Its sprite is 4 by 0.8. The root collider is a thin strip
        // whose top edge is 0.3467028 + 0.1065944 / 2 = 0.4, the sprite's top, and that is the
        // height Land uses for its contact point.
        var block = Make("block", null, false);
        block.AddComponent<SpriteRenderer>().size = new Vector2(4f, 0.8f);
        var collider = block.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(4f, 0.1065944f);
        collider.offset = new Vector2(0, 0.3467028f);
        // The danger and boost children start inactive. Check is a trigger, and Collider covers
        // the whole 4 by 0.8 sprite.
        var danger = Make("DangerGameObject", block.transform, false);
        Make("DangerParticle", danger.transform).AddComponent<ParticleSystem>();
        var boost = Make("BoostGameObject", block.transform, false);
        Make("boost", boost.transform);
        var check = Make("Check", block.transform).AddComponent<BoxCollider2D>();
        check.isTrigger = true;
        Make("Collider", block.transform).AddComponent<BoxCollider2D>().size = new Vector2(4f, 0.8f);
        return block.transform;
    }

    /// <summary>
    /// The ball template: a container with the jump and fall animator, the ball with its body,
    /// trails and effects, and the effect canvas that follows the ball.
    /// </summary>
    GameObject BallPrefab()
    {
        // The inactive container starts 3.2 units below the origin and animates the jump and fall
        // states.
        var container = Make("Ball", null, false);
        container.transform.position = new Vector3(0, -3.2f, 0);
        Animate(container, "jump", "fall");
        var ballObject = Make("ball", container.transform);
        ballObject.AddComponent<SpriteRenderer>();
        ballObject.AddComponent<Rigidbody2D>();
        ballObject.AddComponent<PolygonCollider2D>();
        var trail = Make("Trail", ballObject.transform);
        // Nine trail children, Trail1 to Trail9, all inactive.
        for (int i = 1; i <= 9; i++)
        {
            Make("Trail" + i, trail.transform, false);
        }
        // Crown and Sprite_Touch start inactive. Show reports "crown" only while Crown is active
        // under the ball.
        var crown = Make("Crown", ballObject.transform, false);
        var touch = Make("Sprite_Touch", ballObject.transform, false);
        var booster = Make("Eff_Booster_force", ballObject.transform);
        Animate(booster, "Eff_Booster_force");
        Make("Eff_Booster_particle", booster.transform).AddComponent<ParticleSystem>();
        var shaderOut = Make("Eff_shader_out", ballObject.transform);
        shaderOut.AddComponent<SpriteRenderer>().enabled = false;
        // The out clip calls SHADER_OFF at its end. The check clip calls slow at 0.1 s and
        // SHADER_OFF at 0.5 s. The in clip calls SHADER_OUT_ON at 0.15 s and SHADER_OFF at 0.3 s.
        Animate(shaderOut, Clip("Eff_shader_diffusion_out", 0.3f, ("SHADER_OFF", 0.3f)));
        var shaderIn = Make("Eff_shader_in", ballObject.transform);
        shaderIn.AddComponent<SpriteRenderer>().enabled = false;
        Animate(shaderIn, Clip("Eff_shader_diffusion_check", 0.5f, ("slow", 0.1f), ("SHADER_OFF", 0.5f)),
            Clip("Eff_shader_diffusion_in", 0.3f, ("SHADER_OUT_ON", 0.15f), ("SHADER_OFF", 0.3f)));
        var effectAction = Make("Effect_Action", ballObject.transform);
        var label = Label("TextBall", ballObject.transform);
        ((RectTransform)label.transform).sizeDelta = new Vector2(2f, 1f);
        // The effect canvas hangs from the container, not from the ball, so it follows the
        // container's transform.
        var canvas = Make("Eff_Action_Canvas", container.transform, true, true);
        var spriteBox = Make("Sprite_Box", canvas.transform, true, true);

        var ball = ballObject.AddComponent<ball>();
        ball.gameManager = gameManager;
        ball.MentoDefault = Art("MentoDefault");
        ball.MentoJump = Art("MentoJump");
        ball.Effect_Action = Animate(effectAction, "Eff_Fall_Ready", "Eff_Action_Jump");
        // These fields are written by reflection, using the ball script's own field names as
        // spelled.
        Set(ball, "Eff_Action_Ball", Animate(ballObject, "Eff_Atcion_Fall_Shork"));
        Set(ball, "Eff_Action_Canvas", Animate(canvas, "Eff_Atcion_Jump", "Eff_Atcion_Fall_Ready"));
        Set(ball, "Sprite_Box", spriteBox.transform);
        Set(ball, "Crown", crown.transform);
        Set(ball, "Eff_Booster_force", booster.transform);
        Set(ball, "Eff_shader_out", shaderOut.transform);
        Set(ball, "Eff_shader_in", shaderIn.transform);
        Set(ball, "Sprite_Touch", touch.transform);
        Set(shaderOut.AddComponent<ShaderOutScript>(), "ball", ball);
        // The nested Set writes two fields on the same ShaderInScript: its ball and the
        // ShaderOutScript next to it.
        Set(Set(shaderIn.AddComponent<ShaderInScript>(), "ball", ball), "ShaderOut", shaderOut.GetComponent<ShaderOutScript>());
        // Both the crown and the ball's label are given the ball transform for KeepUpright.
        crown.AddComponent<KeepUpright>().ball = ballObject.transform;
        label.gameObject.AddComponent<KeepUpright>().ball = ballObject.transform;
        return container;
    }

    /// <summary>
    /// One frame, then the triggers of detectBottom for the blocks and the ball, as the engine
    /// would report them.
    /// </summary>
    public void Frame()
    {
        // The engine frame runs first, so the overlap test sees the positions that this frame
        // produced.
        EngineLoop.Frame();
        // The trigger box is 20 by 4, centred on detectBottom. When the camera is at y 0, it spans
        // y -12 to -8.
        var bottom = new Bounds(detectBottom.transform.position + (Vector3)detectBottom.offset, detectBottom.size);
        // Only active blocks whose root BoxCollider2D is enabled are tested.
        var bodies = gameManager.blocks.Where(b => b && b.activeInHierarchy && b.GetComponent<BoxCollider2D>().enabled)
            .Select(b => (b, Box(b.transform, b.GetComponent<BoxCollider2D>()))).ToList();
        if (gameManager.ball && gameManager.ball.gameObject.activeInHierarchy)
        {
            // The ball is tested as a fixed 0.8 by 0.8 box around its position, not by its
            // PolygonCollider2D.
            bodies.Add((gameManager.ball.gameObject, new Bounds(gameManager.ball.transform.position, new Vector3(0.8f, 0.8f))));
        }
        // Destroyed objects compare as false, so they leave inBottom here with no exit message.
        inBottom.RemoveWhere(b => !b);
        foreach (var (body, box) in bodies)
        {
            // The test uses strict inequalities, so touching edges do not count. With the camera
            // at y 0, a ball at y -7.7 has its box from -8.1 to -7.3 and overlaps. At y -7.6 its
            // lower edge is exactly -8, so it does not.
            bool overlaps = box.min.x < bottom.max.x && bottom.min.x < box.max.x && box.min.y < bottom.max.y && bottom.min.y < box.max.y;
            // Add and Remove return false when nothing changes, so an enter is sent only on the
            // first overlapping frame and an exit only for a body that was inside. A body that
            // leaves the list while inside stays in the set and gets no exit.
            if (overlaps && inBottom.Add(body))
            {
                body.SendMessage("OnTriggerEnter2D", detectBottom);
            }
            else if (!overlaps && inBottom.Remove(body))
            {
                body.SendMessage("OnTriggerExit2D", detectBottom);
            }
        }
    }

    /// <summary>
    /// Scales the collider size by lossyScale and centres it on position plus offset. Rotation is
    /// ignored.
    /// </summary>
    static Bounds Box(Transform transform, BoxCollider2D collider) =>
        new Bounds(transform.position + (Vector3)collider.offset, Vector3.Scale(collider.size, transform.lossyScale));

    /// <summary>
    /// A count of zero or less runs no frame.
    /// </summary>
    public void Wait(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Frame();
        }
    }

    /// <summary>
    /// The ball comes down on a block: the next one up from the block it is on, or the highest one
    /// under it when it is on none. With pad, it comes down on that block's boost pad; without,
    /// beside the pad. Returns what went wrong, or null.
    /// </summary>
    public string Land(bool pad)
    {
        ball ball = gameManager.ball;
        if (!ball || !gameManager.Play)
        {
            return "no ball in play";
        }
        GameObject attached = gameManager.getAttchedBlock();
        // Active blocks, sorted from lowest to highest y.
        var blocks = gameManager.blocks.Where(b => b && b.activeInHierarchy).OrderBy(b => b.transform.position.y).ToList();
        // Take blocks at y 0, 3 and 6. When the ball is attached to the block at 3, the target is
        // 6, because it must be more than 0.1 higher. When the ball is unattached at y 4, the
        // target is 3. At y -1 nothing lies below, so the lowest block, 0, is used.
        GameObject target = attached
            ? blocks.FirstOrDefault(b => b.transform.position.y > attached.transform.position.y + 0.1f)
            : blocks.LastOrDefault(b => b.transform.position.y < ball.transform.position.y) ?? blocks.FirstOrDefault();
        if (!target)
        {
            return "no block to land on";
        }
        block block = target.GetComponent<block>();
        float x = target.transform.position.x;
        // Asking for the pad on a block with no pad is an error. Asking for no pad on a block that
        // has one moves x 1 unit from the pad toward the block centre. For example, a pad at 1.2
        // on a block at 0 gives 0.2. A pad exactly at the centre gives +1.
        if (pad != block.boost)
        {
            if (pad)
            {
                return "that block has no boost pad";
            }
            x = block.BoostGameObject.transform.position.x;
            x += x > target.transform.position.x ? -1f : 1f;
        }
        else if (pad)
        {
            x = block.BoostGameObject.transform.position.x;
        }
        // The contact lies on the block's top edge, 0.4 above its centre. The ball's centre is
        // placed a further 0.4 up, so its 0.8 box rests on the block.
        var point = new Vector2(x, target.transform.position.y + 0.4f);
        ball.transform.position = new Vector3(x, point.y + 0.4f, 0);
        // The ball rose through the block's Check trigger before it came down on the block.
        ball.SendMessage("OnTriggerExit2D", target.GetComponentsInChildren<BoxCollider2D>(true).First(c => c.name == "Check"));
        // Both messages use the root colliders: the block's thin top strip and the ball's
        // PolygonCollider2D. The ball hears of the contact before the block does.
        ball.SendMessage("OnCollisionEnter2D", new Collision2D { collider = target.GetComponent<BoxCollider2D>(), contacts = new[] { new ContactPoint2D { point = point } } });
        target.SendMessage("OnCollisionEnter2D", new Collision2D { collider = ball.GetComponent<PolygonCollider2D>(), contacts = new[] { new ContactPoint2D { point = point } } });
        return null;
    }

    /// <summary>
    /// The ball drops below the view into detectBottom; the next frame reports the trigger.
    /// </summary>
    public string Fall()
    {
        if (!gameManager.ball || !gameManager.Play)
        {
            return "no ball in play";
        }
        // Only the position changes here. Run's following frames let Frame find the overlap and
        // send OnTriggerEnter2D.
        gameManager.ball.transform.position = detectBottom.transform.position;
        return null;
    }

    public void Touch(bool down)
    {
        // Every touch lands at the centre of the camera's view.
        Vector3 point = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0f));
        if (down)
        {
            gameManager.TouchStart();
            effectManager.TouchOn(point);
        }
        else
        {
            gameManager.TouchEnd();
            effectManager.TouchOff(point);
        }
    }

    /// <summary>
    /// Active in the hierarchy and not scaled to zero on x. That is how zero-scale panels and
    /// buttons count as off screen.
    /// </summary>
    static IEnumerable<T> OnScreen<T>() where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy && c.transform.lossyScale.x != 0);

    /// <summary>
    /// What the screen shows: open canvases and panels, every visible text, button and toggle,
    /// theme, music and volume, and in play the level, score, ball, blocks, time and effects.
    /// </summary>
    public string Show()
    {
        var lines = new List<string>();
        SceneManager sm = sceneManager;
        GameManager gm = gameManager;
        // A canvas is listed only when its component is enabled as well.
        lines.Add("canvases: " + string.Join(" ", OnScreen<Canvas>().Where(c => c.enabled).Select(c => c.name)));
        var panels = new[] { sm.SceneMain_StageLockPanel, sm.SceneMain_StageBuyPanel, sm.SceneMain_Settings, sm.SceneMain_AboutUsPanel, sm.SceneMain_PasePanel };
        lines.Add("panels: " + string.Join(" ", panels.Where(p => p.gameObject.activeInHierarchy && p.lossyScale.x != 0).Select(p => p.name)));
        lines.Add("buttons: " + string.Join(" ", OnScreen<Button>().Select(b => b.name)));
        lines.Add("toggles: " + string.Join(" ", OnScreen<Toggle>().Select(t => t.name + (t.isOn ? " on" : " off"))));
        // Empty texts are skipped. Newlines become " | " so that each text stays one line, because
        // Run compares Show line by line.
        foreach (Text text in OnScreen<Text>().Where(t => t.text != ""))
        {
            lines.Add(text.name + ": \"" + text.text.Replace("\n", " | ") + "\"");
        }
        AudioSource song = musicManager2.audioData;
        // A null AnimatorPlayer.theme prints "colours: theme" with no number.
        lines.Add(string.Format("theme: {0}  background: {1}  colours: theme{2}", gm.theme, gm.BackGround.GetComponent<Image>().sprite?.name, AnimatorPlayer.theme));
        if (song)
        {
            // The music line appears only when MusicManager2 has a source. A source that is not
            // playing counts as paused when its time is past 0, otherwise as stopped.
            lines.Add(string.Format("music: {0} {1}  volume {2:F2}", song.clip?.name ?? "none", song.isPlaying ? "playing" : song.time > 0 ? "paused" : "stopped", song.volume));
        }
        // The play, ball and block lines appear only while a ball exists.
        if (gm.ball)
        {
            ball ball = gm.ball;
            GameObject on = gm.getAttchedBlock();
            lines.Add(string.Format("play: {0}  level {1}  score {2}  boosts {3}  time scale {4:F2}  camera y {5:F2}",
                gm.Play ? "on" : "paused", gm.level, gm.ScoreText.text, AchievementManager.BoostCount, Time.timeScale, camera.transform.position.y));
            // isLeaving reads as "in the air". Otherwise the line names the attached block, or
            // says "a block" when there is none.
            lines.Add(string.Format("ball: {0} {1}", ball.transform.position, ball.isLeaving ? "in the air" : "on " + (on ? on.name : "a block")));
            foreach (GameObject block in gm.blocks.Where(b => b))
            {
                block b = block.GetComponent<block>();
                lines.Add(string.Format("block: {0} {1} width {2:F1}{3}{4}{5}", block.name, block.transform.position, block.GetComponent<SpriteRenderer>().size.x,
                    b.captured ? " captured" : "", b.boost ? " pad at x " + b.BoostGameObject.transform.position.x.ToString("F2") : "",
                    b.DangerGameObject && b.DangerGameObject.activeSelf ? " danger" : ""));
            }
        }
        var effects = new List<string>();
        if (camera.GetComponent<ColorCorrectionCurves>().enabled) effects.Add("negative");
        if (camera.GetComponent<CameraShake>().shake > 0) effects.Add("shake");
        if (OnScreen<VisualizerScript>().Any()) effects.Add("visualizer");
        if (effectManager.Eff_Title_Opening.isPlaying) effects.Add("title opening");
        if (effectManager.Eff_Title_Lock_Off.isPlaying) effects.Add("lock off");
        // The banner counts only while the current state has not yet reached normalized time 1.
        if (effectManager._Achieve.currentState != null && effectManager._Achieve.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) effects.Add("banner");
        if (OnScreen<ShaderInScript>().Any(s => s.GetComponent<SpriteRenderer>().enabled)) effects.Add("slow motion shader");
        // Without includeInactive, inactive children are skipped, so the crown shows only once it
        // is active.
        if (gm.ball && gm.ball.GetComponentsInChildren<Transform>().Any(t => t.name == "Crown")) effects.Add("crown");
        lines.Add("effects: " + string.Join(", ", effects));
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Runs one typed command and returns the lines of the screen that it changed.
    /// </summary>
    public string Run(string command)
    {
        // Splitting on spaces with empty entries removed ignores repeated spaces. A blank line
        // returns nothing and runs no frame.
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        // show returns the whole screen, not a diff, and runs no frame.
        if (words[0] == "show")
        {
            return Show();
        }
        RectTransform inGame = sceneManager.SceneInGame;
        // Touch needs the play panel to be active with non-zero scale and the pause panel to be
        // closed.
        bool touchPanel = inGame.gameObject.activeInHierarchy && inGame.lossyScale.x != 0 && !sceneManager.SceneMain_PasePanel.gameObject.activeInHierarchy;
        if (new[] { "tap", "hold", "release" }.Contains(words[0]) && !touchPanel)
        {
            return "no touch panel on screen";
        }
        string before = Show();
        string error = null;
        // Only the second word is read. Further words are ignored.
        string name = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                // A missing or non-numeric count runs a single frame, so "wait 180" runs 180
                // frames and "wait" runs one.
                Wait(int.TryParse(name, out int frames) ? frames : 1);
                break;
            // A tap takes two frames: one with the touch down and one with it up.
            case "tap":
                Touch(true);
                Frame();
                Touch(false);
                Frame();
                break;
            case "hold":
            case "release":
                // A hold stays down across later commands until a release.
                Touch(words[0] == "hold");
                Frame();
                break;
            case "click":
                // The first on-screen button with this exact name is used. The frame runs even
                // when no button matches.
                Button button = OnScreen<Button>().FirstOrDefault(b => b.name == name);
                error = button ? null : "no button " + name + " on screen";
                button?.onClick.Invoke();
                Frame();
                break;
            case "toggle":
                Toggle toggle = OnScreen<Toggle>().FirstOrDefault(t => t.name == name);
                error = toggle ? null : "no toggle " + name + " on screen";
                if (toggle)
                {
                    // Flipping isOn fires the listener that Switch added.
                    toggle.isOn = !toggle.isOn;
                }
                Frame();
                break;
            case "key":
                // Only "escape" maps to a key. Any other name presses KeyCode.None.
                Input.PressKey(name == "escape" ? KeyCode.Escape : KeyCode.None);
                Frame();
                break;
            case "land":
                error = Land(name == "pad");
                Frame();
                break;
            case "fall":
                error = Fall();
                // Two frames give Frame the chance to report the ball entering detectBottom.
                Wait(2);
                break;
            default:
                // Unknown words, "help" among them, return this list before any frame runs, so the
                // screen does not change.
                return "commands: show, wait N, tap, hold, release, click NAME, toggle NAME, key escape, land, land pad, fall, quit";
        }
        // Only lines that are new or changed after the command are returned. Lines that vanished
        // are not reported. Any error comes first.
        var old = new HashSet<string>(before.Split('\n'));
        string changed = string.Join("\n", Show().Split('\n').Where(l => !old.Contains(l)));
        return error == null ? changed : error + (changed == "" ? "" : "\n" + changed);
    }
}
