// The host's assets, as the Unity project held them: the four ScriptableObjects and every prefab that
// TmxController and PrefabLibrarySO name, each built from the components its code requires (shared/LEVELS.md)
// with plain inspector values, and SoundManager's sounds. Art is blank placeholder sprites; a prefab keeps
// its field's name, since objectives compare prefab names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.DeAudio;
using UnityEngine;
using F = PathFindingOnObstacleEnum;
using T = MolusActivationTriggerEnum;

/// <summary>
/// Build fills the four static ScriptableObject fields and the _prefabs map, and the two Wire
/// overloads and HostScenes read them afterwards, so Build must run before any Wire call or scene
/// build. Prefabs refer to each other by plain object references: emitters to what they emit,
/// heroes to their variants. For that reason the builders run in dependency order.
/// </summary>
public static class HostAssets
{
    /// <summary>
    /// Filled by BuildScriptableObjects. BuildPrefabs reads TileSize and the sorting layer names
    /// from it, and HostScenes reads its tag, so it must exist before any prefab or scene is built.
    /// </summary>
    public static SettingsSO Settings;
    public static PrefabLibrarySO Library;
    public static EffectsSO Effects;
    public static BadgesSO Badges;

    /// <summary>
    /// Every parentless object made by Go lands here under its own name, and a second root of the
    /// same name replaces the first. Children are never added, so names like "Sprite" or "Arrow"
    /// can repeat freely.
    /// </summary>
    static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Made with the ScriptableObjects and used later only by Wind, for the decoration prefabs.
    /// </summary>
    static Material _spriteDefault, _wind, _softWind;

    /// <summary>Builds the ScriptableObjects and the prefabs, once, as assets.</summary>
    public static void Build()
    {
        // The flag stays set for the whole build. The finally clears it even when a builder
        // throws, so objects created after Build never see it set.
        Engine.CreatingAssets = true;
        try
        {
            // ScriptableObjects come first because BuildPrefabs reads Settings and Effects and
            // writes into Library.
            BuildScriptableObjects();
            BuildPrefabs();
        }
        finally
        {
            Engine.CreatingAssets = false;
        }
    }

    /// <summary>Sets each prefab field of the TmxController.</summary>
    public static void Wire(TmxController tmx)
    {
        // GetFields() without flags yields only public fields. Each field of type GameObject is
        // looked up by its exact name, so every such field needs a prefab of that name, or the
        // dictionary indexer throws KeyNotFoundException.
        foreach (FieldInfo f in typeof(TmxController).GetFields().Where(f => f.FieldType == typeof(GameObject)))
            f.SetValue(tmx, _prefabs[f.Name]);
    }

    /// <summary>Gives each Sound of the SoundManager a placeholder clip (two for the lists).</summary>
    public static void Wire(SoundManager sound)
    {
        // Fields of other types are left untouched. A Sound field named X gets a clip named X; a
        // Sound[] field named X gets two, X1 and X2, so Snd's name rules see those suffixed names.
        foreach (FieldInfo f in typeof(SoundManager).GetFields())
        {
            if (f.FieldType == typeof(Sound))
                f.SetValue(sound, Snd(f.Name));
            else if (f.FieldType == typeof(Sound[]))
                f.SetValue(sound, new[] { Snd(f.Name + "1"), Snd(f.Name + "2") });
        }
        sound.RandomSoundsMinFrequency = 8f;
        sound.RandomSoundsMaxFrequency = 15f;
    }

    /// <summary>A blank placeholder sprite of that name.</summary>
    public static Sprite Blank(string name) => new Sprite { name = name };

    // ------------------------------------------------------------------ ScriptableObjects

