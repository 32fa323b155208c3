/*
 * Seeded 1-D gradient (Perlin) noise in -1..1; the seed is a serialized field.
 */
using UnityEngine;

[System.Serializable]
public class Noise
{
    public int seed;

    public void RandomizeSeed()
    {
        seed = Random.Range(1, int.MaxValue);
    }

    float Gradient(int i)
    {
        uint h = (uint)i * 0x27d4eb2du ^ (uint)seed * 0x165667b1u;
        h ^= h >> 15;
        h *= 0x85ebca6bu;
        h ^= h >> 13;
        return (h & 0xffff) / 32767.5f - 1f;
    }

    public float Perlin(float x)
    {
        int i = Mathf.FloorToInt(x);
        float f = x - i;
        float s = f * f * f * (f * (f * 6f - 15f) + 10f);
        // 1-D gradient noise peaks at 0.5, so double it to fill -1..1.
        return 2f * Mathf.Lerp(Gradient(i) * f, Gradient(i + 1) * (f - 1f), s);
    }
}
