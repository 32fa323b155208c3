/*
 * Boots the game, waits for the site API, then calls its user and game services and checks their
 * answers and the console output. The values come from the api.cfg that World.Boot writes.
 * Messages sent to the page as "command|argument" set the volume, pause the game and destroy the
 * site manager.
 */
using UnityEngine;
using Xunit;

public class SiteTests
{
    [Fact]
    public void SiteServicesAnswerAndThePageDrivesVolumePauseAndDestroy()
    {
        World.Boot();
        World.Until(() => CyteraMgr.Inst.HaveAPI);
        Assert.Contains("[log] LogGUI Active", World.Out.ToString());
        var api = CyteraMgr.Inst.API;
        string path = null, name = null, id = null;
        api.gameService.getAssetPath(p => path = p);
        api.userService.getUsername(n => name = n);
        api.userService.getUserId(i => id = i);
        // "tester" and "42" are the username and userId that World.Boot writes into api.cfg.
        Assert.Equal(("games/LightCycle", "tester", "42"), (path, name, id));
        api.gameService.getVolume();
        Assert.Equal(0.8f, AudioListener.volume, 3);
        api.gameService.notifySiteThatGameVolumeHasChanged(0.3f);
        Assert.Contains("[site] gameVolumeChanged volume=0.3", World.Out.ToString());

        Example.SendToPage("volume|0.5");
        Assert.Equal(0.5f, AudioListener.volume, 3);
        Example.SendToPage("pause|true");
        Assert.True(CyteraMgr.Inst.wantsPause);
        World.Click("This game is not licensed for this site");
        // Clicking the licence notice must log the URL it opens.
        Assert.Contains("[log] OpenURL: http://localhost/", World.Out.ToString());
        Example.SendToPage("destroy|");
        // The destroy message puts the manager back to Uninitialized.
        Assert.Equal(CyteraMgr.Status.Uninitialized, CyteraMgr.Inst.status);
    }
}
