/*
 * Cubic Bezier between two node transforms, leaving the first along its forward and arriving at
 * the second along its forward.
 */
using UnityEngine;

public struct Bezier
{
    const int LengthSteps = 16;

    Vector3 mP0, mP1, mP2, mP3;

    public static void CreateFromNodes(Transform a, Transform b, out Bezier curve)
    {
        Vector3 pa = a.position;
        Vector3 pb = b.position;
        float third = Vector3.Distance(pa, pb) / 3f;
        curve.mP0 = pa;
        curve.mP1 = pa + third * a.forward;
        curve.mP2 = pb - third * b.forward;
        curve.mP3 = pb;
    }

    public Vector3 PositionAt(float t)
    {
        float s = 1f - t;
        return (s * s * s) * mP0 + (3f * s * s * t) * mP1 + (3f * s * t * t) * mP2 + (t * t * t) * mP3;
    }

    public Vector3 DerivAt(float t)
    {
        float s = 1f - t;
        return (3f * s * s) * (mP1 - mP0) + (6f * s * t) * (mP2 - mP1) + (3f * t * t) * (mP3 - mP2);
    }

    // Arc length from 0 to t by Simpson's rule on the speed.
    public float LengthTo(float t)
    {
        float h = t / LengthSteps;
        float sum = DerivAt(0f).magnitude + DerivAt(t).magnitude;
        for (int i = 1; i < LengthSteps; ++i)
            sum += (i % 2 == 1 ? 4f : 2f) * DerivAt(i * h).magnitude;
        return sum * h / 3f;
    }

    public Vector3 ConvexHullMin { get { return Vector3.Min(Vector3.Min(mP0, mP1), Vector3.Min(mP2, mP3)); } }
    public Vector3 ConvexHullMax { get { return Vector3.Max(Vector3.Max(mP0, mP1), Vector3.Max(mP2, mP3)); } }
}
