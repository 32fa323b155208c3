// The host of the example: it plays the Unity player and the web page around the game. It builds
// the boot scene, registers the blank placeholder scenes and bundle assets (just the objects,
// components, child names, clips and GUI layers that the scripts look up; no art) and answers the
// page calls. The tests start the game through it too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Static host state shared by every method here. Boot resets it and registers the asset, scene and
/// page callbacks, and Step then drives frames. P is filled by the asset builders and read through
/// Get by the scene builders, so assets must exist before any scene is built.
/// </summary>
public static class Example
{
    /// <summary>
    /// Directory found by FindRoot; data paths, strings.xml and the site config files are resolved
    /// against it.
    /// </summary>
    public static string Root;
    /// <summary>
    /// Set at the end of BuildAssets by BuildPublishData and read by BuildBootScene, which hands it
    /// to ResourceMgr and, outside the editor, to Game.ComputeGameData.
    /// </summary>
    public static LightCyclePublishData PublishData;
    /// <summary>
    /// Path of the API config file sent as the third field of the apiData reply in Step.
    /// </summary>
    static string sApiConfig;
    /// <summary>
    /// Raised by OnPageCall when the page asks for GetAPIData and consumed by Step, so the reply
    /// reaches the game at the start of the next stepped frame rather than inside the page call.
    /// </summary>
    static bool sApiDataAsked;
    /// <summary>
    /// Running layout counter shared by every Gui call, so buttons on different screens take
    /// different grid cells; Boot resets it so each boot lays the screens out the same way.
    /// </summary>
    static int sSlot;
    /// <summary>
    /// Prefab registry keyed by short names. A value may be the script component itself or a
    /// Transform, and Get resolves the wanted component from either.
    /// </summary>
    static readonly Dictionary<string, Component> P = new Dictionary<string, Component>();

    /// <summary>
    /// Child paths each pose object gets; Child creates any missing segment. The first three become
    /// plain objects, and the rest get a SkinnedMeshRenderer with the glow material.
    /// </summary>
    static readonly string[] PosePaths = {
        CycleFX.FrontWheelName, CycleFX.BackWheelName, CycleFX.ChasisName,
        CycleFX.CycleMeshName, CycleFX.RiderMeshName, CycleFX.HelmetMeshName };

    // The tracks and their mods, as the editor's publish data names them.
    static readonly TrackMod.Data[] Mods = {
        ModData("Straight_A", 1, 8), ModData("Straight_B", 1, 8), ModData("Straight_C", 1, 8),
        HalfRing("Arena_A"), HalfRing("Arena_B") };

    /// <summary>
    /// A straight mod: width and length in voxels, entering on the south side and exiting on the
    /// north; any exit position is left at its default.
    /// </summary>
    static TrackMod.Data ModData(string id, int width, int length)
    {
        return new TrackMod.Data { id = id, voxelSizeX = width, voxelSizeZ = length,
            enterSide = VoxelAABB.Side.South, exitSide = VoxelAABB.Side.North };
    }

    // Half a ring: in at the south-west heading north, round, and out at the south-east heading
    // south, so that two of them, attached as the game attaches mods, close the ring.
    static TrackMod.Data HalfRing(string id)
    {
        // An 18 by 16 voxel footprint, which BuildMod turns into five arc nodes because the exit
        // side is south.
        var data = ModData(id, 18, 16);
        data.exitSide = VoxelAABB.Side.South;
        // Sets the exit position to the width, 18 voxels, which is the far end of the south side.
        data.exitPosition = data.voxelSizeX;
        return data;
    }

    // Starts the game as the player (or the editor) would: the boot scene, then frames.
    public static void Boot(bool editor, string initialTrack = null, string apiConfig = null)
    {
        // Root must come first because the default config path and the data path below are built
        // from it.
        Root = FindRoot();
        sApiConfig = apiConfig ?? Path.Combine(Root, "example", "site", "api.cfg");
        // Clears the pending request, the layout counter and the prefab registry so a second Boot,
        // as the tests may make, starts from the same state as the first.
        sApiDataAsked = false;
        sSlot = 0;
        P.Clear();
        Host.Reset();
        // Set before the boot scene is built, because BuildBootScene calls ComputeGameData only
        // when this is false.
        Application.isEditor = editor;
        // The editor reads from the project's Assets folder, and the player reads from the
        // published games/LightCycle folder.
        Application.dataPath = editor ? Path.Combine(Root, "Assets") : Path.Combine(Root, "games", "LightCycle");
        Host.Page = OnPageCall;
        // BuildAssets fills P and PublishData, which every scene builder reads through Get, so it
        // is registered ahead of the scenes and the boot scene.
        Host.Assets(BuildAssets);
        RegisterScenes();
        // The boot scene is deferred as a callback, so initialTrack is captured here and read when
        // Host builds it.
        Host.Build(() => BuildBootScene(initialTrack));
    }

