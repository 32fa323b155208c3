/*
 * Frame-rate independent easing: a rate is the share of the remaining distance closed in one
 * second, so one step of dt seconds closes 1 - (1 - rate)^dt of it.
 */
using UnityEngine;

public class Ease
{
    public static float AdjustRate(float rate, float dt)
    {
        return 1f - Mathf.Pow(1f - rate, dt);
    }

    public static float AdjustRateFixed(float rate)
    {
        return AdjustRate(rate, Time.fixedDeltaTime);
    }

    // A step too small to move cur would leave it a few float steps short: it takes the target.
    public static float Towards(float cur, float target, float rate, float dt)
    {
        float step = AdjustRate(rate, dt) * (target - cur);
        return step != 0f && cur + step == cur ? target : cur + step;
    }

    public static float Towards(float cur, float target, float rate)
    {
        return Towards(cur, target, rate, Time.deltaTime);
    }

    public static Vector3 Towards(Vector3 cur, Vector3 target, float rate)
    {
        return Vector3.Lerp(cur, target, AdjustRate(rate, Time.deltaTime));
    }

    public static Quaternion Towards(Quaternion cur, Quaternion target, float rate)
    {
        return Quaternion.Slerp(cur, target, AdjustRate(rate, Time.deltaTime));
    }

    public static Color Towards(Color cur, Color target, float rate)
    {
        return Color.Lerp(cur, target, AdjustRate(rate, Time.deltaTime));
    }
}