    static void BuildScriptableObjects()
    {
        Settings = ScriptableObject.CreateInstance<SettingsSO>();
        Settings.name = "Settings";
        // A tile is one world unit, as wide as a placeholder sprite (the code's offsets are in such units).
        Settings.TileSize = new Vector2(1, 1);
        // Seven ascending thresholds, from 0 in steps of 3 up to 18.
        Settings.NbObjectivesFulfiledToUnlockChapter = new[] { 0, 3, 6, 9, 12, 15, 18 };
        Settings.UserDataContainer = SaveGameContainer.File;
        Settings.UserPreferencesFormat = SaveGameFormat.JSON;
        Settings.LocalAchievementsResultContainer = SaveGameContainer.File;
        Settings.UnderwaterColorRiver = new Color(0.8f, 0.9f, 0.7f, 1f);
        Settings.UnderwaterColorSea = new Color(0.7f, 0.85f, 1f, 1f);

        // A shader here is only a named object. The two wind materials share one shader, as do the
        // two freeze materials, and Mat gives each material its own name.
        Shader sprites = new Shader { name = "Sprites/Default" };
        _spriteDefault = Mat("SpriteDefault", sprites);
        Shader wind = new Shader { name = "Wind" };
        _wind = Mat("Wind", wind);
        _softWind = Mat("SoftWind", wind);

        Effects = ScriptableObject.CreateInstance<EffectsSO>();
        Effects.name = "Effects";
        Effects.FrozenTexture = new Texture2D { name = "FrozenTexture" };
        Shader freeze = new Shader { name = "Freeze" };
        Effects.FreezeMaterial = Mat("Freeze", freeze);
        Effects.FreezeDisabledMaterial = Mat("FreezeDisabled", freeze);
        Effects.WaterShader = new Shader { name = "Water" };
        Effects.UnderwaterMaterial = Mat("Underwater", sprites);
        Effects.ShadowOnWaterMaterial = Mat("ShadowOnWater", sprites);

        Badges = ScriptableObject.CreateInstance<BadgesSO>();
        Badges.name = "Badges";
        // Range(1, 5) yields 1 to 5, so the sprites are named Badge_1 through Badge_5.
        Badges.Sprites = Enumerable.Range(1, 5).Select(i => Blank("Badge_" + i)).ToArray();

        Library = ScriptableObject.CreateInstance<PrefabLibrarySO>();
        // Left empty here; BuildPrefabs fills its fields once the prefabs they point to exist.
        Library.name = "PrefabLibrary";
    }

    static Material Mat(string name, Shader shader) => new Material(shader) { name = name };

    /// <summary>
    /// The name picks length and group. "Music" gets 120 and the Music group, and any name starting
    /// "Ambience" gets 60 and Ambient. Names starting "Random" get 4, "Whistle" gets 2 and anything
    /// else 1, all in FX. The constructor's bool is true only for music, ambience and "Campfire".
    /// </summary>
    static Sound Snd(string name)
    {
        bool music = name == "Music", ambience = name.StartsWith("Ambience");
        float length = music ? 120f : ambience ? 60f : name.StartsWith("Random") ? 4f : name == "Whistle" ? 2f : 1f;
        var clip = new DeAudioClipData(music ? DeAudioGroupId.Music : ambience ? DeAudioGroupId.Ambient : DeAudioGroupId.FX, music || ambience || name == "Campfire");
        // Mono, 44100 samples per second, not streamed. The sample count is length times the rate,
        // so "Whistle" gets 2 × 44100 = 88200 samples and "Music" 5292000.
        clip.clip = AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
        return new Sound { Clip = clip };
    }

    // ------------------------------------------------------------------ prefabs

