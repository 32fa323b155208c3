// Stand-in for the site's API assembly: the game loads it at run time and drives it by reflection.
// Its configs are small text files of key=value lines, given as file URLs or plain paths:
//   api config:  storage (file of the saved string; a relative path is taken from the config's folder),
//                username, userId, siteLockWidth, siteLockHeight, siteLockText, siteLockRedirectUrl,
//                siteLockBackground (0xRRGGBB), siteLockTextColor (0xRRGGBB)
//   game config: assetPath, volume
// Keys left out keep the defaults below. What the site reports is printed as "[site] ..." lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class MinigameAPI
{
    public DataStorageService dataStorageService;
    public GameService gameService;
    public MetagameService metagameService;
    public UserService userService;
    public ClientJSManager jsManager;

    public void init(UnityEngine.Component wrapper, string apiConfigUrl, string gameConfigUrl, ArrayList callbacks, MinigameAPIClasses.apiInitDelegate initCallback)
    {
        Dictionary<string, string> api = ReadConfig(apiConfigUrl, new Dictionary<string, string> {
            { "storage", "saved.txt" }, { "username", "guest" }, { "userId", "0" },
            { "siteLockWidth", "750" }, { "siteLockHeight", "40" }, { "siteLockText", "This game is not licensed for this site" },
            { "siteLockRedirectUrl", "http://localhost/" }, { "siteLockBackground", "0x000000" }, { "siteLockTextColor", "0xFFFFFF" } });
        Dictionary<string, string> game = ReadConfig(gameConfigUrl, new Dictionary<string, string> { { "assetPath", "" }, { "volume", "1" } });

        jsManager = new ClientJSManager(callbacks);
        dataStorageService = new DataStorageService(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(LocalPath(apiConfigUrl))), api["storage"]));
        gameService = new GameService(jsManager, game["assetPath"], float.Parse(game["volume"], System.Globalization.CultureInfo.InvariantCulture));
        metagameService = new MetagameService();
        userService = new UserService(api["username"], api["userId"]);

        wrapper.SendMessage("failedSiteLockCheck", new string[] { api["siteLockWidth"], api["siteLockHeight"], api["siteLockText"],
            api["siteLockRedirectUrl"], api["siteLockBackground"], api["siteLockTextColor"] });
        initCallback("No error");
    }

    static string LocalPath(string url)
    {
        return url.StartsWith("file:") ? new Uri(url).LocalPath : url;
    }

    static Dictionary<string, string> ReadConfig(string url, Dictionary<string, string> config)
    {
        foreach (string line in File.ReadAllLines(LocalPath(url)))
        {
            int eq = line.IndexOf('=');
            if (eq > 0) config[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
        return config;
    }
}

public class ClientJSManager
{
    public MinigameAPIClasses.destroyDelegate destroyCallback;
    public MinigameAPIClasses.pauseDelegate pauseCallback;
    public MinigameAPIClasses.volumeDelegate volumeCallback;

    public ClientJSManager(ArrayList callbacks)
    {
        foreach (object cb in callbacks)
        {
            if (cb is MinigameAPIClasses.destroyDelegate) destroyCallback = (MinigameAPIClasses.destroyDelegate)cb;
            if (cb is MinigameAPIClasses.pauseDelegate) pauseCallback = (MinigameAPIClasses.pauseDelegate)cb;
            if (cb is MinigameAPIClasses.volumeDelegate) volumeCallback = (MinigameAPIClasses.volumeDelegate)cb;
        }
    }

    public void receiveMessageFromBrain(string typedata)
    {
        int bar = typedata.IndexOf('|');
        string type = bar < 0 ? typedata : typedata.Substring(0, bar);
        string data = bar < 0 ? "" : typedata.Substring(bar + 1);
        switch (type)
        {
            case "pause": pauseCallback(bool.Parse(data)); break;
            case "volume": volumeCallback(float.Parse(data, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "destroy": destroyCallback(); break;
            default: Console.WriteLine("[site] unknown message " + typedata); break;
        }
    }
}
