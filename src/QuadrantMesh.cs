/*
 * Holds the vertex, UV and triangle arrays for a grid of meshWidth by meshHeight vertices. A
 * caller fills the arrays and adds triangles one at a time, then createMesh turns them into a
 * Unity Mesh.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class QuadrantMesh
{
    public Vector3[] vertices;
    public int[] triangles;
    public Vector2[] uvs;

    private int triangleIndex;

    public QuadrantMesh(int meshWidth, int meshHeight) {
        vertices = new Vector3[meshWidth * meshHeight];
        // A w by h vertex grid has (w-1)(h-1) cells, each drawn as two triangles of three indices;
        // a 3 by 3 grid gives 24 indices.
        triangles = new int[(meshWidth - 1) * (meshHeight - 1) * 6];
        uvs = new Vector2[meshWidth * meshHeight];
    }

    /// <summary>
    /// Stores the indices in reverse order (c, b, a), which flips the winding of the triangle as
    /// given. It then moves the write cursor on by three. More than (w-1)(h-1)*2 calls run past the
    /// end of the array.
    /// </summary>
    public void addTriangle(int a, int b, int c) {
        triangles[triangleIndex] = c;
        triangles[triangleIndex + 1] = b;
        triangles[triangleIndex + 2] = a;
        triangleIndex += 3;
    }

    public Mesh createMesh() {
        // UInt32 indices let the mesh address more than 65535 vertices. Normals and bounds are
        // recalculated only after the arrays have been assigned.
        Mesh mesh = new Mesh() {
            indexFormat = IndexFormat.UInt32,
            vertices = vertices,
            triangles = triangles,
            uv = uvs
        };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }
}
