/*
 * Base component for shapes. It copies a ShapeConfig's identifiers, builds a procedural mesh from
 * a ShapeMesh, loads a material from Resources and tints it from the global palette. initialise
 * runs virtual setup steps in a fixed order, and subclasses override these steps one by one.
 * setMode sends 0, 2, 3 and 4 to the matching set hooks, which set the object's layer and
 * material. notify and most hooks are empty or minimal here so subclasses can react in their own
 * way.
 */
using UnityEngine;

public abstract class Shape : MonoBehaviour
{
    //Public Variables
    public float size { get; set; }
    public Color32 colour { get; set; }

    public float sizeNum { get; set; }
    public int colourNum { get; set; }
    public int typeNum { get; set; }
    public string shapeName { get; set; }
    public string code { get; set; }

    public string shapeMaterial { get; set; }

    public ShapeMesh shapeMesh { get; set; }

    protected MeshRenderer meshRend;

    public Renderer shapeRenderer;

    public Bounds globalBounds;

    public int mode;

    public ShapeConfig shapeConfig;

    public float spinSpeed = 0.0f;

    /// <summary>
    /// The order matters. valueSetup picks shapeMaterial and the layer, setUpMeshComponents needs
    /// shapeMesh already stored to build geometry, and bounds can be read only once a renderer
    /// exists. setMaterial then loads the chosen path, and setColour runs last so it tints the
    /// final material.
    /// </summary>
    public virtual void initialise(ShapeConfig shapeConfig, ShapeMesh shapeMesh, int mode=0)
    {
        this.mode = mode;
        this.shapeConfig = shapeConfig;
        this.shapeName = shapeConfig.name;
        this.code = shapeConfig.id;
        this.typeNum = shapeConfig.T;
        this.colourNum = shapeConfig.C;
        this.sizeNum = shapeConfig.S;

        this.shapeMesh = shapeMesh;

        valueSetup();
        setUpMeshComponents();
        this.shapeRenderer = GetComponent<Renderer>();
        // Captured once here; later moves or mode changes do not update it.
        this.globalBounds = shapeRenderer.bounds;
        setMaterial();

        setColour(ShapeValues.globalPalette.getColour(this.colourNum));
    }

    /// <summary>
    /// Variant for objects that already carry a Renderer: it adds no components and skips
    /// setMaterial, setting only values, bounds and colour.
    /// </summary>
    public virtual void initialise(ShapeConfig shapeConfig, int mode=0)
    {
        this.mode = mode;
        this.shapeConfig = shapeConfig;
        this.shapeName = shapeConfig.name;
        this.code = shapeConfig.id;
        this.typeNum = shapeConfig.T;
        this.colourNum = shapeConfig.C;
        this.sizeNum = shapeConfig.S;

        valueSetup();
        this.shapeRenderer = GetComponent<Renderer>();
        this.globalBounds = shapeRenderer.bounds;
        setColour(ShapeValues.globalPalette.getColour(this.colourNum));
    }

    public bool combine;

    public virtual void setMode(int mode)
    {
        this.mode = mode;
        // Mode 1 and any unlisted value only record the mode and change nothing else.
        switch (mode)
        {
            case 0:
                this.setZero_WorldMode();
                break;
            case 1:
                break;
            case 2:
                this.setTwo_LabMode();
                break;
            case 3:
                this.setThree_InventoryMode();
                break;
            case 4:
                this.setFour_PlacementMode();
                break;
            default:
                break;
        }
    }

    public virtual void setZero_WorldMode()
    {
        this.gameObject.layer = 14;
        setMaterial();
        setColour(this.colour);
    }

    public virtual void setTwo_LabMode()
    {

    }

    public virtual void setThree_InventoryMode()
    {
        this.gameObject.layer = 12;
    }

    public virtual void setFour_PlacementMode()
    {
        setPlacementMaterial();
    }

    public virtual void valueSetup()
    {
        
        // Default material path; subclasses replace it in their own valueSetup before setMaterial
        // loads it.
        shapeMaterial = "Materials/Shapes/BasicShapeMaterial";

        if (mode==0)
        {
            this.gameObject.layer = 14;
        }
    }

    public virtual void setUpMeshComponents()
    {
        this.gameObject.AddComponent<MeshRenderer>();
        this.gameObject.AddComponent<MeshFilter>();
        createMesh(sizeNum);
        this.gameObject.AddComponent<MeshCollider>();
    }

    public void createMesh(float scalar)
    {

        // MeshFilter.mesh gives this object its own mesh instance, so rebuilding it leaves any
        // shared mesh asset unchanged.
        Mesh mesh = GetComponent<MeshFilter>().mesh;

        Vector3[] vertices = shapeMesh.verticeCreator(scalar);
        int[] triangles = shapeMesh.triangleCreator();
        Vector2[] uvs = shapeMesh.uvCreator();

        // Clearing first drops the old triangles, so assigning new vertices cannot leave indices
        // pointing past the new vertex array.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uvs;
        mesh.Optimize();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    public virtual void setMaterial()
    {
        meshRend = GetComponent<MeshRenderer>();

        // Only slot 0 is replaced; any other material slots keep their assets.
        Material[] mats = meshRend.sharedMaterials;
        mats[0] = (Material)Resources.Load(shapeMaterial);
        meshRend.sharedMaterials = mats;
    }

    public virtual void setPlacementMaterial()
    {
        MeshRenderer meshRend = GetComponent<MeshRenderer>();

        Material[] mats = meshRend.sharedMaterials;
        mats[0] = (Material)Resources.Load("Materials/Shapes/PlacementMaterial");
        meshRend.sharedMaterials = mats;

        // After the swap, material makes a per-renderer instance of the placement material, and
        // the current colour is passed to it under the shader property "_colour".
        GetComponent<Renderer>().material.SetColor("_colour", colour);
    }

    public virtual void setColour(Color32 givenColour)
    {
        this.colour = givenColour;
        // Stores the colour so later mode changes can reapply it (world mode does), and writes it
        // to "_Color" on this renderer's own material instance.
        GetComponent<Renderer>().material.SetColor("_Color", this.colour);
    }

    public void onDestroy()
    {
        Destroy(meshRend.material);
    }

    public void setSpin(float spinSpeed)
    {
        this.spinSpeed = spinSpeed;
    }

    private void Update()
    {

    }

    public virtual void notify(int value)
    {

    }
}
