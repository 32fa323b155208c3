/*
 * Collects resources and calls Release on each entry once when this component is destroyed. Each
 * Register should therefore match one Retain, such as the one ResourceMgr.Load takes.
 */
using System.Collections.Generic;
using UnityEngine;

// Releases what was registered when it goes.
public class ResourceContainer : MonoBehaviour
{
    List<Resource> mResources = new List<Resource>();

    public void Register(Resource resource)
    {
        mResources.Add(resource);
    }

    void OnDestroy()
    {
        foreach (var resource in mResources) resource.Release();
        mResources.Clear();
    }
}
