/*
 * Singleton that, in Start, maps ids to resources built from PublishData: one LevelResource per
 * scene of every streamed player, keyed by the scene name and sharing the player's path, and one
 * AssetResource per bundle. Load retains the resource, and Find only looks it up.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceMgr : MonoBehaviour
{
    static protected ResourceMgr cInst = null;
    static public ResourceMgr Inst { get { return cInst; } }

    public PublishData publishData;

    Dictionary<string, Resource> mResources = new Dictionary<string, Resource>();

    // Retains the resource, which starts its download if it is not loaded yet.
    public Resource Load(string id)
    {
        // The indexer throws KeyNotFoundException for an unknown id, while Find gives null; ids
        // exist only after Start.
        Resource resource = mResources[id];
        resource.Retain();
        return resource;
    }

    public T Find<T>(string id) where T : Resource
    {
        Resource resource;
        mResources.TryGetValue(id, out resource);
        return resource as T;
    }

    void OnEnable() {
        cInst = this;
    }

    void Start()
    {
        foreach (var player in publishData.streamedPlayers)
        {
            foreach (var level in player.levels)
            {
                string scene = level.scene.name;
                // A later entry with the same key replaces an earlier one, so a bundle id equal to
                // a scene name wins.
                mResources[scene] = new LevelResource(scene, player.path);
            }
        }

        foreach (var bundle in publishData.assetBundles)
        {
            mResources[bundle.id] = new AssetResource(bundle.id, bundle.path);
        }

        // Tells components on this GameObject that every id can now be loaded.
        SendMessage("OnResourcesReady");
    }
}
