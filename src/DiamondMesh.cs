/*
 * Builds a double pyramid mesh. It has a square base at y=0, four upper triangles meeting at an
 * apex at height +1 and four lower triangles meeting at height -1, all times the scale. The base
 * gets four vertices and each side face gets three of its own, 28 in total. The vertex, UV and
 * index arrays must stay aligned by index.
 */
using UnityEngine;

/// <summary>
/// Square base with a pyramid on top and one below; both apexes sit over the base centre.
/// </summary>
public class DiamondMesh : ShapeMesh
{
    /// <summary>
    /// Vertices 4 to 15 are the upper faces, each ending in the top apex (0.5, 1, 0.5). Vertices 16
    /// to 27 repeat the same base edges with the bottom apex (0.5, -1, 0.5). Scalar multiplies
    /// every vertex, so the apexes land at plus and minus scalar.
    /// </summary>
    public Vector3[] verticeCreator(float scalar) {
        return new Vector3[] {
            // base
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(0, 0, 1), scalar * new Vector3(1, 0, 1), scalar * new Vector3(1, 0, 0),
            // upper faces
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(0, 0, 1), scalar * new Vector3(0.5f, 1, 0.5f),
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(1, 0, 0), scalar * new Vector3(0.5f, 1, 0.5f),
            scalar * new Vector3(1, 0, 1), scalar * new Vector3(0, 0, 1), scalar * new Vector3(0.5f, 1, 0.5f),
            scalar * new Vector3(1, 0, 1), scalar * new Vector3(1, 0, 0), scalar * new Vector3(0.5f, 1, 0.5f),
            // lower faces
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(0, 0, 1), scalar * new Vector3(0.5f, -1, 0.5f),
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(1, 0, 0), scalar * new Vector3(0.5f, -1, 0.5f),
            scalar * new Vector3(1, 0, 1), scalar * new Vector3(0, 0, 1), scalar * new Vector3(0.5f, -1, 0.5f),
            scalar * new Vector3(1, 0, 1), scalar * new Vector3(1, 0, 0), scalar * new Vector3(0.5f, -1, 0.5f)
        };
    }

    /// <summary>
    /// Indices 0 to 27 match the 28 vertices of verticeCreator.
    /// </summary>
    public int[] triangleCreator() {
        // The base uses the cube's bottom-face pair. Some side triples are reversed (9,8,7 after
        // 4,5,6) so that every upper face runs along its base edge in the same direction around
        // the square: 000 to 001, 001 to 101, 101 to 100, then 100 to 000. The lower faces run the
        // opposite way, so their winding is flipped relative to the upper ones.
        return new int[] {
            2, 1, 0, 0, 3, 2,
            4, 5, 6,
            9, 8, 7,
            12, 11, 10,
            13, 14, 15,
            18, 17, 16,
            19, 20, 21,
            22, 23, 24,
            27, 26, 25
        };
    }

    /// <summary>
    /// Gives one UV per vertex, 28 in all. Base corners use u of 0 or 1, the top apex uses (0.5, 1)
    /// and the bottom apex uses (-0.5, -1).
    /// </summary>
    public Vector2[] uvCreator() {
        return new Vector2[] {
            new Vector2(0, 0), new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 0),
            new Vector2(0, 0), new Vector2(0, 0), new Vector2(0.5f, 1),
            new Vector2(0, 0), new Vector2(1, 0), new Vector2(0.5f, 1),
            new Vector2(1, 0), new Vector2(0, 0), new Vector2(0.5f, 1),
            new Vector2(1, 0), new Vector2(1, 0), new Vector2(0.5f, 1),
            new Vector2(0, 0), new Vector2(0, 0), new Vector2(-0.5f, -1),
            new Vector2(0, 0), new Vector2(1, 0), new Vector2(-0.5f, -1),
            new Vector2(1, 0), new Vector2(0, 0), new Vector2(-0.5f, -1),
            new Vector2(1, 0), new Vector2(1, 0), new Vector2(-0.5f, -1)
        };
    }
}
