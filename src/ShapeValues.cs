/*
 * Loads every shape config from a JSON resource and indexes the configs by id. It registers meshes
 * and creation methods under string keys, builds a three-layer sorted tree for choosing a shape
 * from size, colour and type values, and sets the shared palette. Awake runs initialise, whose
 * steps depend on order: the config array must be loaded before the id dictionary and the chooser
 * are built from it. chooseShape walks the tree from size to colour to type, taking in each layer
 * the first node whose value is greater than the input.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShapeValues : MonoBehaviour
{
    /// <summary>
    /// This field is static, so every instance shares it, and each call to initialise replaces it.
    /// </summary>
    public static ColourPalette globalPalette;

    /// <summary>
    /// These colours are passed to the palette only when generateColours is false.
    /// </summary>
    public Color32[] potentialColours = new Color32[5];
    public bool generateColours = true;

    public delegate Shape createShape(ShapeConfig shapeData);

    private TextAsset shapeDataJSON;
    private ShapeConfig[] shapeConfigsArray;

    public Dictionary<string, ShapeConfig> shapeConfigsDictionary = new Dictionary<string, ShapeConfig>();
    public Dictionary<string, ShapeMesh> shapeMeshes;

    /// <summary>
    /// Maps the keys t1 to t3, c1 to c4 and s1 to s3 to the values the chooser tree sorts and
    /// compares on. A config level with no key here, such as S=4, throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, int> equivalentValues;
    /// <summary>
    /// This is the size layer of the tree, sorted ascending by value. Each size node holds a colour
    /// list, and each colour node holds a type list whose nodes carry the ShapeConfig.
    /// </summary>
    private List<chooserNode> shapeList_SLayer;

    public Dictionary<string, shapeDelegate> shapeDelegates;

    /// <summary>
    /// The id dictionary is filled with Dictionary.Add, so running initialise a second time on the
    /// same instance throws ArgumentException on the first repeated id.
    /// </summary>
    public void initialise() {
        // initialise shape data JSON
        shapeDataJSON = (TextAsset)Resources.Load("JSONs/ShapeData all", typeof(TextAsset));
        shapeConfigsArray = JsonHelper.FromJson<ShapeConfig>(shapeDataJSON.text);
        populateShapeConfigsDictionary();

        // initialise mesh dictionary
        populateMeshDictionary();

        populateShapeDelegatesDictionary();

        // This step must follow loading, because the chooser reads shapeConfigsArray and fills
        // equivalentValues itself.
        createShapeChooser();

        // set colours
        if (generateColours == true) {
            globalPalette = new ColourPalette(5, null);
        }
        else {
            globalPalette = new ColourPalette(5, potentialColours);
        }
    }

    void Awake() {
        initialise();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public delegate Shape shapeDelegate(ShapeConfig shapeConfig, int mode);

    public Dictionary<string, shapeDelegate> getShapeDelegates() {
        return shapeDelegates;
    }

    /// <summary>
    /// Creates a new GameObject named label, attaches a Tparam component to it and returns that
    /// component as a Shape.
    /// </summary>
    public Shape createParticularShape<Tparam>(string label) where Tparam : Shape {
        return new GameObject(label).AddComponent<Tparam>();
    }

    public Shape createIpsoMirrorShape() {
        return createParticularShape<IpsoMirror>("IpsoMirror");
    }

    private void populateMeshDictionary() {
        shapeMeshes = new Dictionary<string, ShapeMesh>() {
            { "CubeMesh", new CubeMesh() },
            { "DiamondMesh", new DiamondMesh() },
            { "TriangularPrismMesh", new TriangularPrismMesh() }
        };
    }

    /// <summary>
    /// Looks up the mesh by shapeConfig.mesh, so any name other than the three registered ones
    /// throws KeyNotFoundException before initialise runs. The other create_ methods differ only in
    /// the component type they attach.
    /// </summary>
    public Shape create_BasicShape(ShapeConfig shapeConfig, int mode=0) {
        Shape shape = createParticularShape<BasicShape>(shapeConfig.name);

        shape.initialise(shapeConfig, shapeMeshes[shapeConfig.mesh], mode);

        return shape;
    }

    public Shape create_SpecShape(ShapeConfig shapeConfig, int mode=0) {
        Shape shape = createParticularShape<Spec>(shapeConfig.name);

        shape.initialise(shapeConfig, shapeMeshes[shapeConfig.mesh], mode);

        return shape;
    }

    public Shape create_HiveShape(ShapeConfig shapeConfig, int mode=0) {
        Shape shape = createParticularShape<Hive>(shapeConfig.name);

        shape.initialise(shapeConfig, shapeMeshes[shapeConfig.mesh], mode);

        return shape;
    }

    public Shape create_MirrorShape(ShapeConfig shapeConfig, int mode = 0) {
        Shape shape = createParticularShape<IpsoMirror>(shapeConfig.name);

        shape.initialise(shapeConfig, shapeMeshes[shapeConfig.mesh], mode);

        return shape;
    }

    private void populateShapeDelegatesDictionary()
    {
        // The delegate type has no default for mode, so callers using these entries must pass mode
        // themselves.
        shapeDelegates = new Dictionary<string, shapeDelegate>() {
            { "Create_BasicShape", new shapeDelegate(create_BasicShape) },
            { "Create_SpecShape", new shapeDelegate(create_SpecShape) },
            { "Create_HiveShape", new shapeDelegate(create_HiveShape) },
            { "Create_MirrorShape", new shapeDelegate(create_MirrorShape) }
        };
    }

    private void populateEquivalentValuesDictionary() {
        // The chooser uses these values as thresholds, and within each group they rise with the
        // level number.
        equivalentValues = new Dictionary<string, int>()
        {
            // Syllable
            { "t1", 16 }, { "t2", 26 }, { "t3", 31 },
            // Colour
            { "c1", 21 }, { "c2", 26 }, { "c3", 29 }, { "c4", 31 },
            // Size
            { "s1", 16 }, { "s2", 21 }, { "s3", 22 }
        };
    }

    private void populateShapeConfigsDictionary() {
        for (int i = 0; i < shapeConfigsArray.Length; i ++) {
            // Dictionary.Add throws if two configs share an id.
            shapeConfigsDictionary.Add(shapeConfigsArray[i].id, shapeConfigsArray[i]);
        }
    }

    /// <summary>
    /// Starts a fresh size list and inserts the configs in file order, each through the size,
    /// colour and type layers.
    /// </summary>
    private void createShapeChooser() {
        populateEquivalentValuesDictionary();
        shapeList_SLayer = new List<chooserNode>();

        for (int i = 0; i < shapeConfigsArray.Length; i ++) {
            createChooser_SizeLayer(shapeConfigsArray[i], shapeList_SLayer);
        }
    }

    /// <summary>
    /// Keeps sizeMaxList sorted ascending. A node with an equal value sends the config down to the
    /// colour layer; otherwise a new size node, with a new colour branch and type leaf, is inserted
    /// before the first larger value. For example, with values [16, 22] and S=2 (21), 21 is not
    /// below 16, so previousValue becomes 16. At 22, 21 &lt; 22 and 21 &gt; 16, so the node is
    /// inserted at index 1, giving [16, 21, 22].
    /// </summary>
    private void createChooser_SizeLayer(ShapeConfig shapeConfig, List<chooserNode> sizeMaxList) {
        int previousValue = -1;
        List<chooserNode> typeMaxList;
        List<chooserNode> colourMaxList;

        int currentValue = equivalentValues["s" + shapeConfig.S.ToString()];
        for (int i = 0; i < sizeMaxList.Count; i ++) {
            if (sizeMaxList[i].value == currentValue) {
                createChooser_ColourLayer(shapeConfig, sizeMaxList[i].list);
                return;
            }
            // Because the list is sorted and equal values returned above, the first larger value
            // marks the insert point.
            if (currentValue < sizeMaxList[i].value && currentValue > previousValue) {
                typeMaxList = new List<chooserNode>();
                typeMaxList.Add(new chooserNode(equivalentValues["t" + shapeConfig.T.ToString()], null, shapeConfig));

                colourMaxList = new List<chooserNode>();
                colourMaxList.Add(new chooserNode(equivalentValues["c" + shapeConfig.C.ToString()], typeMaxList));

                sizeMaxList.Insert(i, new chooserNode(currentValue, colourMaxList));
                return;
            }
            previousValue = sizeMaxList[i].value;
        }
        // if new value is greater than all others, add to end of list
        typeMaxList = new List<chooserNode>();
        typeMaxList.Add(new chooserNode(equivalentValues["t" + shapeConfig.T.ToString()], null, shapeConfig));

        colourMaxList = new List<chooserNode>();
        colourMaxList.Add(new chooserNode(equivalentValues["c" + shapeConfig.C.ToString()], typeMaxList));

        sizeMaxList.Add(new chooserNode(currentValue, colourMaxList));
    }

    /// <summary>
    /// Follows the same insert-or-descend rule as the size layer, one level down: an equal colour
    /// value descends to the type layer, and a new value gets its own type leaf.
    /// </summary>
    private void createChooser_ColourLayer(ShapeConfig shapeConfig, List<chooserNode> colourMaxList) {
        int previousValue = -1;
        List<chooserNode> typeMaxList;

        int currentValue = equivalentValues["c" + shapeConfig.C.ToString()];
        for (int i = 0; i < colourMaxList.Count; i ++) {
            if (colourMaxList[i].value == currentValue) {
                createChooser_TypeLayer(shapeConfig, colourMaxList[i].list);
                return;
            }
            if (currentValue < colourMaxList[i].value && currentValue > previousValue) {
                typeMaxList = new List<chooserNode>();
                typeMaxList.Add(new chooserNode(equivalentValues["t" + shapeConfig.T.ToString()], null, shapeConfig));

                colourMaxList.Insert(i, new chooserNode(currentValue, typeMaxList));
                return;
            }
            previousValue = colourMaxList[i].value;
        }
        // if new value is greater than all others, add to end of list
        typeMaxList = new List<chooserNode>();
        typeMaxList.Add(new chooserNode(equivalentValues["t" + shapeConfig.T.ToString()], null, shapeConfig));

        colourMaxList.Add(new chooserNode(currentValue, typeMaxList));
    }

    /// <summary>
    /// There is no equality check here, so configs with the same T, C and S are all kept. A later
    /// one with an equal type value fails current &lt; value at the equal node and lands after it.
    /// </summary>
    private void createChooser_TypeLayer(ShapeConfig shapeConfig, List<chooserNode> typeMaxList) {
        int previousValue = -1;
        chooserNode shapeNode;

        int currentValue = equivalentValues["t" + shapeConfig.T.ToString()];
        for (int i = 0; i < typeMaxList.Count; i ++) {
            if (currentValue < typeMaxList[i].value && currentValue > previousValue) {
                shapeNode = new chooserNode(currentValue, null, shapeConfig);
                typeMaxList.Insert(i, shapeNode);
                return;
            }
            previousValue = typeMaxList[i].value;
        }
        shapeNode = new chooserNode(currentValue, null, shapeConfig);
        typeMaxList.Add(shapeNode);
    }

    /// <summary>
    /// Treats each node value as an exclusive upper bound. With sizes [16, 21, 22], an sValue of 10
    /// picks the 16 node, 18 picks the 21 node, and 22 or more returns null. A negative input fails
    /// the check at the first node and every later one, so it also returns null.
    /// </summary>
    public ShapeConfig chooseShape(int tValue, int cValue, int sValue) {
        int previousValue = -1;
        for (int i = 0; i < shapeList_SLayer.Count; i ++) {
            if (sValue < shapeList_SLayer[i].value && sValue >= previousValue) {
                return chooseShape_CLayer(tValue, cValue, shapeList_SLayer[i].list);
            }
            previousValue = shapeList_SLayer[i].value;
        }
        return null;
    }

    /// <summary>
    /// Uses the same upper-bound rule on the colour list, so cValue must be below some colour value
    /// in the chosen size node or the result is null.
    /// </summary>
    private ShapeConfig chooseShape_CLayer(int tValue, int cValue, List<chooserNode> shapeList_CLayer) {
        int previousValue = -1;
        for (int i = 0; i < shapeList_CLayer.Count; i ++) {
            if (cValue < shapeList_CLayer[i].value && cValue >= previousValue) {
                return chooseShape_TLayer(tValue, shapeList_CLayer[i].list);
            }
            previousValue = shapeList_CLayer[i].value;
        }
        return null;
    }

    /// <summary>
    /// When nodes share a type value, only the first can ever be returned: the next one would need
    /// tValue both at least that value and below it.
    /// </summary>
    private ShapeConfig chooseShape_TLayer(int tValue, List<chooserNode> shapeList_TLayer) {
        int previousValue = -1;
        for (int i = 0; i < shapeList_TLayer.Count; i ++) {
            if (tValue < shapeList_TLayer[i].value && tValue >= previousValue) {
                return shapeList_TLayer[i].shapeConfig;
            }
            previousValue = shapeList_TLayer[i].value;
        }
        return null;
    }
}
