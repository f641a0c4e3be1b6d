/*
 * Colours a square grid of quads by biome: each tile takes the biome with the lowest penalised
 * score among hashed values from the tile and its neighbours. Start builds the grid and one random
 * colour per biome. Setting generate makes the next Update run one regenerate pass, which first
 * rebuilds the colours if biomeCount has changed. Values come from Algorithms.biomeHash, keyed by
 * coordinates, seed and biome index, so the planes themselves are only written, never read.
 */
using UnityEngine;

public class BiomeGenerationStarry : MonoBehaviour
{
    /// <summary>
    /// Added once per step of distance d to a candidate's score, so a positive value favours nearer
    /// tiles.
    /// </summary>
    public int distanceScale; 
    /// <summary>
    /// Candidates replace the winner only on a strictly lower score, so checking the tile's own
    /// value before its neighbours lets it keep ties, while checking it after lets it win only when
    /// strictly lower.
    /// </summary>
    public bool checkOwnValueStart;
    /// <summary>
    /// Added once per biome index to the score, so a positive value makes higher-index biomes need
    /// lower hash values to win.
    /// </summary>
    public int biomeChanceScale;

    public bool generate;
    public string seed = "some biome seed";
    public int quadAmount = 100;
    public int calcDistance = 1;
    public int biomeCount = 3;
    public int valuesPerBiome = 1;
    public bool checkOwnValueEnd = true;
    public int numberSize = 2;
    private int rangeTo = 256; // not inclusive
    private int rangeFrom=0;

    public Color32[] biomeColours;
    GameObject[,] planes; 
    /// <summary>
    /// The biomeCount that biomeColours was last built for; Update compares against it so colours
    /// are rebuilt only when the count changes.
    /// </summary>
    int currentColourLength;

    // Start is called before the first frame update
    void Start()
    {
        // The grid is sized from quadAmount at Start; each plane sits at (x, 0, z), one unit
        // apart, and stays black until a regenerate pass.
        planes = new GameObject[quadAmount,quadAmount];
        for(int x=0; x<quadAmount; x++){
            for(int z=0; z<quadAmount; z++){
                planes[x,z] = createPlane(x, z, Color.black);
            }
        }
        biomeColours = new Color32[biomeCount];
        for(int m=0; m<biomeCount; m++){
            // Integer Random.Range excludes rangeTo, so each channel falls in 0 to 255 and the
            // byte cast does not wrap; alpha is fully opaque.
            biomeColours[m] = new Color32((byte)Random.Range(rangeFrom,rangeTo),(byte)Random.Range(rangeFrom,rangeTo),(byte)Random.Range(rangeFrom,rangeTo),255);
        }
        currentColourLength = biomeCount;
    }

    // Update is called once per frame
    void Update()
    {
        if(generate){
            if(biomeCount!=currentColourLength){
                biomeColours = new Color32[biomeCount];
                for(int m=0; m<biomeCount; m++){
                    biomeColours[m] = new Color32((byte)Random.Range(rangeFrom, rangeTo),(byte)Random.Range(rangeFrom, rangeTo),(byte)Random.Range(rangeFrom, rangeTo),255);
                }
            }
            currentColourLength = biomeCount;
            regenerate();
            // Clearing the flag makes each request produce exactly one pass.
            generate = false;
        }
    }

