/*
 * Tests that the world-generation helpers stay in their ranges and give the same results for the
 * same seed; every test starts from a fresh scene through EngineHost.NewScene.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Algorithms' hashes and noise, and the world's seeds and biomes.
/// </summary>
public class WorldRuleTests
{
    [Fact]
    public void Algorithms_hashes_stay_within_their_callers_limits_and_repeat()
    {
        EngineHost.NewScene();
        const string seed = "cool beans";
        // Quadrant.generateShapes spawns only where t <= 30, c <= 30 and s <= 21: each must fall on both sides.
        int[] limits = { 30, 30, 21 };
        // Per value index, counts of hashes at or under its limit and over it, for the 65 by 65
        // grid of 4225 inputs.
        int[] within = new int[3], beyond = new int[3];
        for (int i = 0; i < 65; i++)
        {
            for (int j = 0; j < 65; j++)
            {
                int[] values = Algorithms.spookyHashV2(i, j, 3, -2, seed);
                // Hashing the same inputs again must give an equal array.
                Assert.Equal(values, Algorithms.spookyHashV2(i, j, 3, -2, seed));
                for (int v = 0; v < 3; v++)
                {
                    Assert.InRange(values[v], 0, 255);
                    if (values[v] <= limits[v]) within[v]++; else beyond[v]++;
                }
            }
        }
        // All six counts must be positive, so each limit is crossed in both directions.
        Assert.All(within.Concat(beyond), count => Assert.True(count > 0));
        Assert.NotEqual(Algorithms.spookyHashV2(0, 0, 3, -2, seed), Algorithms.spookyHashV2(0, 0, 3, -2, "other seed"));

        // The biome grids start their lowest value at 256 (16^numberSize) or 257: every value must beat it.
        for (int q = -10; q <= 10; q++)
        {
            int[] test = Algorithms.spookyHashV2Biome(q, -q, "some biome seed");
            Assert.Equal(3, test.Length);
            Assert.All(test, value => Assert.InRange(value, 0, 255));
            Assert.Equal(test, Algorithms.spookyHashV2Biome(q, -q, "some biome seed"));
            for (int numberSize = 2; numberSize <= 3; numberSize++)
            {
                // q & 3 cycles through 0 to 3 for negative q too: for q = -10 it gives 2.
                int[] starry = Algorithms.biomeHash(q, -q, 2, q & 3, numberSize, seed);
                Assert.Equal(2, starry.Length);
                // The upper bound is 255 for numberSize 2 and 4095 for numberSize 3.
                Assert.All(starry, value => Assert.InRange(value, 0, (int)Math.Pow(16, numberSize) - 1));
                Assert.Equal(starry, Algorithms.biomeHash(q, -q, 2, q & 3, numberSize, seed));
            }
        }
    }

    [Fact]
    public void Noise_map_spans_0_to_1_and_repeats_for_its_seed()
    {
        EngineHost.NewScene();
        // A local function, so the two seeds run with identical size, scale, octave and offset
        // arguments.
        float[,] map(int seed) => Algorithms.sebPerlinNoiseMap(65, 65, seed, 25f, 5, 0.28f, 2.34f, new Vector2(65, 65));
        float[,] noise = map(1234);
        float[] values = noise.Cast<float>().ToArray();

        // The minimum must be exactly 0 and the maximum exactly 1.
        Assert.Equal(0f, values.Min());
        Assert.Equal(1f, values.Max());
        Assert.Equal(values, map(1234).Cast<float>());
        Assert.NotEqual(values, map(4321).Cast<float>());
    }

    /// <summary>
    /// Two worlds from the same birth seed; the second asks for the biomes in the reverse order.
    /// The cells lie beyond the biomes the start computes, so each world fills its cache itself.
    /// </summary>
    [Fact]
    public void World_seeds_and_biomes_repeat_for_one_birth_seed()
    {
        (WorldGenerator, string[], Biome[]) startWorld(bool reverse)
        {
            EngineHost.NewScene();
            // The dictionary is static, so without clearing it the second world would read the
            // first world's entries instead of computing its own.
            WorldGenerator.biomeConfigDictionary.Clear();
            Scenes.world();
            // One engine frame runs before World is looked up.
            Play.console(() => EngineHost.RunFrame());
            WorldGenerator generator = GameObject.Find("World").GetComponent<WorldGenerator>();
            // A 15 by 15 grid spaced 3 apart: x runs from 20 to 62 and z from -20 to -62, so n =
            // 16 gives (23, -23).
            var cells = Enumerable.Range(0, 15 * 15).Select(n => (x: 20 + 3 * (n % 15), z: -20 - 3 * (n / 15))).ToArray();
            Biome[] biomes = new Biome[cells.Length];
            foreach (int n in reverse ? Enumerable.Range(0, cells.Length).Reverse() : Enumerable.Range(0, cells.Length))
            {
                biomes[n] = generator.calculateBiome(cells[n].x, cells[n].z);
            }
            // heightSeed becomes a string so all four seeds compare as one array.
            return (generator, new[] { generator.shapeLocationSeed, generator.diamondLocationSeed, generator.biomeSeed, generator.heightSeed.ToString() }, biomes);
        }

        var (_, seeds, biomes) = startWorld(false);
        var (generator, seedsAgain, biomesAgain) = startWorld(true);

        Assert.Equal(seeds, seedsAgain);
        Assert.Equal(4, seeds.Distinct().Count());
        Assert.Equal(biomes, biomesAgain);
        Assert.True(biomes.Distinct().Count() > 1, "the cells span more than one biome");

        // A new birth seed and a call to generateSeeds must replace every one of the four seeds.
        generator.birthSeed = "another birth";
        generator.generateSeeds();
        Assert.All(new[] { generator.shapeLocationSeed, generator.diamondLocationSeed, generator.biomeSeed, generator.heightSeed.ToString() },
            seed => Assert.DoesNotContain(seed, seeds));
    }
}
