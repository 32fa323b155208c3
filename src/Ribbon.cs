/*
 * Draws a trail behind a chassis and lays trigger boxes along it. Positions are kept in a ring
 * buffer of breadcrumbs whose newest entry is at mFirstBreadcrumb. FixedUpdate writes a new
 * breadcrumb from the chassis's end roots whenever the chassis has moved farther than
 * metersBetweenBreadcrumbs from the last waypoint. LateUpdate rebuilds two meshes from the roots
 * plus the buffer, newest to oldest. OnPoseReady builds the meshes, buffer and boxes, and must run
 * before FixedUpdate, which uses the chassis without a check.
 */
using UnityEngine;

public class Ribbon : MonoBehaviour
{
    [System.Serializable]
    public class Transforms
    {
        public Transform top, topStart, topEnd;
        public Transform bottom, bottomStart, bottomEnd;
    }

    private struct Breadcrumb
    {
        public Breadcrumb(Vector3 pt, Vector3 pb, Vector3 d)
        {
            positionTop = pt;
            positionBottom = pb;
            directionRight = d;
            boxRoot = null;
            boxCollider = null;
        }

        /// <summary>
        /// Places this breadcrumb's box midway between it and next, the breadcrumb that was newest
        /// before it. shortUp is normal to the ribbon surface, so the box faces along it. The x
        /// size is the mean of the bottom and top edge lengths, e.g. 0.2 m and 0.3 m give 0.25 m.
        /// </summary>
        public void ComputeBoxPosition(ref Breadcrumb next)
        {
            boxRoot.position = 0.25f * (positionTop + positionBottom + next.positionTop + next.positionBottom);
            Vector3 longUp = next.positionBottom - positionBottom;
            Vector3 shortUp = Vector3.Cross(longUp, positionTop - positionBottom);
            boxRoot.rotation = Quaternion.LookRotation(shortUp, Vector3.Cross(longUp, shortUp));
            Vector3 size = boxCollider.size;
            size.x = 0.5f * (longUp.magnitude + (next.positionTop - positionTop).magnitude);
            boxCollider.size = size;
        }

        public Vector3 positionTop;
        public Vector3 positionBottom;		// breadcrumb point="track touching" positions
        /// <summary>
        /// Set to thickness times the chassis right vector at the moment the breadcrumb was laid;
        /// LateUpdate uses it to widen the top strip.
        /// </summary>
        public Vector3 directionRight;		// direction between the two above points
        /// <summary>
        /// Only the newest breadcrumbs hold a box; FixedUpdate hands the box from the oldest boxed
        /// slot to the new newest one.
        /// </summary>
        public Transform boxRoot;
        public BoxCollider boxCollider;
    }

    public Material ribbonMaterial;
    public PhysicMaterial breadcrumbMaterial;
    public Transforms roots;
    public int meshResolution = 20;
    public float metersBetweenBreadcrumbs = 0.2f;
    public int tailBreadcrumbIgnoreCount = 5;
    public float thickness = 0.025f;

    private int mFirstBreadcrumb;
    private Transform mChasis;
    private Transform mRibbonRoot;
    private Vector3 mCurrWaypoint;
    private Mesh mMesh;
    private Vector3[] mVerts;
    private Vector2[] mUV;
    private int[] mFaces;
    private Mesh mTop;
    private MeshRenderer mMeshRenderer;
    private int mBreadcrumbCount;
    private Breadcrumb[] mBreadcrumbs;

    public Transform Chasis { get { return mChasis; } }

    /// <summary>
    /// Shifting the waypoint and every breadcrumb point by the same u keeps the distance check and
    /// the mesh working from consistent positions.
    /// </summary>
    public void OffsetWaypoints(Vector3 u)
    {
        mCurrWaypoint += u;
        for (int i = 0; i < mBreadcrumbCount; ++i)
        {
            mBreadcrumbs[i].positionTop += u;
            mBreadcrumbs[i].positionBottom += u;
        }
    }

    public void IgnoreCollisionsWith(Collider c)
    {
        if (breadcrumbMaterial == null || c == null) return;
        // Walks the same newest slots that can carry a box, starting at mFirstBreadcrumb; the null
        // check skips slots whose box has been handed on.
        for (int i = 0; i < mBreadcrumbs.Length - 1 - tailBreadcrumbIgnoreCount; ++i)
        {
            if (mBreadcrumbs[(i + mFirstBreadcrumb) % mBreadcrumbCount].boxCollider == null) continue;
            Physics.IgnoreCollision(c, mBreadcrumbs[(i + mFirstBreadcrumb) % mBreadcrumbCount].boxCollider);
        }
    }

