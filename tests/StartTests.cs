using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootReachesTheTitleWithTheSiteAndLocalization()
    {
        World.Boot();
        World.Until(() => World.Shows("Btn_Play"));
        Assert.Equal("LightCycleMainMenu", Application.loadedLevelName);
        Assert.Equal(CyteraMgr.Status.Idle, CyteraMgr.Inst.status);
        Assert.Equal("Full screen", LocalizationMgr.Inst["FullScreen"]);
        Assert.True(World.Shows("Full screen"));
    }
}