    static void BuildPrefabs()
    {
        // Decorations, ground and lines: a root sprite the view fills from the bundle.
        foreach (string p in new[] { "Tiled", "Free" })
        {
            // The two passes build eight prefabs, such as TiledDecoPrefab and FreeDecoWindPrefab.
            // These concatenated names must match TmxController's fields for Wire to find them.
            Sprited(p + "DecoPrefab");
            Sprited(p + "DecoShadowPrefab").AddComponent<SpriteShadow>();
            // Wind and soft wind differ only in material and auto-play speed, 5 against 2.
            Wind(Sprited(p + "DecoWindPrefab"), _wind, 5f);
            Wind(Sprited(p + "DecoSoftWindPrefab"), _softWind, 2f);
        }
        Sprited("TiledShadowOnWaterPrefab").GetComponent<SpriteRenderer>().sharedMaterial = Effects.ShadowOnWaterMaterial;
        GameObject campfire = Sprited("CampfirePrefab");
        // The "Effects" child groups the fire and smoke systems, so CampfireController receives
        // one object that holds both.
        GameObject effects = Go("Effects", campfire);
        foreach (string n in new[] { "Fire", "Smoke" })
        {
            GameObject ps = Go(n, effects);
            ps.AddComponent<ParticleSystem>();
            // Each particle renderer gets sorting order 1, one above the 0 that Sprited gives the
            // campfire sprite.
            ps.AddComponent<Renderer>().sortingOrder = 1;
        }
        campfire.AddComponent<CampfireController>().Effects = effects;
        Sprited("GroundPrefab");
        Sprited("CornerPrefab");
        Sprited("LinePrefab");

        // Water: the tile's sprite, the collider the target raycast hits, and its effect sprites.
        GameObject highlight = Sprited("WaterHighlight", 0, "WaterHighlight");
        // Both effect sprites are prefab roots of their own, not children, and all four water
        // prefabs point to these same two objects.
        GameObject selectable = Sprited("WaterSelectable", 0, "WaterSelectable");
        foreach (string n in new[] { "WaterPool1Prefab", "WaterPool2Prefab", "WaterRiverPrefab", "WaterSeaPrefab" })
        {
            GameObject water = Sprited(n);
            // The collider matches one tile, 1 × 1 from Settings.TileSize, with a depth of 1.
            water.AddComponent<BoxCollider>().size = new Vector3(Settings.TileSize.x, Settings.TileSize.y, 1);
            WaterEffect we = water.AddComponent<WaterEffect>();
            we.HighlightSprite = highlight;
            we.SelectableSprite = selectable;
        }

        // Portals: the arrow (animated when highlighted), then the sprite drawn over the hero and the one under.
        foreach (string n in new[] { "LadderPrefab", "PortalPrefab" })
        {
            // Ladders and portals share one layout, with children in the order Arrow, Up, Under.
            // Up (order 5) and Under (order -5) stay on "Default" and get no sprite here.
            GameObject portal = Go(n);
            GameObject arrow = Go("Arrow", portal);
            // Only the arrow goes on the overall sorting layer, at order 0.
            Sr(arrow, "PortalArrow", Settings.OverallSortingLayer, 0);
            arrow.AddComponent<Animator>();
            Sr(Go("Up", portal), null, "Default", 5);
            Sr(Go("Under", portal), null, "Default", -5);
            // PortalControllerSetup is handed the arrow object directly rather than finding it by
            // name.
            portal.AddComponent<PortalControllerSetup>().Arrow = arrow;
        }

        // Pool objects are built before characters because emitters are handed the stone,
        // boomerang, hook, fish, crab, sea-wave and draught prefabs made there.
        BuildPoolObjects();
        BuildCharacters();

        // Every particle prefab except the speed one also gets SelfDestroyParticleSystem.
        Library.DrownParticleSystem = Particles("DrownParticleSystem", true);
        Library.FightParticleSystem = Particles("FightParticleSystem", true);
        Library.SpeedParticleSystem = Particles("SpeedParticleSystem", false);
        Library.RicochetParticleSystem = Particles("RicochetParticleSystem", true);
        Library.ImpactParticleSystem = Particles("ImpactParticleSystem", true);
        Library.SplashParticleSystem = Particles("SplashParticleSystem", true);
        Library.ThrowableDefaultTrail = Trail("ThrowableDefaultTrail");
        Library.ThrowableSmallTrail = Trail("ThrowableSmallTrail");
        // These two lookups need BuildCharacters to have run; otherwise the indexer throws.
        Library.NPCPlungerPrefab = _prefabs["NPCPlungerPrefab"];
        Library.NPCBomberBoyPrefab = _prefabs["NPCBomberBoyPrefab"];
        Library.WaterCircleShade = Sprited("WaterCircleShade", 0, "WaterCircleShade");
        // Order 100 on the overall layer, raised 0.8 units above its origin.
        GameObject tutorialArrow = Sprited("TutorialArrow", 100, "TutorialArrow");
        tutorialArrow.GetComponent<SpriteRenderer>().sortingLayerName = Settings.OverallSortingLayer;
        tutorialArrow.transform.localPosition = new Vector3(0, 0.8f, 0);
        Library.TutorialArrow = tutorialArrow;
    }

