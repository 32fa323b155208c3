using UnityEngine;

// A file under the publish folder, downloaded while retained.
public class Resource
{
    public string id;
    public string path;

    int mRefCount = 0;
    protected WWW mWWW = null;

    public Resource(string id, string path)
    {
        this.id = id;
        this.path = path;
    }

    public bool IsLoaded { get {
        return mWWW != null && mWWW.isDone && mWWW.error == null; } }

    // To yield on: the download while it runs, null once loaded.
    public object PendingLoad { get {
        return IsLoaded ? null : mWWW; } }

    public void Retain()
    {
        if (mRefCount++ == 0)
        {
            mWWW = new WWW(PathUtil.ToURL(path));
        }
    }

    public void Release()
    {
        if (--mRefCount == 0) Unload();
    }

    protected virtual void Unload()
    {
        mWWW.Dispose();
        mWWW = null;
    }
}
