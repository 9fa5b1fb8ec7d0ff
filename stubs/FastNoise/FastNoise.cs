// Stand-in for FastNoise (third-party, not served by any registry): seeded 2D simplex noise summed as fractal
// Brownian motion, the one kind that CloudManager sets up; values in about [-1, 1].
public class FastNoise
{
    public enum Interp { Hermite }
    public enum NoiseType { SimplexFractal }
    public enum FractalType { FBM }

    const float F2 = 0.36602540378f; // (sqrt(3) - 1) / 2
    const float G2 = 0.21132486540f; // (3 - sqrt(3)) / 6
    static readonly float[] GradX = { 1, -1, 1, -1, 1, -1, 0, 0 };
    static readonly float[] GradY = { 1, 1, -1, -1, 0, 0, 1, -1 };

    readonly int _seed;
    float _frequency = 0.01f;
    int _octaves = 3;

    public FastNoise(int seed)
    {
        _seed = seed;
    }

    public void SetFrequency(float frequency)
    {
        _frequency = frequency;
    }

    // Simplex noise does not interpolate, and simplex fractal FBM is the only noise here: accepted as set.
    public void SetInterp(Interp interp)
    {
    }

    /// <summary>
    /// This stub ignores the value and always gives simplex fractal FBM, while the real FastNoise
    /// gives the noise type set.
    /// </summary>
    public void SetNoiseType(NoiseType noiseType)
    {
    }

    public void SetFractalType(FractalType fractalType)
    {
    }

    public void SetFractalOctaves(int octaves)
    {
        _octaves = octaves;
    }

    /// <summary>
    /// Gain 0.5 and lacunarity 2 are fixed, and the hash differs from the real library's, so a seed
    /// gives other values.
    /// </summary>
    public float GetNoise(float x, float y)
    {
        x *= _frequency;
        y *= _frequency;
        float sum = 0, amp = 1, total = 0;
        for (var octave = 0; octave < _octaves; octave++)
        {
            sum += Simplex(_seed + octave, x, y) * amp;
            total += amp;
            amp *= 0.5f;
            x *= 2;
            y *= 2;
        }
        return sum / total;
    }

    static float Simplex(int seed, float x, float y)
    {
        var s = (x + y) * F2;
        var i = Floor(x + s);
        var j = Floor(y + s);
        var t = (i + j) * G2;
        var x0 = x - (i - t);
        var y0 = y - (j - t);
        int i1 = x0 > y0 ? 1 : 0, j1 = 1 - i1;
        return 70 * (Corner(seed, i, j, x0, y0)
            + Corner(seed, i + i1, j + j1, x0 - i1 + G2, y0 - j1 + G2)
            + Corner(seed, i + 1, j + 1, x0 - 1 + 2 * G2, y0 - 1 + 2 * G2));
    }

    static float Corner(int seed, int i, int j, float x, float y)
    {
        var t = 0.5f - x * x - y * y;
        if (t <= 0)
        {
            return 0;
        }
        var g = Hash(seed, i, j) & 7;
        t *= t;
        return t * t * (GradX[g] * x + GradY[g] * y);
    }

    static int Hash(int seed, int i, int j)
    {
        unchecked
        {
            var h = (uint)seed * 0x27d4eb2du ^ (uint)i * 0x165667b1u ^ (uint)j * 0x9e3779b1u;
            h ^= h >> 15;
            h *= 0x85ebca6bu;
            h ^= h >> 13;
            return (int)(h >> 8);
        }
    }

    static int Floor(float f)
    {
        return (int)System.Math.Floor(f);
    }
}
