// The host's scenes: what each Unity scene held. Each builder makes its roots inactive, fills the
// inspector fields, then activates the roots in order (Global Controllers first), so every Awake sees
// its fields set, as after Unity's scene load. UI list items that the pages Instantiate are prefabs.
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Each scene builder runs inside Build, which collects the roots that Root makes and activates
/// them afterwards. The shared UI prefabs come from Prefabs, built once. Every scene reads
/// HostAssets' ScriptableObjects, so HostAssets.Build must have run before Register or any scene
/// load.
/// </summary>
public static class HostScenes
{
    /// <summary>
    /// Register registers a scene for each name here, and Game lists the same names as Cutscene
    /// entries. A name added to one array is therefore both loadable and known to CutscenesManager.
    /// </summary>
    public static readonly string[] PoolCutscenes = { "CutscenePool" }, RiverCutscenes = { "CutsceneRiver" }, SeaCutscenes = { "CutsceneSea" };

    /// <summary>
    /// Replaced at each Build. Root appends to it, so its order is the creation order of roots and
    /// thus their activation order.
    /// </summary>
    static List<GameObject> _roots;
    /// <summary>
    /// Spr caches by name, so every image or frame using one name shares one Sprite object across
    /// all scenes and prefabs.
    /// </summary>
    static readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Built once by Prefabs and shared by every later scene build.
    /// </summary>
    static GameObject _inputManager, _levelButton, _indicator, _objectiveContainer, _bagSlot, _achievement, _spriteOverall;

    public static void Register()
    {
        // Prefabs runs before any scene is registered; on later calls it returns at once.
        Prefabs();
        Engine.RegisterScene("LoadingScene", () => Build(Loading));
        Engine.RegisterScene("LevelSelectScene", () => Build(LevelSelect));
        Engine.RegisterScene("GameScene", () => Build(Game));
        // Every cutscene of one environment builds the same scene, differing only by that
        // environment's name.
        foreach (string n in PoolCutscenes) Engine.RegisterScene(n, () => Build(() => Cutscene("Pool")));
        foreach (string n in RiverCutscenes) Engine.RegisterScene(n, () => Build(() => Cutscene("River")));
        foreach (string n in SeaCutscenes) Engine.RegisterScene(n, () => Build(() => Cutscene("Sea")));
    }

    static void Build(System.Action builder)
    {
        // A fresh list for each build; Root called outside a build adds to the previous build's
        // list, or throws before the first one.
        _roots = new List<GameObject>();
        builder();
        // Activation waits until builder returns, so every inspector field is set before any root
        // becomes active.
        foreach (GameObject r in _roots) r.SetActive(true);
    }

    // ------------------------------------------------------------------ scenes

    static void Loading()
    {
        // Only the Global Controllers, camera and EventSystem are needed here; both outputs are
        // dropped.
        Common(out _, out _);
        GameObject canvas = Root("Canvas");
        Img("Background", canvas, "LoadingBackground");
        Txt("LoadingText", canvas, "Loading...");
        // The LoadingPage root is created after Canvas, so it activates after the canvas that
        // holds its slider.
        Root("LoadingPage").AddComponent<LoadingPage>().ProgressBar = Sld("ProgressBar", canvas, null);
    }

