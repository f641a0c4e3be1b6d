/*
 * Defines how a shape supplies its vertices, triangles and UVs.
 */
using UnityEngine;

public delegate void shapeDelegate(ShapeConfig shapeConfig);
public interface ShapeMesh
{
    Vector3[] verticeCreator(float scalar);
    int[] triangleCreator();
    Vector2[] uvCreator();
}
