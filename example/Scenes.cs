/*
 * Builds one named scene by creating GameObjects, adding the game's own scripts to them and
 * filling their inspector fields in code. build maps a scene name to one builder and returns false
 * for any other name, which Program turns into a usage message. Objects whose scripts need their
 * fields at activation are created inactive, configured, then switched on. The builders share
 * small helpers: child makes and places an object, towerShape assembles one shape with its
 * initialiser, and serialized writes non-public fields by reflection.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each scene as the game's scene holds it: GameObjects carrying the real scripts, with the
/// inspector values set before the objects are activated. Call EngineHost.NewScene() first.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Must list exactly the names build accepts; Program joins them into its usage message, so
    /// their order is only the order printed there.
    /// </summary>
    public static readonly string[] names = { "world", "log", "oldlog", "oldtips", "biomes", "biometest", "noise" };

    public static bool build(string scene)
    {
        // Program passes "" when no argument is given, which lands in default and returns false.
        switch (scene)
        {
            case "world": world(); return true;
            case "log": log(); return true;
            case "oldlog": oldlog(); return true;
            case "oldtips": oldtips(); return true;
            case "biomes": biomes(); return true;
            case "biometest": biometest(); return true;
            case "noise": noise(); return true;
            default: return false;
        }
    }

    /// <summary>
    /// The World first (its Start sets the palettes the tower shapes read), then Ipso standing in
    /// the tutorial tower, the spec camera, the tips and the tower.
    /// </summary>
    public static void world()
    {
        WorldGenerator generator = new GameObject("World").AddComponent<WorldGenerator>();
        generator.meshHeightCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0.04f));

        GameObject ipso = new GameObject("Ipso");
        // The tower is also at y 20 and its floor's top is flush with that height (-0.25 centre
        // plus 0.25 half thickness), so Ipso starts standing on the floor.
        ipso.transform.position = new Vector3(0, 20, 0);
        CharacterController controller = ipso.AddComponent<CharacterController>();
        IpsoMovement movement = ipso.AddComponent<IpsoMovement>();

        // The camera sits 1.5 above Ipso's origin and moves with Ipso as its child.
        GameObject ipsoCamera = child("Ipso Camera", ipso.transform, new Vector3(0, 1.5f, 0));
        Camera camera = ipsoCamera.AddComponent<Camera>();
        ipsoCamera.AddComponent<CameraTracking>().ipsoBody = ipso.transform;

        GameObject ipsoMeshes = child("Ipso Meshes", ipso.transform, Vector3.zero);

        // Left inactive so Inventory's fields below are assigned while it is off; the object
        // itself, not the component, is what movement.inventory receives.
        GameObject inventoryObject = child("Inventory", ipso.transform, new Vector3(0, -0.5f, 2.5f));
        inventoryObject.SetActive(false);
        Inventory inventory = inventoryObject.AddComponent<Inventory>();

        movement.ipsoController = controller;
        movement.ipsoMeshes = ipsoMeshes;
        // Rises from 0 to 0.25 at time 1.5 and falls back to 0 at time 3.
        movement.floatCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1.5f, 0.25f), new Keyframe(3, 0));
        movement.inventory = inventoryObject;

        GameObject specCamera = new GameObject("Spec Camera");
        // Copies the Ipso camera's world position, (0, 21.5, 0) here, but is not parented, so it
        // does not follow Ipso afterwards.
        specCamera.transform.position = ipsoCamera.transform.position;
        specCamera.AddComponent<Camera>();

        GameObject tips = new GameObject("Tool Tips");
        TextMeshProUGUI tipsText = tips.AddComponent<TextMeshProUGUI>();
        ToolTips toolTips = tips.AddComponent<ToolTips>();
        toolTips.tooltipBox = tipsText;

        inventory.ipsoCamera = camera;
        inventory.ipsoCameraObject = ipsoCamera;
        inventory.specCamera = specCamera;
        inventory.ipsoMovement = movement;
        inventory.toolTips = toolTips;
        // Bits 13 and 15 set: 8192 + 32768 = 40960.
        inventory.hitLayers = (1 << 13) | (1 << 15);

        // Assigned once Ipso's whole hierarchy exists.
        generator.ipso = ipso.transform;
        tutorialTower();
    }

    /// <summary>
    /// Ipso stands on the floor; the mirror is straight ahead of its camera, the grabber 30 degrees
    /// to the right and the plug 30 degrees to the left (18 frames of Mouse X at 1 or -1).
    /// </summary>
    private static void tutorialTower()
    {
        GameObject tower = new GameObject("Tutorial Tower");
        tower.transform.position = new Vector3(0, 20, 0);

        // A 12 by 12 box, 0.5 thick, spanning y -0.5 to 0 in the tower's space.
        GameObject floor = child("Floor", tower.transform, new Vector3(0, -0.25f, 0));
        floor.AddComponent<BoxCollider>().size = new Vector3(12, 0.5f, 12);

        towerShape<IpsoMirror>(tower.transform, "Ipso Mirror", new Vector3(-2, 0, 6), new Vector3(4, 5, 1), new CubeMesh(),
            new ShapeConfig { id = "IPSOMIRROR", name = "Ipso Mirror", T = 1, C = 1, S = 2 });

        Grabber grabber = towerShape<Grabber>(tower.transform, "Grabber", new Vector3(2, 1, 3.83f), Vector3.one, new CubeMesh(),
            new ShapeConfig { id = "GRABBER", name = "Grabber", T = 2, C = 2, S = 1 });
        // Keys every time unit swing 0, 0.1, 0, -0.1, 0, so one cycle lasts 4.
        grabber.rollBackAndForth = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0.1f), new Keyframe(2, 0), new Keyframe(3, -0.1f), new Keyframe(4, 0));

        towerShape<Plug>(tower.transform, "Plug", new Vector3(-3, 1, 3.83f), Vector3.one, new TriangularPrismMesh(),
            new ShapeConfig { id = "PLUG", name = "Plug", T = 1, C = 3, S = 1 });

        towerShape<Skylight>(tower.transform, "Skylight", new Vector3(-0.5f, 8, 3), Vector3.one, new DiamondMesh(),
            new ShapeConfig { id = "SKYLIGHT", name = "Skylight", T = 3, C = 4, S = 1 });
    }

    /// <summary>
    /// A hand-placed shape: mesh, renderer and collider on layer 14, then its ShapeInitialiser
    /// before the shape's own script so initialise runs before the shape's Start.
    /// </summary>
    private static T towerShape<T>(Transform tower, string name, Vector3 localPosition, Vector3 scale, ShapeMesh shapeMesh, ShapeConfig shapeConfig) where T : Shape
    {
        GameObject shapeObject = child(name, tower, localPosition);
        // Inactive until every component and field below is in place.
        shapeObject.SetActive(false);
        shapeObject.transform.localScale = scale;
        shapeObject.layer = 14;
        // The mesh is built at size 1; localScale then sizes the object, for example (4, 5, 1) for
        // the mirror.
        shapeObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = shapeMesh.verticeCreator(1), triangles = shapeMesh.triangleCreator(), uv = shapeMesh.uvCreator() };
        shapeObject.AddComponent<MeshRenderer>();
        // Given no mesh of its own, the collider falls back to the MeshFilter's mesh, so the
        // filter must be added first.
        shapeObject.AddComponent<MeshCollider>();
        ShapeInitialiser initialiser = shapeObject.AddComponent<ShapeInitialiser>();
        T shape = shapeObject.AddComponent<T>();
        initialiser.shapeScript = shape;
        initialiser.shapeConfig = shapeConfig;
        // The mode value is passed as the scene sets it.
        initialiser.mode = 0;
        shapeObject.SetActive(true);
        return shape;
    }

    /// <summary>
    /// The logbook: ShapeValues, the lab and NewLog.
    /// </summary>
    public static void log()
    {
        // Created first so NewLog can be handed the reference.
        ShapeValues shapeValues = new GameObject("Shape Values").AddComponent<ShapeValues>();
        Lab lab = new Lab();
        NewLog newLog = new GameObject("Log").AddComponent<NewLog>();
        newLog.shapeValues = shapeValues;
        newLog.listContent = lab.listContent;
        newLog.logTextContent = lab.logTextContent;
        newLog.selectedShapeTitle = lab.selectedShapeTitle;
        newLog.addShape = lab.addShape;
        newLog.checkLog = lab.checkLog;
        // NewLog takes the quad's GameObject, not the LogQuadrant component.
        newLog.mainQuad = lab.quad.gameObject;
    }

    /// <summary>
    /// The same lab with the old Log.
    /// </summary>
    public static void oldlog()
    {
        Lab lab = new Lab();
        Log oldLog = new GameObject("Log").AddComponent<Log>();
        oldLog.listContent = lab.listContent;
        oldLog.logTextContent = lab.logTextContent;
        oldLog.selectedShapeTitle = lab.selectedShapeTitle;
        // The old Log expects a layout group on the list, which Lab does not add.
        oldLog.scrollList = lab.listContent.AddComponent<VerticalLayoutGroup>();
        oldLog.addShape = lab.addShape;
        oldLog.checkLog = lab.checkLog;
        oldLog.labShapeSpawn = new Vector3(0, 0, 64);
        oldLog.mainQuad = lab.quad.gameObject;
    }

    /// <summary>
    /// The lab quad seen straight down by the top camera, whose view sits on the screen at the
    /// "Top Camera View" rectangle (centre 1000, 500; 320 x 180 pixels), and the menu's UI objects.
    /// </summary>
    private class Lab
    {
        public LogQuadrant quad;
        public GameObject listContent, logTextContent, selectedShapeTitle;
        public Button addShape, checkLog;

        public Lab()
        {
            GameObject quadObject = new GameObject("Lab Quad");
            // Kept inactive while the quad's colours and collider are set.
            quadObject.SetActive(false);
            quad = quadObject.AddComponent<LogQuadrant>();
            quad.lightColour = new Color(0.85f, 0.85f, 0.8f);
            quad.darkColour = new Color(0.6f, 0.6f, 0.55f);
            BoxCollider box = quadObject.AddComponent<BoxCollider>();
            box.center = new Vector3(0, -0.05f, 0);
            // The box spans x and z from -32.5 to 32.5 and y from -0.1 to 0, so its top face is at
            // y 0.
            box.size = new Vector3(65, 0.1f, 65);
            quadObject.SetActive(true);

            Camera topCamera = new GameObject("Top Camera").AddComponent<Camera>();
            topCamera.transform.position = new Vector3(0, 60, 0);
            // Pitch 90 turns the camera to look straight down at the quad from 60 above.
            topCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
            Camera menuCamera = new GameObject("Menu Camera").AddComponent<Camera>();
            menuCamera.transform.position = new Vector3(640, 360, -600);

            // A null parent leaves these as root objects, so the positions given are their world
            // positions, which UI reads as screen pixels.
            listContent = child("List Content", null, new Vector3(160, 360, 0));
            logTextContent = child("Log Text Content", null, new Vector3(640, 360, 0));
            selectedShapeTitle = child("Selected Shape Title", null, new Vector3(640, 680, 0));
            selectedShapeTitle.AddComponent<TextMeshProUGUI>();
            addShape = child("Add Shape", null, new Vector3(560, 80, 0)).AddComponent<Button>();
            checkLog = child("Check Log", null, new Vector3(720, 80, 0)).AddComponent<Button>();

            GameObject view = child("Top Camera View", null, new Vector3(1000, 500, 0));
            // Inactive so LogCamera has its private and public fields before it runs.
            view.SetActive(false);
            RectTransform viewRect = view.AddComponent<RectTransform>();
            // Centred at (1000, 500), the 320 by 180 rectangle covers x 840 to 1160 and y 410 to
            // 590.
            viewRect.sizeDelta = new Vector2(320, 180);
            LogCamera logCamera = view.AddComponent<LogCamera>();
            // These three fields are not public, so they go through serialized; mainQuad and
            // cameraAngle are set directly.
            serialized(logCamera, "topCamera", topCamera);
            serialized(logCamera, "topCameraRawImageTransform", viewRect);
            serialized(logCamera, "menuCamera", menuCamera);
            logCamera.mainQuad = quad;
            logCamera.cameraAngle = 0;
            view.SetActive(true);
        }
    }

    public static void oldtips()
    {
        GameObject tips = new GameObject("Tool Tips");
        TextMeshProUGUI tipsText = tips.AddComponent<TextMeshProUGUI>();
        // The old tooltip script writes into this text component.
        tips.AddComponent<ToolTipsOLD>().tooltipBox = tipsText;
    }

    /// <summary>
    /// The biome preview with generate ticked, so its first Update regenerates the grid.
    /// </summary>
    public static void biomes()
    {
        new GameObject("Biome Generator").AddComponent<BiomeGenerationStarry>().generate = true;
    }

    public static void biometest()
    {
        // Added to an active object, so only its first Update and later see this value.
        new GameObject("Biome Test Generator").AddComponent<BiomeTestGenerator>().calcDistance = 1;
    }

    /// <summary>
    /// The noise preview: a map from WorldGenerator's default noise values, drawn as a grey texture
    /// and as a terrain mesh, as the preview's caller draws it.
    /// </summary>
    public static void noise()
    {
        GameObject preview = new GameObject("Noise Map");
        NoiseMapDisplayer displayer = preview.AddComponent<NoiseMapDisplayer>();
        displayer.meshFilter = preview.AddComponent<MeshFilter>();
        displayer.meshRenderer = preview.AddComponent<MeshRenderer>();
        displayer.textureRender = new GameObject("Noise Texture").AddComponent<MeshRenderer>();

        // Built with new rather than AddComponent and never attached; it only supplies the default
        // values of its fields.
        WorldGenerator values = new WorldGenerator();
        // The map is square, quadrantSize samples a side.
        int size = values.quadrantSize;
        float[,] noiseMap = Algorithms.sebPerlinNoiseMap(size, size, values.heightSeed, values.noiseScale, values.octaves, values.persistance, values.lacunarity, Vector2.zero);

        Color[] colourMap = new Color[size * size];
        for (int z = 0; z < size; z++)
        {
            for (int x = 0; x < size; x++)
            {
                // Row-major: index z * size + x, so with size 4 the sample at x 1, z 2 goes to
                // index 9; equal channels give grey from black at 0 to white at 1.
                colourMap[z * size + x] = new Color(noiseMap[x, z], noiseMap[x, z], noiseMap[x, z]);
            }
        }
        Texture2D texture = new Texture2D(size, size);
        // Point filtering shows each sample as a sharp square and clamping keeps the edges from
        // blending with the opposite side.
        texture.filterMode = FilterMode.Point;
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.SetPixels(colourMap);
        // The pixels set above take effect only after Apply.
        texture.Apply();

        displayer.drawTexture(texture);
        // The curve from (0, 0) to (1, 1) passes heights through unchanged before heightScale
        // applies.
        displayer.drawMesh(MeshGenerator.generateTerrainMesh(noiseMap, values.heightScale, new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)), 0), texture);
    }

    private static GameObject child(string name, Transform parent, Vector3 localPosition)
    {
        GameObject gameObject = new GameObject(name);
        // Parent is set before the local position so the position is taken relative to the parent;
        // with a null parent local and world positions coincide.
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = localPosition;
        return gameObject;
    }

    /// <summary>
    /// Sets a [SerializeField] field that is not public, as the scene file does.
    /// </summary>
    private static void serialized(object target, string field, object value)
    {
        // Public is included, so the lookup also finds public fields; if no field of that name
        // exists GetField returns null and SetValue throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