    static void LevelSelect()
    {
        // gc is handed to the page, and am receives its achievements panels below.
        GameObject gc = Common(out AchievementsManager am, out _);
        GameObject canvas = Root("Canvas");
        GameObject pageGo = Root("LevelSelectPage");
        var nav = pageGo.AddComponent<NavigationController>();
        var page = pageGo.AddComponent<LevelSelectPage>();
        page.GlobalControllers = gc;
        page.InputManagerPrefab = _inputManager;
        page.LevelControlPrefab = _levelButton;
        // Navigation and page share one root, and the nav is given the page directly.
        nav.LevelSelectPage = page;

        GameObject main = Ui("MainPanel", canvas);
        nav.MainPanel = main;
        page.Title = Txt("Title", main, "");
        // The handlers are delegates bound to this page instance, made before any Awake runs.
        page.PreviousButton = Btn("PreviousButton", main, page.PreviousButtonClickHandler, "<").gameObject;
        page.NextButton = Btn("NextButton", main, page.NextButtonClickHandler, ">").gameObject;
        page.LevelsPanel = Ui("LevelsPanel", main);
        page.LevelsPanel.AddComponent<CanvasGroup>();
        page.ObjectivesCounterPanel = Ui("ObjectivesCounterPanel", main);
        Img("ObjectivesIcon", page.ObjectivesCounterPanel, "ObjectivesCounterIcon");
        page.ObjectivesCounterText = Txt("ObjectivesCounterText", page.ObjectivesCounterPanel, "0");
        // Inactive and fully transparent at start.
        page.ChapterRequirementsPanel = Ui("ChapterRequirementsPanel", main, false);
        page.ChapterRequirementsPanel.AddComponent<CanvasGroup>().alpha = 0;
        Img("LockIcon", page.ChapterRequirementsPanel, "ChapterLocked");
        page.ChapterRequirementsText = Txt("ChapterRequirementsText", page.ChapterRequirementsPanel, "");
        Btn("SettingsButton", main, page.SettingsButtonClickHandler);
        Btn("AboutButton", main, page.AboutButtonClickHandler);
        page.AchievementsButton = Btn("AchievementsButton", main, page.AchievementsButtonClickHandler).gameObject;
        page.GreenlightButton = Btn("GreenlightButton", main, page.OnGreenlightButtonClicked).gameObject;
        // Placed on the canvas rather than the main panel.
        page.LoadingOverImage = Img("LoadingOverImage", canvas, "LoadingOver");

        // An inactive container for the settings, about and achievements panels, each of which is
        // itself inactive.
        page.OverCanvas = Ui("OverCanvas", canvas, false);
        page.SettingsPanel = SettingsPanel(page.OverCanvas).gameObject;
        page.AboutPanel = AboutPanel(page.OverCanvas).gameObject;
        am.AchievementsListPanel = AchievementsList(page.OverCanvas);
        // One notification object is shared by the page and the achievements manager.
        page.AchievementsNotificationPanel = am.AchievementsNotificationPanel = Notification(canvas);
        // No page is given, so no snapshot buttons are added.
        Debugging(gc, null);
    }