    /// <summary>
    /// Parenting the six roots to the chassis makes their world positions, read every frame, follow
    /// it.
    /// </summary>
    public void RerootChasis(Transform chasis)
    {
        mChasis = chasis;
        roots.top.parent = mChasis;
        roots.bottom.parent = mChasis;
        roots.bottomStart.parent = mChasis;
        roots.topStart.parent = mChasis;
        roots.topEnd.parent = mChasis;
        roots.bottomEnd.parent = mChasis;
    }

    void OnPoseReady(Transform pose)
    {
        RerootChasis(pose.Find(CycleFX.ChasisName));
        mCurrWaypoint = mChasis.position;

        mRibbonRoot = new GameObject("Ribbon").transform;
        mMesh = new Mesh();
        mRibbonRoot.gameObject.AddComponent<MeshFilter>().mesh = mMesh;
        mMeshRenderer = mRibbonRoot.gameObject.AddComponent<MeshRenderer>();
        mMeshRenderer.material = ribbonMaterial;
        GameObject top = new GameObject("RibbonTop");
        top.transform.parent = mRibbonRoot;
        mTop = new Mesh();
        top.AddComponent<MeshFilter>().mesh = mTop;
        top.AddComponent<MeshRenderer>().material = ribbonMaterial;

        // Vertex 2i is the bottom and 2i+1 the top of column i; with meshResolution 20 that gives
        // 40 vertices and 38 triangles (114 indices).
        mVerts = new Vector3[2 * meshResolution];
        mUV = new Vector2[2 * meshResolution];
        mFaces = new int[6 * (meshResolution - 1)];
        for (int i = 0; i < meshResolution; ++i)
        {
            // u runs from 0 to 1 along the strip; v is 0 at the bottom and 1 at the top.
            mUV[i + i] = new Vector2((float)i / (meshResolution - 1), 0);
            mUV[i + i + 1] = new Vector2((float)i / (meshResolution - 1), 1);
        }
        for (int i = 0; i < meshResolution - 1; ++i)
        {
            // Each segment joins column i to i+1 with two triangles, (2i, 2i+1, 2i+2) and (2i+2,
            // 2i+1, 2i+3).
            mFaces[6 * i] = i + i;
            mFaces[6 * i + 1] = mFaces[6 * i + 4] = i + i + 1;
            mFaces[6 * i + 2] = mFaces[6 * i + 3] = i + i + 2;
            mFaces[6 * i + 5] = i + i + 3;
        }
        // Both meshes share UVs and triangles; only their vertices differ, set in LateUpdate.
        mMesh.vertices = mTop.vertices = mVerts;
        mMesh.uv = mTop.uv = mUV;
        mMesh.triangles = mTop.triangles = mFaces;

        // Columns 0 and 1 come from the roots, so the remaining meshResolution - 2 columns hold
        // one breadcrumb each.
        mBreadcrumbCount = meshResolution - 2;
        mBreadcrumbs = new Breadcrumb[mBreadcrumbCount];
        for (int i = 0; i < mBreadcrumbCount; ++i)
        {
            mBreadcrumbs[i] = new Breadcrumb(roots.topEnd.position, roots.bottomEnd.position, thickness * mChasis.right);
            // Only the newest mBreadcrumbCount - 1 - tailBreadcrumbIgnoreCount slots get a box.
            // With 18 slots and 5 ignored, that is slots 0 to 11 while mFirstBreadcrumb is 0.
            if (breadcrumbMaterial && i < mBreadcrumbCount - 1 - tailBreadcrumbIgnoreCount)
            {
                GameObject box = new GameObject("Breadcrumb");
                box.tag = "Ribbon";
                box.transform.parent = mRibbonRoot;
                box.transform.position = roots.bottomEnd.position;
                mBreadcrumbs[i].boxRoot = box.transform;
                mBreadcrumbs[i].boxCollider = box.AddComponent<BoxCollider>();
                mBreadcrumbs[i].boxCollider.isTrigger = true;
                mBreadcrumbs[i].boxCollider.material = breadcrumbMaterial;
                mBreadcrumbs[i].boxCollider.size = new Vector3(metersBetweenBreadcrumbs, (roots.topEnd.position - roots.bottomEnd.position).magnitude, 0.5f);
            }
        }

        // Notifies other components on this object that the ribbon has been built.
        SendMessage("OnRibbonReady", SendMessageOptions.DontRequireReceiver);
    }