    static void BuildPoolObjects()
    {
        // Item names the sprite after the prefab minus "Prefab", here "FloatingObject".
        Item("FloatingObjectPrefab").AddComponent<FloatingObjectPopVisualBehaviour>();

        // Moluses the hero picks up into the bag and activates on himself or throws (Radius > 0).
        Molus<MolusEffectXMovesPerTurnBehaviour>("Molus2MovePerTurnPrefab", T.ByPlayerManualActivation, 3).NbMovesPerTurn = 2;
        // After the trigger come turns, charges, shape, radius and component type. Here that is 4
        // turns, one charge and radius 0, so the hero-specific mode keeps its default.
        // MolusFreezePrefab below gets 3 charges, and MolusTargetFreezePrefab gets a radius-2
        // circle and therefore ThrowOnTargets.
        Molus<MolusEffectAlternateFreezeBehaviour>("MolusHalfFreezePrefab", T.ByPlayerManualActivation, 4).MoveEveryXTurns = 2;
        Molus<MolusEffectFreezeBehaviour>("MolusFreezeOnce", T.ByPlayerManualActivation, 1);
        Molus<MolusEffectFreezeBehaviour>("MolusFreezePrefab", T.ByPlayerManualActivation, 2, 3);
        Molus<MolusEffectFreezeBehaviour>("MolusTargetFreezePrefab", T.ByPlayerManualActivation, 2, 1, TargettableAreaShapeEnum.Circle, 2);
        Molus<MolusEffectFreezeBehaviour>("MolusTargetPermaFreezePrefab", T.ByPlayerManualActivation, -1, 1, TargettableAreaShapeEnum.DirectionLine, 3);
        Molus<MolusEffectFreezeBehaviour>("MolusTargetDipNet", T.ByPlayerManualActivation, -1, 1, TargettableAreaShapeEnum.Square, 1);
        // The water gun and the hook replace MolusBaseBehaviour with their own type. Molus casts
        // the added component to MolusBaseBehaviour, so a type that doesn't derive from it throws
        // InvalidCastException.
        Molus<MolusEffectFreezeBehaviour>("MolusTargetWaterGun", T.ByPlayerManualActivation, 1, 3, TargettableAreaShapeEnum.DirectionLine, 4, typeof(MolusWaterGunBehaviour));
        Molus<MolusEffectFreezeBehaviour>("MolusHookPrefab", T.ByPlayerManualActivation, 2, 1, TargettableAreaShapeEnum.DirectionLine, 2, typeof(MolusHookBehaviour));
        // These three trigger only when the hero meets them, last 5 turns, and differ only in the
        // SizeChangedType set on the effect.
        Molus<MolusEffectSizeChangedBehaviour>("MolusSize1x2PoolBoardPrefab", T.OnEncounterHeroOnly, 5).SizeChangedType = SizeChangeMolusEffectTypeEnum.Size1x2PoolBoard;
        Molus<MolusEffectSizeChangedBehaviour>("MolusSize1x2KayakPrefab", T.OnEncounterHeroOnly, 5).SizeChangedType = SizeChangeMolusEffectTypeEnum.Size1x2Kayak;
        Molus<MolusEffectSizeChangedBehaviour>("MolusSize2x1PoolNoodlePrefab", T.OnEncounterHeroOnly, 5).SizeChangedType = SizeChangeMolusEffectTypeEnum.Size2x1PoolNoodle;
        // A trap: whoever swims onto it is frozen for good.
        Molus<MolusEffectFreezeBehaviour>("MolusPermaFreezePrefab", T.OnEncounterAnyCharacter, -1);

        // Moving moluses: they hit whoever they meet.
        Moving<MoveableMolusFishBehaviour, MolusEffectFreezeBehaviour>("MovingMolusFish", 1, F.AttemptNewDirection, false, 1)
            .gameObject.AddComponent<PathFindingStairsBehaviour>().Step = 2;
        // The out value is the effect, not the mover. The chained DepopAfterXMoves = 4 goes to the
        // MoveableMolusDraughtBehaviour, and the next line sets two moves per turn on the effect.
        Moving<MoveableMolusDraughtBehaviour, MolusEffectXMovesPerTurnBehaviour>("MovingMolusDraught", 2, F.Force, true, 2, out var draught).DepopAfterXMoves = 4;
        draught.NbMovesPerTurn = 2;
        Moving<MoveableMolusCrabBehaviour, MolusEffectFreezeBehaviour>("MovingMolusCrab", 1, F.Force, false, 2);
        // 1 move per turn, crossing lines, with an alternate-freeze effect lasting 4 turns, plus a
        // diagonal path finder beside the mover.
        Moving<MoveableMolusJellyfishBehaviour, MolusEffectAlternateFreezeBehaviour>("MovingMolusJelly", 1, F.Force, true, 4, out var jelly)
            .gameObject.AddComponent<PathFinding1x1DiagonalBehaviour>();
        jelly.MoveEveryXTurns = 2;
        // Moving sets only _onOutOfPool, _onLines and _ignoreCorners. The wave's other fields are
        // set by name through Set, each to Force except IgnoreGroundType.
        MoveableMolusSeaWaveBehaviour wave = Moving<MoveableMolusSeaWaveBehaviour, MolusEffectFreezeBehaviour>("MovingMolusSeaWave", 1, F.Force, true, 1);
        Set(wave, "IgnoreGroundType", false);
        Set(wave, "_onRaisedGround", F.Force);
        Set(wave, "_onWildWaterGround", F.Force);
        Set(wave, "_onWaterFloorGround", F.Force);

        // Moving moluses that emitters and swimmers throw.
        Library.MomoBomberBoyWavePrefab = Moving<MoveableDepopablePoolObjectBehaviour, MolusEffectFreezeBehaviour>("MomoBomberBoyWavePrefab", 1, F.Force, true, 1).gameObject;
        Library.MomoBomberBoyWavePrefab.GetComponent<MoveableDepopablePoolObjectBehaviour>().DepopAfterXMoves = 2;
        // Three moves per turn and gone after 6 moves, with an idle shades interval of 0, as the
        // hook has.
        MoveableMolusRicochetBehaviour stone = Moving<MoveableMolusRicochetBehaviour, MolusEffectFreezeBehaviour>("MomoRicochetStonePrefab", 3, F.Force, true, 1);
        stone.DepopAfterXMoves = 6;
        Shades(stone.gameObject, 0f);
        Library.MomoRicochetStonePrefab = stone.gameObject;
        // 2 moves per turn and depops after 13, with a boomerang path finder added beside the
        // mover.
        MoveableMolusBoomerangBehaviour boomerang = Moving<MoveableMolusBoomerangBehaviour, MolusEffectFreezeBehaviour>("MomoBoomerangPrefab", 2, F.Force, true, 1);
        boomerang.DepopAfterXMoves = 13;
        boomerang.gameObject.AddComponent<PathFindingBoomerangBehaviour>();
        Library.MomoBoomerangPrefab = boomerang.gameObject;
        // The hook flies 3 moves, then stays as a molus the hero can throw.
        GameObject hook = Moving<MoveableMolusHookBehaviour, MolusEffectFreezeBehaviour>("MomoHookPrefab", 3, F.Force, true, 2, out _, typeof(MolusHookBehaviour)).gameObject;
        // Its molus component is MolusHookBehaviour, as on MolusHookPrefab, and its effect lasts 2
        // turns.
        Shades(hook, 0f);
        Library.MomoHookPrefab = hook;
        // overLines is false, so this fish keeps corners and stops at lines, unlike the other
        // thrown objects.
        Library.MomoFishPrefab = Moving<MoveableMolusFishBehaviour, MolusEffectFreezeBehaviour>("MomoFishPrefab", 2, F.Force, false, 1).gameObject;
        // Taken from the map because Molus returned only the effect when MolusHookPrefab was built
        // above.
        Library.MolusHookPrefab = _prefabs["MolusHookPrefab"];
    }

