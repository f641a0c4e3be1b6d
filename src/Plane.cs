using UnityEngine;

/// <summary>
/// One-unit flat tile of the biome grids, lying in x-z and facing up, showing its colour.
/// </summary>
public class Plane : MonoBehaviour
{
    public Color32 colour;

    private Renderer planeRenderer;

    /// <summary>
    /// Builds the quad and its renderer here, so applyColour works even before Start.
    /// </summary>
    void Awake()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(-0.5f, 0, 0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, -0.5f) };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        gameObject.AddComponent<MeshFilter>().mesh = mesh;
        planeRenderer = gameObject.AddComponent<MeshRenderer>();
    }

    // Shows a colour set right after AddComponent, for callers that never call applyColour.
    void Start()
    {
        applyColour();
    }

    public void applyColour()
    {
        planeRenderer.material.SetColor("_Color", colour);
    }
}
