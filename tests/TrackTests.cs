using System.Linq;
using UnityEngine;
using Xunit;

public class TrackTests
{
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
        World.Until(() => TrackWorld.Inst.Score > 0);
        Host.SetAxis("Vertical", 0);
        World.Frames(60);
        var actuator = World.Player.GetComponent<CycleActuator>();
        Assert.True(World.Shows(Mathf.CeilToInt(actuator.output.unclampedSpeed * 1.2f).ToString()));
        Assert.True(World.Shows(((int)TrackWorld.Inst.playerTime).ToString("00")));
        World.Until(() => World.Shows(HudUI.MakeIntoScore(TrackWorld.Inst.Score)));
        World.Click("Btn_Mute");
        Assert.True(AudioListener.pause && World.Shows("Btn_MuteOff"));
        World.Click("Btn_FullScreenIcon");
        Assert.True(Screen.fullScreen);
        Pauses(() => World.Click("Btn_Pause"));
        Pauses(() => { Host.PressKey(KeyCode.P); World.Frames(1); });
        Pauses(() => { Host.PressKey(KeyCode.Escape); World.Frames(1); });
        Example.SendToPage("pause|true");
        World.Until(() => World.Shows("Btn_Resume"));
        float time = TrackWorld.Inst.playerTime;
        World.Frames(120);
        Assert.Equal(time, TrackWorld.Inst.playerTime);
        Example.SendToPage("pause|false");
        World.Click("Btn_Resume");
        World.Until(() => Time.timeScale == 1);
    }

    [Fact]
    public void PauseMenuRestartsAndLeavesThroughTheConfirmDialog()
    {
        World.Race("UrbanEasy");
        World.Click("Btn_Pause");
        World.Click("Btn_Restart");
        World.Until(() => Application.loadedLevelName == "LightCycleTrampoline");
        World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing, 2400);
        World.Click("Btn_Pause");
        World.Click("Btn_MainMenu");
        World.Until(() => World.Shows("Btn_Yes"));
        Host.PressKey(KeyCode.P);
        World.Until(() => !World.Shows("Btn_Resume") && !World.Shows("Btn_Yes"));
        World.Click("Btn_Pause");
        World.Click("Btn_MainMenu");
        World.Click("Btn_No");
        World.Until(() => !World.Shows("Btn_No"));
        Assert.True(World.Shows("Btn_Resume"));
        World.Click("Btn_MainMenu");
        World.Click("Btn_Yes");
        World.Until(() => World.Shows("Btn_Track1"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void DrainedEnergyDerezzesTheCycleIntoTheLoseScreen()
    {
        World.Race("UrbanEasy");
        TrackWorld.Inst.playerScore = 1234;
        CycleStatus.Inst.DrainEnergy(1);
        World.Until(() => World.Shows("Out of energy"));
        Assert.Null(World.Player);
        Assert.NotNull(GameObject.Find("MaleDeres(Clone)"));
        Assert.False(World.Shows("Derezzed"));
        Assert.True(World.Shows("0001234"));
        World.Click("Btn_PlayAgain");
        World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing, 2400);
        Assert.Equal(0, TrackWorld.Inst.Score);
        CycleStatus.Inst.DrainEnergy(1);
        World.Click("Btn_MainMenu");
        World.Until(() => World.Shows("Btn_Track1"));
        Assert.Contains("[site] endGame level=1 score=0", World.Out.ToString());
    }

    [Fact]
    public void BlackGuardsSpawnChaseAndDerezOnTheRibbonForPoints()
    {
        World.Race("UrbanEasy");
        Host.SetAxis("Vertical", 1);
        World.Until(() => BlackGuardMgr.Inst.guards.Count > 0);
        var guard = BlackGuardMgr.Inst.guards[0];
        World.Until(() => guard && guard.Speed > World.Player.GetComponent<CycleActuator>().output.speed);
        Assert.True(AchievementMgr.Inst.spawnedBlackGuards > 0);
        int score = TrackWorld.Inst.Score - 1000 * TrackWorld.Inst.collectiblesCollected;
        for (int i = 0; i < 10 && guard; ++i)
        {
            var player = World.Player.transform.position;
            guard.transform.position = GameObject.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>().First(b => b.CompareTag("Ribbon")
                && player.z - b.transform.position.z > 10 && player.z - b.transform.position.z < 40).transform.position;
            World.Frames(4);
        }
        Assert.False(guard);
        Assert.Equal(1, TrackWorld.Inst.blackGuardsDerezzed);
        Assert.Equal(score + 5000, TrackWorld.Inst.Score - 1000 * TrackWorld.Inst.collectiblesCollected);
        World.Until(() => Time.timeScale < 1);
        Assert.NotNull(GameObject.Find("GuardDeres(Clone)") ?? GameObject.Find("MaleDeres(Clone)"));
        var prefab = ((SpawnBlackGuard)Object.FindObjectOfType(typeof(SpawnBlackGuard))).prefab;
        for (int i = 0; i < 5; ++i) Object.Instantiate(prefab, World.Player.transform.position, Quaternion.identity);
        World.Frames(2);
        Assert.Equal(BlackGuardMgr.MaxCount, BlackGuardMgr.Inst.guards.Count);
        Assert.Equal(BlackGuardMgr.MaxCount, Object.FindObjectsOfType(typeof(BlackGuard)).Length);
    }
}
