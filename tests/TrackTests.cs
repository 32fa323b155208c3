/*
 * Plays whole races through the HUD and menus. One race checks the HUD readouts, mute and full
 * screen, then pauses four ways. Another restarts from the pause menu and leaves through the
 * confirm dialog. Riding off the track must reach the lose screen and report endGame to the site.
 * Black guards must chase, derez on the player's ribbon and score 2500. Every test boots afresh
 * through World.Race, and each wait has a frame limit that fails the test when exceeded.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrackTests
{
    /// <summary>
    /// Runs the given pause, requires the resume button with time stopped, then resumes; each call
    /// has to leave the race running at full time for the next one.
    /// </summary>
    static void Pauses(System.Action pause)
    {
        pause();
        World.Until(() => World.Shows("Btn_Resume"));
        Assert.Equal(0, Time.timeScale);
        World.Click("Btn_Resume");
        World.Until(() => !World.Shows("Btn_Resume") && Time.timeScale == 1);
    }

    [Fact]
    public void HudShowsSpeedTimeScoreAndTakesMuteFullscreenAndPause()
    {
        World.Race("UrbanEasy");
        Host.SetAxis("Vertical", 0.4f);
        // Rides at 0.4 until there is a score, then coasts 60 frames before reading the HUD.
        World.Until(() => TrackWorld.Inst.Score > 0);
        Host.SetAxis("Vertical", 0);
        World.Frames(60);
        var actuator = World.Player.GetComponent<CycleActuator>();
        // The HUD speed is the unclamped speed times 1.2, rounded up: 50.1 gives 60.12, shown as
        // 61.
        Assert.True(World.Shows(Mathf.CeilToInt(actuator.output.unclampedSpeed * 1.2f).ToString()));
        // Race time is shown in whole seconds with two digits: 7.9 s shows as 07.
        Assert.True(World.Shows(((int)TrackWorld.Inst.playerTime).ToString("00")));
        World.Until(() => World.Shows(HudUI.MakeIntoScore(TrackWorld.Inst.Score)));
        Host.SetButton("LeftCtrl", true);
        World.Click("Btn_Mute");
        Assert.True(AudioListener.pause && World.Shows("Btn_MuteOff"));
        World.Click("Btn_FullScreenIcon");
        Assert.True(Screen.fullScreen);
        Pauses(() => World.Click("Btn_Pause"));
        Pauses(() => { Host.PressKey(KeyCode.P); World.Frames(1); });
        Pauses(() => { Host.PressKey(KeyCode.Escape); World.Frames(1); });
        // A pause from the page must stop the race clock: playerTime stays the same over 120
        // frames.
        Example.SendToPage("pause|true");
        World.Until(() => World.Shows("Btn_Resume"));
        float time = TrackWorld.Inst.playerTime;
        World.Frames(120);
        Assert.Equal(time, TrackWorld.Inst.playerTime);
        Example.SendToPage("pause|false");
        // After the page unpauses, the resume button is still clicked and time has to return to 1.
        World.Click("Btn_Resume");
        World.Until(() => Time.timeScale == 1);
    }

    [Fact]
    public void PauseMenuRestartsAndLeavesThroughTheConfirmDialog()
    {
        World.Race("UrbanEasy");
        World.Click("Btn_Pause");
        // Restart reloads the race scene, and the race may take up to 2400 frames to start again.
        World.Click("Btn_Restart");
        World.Until(() => Application.loadedLevelName == "LightCycleTrampoline");
        World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing, 2400);
        World.Click("Btn_Pause");
        World.Click("Btn_MainMenu");
        World.Until(() => World.Shows("Btn_Yes"));
        // With the confirm dialog open, P closes both the dialog and the pause menu.
        Host.PressKey(KeyCode.P);
        World.Until(() => !World.Shows("Btn_Resume") && !World.Shows("Btn_Yes"));
        World.Click("Btn_Pause");
        World.Click("Btn_MainMenu");
        // No closes only the dialog and leaves the pause menu up.
        World.Click("Btn_No");
        World.Until(() => !World.Shows("Btn_No"));
        Assert.True(World.Shows("Btn_Resume"));
        World.Click("Btn_MainMenu");
        World.Click("Btn_Yes");
        World.Until(() => World.Shows("Btn_Track1"));
        // Leaving a race through Yes must restore the full time scale.
        Assert.Equal(1, Time.timeScale);
    }

    static void RideOffTheTrack()
    {
        // Riding right at 0.6 leaves the track until the out-of-energy message appears.
        Host.SetAxis("Vertical", 0.6f);
        Host.SetAxis("Horizontal", 1);
        World.Until(() => World.Shows("Out of energy"));
        Host.SetAxis("Horizontal", 0);
    }

    [Fact]
    public void RidingOffTheTrackFallsDerezzesAndShowsTheLoseScreen()
    {
        World.Race("UrbanEasy");
        RideOffTheTrack();
        // The player's cycle is gone, its derez effect is in the scene, and the lose screen shows
        // the padded score.
        Assert.Null(World.Player);
        Assert.NotNull(GameObject.Find("MaleDeres(Clone)"));
        Assert.False(World.Shows("Derezzed"));
        Assert.True(World.Shows(HudUI.MakeIntoScore(TrackWorld.Inst.Score)));
        World.Click("Btn_PlayAgain");
        World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing, 2400);
        // Play again starts the new race with a score of 0.
        Assert.Equal(0, TrackWorld.Inst.Score);
        RideOffTheTrack();
        int score = TrackWorld.Inst.Score;
        World.Click("Btn_MainMenu");
        World.Until(() => World.Shows("Btn_Track1"));
        // The score reported to the site is the one held when the player left.
        Assert.Contains("[site] endGame level=1 score=" + score, World.Out.ToString());
    }

    /// <summary>
    /// One Ribbon-tagged collider per breadcrumb: meshResolution less 3 less the tail's ignored
    /// count.
    /// </summary>
    static int Breadcrumbs(Ribbon ribbon) { return ribbon.meshResolution - 3 - ribbon.tailBreadcrumbIgnoreCount; }

    [Fact]
    public void BlackGuardsChaseAcrossModsAndDerezOnTheRibbonForPoints()
    {
        World.Race("UrbanSurvivalEasy");
        // Ridden much faster, a guard that misses the ribbon where it spawns falls out of the player's
        // neighbourhood before it gets up to speed; at this speed guards keep up, pass, and run into
        // the ribbon on the player's line. Their ribbons drain the cycle too: then it races again.
        Host.SetAxis("Vertical", 0.45f);
        // Holds the last mod index seen for each guard; a guard moving to a higher mod while
        // behind the player counts as following.
        var mods = new System.Collections.Generic.Dictionary<BlackGuard, int>();
        bool chased = false, followed = false, popup = false, slowed = false, deres = false;
        int score = 0, derezzed = 0, collected = 0, points = 0;
        World.Until(() =>
        {
            // When the player has derezzed, the race is restarted and the wait goes on.
            if (!World.Player)
            {
                World.Click("Btn_PlayAgain");
                World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing, 2400);
            }
            var world = TrackWorld.Inst;
            var player = World.Player.GetComponent<Vehicle>();
            // A derez's points, unless a collectable is gathered in the same frame.
            if (world.blackGuardsDerezzed > derezzed && world.collectiblesCollected == collected) points = world.Score - score;
            score = world.Score;
            derezzed = world.blackGuardsDerezzed;
            collected = world.collectiblesCollected;
            // Each flag is ORed in, so each event needs to happen only once within the 10800
            // frames.
            popup |= World.Shows("2500");
            slowed |= Time.timeScale < 1;
            deres |= GameObject.Find("GuardDeres(Clone)");
            foreach (var guard in BlackGuardMgr.Inst.guards.Where(g => g.GetComponent<TrackSensor>().mod))
            {
                int mod = guard.GetComponent<TrackSensor>().mod.Index;
                // A guard faster than the player counts as chasing.
                chased |= guard.Speed > player.GetComponent<CycleActuator>().output.speed;
                followed |= mods.ContainsKey(guard) && mods[guard] < mod && guard.Cycle.sampler.polePosition < player.sampler.polePosition;
                mods[guard] = mod;
            }
            // The ribbons of guards that are gone go with them.
            Assert.Equal(Breadcrumbs(player.GetComponent<Ribbon>()) + BlackGuardMgr.Inst.guards.Sum(g => Breadcrumbs(g.Ribbon)),
                GameObject.FindObjectsOfType(typeof(BoxCollider)).Count(b => ((BoxCollider)b).CompareTag("Ribbon")));
            // The number of guards in the scene never exceeds the manager's maximum.
            Assert.True(Object.FindObjectsOfType(typeof(BlackGuard)).Length <= BlackGuardMgr.MaxCount);
            return chased && followed && popup && slowed && deres && points > 0;
        }, 10800);
        Assert.True(AchievementMgr.Inst.spawnedBlackGuards > 0);
        // The points of the last derez must equal the 2500 shown in the popup.
        Assert.Equal(2500, points);
    }
}
