/*
 * Describes published game content in editor form: mods as scene objects, and three kinds of track
 * that refer to each other by string id. RegenerateProducts turns each mod into its own generated
 * streamed player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LightCyclePublishData : PublishData
{
    public List<UnityEngine.Object> mods;
    
    public List<Track> tracks;
    public List<SurvivalTrack> survivalTracks;
    public List<ArenaTrack> arenaTracks;
    
    [Serializable]
    public class Track {
        public string id;
        public int levelId;
        public int orderId;
        /// <summary>
        /// Id of the track that unlocks this one; an empty string means none.
        /// </summary>
        public string unlockedBy;
        public string survivalSiblingOf;
        
        public UnityEngine.Object rootScene;
        
        public List<UnityEngine.Object> mods;
        
        public bool unlockedByDefault = true;
    }
    
    [Serializable]
    public class SurvivalTrack : Track {
        public List<UnityEngine.Object> lazyMods;
        public int minimumConcurrent = 3;
        public int maximumConcurrent = 10;
        public int bufferingComplete = 8;
    }
    
    [Serializable]
    public class ArenaTrack : Track {
        public int numLaps = 3;
    }
    
    public void RegenerateProducts()
    {
        RemoveGeneratedProducts();
        
        foreach (var mod in mods)
        {
            // Each mod becomes one additive level in a player of normal priority, stored as the
            // mod name plus ".trackMod", the same name Game uses as the mod id.
            var level = new PublishData.Level();
            level.scene = mod;
            level.isAdditive = true;
            
            var player = new PublishData.Player();
            player.priority = ThreadPriority.Normal;
            player.path = mod.name + ".trackMod";
            player.levels = new List<PublishData.Level>(1);
            player.levels.Add(level);
            player.isGenerated = true;
            
            streamedPlayers.Add(player);
        }
        
    }
}
