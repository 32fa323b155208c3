using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests
{
    static void RideTo(Transform target)
    {
        var player = World.Player.transform;
        player.position = target.position - 3 * player.forward;
        World.Frames(3);
    }

    static Transform NextMod()
    {
        return Object.FindObjectsOfType(typeof(TrackMod)).Cast<TrackMod>().First(m => m.Index == TrackWorld.Inst.CurrentMod.Index + 1).transform;
    }

    [Fact]
    public void SurvivalCollectablesComeBack()
    {
        World.Race("UrbanSurvivalEasy");
        var spot = NextMod().Find("CollectableSpot");
        RideTo(spot.Find("Collectable"));
        Assert.Equal(500, TrackWorld.Inst.Score);
        Assert.False(spot.Find("Collectable").gameObject.activeSelf);
        World.Until(() => spot.Find("Collectable").gameObject.activeSelf, 600);
    }

    [Fact]
    public void WinningFlawlesslyWithEverythingCollectedUnlocksAchievementsAfterADamagedRace()
    {
        World.Race("UrbanEasy");
        CycleStatus.Inst.DrainEnergy(0.1f);
        World.Click("Btn_Pause");
        // A guard's ribbon can damage a race too: race again until one is flawless.
        for (bool damaged = true; damaged; )
        {
            World.Click(World.Shows("Btn_PlayAgain") ? "Btn_PlayAgain" : "Btn_Restart");
            World.Until(() => Application.loadedLevelName == "LightCycleTrampoline");
            World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing, 2400);
            TrackWorld.Inst.collectiblesCollected = TrackWorld.Inst.collectiblesSpawned;
            Host.SetAxis("Vertical", 1);
            damaged = false;
            World.Until(() => (damaged |= CycleStatus.Inst && CycleStatus.Inst.energy < 1) || World.Shows("No damage taken"), 2400);
            if (damaged) World.Until(() => World.Shows("Btn_PlayAgain"), 2400);
        }
        World.Until(() => World.Shows("All collectibles gathered") || World.Shows("All black guards derezzed"), 2400);
        string site = World.Out.ToString();
        Assert.Contains("[site] submitGameEvent Gathered All Collectibles", site);
        Assert.Contains("[site] submitGameEvent No Damage Taken", site);
    }
}
