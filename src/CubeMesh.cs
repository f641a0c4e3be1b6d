/*
 * Builds a unit cube mesh, scaled by a factor, as three parallel arrays: 24 vertices, 36 triangle
 * indices and 24 UV coordinates. Each face has its own four vertices rather than sharing corners
 * with other faces. The arrays line up by index, so vertex n, UV n and every index that refers to
 * n must keep the same face order across all three methods.
 */
using UnityEngine;

public class CubeMesh : ShapeMesh
{
    /// <summary>
    /// Each corner is multiplied by scalar, so scalar 2 gives a cube spanning 0 to 2 on every axis
    /// with one corner at the origin.
    /// </summary>
    public Vector3[] verticeCreator(float scalar) {
        return new Vector3[] {
            // bottom
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(0, 0, 1), scalar * new Vector3(1, 0, 1), scalar * new Vector3(1, 0, 0),
            // left
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(0, 0, 1), scalar * new Vector3(0, 1, 1), scalar * new Vector3(0, 1, 0),
            // front
            scalar * new Vector3(0, 0, 0), scalar * new Vector3(0, 1, 0), scalar * new Vector3(1, 1, 0), scalar * new Vector3(1, 0, 0),
            // right
            scalar * new Vector3(1, 0, 0), scalar * new Vector3(1, 1, 0), scalar * new Vector3(1, 1, 1), scalar * new Vector3(1, 0, 1),
            // back
            scalar * new Vector3(1, 0, 1), scalar * new Vector3(1, 1, 1), scalar * new Vector3(0, 1, 1), scalar * new Vector3(0, 0, 1),
            // top
            scalar * new Vector3(0, 1, 0), scalar * new Vector3(0, 1, 1), scalar * new Vector3(1, 1, 1), scalar * new Vector3(1, 1, 0)
        };
    }

    /// <summary>
    /// Each face with vertices k to k+3 becomes two triangles, (k+2, k+1, k) and (k, k+3, k+2). For
    /// example, the bottom face uses 2,1,0 and 0,3,2. The order within each triple sets the
    /// winding, which Unity uses to decide which side of the triangle is drawn.
    /// </summary>
    public int[] triangleCreator() {
        return new int[] {
            2, 1, 0, 0, 3, 2,
            4, 5, 6, 6, 7, 4,
            8, 9, 10, 10, 11, 8,
            12, 13, 14, 14, 15, 12,
            16, 17, 18, 18, 19, 16,
            20, 21, 22, 22, 23, 20
        };
    }

    /// <summary>
    /// Gives one coordinate per vertex, 24 in all, in the same face order as verticeCreator.
    /// </summary>
    public Vector2[] uvCreator() {
        return new Vector2[] {
            new Vector2(0, 0), new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 0),
            new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 1), new Vector2(0, 1),
            new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0),
            new Vector2(1, 0), new Vector2(1, 1), new Vector2(1, 1), new Vector2(1, 0),
            new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1), new Vector2(0, 0),
            new Vector2(0, 1), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 1)
        };
    }
}
