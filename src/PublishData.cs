/*
 * Serialized asset that holds the publish settings: output folder, localization dictionary,
 * default localized texts, streamed players with their levels, and asset bundles.
 * ResourceMgr.Start turns each player level and each bundle into a resource, and
 * RemoveGeneratedProducts drops the players flagged as generated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PublishData : ScriptableObject
{
    public string outputFolder;
    public string localizationDict;

    public List<LocalizedText> localizedText;
    public List<Player> streamedPlayers;
    public List<Bundle> assetBundles;

    [Serializable]
    public class LocalizedText {
        public string id;
        public string defaultText;
    }

    [Serializable]
    public class Level {
        public UnityEngine.Object scene;
        public bool isAdditive;
    }

    [Serializable]
    public class Player {
        public ThreadPriority priority;
        public string path;
        public List<Level> levels;
        public bool isGenerated;
    }

    // id is what ResourceMgr.Load is given; path is the bundle file under the publish folder.
    [Serializable]
    public class Bundle {
        public string id;
        public string path;
    }

    public void RemoveGeneratedProducts()
    {
        // Only streamedPlayers is filtered; the localized texts and bundles are left as they are.
        streamedPlayers.RemoveAll( (Player player) => player.isGenerated );
    }
}
