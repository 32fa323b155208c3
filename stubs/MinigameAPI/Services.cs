// Stand-in for the site's API services: storage in a file, metagame reports printed, game and user data from the configs.
using System;
using System.Globalization;
using System.IO;

public class DataStorageService
{
    string mPath;

    public DataStorageService(string path) { mPath = path; }

    public void storeData(string data, MinigameAPIClasses.storeDataDelegate callback)
    {
        File.WriteAllText(mPath, data);
        callback("No error");
    }

    public void retrieveData(MinigameAPIClasses.retrieveDataDelegate callback)
    {
        if (File.Exists(mPath)) callback(File.ReadAllText(mPath), "No error");
        else callback(null, "No saved data");
    }
}

public class GameService
{
    ClientJSManager mJS;
    string mAssetPath;
    float mVolume;

    public GameService(ClientJSManager js, string assetPath, float volume) { mJS = js; mAssetPath = assetPath; mVolume = volume; }

    public void getAssetPath(MinigameAPIClasses.assetPathDelegate callback) { callback(mAssetPath); }

    public void getVolume() { mJS.volumeCallback(mVolume); }

    public void notifySiteThatGameVolumeHasChanged(float volume)
    {
        mVolume = volume;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[site] gameVolumeChanged volume={0}", volume));
    }
}

public class MetagameService
{
    static void Report(string what, float level, float score)
    {
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[site] {0} level={1} score={2}", what, level, score));
    }

    public void startGame(float level, float score) { Report("startGame", level, score); }
    public void endGame(float level, float score) { Report("endGame", level, score); }
    public void startLevel(float level, float score) { Report("startLevel", level, score); }
    public void endLevel(float level, float score) { Report("endLevel", level, score); }
    public void submitGameEvent(string gameEvent) { Console.WriteLine("[site] submitGameEvent " + gameEvent); }
}

public class UserService
{
    string mUsername, mUserId;

    public UserService(string username, string userId) { mUsername = username; mUserId = userId; }

    public void getUsername(MinigameAPIClasses.usernameDelegate callback) { callback(mUsername); }
    public void getUserId(MinigameAPIClasses.userIdDelegate callback) { callback(mUserId); }
}
