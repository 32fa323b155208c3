/*
 * Places one piece of track in a voxel grid and reports the player's movement through it. Data
 * describes the piece's voxel size and where it is entered and left, and Bounds builds a VoxelAABB
 * from it once and caches it. Start takes an index from TrackWorld and attaches the bounds to the
 * previous piece's. It then moves the transform there, adds a trigger covering the bounds, and
 * tells TrackWorld the piece has started. Trigger callbacks forward player entry and neighbourhood
 * exit to TrackWorld.
 */
using UnityEngine;

[RequireComponent(typeof(FlowField))]
public class TrackMod : MonoBehaviour
{
    public enum Type { Arena, Urban, OffGrid }

    [System.Serializable]
    public class Data
    {
        public string id;
        public Type type;
        public int voxelSizeX = 1, voxelSizeY = 1, voxelSizeZ = 1;
        public VoxelAABB.Side enterSide = VoxelAABB.Side.South;
        public int enterPosition;
        public int enterHeight;
        public VoxelAABB.Side exitSide;
        public int exitPosition;
        public int exitHeight;

        /// <summary>
        /// Copies every field, so edits to the copy leave the original unchanged.
        /// </summary>
        public Data Clone()
        {
            Data copy = new Data();
            copy.id = id;
            copy.type = type;
            copy.voxelSizeX = voxelSizeX;
            copy.voxelSizeY = voxelSizeY;
            copy.voxelSizeZ = voxelSizeZ;
            copy.enterSide = enterSide;
            copy.enterPosition = enterPosition;
            copy.enterHeight = enterHeight;
            copy.exitSide = exitSide;
            copy.exitPosition = exitPosition;
            copy.exitHeight = exitHeight;
            return copy;
        }

        public VoxelAABB LocalBounds
        {
            get
            {
                VoxelAABB ret = new VoxelAABB(voxelSizeX, voxelSizeY, voxelSizeZ);
                ret.SetEnterLocation(enterSide, enterPosition, enterHeight);
                ret.SetExitLocation(exitSide, exitPosition, exitHeight);
                return ret;
            }
        }
    }

    public Data data;
    public Transform panOverStartLocation;
    public Transform panOverEndLocation;
    public Transform playerStartLocation;
    private VoxelAABB mBounds;
    private Transform mRoot;
    private BoxCollider mTrigger;
    private int mIndex;

    public VoxelAABB Bounds
    {
        get
        {
            // Built on first use and then reused, so later edits to data reach it only through
            // OnDrawGizmos.
            if (mBounds == null) mBounds = data.LocalBounds;
            return mBounds;
        }
    }

    public int Index { get { return mIndex; } }
    /// <summary>
    /// With no TrackWorld, every piece counts as holding the player.
    /// </summary>
    public bool ContainsPlayer { get { return TrackWorld.Inst == null || TrackWorld.Inst.CurrentMod == this; } }
    public LevelResource FindResource { get { return Game.Inst.FindMod(data.id).resource; } }

    /// <summary>
    /// The integer part is the piece index and the fraction the local progress: index 3 with localU
    /// 0.4 gives 3.4.
    /// </summary>
    public float PolePosition(float localU) { return mIndex + localU; }

    public void OnEnter() { gameObject.BroadcastMessage("OnPlayerEnterMod", SendMessageOptions.DontRequireReceiver); }
    public void OnExit() { gameObject.BroadcastMessage("OnPlayerExitMod", SendMessageOptions.DontRequireReceiver); }

    void OnTriggerEnter(Collider c)
    {
        // Only a collider named "PlayerCycle" entering a piece that is not already current counts.
        // TrackWorld decides whether the entry is accepted before OnPlayerEnterMod is broadcast.
        if (!ContainsPlayer && c.name == "PlayerCycle")
        {
            if (TrackWorld.Inst.OnEnterMod(this))
                OnEnter();
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (TrackWorld.Inst && c.name == "PlayerNeighborhood")
        {
            TrackWorld.Inst.OnNeighborhoodExit(this);
        }
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            // In edit mode the cached bounds are refreshed from data on every draw, so inspector
            // changes show at once.
            Bounds.size.x = data.voxelSizeX;
            Bounds.size.y = data.voxelSizeY;
            Bounds.size.z = data.voxelSizeZ;
            Bounds.SetEnterLocation(data.enterSide, data.enterPosition, data.enterHeight);
            Bounds.SetExitLocation(data.exitSide, data.exitPosition, data.exitHeight);
            Bounds.DrawGizmos();
        }
    }

    void Start()
    {
        tag = "TrackMod";
        if (TrackWorld.Inst)
        {
            mIndex = TrackWorld.Inst.NextModIndex;
            // Index 0 is the first piece and sits at the origin; each later piece chains onto the
            // current tail piece.
            if (mIndex > 0)
                Bounds.AttachTo(TrackWorld.Inst.TailMod.Bounds);
            else
                Bounds.localToWorld = VoxelAABB.Matrix.Identity;
            gameObject.name = "TrackMod" + mIndex;
        }
        else
        {
            Bounds.localToWorld = VoxelAABB.Matrix.Identity;
        }
        mRoot = transform;
        // The Bounds calls above have already set mBounds, so it can be read directly here.
        mRoot.position = mBounds.TransformPosition;
        mRoot.rotation = mBounds.TransformRotation;
        mTrigger = gameObject.AddComponent<BoxCollider>();
        mTrigger.isTrigger = true;
        // The box runs from the local origin to the full size: a size of (10, 4, 20) m gives a
        // centre of (5, 2, 10) and the same half-size.
        Vector3 sz = 0.5f * mBounds.size.InMeters;
        mTrigger.center = sz;
        mTrigger.extents = sz;
        if (TrackWorld.Inst)
            TrackWorld.Inst.OnModStart(this);
    }
}
