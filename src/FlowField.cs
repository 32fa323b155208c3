/*
 * The track's flow on one mod: a uniformly sampled spline through the mod's nodes, kept in the
 * mod's local space (the mod is moved into place after it may have been built). Sample gives the
 * track direction at a world point and its UV (u along the mod, v across the track).
 */
using UnityEngine;

public class FlowField : MonoBehaviour
{
    public Transform[] nodes;
    public int numSamples = 32;
    public float width = 20f;

    // How far in meters before the first node or past the last one a point still samples the field.
    const float EndMargin = 5f;

    private Vector3[] mPositions;
    private Vector3[] mDirections;

    void Start()
    {
        if (mPositions == null) Build();
    }

    void Build()
    {
        Transform root = transform;
        if (nodes.Length < 2)
        {
            mPositions = new Vector3[0];
            mDirections = mPositions;
            return;
        }
        var spline = new UniformlySampledSpline();
        spline.SampleBezierNodes(numSamples, nodes);
        int n = spline.samples.Length;
        mPositions = new Vector3[n];
        mDirections = new Vector3[n];
        for (int i = 0; i < n; ++i)
        {
            mPositions[i] = root.InverseTransformPoint(spline.samples[i].position);
            mDirections[i] = root.InverseTransformDirection(spline.samples[i].direction);
        }
    }

    public bool Sample(Vector3 worldPoint, out Vector3 direction, out UV param)
    {
        if (mPositions == null) Build();
        direction = Vector3.zero;
        param = new UV();
        int last = mPositions.Length - 1;
        if (last < 1) return false;

        Transform root = transform;
        Vector3 p = root.InverseTransformPoint(worldPoint);

        // nearest point on the polyline of samples
        int best = 0;
        float bestT = 0f;
        float bestDist = float.MaxValue;
        for (int i = 0; i < last; ++i)
        {
            Vector3 a = mPositions[i];
            Vector3 ab = mPositions[i + 1] - a;
            float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
            float dist = (a + t * ab - p).sqrMagnitude;
            if (dist < bestDist)
            {
                best = i;
                bestT = t;
                bestDist = dist;
            }
        }

        // off the ends: a point just short of or past an end samples that end
        Vector3 start = mPositions[best];
        Vector3 seg = mPositions[best + 1] - start;
        float rawT = Vector3.Dot(p - start, seg) / seg.sqrMagnitude;
        float endMargin = EndMargin / seg.magnitude;
        if ((best == 0 && rawT < -endMargin) || (best == last - 1 && rawT > 1f + endMargin)) return false;

        // off the sides
        Vector3 dir = root.TransformDirection(Vector3.Lerp(mDirections[best], mDirections[best + 1], bestT)).normalized;
        Vector3 offset = worldPoint - root.TransformPoint(start + bestT * seg);
        float lateral = Vector3.Dot(offset, Vector3.Cross(Vector3.up, dir).normalized);
        if (Mathf.Abs(lateral) > 0.5f * width) return false;

        direction = dir;
        param.u = (best + bestT) / last;
        param.v = 0.5f + lateral / width;
        return true;
    }
}