    static void BuildCharacters()
    {
        // The hero, and the board, kayak and noodle heroes a size-change molus turns him into.
        GameObject hero = Hero("HeroPrefab", 1, 1);
        // Width and height choose the path finder in Hero: 1 × 2 for board and kayak, 2 × 1 for
        // the noodle.
        GameObject board = Hero("HeroOnPoolBoardPrefab", 1, 2);
        GameObject kayak = Hero("HeroOnKayakPrefab", 1, 2);
        GameObject noodle = Hero("HeroPoolNoodlePrefab", 2, 1);
        // Runs only once all four exist. Each hero, the variants included, points to all three
        // variants, so the board prefab's OnPoolBoardPrefab is the board itself.
        foreach (GameObject h in new[] { hero, board, kayak, noodle })
        {
            MolusEffectHeroVisualBehaviour v = h.GetComponent<MolusEffectHeroVisualBehaviour>();
            v.OnPoolBoardPrefab = board;
            v.OnKayakPrefab = kayak;
            v.PoolNoodlePrefab = noodle;
        }

        // Swimmers: each with its path finder; they turn back at the pool's edges and lines.
        Swimmer<MoveableNPCBehaviour, PathFindingBaseBehaviour>("NPCBreastStrokePrefab", 1, 1, 0, 1, F.AttemptNewDirection);
        // Swimmer takes width, height, threat, moves per turn and the edge rule. It returns the
        // path finder so callers can tune it, as with radius here.
        PathFindingCircleBehaviour circle = Swimmer<MoveableNPCBehaviour, PathFindingCircleBehaviour>("NPCBackStrokePrefab", 1, 1, 0, 1, F.AttemptNewDirection);
        circle.radius = 2;
        Swimmer<MoveableNPCBehaviour, PathFindingAlternateBehaviour>("NPCLiloPrefab", 1, 1, 0, 1, F.AttemptNewDirection);
        // The 1 × 2 and 2 × 1 swimmers carry threat 1, while the plain 1 × 1 swimmers carry 0.
        Swimmer<MoveableNPCBehaviour, PathFinding1x2BaseBehaviour>("NPC1x2OnPoolBoardPrefab", 1, 2, 1, 1, F.AttemptNewDirection);
        Swimmer<MoveableNPCBehaviour, PathFinding1x2BaseBehaviour>("NPC1x2OnKayakPrefab", 1, 2, 1, 1, F.AttemptNewDirection);
        Swimmer<MoveableNPCBehaviour, PathFinding2x1BaseBehaviour>("NPC2x1OnPoolNoodlePrefab", 2, 1, 1, 1, F.AttemptNewDirection);
        // The plunger dives in (3 moves, then 2), then swims; the bomber boy jumps, bombs and swims back;
        // both get out of the pool at its edge.
        Swimmer<MoveableNPCPlungerBehaviour, PathFindingBaseBehaviour>("NPCPlungerPrefab", 1, 1, 1, 3, F.Force);
        Swimmer<MoveableNPCBomberBoyBehaviour, PathFindingBaseBehaviour>("NPCBomberBoyPrefab", 1, 1, 1, 2, F.Force);
        // A still swimmer: Npc with threat 0 and 2 looping frames, but no mover or path finder.
        GameObject still = Npc("NPCStaticPrefab", 1, 1, 0, 2, true);
        // Receiver relies on the Sprites/Sprite children that Character creates.
        Receiver(still);
        Shades(still, 0f); // no ripple, frozen or not (a freeze turns on the shades it finds, adding them if missing)

        // Emitters: they wait SkipXTurns, emit, and start again once what they emitted has gone.
        Emitter<EmitterBaseBehaviour>("EmitterRicochetManPrefab", Library.MomoRicochetStonePrefab);
        Emitter<EmitterBaseBehaviour>("EmitterBoomerangManPrefab", Library.MomoBoomerangPrefab);
        Emitter<EmitterBaseBehaviour>("EmitterFisherManPrefab", Library.MomoHookPrefab);
        Emitter<EmitterBaseBehaviour>("EmitterCrabPrefab", _prefabs["MovingMolusCrab"]);
        Emitter<EmitterBaseBehaviour>("EmitterSeaWavePrefab", _prefabs["MovingMolusSeaWave"]);
        Emitter<EmitterBaseBehaviour>("EmitterFishPrefab", Library.MomoFishPrefab);
        EmitterDraughtBehaviour window = Emitter<EmitterDraughtBehaviour>("EmitterDraughtPrefab", _prefabs["MovingMolusDraught"]);
        // The draught emitter alone overrides the looping mode that Emitter set.
        window.LoopingMode = EmitterLoopingModeEnum.LoopAfterEmittedSelfDepopOnly;
        window.DepoppingImageIndex = 0;
    }

