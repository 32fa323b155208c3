/*
 * Holds the game's catalogue of mods and tracks and the state of the one track being played,
 * reached through the Inst singleton. In the editor, ComputeGameData rebuilds the mod and track
 * lists from publish data. It turns scene references into mod indices and turns string references
 * into two-way sibling links and unlock lists. OnResourcesReady then attaches cached mod data and
 * level resources and builds the id lookups that FindMod, FindTrack and LoadTrack use. LoadTrack
 * loads the track's root scene through ResourceMgr before play starts, ReturnToTrackMenu reports
 * the result and releases that resource, and Save and FromJson move customization and unlock
 * progress through a small JSON object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ResourceMgr))]
public class Game : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable, so the most recently enabled Game becomes the instance that every Track
    /// property reads mods through.
    /// </summary>
    static protected Game cInst = null;
    static public Game Inst { get { return cInst; } }

    /// <summary>
    /// Free-form string settings shared across scene loads, created in OnResourcesReady and null
    /// before then; ReturnToTrackMenu sets "MainMenuState" here.
    /// </summary>
    Dictionary<string, string> mAttribRegistry = null;
    public Dictionary<string, string> Attribs {
        get { return mAttribRegistry; } }

    public List<Mod> mods;
    public List<Track> ordinaryTracks;
    public List<SurvivalTrack> survivalTracks;
    public List<ArenaTrack> arenaTracks;
    /// <summary>
    /// Sum of the three lists, used to size the track lookup.
    /// </summary>
    public int TrackCount {
        get {
            return ordinaryTracks.Count + 
                survivalTracks.Count + 
                arenaTracks.Count;
        }
    }

    /// <summary>
    /// Lazily yields ordinary, then survival, then arena tracks, reading the lists as they stand at
    /// each enumeration.
    /// </summary>
    public IEnumerable<Track> AllTracks {
        get {
            foreach (var track in ordinaryTracks) yield return track;
            foreach (var track in survivalTracks) yield return track;
            foreach (var track in arenaTracks) yield return track;
        }
    }

    /// <summary>
    /// Per-mod data aligned by index with mods, copied into Mod.data only when both have the same
    /// length.
    /// </summary>
    public TrackMod.Data[] cachedModData;
    
    /// <summary>
    /// Keyed by id and built in OnResourcesReady; Dictionary.Add there throws if two mods or two
    /// tracks share an id.
    /// </summary>
    protected Dictionary<string, Mod> mModRegistry = null;
    protected Dictionary<string, Track> mTrackRegistry = null;
    
    Track mCurrentTrack = null;
    public Track CurrTrack { get { return mCurrentTrack; } }

    /// <summary>
    /// Resource held for the track being played, from LoadTrack until ReturnToTrackMenu releases
    /// it.
    /// </summary>
    Resource mCurrentTrackResource = null;

    /// <summary>
    /// True for survival tracks and for arena tracks with zero laps, so a lap-less arena plays by
    /// survival rules. Reads mCurrentTrack, which is null until LoadTrack has been called.
    /// </summary>
    public bool SurvivalMode {
        get {
            return mCurrentTrack.IsSurvival ||
                (mCurrentTrack.IsArena
                && ((ArenaTrack)mCurrentTrack).lapCount == 0);
        }
    }

    [System.NonSerialized]
    public float simulationPointsMax = 50000.0f;

    [System.NonSerialized]
    public float simulationExpectedSeconds = 100.0f;

    [System.NonSerialized]
    public float survivalPointsMax = 50000.0f;

    [System.NonSerialized]
    public float survivalExpectedMeters = 30000.0f;

    public string localizationFileName = "strings.xml";

    // JSON
    public string ToJson { get {
        // "v" records format version 1; FromJson reads back only the other two keys.
        var h = new Hashtable();

        // Save file version
        h["v"] = 1;

        // Customization
        h[CustomizationMgr.JsonKey] = CustomizationMgr.Inst.ToMask;

        // Unlockables
        h[UnlockMgr.JsonKey] = UnlockMgr.Inst.ToJson();

        return JSON.JsonEncode( h );
    } }
    
    [Serializable]
    public class Mod {
        public string id;
        [NonSerialized]
        public TrackMod.Data data;
        internal LevelResource resource = null;
    }
    
    [Serializable]
    public class Track {
        public string id;
        public int levelId;
        public int orderId;
        public string rootScene;
        
        /// <summary>
        /// Ids of tracks that name this one as unlockedBy, filled by ComputeGameData.
        /// </summary>
        public List<string> unlocks;
        
        /// <summary>
        /// True when the published track named a sibling. ComputeGameData then writes this track's
        /// id into that sibling's survivalSibling, so the link can be read from both ends.
        /// </summary>
        public bool isSurvivalSibling = false;
        public string survivalSibling;
        
        /// <summary>
        /// Indices into Game.Inst.mods, not ids.
        /// </summary>
        public List<int> bootstrapMods;
        
        public bool isUnlocked = false;
        
        public bool HasSurvivalSibling { get {
            return survivalSibling.Length > 0; } }
        
        public bool IsOrdinary { get { return !IsSurvival && !IsArena; } }
        public bool IsSurvival { get { return this is SurvivalTrack; } }
        public bool IsArena { get { return this is ArenaTrack; } }
        
        /// <summary>
        /// Resolves the stored indices against Game.Inst.mods, in order, on every enumeration.
        /// </summary>
        public IEnumerable<Mod> BootstrapMods { get {
            List<Mod> parent = Game.Inst.mods;
            foreach (int index in bootstrapMods) yield return parent[index];
        } }

        /// <summary>
        /// Gathers the bootstrap mods and, on survival tracks, the lazy mods into a new set built
        /// on each read.
        /// </summary>
        public Set<Mod> ModSet { get {
            List<Mod> modList = Game.Inst.mods;
            var modSet = new Set<Mod>();
            foreach (int index in bootstrapMods) modSet.Add(modList[index]);
            if (this is SurvivalTrack) {
                var st = (SurvivalTrack)this;
                foreach (int index in st.lazyMods) modSet.Add(modList[index]);
            }
            return modSet;
        } }
    }
    
    [Serializable]
    public class SurvivalTrack : Track {
        /// <summary>
        /// Mod indices that, after ComputeGameData, also hold every bootstrap index; for example,
        /// bootstrap [0, 2] and lazy [2, 3] become lazy [2, 3, 0].
        /// </summary>
        public List<int> lazyMods;
        public int minimumConcurrent;
        public int maximumConcurrent;
        public int bufferingComplete;
    }
    
    [Serializable]
    public class ArenaTrack : Track {
        public int lapCount;
    }

    public Mod FindMod(string id)
    {
        // Uses the dictionary indexer, so an unknown id throws KeyNotFoundException rather than
        // returning null.
        return mModRegistry[id];
    }

    public Track FindTrack(string id)
    {
        return mTrackRegistry[id];
    }

    public void LoadTrack(string id)
    {
        // An unknown id is ignored and leaves the current track unchanged.
        if (mTrackRegistry.ContainsKey(id))
        {
            mCurrentTrack = mTrackRegistry[id];
            // The scene load is asynchronous, so the coroutine waits for it before play starts.
            StartCoroutine( LoadTrack() );
        }
    }

    public void ReturnToTrackMenu(bool success, int score)
    {
        if (success)
        {
            CyteraMgr.Inst.WinGame(score);
        }
        else
        {
            CyteraMgr.Inst.LoseGame(score);
        }

        // Tells the main menu scene which screen to show once it loads.
        Attribs["MainMenuState"] = "track";
        UnityEngine.Application.LoadLevel("LightCycleMainMenu");
        
        // Released after the menu load is requested, and the field is cleared so a later call
        // finds nothing to release.
        if( mCurrentTrackResource != null ) {
            mCurrentTrackResource.Release();
            mCurrentTrackResource = null;
        }
    }
    
    public void RestartTrack()
    {
        // Restarts without reporting a result.
        RestartTrack(false, 0);
    }

    public void RestartTrack(bool success, int score)
    {
        // A successful run is reported as a win and a new game is started; a failed run reports
        // nothing.
        if (success)
        {
            CyteraMgr.Inst.WinGame(score);
            CyteraMgr.Inst.StartGame();
        }
        
        // Reloads the track by going through the trampoline scene.
        UnityEngine.Application.LoadLevel("LightCycleTrampoline");
    }

    IEnumerator LoadTrack()
    {
        // rootScene holds the scene name that ComputeGameData stored.
        mCurrentTrackResource = 
            ResourceMgr.Inst.Load( mCurrentTrack.rootScene );
        
        var level = mCurrentTrackResource as LevelResource;
        
        // Waits for the pending load before starting the game and switching to the level.
        yield return level.PendingLoad;
        CyteraMgr.Inst.StartGame();
        level.GotoLevel(false);
    }

    public void Save()
    {
        var data = ToJson;
        // Only logs a warning; the data is still stored.
        if (data.Length > 100) {
            UnityEngine.Debug.LogWarning( "JSON Length Overflow (max 100): " + data.Length );
        }

        if (CyteraMgr.Inst.HaveAPI)
        {
            // Stored only when the API is available, and the error callback ignores its result.
            CyteraMgr.Inst.API.dataStorageService.storeData (data, delegate( string err ) {});
        }
    }

    public void FromJson(string data) {
        var json = (Hashtable)JSON.JsonDecode( data );
        
        var umVars = (ArrayList)json[UnlockMgr.JsonKey];
        UnlockMgr.Inst.FromJson( umVars );
        
        // The decoded number is expected as a double and is converted to the int mask.
        double json_masked = (double)json[CustomizationMgr.JsonKey];
        CustomizationMgr.Inst.FromMask( System.Convert.ToInt32(json_masked) );
    }
    
    void OnEnable() {
        cInst = this;
    }

    void OnResourcesReady()
    {
        // Keeps this object alive across level loads, so registries and the current track survive
        // moves between track and menu.
        GameObject.DontDestroyOnLoad( gameObject );
        GameObject.DontDestroyOnLoad( this );
        
        // In the editor the lists are rebuilt from the current publish data before the cached mod
        // data is matched against them.
        if (UnityEngine.Application.isEditor)
            ComputeGameData((LightCyclePublishData)ResourceMgr.Inst.publishData);
        if (cachedModData.Length == mods.Count)
        {
            for (int i = 0; i < cachedModData.Length; ++i) {
                mods[i].data = cachedModData[i];
            }
        } else {
            UnityEngine.Debug.LogWarning("Cached Mod Data Inconsistency");
        }
        
        // Registries are built here, so FindMod, FindTrack, LoadTrack and Attribs fail if used
        // before this runs.
        mAttribRegistry = new Dictionary<string, string>();
        
        mModRegistry = new Dictionary<string, Mod>(mods.Count);
        
        foreach (Mod mod in mods)
        {
            // Links each mod to the level resource that has the same id.
            mod.resource = ResourceMgr.Inst.Find<LevelResource>(mod.id);
            mModRegistry.Add(mod.id, mod);
        }
        
        mTrackRegistry = new Dictionary<string, Track>(TrackCount);
        
        foreach(Track track in ordinaryTracks) {
            mTrackRegistry.Add(track.id, track);
        }
        
        foreach(Track track in survivalTracks) {
            mTrackRegistry.Add(track.id, track);
        }
        
        foreach(Track track in arenaTracks) {
            mTrackRegistry.Add(track.id, track);
        }
    }

    // Takes publishData and combines it with other data to produce
    // a data structure we can keep and work with.
    // This should only be called when we're in the editor.
    public void ComputeGameData( LightCyclePublishData publishData)
    {
        // Rebuilds everything from scratch, so the mod indices stored on tracks refer to this new
        // order.
        mods.Clear();
        ordinaryTracks.Clear();
        survivalTracks.Clear();
        arenaTracks.Clear();
        
        localizationFileName = publishData.localizationDict;
    
        var modsToIndices = new Dictionary<UnityEngine.Object, int>(mods.Count);
        
        int nextIndex = 0;
        
        foreach (UnityEngine.Object mod in publishData.mods)
        {
            var m = new Mod();
            m.id = mod.name;
            // Maps each scene object to its position in mods; for example, the third published mod
            // gets index 2.
            modsToIndices[mod] = nextIndex;
            ++nextIndex;
            mods.Add(m);
        }
        
        var tracksByName = new Dictionary<string, Track>(
                publishData.tracks.Count 
                + publishData.survivalTracks.Count
                + publishData.arenaTracks.Count
        );
        
        foreach (var track in publishData.tracks)
        {
            var t = new Track();
            t.id = track.id;
            t.levelId = track.levelId;
            t.orderId = track.orderId;
            
            t.unlocks = new List<string>();
            
            t.rootScene = track.rootScene.name;
            
            t.survivalSibling = track.survivalSiblingOf;
            // An empty survivalSiblingOf means the track has no sibling.
            t.isSurvivalSibling = t.survivalSibling.Length > 0;
            
            t.isUnlocked = track.unlockedByDefault;

            // Every referenced scene must also appear in publishData.mods, or the lookup throws.
            t.bootstrapMods = track.mods.ConvertAll<int>( 
                                                         (UnityEngine.Object scene) => modsToIndices[scene] );
            
            ordinaryTracks.Add(t);
            
            tracksByName[t.id] = t;
        }

        foreach (var track in publishData.survivalTracks)
        {
            var t = new SurvivalTrack();
            t.id = track.id;
            t.levelId = track.levelId;
            t.orderId = track.orderId;
            
            t.unlocks = new List<string>();
            
            t.rootScene = track.rootScene.name;
            
            t.survivalSibling = track.survivalSiblingOf;
            t.isSurvivalSibling = t.survivalSibling.Length > 0;
            
            t.isUnlocked = track.unlockedByDefault;
            t.bootstrapMods = track.mods.ConvertAll<int>(
                                                        (scene) => modsToIndices[scene]
                                                        );
            t.lazyMods = track.lazyMods.ConvertAll<int>(
                                                       (scene) => modsToIndices[scene]
                                                       );
            
            // Appends each bootstrap index that lazyMods does not already contain.
            foreach (int i in t.bootstrapMods)
                if (!t.lazyMods.Contains(i)) t.lazyMods.Add(i);
            
            t.maximumConcurrent = track.maximumConcurrent;
            t.minimumConcurrent = track.minimumConcurrent;
            t.bufferingComplete = track.bufferingComplete;
            
            survivalTracks.Add(t);
            
            tracksByName[t.id] = t;
        }
        foreach (var track in publishData.arenaTracks)
        {
            var t = new ArenaTrack();
            t.id = track.id;
            t.levelId = track.levelId;
            t.orderId = track.orderId;

            t.unlocks = new List<string>();
            
            t.rootScene = track.rootScene.name;
            
            t.survivalSibling = track.survivalSiblingOf;
            t.isSurvivalSibling = t.survivalSibling.Length > 0;
            
            t.isUnlocked = track.unlockedByDefault;
            t.bootstrapMods = track.mods.ConvertAll<int>(
                (scene) => modsToIndices[scene]
            );

            t.lapCount = track.numLaps;
            
            arenaTracks.Add(t);
            tracksByName[t.id] = t;
        }
        
        // Runs after all three kinds are added, since a sibling may be any kind; for example,
        // survival track "S" with survivalSiblingOf "A" sets A.survivalSibling to "S".
        foreach (var track in AllTracks)
        {
            if( track.isSurvivalSibling) {
                tracksByName[track.survivalSibling].survivalSibling = track.id;
            }
        }
        
        // Builds unlock lists in reverse: a track with unlockedBy "A" is added to A's unlocks, so
        // the named track must exist.
        foreach (var track in publishData.tracks)
        {
            if( track.unlockedBy.Length > 0) {
                tracksByName[track.unlockedBy].unlocks.Add(track.id);
            }
        }
        
        foreach (var track in publishData.survivalTracks)
        {
            if( track.unlockedBy.Length > 0) {
                tracksByName[track.unlockedBy].unlocks.Add(track.id);
            }
        }

        foreach (var track in publishData.arenaTracks) {
            if( track.unlockedBy.Length > 0) {
                tracksByName[track.unlockedBy].unlocks.Add(track.id);
            }
        }
    }
}
