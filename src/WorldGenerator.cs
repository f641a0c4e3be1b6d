/*
 * Builds and streams a tiled terrain around the Ipso transform. Start derives every seed from
 * birthSeed, fills the static biome table from the colour palette, precomputes noise octave
 * offsets, packs the settings into one WorldVariableHolder and spawns a 15 by 15 block of
 * quadrants. Update initialises at most one queued quadrant per frame. When Ipso crosses into
 * another grid cell, it shows the leading row or column, creates and queues any missing quadrant
 * there, and hides the trailing one. A quadrant's biome comes from seeded hash scores of nearby
 * cells, weighed by distance and cached per cell.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WorldGenerator : MonoBehaviour
{
    public string birthSeed = "cool beans";
    public string shapeLocationSeed = "";
    public string diamondLocationSeed = "";

    public string biomeSeed = "";

    /// <summary>
    /// Overwritten by generateSeeds with the first four hex digits of a hash, so it lies in
    /// 0..65535; it seeds the octave offsets.
    /// </summary>
    public int heightSeed;

    /// <summary>
    /// Radius, in quadrants, of the square that calculateBiome searches: 5 gives an 11 by 11
    /// window.
    /// </summary>
    public static int biomeCalcDistance = 5;

    public bool generateColours = true;

    public Color32[] potentialColours = new Color32[5];

    public static ColourPalette globalPalette;

    public const int viewDistance = 500;

    private int visibleQuadrantLimit;

    /// <summary>
    /// Half-width, in quadrants, of the block kept visible: 7 gives 15 quadrants per row and
    /// column, 225 at spawn.
    /// </summary>
    private int quadrantViewDistance = 7;

    public int quadrantSize = 65;

    private int ipsoQuadX;
    private int ipsoQuadY;

    /// <summary>
    /// Quadrants created while moving wait here, and Update initialises them one per frame to
    /// spread the generation cost.
    /// </summary>
    private Queue<QuadrantManager> quadrantsToDraw = new Queue<QuadrantManager>();

    float quadrantHeightScale = 1f;

    /// <summary>
    /// Static, so all instances share the offsets written by the most recent Start.
    /// </summary>
    private static Vector2[] octaveValues;

    /// <summary>
    /// Sum of the amplitudes 1, persistance, persistance² and so on over all octaves: with 5
    /// octaves and 0.28 it is about 1.3865.
    /// </summary>
    private float maxPossibleHeight;

    public AnimationCurve meshHeightCurve;

    /// <summary>
    /// Number of hex digits taken from each biome hash; with 4, scores fall in 0..65535.
    /// </summary>
    public static int biomeValueDigits = 4;

    /// <summary>
    /// 10^(biomeValueDigits - 1), which is 1000 for 4 digits, so a biome scaling of 1 moves a score
    /// by a fixed share of the hash range.
    /// </summary>
    private float digitScaler;

    /// <summary>
    /// Every quadrant created so far, keyed by grid coordinate; hidden quadrants stay here and are
    /// reactivated when Ipso returns.
    /// </summary>
    private Dictionary<Vector2, QuadrantManager> quadrantDictionary = new Dictionary<Vector2, QuadrantManager>();

    private List<QuadrantManager> quadrantsVisibleLastUpdate = new List<QuadrantManager>();

    public static Dictionary<int, Biome> biomeConfigDictionary = new Dictionary<int, Biome>();

    public int octaves = 5;
    public float noiseScale = 25f;
    public float persistance = 0.28f;
    public float lacunarity = 2.34f;

    public float heightScale = 5f;

    public Transform ipso;
    /// <summary>
    /// Holds Ipso's world x,z after Start, then its quadrant coordinate each time Update sees a
    /// cell change.
    /// </summary>
    public static Vector2 ipsoLocation;

    /// <summary>
    /// Quadrant coordinate from the last handled cell change; Update compares against it to detect
    /// a crossing.
    /// </summary>
    public static Vector2 ipsoPastLocation;

    public bool inventoryOn;
    
    /// <summary>
    /// Cache of each cell's own biome winner, so overlapping calculateBiome windows reuse hashes
    /// instead of recomputing them.
    /// </summary>
    private Dictionary<Vector2, quadrantBiomeWinner> biomeQuadrantDictionary = new Dictionary<Vector2, quadrantBiomeWinner>();

    public static ShapeValues shapeValues;

    /// <summary>
    /// Pairs a biome number with its score; lower scores win in both biome passes.
    /// </summary>
    public struct quadrantBiomeWinner
    {
        public quadrantBiomeWinner(int biomeWinner, float winnerValue)
        {
            this.biomeWinner = biomeWinner;
            this.winnerValue = winnerValue;
        }
        public int biomeWinner;

        public float winnerValue;
    }

    /// <summary>
    /// Keys must run 0..Count-1 without gaps, because calculateQuadrantBiomeWinner loops i up to
    /// Count - 1 and indexes by i. The dictionary is static and filled with Add, so a second call
    /// in the same run throws on duplicate keys.
    /// </summary>
    private void populateBiomeConfigDictionary()
    {
        biomeConfigDictionary.Add(0, new Biome("Null Biome", 0, 0, 0, 0, Color.black));
        biomeConfigDictionary.Add(1, new Biome("C1 Biome", 1, 0, 0, 0.5f, globalPalette.getPastelColour(0)));
        biomeConfigDictionary.Add(2, new Biome("C2 Biome", 2, 0, 0, 0.75f, globalPalette.getPastelColour(1)));
        biomeConfigDictionary.Add(3, new Biome("C3 Biome", 3, 0, 0, 1, globalPalette.getPastelColour(2)));
        biomeConfigDictionary.Add(4, new Biome("C4 Biome", 4, 50, 0, 0.25f, globalPalette.getPastelColour(3)));
    }

    void Start()
    {
        shapeValues = new ShapeValues();
        shapeValues.initialise();
        

        digitScaler = MathF.Pow(10,(biomeValueDigits - 1));
        
        // Must come before the octave loop, which seeds its generator with heightSeed, and before
        // biome hashing, which reads biomeSeed.
        generateSeeds();
        // With generateColours set, the palette receives null instead of the Inspector colours.
        if (generateColours)
        {
            globalPalette = new ColourPalette(5, null);
        }
        else
        {
            globalPalette = new ColourPalette(5, potentialColours);
        }
        // Must follow the palette assignment, because the biome colours come from globalPalette.
        populateBiomeConfigDictionary();
        // Forced to 65 whatever the Inspector holds, so it matches the fixed 64 step (65 - 1) in
        // getQuadrantCoordAtLocation.
        quadrantSize = 65;
        // 500 / 65 is integer division giving 7, so the rounding changes nothing;
        // UpdateVisibleQuadrants2 reads this limit.
        visibleQuadrantLimit = Mathf.RoundToInt(viewDistance / quadrantSize);
        // Throws if Ipso has no child named Inventory, or if that child has no Inventory
        // component.
        var inventory = ipso.Find("Inventory").gameObject;
        inventory.SetActive(true);
        inventory.GetComponent<Inventory>().shapeValues = shapeValues;
        Debug.Log("Gave stuff");
        ipsoLocation = new Vector2(ipso.position.x, ipso.position.z);
        // Update compares against the quadrant Ipso starts in, not one left from an earlier scene.
        ipsoPastLocation = getQuadrantCoordAtLocation(ipso.position);
        maxPossibleHeight = 0;
        float amp = 1;
        // A seeded System.Random makes the offsets repeat for a given heightSeed.
        System.Random prng = new System.Random(heightSeed);
        octaveValues = new Vector2[octaves];
        for (int i = 0; i < octaves; i++)
        {
            octaveValues[i] = new Vector2(prng.Next(-100000, 100000), prng.Next(-100000, 100000));
            // Amplitude starts at 1 and shrinks by persistance each octave; the running sum
            // becomes maxPossibleHeight.
            maxPossibleHeight += amp;
            amp *= persistance;
        }
        
        // Built after the octave loop and before spawning, because QuadrantManager reads
        // quadrantHeightScale from it and Quadrant receives it whole.
        worldVariables = new WorldVariableHolder(shapeValues, heightSeed, shapeLocationSeed, biomeSeed, diamondLocationSeed, quadrantSize, quadrantHeightScale, octaves, octaveValues, noiseScale, persistance, lacunarity, maxPossibleHeight, heightScale, meshHeightCurve);
        spawnInitialQuadrants();
    }

    void Update()
    {
        // initialiseQuadrant ignores quadrants that are already initialised.
        if (quadrantsToDraw.TryDequeue(out QuadrantManager quadrant))
        {
            quadrant.initialiseQuadrant();
        }
        // Only a change of grid cell triggers the visibility update; movement inside a cell does
        // not.
        if (!getQuadrantCoordAtLocation(ipso.position).Equals(ipsoPastLocation))
        {
            ipsoLocation = getQuadrantCoordAtLocation(ipso.position);
            updateVisibleQuadrants();
            // Stored only after the update, because updateVisibleQuadrants reads both the old cell
            // and the new one.
            ipsoPastLocation = ipsoLocation;
        }
    }

    private Vector2 getQuadrantCoordAtLocation(Vector3 location)
    {
        // The 32 offset and 64 step match quadrant centres spaced quadrantSize - 1 apart, so -31
        // and 95 map to 0 and 1, and -33 to -1.
        return new Vector2(Mathf.FloorToInt((location.x + 32) / 64), Mathf.FloorToInt((location.z + 32) / 64));
    }
    private WorldVariableHolder worldVariables;

    /// <summary>
    /// Creates the full block around Ipso's cell and initialises each quadrant at once instead of
    /// queueing it, so the starting area is complete on the first frame. Dictionary Add throws on
    /// an existing key, so this must run before any other quadrant is created.
    /// </summary>
    private void spawnInitialQuadrants()
    {
        
        Vector2 quadrantCoord = getQuadrantCoordAtLocation(ipso.position);
        for (int i = -quadrantViewDistance; i <= quadrantViewDistance; i++)
        {
            for (int j = -quadrantViewDistance; j <= quadrantViewDistance; j++)
            {
                Vector2 newQuadCoord = new Vector2(quadrantCoord.x + i, quadrantCoord.y + j);
                QuadrantManager quadrant = new QuadrantManager(newQuadCoord, quadrantSize, transform, calculateBiome((int)newQuadCoord.x, (int)newQuadCoord.y), worldVariables);
                quadrantDictionary.Add(newQuadCoord, quadrant);
                quadrant.initialiseQuadrant();
            }
        }
    }

    private void updateVisibleQuadrants()
    {
        // The column is unchanged, so Ipso moved between rows.
        if (ipsoLocation.x == ipsoPastLocation.x)//Vertical Movement
        {
            int difference = (int)(ipsoLocation.y - ipsoPastLocation.y);
            // Example: moving from row 3 to row 4 gives difference 1, newRow 4 + 7 = 11 and
            // deadRow 3 - 7 = -4, the rows entering and leaving the 15-row window.
            int newRow = (int)ipsoLocation.y + difference * quadrantViewDistance;
            int deadRow = (int)ipsoPastLocation.y - difference * quadrantViewDistance;
            for (int i = -quadrantViewDistance + (int)ipsoLocation.x; i <= quadrantViewDistance + (int)ipsoLocation.x; i++)
            {
                Vector2 newQuadPosition = new Vector2(i, newRow);
                // A cell seen before is reactivated; an unknown one is created, recorded and
                // queued, and Update initialises it on a later frame.
                if (quadrantDictionary.TryGetValue(newQuadPosition, out QuadrantManager quadrant))
                {
                    quadrant.setVisible(true);
                }
                else
                {
                    QuadrantManager newQuadrant = new QuadrantManager(newQuadPosition, quadrantSize, transform, calculateBiome((int)newQuadPosition.x, (int)newQuadPosition.y), worldVariables);
                    quadrantDictionary.Add(newQuadPosition, newQuadrant);
                    quadrantsToDraw.Enqueue(newQuadrant);
                }
                Vector2 deadQuadPosition = new Vector2(i, deadRow);
                if (quadrantDictionary.TryGetValue(deadQuadPosition, out QuadrantManager deadQuadrant))
                {
                    // setVisible(false) leaves a quadrant active while its Quadrant script has not
                    // initialised.
                    deadQuadrant.setVisible(false);
                }
            }
        }
        else if (ipsoLocation.y == ipsoPastLocation.y)
        {
            int difference = (int)(ipsoLocation.x - ipsoPastLocation.x);
            int newColumn = (int)ipsoLocation.x + difference * quadrantViewDistance;
            int deadColumn = (int)ipsoPastLocation.x - difference * quadrantViewDistance;
            for (int i = -quadrantViewDistance + (int)ipsoLocation.y; i <= quadrantViewDistance + (int)ipsoLocation.y; i++)
            {
                Vector2 newQuadPosition = new Vector2(newColumn, i);
                if (quadrantDictionary.TryGetValue(newQuadPosition, out QuadrantManager quadrant))
                {
                    quadrant.setVisible(true);
                }
                else
                {
                    QuadrantManager newQuadrant = new QuadrantManager(newQuadPosition, quadrantSize, transform, calculateBiome((int)newQuadPosition.x, (int)newQuadPosition.y), worldVariables);
                    quadrantDictionary.Add(newQuadPosition, newQuadrant);
                    quadrantsToDraw.Enqueue(newQuadrant);
                }
                Vector2 deadQuadPosition = new Vector2(deadColumn, i);
                if (quadrantDictionary.TryGetValue(deadQuadPosition, out QuadrantManager deadQuadrant))
                {
                    deadQuadrant.setVisible(false);
                }
            }
        }
        else
        {
            // Both coordinates changed, so the leading row and column are added and the trailing
            // row and column hidden.
            int verticalDifference = (int)(ipsoLocation.y - ipsoPastLocation.y);
            int horizontalDifference = (int)(ipsoLocation.x - ipsoPastLocation.x);
            int newRow = (int)ipsoLocation.y + verticalDifference * quadrantViewDistance;

            int deadRow = (int)ipsoPastLocation.y - verticalDifference * quadrantViewDistance;
            int newColumn = (int)ipsoLocation.x + horizontalDifference * quadrantViewDistance;
            int deadColumn = (int)ipsoPastLocation.x - horizontalDifference * quadrantViewDistance;
            // For a move of +1,+1, at i = 7 both checks reach the corner (newColumn, newRow): the
            // horizontal check creates it and the vertical one finds it through TryGetValue, so it
            // is not added twice.
            for (int i = - quadrantViewDistance; i <= quadrantViewDistance; i++)
            {
                Vector2 newQuadPositionHorizontal = new Vector2(newColumn, i + (int)ipsoLocation.y);
                Vector2 newQuadPositionVertical = new Vector2(i + (int)ipsoLocation.x, newRow);

                if (quadrantDictionary.TryGetValue(newQuadPositionHorizontal, out QuadrantManager quadrantHorizontal))
                {
                    quadrantHorizontal.setVisible(true);
                }
                else
                {
                    QuadrantManager newQuadrant = new QuadrantManager(newQuadPositionHorizontal, quadrantSize, transform, calculateBiome((int)newQuadPositionHorizontal.x, (int)newQuadPositionHorizontal.y), worldVariables);
                    quadrantDictionary.Add(newQuadPositionHorizontal, newQuadrant);
                    quadrantsToDraw.Enqueue(newQuadrant);
                }
                if (quadrantDictionary.TryGetValue(newQuadPositionVertical, out QuadrantManager quadrantVertical))
                {
                    quadrantVertical.setVisible(true);
                }
                else
                {
                    QuadrantManager newQuadrant = new QuadrantManager(newQuadPositionVertical, quadrantSize, transform, calculateBiome((int)newQuadPositionVertical.x, (int)newQuadPositionVertical.y), worldVariables);
                    quadrantDictionary.Add(newQuadPositionVertical, newQuadrant);
                    quadrantsToDraw.Enqueue(newQuadrant);
                }

                Vector2 deadQuadPositionHorizontal = new Vector2(deadColumn, i + (int)ipsoPastLocation.y);
                Vector2 deadQuadPositionVertical = new Vector2(i + (int)ipsoPastLocation.x, deadRow);
                if (quadrantDictionary.TryGetValue(deadQuadPositionHorizontal, out QuadrantManager quadrantHorizontalDead))
                {
                    quadrantHorizontalDead.setVisible(false);
                }
                if (quadrantDictionary.TryGetValue(deadQuadPositionVertical, out QuadrantManager quadrantVerticalDead))
                {
                    quadrantVerticalDead.setVisible(false);
                }
            }
            Debug.Log("Diagonal");
        }
    }

    /// <summary>
    /// Hides every quadrant that was shown on its previous call. Then, over a (2 ×
    /// visibleQuadrantLimit + 1)² window, 15 by 15 for a limit of 7, it lets each existing quadrant
    /// test its own distance to Ipso. Missing cells are created here but neither initialised nor
    /// queued.
    /// </summary>
    void UpdateVisibleQuadrants2()
    {
        for (int i = 0; i < quadrantsVisibleLastUpdate.Count; i++)
        {
            quadrantsVisibleLastUpdate[i].setVisible(false);
        }
        quadrantsVisibleLastUpdate.Clear();
        int quadX = Mathf.RoundToInt(ipsoLocation.x / quadrantSize);
        int quadY = Mathf.RoundToInt(ipsoLocation.y / quadrantSize);

        for (int j = -visibleQuadrantLimit; j <= visibleQuadrantLimit; j++)
        {
            for (int i = -visibleQuadrantLimit; i <= visibleQuadrantLimit; i++)
            {
                Vector2 key = new Vector2(quadX + i, quadY + j);
                if (quadrantDictionary.ContainsKey(key))
                {
                    quadrantDictionary[key].updateQuadrant();
                    // Only quadrants left active are remembered, so they are hidden first on the
                    // next call.
                    if (quadrantDictionary[key].isVisible())
                    {
                        quadrantsVisibleLastUpdate.Add(quadrantDictionary[key]);
                    }
                }
                else
                {
                    quadrantDictionary.Add(key, new QuadrantManager(key, quadrantSize, transform, calculateBiome((int)key.x, (int)key.y), worldVariables));
                }
            }
        }
    }

    /// <summary>
    /// Picks a quadrant's biome from the cached own-winners of every cell within biomeCalcDistance.
    /// Each score adds the Manhattan distance, scaled by that candidate biome's distanceScaling and
    /// digitScaler, and the lowest total wins. Cells are scanned with x in the outer loop and z in
    /// the inner loop from offset -5, and the strict comparison keeps the earlier cell on a tie.
    /// </summary>
    public Biome calculateBiome(int quadX, int quadZ)
    {
        quadrantBiomeWinner winner = new quadrantBiomeWinner(0, Mathf.Pow(16, biomeValueDigits));
        // The starting threshold is 65536 + 65536 = 131072. With the current table, any candidate
        // is at most 65535 plus a distance term of 1 × 1000 × 10, so the first cell scanned always
        // displaces the null biome.
        float distWinnerScore = Mathf.Pow(16, biomeValueDigits);
        for (int outerI = -biomeCalcDistance; outerI <= biomeCalcDistance; outerI++)
        {
            for (int outerJ = -biomeCalcDistance; outerJ <= biomeCalcDistance; outerJ++)
            {
                Vector2 key = new Vector2(outerI + quadX, outerJ + quadZ);
                if (!biomeQuadrantDictionary.ContainsKey(key))
                {
                    biomeQuadrantDictionary.Add(key, calculateQuadrantBiomeWinner(outerI + quadX, outerJ + quadZ, biomeSeed));
                }
                quadrantBiomeWinner currentBiomeWinner = biomeQuadrantDictionary[key];
                // Example: a cell two steps away whose own winner is biome 2 (distanceScaling
                // 0.75) adds 0.75 × 1000 × 2 = 1500 to its score.
                float newDistanceScore = biomeConfigDictionary[currentBiomeWinner.biomeWinner].distanceScaling * digitScaler * (Mathf.Abs(outerI) + Mathf.Abs(outerJ));
                float currentWinnerValue = biomeQuadrantDictionary[key].winnerValue + newDistanceScore;
                // The current winner is compared using its own distance term, kept in
                // distWinnerScore, not its raw cached value.
                float winnerValue =  winner.winnerValue + distWinnerScore;
                if (currentWinnerValue < winnerValue)
                {
                    winner = biomeQuadrantDictionary[key];
                    distWinnerScore = newDistanceScore;
                }
            }
        }
        return biomeConfigDictionary[winner.biomeWinner];
    }

    /// <summary>
    /// Scores biomes 1 upward for one cell. The hash plus biomeScalingExternal × 1000 is stored,
    /// while biomeScalingInternal × 1000 is added only for the comparison. Biome 1 always beats the
    /// starting threshold of 65536. Biome 4, with internal 50, wins only when its hash is more than
    /// 50000 below the current winner's, for example 5000 against 60000, and it then stores the low
    /// 5000, which favours it in calculateBiome.
    /// </summary>
    public quadrantBiomeWinner calculateQuadrantBiomeWinner(int quadX, int quadZ, string biomeSeed)
    {
        quadrantBiomeWinner winner = new quadrantBiomeWinner(0, Mathf.Pow(16, biomeValueDigits));
        for (int i = 1; i < biomeConfigDictionary.Count; i++)
        {
            float newNumber = biomeHashScore(quadX, quadZ, i, biomeSeed) + biomeConfigDictionary[i].biomeScalingExternal * MathF.Pow(10, biomeValueDigits - 1);
            if (newNumber + biomeConfigDictionary[i].biomeScalingInternal * MathF.Pow(10, biomeValueDigits - 1) < winner.winnerValue + biomeConfigDictionary[winner.biomeWinner].biomeScalingInternal * MathF.Pow(10, biomeValueDigits - 1))
            {
                winner = new quadrantBiomeWinner(i, newNumber);
            }
        }
        return winner;
    }

    /// <summary>
    /// Hashes the seed, the cell and the biome number, then reads the first biomeValueDigits hex
    /// characters of Hash128's text as a number, giving 0..65535 for 4 digits; the same inputs
    /// always give the same score.
    /// </summary>
    public int biomeHashScore(int quadX, int quadZ, int biomeNum, string biomeSeed)
    {
        Hash128 biomeScoreHash = new Hash128();
        biomeScoreHash.Append(biomeSeed);
        biomeScoreHash.Append(quadX);
        biomeScoreHash.Append(quadZ);
        biomeScoreHash.Append(biomeNum);
        return Convert.ToInt32(biomeScoreHash.ToString().Substring(0, biomeValueDigits), 16);
    }

    /// <summary>
    /// Appends to one Hash128 in sequence, so each seed depends on birthSeed and on every earlier
    /// append; the same birthSeed always yields the same seeds. heightSeed takes the first four hex
    /// digits, 0..65535.
    /// </summary>
    public void generateSeeds()
    {
        Hash128 seedHash = new Hash128();
        seedHash.Append(birthSeed);
        shapeLocationSeed = seedHash.ToString();
        seedHash.Append(1);
        diamondLocationSeed = seedHash.ToString();
        seedHash.Append(2);
        biomeSeed = seedHash.ToString();
        seedHash.Append(3);
        heightSeed = Convert.ToInt32(seedHash.ToString().Substring(0, 4), 16);
    }

    /// <summary>
    /// Holds one cell's biome score, computed at construction with the same hash recipe as the
    /// outer biomeHashScore plus the raw, unscaled biomeScaling and distanceScaling.
    /// </summary>
    public class BiomeManager
    {
        private int biomeNum;
        private int biomeScaling;
        private int distanceScaling;
        private int biomeScore;
        private int quadX;
        private int quadZ;

        public BiomeManager(int quadX, int quadZ, int biomeNum, int biomeScaling, int distanceScaling, string biomeSeed)
        {
            this.quadX = quadX;
            this.quadZ = quadZ;
            this.biomeNum = biomeNum;
            this.biomeScaling = biomeScaling;
            this.distanceScaling = distanceScaling;
            biomeScore = biomeHashScore(biomeSeed) + biomeScaling + distanceScaling;
        }

        public int biomeHashScore(string biomeSeed)
        {
            Hash128 biomeScoreHash = new Hash128();
            biomeScoreHash.Append(biomeSeed);
            biomeScoreHash.Append(quadX);
            biomeScoreHash.Append(quadZ);
            biomeScoreHash.Append(biomeNum);
            return Convert.ToInt32(biomeScoreHash.ToString().Substring(0, biomeValueDigits), 16);
        }
    }

    /// <summary>
    /// Owns one quadrant's GameObject and Quadrant script, both created at construction, and keeps
    /// object creation apart from content generation, which initialiseQuadrant performs once.
    /// </summary>
    public class QuadrantManager
    {
        private GameObject quadrant;
        private Vector2 location;
        private Biome biome;
        private Bounds boundary;
        private Quadrant quadrantScript;
        private WorldVariableHolder worldVariables;

        public bool initialised = false;

        private bool willBeVisible = true;
        public QuadrantManager(Vector2 location, int size, Transform parent, Biome biome, WorldVariableHolder worldVariables)
        {
            // Multiplying the grid coordinate by size - 1 gives the world origin, so neighbouring
            // quadrants share an edge row: grid (2,-1) with size 65 becomes (128, -64), is placed
            // at x 128, z -64 and is named Quadrant [2,-1].
            location = location * (size - 1);
            // The Vector2 centre becomes (x, y, 0), so the box lies in the x,y plane with ground z
            // stored in y, matching the Vector2 ipsoLocation that updateQuadrant tests.
            boundary = new Bounds(location, Vector2.one * size);
            Vector3 quadPosition = new Vector3(location.x, 0, location.y);
            quadrant = new GameObject("Quadrant [" + location.x / (size - 1) + "," + location.y / (size - 1) +"]");
            quadrant.AddComponent<Quadrant>();
            quadrant.transform.position = quadPosition;
            quadrant.transform.parent = parent;
            // Reads the parameter, because this.worldVariables is only assigned further down.
            quadrant.transform.localScale = new Vector3(1, worldVariables.quadrantHeightScale, 1);
            quadrantScript = quadrant.GetComponent<Quadrant>();
            this.location = location;
            this.biome = biome;
            this.worldVariables = worldVariables;
            willBeVisible = false;
            
            
        }

        public void initialiseQuadrant()
        {
            // Repeat calls do nothing, so a quadrant reached both directly and from the queue is
            // generated only once, at its world origin.
            if (!initialised)
            {
                quadrantScript.initialise((int)location.x, (int)location.y, biome, worldVariables);
                initialised = true;
            }
        }

        public void setVisible(bool visible)
        {
            if (!visible)
            {
                // Hiding is skipped while the Quadrant script reports it is not initialised, so a
                // queued quadrant stays active; showing always applies.
                if (!quadrantScript.initialised)
                {
                    return;
                }
            }
            quadrant.SetActive(visible);
        }

        public void updateQuadrant()
        {
            // Visible when the nearest point of the boundary box lies within viewDistance (500) of
            // ipsoLocation; from inside the box the distance is 0.
            bool visible = (Mathf.Sqrt(boundary.SqrDistance(ipsoLocation)) <= viewDistance);
            setVisible(visible);
        }

        public bool isVisible()
        {
            // activeSelf reads this object's own flag, whatever the state of its parent.
            return quadrant.activeSelf;
        }

        public void reinitialise(WorldVariableHolder worldVariables)
        {
            // Passes new settings to the Quadrant script; the initialised flag here is left
            // unchanged.
            quadrant.GetComponent<Quadrant>().reInitialise(worldVariables);
        }
    }
}

/// <summary>
/// Per-biome settings. In this class's biome passes, biomeScalingInternal sways each cell's own
/// contest, biomeScalingExternal is added to the stored score, and distanceScaling weights
/// neighbour distance; each is multiplied by 10^(biomeValueDigits - 1).
/// </summary>
public struct Biome
{
    public Biome(string biomeName, int biomeNum, float biomeScalingInternal, float biomeScalingExternal, float distanceScaling, Color groundColour)
    {
        this.biomeName = biomeName;
        this.biomeNum = biomeNum;
        this.biomeScalingInternal = biomeScalingInternal;
        this.biomeScalingExternal = biomeScalingExternal; 
        this.distanceScaling = distanceScaling;
        this.groundColour = groundColour;
    }

    private string biomeName;
    private int biomeNum;
    public float biomeScalingInternal;
    public float biomeScalingExternal;
    public float distanceScaling;
    public Color groundColour;
}

/// <summary>
/// Immutable bundle of generation settings handed to every QuadrantManager and Quadrant. Copies of
/// the struct still share the octaveValues array and the meshHeightCurve object, because those are
/// references.
/// </summary>
public readonly struct WorldVariableHolder
{
    public WorldVariableHolder(ShapeValues shapeValues, int heightSeed, string shapeLocationSeed, string biomeSeed, string diamondLocationSeed, int quadrantSize, float quadrantHeightScale, int octaves, Vector2[] octaveValues, float noiseScale, float persistance, float lacunarity, float maxPossibleHeight, float heightScale, AnimationCurve meshHeightCurve)
    {
        this.shapeValues = shapeValues;
        this.heightSeed = heightSeed;
        this.shapeLocationSeed = shapeLocationSeed;
        this.biomeSeed = biomeSeed;
        this.diamondLocationSeed = diamondLocationSeed;
        this.quadrantSize = quadrantSize;
        this.quadrantHeightScale = quadrantHeightScale;
        this.octaves = octaves;
        this.octaveValues = octaveValues;
        this.noiseScale = noiseScale;
        this.persistance = persistance;
        this.lacunarity = lacunarity;
        this.maxPossibleHeight = maxPossibleHeight;
        this.heightScale = heightScale;
        this.meshHeightCurve = meshHeightCurve;
    }

    public ShapeValues shapeValues { get; }
    public int heightSeed { get; }
    public string shapeLocationSeed { get; }
    public string biomeSeed { get; }
    public string diamondLocationSeed { get; }
    public int quadrantSize { get; }
    public float quadrantHeightScale { get; }
    public int octaves { get; }
    public Vector2[] octaveValues { get; }
    public float noiseScale { get; }
    public float persistance { get; }
    public float lacunarity { get; }
    public float maxPossibleHeight { get; }
    public float heightScale { get; }
    public AnimationCurve meshHeightCurve { get; }
}