    static void Game()
    {
        GameObject gc = Common(out AchievementsManager am, out Camera camera);

        GameObject zone = Root("GameZone");
        GameObject pageGo = Root("GamePage");
        var gm = pageGo.AddComponent<GameManager>();
        var view = pageGo.AddComponent<GameView>();
        var nav = pageGo.AddComponent<NavigationController>();
        var cm = pageGo.AddComponent<CutscenesManager>();
        var shadows = pageGo.AddComponent<ShadowController>();
        // Each curve goes from its first value at time 0 to its second at 1; strength stays at
        // 0.3.
        shadows.StrengthOverTime = Curve(0.3f, 0.3f);
        shadows.OffsetOverTime = Curve(0.08f, 0.12f);
        shadows.AngleOverTime = Curve(0.1f, 0.3f);
        var page = pageGo.AddComponent<GamePage>();
        // GameManager and GameView get the same Global Controllers object.
        gm.GlobalControllers = view.GlobalControllers = gc;
        cm.PoolScenes = Cutscenes(PoolCutscenes);
        cm.RiverScenes = Cutscenes(RiverCutscenes);
        cm.SeaScenes = Cutscenes(SeaCutscenes);
        nav.GamePage = page;
        page.InputManagerPrefab = _inputManager;

        view.GameZone = zone;
        // Parented to the camera at sorting order -100, placed 10 units along the camera's local
        // z.
        view.Background = SpriteGo("Background", camera.gameObject, "Background", -100); // follows the camera, which scales it
        view.Background.transform.localPosition = new Vector3(0, 0, 10);
        // The four layers become children of GameZone in this order.
        view.WaterLayer = Go("WaterLayer", zone);
        view.LevelLayer = Go("LevelLayer", zone);
        view.PoolLayer = Go("PoolLayer", zone);
        view.PickedUpObjectsLayer = Go("PickedUpObjectsLayer", zone);
        view.SpriteOverallPrefab = _spriteOverall;
        view.BagIsFullSprite = Spr("BagIsFull");
        // A root of its own at order 1000, well above the background's -100.
        page.LoadingBackground = AddSprite(Root("LoadingBackground"), "LoadingBackground", 1000);

        GameObject weather = Root("WeatherManager");
        var wm = weather.AddComponent<WeatherManager>();
        wm.WindParticleSystem = Go("WindParticles", weather).AddComponent<ParticleSystem>();
        // Wind and sand get separate particle systems on separate children of the weather root.
        wm.SandParticleSystem = Go("SandParticles", weather).AddComponent<ParticleSystem>();

        GameObject canvas = Root("Canvas");
        // Main panel: the menu button opens the row of buttons, which are not interactable while closed.
        GameObject main = Ui("MainPanel", canvas);
        // Transparent at start and moved 112 units down.
        main.AddComponent<CanvasGroup>().alpha = 0;
        main.transform.localPosition = new Vector3(0, -112, 0);
        var mp = main.AddComponent<MainPanel>();
        page.MainPanel = nav.MainPanel = main;
        // The menu button gets a child Text named "Text" holding ">", which becomes MainPanel's
        // ButtonText. The button is created before ButtonsPanel.
        mp.ButtonText = Txt("Text", Btn("MenuButton", main, mp.OpenOrClose).gameObject, ">");
        mp.ButtonsPanel = Ui("ButtonsPanel", main);
        mp.ButtonsPanel.AddComponent<CanvasGroup>().alpha = 0;
        // These start non-interactable, so HostProgram.Click reports them as not interactable
        // until something makes them interactable.
        Btn("RestartButton", mp.ButtonsPanel, page.RestartButtonHandler).interactable = false;
        Btn("LevelSelectButton", mp.ButtonsPanel, page.LevelSelectButtonHandler).interactable = false;
        Btn("SettingsButton", mp.ButtonsPanel, page.SettingsButtonClickHandler).interactable = false;

        page.LevelNumberPanel = Ui("LevelNumberPanel", canvas);
        page.LevelNumberPanel.AddComponent<CanvasGroup>();
        page.LevelNumberText = Txt("LevelNumberText", page.LevelNumberPanel, "");
        page.NbMovesPanel = Ui("NbMovesPanel", canvas);
        page.NbMovesPanel.AddComponent<CanvasGroup>();
        page.NbMovesText = Txt("NbMovesText", page.NbMovesPanel, "");

        page.BagPanel = Ui("BagPanel", canvas);
        page.BagPanel.AddComponent<CanvasGroup>().alpha = 0;
        // The bag controller is handed the slot prefab and the transform of its ButtonsPanel
        // child.
        var bag = page.BagPanel.AddComponent<BagPanelController>();
        bag.MolusButtonPrefab = _bagSlot;
        bag.ButtonsPanel = Ui("ButtonsPanel", page.BagPanel).transform;

        page.EffectiveMolusOnHeroPanel = Ui("EffectiveMolusOnHeroPanel", canvas);
        page.EffectiveMolusOnHeroPanel.AddComponent<CanvasGroup>().alpha = 0;
        var eq = page.EffectiveMolusOnHeroPanel.AddComponent<EquipmentController>();
        eq.BackgroundImageTransform = Img("Background", page.EffectiveMolusOnHeroPanel, "EquipmentBackground").transform;
        page.EffectiveMolusOnHeroImage = Img("EffectiveMolusOnHeroImage", page.EffectiveMolusOnHeroPanel, null);
        eq.BadgeImage = Img("Badge", page.EffectiveMolusOnHeroPanel, null);
        // The badge starts at alpha 0, and neither it nor the molus image gets a sprite here.
        eq.BadgeImage.SetAlpha(0);

        // Inactive at start, holding the objectives button, the indicator container and the
        // indicator prefab.
        page.ObjectivesButtonPanel = Ui("ObjectivesButtonPanel", canvas, false);
        page.ObjectivesButtonPanel.AddComponent<CanvasGroup>();
        var obp = page.ObjectivesButtonPanel.AddComponent<ObjectivesButtonPanel>();
        Btn("ObjectivesButton", page.ObjectivesButtonPanel, page.ObjectivesButtonClickHandler);
        obp.IndicatorsPanel = Ui("Indicators", page.ObjectivesButtonPanel).transform;
        obp.IndicatorPrefab = _indicator;

        page.ObjectivesPanel = Ui("ObjectivesPanel", canvas, false);
        page.ObjectivesPanel.AddComponent<CanvasGroup>();
        var op = page.ObjectivesPanel.AddComponent<ObjectivesPanel>();
        // The close button fills the BackgroundButton field and calls the page's
        // OnHideObjectivesPanel.
        op.BackgroundButton = Btn("CloseObjectivesButton", page.ObjectivesPanel, page.OnHideObjectivesPanel).gameObject;
        Txt("Title", page.ObjectivesPanel, "Objectives");
        op.SubPanel = Ui("Objectives", page.ObjectivesPanel).transform;
        op.ObjectiveContainerPrefab = _objectiveContainer;

        page.InfoPanel = Ui("InfoPanel", canvas); // active: its Awake hides it, Show fades it in
        page.InfoPanel.AddComponent<CanvasGroup>();
        var info = page.InfoPanel.AddComponent<InfoPanel>();
        nav.InfoPanel = info;
        // Each animation object starts inactive, with frames named AnimationWin_1 to _3 or
        // AnimationLost_1 to _3.
        info.AnimationWin = Animation("AnimationWin", page.InfoPanel, "Win");
        info.AnimationLost = Animation("AnimationLost", page.InfoPanel, "Lost");
        info.TitleText = Txt("TitleText", page.InfoPanel, "");
        info.LevelNumberText = Txt("LevelNumberText", page.InfoPanel, "");
        // Restart and Next are handed to the panel as objects; the level-select button is only
        // wired to its handler.
        info.RestartButton = Btn("InfoRestartButton", page.InfoPanel, info.RestartButtonHandler).gameObject;
        info.NextButton = Btn("InfoNextButton", page.InfoPanel, info.NextButtonHandler).gameObject;
        Btn("InfoLevelSelectButton", page.InfoPanel, info.LevelSelectButtonHandler);

        page.OverCanvas = Ui("OverCanvas", canvas, false);
        page.SettingsPanel = SettingsPanel(page.OverCanvas).gameObject;
        am.AchievementsListPanel = AchievementsList(page.OverCanvas);
        // Unlike the level-select scene, the page here does not get the notification panel.
        am.AchievementsNotificationPanel = Notification(canvas);
        // With the page given, Debugging adds the save and restore state buttons.
        Debugging(gc, page);
    }

