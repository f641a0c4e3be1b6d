/*
 * Builds one square terrain tile and keeps track of the shapes that sit on it. initialise, or
 * reInitialise and reInitialiseSelf once a tile has finished, loads settings, creates a fresh
 * cancellation source and starts generateEverything. generateEverything makes a Perlin height map
 * on a worker task, paints it into a greyscale texture, builds the mesh and collider, and then
 * scatters shapes chosen by hashing each grid cell, with box-overlap checks. The heightMap field
 * links these steps and is later read by adoptShape. shapeDictionary groups shapes by code and
 * instance ID, and adding or removing certain codes sets or clears the red, green and blue flags
 * that drive layer changes and notify calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;
using System.Threading;

public class Quadrant : MonoBehaviour
{
    /*
     * T1C1S2
     * T1C1S3
     * T2C1S2
     * T3C1S1
     * T3C2S2
     */
    public Dictionary<string, Dictionary<int, Shape>> shapeDictionary = new Dictionary<string, Dictionary<int, Shape>>();
    // Shape modes (Shape.setMode) and mirror notifications (IpsoMirror.notify: 0 idle, else live).
    public enum QuadrantModes { waiting = 0, placed = 1, inventory = 3, placing = 4, bounceReady = 0, bouncing = 1 }
    // Private Fields
    private float heightScale = 250f;
    /// <summary>
    /// Side length of the height map in samples. colourMap and the texture are sized from it, and
    /// the grid loops in generateShapes and the height-map builders use it as their bound.
    /// </summary>
    private int quadSize;
    private int resolution;
    private Biome biome;
    /// <summary>
    /// Tile coordinates. They are passed into the shape hash, seed the noise offset, and are
    /// integer-divided by quadSize - 1 in quadrantHeightMap2.
    /// </summary>
    public int quadX, quadZ;
    private Bounds boundary;
    /// <summary>
    /// generateShapes compares its three hash values against t3Max, c4Max and s3Max.
    /// </summary>
    private static int t1Max = 15;
    private static int t2Max = 25;
    private static int t3Max = 30;
    private static int c1Max = 20;
    private static int c2Max = 25;
    private static int c3Max = 28;
    private static int c4Max = 30;
    private static int s1Max = 15;
    private static int s2Max = 20;
    private static int s3Max = 21;
    private int worldHeightSeed;

    // Public variables for configuring height generation
    public float noiseScale = 25f;
    public float lacunarity = 2.34f;
    private string worldShapeLocationSeed;
    private string worldDiamondLocationSeed;
    private string worldBiomeSeed;
    /// <summary>
    /// One random offset per octave, read by quadrantHeightMap. It comes from worldVariables, or
    /// from the height seed in reInitialiseSelf.
    /// </summary>
    private Vector2[] octaveValues;
    /// <summary>
    /// Sum of octave amplitudes 1 + p + p² + …; for 3 octaves with persistance 0.5 this is 1.75.
    /// </summary>
    private float maxPossibleHeight;

    public Color groundColour;
    /// <summary>
    /// Row-major greyscale pixels: entry i takes heightMap[i % quadSize, i / quadSize].
    /// </summary>
    private Color[] colourMap;

    public int octaves;
    [Range(0, 1)]
    public float persistance;
    public Vector2 offset;
    public int levelOfDetail;
    public AnimationCurve meshHeightCurve;
    /// <summary>
    /// Created fresh by every initialise path, cancelled by OnDestroy while generation is
    /// unfinished, and disposed by generateEverything.
    /// </summary>
    private CancellationTokenSource generationCancelTokenSource;

    //Fields defined later
    private float[,] heightMap;

    public Renderer planeTextureRenderer;
    public MeshFilter planeMeshFilter;
    public MeshRenderer planeMeshRenderer;
    public MeshCollider planeMeshCollider;
    Texture2D quadrantTexture;
    QuadrantMesh quadrantMeshData;
    public bool initialised = false;
    ShapeValues shapeValues;

    // Precalculated variables
    float halfWidth, halfHeight;

    /// <summary>
    /// Set by notifyColour and cleared by toggleValue. All three being true moves the tile and its
    /// shapes to new layers, and makes adoptShape give new shapes that layer too.
    /// </summary>
    bool green, red, blue;
    /// <summary>
    /// Codes 1, 2 and 3 set red, green and blue, and any other value changes no flag. While all
    /// three are set, every call moves the tile to layer 15 and every shape to layer 9, and
    /// notifies T3C2S2 shapes with 9.
    /// </summary>
    public void notifyColour(int colour)
    {
        switch(colour)
        {
            case (1): { red = true; break; }
            case (2): { green = true; break; }
            case (3): { blue = true; break; }
        }
        if(red && green && blue)
        {
            this.gameObject.layer = 15;
            foreach(var key in shapeDictionary)
            {
                foreach (var id in key.Value)
                {
                    id.Value.gameObject.layer = 9;
                    if (id.Value.code == "T3C2S2")
                    {
                        id.Value.notify(9);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Raises green to 1 and moves red and blue by each other's distance from green. For example,
    /// (0.2, 0.5, 0.8) gives greenBlueDiff 0.3 and greenRedDiff -0.3, so the result is (0.5, 1,
    /// 0.5). greenDiff is only logged.
    /// </summary>
    public void activateColourGreen()
    {
        float oldRed = this.groundColour.r;
        Debug.Log(("oldRed: " + oldRed.ToString()));

        float oldGreen = this.groundColour.g;
        Debug.Log(("oldGreen: " + oldGreen.ToString()));

        float oldBlue = this.groundColour.b;
        Debug.Log(("oldBlue: " + oldBlue.ToString()));

        float greenDiff = 1 - oldGreen;
        Debug.Log(("greendiff: " + greenDiff.ToString()));

        float greenBlueDiff = oldBlue - oldGreen;
        Debug.Log(("greenBlueDiff: " + greenBlueDiff.ToString()));

        float greenRedDiff = oldRed - oldGreen;
        Debug.Log(("greenRedDiff: " + greenRedDiff.ToString()));

        float newRed = oldRed + greenBlueDiff;
        Debug.Log(("newRed: " + newRed.ToString()));

        float newBlue = oldBlue + greenRedDiff;
        Debug.Log(("newBlue: " + newBlue.ToString()));

        float newGreen = 1f;
        Debug.Log(("Colour: " + newRed.ToString() + "," + newGreen.ToString() + "," + newBlue.ToString()));
        setColour(new Color(newRed, newGreen, newBlue, 1));
    }

    /// <summary>
    /// The Color argument from activateColourGreen is converted to Color32, which clamps each
    /// channel to 0–1 and rounds it to 8 bits. renderer.material gives this object its own material
    /// instance.
    /// </summary>
    public void setColour(Color32 colour)
    {
        Renderer renderer = GetComponent<Renderer>();
        renderer.material.SetColor("_Color", colour);
        renderer.material.SetFloat("_Glossiness", 0f);

    }

    /// <summary>
    /// Shifts local x and z by 32 and truncates toward zero, so (-31.6, _, 10.2) becomes cell (0,
    /// 42). Callers must pass points that land inside heightMap.
    /// </summary>
    private (int, int) vectorToGrid(Vector3 vector)
    {
        return ((int)(vector.x + (32)), (int)(vector.z + (32)));
    }

    /// <summary>
    /// Sends value to every T1C1S2 shape on the tile and does nothing when there are none.
    /// </summary>
    public void notifyMirrors(int value)
    {
        if(shapeDictionary.ContainsKey("T1C1S2"))
        {
            foreach(var pair in shapeDictionary["T1C1S2"])
            {
                pair.Value.notify(value);
            }
        }
    }

    /// <summary>
    /// Returns false and leaves the shape untouched when its box overlaps something on the checked
    /// layers. Otherwise it reparents, places and registers the shape and returns true.
    /// </summary>
    public bool adoptShape(Shape shape, Vector3 locationOnQuad)
    {
        // Pushes pending transform changes into physics so CheckBox sees where objects are now.
        Physics.SyncTransforms();
        var (gridX, gridZ) = vectorToGrid(locationOnQuad);
        Debug.Log("Given: " + locationOnQuad.x.ToString() + "," + locationOnQuad.z.ToString());
        Debug.Log("Created: " + gridX.ToString() + "," + gridZ.ToString());
        // Uses the same height formula as generateShapes, so an adopted shape sits at the same
        // height as a spawned one on that cell.
        float heightY = meshHeightCurve.Evaluate(heightMap[gridX, gridZ]) * heightScale + (shape.sizeNum - 1) / 64;
        Bounds shapeBounds = shape.GetComponent<Renderer>().bounds;
        // World-space box centre: the local placement point, transformed, plus the shape
        // renderer's world extents.
        Vector3 localLocationCentre = this.transform.TransformPoint(new Vector3(locationOnQuad.x, heightY, locationOnQuad.z)) + shapeBounds.extents;
        // The box is shrunk by a tiny margin so that faces which only touch, rather than overlap,
        // do not count as a hit.
        Vector3 newHalfExtents = shapeBounds.extents - (Vector3.one * 0.000001f);
         
        Debug.Log("Location Centre:" + localLocationCentre);
        Debug.Log("halfExtents:" + newHalfExtents);
        if (!Physics.CheckBox(localLocationCentre, newHalfExtents, Quaternion.identity, 16896))
        {
            shape.transform.SetParent(this.transform);
            shape.transform.localPosition = new Vector3(locationOnQuad.x, heightY, locationOnQuad.z);
            shape.transform.localRotation = Quaternion.identity;
            addShapeToDictionary(shape);
            // A shape adopted after all three colours are active gets layer 9, matching what
            // notifyColour gave to the existing shapes.
            if(red && green && blue)
            {
                shape.gameObject.layer = 9;
            }
            return true;
        }
        else { return false; }
    }
    /// <summary>
    /// Adding the same instance ID twice throws from Dictionary.Add. The T1C1S2 notification fires
    /// only when the first shape of that code creates its inner dictionary. generateShapes fills
    /// the dictionary directly, so spawned shapes never trigger it.
    /// </summary>
    public void addShapeToDictionary(Shape shape)
    {
        if (shapeDictionary.TryGetValue(shape.code, out var pair))
        {
            pair.Add(shape.GetInstanceID(), shape);
        }
        else
        {
            Dictionary<int, Shape> shapeObject = new Dictionary<int, Shape>();
            shapeObject.Add(shape.GetInstanceID(), shape);
            shapeDictionary.Add(shape.code, shapeObject);
            if (shape.code == "T1C1S2")
            {
                notifySpec("T1C1S3", 1);
                notifySpec("T2C1S2", 1);
                notifySpec("T3C1S1", 1);
            }
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException when no shape of this code is registered. Flags, layers and
    /// notifications change only when the last shape of a code leaves.
    /// </summary>
    public void removeShape(Shape shape)
    {
        var shapes = shapeDictionary[shape.code];
        shapes.Remove(shape.GetInstanceID());
        if (shapes.Count == 0)
        {
            shapeDictionary.Remove(shape.code);
            if (shape.code == "T1C1S3" || shape.code == "T2C1S2" || shape.code == "T3C1S1" || shape.code == "T1C1S2")
            {
                toggleValue(shape.code);
                // Sends the tile back to layer 13, the layer initialise gives it, and all of its
                // shapes to layer 14.
                changeLayers(13, 14);
                // Losing T1C1S2 tells the coloured shapes 0.
                if (shape.code == "T1C1S2")
                {
                    notifySpec("T1C1S3", 0);
                    notifySpec("T2C1S2", 0);
                    notifySpec("T3C1S1", 0);
                }
            }
        }
    }
    /// <summary>
    /// No-op when no shape of specType is registered.
    /// </summary>
    private void notifySpec(string specType, int value = 0)
    {
        if (shapeDictionary.TryGetValue(specType, out var sDictionary))
        {
            foreach (var pair in sDictionary)
            {
                pair.Value.notify(value);
            }
        }
    }
    /// <summary>
    /// Only clears flags. Removing T1C1S2 clears all three.
    /// </summary>
    private void toggleValue(string shapeCode)
    {
        switch (shapeCode)
        {
            case ("T1C1S3"): { red = false; break; }
            case ("T2C1S2"): { green = false; break; }
            case ("T3C1S1"): { blue = false; break; }
            case ("T1C1S2"): { red = false; green = false; blue = false; break; }
        }
    }
    /// <summary>
    /// Follows the same pattern as notifyColour: T3C2S2 shapes are also told the new item layer.
    /// </summary>
    private void changeLayers(int quadLayer, int itemLayer)
    {
        transform.gameObject.layer = quadLayer;
        foreach (var key in shapeDictionary)
        {
            foreach (var id in key.Value)
            {
                id.Value.gameObject.layer = itemLayer;
                if(id.Value.code == "T3C2S2")
                {
                    id.Value.notify(itemLayer);
                }
            }
        }
    }

    //Mesh Generation methods
    async void generateEverything()
    {
        // OnDestroy cancels the token only while this is false.
        this.initialised = false;
        // Starts true and becomes false only after the await succeeds. On cancellation or failure
        // during the height stage, the finally disposes the token source. Because the method is
        // async void, callers cannot await it or catch the rethrown exceptions.
        bool exceptionThrown = true;
        try { heightMap = await quadrantHeightMap2(); exceptionThrown = false; }
        catch (OperationCanceledException) { return; }
        catch (Exception) { exceptionThrown = true; throw; }
        finally { if (exceptionThrown) { generationCancelTokenSource.Dispose(); } }

        // Generate colour map
        for (int i = 0; i < colourMap.Length; i++)
        {
            // Height values become grey levels. With quadSize 64, i = 130 reads heightMap[2, 2].
            float val = heightMap[i % this.quadSize, i / this.quadSize];
            colourMap[i] = new Color(val, val, val);
        }
        quadrantTexture.SetPixels(colourMap);
        quadrantTexture.Apply();
        // generatePlaneMesh reads the heightMap field, so the height stage must have assigned it
        // first.
        try { quadrantMeshData = await generatePlaneMesh(); exceptionThrown = false; }
        catch (OperationCanceledException) { return; }
        catch (Exception) { exceptionThrown = true; throw; }
        finally { if (exceptionThrown) { generationCancelTokenSource.Dispose(); } }
        // The awaits resume on Unity's main-thread context, so the texture, mesh and physics calls
        // here run outside the Task.Run bodies.
        drawMesh(quadrantMeshData, quadrantTexture);

        // Needs heightMap and halfWidth/halfHeight, and places shapes against the collider
        // drawMesh has just set.
        this.generateShapes();
        this.initialised = true;
        // Disposed on success; OnDestroy only cancels while initialised is false.
        this.generationCancelTokenSource.Dispose();
    }

    /// <summary>
    /// Returns null instead of throwing when generation is cancelled.
    /// </summary>
    async Task<float[,]> generateHeightMap()
    {
        float[,] heightValues = null;
        try { heightValues = await quadrantHeightMap2(); }
        catch (OperationCanceledException) { }
        catch (Exception) { throw; }
        return heightValues;
    }

    /// <summary>
    /// Samples one Perlin value per cell. The last row and column are pinned to the next tile's
    /// first sample, so neighbouring tiles share edge heights.
    /// </summary>
    async Task<float[,]> quadrantHeightMap2()
    {
        float[,] result = null;
        bool exceptionThrown = true;
        try
        {
            // The token given to Task.Run cancels the task only if it has not started yet. This
            // body never checks the token, so once it is running it fills the whole grid.
            result = await Task.Run(() =>
            {
                int resultSize = this.quadSize;
                float[,] values = new float[resultSize, resultSize];
                float maxValue = float.MinValue;
                float step = 0.15f;
                for (int x = 0; x < this.quadSize; x++)
                {
                    for (int z = 0; z < this.quadSize; z++)
                    {
                        // Integer division: with quadSize 64 and quadX 126, fixedQuadX is 2.
                        int fixedQuadX = quadX / (this.quadSize - 1);
                        int fixedQuadZ = quadZ / (this.quadSize - 1);
                        float tempX;
                        if (z == (this.quadSize - 1))
                        {
                            tempX = (fixedQuadX + 0.5f) * step;
                        }
                        else
                        {
                            // For fixedQuadX 2 and step 0.15, z = 0 gives (2 - 0.5) × 0.15 =
                            // 0.225. The pinned edge gives (2 + 0.5) × 0.15 = 0.375, which equals
                            // z = 0 of tile 3: (3 - 0.5) × 0.15.
                            tempX = (fixedQuadX + ((float)z / (float)this.quadSize) - 0.5f) * step;
                        }
                        float tempZ;
                        if (x == (this.quadSize - 1))
                        {
                            tempZ = (fixedQuadZ + 0.5f) * step;
                        }
                        else
                        {
                            tempZ = (fixedQuadZ + ((float)x / (float)this.quadSize) - 0.5f) * step;

                        }


                        float thisHeight = Mathf.PerlinNoise(tempX, tempZ);

                        // The first index follows the X sample and the second the Z sample,
                        // matching heightMap[x, z] elsewhere.
                        values[z, x] = thisHeight;

                        if (thisHeight > maxValue)
                        {
                            maxValue = thisHeight;
                        }
                    }
                }

                // Set inside the task body, so the check after the await only passes when the
                // lambda ran to its end.
                exceptionThrown = false;
                return values;
            }, generationCancelTokenSource.Token);
        }
        catch (OperationCanceledException) {
            exceptionThrown = true;
            throw;
        }
        catch (Exception)
        {
            throw;
        }
        if (!exceptionThrown) { return result; }
        else { throw new ArgumentException("Quadrant["+quadX+","+quadZ+"]: quadrantHeightMap: Impossible Code Location"); }
    }

    /* Generate HeightMap */
    async Task<float[,]> quadrantHeightMap()
    {
        // Fractal version: sums the octaves with amplitude scaled by persistance and frequency by
        // lacunarity, then normalises.
        float[,] result = null;
        bool exceptionThrown = true;
        try
        {
            result = await Task.Run(() =>
            {
            float[,] values = new float[this.quadSize, this.quadSize];
            float maxValue = float.MinValue, minValue = float.MaxValue;
            float halfWidth = (this.quadSize) / 2f;
            float halfHeight = (this.quadSize) / 2f;
            for (int z = 0; z < this.quadSize; z++)
            {
                for (int x = 0; x < this.quadSize; x++)
                {
                    float amplitude = 1;
                    float frequency = 1;
                    float savedNoise = 0;
                    for (int o = 0; o < this.octaves; o++)
                    {
                        // Checked once per octave, so cancellation stops this task partway
                        // through.
                        generationCancelTokenSource.Token.ThrowIfCancellationRequested();
                        // frequency scales only the offset term. The centred x - halfWidth is
                        // added unscaled.
                        float sampleX = x - halfWidth + (this.octaveValues[o].x + this.offset.x) / this.noiseScale * frequency;
                        float sampleZ = z - halfWidth + (this.octaveValues[o].y + this.offset.y) / this.noiseScale * frequency;
                        float noise = Mathf.PerlinNoise(sampleX, sampleZ) * 2 - 1; // 0 to 1 — -1 to 1
                        values[x, z] = noise;
                        savedNoise = savedNoise + noise * amplitude;

                        amplitude *= this.persistance;
                        frequency *= this.lacunarity;
                    }
                    if (savedNoise > maxValue)
                    {
                        maxValue = savedNoise;
                    }
                    else if (savedNoise < minValue)
                    {
                        minValue = savedNoise;
                    }
                    values[x, z] = savedNoise;
                }
            }
            for (int z = 0; z < this.quadSize; z++)
            {
                for (int x = 0; x < this.quadSize; x++)
                {
                    // With maxPossibleHeight 1.75 the divisor is 2 × 1.75 / 1.75 = 2, so (v + 1) /
                    // 2 maps -1..1 onto 0..1.
                    float normalisedHeight = (values[x, z] + 1) / (2f * maxPossibleHeight / 1.75f);
                    values[x, z] = normalisedHeight;
                }
            }
            exceptionThrown = false;
            return values;
            }, generationCancelTokenSource.Token);
        }
        catch (OperationCanceledException) {
            exceptionThrown = true;
            throw;
        }
        catch (Exception)
        {
            throw;
        }
        if (!exceptionThrown) { return result; }
        else { throw new ArgumentException("Quadrant[" + quadX + "," + quadZ + "]: quadrantHeightMap: Impossible Code Location"); }
    }

    void OnDestroy()
    {
        // Once initialised is true, generateEverything has already disposed the source, and Cancel
        // on a disposed source throws ObjectDisposedException.
        if (!initialised)
        {
            // Cancels in-flight generation so background tasks stop at their next
            // ThrowIfCancellationRequested. The source is not disposed here, since that work may
            // still read it; generateEverything disposes it when the cancelled work returns.
            generationCancelTokenSource.Cancel();
        }
    }
    /// <summary>
    /// Runs only on a finished tile. It reloads world settings but keeps quadX/quadZ, biome,
    /// groundColour, halfWidth/halfHeight and the existing shapeDictionary entries. Newly spawned
    /// shapes are added alongside those entries.
    /// </summary>
    public void reInitialise(WorldVariableHolder worldVariables)
    {
        if (initialised)
        {
            this.initialised = false;
            this.shapeValues = worldVariables.shapeValues;
            this.quadSize = worldVariables.quadrantSize;
            this.colourMap = new Color[this.quadSize * this.quadSize];
            this.worldHeightSeed = worldVariables.heightSeed;
            this.worldShapeLocationSeed = worldVariables.shapeLocationSeed;
            this.worldBiomeSeed = worldVariables.biomeSeed;
            this.worldDiamondLocationSeed = worldVariables.diamondLocationSeed;
            this.quadrantTexture = new Texture2D(this.quadSize, this.quadSize);
            this.quadrantTexture.filterMode = FilterMode.Point;
            this.quadrantTexture.wrapMode = TextureWrapMode.Clamp;
            // With quadX 126, quadZ 0 and quadSize 64, the offset is (190, 64).
            this.offset = new Vector2(this.quadX, this.quadZ);
            this.offset += Vector2.one * this.quadSize;
            this.octaveValues = worldVariables.octaveValues;
            this.octaves = worldVariables.octaves;
            this.maxPossibleHeight = worldVariables.maxPossibleHeight;
            this.persistance = worldVariables.persistance;
            this.noiseScale = worldVariables.noiseScale;
            // Copies the keys so this tile's curve is a separate object from the world curve.
            this.meshHeightCurve = new AnimationCurve(worldVariables.meshHeightCurve.keys);
            // A new source is needed because the previous one was disposed when the last
            // generation finished.
            this.generationCancelTokenSource = new CancellationTokenSource();
            
            
            this.generateEverything();

        }
    }
    /// <summary>
    /// Regenerates the octave offsets from worldHeightSeed, so the same seed and octave count
    /// always produce the same offsets. It recomputes maxPossibleHeight and keeps the current
    /// quadSize and noise settings.
    /// </summary>
    public void reInitialiseSelf()
    {
        if (initialised)
        {
            this.initialised = false;
            this.colourMap = new Color[this.quadSize * this.quadSize];
            maxPossibleHeight = 0;
            float amplitude = 1;
            // Generate global variables
            System.Random rand = new System.Random(this.worldHeightSeed);
            this.octaveValues = new Vector2[this.octaves];
            for (int i = 0; i < this.octaves; i++)
            {
                this.octaveValues[i] = new Vector2(
                    rand.Next(-100000, 100000),
                    rand.Next(-100000, 100000));
                // Accumulates amplitudes: 3 octaves at persistance 0.5 give 1 + 0.5 + 0.25 = 1.75.
                maxPossibleHeight += amplitude;
                amplitude *= this.persistance;
            }
            this.quadrantTexture = new Texture2D(this.quadSize, this.quadSize);
            this.quadrantTexture.filterMode = FilterMode.Point;
            this.quadrantTexture.wrapMode = TextureWrapMode.Clamp;
            this.generationCancelTokenSource = new CancellationTokenSource();
            this.generateEverything();

        }
    }
    public void OnValidate()
    {
    }
    /// <summary>
    /// Entry point for a new tile. The reInitialise methods do nothing until the generation started
    /// here completes and sets initialised.
    /// </summary>
    public void initialise(int quadX, int quadZ, Biome biome, WorldVariableHolder worldVariables)
    {
        this.initialised = false;
        this.gameObject.layer = 13;
        //Initialise fields
        this.quadX = quadX;
        this.quadZ = quadZ;
        this.biome = biome;
        this.quadSize = worldVariables.quadrantSize;
        this.worldHeightSeed = worldVariables.heightSeed;
        this.worldShapeLocationSeed = worldVariables.shapeLocationSeed;
        this.worldBiomeSeed = worldVariables.biomeSeed;
        this.worldDiamondLocationSeed = worldVariables.diamondLocationSeed;
        this.groundColour = biome.groundColour;

        this.colourMap = new Color[this.quadSize * this.quadSize];
        this.quadrantTexture = new Texture2D(this.quadSize, this.quadSize);
        this.quadrantTexture.filterMode = FilterMode.Point;
        this.quadrantTexture.wrapMode = TextureWrapMode.Clamp;

        this.offset = new Vector2(this.quadX, this.quadZ);
        this.offset += Vector2.one * this.quadSize;
        this.octaveValues = worldVariables.octaveValues;
        this.octaves = worldVariables.octaves;
        this.maxPossibleHeight = worldVariables.maxPossibleHeight;
        this.persistance = worldVariables.persistance;
        this.noiseScale = worldVariables.noiseScale;
        this.meshHeightCurve = new AnimationCurve(worldVariables.meshHeightCurve.keys);
        this.shapeValues = worldVariables.shapeValues;
        // Initialise Components and Variables
        this.gameObject.AddComponent<MeshFilter>();
        this.gameObject.AddComponent<MeshRenderer>();
        this.gameObject.AddComponent<MeshCollider>();
        // The Renderer found here is the MeshRenderer added just above.
        this.planeTextureRenderer = this.gameObject.GetComponent<Renderer>();
        this.planeMeshFilter = this.gameObject.GetComponent<MeshFilter>();
        this.planeMeshCollider = this.gameObject.GetComponent<MeshCollider>();
        this.generationCancelTokenSource = new CancellationTokenSource();
        // Centres the grid: with quadSize 64, cell 0 sits at -31.5 and cell 63 at 31.5, matching
        // the vertex positions in generatePlaneMesh.
        this.halfWidth = (this.quadSize - 1) / 2f;
        this.halfHeight = (this.quadSize - 1) / 2f;
        this.generateEverything();
    }
    public void requestGenerateHeightMap(Action<float[,]> callback)
    {

    }
    public void onHeightMapReceived(float[,] heightMap)
    {

    }
    public float[,] generateNoiseMap()
    {
        // offset already contains quadSize, so the offset passed here is the tile coordinates plus
        // 2 × quadSize.
        return Algorithms.sebPerlinNoiseMap(
            this.quadSize,
            this.quadSize,
            this.worldHeightSeed,
            this.noiseScale,
            this.octaves,
            this.persistance,
            this.lacunarity,
            (Vector2.one * this.quadSize) + this.offset); // World Offset type thing
    }

    public void drawMesh(QuadrantMesh meshData, Texture2D texture)
    {
        this.planeMeshFilter.mesh = meshData.createMesh();
        // The collider uses the same mesh the filter displays.
        this.planeMeshCollider.sharedMesh = this.planeMeshFilter.mesh;
        this.planeTextureRenderer.material.mainTexture = texture;
        this.setMaterial();
    }

    //Quadrant methods
    public void setMaterial()
    {
        // Reapplies the biome ground colour on every drawMesh call, replacing a colour set earlier
        // through setColour.
        Renderer renderer = this.GetComponent<Renderer>();
        Color colour = this.groundColour;
        renderer.material.SetColor("_Color", colour);
        renderer.material.SetFloat("_Glossiness", 0f);

    }

    async Task<QuadrantMesh> generatePlaneMesh()
    {
        QuadrantMesh result = null;
        bool exceptionThrown = true;
        try
        {
            result = await Task.Run(() =>
            {
                int width = heightMap.GetLength(0);
                int height = heightMap.GetLength(1);
                float topLeftMeshX = (width - 1) / 2f;
                float topLeftMeshZ = (height - 1) / 2f;
                // levelOfDetail 0 keeps every sample, and 2 keeps every 4th one.
                int meshSimpIncrement = (this.levelOfDetail == 0) ? 1 : (int)Mathf.Pow(2, this.levelOfDetail); // Quadrants can be specifically used for different levels of detail
                // With width 64 and increment 1 there are 64 vertices per row.
                int verticesPerLine = (width - 1) / meshSimpIncrement + 1; 
                QuadrantMesh newMesh = new QuadrantMesh(width, height);
                int i = 0;
                for (int z = 0; z < height; z += meshSimpIncrement)
                {
                    for (int x = 0; x < width; x += meshSimpIncrement)
                    {
                        // Checked once per vertex, so a cancelled mesh build stops partway
                        // through.
                        generationCancelTokenSource.Token.ThrowIfCancellationRequested();
                        newMesh.vertices[i] = new Vector3(x - topLeftMeshX, this.meshHeightCurve.Evaluate(this.heightMap[x, z]) * this.heightScale, z - topLeftMeshZ);
                        newMesh.uvs[i] = new Vector2(x / (float)width, z / (float)height);
                        // Each cell except the last row and column adds two triangles. With 64
                        // vertices per line, i = 0 gives (0, 65, 64) and (65, 0, 1).
                        if (x < (width - 1) && (z < height - 1))
                        {
                            newMesh.addTriangle(i, i + verticesPerLine + 1, i + verticesPerLine);
                            newMesh.addTriangle(i + verticesPerLine + 1, i, i + 1);
                        }
                        i += 1;
                    }
                }
                exceptionThrown = false;
                return newMesh;
            }, generationCancelTokenSource.Token);
        }
        catch (OperationCanceledException) {
            exceptionThrown = true;
            throw;
        }
        catch (Exception) {
            throw;
        }
        if (!exceptionThrown) { return result; }
        else { throw new ArgumentException("Quadrant[" + quadX + "," + quadZ + "]: generatePlaneMesh: Impossible Code Location"); }
    }
    /// <summary>
    /// Hashes every cell with the tile coordinates and location seed, and asks shapeValues for a
    /// shape only when all three hash values are within the max thresholds.
    /// </summary>
    private void generateShapes()
    {
        for (int i = 0; i < this.quadSize; i++)
        {
            for (int j = 0; j < this.quadSize; j++)
            {
                int[] validationArr = Algorithms.spookyHashV2(i, j, quadX, quadZ, this.worldShapeLocationSeed);
                ShapeConfig shapeConfig = null;
                if (validationArr[2] <= s3Max)
                {
                    if(validationArr[1] <= c4Max)
                    {
                        if(validationArr[0] <= t3Max)
                        {
                            shapeConfig = this.shapeValues.chooseShape(validationArr[0], validationArr[1], validationArr[2]);
                        }
                    }
                }
                if (shapeConfig != null)
                {
                    var shapeToSpawn = createShape(shapeConfig);
                    Physics.SyncTransforms();
                    float size = shapeToSpawn.sizeNum;

                    float heightY = meshHeightCurve.Evaluate(this.heightMap[i, j]) * heightScale + (shapeToSpawn.sizeNum - 1) / 64; // -1 due to the bounds extending by 0.5m all around it
                    Vector3 shapePosition = new Vector3(i - this.halfWidth, heightY, j - this.halfHeight);
                    // Half extents are size² on each axis: size 2 gives (4, 4, 4), and the box
                    // centre is shapePosition minus (2, 2, 2).
                    Vector3 thisHalfSize = new Vector3(size * size, size * size, size * size);
                    Vector3 offset = (shapePosition - Vector3.Scale(thisHalfSize, new Vector3(0.5f, 0.5f, 0.5f)));
                    if (!Physics.CheckBox(
                        this.transform.TransformPoint(offset),
                        thisHalfSize,
                        Quaternion.identity,
                        16896))
                    {
                        shapeToSpawn.transform.parent = this.transform;
                        shapeToSpawn.transform.localPosition = shapePosition;
                        // The tilt comes from UnityEngine.Random, not from the location seed.
                        shapeToSpawn.transform.Rotate(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f));
                        shapeToSpawn.transform.localScale = new Vector3(size, size, size);
                        if (this.shapeDictionary.ContainsKey(shapeToSpawn.code))
                        {
                            

                            this.shapeDictionary[shapeToSpawn.code].Add(shapeToSpawn.GetInstanceID(), shapeToSpawn);
                        }

                        else
                        {
                            Dictionary<int, Shape> shapeObject = new Dictionary<int, Shape>();
                            shapeObject.Add(shapeToSpawn.GetInstanceID(), shapeToSpawn);
                            this.shapeDictionary.Add(shapeToSpawn.code, shapeObject);
                        }
                    }
                    else { DestroyImmediate(shapeToSpawn.gameObject); shapeToSpawn = null; }
                }
            }
        }
        // Makes the newly parented shapes visible to later physics queries.
        Physics.SyncTransforms();
    }
    Shape createShape(ShapeConfig shapeConfig)
    {
        // Looks up the creation delegate by its createFunction name and creates the shape in the
        // waiting mode. If the lookup or creation throws, the config is logged and the exception
        // rethrown.
        try { return shapeValues.shapeDelegates[shapeConfig.createFunction](shapeConfig, (int)QuadrantModes.waiting); }
        catch
        {
            Debug.Log(shapeConfig.id + ":" + shapeConfig.name + ":" + shapeConfig.createFunction);
            throw;
        }
    }
    Shape createParticularShape<Tparam>(string label) where Tparam : Shape
    {
        // Creates a new GameObject named label and returns the Tparam component added to it.
        return new GameObject(label).AddComponent<Tparam>();
    }
}
