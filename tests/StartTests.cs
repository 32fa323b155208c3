/*
 * Boots to the main menu and checks the site status and a localized string. The second test boots
 * from a copy of the data folder without strings.xml; the title must still appear with no entries
 * loaded.
 */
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

    [Fact]
    public void APlayerWithoutItsStringsFileStillReachesTheTitle()
    {
        World.Boot();
        // Every file but strings.xml is copied to a temporary folder, and dataPath is pointed
        // there after Boot has started.
        string dir = Path.Combine(Path.GetTempPath(), "lightcycle-nostrings");
        Directory.CreateDirectory(dir);
        foreach (var file in Directory.GetFiles(Application.dataPath))
            if (Path.GetFileName(file) != "strings.xml") File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
        Application.dataPath = dir;
        World.Until(() => World.Shows("Btn_Play"));
        // Loading has to finish with nothing pending and no entries, rather than hang.
        Assert.False(LocalizationMgr.Inst.isPending || LocalizationMgr.Inst.HasEntry("FullScreen"));
    }
}
