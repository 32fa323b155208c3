/*
 * A logistic curve rescaled to run from 0 at x = 0 to 1 at x = 1, clamped flat outside.
 */
using UnityEngine;

public class Gauss
{
    const float Steepness = 10f;

    static float Logistic(float x)
    {
        return 1f / (1f + Mathf.Exp(-Steepness * (x - 0.5f)));
    }

    public static float NormalizedLogisticCurve(float x)
    {
        float lo = Logistic(0f);
        return (Logistic(Mathf.Clamp01(x)) - lo) / (Logistic(1f) - lo);
    }
}
