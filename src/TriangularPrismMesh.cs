/*
 * Builds a square-based pyramid: a base quad at y=0 and four triangles meeting at an apex at (0.5,
 * 1, 0.5) times the scale. It has 16 vertices, 18 indices and 16 UVs, aligned by index, matching
 * the upper half of DiamondMesh.
 */
using UnityEngine;

public class TriangularPrismMesh : ShapeMesh
{
    /// <summary>
    /// Four base vertices, then three per side face, with the apex last in each triple; scalar
    /// multiplies every one.
    /// </summary>
    public Vector3[] verticeCreator(float scalar) {
        return new Vector3[] {
            // base
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(0, 0, 1), scalar * new Vector3(1, 0, 1), scalar * new Vector3(1, 0, 0),
            // sides
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(0, 0, 1), scalar * new Vector3(0.5f, 1, 0.5f),
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(1, 0, 0), scalar * new Vector3(0.5f, 1, 0.5f),
            scalar * new Vector3(1, 0, 1), scalar * new Vector3(0, 0, 1), scalar * new Vector3(0.5f, 1, 0.5f),
            scalar * new Vector3(1, 0, 1), scalar * new Vector3(1, 0, 0), scalar * new Vector3(0.5f, 1, 0.5f)
        };
    }

    /// <summary>
    /// The side triples alternate their order (4,5,6 then 9,8,7, and so on) so each face runs along
    /// its base edge in the same direction around the square, which gives all four sides the same
    /// winding.
    /// </summary>
    public int[] triangleCreator() {
        return new int[] {
            2, 1, 0, 0, 3, 2,
            4, 5, 6,
            9, 8, 7,
            12, 11, 10,
            13, 14, 15
        };
    }

    /// <summary>
    /// Gives one UV per vertex in the same order, with (0.5, 1) at each apex.
    /// </summary>
    public Vector2[] uvCreator() {
        return new Vector2[] {
            new Vector2(0, 0), new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 0),
            new Vector2(0, 0), new Vector2(0, 0), new Vector2(0.5f, 1),
            new Vector2(0, 0), new Vector2(1, 0), new Vector2(0.5f, 1),
            new Vector2(1, 0), new Vector2(0, 0), new Vector2(0.5f, 1),
            new Vector2(1, 0), new Vector2(1, 0), new Vector2(0.5f, 1)
        };
    }
}
