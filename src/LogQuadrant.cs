/*
 * Builds a flat 65 by 65 vertex grid mesh, centred on the object, with a point-filtered two-colour
 * checker texture, and can switch its material to translucent alpha blending. Awake adds the mesh
 * components, fills and applies the texture, then calls createMesh, which fills a QuadrantMesh and
 * hands its mesh to the MeshFilter. Other components fill shapeDictionary with placed shapes and
 * their bounds, keyed by shape id.
 */
using UnityEngine;

using System.Collections.Generic;

public class LogQuadrant : MonoBehaviour
{
    public Dictionary<string, Dictionary<Shape, Bounds>> shapeDictionary = new Dictionary<string, Dictionary<Shape, Bounds>>();
    private QuadrantMesh quadrantMeshData;
    int quadSize = 65;
    public Color lightColour;
    public Color darkColour;

    public bool background;

    void Awake()
    {
        this.gameObject.AddComponent<MeshFilter>();
        this.gameObject.AddComponent<MeshRenderer>();

        Texture2D gridTexture = new Texture2D(quadSize, quadSize);
        gridTexture.filterMode = FilterMode.Point;
        gridTexture.wrapMode = TextureWrapMode.Clamp;

        // Colours alternate by flat pixel index. Because 65 is odd, each row starts on the
        // opposite colour to the row before: index 0 is dark and index 65, the next row's first
        // pixel, is light. This gives a checkerboard.
        Color[] colourMap = new Color[quadSize * quadSize];
        for (int i = 0; i < colourMap.Length; i++)
        {
            if (i % 2 == 0)
            {
                colourMap[i] = darkColour;
            }
            else
            {
                colourMap[i] = lightColour;
            }
        }

        gridTexture.SetPixels(colourMap);
        gridTexture.Apply();

        Renderer rend = this.gameObject.GetComponent<Renderer>();
        rend.material.mainTexture = gridTexture;

        createMesh();

        // Sets the material up for alpha blending: a white tint at alpha 78 of 255, source-alpha
        // blending, no depth writes and render queue 3000, so the grid draws see-through after
        // opaque geometry.
        if (background)
        {
            Color32 col_32 = new Color32(255, 255, 255, 78);
            rend.material.SetColor("_Color", col_32);

            rend.material.SetFloat("_Mode", 3);

            rend.material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            rend.material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);

            rend.material.SetInt("_ZWrite", 0);

            rend.material.DisableKeyword("_ALPHATEST_ON");
            rend.material.EnableKeyword("_ALPHABLEND_ON");
            rend.material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            rend.material.renderQueue = 3000;
        }
    }

    void createMesh()
    {

        int width = quadSize;
        int depth = quadSize;
        // This is half the span, 32 for 65 points, so vertices run from -32 to 32 on x and z
        // around the object's origin.
        float widthOver2 = (width - 1) / 2f;
        float depthOver2 = (depth - 1) / 2f;
        int triangleCounter = width;

        quadrantMeshData = new QuadrantMesh(width, depth);

        int vertsIndex = 0;
        for (int curr = 0; curr < depth; curr++)
        { //curr = currentPointHeight
            for (int line = 0; line < width; line++)
            { //currPointWidth

                quadrantMeshData.vertices[vertsIndex] = new Vector3(line - widthOver2, 0, curr - depthOver2);

                quadrantMeshData.uvs[vertsIndex] = new Vector2((float)line / width, (float)curr / depth);

                // Each vertex outside the last row and last column owns one cell: two triangles
                // joining it, its right neighbour and the two vertices one row up. At vertsIndex 0
                // these are (0, 66, 65) and (66, 0, 1).
                if (line < width - 1 && curr < depth - 1)
                {
                    quadrantMeshData.addTriangle(vertsIndex, vertsIndex + triangleCounter + 1, vertsIndex + triangleCounter);
                    quadrantMeshData.addTriangle(vertsIndex + triangleCounter + 1, vertsIndex, vertsIndex + 1);
                }

                vertsIndex++;
            }
        }

        Mesh quadMesh = quadrantMeshData.createMesh();

        gameObject.GetComponent<MeshFilter>().mesh = quadMesh;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
