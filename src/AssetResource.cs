/*
 * Takes the asset bundle from the inherited download on first read of AssetAsGameObject and caches
 * its main asset until Unload.
 */
using UnityEngine;

public class AssetResource : Resource
{
    AssetBundle mBundle = null;
    GameObject mAsset = null;

    public AssetResource(string id, string path) : base(id, path) {}

    // The bundle's main asset, read once and kept until unloaded.
    public GameObject AssetAsGameObject { get {
        if (mBundle == null) {
            mBundle = mWWW.assetBundle;
            mAsset = mBundle.mainAsset as GameObject;
        }
        return mAsset;
    } }

    protected override void Unload()
    {
        // Passing false releases the bundle but leaves objects already loaded from it in place.
        if (mBundle != null) mBundle.Unload(false);
        mBundle = null;
        mAsset = null;
        base.Unload();
    }
}
