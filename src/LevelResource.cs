/*
 * Loads the scene named by the resource id, either replacing the current level or adding to it, at
 * once or asynchronously; AddToLevel without an argument adds asynchronously.
 */
using UnityEngine;

public class LevelResource : Resource
{
    public LevelResource(string id, string path) : base(id, path)
    {
    }

    public void GotoLevel(bool async)
    {
        if (async) Application.LoadLevelAsync(id);
        else Application.LoadLevel(id);
    }

    public AsyncOperation AddToLevel()
    {
        return AddToLevel(true);
    }

    // Null when not async: the scene is added at once.
    public AsyncOperation AddToLevel(bool async)
    {
        if (async) return Application.LoadLevelAdditiveAsync(id);
        Application.LoadLevelAdditive(id);
        return null;
    }
}