    static GameObject Hero(string name, int width, int height)
    {
        // Heroes use base order 0, so their body draws at 2 and their underwater part at 1, on the
        // same swimmer layer as NPCs.
        GameObject go = Character<HeroControllerSetup>(name, width, height, 0, 2, true, out GameObject body);
        // Width is tested before height, so a 2 × 1 hero gets the 2 × 1 finder and a 1 × 2 hero
        // the 1 × 2 one.
        go.AddComponent<MoveableHeroBehaviour>();
        // A board, kayak or noodle hero turns on its head, its tail as the alternative.
        if (width > 1) go.AddComponent<PathFinding2x1BaseBehaviour>().PreviousDirRotationFactor = 1;
        else if (height > 1) go.AddComponent<PathFinding1x2BaseBehaviour>().PreviousDirRotationFactor = 1;
        else go.AddComponent<PathFindingBaseBehaviour>();
        // The private _receiverSprite gets the body child that Character returned, the same object
        // Receiver picks for NPCs.
        Set(go.AddComponent<MolusEffectHeroVisualBehaviour>(), "_receiverSprite", body);
        // Heroes use idle interval 3, as swimmers do.
        Shades(go, 3f);
        return go;
    }

    static TPath Swimmer<TMove, TPath>(string name, int width, int height, int threat, int moves, F onEdge)
        where TMove : MoveableNPCBehaviour where TPath : PathFindingBaseBehaviour
    {
        // Special means any mover subclass, here the plunger and bomber boy. They get 4 frames
        // instead of 2, ignore corners and Force at lines. Plain swimmers keep corners and use
        // AttemptNewDirection at lines.
        bool special = typeof(TMove) != typeof(MoveableNPCBehaviour);
        GameObject go = Npc(name, width, height, threat, special ? 4 : 2, true);
        Ai<TMove>(go, moves, onEdge, special, special ? F.Force : F.AttemptNewDirection);
        Receiver(go);
        Shades(go, 3f);
        // The path finder is added last and returned so the caller can set its fields.
        return go.AddComponent<TPath>();
    }

    static TEmitter Emitter<TEmitter>(string name, GameObject emitted) where TEmitter : EmitterBaseBehaviour
    {
        // Emitters are 1 × 1 with threat 0 and 3 non-looping frames.
        GameObject go = Npc(name, 1, 1, 0, 3, false);
        go.GetComponent<NPCControllerSetup>().SkipXTurnsByDefault = 1;
        TEmitter e = go.AddComponent<TEmitter>();
        e.EmittedPrefab = emitted;
        // This is only the default; callers may change it on the returned component, as the
        // draught emitter does.
        e.LoopingMode = EmitterLoopingModeEnum.LoopAfterAnyDepop;
        return e;
    }

