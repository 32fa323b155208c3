/*
 * Covers survival pickups and end-of-race achievements. The first test takes the collectable in
 * the next mod, checks that it adds 500 points and waits for it to come back. The second test
 * damages a race on purpose, then replays until one race ends without damage, and checks that the
 * site log has both achievement events.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests
{
    [Fact]
    public void SurvivalCollectablesComeBack()
    {
        World.Race("UrbanSurvivalEasy");
        var next = Object.FindObjectsOfType(typeof(TrackMod)).Cast<TrackMod>().First(m => m.Index == TrackWorld.Inst.CurrentMod.Index + 1);
        var collectable = next.transform.Find("CollectableSpot/Collectable").gameObject;
        Host.SetAxis("Vertical", 0.3f);
        World.Until(() => !collectable.activeSelf);
        Host.SetButton("LeftCtrl", true);
        // Guards are taken out of the score at 2500 each. For example, one guard and a score of
        // 3000 gives 3000 - 2500 = 500, the collectable's worth.
        Assert.Equal(500, TrackWorld.Inst.Score - 2500 * TrackWorld.Inst.blackGuardsDerezzed);
        World.Until(() => collectable.activeSelf);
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
            // Clicks whichever of the two buttons is on screen; the first pass comes from the
            // pause menu.
            World.Click(World.Shows("Btn_PlayAgain") ? "Btn_PlayAgain" : "Btn_Restart");
            World.Until(() => Application.loadedLevelName == "LightCycleTrampoline");
            World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing, 2400);
            Host.SetAxis("Vertical", 1);
            damaged = false;
            // The |= latches: once energy dips below 1, the flag stays true even if energy
            // recharges later. The wait then ends at once, or when "No damage taken" shows.
            World.Until(() => (damaged |= CycleStatus.Inst && CycleStatus.Inst.energy < 1) || World.Shows("No damage taken"), 2400);
            // A damaged race is ridden to its end screen, so that the next pass can click
            // Btn_PlayAgain.
            if (damaged) World.Until(() => World.Shows("Btn_PlayAgain"), 2400);
        }
        World.Until(() => World.Shows("All collectibles gathered") || World.Shows("All black guards derezzed"), 2400);
        string site = World.Out.ToString();
        Assert.Contains("[site] submitGameEvent Gathered All Collectibles", site);
        Assert.Contains("[site] submitGameEvent No Damage Taken", site);
    }
}
