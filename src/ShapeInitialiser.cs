using UnityEngine;

/// <summary>
/// Starts the lighter initialise overload on an existing shape from values set in the inspector.
/// </summary>
public class ShapeInitialiser : MonoBehaviour
{
    public Shape shapeScript;

    public ShapeConfig shapeConfig;

    public ShapeMesh shapeMesh;

    public int mode;
    // Start is called before the first frame update
    void Start()
    {
        // Runs in Start, so the shape is not ready until after the first Awake pass.
        shapeScript.initialise(shapeConfig, mode);
    }
}