    /// <summary>
    /// Advances the given number of frames, doing nothing for zero or less. Each frame first
    /// answers any pending API data request and then steps the host.
    /// </summary>
    public static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; ++i)
        {
            if (sApiDataAsked)
            {
                // Cleared before sending, so a new GetAPIData arriving during the send or the host
                // step is answered on the following frame instead of being lost.
                sApiDataAsked = false;
                string dll = Path.Combine(AppContext.BaseDirectory, "MinigameAPI.dll");
                // Pipe-separated message: the type apiData, then three file URLs for
                // MinigameAPI.dll beside the running program, the API config and the site's
                // game.cfg.
                SendToPage("apiData|file://" + dll + "|file://" + sApiConfig + "|file://" + Path.Combine(Root, "example", "site", "game.cfg"));
            }
            Host.Step();
        }
    }

    // A message from the page to the game, as the page's listenAllFlash call sends it.
    public static void SendToPage(string message)
    {
        // Needs the boot scene's MinigameAPIWrapper object to exist; before the boot scene is
        // built, Find has nothing to return.
        GameObject.Find("MinigameAPIWrapper").SendMessage("listenAllFlash", message);
    }

    /// <summary>
    /// Handles only two page functions. GetAPIData defers its answer to Step, UnityLog echoes its
    /// first argument to the console, and any other name is ignored.
    /// </summary>
    static void OnPageCall(string function, object[] args)
    {
        if (function == "GetAPIData") sApiDataAsked = true;
        else if (function == "UnityLog") Console.WriteLine("[log] " + args[0]);
    }

    static string FindRoot()
    {
        // Walks up from the program's directory to the first ancestor holding games/LightCycle; if
        // none is found, the current directory is used.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "games", "LightCycle"))) return dir.FullName;
        return Directory.GetCurrentDirectory();
    }

    // ---- building blocks ----

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        // Unity's boolean test on the parent leaves the object at the scene root when no parent is
        // given.
        if (parent) go.transform.parent = parent;
        // Set after parenting, so the coordinates are relative to the parent.
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static Transform Child(Transform root, string path)
    {
        // Follows each slash-separated segment, reusing an existing child or creating it, and
        // returns the deepest transform. For "a/b" under root, it finds or makes a, then finds or
        // makes b under a.
        foreach (var part in path.Split('/')) root = root.Find(part) ?? Obj(part, root).transform;
        return root;
    }

    static AudioSource Sound(GameObject go, float seconds = 1)
    {
        var source = go.AddComponent<AudioSource>();
        // The clip only carries a name and a length, one second by default, which is what the
        // scripts read.
        source.clip = new AudioClip { name = "clip", length = seconds };
        return source;
    }

    static Animation Clips(GameObject go, params string[] names)
    {
        var anim = go.AddComponent<Animation>();
        // Each clip is one second long and is registered under its own name, so it can be played
        // by that name.
        foreach (var n in names) anim.AddClip(new AnimationClip { name = n, length = 1 }, n);
        return anim;
    }

    static Texture2D Tex(string name) { return new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = name }; }

    static BoxCollider Box(GameObject go, Vector3 size, bool trigger, string tag = null)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        // Only a given tag is applied; the triggers that pass PlayerTrigger are the ones tagged
        // here.
        if (tag != null) go.tag = tag;
        return box;
    }

    // A GUI screen: one layer per id, laid out on a grid so that no two buttons overlap.
    // Btn_ layers are buttons drawn with a blank texture named after them; Txt_ layers are texts.
    static AnimationData Gui(string name, float length, params string[] ids)
    {
        // Builds one layer per id in order. Each layer spans the whole screen with keyframes at
        // time 0 and at the given length.
        var data = ScriptableObject.CreateInstance<AnimationData>();
        data.name = name;
        foreach (var id in ids)
        {
            // The grid has 78 cells, 6 columns by 13 rows. For example, k = 7 gives column 1, row
            // 1 and a rect at (132, 83). Slot 78 wraps back to cell 0, and because the counter is
            // shared across screens, that can overlap a later screen with an earlier one.
            int k = sSlot++ % 78;
            // Cells step by 122 by 33 pixels but are only 110 by 28, so neighbours keep a 12 pixel
            // gap across and a 5 pixel gap down.
            var r = new Rect(10 + (k % 6) * 122, 50 + (k / 6) * 33, 110, 28);
            // Texts are Txt_ and BtnTxt_ ids plus the bare id "3", which the lap screen uses.
            bool text = id.StartsWith("Txt_") || id.StartsWith("BtnTxt_") || id == "3";
            // Btn_ ids ending in "Selected" are not clickable and do not get a texture named after
            // them. Text layers get no image, and only Txt_Code is an input field.
            var layer = new AnimationData.Layer {
                id = id, bounds = r, isReadableText = text,
                isButton = id.StartsWith("Btn_") && !id.EndsWith("Selected"),
                image = text ? null : Tex(id.StartsWith("Btn_") && !id.EndsWith("Selected") ? id : ""),
                text = new AnimationData.TextFormating { bounds = r, defaultText = "", alignment = "left", isInput = id == "Txt_Code" },
                keyFrames = new List<AnimationData.KeyFrame> {
                    new AnimationData.KeyFrame { time = 0 }, new AnimationData.KeyFrame { time = length } } };
            data.layers.Add(layer);
        }
        return data;
    }

    /// <summary>
    /// Every UI prefab gets an AnimationFX holding its screen data. When T is AnimationFX that
    /// component is returned; otherwise T is added to the same object and returned.
    /// </summary>
    static T Ui<T>(string name, AnimationData data, bool loop = false) where T : Component
    {
        var go = Obj(name);
        var fx = go.AddComponent<AnimationFX>();
        fx.data = data;
        fx.loop = loop;
        return typeof(T) == typeof(AnimationFX) ? (T)(Component)fx : go.AddComponent<T>();
    }

    /// <summary>
    /// Returns the stored component when it is already a T, or else looks T up on the same object.
    /// For example, P["gender"] holds GenderUI, and Get&lt;AnimationFX&gt;("gender") finds its
    /// sibling AnimationFX. An unknown key throws.
    /// </summary>
    static T Get<T>(string key) where T : Component { return P[key] as T ?? P[key].GetComponent<T>(); }

    // ---- assets: prefabs, the GUI, the publish data ----

    static void BuildAssets()
    {
        var glow = new Material("") { name = "Glow" };
        var ribbonMat = new Material("") { name = "Ribbon" };

        // The unlock notification; UnlockMgr in the boot scene gets it through
        // Get<AnimationFX>("notify").
        P["notify"] = Ui<UnlockUI>("Notification", Gui("Notification", 0.5f, "Txt_TrackUnlocked", "Txt_ClusCircuit"));
        Get<UnlockUI>("notify").duration = 2;
        Get<AnimationFX>("notify").instanceData = true;
        var popup = Obj("PointsPopup").AddComponent<GuiPopupFX>();
        // A negative vertical speed, which the win screen and the player's points effect share
        // through this one popup.
        popup.verticalScrollSpeed = -40; popup.fadingSpeed = 1;
        P["popup"] = popup;

        // Menu screens.
        P["menu"] = Ui<AnimationFX>("MenuBackground", Gui("MenuBackground", 1, "Background"));
        P["title"] = Ui<AnimationFX>("Title", Gui("Title", 0.5f, "Btn_Play", "Btn_Fullscreen", "BtnTxt_Fullscreen", "Btn_EnterCode"));
        // The arrows, gender buttons and three colour buttons. The blue, orange and green order
        // matches the three palette colours set in BuildBootScene.
        var gender = Ui<GenderUI>("GenderColor", Gui("GenderColor", 0.5f, "Btn_LeftArrow", "Btn_RightArrow", "Btn_GenderMale",
            "Btn_GenderFemale", "Btn_BackArrow", "Btn_Go", "Btn_ColorBlue", "Btn_ColorOrange", "Btn_ColorGreen", "Btn_ColorSelected"));
        gender.frameSteps = new[] { 0.1f, 0.2f, 0.3f };
        gender.frameStart = 0.1f;
        P["gender"] = gender;
        P["mode"] = Ui<AnimationFX>("Mode", Gui("Mode", 0.5f, "Btn_BackArrow", "Btn_Simulation", "Btn_Survival", "SimulationImage",
            "SurvivalImage", "Txt_TitleSimulation", "Txt_TitleSurvival", "Txt_BlurbSimulation", "Txt_BlurbSurvival"));
        var track = Ui<TrackUI>("Track", Gui("Track", 0.5f, "Btn_LeftArrow", "Btn_RightArrow", "Btn_BackArrow", "Btn_Go",
            "Btn_TrackSelected", "Btn_Track1", "Btn_Track2", "Btn_Track3", "Btn_Track4", "Txt_TrackTitle", "Txt_TrackDescription", "Txt_EasyDifficulty"));
        // Four unlocked images named Btn_Track1 to Btn_Track4, the same names as the track button
        // layers.
        track.unlockedTrackImages = Enumerable.Range(1, 4).Select(i => Tex("Btn_Track" + i)).ToArray();
        track.lockedTrackImage = Tex("LockedTrack");
        track.frameSteps = new[] { 0.1f, 0.2f, 0.3f, 0.4f };
        track.frameStart = 0.1f;
        P["track"] = track;
        P["enterCode"] = Ui<EnterCodeUI>("EnterCode", Gui("EnterCode", 0.5f, "Txt_Code", "Txt_Invalid", "Txt_Success", "Btn_Submit", "Btn_Back"));
        var loading = Ui<LoadingUI>("Loading", Gui("Loading", 2, "LoadingBar", "Txt_Tip"));
        loading.NUMTIPS = 3;
        P["loading"] = loading;
        // The only screen built with looping on.
        P["buffering"] = Ui<AnimationFX>("Buffering", Gui("Buffering", 1, "Txt_Buffering"), true);

        // Race screens.
        P["countdown"] = Ui<AnimationFX>("CountDown", Gui("CountDown", 3, "Txt_Countdown"));
        var pause = Ui<PauseUI>("Pause", Gui("Pause", 0.5f, "Btn_Resume", "Btn_Restart", "Btn_Options", "Btn_MainMenu"));
        P["pause"] = pause;
        // The confirm dialog is reachable only through the pause prefab and is not stored in P.
        pause.confirmGuiPrefab = Ui<ConfirmUI>("Confirm", Gui("Confirm", 1, "Txt_Confirm", "Btn_Yes", "Btn_No"));
        var hud = Ui<HudUI>("Hud", Gui("Hud", 1, "HUD_EnergyBar", "HUD_SpeedBarFill", "Txt_MPH_Num", "Txt_TimeLabel", "Txt_TimeMinute",
            "Txt_TimeColon", "Txt_TimeSecond", "Txt_TimeMillisecond", "Txt_ScoreNum", "Btn_Mute", "Btn_MuteOff", "Btn_FullScreenIcon", "Btn_Pause"));
        // The HUD holds the pause screen, so pausing during a race goes through the HUD.
        hud.pauseGuiPrefab = pause;
        P["hud"] = hud;
        var win = Ui<WinUI>("Win", Gui("Win", 1, "Txt_TrackComplete", "Txt_TimeNum", "Txt_BGNum", "Txt_CollectibleNum",
            "Txt_GradeLetter", "Txt_ScoreNum", "Btn_PlayAgain", "Btn_MainMenu"));
        // The win screen's PointsFX shares the same popup as the player's CyclePointsFX.
        win.pointsFX = win.gameObject.AddComponent<PointsFX>();
        win.pointsFX.guiPopup = popup;
        win.secondsToCountUpBonus = 1;
        P["win"] = win;
        P["lose"] = Ui<LoseUI>("Lose", Gui("Lose", 1, "Txt_Derezzed", "Txt_OutOfEnergy", "Txt_FinalScoreNum", "Btn_PlayAgain", "Btn_MainMenu"));
        P["lap"] = Ui<LapUI>("Lap", Gui("Lap", 1.5f, "Txt_Countdown", "3"));

        // Cycles: the poses (male, female, guard), their deres effects, the menu models.
        foreach (var pose in new[] { "Male", "Female", "Guard" })
        {
            // Builds three pose objects with lean, boost, falling and landing clips, and a deres
            // effect for each. The names are stored as MalePose, FemalePose, GuardPose and
            // MaleDeres, FemaleDeres, GuardDeres, which Cycle and BuildBootScene look up.
            var go = Obj(pose + "Pose");
            P[pose + "Pose"] = Clips(go, "lean", "boost", "falling", "landing");
            foreach (var p in PosePaths) Child(go.transform, p);
            // Looked up right after Child created them, so the lookup uses the same names.
            foreach (var p in PosePaths.Skip(3)) go.transform.Find(p).gameObject.AddComponent<SkinnedMeshRenderer>().sharedMaterial = glow;
            var deres = Obj(pose + "Deres");
            var deresFX = deres.AddComponent<DeresFX>();
            deresFX.autoDestroy = true;
            deresFX.body = Obj("pose", deres.transform).transform;
            deres.transform.Find("pose").gameObject.AddComponent<MeshRenderer>().sharedMaterial = glow;
            // A single shard with a fixed upward and forward impulse.
            deresFX.shrapnel = new[] { new Shrapnel { root = Obj("Shard", deres.transform).transform, impulse = new Vector3(0, 5, 2) } };
            P[pose + "Deres"] = deres.transform;
        }
        // The three bundle names registered here match the paths BuildPublishData gives its bundle
        // entries once ".assetBundle" is appended.
        Host.RegisterBundleAsset("common.assetBundle", Obj("Common"));
        Host.RegisterBundleAsset("femaleCycle-mainMenu.assetBundle", Get<Animation>("FemalePose").gameObject);
        Host.RegisterBundleAsset("blackGuard-mainMenu.assetBundle", Get<Animation>("GuardPose").gameObject);

        var sparks = Obj("RibbonSparks");
        Obj("Sparks", sparks.transform).AddComponent<ParticleEmitter>();
        P["sparks"] = sparks.transform;
        P["emitter"] = Obj("Emitter").AddComponent<ParticleEmitter>();
        P["vapor"] = Obj("Vapor").AddComponent<TrailRenderer>();

        // Must come after the poses, sparks, emitter, vapor and popup entries, because Cycle reads
        // all of them through Get.
        P["player"] = Cycle("LightCyclePlayer", true, glow, ribbonMat);
        P["guard"] = Cycle("BlackGuard", false, glow, ribbonMat);
        // Guards accelerate within a narrow band between 0.9 and 0.95.
        Get<BlackGuard>("guard").minAccel = 0.9f;
        Get<BlackGuard>("guard").maxAccel = 0.95f;

        var car = Obj("CivilianCar");
        car.AddComponent<Rigidbody>();
        // A solid, non-trigger box that still carries the PlayerTrigger tag.
        Box(car, new Vector3(2, 1.5f, 4), false, "PlayerTrigger");
        P["car"] = car.AddComponent<CivilianTraffic>();

        // The intro effect of the main menu.
        var res = Obj("BikeRes");
        var resFX = res.AddComponent<BikeResFX>();
        resFX.anim = Clips(res, "rez");
        resFX.bike = Obj("Bike", res.transform);
        Clips(resFX.bike, "form");
        resFX.grpParticle = Obj("GrpParticle", res.transform);
        Clips(resFX.grpParticle, "animParticle");
        resFX.sfx = Obj("Sfx", res.transform).transform;
        Sound(resFX.sfx.gameObject, 2);
        resFX.particle = Obj("Particle", res.transform);
        resFX.particle.AddComponent<ParticleEmitter>();
        resFX.particlePolys = Obj("ParticlePolys", res.transform);
        resFX.particlePolys.AddComponent<ParticleEmitter>();
        foreach (var mesh in new[] { "MeshBike", "MeshCore", "MeshRings" })
            Obj(mesh, res.transform).AddComponent<SkinnedMeshRenderer>();
        resFX.meshBike = res.transform.Find("MeshBike").gameObject;
        resFX.meshCore = res.transform.Find("MeshCore").gameObject;
        resFX.meshRings = res.transform.Find("MeshRings").gameObject;
        var path = res.AddComponent<PathFX>();
        path.nodes = new[] { Obj("From", res.transform).transform, Obj("To", res.transform, 0, 0, 10).transform };
        // A two-node path from the origin to 10 metres forward, with speed set to zero.
        path.speed = 0;
        P["bikeRes"] = res.transform;

        // Runs last, after all prefabs exist, and sets PublishData for the boot scene.
        BuildPublishData();
    }

    // The player's cycle (CycleInput) or a black guard, with the children their scripts find.
    static Component Cycle(string name, bool player, Material glow, Material ribbonMat)
    {
        // Shared setup for both cycles: rigidbody, raised chassis box, axles, effects and ribbon.
        // Only the player continues past the early return with status, cameras, sounds and pickup
        // effects.
        var go = Obj(name);
        go.AddComponent<Rigidbody>().drag = 0.1f;
        var chassis = Box(go, new Vector3(1, 1.2f, 2.4f), false);
        chassis.center = new Vector3(0, 0.8f, 0);
        Component main = player ? (Component)go.AddComponent<CycleInput>() : go.AddComponent<BlackGuard>();
        // The chassis box built above is handed to the Vehicle component found on the object once
        // the player or guard script is in place.
        go.GetComponent<Vehicle>().chasisCollider = chassis;
        Obj("CenterOfMass", go.transform, 0, 0.5f);
        Obj("FrontAxel", go.transform, 0, 0.43f, 1);
        Obj("RearAxel", go.transform, 0, 0.43f, -1);

        var fx = go.AddComponent<CycleFX>();
        fx.playerPosePrefab = Get<Animation>("MalePose");
        fx.femalePosePrefab = Get<Animation>("FemalePose");
        fx.guardPosePrefab = Get<Animation>("GuardPose");
        fx.playerDeresPrefab = Get<Transform>("MaleDeres").gameObject;
        fx.femaleDeresPrefab = Get<Transform>("FemaleDeres").gameObject;
        fx.guardDeresPrefab = Get<Transform>("GuardDeres").gameObject;
        fx.poseRoot = Obj("PoseRoot", go.transform).transform;
        fx.ribbonSparksPrefab = Get<Transform>("sparks");
        fx.ribbonSparksRoot = Obj("RibbonSparksRoot", go.transform, 0, 0.5f, -1.5f).transform;
        fx.ribbonHitSound = Sound(go);
        fx.accentMaterial = glow;

        // Reuses a Ribbon already on the object and adds one only when none is there, so the
        // object never ends up with two.
        var ribbon = go.GetComponent<Ribbon>() ?? go.AddComponent<Ribbon>();
        ribbon.ribbonMaterial = ribbonMat;
        ribbon.breadcrumbMaterial = new PhysicMaterial();
        ribbon.roots = RibbonRoots(go.transform);
        // Guards end here and keep only the shared parts.
        if (!player) return main;

        // Points awarded per black guard: 5000 in simulation and 2500 in survival.
        go.AddComponent<CycleStatus>().blackGuardPointsSimulation = 5000;
        go.GetComponent<CycleStatus>().blackGuardPointsSurvival = 2500;
        var cams = Obj("CameraLocationsContainer", go.transform).transform;
        Obj("CameraNearLocation", cams, 0, 2, -5);
        Obj("CameraFarLocation", cams, 0, 3, -8);
        Obj("CameraVeryFarLocation", cams, 0, 6, -15);
        // Placed in front of the cycle and turned 180 degrees, so it faces back along the cycle.
        Obj("CameraReverseLocation", go.transform, 0, 2, 5).transform.localRotation = Quaternion.Euler(0, 180, 0);
        Obj("CameraPanLocation", go.transform, 0, 10, -20);
        // A large 120 by 40 by 120 trigger volume around the player.
        Box(Obj("PlayerNeighborhood", go.transform), new Vector3(120, 40, 120), true);

        var sfx = go.AddComponent<CycleSFX>();
        sfx.accelerateSound = Sound(go, 6.9f); sfx.decelerateSound = Sound(go, 3);
        sfx.idleSound = Sound(go, 2); sfx.topSpeedSound = Sound(go, 2);
        go.AddComponent<EngineLoopSFX>().engineSound = Sound(go, 1);
        go.AddComponent<CycleJumpFX>().sound = Sound(go);
        var boost = go.AddComponent<CycleBoostFX>();
        boost.vaporRoot = Obj("VaporRoot", go.transform).transform;
        Obj("VaporLeft", boost.vaporRoot, -0.3f, 0.5f, -1);
        Obj("VaporRight", boost.vaporRoot, 0.3f, 0.5f, -1);
        boost.vaporPrefab = Get<TrailRenderer>("vapor");
        var collect = go.AddComponent<CycleCollectableFX>();
        collect.root = Obj("CollectableFXRoot", go.transform, 0, 1).transform;
        collect.emitterPrefab = Get<ParticleEmitter>("emitter");
        var recharge = go.AddComponent<CycleRechargeTileFX>();
        // The recharge effect shares the collectable root and emitter prefab instead of having its
        // own.
        recharge.root = collect.root;
        recharge.emitterPrefab = Get<ParticleEmitter>("emitter");
        var points = go.AddComponent<CyclePointsFX>();
        points.pointsFX = go.AddComponent<PointsFX>();
        points.pointsFX.guiPopup = Get<GuiPopupFX>("popup");
        points.playerCycle = go.transform;
        // Returns the script component, so P["player"] holds the CycleInput that TrackWorld
        // receives and P["guard"] holds the BlackGuard.
        return main;
    }

    static Ribbon.Transforms RibbonRoots(Transform parent)
    {
        // Three bottom and top pairs at heights 0.1 and 1.2, placed 1.2, 1.5 and 2 metres behind
        // the parent. Each call makes new children, so the cycles and the menu get their own
        // roots.
        return new Ribbon.Transforms {
            bottomStart = Obj("RibbonBottomStart", parent, 0, 0.1f, -1.2f).transform, topStart = Obj("RibbonTopStart", parent, 0, 1.2f, -1.2f).transform,
            bottom = Obj("RibbonBottom", parent, 0, 0.1f, -1.5f).transform, top = Obj("RibbonTop", parent, 0, 1.2f, -1.5f).transform,
            bottomEnd = Obj("RibbonBottomEnd", parent, 0, 0.1f, -2).transform, topEnd = Obj("RibbonTopEnd", parent, 0, 1.2f, -2).transform };
    }

    static void BuildPublishData()
    {
        var data = ScriptableObject.CreateInstance<LightCyclePublishData>();
        data.name = "LightCyclePublishData";
        data.outputFolder = "LightCycle";
        data.localizationDict = "strings.xml";
        // Every child element of strings.xml becomes one localized entry, with the element name as
        // its id and the element text as its default.
        foreach (var e in XDocument.Load(Path.Combine(Root, "games", "LightCycle", "strings.xml")).Root.Elements())
            data.localizedText.Add(new PublishData.LocalizedText { id = e.Name.LocalName, defaultText = e.Value });
        // One placeholder scene object per mod id. Tracks share these same objects, so for example
        // Straight_A is a single entry reused by three tracks.
        var scenes = Mods.ToDictionary(m => m.id, m => new Object { name = m.id });
        data.mods.AddRange(scenes.Values);
        // Makes a root scene object and registers a streamed player for it named after it, such as
        // UrbanEasy.unity3d, with that scene as its only level.
        Func<string, Object> root = n => { var o = new Object { name = n };
            data.streamedPlayers.Add(new PublishData.Player { path = n + ".unity3d", levels = new List<PublishData.Level> { new PublishData.Level { scene = o } } });
            return o; };
        // Four tracks with level ids 1 to 4. UrbanHard unlocks from UrbanEasy, the survival track
        // is UrbanEasy's sibling and streams Straight_C lazily, and the arena runs three laps on
        // the two half rings.
        data.tracks.Add(new LightCyclePublishData.Track { id = "UrbanEasy", levelId = 1, orderId = 1, unlockedBy = "", survivalSiblingOf = "",
            rootScene = root("UrbanEasy"), mods = new List<Object> { scenes["Straight_A"], scenes["Straight_B"], scenes["Straight_C"] } });
        data.tracks.Add(new LightCyclePublishData.Track { id = "UrbanHard", levelId = 3, orderId = 3, unlockedBy = "UrbanEasy", survivalSiblingOf = "",
            unlockedByDefault = false, rootScene = root("UrbanHard"), mods = new List<Object> { scenes["Straight_C"], scenes["Straight_A"], scenes["Straight_B"] } });
        data.survivalTracks.Add(new LightCyclePublishData.SurvivalTrack { id = "UrbanSurvivalEasy", levelId = 2, orderId = 1, unlockedBy = "",
            survivalSiblingOf = "UrbanEasy", unlockedByDefault = false, rootScene = root("UrbanSurvivalEasy"),
            mods = new List<Object> { scenes["Straight_A"], scenes["Straight_B"] },
            lazyMods = new List<Object> { scenes["Straight_C"] }, minimumConcurrent = 3, maximumConcurrent = 6, bufferingComplete = 4 });
        data.arenaTracks.Add(new LightCyclePublishData.ArenaTrack { id = "ArenaEasy", levelId = 4, orderId = 2, unlockedBy = "", survivalSiblingOf = "",
            rootScene = root("ArenaEasy"), mods = new List<Object> { scenes["Arena_A"], scenes["Arena_B"] }, numLaps = 3 });
        // Called after every track list has been filled.
        data.RegenerateProducts();
        foreach (var id in new[] { "common.assetBundle", "femaleCycle-mainMenu", "blackGuard-mainMenu" })
            data.assetBundles.Add(new PublishData.Bundle { id = id, path = id.EndsWith(".assetBundle") ? id : id + ".assetBundle" });
        PublishData = data;
    }

    // ---- scenes ----

    static void BuildBootScene(string initialTrack)
    {
        var gameObj = Obj("Game");
        var game = gameObj.AddComponent<Game>();
        // ResourceMgr is looked up, not added, on the Game object after Game is added.
        gameObj.GetComponent<ResourceMgr>().publishData = PublishData;
        if (!Application.isEditor) game.ComputeGameData(PublishData);
        // The game gets Clone results of the static Mods entries.
        game.cachedModData = Mods.Select(m => m.Clone()).ToArray();
        gameObj.AddComponent<UnlockMgr>().trackUnlockedGuiPrefab = Get<AnimationFX>("notify");
        gameObj.AddComponent<LocalizationMgr>();
        var custom = gameObj.AddComponent<CustomizationMgr>();
        // Three colours in the same order as the blue, orange and green colour buttons.
        custom.palette = new[] { new Color(0, 0.6f, 1), new Color(1, 0.5f, 0), new Color(0, 1, 0.3f) };
        custom.blackGuardColor = Color.red;
        custom.secretColor = Color.white;
        // The player's material is the glow material set on the male pose's cycle mesh.
        custom.playerMaterials = new[] { Get<Animation>("MalePose").transform.Find(CycleFX.CycleMeshName).GetComponent<SkinnedMeshRenderer>().sharedMaterial };
        gameObj.AddComponent<CyteraMgr>();
        // SendToPage finds this object by name, so the name must stay as it is.
        Obj("MinigameAPIWrapper").AddComponent<MinigameAPIWrapper>();
        Obj("LogUI").AddComponent<LogUI>();
        var boot = Obj("Bootstrap").AddComponent<Bootstrap>();
        // With no initial track the game starts in the main menu; otherwise it goes straight to
        // the named track.
        boot.startInMainMenu = initialTrack == null;
        if (initialTrack != null) boot.initialTrack = initialTrack;
        MainCamera(0, 5, -10);
    }

    static Camera MainCamera(float x, float y, float z)
    {
        var go = Obj("Main Camera", null, x, y, z);
        // The MainCamera tag lets Unity's main-camera lookup find it.
        go.tag = "MainCamera";
        return go.AddComponent<Camera>();
    }

    static void RegisterScenes()
    {
        Host.RegisterScene("LightCycleMainMenu", BuildMainMenu);
        Host.RegisterScene("LightCycleTrampoline", () => Obj("Trampoline").AddComponent<Trampoline>());
        // All four tracks build the same scene; they differ only in their publish data.
        foreach (var track in new[] { "UrbanEasy", "UrbanHard", "UrbanSurvivalEasy", "ArenaEasy" })
            Host.RegisterScene(track, BuildTrackScene);
        // Each lambda captures its own loop variable, so each mod id builds its own mod.
        foreach (var mod in Mods) Host.RegisterScene(mod.id, () => BuildMod(mod));
    }

    static void BuildMainMenu()
    {
        MainCamera(0, 2, -8);
        var menu = Obj("MainMenu");
        var fx = menu.AddComponent<AnimationFX>();
        // Reuses the background screen data rather than building a second copy.
        fx.data = Get<AnimationFX>("menu").data;
        var ui = menu.AddComponent<MainMenuUI>();
        ui.titleGuiPrefab = Get<AnimationFX>("title");
        ui.genderColorGuiPrefab = Get<AnimationFX>("gender");
        ui.modeGuiPrefab = Get<AnimationFX>("mode");
        ui.trackGuiPrefab = Get<AnimationFX>("track");
        ui.enterCodeGuiPrefab = Get<AnimationFX>("enterCode");
        ui.loadingGuiPrefab = Get<LoadingUI>("loading");
        ui.bufferingGuiPrefab = Get<AnimationFX>("buffering");
        ui.audioSourceForUISounds = Sound(menu);
        var menuFX = menu.AddComponent<MainMenuFX>();
        menuFX.lightCyclePrefab = Get<Animation>("MalePose");
        menuFX.bikeResPrefab = Get<Transform>("bikeRes").gameObject;
        menuFX.cameraIntroAnimation = Clips(Obj("CameraIntro", null, 0, 2, -8), "MainMenuCameraTrack");
        menuFX.ground = Obj("Ground").transform;
        // A one-unit-thick box centred half a unit down, so its top face lies at height zero.
        Box(menuFX.ground.gameObject, new Vector3(200, 1, 200), false).center = new Vector3(0, -0.5f, 0);
        menuFX.sideviewLocation = Obj("SideviewLocation", null, 6, 1.5f, 0).transform;
        var ribbon = menu.AddComponent<Ribbon>();
        ribbon.ribbonMaterial = new Material("");
        ribbon.roots = RibbonRoots(menu.transform);
        var music = menu.AddComponent<LoopMultipleMusicTracksInRandomOrder>();
        music.musicTracks = new[] { Sound(menu, 30), Sound(menu, 40) };
        // The music component is added but left disabled.
        music.enabled = false;
    }

    static void BuildTrackScene()
    {
        var cam = MainCamera(0, 20, -30);
        cam.gameObject.AddComponent<NoiseFX>();
        var world = Obj("TrackWorld");
        var tw = world.AddComponent<TrackWorld>();
        tw.loadingGuiPrefab = Get<LoadingUI>("loading");
        tw.countDownGuiPrefab = Get<AnimationFX>("countdown");
        tw.hudGuiPrefab = Get<AnimationFX>("hud");
        tw.winGuiPrefab = Get<AnimationFX>("win");
        tw.loseGuiPrefab = Get<AnimationFX>("lose");
        tw.bufferingGuiPrefab = Get<AnimationFX>("buffering");
        tw.lapGuiPrefab = Get<AnimationFX>("lap");
        tw.localPlayerPrefab = Get<CycleInput>("player");
        tw.panOverSeconds = 1;
        world.AddComponent<CollectableSFX>().collectableSound = Sound(world);
        world.AddComponent<CivilianTrafficMgr>();
        Obj("AchievementMgr").AddComponent<AchievementMgr>();

        // Scenery with each scene effect.
        var scenery = Obj("Scenery", null, 0, 0, -50).transform;
        var a = Obj("A", scenery, -5).transform;
        var b = Obj("B", scenery, 5).transform;
        var pivot = Obj("Pivot", scenery).AddComponent<PivotFX>();
        pivot.left = a; pivot.right = b;
        Obj("Spin", scenery).AddComponent<SpinFX>().speed = 90;
        Obj("Pulse", scenery).AddComponent<PulseFX>();
        Obj("Lerp", scenery).AddComponent<PositionLerp>().changeInPosition = Vector3.up;
        Obj("Rotate", scenery).AddComponent<Rotate>().speedFactor = 45;
        Obj("LookAt", scenery).AddComponent<LookAtFX>().target = a;
        var scroll = Obj("Scroll", scenery).AddComponent<ScrollingTextureFX>();
        scroll.material = new Material("");
        scroll.offset = new Vector2(1, 0);
        Obj("Smoke", scenery).AddComponent<WaitAndDestroy>().seconds = 2;
        var path = Obj("Path", scenery).AddComponent<PathFX>();
        path.nodes = new[] { a, b };
        path.animType = PathFX.AnimationType.Loop;
        var floor = Obj("Floor", scenery);
        // Two opposite corners are enough for RecalculateBounds to span a 1000 by 1000 metre area
        // at height zero.
        var mesh = new Mesh { vertices = new[] { new Vector3(-500, 0, -500), new Vector3(500, 0, 500) } };
        mesh.RecalculateBounds();
        floor.AddComponent<MeshFilter>().sharedMesh = mesh;
        floor.AddComponent<TrackFloorFX>();
        Obj("LightCycle", scenery).AddComponent<Rigidbody>().isKinematic = true;
        Obj("Nudge", scenery).AddComponent<NudgeOnStart>();
        Obj("HDOnly", scenery).AddComponent<RenderModeFX>().restrictTo = CustomizationMgr.RenderMode.HD;
        // Left with the default restriction, unlike HDOnly above.
        Obj("Stereo3DOnly", scenery).AddComponent<RenderModeFX>();
    }

    // A track mod: its locations, its flow-field nodes along the middle and its track items.
    static void BuildMod(TrackMod.Data data)
    {
        // Voxel counts converted to metres. mid is half a voxel, the centre of the first voxel
        // column, so a straight mod's nodes run down its middle.
        float width = data.voxelSizeX * VoxelAABB.kSizeToMeter, length = data.voxelSizeZ * VoxelAABB.kSizeToMeter;
        float mid = 0.5f * VoxelAABB.kSizeToMeter;
        var root = Obj(data.id);
        var mod = root.AddComponent<TrackMod>();
        mod.data = data.Clone();
        Transform t = root.transform;
        mod.panOverStartLocation = Obj("PanOverStart", t, mid, 15, 0).transform;
        mod.panOverEndLocation = Obj("PanOverEnd", t, mid, 15, length).transform;
        mod.playerStartLocation = Obj("PlayerStart", t, mid, 0, 5).transform;
        // Ground box with its top at height zero covering the whole mod footprint.
        Box(Obj("Ground", t, width / 2, -0.5f, length / 2), new Vector3(width, 1, length), false);
        // FlowField is looked up on the object after TrackMod is added, not added here.
        var field = root.GetComponent<FlowField>();
        field.width = width;
        // Only the half ring exits on the south side; straights take the else branch.
        if (data.exitSide == VoxelAABB.Side.South)
        {
            // Nodes every 45 degrees round the half ring.
            float r = 0.5f * width - mid;
            // With r = width/2 − mid, node k sits at angle π(1 − k/4). k = 0 gives x = mid, z = 0;
            // k = 2 gives x = mid + r, z = r; k = 4 gives x = width − mid, z = 0. For 18 voxels, r
            // = 8.5 voxels and the last node is at 17.5 voxels.
            field.nodes = Enumerable.Range(0, 5).Select(k => Obj("Node" + k, t, mid + r + r * Mathf.Cos(Mathf.PI * (1 - k / 4f)), 0, r * Mathf.Sin(Mathf.PI * (1 - k / 4f))).transform).ToArray();
            // Each node turns 45 degrees more than the one before, from 0 to 180 degrees along the
            // arc.
            for (int k = 0; k < 5; ++k) field.nodes[k].localRotation = Quaternion.Euler(0, 45 * k, 0);
        }
        else field.nodes = new[] { Obj("Node0", t, mid).transform, Obj("Node1", t, mid, 0, length / 2).transform, Obj("Node2", t, mid, 0, length).transform };

        // The items sit along the middle line at 30, 50 and 70 metres. The collectable is worth
        // 1000 points in simulation and 500 in survival, and respawns 5 seconds after being taken.
        var spot = Obj("CollectableSpot", t, mid, 0, 30);
        var collectable = Obj("Collectable", spot.transform);
        Box(collectable, new Vector3(3, 3, 3), true, "PlayerTrigger");
        var points = collectable.AddComponent<Collectable>();
        points.pointsSimulation = 1000;
        points.pointsSurvival = 500;
        var control = spot.AddComponent<CollectableControl>();
        control.collectable = collectable;
        control.respawnTime = 5;

        var boost = Obj("BoostTile", t, mid, 0, 50);
        Box(boost, new Vector3(4, 1, 4), true, "PlayerTrigger");
        boost.AddComponent<BoostTile>().boostSound = Sound(boost, 2);
        var recharge = Obj("RechargeTile", t, mid, 0, 70);
        Box(recharge, new Vector3(4, 1, 4), true, "PlayerTrigger");
        recharge.AddComponent<RechargeTile>().energySound = Sound(recharge, 1);

        // A 20 metre trigger cube spawns guards from the guard prefab, with an alternate spawn
        // position at 70 metres.
        var guards = Obj("SpawnBlackGuard", t, mid, 0, 10);
        Box(guards, new Vector3(20, 10, 20), true);
        var spawn = guards.AddComponent<SpawnBlackGuard>();
        spawn.prefab = Get<BlackGuard>("guard");
        spawn.optionalAlternateSpawnPosition = Obj("GuardSpawn", t, mid, 0, 70).transform;
        spawn.spawnSound = Sound(guards);
        spawn.maxRibbonLength = 40; spawn.kmPerLengthIncrease = 1; spawn.kmPerCountIncrease = 1;
        // Traffic spawns 5 metres right of the middle line and 10 metres before the mod's end,
        // with oppositeTraffic on.
        var traffic = Obj("SpawnCivilianTraffic", t, mid + 5, 0, length - 10);
        Box(traffic, new Vector3(10, 10, 10), true);
        var cars = traffic.AddComponent<SpawnCivilianTraffic>();
        cars.vehicleToSpawn = Get<CivilianTraffic>("car");
        cars.vehicleSpeed = 20;
        cars.oppositeTraffic = true;
        var lights = Obj("StreetLights", t, mid);
        // Toggles the StreetLights object when the player enters or exits this object.
        Obj("Toggle", t).AddComponent<ToggleOnPlayerEnterOrExit>().objectsToToggle = new[] { lights };
    }
}