    private void regenerate()
    {
        for(int x=0; x<quadAmount; x++){
            for(int z=0; z<quadAmount; z++){
                // The tile's own values are fetched once and reused at every distance d, each time
                // scored with that d's penalty.
                int[][] currentValues = getBiomeValues(x, z);
                // The starting score is above any candidate's, so the first one checked always
                // wins over it. A calcDistance of 0 makes one pass at d 0, over the tile itself.
                int[] winnerPair = new int[2] { -1, int.MaxValue};
                for(int d=(calcDistance==0)?0:1; d<calcDistance+1; d++){
                    // Only eight points are sampled per distance, along the axes and diagonals at
                    // offset d, not the whole ring; they may lie outside the grid because they are
                    // only hashed.
                    int[][] xPlus = getBiomeValues(x+d,z);
                    int[][] xMinus = getBiomeValues(x-d,z);
                    int[][] zMinus = getBiomeValues(x,z-d);
                    int[][] zPlus = getBiomeValues(x,z+d);

                    int[][] xPlusZPlus = getBiomeValues(x+d,z+d);
                    int[][] xMinusZMinus = getBiomeValues(x-d,z-d);
                    int[][] xPlusZMinus = getBiomeValues(x+d,z-d);
                    int[][] xMinusZPlus = getBiomeValues(x-d,z+d);
                    for(int v=0; v<valuesPerBiome; v++){
                        for(int b=0; b<biomeCount; b++){
                            if(checkOwnValueStart){
                                winnerPair = checkLowestWinner(currentValues[b][v],b,winnerPair[1],winnerPair[0],d);
                            }
                            winnerPair = checkLowestWinner(xPlus[b][v],b,winnerPair[1],winnerPair[0],d);
                            winnerPair = checkLowestWinner(xMinus[b][v],b,winnerPair[1],winnerPair[0],d);
                            winnerPair = checkLowestWinner(zMinus[b][v],b,winnerPair[1],winnerPair[0],d);
                            winnerPair = checkLowestWinner(zPlus[b][v],b,winnerPair[1],winnerPair[0],d);
                            winnerPair = checkLowestWinner(xPlusZPlus[b][v],b,winnerPair[1],winnerPair[0],d);
                            winnerPair = checkLowestWinner(xMinusZMinus[b][v],b,winnerPair[1],winnerPair[0],d);
                            winnerPair = checkLowestWinner(xPlusZMinus[b][v],b,winnerPair[1],winnerPair[0],d);
                            winnerPair = checkLowestWinner(xMinusZPlus[b][v],b,winnerPair[1],winnerPair[0],d);
                            if(checkOwnValueEnd){
                                winnerPair = checkLowestWinner(currentValues[b][v],b,winnerPair[1],winnerPair[0],d);
                            }
                        }                       
                    }
                }
                // winnerPair[0] holds the winning biome index into biomeColours.
                updatePlane(x,z,biomeColours[winnerPair[0]]);
            }
        }   
    }

    /// <summary>
    /// The score is value + d*distanceScale + biome*biomeChanceScale, and a new {biome, score}
    /// array is returned either way. For example, value 40, d 2, distanceScale 5, biome 1 and
    /// biomeChanceScale 10 score 60, which beats a winner at 65. The arguments pass the score
    /// before the biome, the reverse of the array order.
    /// </summary>
    private int[] checkLowestWinner(int currentValue, int currentBiome, int winnerValue, int winnerBiome, int d){
        if(currentValue + d*distanceScale + currentBiome*biomeChanceScale < winnerValue){
             return new int[]{currentBiome,  currentValue + d*distanceScale + currentBiome*biomeChanceScale};
        }
        return new int[]{winnerBiome,  winnerValue};
    }

    GameObject createPlane(float x, float z, Color32 colour){
        GameObject generatedPlane = new GameObject("Plane");
        generatedPlane.AddComponent<Plane>();
        generatedPlane.GetComponent<Plane>().colour = colour;
        generatedPlane.transform.position  =  new Vector3( x, 0, z);
        return generatedPlane;
    }

    void updatePlane(int x, int z, Color32 colour){
        GameObject plane = planes[x,z];
        plane.GetComponent<Plane>().colour = colour;
        plane.GetComponent<Plane>().applyColour();
    }

    /// <summary>
    /// Returns one array per biome index, which regenerate reads as [biome][valueIndex].
    /// </summary>
    int[][] getBiomeValues(int quadX, int quadZ){
        int[][] biomes = new int[biomeCount][];
        for(int b=0; b<biomeCount; b++){
            biomes[b] = Algorithms.biomeHash(quadX, quadZ, valuesPerBiome, b, numberSize, seed);
        }
        return biomes;
    }

}
