/*
 * Builds a grid of coloured planes once, at start, where each tile's colour comes from which index
 * of a hashed int array wins a comparison against nearby tiles. planeValues and planeValues2 hash
 * a tile's coordinates under two fixed seeds, and index i of each result is treated as biome i.
 * Two scoring rules appear: lowest value with a distance allowance through checkValueLowest, and
 * smallest absolute difference between a tile and a neighbour through checkValue. Every variant
 * maps winning index 0, 1 or 2 to red, green or blue, and anything else to black with a log line,
 * then spawns a plane through createPlane.
 */
using UnityEngine;

/// <summary>
/// Early experiments; only the lowest-value-with-distance variant runs, over a fixed 100 by 100
/// grid.
/// </summary>
public class BiomeTestGenerator : MonoBehaviour
{   
    /// <summary>
    /// Ring radius passed to the lowest-value rule; at 0 or below its ring loop never runs, the
    /// winner stays -1, and every tile is drawn black and logged.
    /// </summary>
    public int calcDistance;
    // Start is called before the first frame update
    void Start()
    {
        // Update is empty, so the grid exists only as built here; changing calcDistance while
        // running does not redraw it.
        createBiomePlanes();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void createBiomePlanes()
    {
        for(int quadX=0; quadX<100; quadX++){
            for(int quadZ=0; quadZ<100; quadZ++){
                // Each call hashes its own tile plus eight cells per ring with nothing cached
                // between tiles; with calcDistance 2 that is 1 + 16 = 17 hash calls per tile,
                // 170,000 for the grid.
                planeBiomeGivenDistanceLowestValue(quadX,quadZ, calcDistance);
            }
        }   
    }

    /// <summary>
    /// Lowest-value rule over a square ring of radius distance; each index in the hash result
    /// counts as a biome.
    /// </summary>
    private void planeBiomeGivenDistanceLowestValue(int quadX, int quadZ, int distance){
        // The length of this array sets how many biome indices compete, and every neighbour array
        // is read at the same indices, so neighbour results must be at least as long.
        int[] mainValues =planeValues(quadX, quadZ);
        // Sentinel 257 lies above any value below 257, so the first real candidate always replaces
        // -1.
        int[] winner = new int[2]{-1,257};
        // Rings are visited from nearest outward, and the running winner carries over between
        // rings, so an earlier ring's value sets the bar a farther ring must beat.
        for(int d=1;d<=distance;d++){
            int[] xPlus =planeValues(quadX+d,quadZ);
            int[] xMinus =planeValues(quadX-d,quadZ);
            int[] zMinus =planeValues(quadX,quadZ-d);
            int[] zPlus =planeValues(quadX,quadZ+d);
            int[] xZPlus =planeValues(quadX+d,quadZ+d);
            int[] xZMinus =planeValues(quadX-d,quadZ-d);
            int[] xPlusZMinus =planeValues(quadX+d,quadZ-d);
            int[] xMinusZPlus =planeValues(quadX-d,quadZ+d);
            // Indices 0..2 map to red, green and blue; any larger winning index is drawn black and
            // logged.
            for(int i=0; i<mainValues.Length; i++){  
                // Within one index, straight neighbours are checked before the tile itself and
                // diagonals after it; since only a strictly lower result replaces the winner, this
                // order decides ties.
                winner = checkValueLowest(xPlus[i],i,winner,d);
                winner = checkValueLowest(zPlus[i],i,winner,d);
                winner = checkValueLowest(xMinus[i],i,winner,d);
                winner = checkValueLowest(zMinus[i],i,winner,d);
                // Own value gets zero distance penalty, so it beats a neighbour with the same raw
                // value.
                winner = checkValueLowest(mainValues[i],i,winner,0);
                winner = checkValueLowest(xZPlus[i],i,winner,d);
                winner = checkValueLowest(xZMinus[i],i,winner,d);
                winner = checkValueLowest(xPlusZMinus[i],i,winner,d);
                winner = checkValueLowest(xMinusZPlus[i],i,winner,d);
            }
        }
        // -1 only survives if every value is 257 or more; such tiles show black.
        if(winner[0]==0){
            createPlane(quadX, quadZ, Color.red);
        }else if(winner[0]==1){
            createPlane(quadX, quadZ, Color.green);
        }else if(winner[0]==2){
            createPlane(quadX, quadZ, Color.blue);
        }else{
            createPlane(quadX, quadZ, Color.black);
            // For a tile left at -1 the log shows -1 with 257, the untouched sentinel.
            Debug.Log("Value was: " + winner[0] + " with: " + winner[1]);
        }
    }

    /// <summary>
    /// As the lowest-value variant but each cell contributes two hash streams under different
    /// seeds.
    /// </summary>
    private void planeBiome2ValuesGivenDistanceLowestValue(int quadX, int quadZ, int distance){
        // Both seeded streams feed the same index i, so biome i gets two chances per cell, one
        // from each seed.
        int[] mainValues =planeValues(quadX, quadZ);
        int[] mainValues2 =planeValues2(quadX, quadZ);
        // Same sentinel as the single-stream rule, and checkValueLowest is shared, so stored
        // winners are raw values here too.
        int[] winner = new int[2]{-1,257};
        for(int d=1;d<=distance;d++){
            int[] xPlus =planeValues(quadX+d,quadZ);
            int[] xMinus =planeValues(quadX-d,quadZ);
            int[] zMinus =planeValues(quadX,quadZ-d);
            int[] zPlus =planeValues(quadX,quadZ+d);
            int[] xZPlus =planeValues(quadX+d,quadZ+d);
            int[] xZMinus =planeValues(quadX-d,quadZ-d);
            int[] xPlusZMinus =planeValues(quadX+d,quadZ-d);
            int[] xMinusZPlus =planeValues(quadX-d,quadZ+d);
            int[] xPlus2 =planeValues2(quadX+d,quadZ);
            int[] xMinus2 =planeValues2(quadX-d,quadZ);
            int[] zMinus2 =planeValues2(quadX,quadZ-d);
            int[] zPlus2 =planeValues2(quadX,quadZ+d);
            int[] xZPlus2 =planeValues2(quadX+d,quadZ+d);
            int[] xZMinus2 =planeValues2(quadX-d,quadZ-d);
            int[] xPlusZMinus2 =planeValues2(quadX+d,quadZ-d);
            int[] xMinusZPlus2 =planeValues2(quadX-d,quadZ+d);
            for(int i=0; i<mainValues.Length; i++){  
                winner = checkValueLowest(xPlus[i],i,winner, d);
                winner = checkValueLowest(zPlus[i],i,winner,d);
                winner = checkValueLowest(xMinus[i],i,winner,d);
                winner = checkValueLowest(zMinus[i],i,winner,d);
                // The tile's first-stream value is compared with no distance allowance, like the
                // single-stream rule.
                winner = checkValueLowest(mainValues[i],i,winner, 0);
                winner = checkValueLowest(xZPlus[i],i,winner,d);
                winner = checkValueLowest(xZMinus[i],i,winner, d);
                winner = checkValueLowest(xPlusZMinus[i],i,winner,d);
                winner = checkValueLowest(xMinusZPlus[i],i,winner,d);

                // Second-stream neighbours come after all first-stream checks for the same index,
                // so an equal result from the first stream keeps the win.
                winner = checkValueLowest(xPlus2[i],i,winner, d);
                winner = checkValueLowest(zPlus2[i],i,winner,d);
                winner = checkValueLowest(xMinus2[i],i,winner,d);
                winner = checkValueLowest(zMinus2[i],i,winner,d);

                // The tile's second-stream value also uses no distance allowance.
                winner = checkValueLowest(mainValues2[i],i,winner, 0);
                winner = checkValueLowest(xZPlus2[i],i,winner,d);
                winner = checkValueLowest(xZMinus2[i],i,winner, d);
                winner = checkValueLowest(xPlusZMinus2[i],i,winner,d);
                winner = checkValueLowest(xMinusZPlus2[i],i,winner,d);
            }
        }
        if(winner[0]==0){
            createPlane(quadX, quadZ, Color.red);
        }else if(winner[0]==1){
            createPlane(quadX, quadZ, Color.green);
        }else if(winner[0]==2){
            createPlane(quadX, quadZ, Color.blue);
        }else{
            createPlane(quadX, quadZ, Color.black);
            Debug.Log("Value was: " + winner[0] + " with: " + winner[1]);
        }
    }

    /// <summary>
    /// Distance enters only the comparison; the stored value is the raw one, so later candidates
    /// compare against an unpenalised winner.
    /// </summary>
    private int[] checkValueLowest(int newValue, int biomeNum, int[] current, int distance){
        // A candidate wins only if its value plus distance is below the stored raw value; with
        // stored 50 at d 1, a raw 49 gives 50 and loses, while 48 gives 49 and wins, being stored
        // as 48.
        if(newValue+distance<current[1]){
            return new int[2]{biomeNum, newValue};
        }
        return current;
    }

    /// <summary>
    /// Difference variant: a biome wins where its value changes least between the tile and a
    /// straight neighbour; distance only widens which neighbours are read.
    /// </summary>
    private void planeBiome2ValuesGivenDistance(int quadX, int quadZ, int distance){
        int[] mainValues =planeValues(quadX, quadZ);
        int[] mainValues2 =planeValues2(quadX, quadZ);
        // Here winner[1] holds a signed difference, so the starting 257 lets any difference with
        // absolute size below 257 win.
        int[] winner = new int[2]{-1,257};
        for(int d=1;d<=distance;d++){
            int[] xPlus =planeValues(quadX+d,quadZ);
            int[] xMinus =planeValues(quadX-d,quadZ);
            int[] zMinus =planeValues(quadX,quadZ-d);
            int[] zPlus =planeValues(quadX,quadZ+d);
            int[] xPlus2 =planeValues2(quadX+d,quadZ);
            int[] xMinus2 =planeValues2(quadX-d,quadZ);
            int[] zMinus2 =planeValues2(quadX,quadZ-d);
            int[] zPlus2 =planeValues2(quadX,quadZ+d);
            for(int i=0; i<mainValues.Length; i++){  
                // Arguments are ordered so each difference is the value at the higher coordinate
                // minus the lower: xPlus minus tile, tile minus xMinus. The sign only shows in the
                // stored value and log, since ranking uses absolute size.
                winner = checkValue(xPlus[i],mainValues[i],i,winner);
                winner = checkValue(zPlus[i],mainValues[i],i,winner);
                winner = checkValue(mainValues[i],xMinus[i],i,winner);
                winner = checkValue(mainValues[i],zMinus[i],i,winner);
                // Cross-stream pairs compare a first-stream neighbour with the tile's
                // second-stream value, so all four stream pairings are scored per neighbour.
                winner = checkValue(xPlus[i],mainValues2[i],i,winner);
                winner = checkValue(zPlus[i],mainValues2[i],i,winner);
                winner = checkValue(mainValues2[i],xMinus[i],i,winner);
                winner = checkValue(mainValues2[i],zMinus[i],i,winner);
                // Second-stream neighbours against the tile's first and second streams complete
                // the sixteen checks per index for this ring.
                winner = checkValue(xPlus2[i],mainValues[i],i,winner);
                winner = checkValue(zPlus2[i],mainValues[i],i,winner);
                winner = checkValue(mainValues[i],xMinus2[i],i,winner);
                winner = checkValue(mainValues[i],zMinus2[i],i,winner);
                winner = checkValue(xPlus2[i],mainValues2[i],i,winner);
                winner = checkValue(zPlus2[i],mainValues2[i],i,winner);
                winner = checkValue(mainValues2[i],xMinus2[i],i,winner);
                winner = checkValue(mainValues2[i],zMinus2[i],i,winner);
            }
        }
        if(winner[0]==0){
            createPlane(quadX, quadZ, Color.red);
        }else if(winner[0]==1){
            createPlane(quadX, quadZ, Color.green);
        }else if(winner[0]==2){
            createPlane(quadX, quadZ, Color.blue);
        }else{
            createPlane(quadX, quadZ, Color.black);
            Debug.Log("Value was: " + winner[0] + " with: " + winner[1]);
        }
    }

    /// <summary>
    /// Difference variant over straight neighbours at steps 1 and 2, mixing both seeded streams.
    /// </summary>
    private void planeBiome2ValuesWider(int quadX, int quadZ){
        // Step-one neighbours in both streams; step-two reads follow below.
        int[] xPlus =planeValues(quadX+1,quadZ);
        int[] xMinus =planeValues(quadX-1,quadZ);
        int[] zMinus =planeValues(quadX,quadZ-1);
        int[] zPlus =planeValues(quadX,quadZ+1);
        int[] xPlus2 =planeValues2(quadX+1,quadZ);
        int[] xMinus2 =planeValues2(quadX-1,quadZ);
        int[] zMinus2 =planeValues2(quadX,quadZ-1);
        int[] zPlus2 =planeValues2(quadX,quadZ+1);
        int[] mainValues =planeValues(quadX, quadZ);
        int[] mainValues2 =planeValues2(quadX, quadZ);
        int[] moreX =planeValues(quadX+2,quadZ);
        int[] lessX =planeValues(quadX-2,quadZ);
        // moreZ reads quadZ-2 and lessZ reads quadZ+2, the reverse of the moreX and lessX pattern;
        // the comparisons below pass them so differences still run higher coordinate minus lower.
        int[] moreZ =planeValues(quadX,quadZ-2);
        int[] lessZ =planeValues(quadX,quadZ+2);
        int[] moreX2 =planeValues2(quadX+2,quadZ);
        int[] lessX2 =planeValues2(quadX-2,quadZ);
        int[] moreZ2 =planeValues2(quadX,quadZ-2);
        int[] lessZ2 =planeValues2(quadX,quadZ+2);
        // -1 stays the winner only if no check yields an absolute difference below 256.
        int winner = -1;
        // Starting difference 256; a candidate needs an absolute difference below 256 to win.
        int dif = 256;
        int[] winnerDif = {winner, dif};
        for(int i=0; i<mainValues.Length; i++){  
            winnerDif = checkValue(xPlus[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(zPlus[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],xMinus[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],zMinus[i],i,winnerDif);
            winnerDif = checkValue(xPlus[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(zPlus[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],xMinus[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],zMinus[i],i,winnerDif);
            winnerDif = checkValue(xPlus2[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(zPlus2[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],xMinus2[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],zMinus2[i],i,winnerDif);
            winnerDif = checkValue(xPlus2[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(zPlus2[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],xMinus2[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],zMinus2[i],i,winnerDif);
            // Step-two pairs span a gap of two tiles yet carry no penalty, so they compete on
            // equal terms with direct neighbours.
            winnerDif = checkValue(moreX[i],mainValues[i],i,winnerDif);
            // lessZ is quadZ+2, so this is the value two steps up in z minus the tile's.
            winnerDif = checkValue(lessZ[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],lessX[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],moreZ[i],i,winnerDif);
            winnerDif = checkValue(moreX[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(lessZ[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],lessX[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],moreZ[i],i,winnerDif);
            // The last eight checks repeat the step-two pattern with second-stream neighbours,
            // bringing the total to thirty-two checks per index.
            winnerDif = checkValue(moreX2[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(lessZ2[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],lessX2[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],moreZ2[i],i,winnerDif);
            winnerDif = checkValue(moreX2[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(lessZ2[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],lessX2[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],moreZ2[i],i,winnerDif);
        }
        // Same colour mapping as the other variants; indices above 2 fall to black.
        if(winnerDif[0]==0){
            createPlane(quadX, quadZ, Color.red);
        }else if(winnerDif[0]==1){
            createPlane(quadX, quadZ, Color.green);
        }else if(winnerDif[0]==2){
            createPlane(quadX, quadZ, Color.blue);
        }else{
            createPlane(quadX, quadZ, Color.black);
            Debug.Log("Value was: " + winnerDif[0] + " with: " + winnerDif[1]);
        }
    }

    /// <summary>
    /// Smallest-difference rule with one stream and the four direct neighbours only.
    /// </summary>
    private void planeBiome(int quadX, int quadZ){
        // Only one stream and four direct neighbours are read, giving four checks per index.
        int[] xPlus =planeValues(quadX+1,quadZ);
        int[] xMinus =planeValues(quadX-1,quadZ);
        int[] zMinus =planeValues(quadX,quadZ-1);
        int[] zPlus =planeValues(quadX,quadZ+1);
        int[] mainValues =planeValues(quadX, quadZ);
        int winner = -1;
        int dif = 256;
        // The winner pair starts at index -1 with difference 256, the same start as the two-stream
        // difference variants.
        int[] winnerDif = {winner, dif};
        for(int i=0; i<mainValues.Length; i++){  
            // Each check sees both orderings of the axis only once, so a tile's x and z slopes
            // each give two differences per index.
            winnerDif = checkValue(xPlus[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(zPlus[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],xMinus[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],zMinus[i],i,winnerDif);
        }
        if(winnerDif[0]==0){
            createPlane(quadX, quadZ, Color.red);
        }else if(winnerDif[0]==1){
            createPlane(quadX, quadZ, Color.green);
        }else if(winnerDif[0]==2){
            createPlane(quadX, quadZ, Color.blue);
        }else{
            createPlane(quadX, quadZ, Color.black);
            Debug.Log("Value was: " + winnerDif[0] + " with: " + winnerDif[1]);
        }
    }

    /// <summary>
    /// Smallest-difference rule over the four direct neighbours, pairing each neighbour stream with
    /// each tile stream for sixteen checks per index.
    /// </summary>
    private void planeBiome2Values(int quadX, int quadZ){
        int[] xPlus =planeValues(quadX+1,quadZ);
        int[] xMinus =planeValues(quadX-1,quadZ);
        int[] zMinus =planeValues(quadX,quadZ-1);
        int[] zPlus =planeValues(quadX,quadZ+1);
        int[] xPlus2 =planeValues2(quadX+1,quadZ);
        int[] xMinus2 =planeValues2(quadX-1,quadZ);
        int[] zMinus2 =planeValues2(quadX,quadZ-1);
        int[] zPlus2 =planeValues2(quadX,quadZ+1);
        int[] mainValues =planeValues(quadX, quadZ);
        int[] mainValues2 =planeValues2(quadX, quadZ);
        int winner = -1;
        int dif = 256;
        // A candidate needs an absolute difference below 256 to replace this start.
        int[] winnerDif = {winner, dif};
        for(int i=0; i<mainValues.Length; i++){  
            // Checks for index 0 run before index 1, so with equal absolute differences the lower
            // biome index keeps the win.
            winnerDif = checkValue(xPlus[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(zPlus[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],xMinus[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],zMinus[i],i,winnerDif);
            winnerDif = checkValue(xPlus[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(zPlus[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],xMinus[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],zMinus[i],i,winnerDif);
            winnerDif = checkValue(xPlus2[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(zPlus2[i],mainValues[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],xMinus2[i],i,winnerDif);
            winnerDif = checkValue(mainValues[i],zMinus2[i],i,winnerDif);
            winnerDif = checkValue(xPlus2[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(zPlus2[i],mainValues2[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],xMinus2[i],i,winnerDif);
            winnerDif = checkValue(mainValues2[i],zMinus2[i],i,winnerDif);
        }
        if(winnerDif[0]==0){
            createPlane(quadX, quadZ, Color.red);
        }else if(winnerDif[0]==1){
            createPlane(quadX, quadZ, Color.green);
        }else if(winnerDif[0]==2){
            createPlane(quadX, quadZ, Color.blue);
        }else{
            createPlane(quadX, quadZ, Color.black);
            Debug.Log("Value was: " + winnerDif[0] + " with: " + winnerDif[1]);
        }
    }

    /// <summary>
    /// Seed is fixed here, independent of any inspector field.
    /// </summary>
    private int[] planeValues(int quadX, int quadZ){
        // The literal matches the default seed string in BiomeGenerationStarry, though that class
        // hashes through Algorithms.biomeHash rather than this call.
        return Algorithms.spookyHashV2Biome(quadX,quadZ,"some biome seed");
    }

    /// <summary>
    /// The second stream differs from planeValues only by its seed string.
    /// </summary>
    private int[] planeValues2(int quadX, int quadZ){
        return Algorithms.spookyHashV2Biome(quadX,quadZ,"some biome seed2");
    }

    /// <summary>
    /// Keeps the signed difference but compares by absolute value, so +3 and -3 rank the same; ties
    /// keep the earlier winner.
    /// </summary>
    private int[] checkValue(int main, int minus, int value, int[] current){
        // With main 10 and minus 13 the difference is -3; against a stored 5 it wins since 3 is
        // below 5, and a later +3 then fails because 3 is not below 3.
        int dif = main - minus;
        
        // Both sides are compared as absolute values, so the stored sign never affects later
        // comparisons.
        if(Mathf.Abs(dif)<Mathf.Abs(current[1])){
            return new int[2]{value, dif};
        }

        return current;
    }

    /// <summary>
    /// Nothing is returned or stored, so a spawned plane cannot be recoloured from this class after
    /// creation.
    /// </summary>
    void createPlane(float x, float z, Color32 colour){
        GameObject generatedPlane = new GameObject("Plane");
        // The colour is set on the component straight after it is added, before the object is
        // positioned.
        generatedPlane.AddComponent<Plane>();
        generatedPlane.GetComponent<Plane>().colour = colour;
        // Grid indices are used directly as world x and z, with every plane at height 0.
        generatedPlane.transform.position  =  new Vector3( x, 0, z);
    }
}