    static GameObject Npc(string name, int width, int height, int threat, int frames, bool loop)
    {
        // NPCs use base order 10, so their body draws at 12 and underwater part at 11, above a
        // hero's 2 and 1.
        GameObject go = Character<NPCControllerSetup>(name, width, height, 10, frames, loop, out _);
        go.GetComponent<NPCControllerSetup>().ThreatLevelByDefault = threat;
        return go;
    }

    static void Receiver(GameObject npc)
    {
        npc.AddComponent<MolusConditionalReceiverController>();
        // GetChild(0).GetChild(0) is the body. Character adds "Sprites" as the root's first child,
        // before "Badge", and "Sprite" as its first child, before "Underwater". Reordering those
        // in Character would hand this behaviour a different object.
        Set(npc.AddComponent<MolusEffectNPCVisualBehaviour>(), "_receiverSprite", npc.transform.GetChild(0).GetChild(0).gameObject);
    }

    /// <summary>
    /// A character: its setup, the "Sprites" container (the body with its animation frames and an
    /// underwater part), the pop visual, and the badge that counts the turns it skips.
    /// </summary>
    static GameObject Character<TSetup>(string name, int width, int height, int order, int frames, bool loop, out GameObject body)
        where TSetup : CharacterBaseControllerSetup
    {
        // Replace removes every "Prefab", so "NPCBackStrokePrefab" gives "NPCBackStroke". The
        // frames are then NPCBackStroke_1, NPCBackStroke_2 and so on, and the underwater sprite is
        // NPCBackStroke_Underwater.
        string art = name.Replace("Prefab", "");
        GameObject go = Go(name);
        TSetup setup = go.AddComponent<TSetup>();
        setup.Width = width;
        setup.Height = height;
        setup.Sprites = Go("Sprites", go);
        body = Go("Sprite", setup.Sprites);
        MultipleSpritesController msc = body.AddComponent<MultipleSpritesController>();
        // One frame per count, each with Delay 0.5; the plunger, for example, gets 4.
        msc.Data = Enumerable.Range(1, frames).Select(i => new MultipleSpriteData { Sprite = Blank(art + "_" + i), Delay = 0.5f }).ToArray();
        msc.Loop = loop;
        // The renderer starts on a sprite named like frame 1. Blank makes a new Sprite on each
        // call, so this is a separate object from Data[0].Sprite.
        SpriteRenderer bodySprite = Sr(body, art + "_1", Settings.SwimmerSortingLayer, order + 2);
        GameObject under = Go("Underwater", setup.Sprites);
        Sr(under, art + "_Underwater", Settings.SwimmerSortingLayer, order + 1).sharedMaterial = Effects.UnderwaterMaterial;
        // The underwater part takes its alpha from the body's renderer.
        under.AddComponent<UnderWaterSpriteEffect>().AlphaBasedOnSprite = bodySprite;
        go.AddComponent<NPCBasePopVisualBehaviour>();
        GameObject badge = Go("Badge", go);
        // The badge starts without a sprite, on the overall layer at order 100.
        Sr(badge, null, Settings.OverallSortingLayer, 100);
        go.AddComponent<CharacterBadgeController>().Badge = badge;
        return go;
    }

    /// <summary>A pool object: its sprite (the bundle's for a tile, this one when emitted).</summary>
    static GameObject Item(string name) => Sprited(name, 0, name.Replace("Prefab", ""));

    static TEffect Molus<TEffect>(string name, T trigger, int turns, ushort charges = 1,
        TargettableAreaShapeEnum shape = TargettableAreaShapeEnum.Circle, ushort radius = 0, Type molusType = null, bool moving = false)
        where TEffect : AbstractMolusEffectBaseBehaviour
    {
        GameObject go = Item(name);
        // Without molusType the plain MolusBaseBehaviour is added; any given type must derive from
        // it or the cast throws.
        var molus = (MolusBaseBehaviour)go.AddComponent(molusType ?? typeof(MolusBaseBehaviour));
        molus.ActivationTrigger = trigger;
        molus.NumberOfActivation = charges;
        molus.TargettableAreaShape = shape;
        molus.Radius = radius;
        // Only a positive radius switches to ThrowOnTargets; with radius 0 the mode keeps its
        // default.
        if (radius > 0)
            molus.HeroSpecificActivationMode = HeroSpecificMolusActivationModeEnum.ThrowOnTargets;
        TEffect effect = go.AddComponent<TEffect>();
        effect.LastForXTurns = turns;
        // Moving passes moving: true, so moving moluses get the moving pop visual and all others
        // the plain one.
        if (moving) go.AddComponent<MovingMolusPopVisualBehaviour>();
        else go.AddComponent<MolusPopVisualBehaviour>();
        return effect;
    }

