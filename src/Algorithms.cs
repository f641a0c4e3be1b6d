using System;
using UnityEngine;

/// <summary>
/// Deterministic hashes for shape placement and biome choice, and octave Perlin noise maps.
/// Hash values are hex digits of a Hash128 over the arguments, two digits (0 to 255) a value.
/// </summary>
public static class Algorithms
{
    /// <summary>
    /// Returns the t, c and s values (each 0 to 255) for one cell of a quadrant.
    /// </summary>
    public static int[] spookyHashV2(int i, int j, int quadX, int quadZ, string seed)
    {
        return hexValues(hashOf(seed, quadX, quadZ, i, j), 3, 2);
    }

    /// <summary>
    /// One value (0 to 255) for each of the red, green and blue biomes of a tile.
    /// </summary>
    public static int[] spookyHashV2Biome(int quadX, int quadZ, string seed)
    {
        return hexValues(hashOf(seed, quadX, quadZ), 3, 2);
    }

    /// <summary>
    /// valuesPerBiome values of numberSize hex digits each, so 0 to 16^numberSize - 1; each value
    /// hashes its own index too.
    /// </summary>
    public static int[] biomeHash(int quadX, int quadZ, int valuesPerBiome, int biome, int numberSize, string seed)
    {
        int[] values = new int[valuesPerBiome];
        for (int v = 0; v < valuesPerBiome; v++)
        {
            values[v] = hexValues(hashOf(seed, quadX, quadZ, biome, v), 1, numberSize)[0];
        }
        return values;
    }

    /// <summary>
    /// Hex digits of a Hash128 over the seed, then each value in order.
    /// </summary>
    private static string hashOf(string seed, params int[] values)
    {
        Hash128 hash = new Hash128();
        hash.Append(seed);
        foreach (int value in values)
        {
            hash.Append(value);
        }
        return hash.ToString();
    }

    private static int[] hexValues(string hex, int count, int digits)
    {
        int[] values = new int[count];
        for (int n = 0; n < count; n++)
        {
            values[n] = Convert.ToInt32(hex.Substring(n * digits, digits), 16);
        }
        return values;
    }

    /// <summary>
    /// Sums octaves of Perlin noise, each at lacunarity times the previous frequency and
    /// persistance times its amplitude, with octave offsets drawn from System.Random(seed) plus
    /// offset, then scales the map to 0..1 by its own lowest and highest values. Uses only Mathf
    /// and Vector2, so it can run off the main thread.
    /// </summary>
    public static float[,] sebPerlinNoiseMap(int width, int height, int seed, float scale, int octaves, float persistance, float lacunarity, Vector2 offset)
    {
        float[,] noiseMap = new float[width, height];
        System.Random prng = new System.Random(seed);
        Vector2[] octaveOffsets = new Vector2[octaves];
        for (int o = 0; o < octaves; o++)
        {
            octaveOffsets[o] = new Vector2(prng.Next(-100000, 100000) + offset.x, prng.Next(-100000, 100000) + offset.y);
        }
        float maxNoise = float.MinValue, minNoise = float.MaxValue;
        float halfWidth = width / 2f;
        float halfHeight = height / 2f;
        for (int z = 0; z < height; z++)
        {
            for (int x = 0; x < width; x++)
            {
                float amplitude = 1;
                float frequency = 1;
                float noiseHeight = 0;
                for (int o = 0; o < octaves; o++)
                {
                    float sampleX = (x - halfWidth + octaveOffsets[o].x) / scale * frequency;
                    float sampleZ = (z - halfHeight + octaveOffsets[o].y) / scale * frequency;
                    // 0 to 1 — -1 to 1
                    noiseHeight += (Mathf.PerlinNoise(sampleX, sampleZ) * 2 - 1) * amplitude;
                    amplitude *= persistance;
                    frequency *= lacunarity;
                }
                maxNoise = Math.Max(maxNoise, noiseHeight);
                minNoise = Math.Min(minNoise, noiseHeight);
                noiseMap[x, z] = noiseHeight;
            }
        }
        for (int z = 0; z < height; z++)
        {
            for (int x = 0; x < width; x++)
            {
                noiseMap[x, z] = (maxNoise > minNoise) ? (noiseMap[x, z] - minNoise) / (maxNoise - minNoise) : 0.5f;
            }
        }
        return noiseMap;
    }
}
