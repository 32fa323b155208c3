/*
 * Plays full races through the shown flows. A simulation race is checked through loading, pan,
 * countdown, score, boost, recharge, traffic, win screen, unlock, save and site log lines, then
 * the menu and the unloaded resources. A survival race must attach mods whose bounds never overlap
 * and show the distance. The arena race is ridden in a turning circle until its three laps end.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests
{
    [Fact]
    public void SimulationRaceIsWonWithItsBonusWinScreenUnlockAndSiteReports()
    {
        World.Boot();
        World.Until(() => World.Shows("Btn_Play"));
        Game.Inst.LoadTrack("UrbanEasy");
        World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Loading);
        // Either the HUD pause button or a loading tip ends the wait.
        World.Until(() => World.Shows("Btn_Pause") || Host.Screen.Any(d => d.text != null && d.text.StartsWith("Tip")));
        var camera = Camera.main.transform;
        World.Until(() => TrackWorld.Inst.state == TrackWorld.State.PanningOverScene);
        World.Frames(10);
        // The precision of 1 rounds to one decimal, so during the pan the camera must sit at about
        // 15 high.
        Assert.Equal(15, camera.position.y, 1);
        World.Until(() => TrackWorld.Inst.state == TrackWorld.State.CountingDown);
        World.Until(() => World.Shows("Btn_Pause"));
        Host.SetAxis("Vertical", 1);
        World.Until(() => TrackWorld.Inst.Score > 5000 * TrackWorld.Inst.blackGuardsDerezzed);
        // With guards taken out at 5000 each, the leftover must be 1000. For example, two guards
        // and a score of 11000 gives 1000.
        Assert.Equal(1000, TrackWorld.Inst.Score - 5000 * TrackWorld.Inst.blackGuardsDerezzed);
        Assert.True(World.Player.GetComponent<CycleCollectableFX>().emitterPrefab.particleCount > 0);
        World.Until(() => World.Player.GetComponent<CycleActuator>().output.isBoosting);
        Assert.Contains(Object.FindObjectsOfType(typeof(BoostTile)).Cast<BoostTile>(), b => b.boostSound.isPlaying);
        CycleStatus.Inst.DrainEnergy(0.2f);
        float energy = CycleStatus.Inst.energy;
        bool recharged = false;
        // Compares each check with the one before it, and latches once energy rises by more than
        // 0.1 between two checks. For example, 0.8 then 0.95 counts as a recharge.
        World.Until(() => { recharged |= CycleStatus.Inst.energy > energy + 0.1f; energy = CycleStatus.Inst.energy; return recharged; });
        World.Until(() => Object.FindObjectOfType(typeof(CivilianTraffic)));
        var car = (CivilianTraffic)Object.FindObjectOfType(typeof(CivilianTraffic));
        Assert.Equal(1, CivilianTrafficMgr.inst.currentCivilianTraffic);
        // The car must reach more than 5 units a second toward -z.
        World.Until(() => car.rigidbody.velocity.z < -5, 120);
        World.Until(() => TrackWorld.Inst.state == TrackWorld.State.EndingFlourish, 2400);
        Assert.True(TrackWorld.Inst.HasWon);
        Assert.True(TrackWorld.Inst.winBonus > 40000);
        World.Until(() => World.Shows(System.Convert.ToString(TrackWorld.Inst.winBonus)));
        float t = TrackWorld.Inst.playerTime;
        // Builds seconds and hundredths, with the fraction truncated. For example, t = 23.456
        // gives 23 and (int)45.6 = 45, so "23.45" is expected after "00:".
        string time = ((int)t).ToString("00") + "." + ((int)((t - (int)t) * 100)).ToString("00");
        Assert.True(World.Shows("Track complete") && World.Shows("00:" + time) && World.Shows("E") && World.Shows(TrackWorld.Inst.blackGuardsDerezzed.ToString()), World.Dump() + " " + time);
        // The win screen shows two gathered out of the number spawned.
        Assert.Contains(Host.Screen, d => d.text == "2/" + TrackWorld.Inst.collectiblesSpawned);
        Assert.True(World.Shows(HudUI.MakeIntoScore(TrackWorld.Inst.Score)));
        Assert.True(Game.Inst.FindTrack("UrbanHard").isUnlocked);
        Assert.Contains("\"3\"", File.ReadAllText(World.SaveFile));
        World.Until(() => World.Shows("Urban Rush"));
        int score = TrackWorld.Inst.Score;
        World.Click("Btn_MainMenu");
        World.Until(() => World.Shows("Btn_Track3"));
        Assert.Contains("[site] startGame level=1 score=0", World.Out.ToString());
        Assert.Contains("[site] endLevel level=1 score=" + score, World.Out.ToString());
        Assert.Contains("[site] endGame level=1 score=" + score, World.Out.ToString());
        // Leaving for the menu must leave time running at normal speed.
        Assert.Equal(1, Time.timeScale);
        // Both the mod and the track resource are unloaded after the race.
        Assert.False(ResourceMgr.Inst.Find<LevelResource>("Straight_A").IsLoaded);
        Assert.False(ResourceMgr.Inst.Find<LevelResource>("UrbanEasy").IsLoaded);
    }

    [Fact]
    public void SurvivalAttachesModsWithoutOverlapBuffersAndShowsDistance()
    {
        World.Boot();
        World.Until(() => World.Shows("Btn_Play"));
        Game.Inst.LoadTrack("UrbanSurvivalEasy");
        World.Until(() => World.Shows("Loading the track..."), 2400);
        World.Until(() => TrackWorld.Inst.state == TrackWorld.State.Racing, 2400);
        Assert.True(World.Shows("Distance"));
        Host.SetAxis("Vertical", 1);
        World.Until(() => TrackWorld.Inst.NextModIndex > 8, 2400);
        var mods = Object.FindObjectsOfType(typeof(TrackMod)).Cast<TrackMod>().ToList();
        Assert.True(mods.Count >= 3);
        foreach (var a in mods)
            foreach (var b in mods)
                Assert.True(a == b || a.Bounds.IsDisjoint(b.Bounds));
        float km = TrackWorld.Inst.playerDistance / 1000;
        // The distance is shown in km with two decimals. For example, 2345 m gives 2.345, so "2"
        // and (int)34.5 = 34, shown as "34".
        Assert.True(World.Shows(((int)km).ToString()) && World.Shows(((int)((km - (int)km) * 100)).ToString("00")), World.Dump());
    }

    [Fact]
    public void ArenaIsLappedByRidingRoundTheRingWithTheBannerAndEndsAfterTheLastLap()
    {
        var world = World.Race("ArenaEasy");
        Host.SetAxis("Vertical", 0.6f);
        Host.SetAxis("Horizontal", 1);
        for (int lap = 1; lap < 3; ++lap)
        {
            World.Until(() => world.currentLap == lap, 3000);
            // After lap 1 ends, the banner shows "Lap" with the next number, 2, and then 3.
            World.Until(() => World.Shows("Lap") && World.Shows((lap + 1).ToString()));
        }
        World.Until(() => world.state == TrackWorld.State.EndingFlourish, 3000);
        Assert.True(world.HasWon);
        // The race ends after the third lap, so currentLap stops at 3.
        Assert.Equal(3, world.currentLap);
    }
}