    static void Cutscene(string environment)
    {
        GameObject gc = Common(out _, out Camera camera);
        GameObject container = Root("CutsceneContainer");
        // The sorting orders put the background at -10, the buoy at 5 and the hero at 10.
        SpriteGo("Background", container, "Cutscene" + environment + "Background", -10);
        GameObject hero = SpriteGo("Hero", container, "CutsceneHero", 10);
        hero.AddComponent<SpriteShadow>();
        SpriteGo("Buoy", container, "CutsceneBuoy", 5).AddComponent<AutoRotateController>().IsOscillating = true;
        // The camera made by Common follows the hero.
        camera.gameObject.AddComponent<CameraFollowing>().ObjectToFollow = hero.transform;
        GameObject go = Root("CutsceneController");
        var cc = go.AddComponent<CutsceneController>();
        cc.InputManagerPrefab = _inputManager;
        cc.CutSceneContainer = container;
        GameObject canvas = Root("Canvas");
        Txt("Message", canvas, "Well done!");
        // NextButton ends the cutscene through the controller's handler.
        Btn("NextButton", canvas, cc.OnCutsceneEnd, ">");
        Debugging(gc, null);
    }

    // ------------------------------------------------------------------ parts every scene holds

    /// <summary>Global Controllers (first, so Main.Start runs first), the main camera and the EventSystem.</summary>
    static GameObject Common(out AchievementsManager am, out Camera camera)
    {
        // Created first, so it is the first root and activates first.
        GameObject gc = Root("Global Controllers");
        // The tag comes from Settings, so HostAssets must already be built.
        gc.tag = HostAssets.Settings.GlobalControllersTag;
        var main = gc.AddComponent<Main>();
        main.SettingsSO = HostAssets.Settings;
        main.PrefabLibrarySO = HostAssets.Library;
        main.EffectsSO = HostAssets.Effects;
        main.BadgesSO = HostAssets.Badges;
        // The SoundManager's sound fields are filled while the root is still inactive.
        HostAssets.Wire(gc.AddComponent<SoundManager>());
        gc.AddComponent<SettingsManager>();
        am = gc.AddComponent<AchievementsManager>();
        // Four achievements, none with a store config, so each relies on DescriptionIfNoStore.
        am.Config = new List<AchievementsStoreConfig>
        {
            Achievement(AchievementEnum.HasThrow_Balls_5, "Throw 5 balls"),
            Achievement(AchievementEnum.HasThrow_Hooks_5, "Throw 5 hooks"),
            Achievement(AchievementEnum.CaughtBy_DipNet, "Catch a swimmer with the dip net"),
            Achievement(AchievementEnum.CaughtBy_Hook, "Catch a swimmer with the hook"),
        };
        // Wire needs a HostAssets prefab for every public GameObject field of TmxController.
        HostAssets.Wire(gc.AddComponent<TmxController>());

        GameObject cam = Root("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        camera = cam.AddComponent<Camera>();
        camera.orthographicSize = 5;
        cam.AddComponent<VignetteAndChromaticAberration>();
        // The blur starts disabled, while the vignette stays enabled.
        cam.AddComponent<BlurOptimized>().enabled = false;

        // The EventSystem is the last root Common makes.
        Root("EventSystem").AddComponent<EventSystem>();
        return gc;
    }

    static AchievementsStoreConfig Achievement(AchievementEnum a, string description) =>
        new AchievementsStoreConfig { Achievement = a, StoresConfig = new List<SingleAchievementStoreConfig>(), DescriptionIfNoStore = description };

    /// <summary>The FPS and build labels, and on the game page the board snapshot buttons.</summary>
    static void Debugging(GameObject gc, GamePage page)
    {
        GameObject go = Root("Debug");
        // The SettingsManager that Common added is found on gc by GetComponent.
        go.AddComponent<PerformanceMonitor>().SettingsManager = gc.GetComponent<SettingsManager>();
        go.AddComponent<BuildName>();
        // Scenes other than the game pass null and get only the FPS and build labels.
        if (page == null) return;
        Btn("SaveStateButton", go, page.SaveStateHandler);
        Btn("RestoreStateButton", go, page.RestoreStateHandler);
    }

    static SettingsPanel SettingsPanel(GameObject over)
    {
        GameObject go = Ui("SettingsPanel", over, false);
        go.AddComponent<CanvasGroup>();
        var p = go.AddComponent<SettingsPanel>();
        p.BackgroundButton = Btn("CloseSettingsButton", go, p.Hide).gameObject;
        Txt("Title", go, "Settings");
        // The three sliders share one listener that drops the slider value and calls
        // OnAudioSettingsChanged.
        UnityAction<float> changed = v => p.OnAudioSettingsChanged();
        p.MusicVolumeSlider = Sld("MusicVolumeSlider", go, changed);
        p.AmbienceVolumeSlider = Sld("AmbienceVolumeSlider", go, changed);
        p.SoundsVolumeSlider = Sld("SoundsVolumeSlider", go, changed);
        return p;
    }

    static AboutPanel AboutPanel(GameObject over)
    {
        GameObject go = Ui("AboutPanel", over, false);
        go.AddComponent<CanvasGroup>();
        var p = go.AddComponent<AboutPanel>();
        p.BackgroundButton = Btn("CloseAboutButton", go, p.Hide).gameObject;
        Txt("Title", go, "About");
        p.VersionText = Txt("VersionText", go, "");
        return p;
    }

    static GameObject AchievementsList(GameObject over)
    {
        GameObject go = Ui("AchievementsListPanel", over, false);
        go.AddComponent<CanvasGroup>();
        var p = go.AddComponent<AchievementsListPanel>();
        p.BackgroundButton = Btn("CloseAchievementsButton", go, p.Hide).gameObject;
        Txt("Title", go, "Achievements");
        p.AchievementsPanel = Ui("Achievements", go);
        // The achievement lines come from the _achievement prefab, under the "Achievements" child.
        p.SingleAchievementResultPrefab = _achievement;
        return go;
    }

    /// <summary>The achievement notification, in its own hidden container (shown over the page).</summary>
    static GameObject Notification(GameObject canvas)
    {
        // The panel sits, inactive and at alpha 0, inside an inactive NotificationCanvas, so both
        // objects must be activated before it can show.
        GameObject go = Ui("AchievementsNotificationPanel", Ui("NotificationCanvas", canvas, false), false);
        go.AddComponent<CanvasGroup>().alpha = 0;
        go.AddComponent<AchievementsNotificationPanel>().Text = Txt("NotificationText", go, "");
        return go;
    }

    /// <summary>InfoPanel's win or lost animation: an image cycling through three frames.</summary>
    static GameObject Animation(string name, GameObject parent, string frames)
    {
        // Starts inactive. The image starts on frame 1, the same cached Sprite as the controller's
        // first frame.
        GameObject go = Ui(name, parent, false);
        var anim = go.AddComponent<AnimationWinController>();
        anim.Image = Img(name + "Image", go, "Animation" + frames + "_1");
        // Delay 0.1 per frame across three frames.
        Frames(anim.Image.gameObject, 0.1f, "Animation" + frames + "_1", "Animation" + frames + "_2", "Animation" + frames + "_3");
        return go;
    }

    static AnimationCurve Curve(float from, float to) => new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to));

    /// <summary>
    /// One Cutscene per name, with only SceneName set.
    /// </summary>
    static Cutscene[] Cutscenes(string[] names) => System.Array.ConvertAll(names, n => new Cutscene { SceneName = n });

    // ------------------------------------------------------------------ prefabs (assets)

    static void Prefabs()
    {
        // Once built, later Register calls reuse the same prefabs.
        if (_inputManager != null) return;
        // The flag covers only the prefab building below and is cleared at its end.
        Engine.CreatingAssets = true;
        _inputManager = new GameObject("Rewired Input Manager");
        _inputManager.AddComponent<InputManager>();

        _spriteOverall = new GameObject("SpriteOverall");
        // A lone sprite renderer on the overall sorting layer, later handed to GameView as
        // SpriteOverallPrefab.
        _spriteOverall.AddComponent<SpriteRenderer>().sortingLayerName = HostAssets.Settings.OverallSortingLayer;

        // Objective indicator (level buttons, objectives button panel)
        _indicator = Ui("ObjectiveIndicator", null);
        // The indicator's Image starts disabled, and its controller holds the three state sprites.
        _indicator.AddComponent<Image>().enabled = false;
        var ind = _indicator.AddComponent<ObjectiveFulfilIndicatorController>();
        ind.FulfilSprite = Spr("ObjectiveFulfil");
        ind.NotFulfiledSprite = Spr("ObjectiveNotFulfiled");
        ind.WontFulfilSprite = Spr("ObjectiveWontFulfil");

        // Level button
        _levelButton = Ui("LevelButton", null);
        // Built after the indicator, which it receives as ObjectiveFulfilIndicatorPrefab.
        _levelButton.AddComponent<CanvasGroup>();
        _levelButton.AddComponent<Animator>();
        var lbc = _levelButton.AddComponent<LevelButtonController>();
        // The controller is added first so its ClickHandler can be bound; the button image uses
        // the "LevelButton" sprite.
        AddButton(_levelButton, lbc.ClickHandler, "LevelButton");
        lbc.Image = Img("Buoy", _levelButton, "LevelButtonBuoy").gameObject;
        lbc.NumberText = Txt("NumberText", _levelButton, "");
        lbc.ObjectivesPanel = Ui("ObjectivesPanel", _levelButton).transform;
        lbc.ObjectiveFulfilIndicatorPrefab = _indicator;

        // Objective line of the objectives panel
        _objectiveContainer = Ui("ObjectiveContainer", null);
        _objectiveContainer.AddComponent<CanvasGroup>();
        var oc = _objectiveContainer.AddComponent<ObjectiveContainerPanel>();
        oc.TypeImage = Img("TypeImage", _objectiveContainer, "ObjectivePickUp").gameObject;
        // Frame delay 0 for both images. TypeImage has three frames starting on ObjectivePickUp,
        // and ResultImage has two.
        Frames(oc.TypeImage, 0, "ObjectivePickUp", "ObjectiveUse", "ObjectiveDontUse");
        oc.ItemsPanel = Ui("ItemsPanel", _objectiveContainer).transform;
        oc.ResultImage = Img("ResultImage", _objectiveContainer, null).gameObject;
        Frames(oc.ResultImage, 0, "ObjectiveNotFulfiled", "ObjectiveFulfil");

        // Bag slot
        _bagSlot = Ui("BagSlot", null);
        var bic = _bagSlot.AddComponent<BagItemController>();
        // A null handler adds no listener to the bag slot's button.
        AddButton(_bagSlot, null, "BagSlot");
        bic.BackgroundImageTransform = Img("Background", _bagSlot, "BagSlotBackground").transform;
        bic.MolusImage = Img("MolusImage", _bagSlot, null);
        // The badge starts inactive and at alpha 0.
        bic.BadgePanel = Ui("Badge", _bagSlot, false);
        bic.BadgePanel.AddComponent<CanvasGroup>().alpha = 0;
        bic.BadgeText = Txt("BadgeText", bic.BadgePanel, "");

        // Achievement line of the achievements list
        _achievement = Ui("Achievement", null);
        var sa = _achievement.AddComponent<SingleAchievementDisplayInList>();
        sa.Text = Txt("AchievementText", _achievement, "");
        sa.Image = Img("AchievementImage", _achievement, "AchievementLocked");
        // Two frames, locked then done, with the image starting on the locked one.
        Frames(sa.Image.gameObject, 0, "AchievementLocked", "AchievementDone");
        Engine.CreatingAssets = false;
    }

    // ------------------------------------------------------------------ object helpers

    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        // Roots start inactive and join _roots, so Build activates them in order.
        go.SetActive(false);
        _roots.Add(go);
        return go;
    }

    static GameObject Go(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        // SetParent with false keeps the local transform. With a null parent the object is a root
        // that is not in _roots, so Build never activates it.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // Only an explicit false deactivates it; otherwise the object follows its parent's
        // activity.
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>A UI object (RectTransform).</summary>
    static GameObject Ui(string name, GameObject parent, bool active = true)
    {
        GameObject go = Go(name, parent, active);
        // The RectTransform is added after the GameObject is made.
        go.AddComponent<RectTransform>();
        return go;
    }

    static GameObject SpriteGo(string name, GameObject parent, string sprite, int order) => AddSprite(Go(name, parent), sprite, order);

    static GameObject AddSprite(GameObject go, string sprite, int order)
    {
        var sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = Spr(sprite);
        // Only the order is set; the sorting layer is left as it is.
        sr.sortingOrder = order;
        return go;
    }

    static Text Txt(string name, GameObject parent, string text)
    {
        var t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Img(string name, GameObject parent, string sprite)
    {
        var i = Ui(name, parent).AddComponent<Image>();
        // A null name leaves the Image without a sprite.
        if (sprite != null) i.sprite = Spr(sprite);
        return i;
    }

    /// <summary>A button named after what it does, with its image and its handler.</summary>
    static Button Btn(string name, GameObject parent, UnityAction onClick, string label = null)
    {
        GameObject go = Ui(name, parent);
        // The button's image uses a sprite named like the button.
        Button b = AddButton(go, onClick, name);
        // A label adds a child Text named "Text".
        if (label != null) Txt("Text", go, label);
        return b;
    }

    static Button AddButton(GameObject go, UnityAction onClick, string sprite)
    {
        go.AddComponent<Image>().sprite = Spr(sprite);
        var b = go.AddComponent<Button>();
        // A null handler leaves onClick without listeners.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    static Slider Sld(string name, GameObject parent, UnityAction<float> onChange)
    {
        var s = Ui(name, parent).AddComponent<Slider>();
        // A null handler adds no listener.
        if (onChange != null) s.onValueChanged.AddListener(onChange);
        return s;
    }

    /// <summary>A MultipleSpritesController over the object's Image, one frame per sprite name.</summary>
    static void Frames(GameObject go, float delay, params string[] sprites)
    {
        // Sprites come from Spr's cache, so a frame and an image's starting sprite with the same
        // name are the same object.
        go.AddComponent<MultipleSpritesController>().Data = System.Array.ConvertAll(sprites, s => new MultipleSpriteData { Sprite = Spr(s), Delay = delay });
    }

    /// <summary>A blank placeholder sprite, one per name.</summary>
    public static Sprite Spr(string name)
    {
        // The first request for a name creates and stores the sprite, and later requests return
        // that same object.
        if (!_sprites.TryGetValue(name, out Sprite s)) _sprites[name] = s = new Sprite { name = name };
        return s;
    }
}