    /// <summary>
    /// Same as the overload below, discarding the effect.
    /// </summary>
    static TMove Moving<TMove, TEffect>(string name, int moves, F onEdge, bool overLines, int turns, Type molusType = null)
        where TMove : MoveablePoolObjectBehaviour where TEffect : AbstractMolusEffectBaseBehaviour
        => Moving<TMove, TEffect>(name, moves, onEdge, overLines, turns, out _, molusType);

    /// <summary>A moving molus; overLines: it ignores corners and crosses lines (flying things).</summary>
    static TMove Moving<TMove, TEffect>(string name, int moves, F onEdge, bool overLines, int turns, out TEffect effect, Type molusType = null)
        where TMove : MoveablePoolObjectBehaviour where TEffect : AbstractMolusEffectBaseBehaviour
    {
        // Every moving molus triggers on any character and keeps one charge, a circle and radius
        // 0, so it never gets ThrowOnTargets.
        effect = Molus<TEffect>(name, T.OnEncounterAnyCharacter, turns, molusType: molusType, moving: true);
        // overLines drives two settings. True ignores corners and Forces across lines; false keeps
        // corners and Stops at lines.
        return Ai<TMove>(effect.gameObject, moves, onEdge, overLines, overLines ? F.Force : F.Stop);
    }

    static TMove Ai<TMove>(GameObject go, int moves, F onEdge, bool ignoreCorners, F onLines) where TMove : AbstractMoveableAIBaseBehaviour
    {
        // The next three fields are set by name through Set, so the names must match the mover's
        // fields exactly.
        TMove move = go.AddComponent<TMove>();
        move.NbMovesPerTurnByDefault = moves;
        Set(move, "_onOutOfPool", onEdge);
        Set(move, "_onLines", onLines);
        Set(move, "_ignoreCorners", ignoreCorners);
        return move;
    }

    /// <summary>
    /// Interval 0 for the still swimmer, the stone and the hook, and 3 for heroes and swimmers.
    /// </summary>
    static void Shades(GameObject go, float idleInterval) => go.AddComponent<WaterShadesController>().IdleShadesInterval = idleInterval;

    static void Wind(GameObject go, Material material, float speed)
    {
        // _spriteDefault is kept as the default material beside the wind one, and both axes
        // auto-play at the same speed.
        WindEffect wind = go.AddComponent<WindEffect>();
        wind.Material = material;
        wind.DefaultMaterial = _spriteDefault;
        wind.AutoPlayWaveX = wind.AutoPlayWaveY = true;
        wind.AutoPlaySpeedX = wind.AutoPlaySpeedY = speed;
    }

    static GameObject Particles(string name, bool selfDestroy)
    {
        GameObject go = Go(name);
        go.AddComponent<ParticleSystem>();
        // Self-destruction is a separate component, added only when asked.
        if (selfDestroy) go.AddComponent<SelfDestroyParticleSystem>();
        return go;
    }

    /// <summary>A throw's trail: the sprite (its spiral off until a throw lands on nothing) and its particles.</summary>
    static GameObject Trail(string name)
    {
        GameObject go = Go(name);
        GameObject sprite = Go("Sprite", go);
        // Alpha 0 makes the trail sprite start invisible, on the overall layer at order 50.
        Sr(sprite, name, Settings.OverallSortingLayer, 50).color = new Color(1, 1, 1, 0);
        sprite.AddComponent<SpiralInverseMovement>().enabled = false;
        // The particles sit on their own child next to the sprite.
        Go("Particles", go).AddComponent<ParticleSystem>();
        return go;
    }

    // ------------------------------------------------------------------ plain parts

    /// <summary>A prefab with a root sprite renderer.</summary>
    static GameObject Sprited(string name, int order = 0, string sprite = null)
    {
        GameObject go = Go(name);
        // Always the "Default" layer; a null sprite name leaves the renderer without a sprite.
        Sr(go, sprite, "Default", order);
        return go;
    }

    /// <summary>A child of parent, else a prefab root, kept by name.</summary>
    static GameObject Go(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        // SetParent with false keeps the local transform. Parented objects are not stored, so only
        // roots appear in the map.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        else _prefabs[name] = go;
        return go;
    }

    static SpriteRenderer Sr(GameObject go, string sprite, string layer, int order)
    {
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        // Each call makes a new blank sprite, with no caching, unlike HostScenes.Spr.
        sr.sprite = sprite == null ? null : Blank(sprite);
        sr.sortingLayerName = layer;
        sr.sortingOrder = order;
        return sr;
    }

    /// <summary>An inspector value of a [SerializeField] non-public field.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