    void FixedUpdate()
    {
        Vector3 d = mChasis.position - mCurrWaypoint;
        if (d.sqrMagnitude > metersBetweenBreadcrumbs * metersBetweenBreadcrumbs)
        {
            // Moves the waypoint onto the current chassis position.
            mCurrWaypoint += d;

            int prevFirstBreadcrumb = mFirstBreadcrumb;
            // Steps back one slot with wraparound, e.g. 0 becomes 17 for 18 slots, so the oldest
            // breadcrumb is overwritten.
            --mFirstBreadcrumb;
            if (mFirstBreadcrumb < 0) mFirstBreadcrumb += mBreadcrumbCount;
            // tail is the oldest slot that still holds a box: with first at 17 and 5 ignored it is
            // 11. Its box moves to the new newest slot, so boxes stay on the newest breadcrumbs.
            int tail = mFirstBreadcrumb - 1 - tailBreadcrumbIgnoreCount;
            if (tail < 0) tail += mBreadcrumbCount;

            mBreadcrumbs[mFirstBreadcrumb].positionBottom = roots.bottomEnd.position;
            mBreadcrumbs[mFirstBreadcrumb].positionTop = roots.topEnd.position;
            mBreadcrumbs[mFirstBreadcrumb].directionRight = thickness * mChasis.right;

            if (breadcrumbMaterial)
            {
                mBreadcrumbs[mFirstBreadcrumb].boxCollider = mBreadcrumbs[tail].boxCollider;
                mBreadcrumbs[mFirstBreadcrumb].boxRoot = mBreadcrumbs[tail].boxRoot;
                mBreadcrumbs[tail].boxCollider = null;
                mBreadcrumbs[tail].boxRoot = null;
                // Spans the box from the new breadcrumb back to the one that was newest before
                // this step.
                mBreadcrumbs[mFirstBreadcrumb].ComputeBoxPosition(ref mBreadcrumbs[prevFirstBreadcrumb]);
            }
        }
    }

    void LateUpdate()
    {
        if (mChasis)
        {
            mVerts[0] = roots.bottomStart.position;
            mVerts[1] = roots.topStart.position;
            mVerts[2] = roots.bottom.position;
            mVerts[3] = roots.top.position;
            for (int i = 2; i < meshResolution; ++i)
            {
                // j walks from the newest breadcrumb (i = 2) to the oldest.
                int j = (i - 2 + mFirstBreadcrumb) % mBreadcrumbCount;
                mVerts[i + i] = mBreadcrumbs[j].positionBottom;
                mVerts[i + i + 1] = mBreadcrumbs[j].positionTop;
            }
            mMesh.vertices = mVerts;
            mMesh.RecalculateBounds();

            // This second pass reuses mVerts for the top strip, pushing each top point right and
            // left by directionRight. The strip is 2 * thickness wide, 0.05 m at 0.025. mVerts[0]
            // reads mVerts[1] before that slot is overwritten, so this order matters.
            mVerts[0] = mVerts[1] + mBreadcrumbs[mFirstBreadcrumb].directionRight;
            mVerts[1] = mVerts[1] - mBreadcrumbs[mFirstBreadcrumb].directionRight;
            mVerts[2] = mVerts[3] + mBreadcrumbs[mFirstBreadcrumb].directionRight;
            mVerts[3] = mVerts[3] - mBreadcrumbs[mFirstBreadcrumb].directionRight;
            for (int i = 2; i < meshResolution; ++i)
            {
                int j = (i - 2 + mFirstBreadcrumb) % mBreadcrumbCount;
                mVerts[i + i] = mVerts[i + i + 1] + mBreadcrumbs[j].directionRight;
                mVerts[i + i + 1] = mVerts[i + i + 1] - mBreadcrumbs[j].directionRight;
            }
            mTop.vertices = mVerts;
            mTop.RecalculateBounds();
        }
    }

    void OnDisable()
    {
        // Destroying the ribbon root also removes the breadcrumb boxes parented under it.
        if (mRibbonRoot)
        {
            GameObject.Destroy(mMesh);
            GameObject.Destroy(mTop);
            GameObject.Destroy(mRibbonRoot.gameObject);
        }
    }
}
