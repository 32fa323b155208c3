/*
 * Drives the menus through World and Host: title intro and fullscreen toggle, character choice and
 * colour, the four unlock codes, track and mode screens, and the customization kept in the save
 * file. The last test boots the editor flow and checks the game data built for it. Each test
 * starts with its own Boot. The static firstTime field is set back to true by reflection where a
 * test needs the intro.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Boots, then clicks Play and waits for the colour buttons, which show that the character
    /// screen is up.
    /// </summary>
    static void ToCharacterScreen()
    {
        World.Boot();
        World.Click("Btn_Play");
        World.Until(() => World.Shows("Btn_ColorOrange"));
    }

    [Fact]
    public void TitleScreenPlaysTheIntroSwaysTheCycleAndTogglesFullscreen()
    {
        // Static fields outlive a test in the same process, so this resets the private flag to
        // replay the intro.
        typeof(MainMenuFX).GetField("firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        World.Boot();
        World.Until(() => GameObject.Find("BikeRes(Clone)"));
        World.Until(() => World.Shows("Btn_Play"));
        // BikeRes(Clone) appears during the intro and must be gone by the time Btn_Play shows.
        Assert.Null(GameObject.Find("BikeRes(Clone)"));
        var music = Object.FindObjectOfType(typeof(LoopMultipleMusicTracksInRandomOrder)) as LoopMultipleMusicTracksInRandomOrder;
        Assert.Contains(music.musicTracks, t => t.isPlaying);
        var cycle = GameObject.Find("MalePose(Clone)").transform;
        float z = cycle.position.z;
        // Waits for the pose's z to move away from its first value; that movement is the sway.
        World.Until(() => cycle.position.z != z);
        Assert.True(World.Shows("Full screen"));
        World.Click("Btn_Fullscreen");
        // Two frames let the click take effect and the label switch to "Windowed".
        World.Frames(2);
        Assert.True(Screen.fullScreen);
        Assert.True(World.Shows("Windowed"));
    }

    [Fact]
    public void CharacterScreenSwapsTheModelSetsTheColourAndSavesOnLeaving()
    {
        ToCharacterScreen();
        World.Click("Btn_GenderFemale");
        World.Until(() => GameObject.Find("FemalePose(Clone)"));
        World.Click("Btn_ColorOrange");
        // Orange stores 1 and green stores 2, as the two asserts show.
        Assert.Equal(1, CustomizationMgr.Inst.glowColor);
        World.Click("Btn_ColorGreen");
        Assert.Equal(2, CustomizationMgr.Inst.glowColor);
        World.Click("Btn_BackArrow");
        World.Until(() => World.Shows("Btn_EnterCode"));
        // The save holds the key cm followed by the current ToMask value, written when leaving the
        // character screen.
        Assert.Contains("\"cm\":" + CustomizationMgr.Inst.ToMask, File.ReadAllText(World.SaveFile));
        World.Click("Btn_Play");
        World.Click("Btn_Go");
        World.Until(() => World.Shows("Btn_Track1"));
    }

    [Fact]
    public void EnterCodeDialogTakesTheFourCodes()
    {
        World.Boot();
        string[] codes = { "thisisaplaceholder", "betterstrongerfaster", "theshining", "stealthy" };
        foreach (var code in codes)
        {
            World.Click("Btn_EnterCode");
            World.Until(() => World.Shows("Btn_Submit"));
            Host.Type(code);
            World.Frames(2);
            World.Click("Btn_Submit");
            World.Until(() => !World.Shows("Btn_Submit"));
        }
        Assert.True(Game.Inst.FindTrack("UrbanSurvivalEasy").isUnlocked);
        Assert.True(CustomizationMgr.Inst.stealth);
        World.Until(() => World.Shows("Stealth: the black cycle"), 3000);

        World.Click("Btn_EnterCode");
        World.Until(() => World.Shows("Btn_Submit"));
        Host.Type("stealthy");
        World.Frames(2);
        World.Click("Btn_Submit");
        // Entering an already used code again is refused with its own message.
        World.Until(() => World.Shows("Code already in use"));
        // A code outside the list gives "Invalid code".
        Host.Type("x");
        World.Frames(2);
        World.Click("Btn_Submit");
        World.Until(() => World.Shows("Invalid code"));
        World.Click("Btn_Back");
        World.Until(() => !World.Shows("Btn_Submit"));
        Assert.True(World.Shows("Btn_Play"));
    }

    [Fact]
    public void TrackScreenListsUnlockedPairsInOrderWithLocalizedTexts()
    {
        ToCharacterScreen();
        World.Click("Btn_Go");
        World.Until(() => World.Shows("Urban Grid"));
        // Only the first two tracks are listed at this point; Btn_Track3 stays hidden.
        Assert.True(World.Shows("Btn_Track1") && World.Shows("Btn_Track2") && !World.Shows("Btn_Track3"));
        World.Click("Btn_Track2");
        World.Until(() => World.Shows("A wide ring: ride three laps."));
        World.Click("Btn_Go");
        World.Until(() => World.Shows("Btn_Simulation"));
        var ui = Object.FindObjectOfType(typeof(MainMenuUI));
        // trackChoice is private, so it is read through reflection to check that track 2 pairs
        // with ArenaEasy.
        var choice = (TrackChoice)typeof(MainMenuUI).GetField("trackChoice", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui);
        Assert.Equal("ArenaEasy", choice.pair.simulationTrack.id);
    }

    [Fact]
    public void ModeScreenOffersUnlockedModesShowsBlurbsAndStartsTheTrack()
    {
        ToCharacterScreen();
        World.Click("Btn_Go");
        World.Click("Btn_Go");
        World.Until(() => World.Shows("Btn_Survival"));
        World.Click("Btn_Survival");
        Assert.True(World.Shows("Btn_Survival"));
        var sim = Host.Screen.Last(d => d.texture == "Btn_Simulation");
        // Screen draws put y at the top, while Input.mousePosition puts y at the bottom, so y is
        // flipped. For example, with a height of 600 and a centre y of 100, the mouse y is 500.
        // Hovering Simulation must show its blurb and not Survival's.
        Input.mousePosition = new Vector3(sim.center.x, Screen.height - sim.center.y, 0);
        World.Until(() => World.Shows("Race to the end of the track against the clock."));
        Assert.False(World.Shows("Ride as far as you can on an endless track."));
        World.Click("Btn_Simulation");
        World.Until(() => Application.loadedLevelName == "UrbanEasy");
        // The loading screen shows one of three localized tips.
        World.Until(() => World.Shows(LocalizationMgr.Inst["Tip1"]) || World.Shows(LocalizationMgr.Inst["Tip2"]) || World.Shows(LocalizationMgr.Inst["Tip3"]));
    }

    [Fact]
    public void CustomizationIsKeptInTheSaveMaskAndPicksRenderModeObjects()
    {
        ToCharacterScreen();
        World.Click("Btn_GenderFemale");
        World.Click("Btn_ColorGreen");
        // Set directly, with no button, before leaving so that the save records it.
        CustomizationMgr.Inst.renderMode = CustomizationMgr.RenderMode.Normal;
        World.Click("Btn_BackArrow");
        World.Until(() => File.Exists(World.SaveFile));

        // keepSave reboots from the file just written, so the three asserts check what was loaded.
        World.Boot(keepSave: true);
        World.Until(() => World.Shows("Btn_Play"));
        Assert.Equal(CustomizationMgr.Gender.Female, CustomizationMgr.Inst.gender);
        Assert.Equal(CustomizationMgr.RenderMode.Normal, CustomizationMgr.Inst.renderMode);
        Assert.Equal(2, CustomizationMgr.Inst.glowColor);
        Game.Inst.LoadTrack("UrbanEasy");
        World.Until(() => TrackWorld.Inst);
        World.Frames(1);
        // In Normal mode neither mode-only object exists. After switching to Stereo3D and
        // restarting, Stereo3DOnly appears.
        Assert.Null(GameObject.Find("HDOnly"));
        Assert.Null(GameObject.Find("Stereo3DOnly"));
        CustomizationMgr.Inst.renderMode = CustomizationMgr.RenderMode.Stereo3D;
        Game.Inst.RestartTrack();
        World.Until(() => GameObject.Find("Stereo3DOnly"));
    }

    [Fact]
    public void EditorComputesTheGameDataAndStartsTheInitialTrack()
    {
        typeof(MainMenuFX).GetField("firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        World.Boot(editor: true, track: "UrbanHard");
        World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing, 2400);
        Assert.Equal("UrbanHard", Game.Inst.CurrTrack.id);
        Assert.Equal(new[] { "UrbanEasy", "UrbanHard" }, Game.Inst.ordinaryTracks.Select(t => t.id));
        // Five of the streamed players must be generated ones.
        Assert.Equal(5, Example.PublishData.streamedPlayers.Count(p => p.isGenerated));
        Assert.Equal("Straight_C", Game.Inst.mods[Game.Inst.CurrTrack.bootstrapMods[0]].id);
        Assert.Equal(CyteraMgr.Status.Uninitialized, CyteraMgr.Inst.status);
        // The Distance key is expected to localize to the same word.
        Assert.Equal("Distance", LocalizationMgr.Inst["Distance"]);

        // The first menu visit after a race skips the intro and leaves the camera where it stands.
        World.Click("Btn_Pause");
        World.Click("Btn_MainMenu");
        World.Click("Btn_Yes");
        World.Until(() => World.Shows("Btn_Track1"));
        Assert.Null(Camera.main.transform.parent);
    }
}
