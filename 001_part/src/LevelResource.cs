using UnityEngine;

public class LevelResource : Resource
{
    string mScene;

    public LevelResource(string id, string path, string scene) : base(id, path)
    {
        mScene = scene;
    }

    public void GotoLevel(bool async)
    {
        if (async) Application.LoadLevelAsync(mScene);
        else Application.LoadLevel(mScene);
    }

    public AsyncOperation AddToLevel()
    {
        return AddToLevel(true);
    }

    // Null when not async: the scene is added at once.
    public AsyncOperation AddToLevel(bool async)
    {
        if (async) return Application.LoadLevelAdditiveAsync(mScene);
        Application.LoadLevelAdditive(mScene);
        return null;
    }
}
