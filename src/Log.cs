/*
 * Loads shape configs from a JSON resource into a dictionary keyed by id, then lists each config
 * marked seen by calling the method its listFunction string names in a delegate table, which
 * builds a clickable entry under listContent. Clicking an entry fills the log panel with the
 * config's title and logged interactions, and rewires the add-to-lab and check-log buttons for
 * that config. Check-log runs each unlogged interaction through the check its interactionType
 * names, against the bounds in the main quadrant's shapeDictionary, and marks it logged when the
 * check passes. Separately, createShapeChooser builds a sorted three-level tree of size, colour
 * and type values from a second resource and probes it, logging each result. The lookup tables
 * built in Start must exist before any delegate or tree method runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Read and written by JsonUtility, so each public field maps to a JSON key of the same name.
/// interactors holds shape ids, all of which must be in range for a proximity check to pass. logged
/// is set once a check passes, and it decides whether the interaction is shown in the log panel.
/// </summary>
[System.Serializable]
public class Interaction
{
    public string[] interactors;
    public string interactionType;
    public int proximity;
    public string causeText;
    public string effectText;
    public string hintText;
    public bool logged;
}

/// <summary>
/// JsonUtility cannot read a top-level JSON array, so arrays go through a wrapper object. The JSON
/// text must therefore be an object whose "Items" key holds the array.
/// </summary>
public static class JsonHelper
{
    public static T[] FromJson<T>(string json)
    {
        Debug.Log(json);
        Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }

    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return UnityEngine.JsonUtility.ToJson(wrapper);
    }

    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return UnityEngine.JsonUtility.ToJson(wrapper, prettyPrint);
    }

    /// <summary>
    /// The field name Items must match the JSON key exactly, because JsonUtility maps fields by
    /// name.
    /// </summary>
    [System.Serializable]
    class Wrapper<T>
    {
        public T[] Items;
    }
}

/// <summary>
/// A node of the lookup tree built by sizeCheck, colourCheck and typeCheck. Size nodes hold colour
/// nodes in list, colour nodes hold type nodes, and type leaves carry their ShapeConfig in shape
/// with list left null. Because this is a struct, a list entry is a copy, but list is a reference,
/// so adding to a copied node's list still changes the tree.
/// </summary>
public struct valueShape
{
    public int value;
    public List<valueShape> list; //this is child of the value, if there is one
    public ShapeConfig shape;

    public valueShape(int value, List<valueShape> list = null, ShapeConfig shape = null)
    {
        this.value = value;
        this.list = list;
        this.shape = shape;
    }
}

public class Log : MonoBehaviour
{
    public GameObject listContent;
    public GameObject logTextContent;
    public GameObject selectedShapeTitle;
    public VerticalLayoutGroup scrollList;
    public Button addShape;
    public Button checkLog;
    public Vector3 labShapeSpawn;
    public GameObject mainQuad;
    /// <summary>
    /// Keyed by config id plus "-" in the list methods, so listing the same id twice makes Add
    /// throw.
    /// </summary>
    private Dictionary<string, Shape> discoveredShapes;
    private Dictionary<string, ShapeConfig> encycloSHAPEia;
    private Dictionary<string, System.Type> shapeTypes;
    /// <summary>
    /// Maps the strings stored in the JSON fields listFunction and addShapeToLabFunction to
    /// methods. A name that is missing from the table throws KeyNotFoundException when it is looked
    /// up.
    /// </summary>
    private Dictionary<string, shapeDelegate> shapeDelegates;
    private Dictionary<string, interactionDelegate> interactionDelegates;

    /// <summary>
    /// Keyed by config id, so each id can be added to the lab only once.
    /// </summary>
    private Dictionary<string, Shape> labShapes;

    /// <summary>
    /// Maps a letter plus a level, such as "t1", "c3" or "s2", to the integer that orders nodes in
    /// the lookup tree.
    /// </summary>
    private Dictionary<string, int> equivalentValuesDictionary;

    // Start is called before the first frame update
    void Start()
    {
        // The path is relative to a Resources folder and has no extension. If the asset is
        // missing, Load returns null and reading .text throws.
        TextAsset shapeDataJSON = (TextAsset)Resources.Load(
            "JSONs/ShapeData",
            typeof(TextAsset)
        );

        //note | Json from text | JsonUtility
        ShapeConfig[] shapeConfigData = JsonHelper.FromJson<ShapeConfig>(shapeDataJSON.text);
        // A duplicate id is logged and rethrown by shapeConfigListToDictionary, so Start stops
        // here.
        encycloSHAPEia = shapeConfigListToDictionary(shapeConfigData);

        // These tables must exist before the seen loop, which dispatches through shapeDelegates,
        // and before createShapeChooser, whose check methods read equivalentValuesDictionary.
        shapeDelegates = populateShapeDelegatesDictionary();
        interactionDelegates = populateInteractionDelegatesDictionary();
        equivalentValuesDictionary = populateEquivalentValuesDictionary();

        #region Old For Loop
        //creates a list of discovered shapes based on which shapes were marked seen in the shapeData File
        foreach (KeyValuePair<string, ShapeConfig> pair in encycloSHAPEia)
        {
            if (pair.Value.seen)
            {
                // For example, a config whose listFunction is "ListHive" is listed by listHive.
                shapeDelegates[pair.Value.listFunction].Invoke(pair.Value);
            }
        }
        #endregion

        createShapeChooser();
    }

    /// <summary>
    /// Reads "ShapeData all" and feeds every config into the tree without filtering on seen. It
    /// then runs fixed probes, which only log what they find.
    /// </summary>
    public void createShapeChooser()
    {
        TextAsset shapeDataAllJSON = (TextAsset)Resources.Load(
            "JSONs/ShapeData all",
            typeof(TextAsset)
        );

        ShapeConfig[] shapeDataArray = JsonHelper.FromJson<ShapeConfig>(shapeDataAllJSON.text);

        // Root level, sorted ascending by size value. Each size node holds colour nodes sorted
        // ascending, and each colour node holds type leaves.
        List<valueShape> sizeMaxList = new List<valueShape>();

        for (int i = 0; i < shapeDataArray.Length; i++)
        {
            // Worked example: the first config with S3, C2, T1 maps to 22, 26 and 16 and is
            // appended as the chain 22 → 26 → 16. A later S1 config maps to 16; at i=0 the test 16
            // < 22 and 16 > -1 holds, so it is inserted before, giving sizes [16, 22].
            sizeCheck(shapeDataArray[i], sizeMaxList);
        }

        // Arguments are passed as type, colour, size, while findColour takes colour before type.
        findShape(30, 20, 15, sizeMaxList);
        findShape(15, 28, 15, sizeMaxList);
        findShape(30, 30, 15, sizeMaxList);
        findShape(25, 20, 20, sizeMaxList);
        findShape(30, 25, 20, sizeMaxList);
        findShape(30, 30, 20, sizeMaxList);
        findShape(50, 50, 50, sizeMaxList);
        findShape(0, 0, 0, sizeMaxList);

        // Logs the first leaf under the smallest size and its smallest colour.
        Debug.Log(sizeMaxList[0].list[0].list[0].shape.name);
    }

    /// <summary>
    /// Descends into the first size node whose value is strictly greater than sV. The list is
    /// ascending, so the &gt;= test against the previous value holds whenever &lt; first holds.
    /// Worked example with sizes [16, 22]: sV=15 picks node 16. sV=16 or 20 fails at i=0, sets last
    /// to 16, then picks node 22. sV=50 passes every node and logs "No Shape".
    /// </summary>
    public void findShape(int tV, int cV, int sV, List<valueShape> sizeMaxList)
    {
        //Find where this list could fit
        int lastSizeMaxValue = -1;
        for (int i = 0; i < sizeMaxList.Count(); i++)
        {
            if (sV < sizeMaxList[i].value && sV >= lastSizeMaxValue)
            {
                findColour(cV, tV, sizeMaxList[i].list);
                return;
            }
            else
            {
                lastSizeMaxValue = sizeMaxList[i].value;
            }
        }

        Debug.Log("No Shape");
    }

    /// <summary>
    /// Applies the same strictly-greater rule as findShape one level down, within the chosen size
    /// node's colour list.
    /// </summary>
    public void findColour(int cV, int tV, List<valueShape> colourMaxList)
    {
        //Find where this list could fit
        int lastColourMaxValue = -1;
        for (int i = 0; i < colourMaxList.Count(); i++)
        {
            if (cV < colourMaxList[i].value && cV >= lastColourMaxValue)
            {
                findType(tV, colourMaxList[i].list);
                return;
            }
            else
            {
                lastColourMaxValue = colourMaxList[i].value;
            }
        }

        Debug.Log("No Shape");
    }

    /// <summary>
    /// Reports the first leaf whose value exceeds tV. Only that one leaf is logged, even when
    /// several leaves share a value.
    /// </summary>
    public void findType(int tV, List<valueShape> typeMaxList)
    {
        int lastTypeMaxValue = -1;
        for (int i = 0; i < typeMaxList.Count(); i++)
        {
            if (tV < typeMaxList[i].value && tV >= lastTypeMaxValue)
            {
                Debug.Log("Shape: " + typeMaxList[i].shape.id); 
                Debug.Log("Shape: " + typeMaxList[i].shape.name);
                return;
            }
            else
            {
                lastTypeMaxValue = typeMaxList[i].value;
            }
        }

        Debug.Log("No Shape");
    }

    /// <summary>
    /// Finds the size node for the config or inserts one so the list stays ascending with unique
    /// values. An existing node is descended into through colourCheck; a new node is built as a
    /// whole chain of size, colour and type leaf. Only the keys s1–s3, c1–c4 and t1–t3 exist, so
    /// any other S, C or T throws KeyNotFoundException.
    /// </summary>
    public void sizeCheck(ShapeConfig logShape, List<valueShape> sizeMaxList)
    {
        int lastSizeMaxValue = -1;
        int trueSize = equivalentValuesDictionary["s" + logShape.S.ToString()];

        for (int i = 0; i < sizeMaxList.Count(); i++)
        {
            if (sizeMaxList[i].value == trueSize)//this size list already exists
            {
                colourCheck(logShape, sizeMaxList[i].list);
                return;
            }
            else //this size list does not exist or should be inserted before this index
            {
                // Equality was already tested, so a value below this node and above the previous
                // one has no node yet and belongs at index i.
                if (trueSize < sizeMaxList[i].value && trueSize > lastSizeMaxValue) //this size list isn't as big as the currently referenced size list -> should be inserted before
                {
                    List<valueShape> typeValueShapeList = new List<valueShape>() {
                        new valueShape(equivalentValuesDictionary["t" + logShape.T.ToString()], null, logShape)
                    };
                    List<valueShape> colourValueShapeList = new List<valueShape>() {
                        new valueShape(equivalentValuesDictionary["c" + logShape.C.ToString()], typeValueShapeList, null) 
                    };

                    sizeMaxList.Insert(i, new valueShape(trueSize, colourValueShapeList, null));
                    return;
                }
                else //this size list is bigger than the currently referenced size list -> could check if it's bigger than the next list
                {
                    lastSizeMaxValue = sizeMaxList[i].value;
                    continue;
                }
            }
        }

        //if the list hasn't returned, it doesn't exist and is bigger than any currently existing sizelists
        List<valueShape> typeValueList = new List<valueShape>() {
            new valueShape(equivalentValuesDictionary["t" + logShape.T.ToString()], null, logShape)
        };
        List<valueShape> colourValueList = new List<valueShape>() {
            new valueShape(equivalentValuesDictionary["c" + logShape.C.ToString()], typeValueList, null)
        };
        sizeMaxList.Add(new valueShape(trueSize, colourValueList, null));
    }

    /// <summary>
    /// Applies the same find-or-insert rule as sizeCheck within one size node's colour list. A new
    /// colour node gets a one-leaf type list.
    /// </summary>
    public void colourCheck(ShapeConfig logShape, List<valueShape> colourMaxList)
    {
        int lastColourMaxValue = -1;
        int trueColour = equivalentValuesDictionary["c" + logShape.C.ToString()];

        for (int i = 0; i < colourMaxList.Count(); i++)
        {
            if (colourMaxList[i].value == trueColour)//this colour list already exists
            {
                typeCheck(logShape, colourMaxList[i].list);
                return;
            }
            else //this colour list does not exist or should be inserted before this index
            {
                if (trueColour < colourMaxList[i].value && trueColour > lastColourMaxValue) //this colour list isn't as big as the currently referenced colour list -> should be inserted before
                {
                    List<valueShape> typeValueShapeList = new List<valueShape>() {
                        new valueShape(equivalentValuesDictionary["t" + logShape.T.ToString()], null, logShape)
                    };

                    colourMaxList.Insert(i, new valueShape(trueColour, typeValueShapeList, null));
                    return;
                }
                else //this colour list is bigger than the currently referenced colour list -> could check if it's bigger than the next list
                {
                    lastColourMaxValue = colourMaxList[i].value;
                    continue;
                }
            }
        }

        //if the list hasn't returned, it doesn't exist and is bigger than any currently existing colour lists
        List<valueShape> typeValueList = new List<valueShape>() {
            new valueShape(equivalentValuesDictionary["t" + logShape.T.ToString()], null, logShape)
        };
        colourMaxList.Add(new valueShape(trueColour, typeValueList, null));
    }

    /// <summary>
    /// Type leaves are never merged. Two shapes with the same size, colour and type each get a
    /// leaf, and a new one goes after any equal value, since the strict < test fails on it.
    /// </summary>
    public void typeCheck(ShapeConfig logShape, List<valueShape> typeMaxList)
    {
        //Find and insert list
        int lastTypeMaxValue = -1;
        // T must be 1–3, or the lookup throws.
        int trueType = equivalentValuesDictionary["t" + logShape.T.ToString()];
        for (int i = 0; i < typeMaxList.Count(); i++)
        {
            if (trueType < typeMaxList[i].value && trueType >= lastTypeMaxValue) //this shape should be inserted before this index
            {
                valueShape shapeValueShape = new valueShape(trueType, null, logShape);
                typeMaxList.Insert(i, shapeValueShape);
                return;
            }
            else
            {
                lastTypeMaxValue = typeMaxList[i].value;
            }
        }

        //if the list hasn't returned, the shape is bigger than any currently listed type
        valueShape shapeValueList = new valueShape(trueType, null, logShape);
        typeMaxList.Add(shapeValueList);
    }

    /// <summary>
    /// The signature shared by the checks in interactionDelegates. A true result means the
    /// interaction is satisfied and should be logged.
    /// </summary>
    public delegate bool interactionDelegate(ShapeConfig currentShape, Interaction interaction, LogQuadrant quadrant);

    /// <summary>
    /// Passes only when every interactor id has at least one placed instance whose bounds meet the
    /// current shape's bounds grown by the proximity value. Worked example: current bounds centred
    /// at x=0 with size 2 and proximity 3 expand to size 8, spanning -4 to 4. An interactor of size
    /// 2 centred at x=4.5 spans 3.5 to 5.5, so they intersect.
    /// </summary>
    public bool proximityCheck(ShapeConfig currentShape, Interaction interaction, LogQuadrant quadrant)
    {
        Dictionary<string, Dictionary<Shape, Bounds>> allShapes = quadrant.shapeDictionary;
        Debug.Log("Interaction: " + interaction.interactors[0]);

        int proxVal = interaction.proximity;
        // Only the first placed instance of the current shape is tested; a shape not in this
        // quadrant has no interaction.
        if (!allShapes.TryGetValue(currentShape.id, out Dictionary<Shape, Bounds> currentShapeDict))
        {
            return false;
        }
        Bounds currentShapeBounds = currentShapeDict.ElementAt(0).Value;
        Bounds currentBoundsPlusProxVal = new Bounds(currentShapeBounds.center, currentShapeBounds.size);

        //Critical Code
        // Expand grows the whole size, so twice the proximity grows each side by it.
        currentBoundsPlusProxVal.Expand(proxVal * 2); 

        // Any interactor id with no entry, or with no instance in range, returns false at once. An
        // interactor equal to the current shape's own id is checked against that id's own bounds
        // entries.
        for (int i = 0; i < interaction.interactors.Length; i++)
        {
            Debug.Log("Trying: " + interaction.interactors[i]);
            Debug.Log("allShapes: " + allShapes.ElementAtOrDefault(i).ToString());
            if (allShapes.TryGetValue(interaction.interactors[i], out Dictionary<Shape, Bounds> potentialInteractors))
            {
                Debug.Log("potentialInteractors: " + potentialInteractors.ToString());
                bool interactionFound = false;
                foreach (KeyValuePair<Shape, Bounds> intShape in potentialInteractors)
                {
                    Debug.Log("currentShapeBounds: " + currentShapeBounds.ToString());
                    Debug.Log("currentBoundsPlusProxVal: " + currentBoundsPlusProxVal.ToString());
                    Debug.Log("otherShapeBounds: " + intShape.Key.ToString());

                    if (currentBoundsPlusProxVal.Intersects(intShape.Value))
                    {
                        interactionFound = true;
                        break;
                    }
                }

                if (!interactionFound)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    public bool shareQuadrantCheck(ShapeConfig currentShape, Interaction interaction, LogQuadrant quadrant)
    {
            return false;
    }

    /// <summary>
    /// The keys are the strings used by the JSON's listFunction and addShapeToLabFunction fields.
    /// </summary>
    private Dictionary<string, shapeDelegate> populateShapeDelegatesDictionary()
    {
        Dictionary<string, shapeDelegate> shapeDelegates = new Dictionary<string, shapeDelegate>();
        shapeDelegates.Add("ListSpec", listSpec);
        shapeDelegates.Add("ListBasicShape", listBasicShape);
        shapeDelegates.Add("ListHive", listHive);
        shapeDelegates.Add("PopulateBasicShape", populateLogBasicShape);
        shapeDelegates.Add("AddBasicShapeToLab", addBasicShapeToLab);
        shapeDelegates.Add("AddSpecShapeToLab", addSpecShapeToLab);
        return shapeDelegates;
    }

    /// <summary>
    /// The keys must match interactionType values. An unknown type throws in checkQuadInteractions.
    /// </summary>
    private Dictionary<string, interactionDelegate> populateInteractionDelegatesDictionary()
    {
        Dictionary<string, interactionDelegate> interactionDelegates = new Dictionary<string, interactionDelegate>();
        interactionDelegates.Add("PROXIMITY", proximityCheck);
        interactionDelegates.Add("SHARE_QUADRANT", shareQuadrantCheck);
        return interactionDelegates;
    }

    /// <summary>
    /// Only the order of these values matters to the tree building. The find methods compare their
    /// raw arguments on this same scale, so a size probe of 20 lands under the s2 node, which is
    /// 21.
    /// </summary>
    private Dictionary<string, int> populateEquivalentValuesDictionary()
    {
        Dictionary<string, int> equivalentValues = new Dictionary<string, int>();

        equivalentValues.Add("t1", 16);
        equivalentValues.Add("t2", 26);
        equivalentValues.Add("t3", 31);
        equivalentValues.Add("c1", 21);
        equivalentValues.Add("c2", 26);
        equivalentValues.Add("c3", 29);
        equivalentValues.Add("c4", 31);
        equivalentValues.Add("s1", 16);
        equivalentValues.Add("s2", 21);
        equivalentValues.Add("s3", 22);

        return equivalentValues;
    }
    private void addHive2(int keyValue)
    {
        Shape shape = createParticularShape<Hive>("T3C2S2 - Hive");
        shape.gameObject.layer = 5;

        GameObject container = new GameObject("T3C2S2 Container");
        container.transform.parent = listContent.transform;
        shape.transform.parent = container.transform;

        container.transform.localPosition = new Vector3(0, 0, -50);
        container.transform.localScale = new Vector3(30, 30, 30);

        container.AddComponent<RectTransform>();

        shape.gameObject.transform.Rotate(-10, 25, 0);
        shape.transform.localPosition = new Vector3(-1.2f, -1, 0);

        discoveredShapes.Add("T3C2S2-" + keyValue, shape);
    }

    /// <summary>
    /// Only the main quadrant's shapes are tested.
    /// </summary>
    public void checkForInteraction(ShapeConfig currentShape)
    {
        checkQuadInteractions(mainQuad.GetComponent<LogQuadrant>(), currentShape);
    }

    /// <summary>
    /// Each unlogged interaction is dispatched by its interactionType. A passing one is marked
    /// logged on the shared Interaction object, so later checks skip it and the log panel shows it
    /// the next time the entry is selected; the panel is not refreshed here.
    /// </summary>
    public void checkQuadInteractions(LogQuadrant quadrant, ShapeConfig currentShape)
    {
        for (int i = 0; i < currentShape.interactions.Length; i++)
        {
            Interaction interaction = currentShape.interactions[i];

            if (!interaction.logged)
            {
                if (interactionDelegates[interaction.interactionType].Invoke(currentShape, interaction, quadrant))
                {
                    interaction.logged = true;
                    Debug.Log("Interaction true: " + interaction);
                    for (int j = 0; j < interaction.interactors.Length; j++)
                    {
                    }
                }
            }
        }
    }

    public void translateQuadLocationToCorner(Vector3 someLocation)
    {
    }

    /// <summary>
    /// Subtracts 32 from x and z and leaves y unchanged. Example: (0, 0, 62) becomes (-32, 0, 30).
    /// </summary>
    public Vector3 translateCornerToQuadLocation(Vector3 someLocation)
    {
        return new Vector3(someLocation.x - 32, someLocation.y, someLocation.z - 32);
    }

    /// <summary>
    /// Spawns a BasicShape under mainQuad and registers its bounds in that quadrant's
    /// shapeDictionary, which is what proximityCheck reads. The bounds are a cube of side S centred
    /// on the local position, in the same quadrant-local space LogCamera uses when it moves shapes.
    /// </summary>
    public void addBasicShapeToLab(ShapeConfig shapeConfig)
    {
        if (!labShapes.ContainsKey(shapeConfig.id))
        {
            Debug.Log("Adding " + shapeConfig.id);
            Shape shape = createParticularShape<BasicShape>(shapeConfig.id);

            // Example: the spawn (0, 0, 64) with S=2 gives (0, 0, 62), which translates to (-32,
            // 0, 30).
            Vector3 locationInQuad = new Vector3(labShapeSpawn.x, labShapeSpawn.y, labShapeSpawn.z - shapeConfig.S);

            shape.transform.parent = mainQuad.transform;
            shape.transform.localPosition = translateCornerToQuadLocation(locationInQuad);

            labShapes.Add(shapeConfig.id, shape);
            Dictionary<string, Dictionary<Shape, Bounds>> allShapes = mainQuad.GetComponent<LogQuadrant>().shapeDictionary;
            // A bounds entry is added only when no entry exists yet for this id.
            if (!allShapes.ContainsKey(shapeConfig.id))
            {
                allShapes.Add(shapeConfig.id, new Dictionary<Shape, Bounds>() 
                {
                    { shape, new Bounds(shape.transform.localPosition, new Vector3(shapeConfig.S, shapeConfig.S, shapeConfig.S)) }
                });
            }
        }
        else
        {
            Debug.Log("Shape with ID " + shapeConfig.id + " already in lab." );
        }
    }

    /// <summary>
    /// The Spec is not parented or registered in any shapeDictionary, so proximity checks do not
    /// see it. Its localPosition therefore acts as a world position.
    /// </summary>
    public void addSpecShapeToLab(ShapeConfig shapeConfig)
    {
        if (!labShapes.ContainsKey(shapeConfig.id))
        {
            Debug.Log("Adding " + shapeConfig.id);
            Shape shape = createParticularShape<Spec>(shapeConfig.id);
            shape.mode = 2;

            shape.transform.localPosition = labShapeSpawn;

            labShapes.Add(shapeConfig.id, shape);
        }
        else
        {
            Debug.Log("Shape with ID " + shapeConfig.id + " already in lab.");
        }
    }

    /// <summary>
    /// Called when a list entry is clicked. Clearing the listeners first makes the buttons act only
    /// for the selected config; RemoveAllListeners leaves listeners added in the inspector in
    /// place.
    /// </summary>
    public void populateLogBasicShape(ShapeConfig shapeConfig)
    {
        //Set Add Shape Button Callback
        addShape.onClick.RemoveAllListeners();
        // Looked up when the entry is selected, so an unknown addShapeToLabFunction throws then,
        // not when Add is pressed.
        shapeDelegate labAdder = shapeDelegates[shapeConfig.addShapeToLabFunction];
        addShape.onClick.AddListener(
        () =>
        {
            labAdder(shapeConfig);
        }
        );

        //Set Check Log Button Callback
        checkLog.onClick.RemoveAllListeners();
        checkLog.onClick.AddListener(
        () =>
        {
            checkForInteraction(shapeConfig);
        }
        );

        //Clear Interactions in Log
        clearLogTextContent();

        //Set Title Of Shape
        selectedShapeTitle.GetComponent<TextMeshProUGUI>().SetText(shapeConfig.id + " - " + shapeConfig.name);

        //Add Interactions to Log
        for (int i = 0; i < shapeConfig.interactions.Length; i++)
        {
            Interaction interaction = shapeConfig.interactions[i];

            // Only interactions already passed by a check are shown.
            if (interaction.logged)
            {
                GameObject container = setUpTextContainer(shapeConfig.id + "-" + interaction.interactors[0] + "(" + interaction.interactionType + ")", new Vector3(0, 0, 0), new Vector3(1, 1, 1));
                TextMeshProUGUI text = container.AddComponent<TextMeshProUGUI>();
                text.SetText(interaction.causeText + ": " + interaction.effectText);
                text.color = Color.black;
                text.fontSize = 18;
            }
        }
    
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so iterating the children while destroying them
    /// is fine. The old rows are still present during this frame.
    /// </summary>
    public void clearLogTextContent()
    {
        foreach (Transform container in logTextContent.transform)
        {
            Destroy(container.gameObject);
        }
    }

    /// <summary>
    /// Each row is 320 by 50 under logTextContent.
    /// </summary>
    public GameObject setUpTextContainer(string combinationCode, Vector3 localPosition, Vector3 localScale)
    {
        GameObject container = new GameObject(combinationCode + " Container");
        container.transform.parent = logTextContent.transform;
        container.layer = 5;

        container.transform.localPosition = localPosition;
        container.transform.localScale = localScale;

        container.AddComponent<RectTransform>().sizeDelta = new Vector2(320, 50);

        return container;
    }

    /// <summary>
    /// Lists a BasicShape as a clickable entry. The shape's position and scale are set after
    /// setUpContainer parents it, so they are relative to the container.
    /// </summary>
    public void listBasicShape(ShapeConfig shapeConfig)
    {
        Shape shape = createParticularShape<BasicShape>(shapeConfig.id);
        shape.gameObject.layer = 5;
        setUpContainer(shapeConfig, new Vector3(0, 0, -50), new Vector3(1, 1, 1), shape);

        shape.gameObject.transform.Rotate(-10, 25, 0);
        shape.transform.localPosition = new Vector3(-36, -36, 0);
        shape.transform.localScale = new Vector3(30, 30, 30);

        discoveredShapes.Add(shapeConfig.id + "-", shape);
    }

    /// <summary>
    /// Lists a Hive the same way as listBasicShape, with mode 1.
    /// </summary>
    public void listHive(ShapeConfig shapeConfig)
    {
        Shape shape = createParticularShape<Hive>(shapeConfig.id + " - Hive");
        shape.mode = 1;
        shape.gameObject.layer = 5;
        setUpContainer(shapeConfig, new Vector3(0, 0, -50), new Vector3(1, 1, 1), shape);

        shape.gameObject.transform.Rotate(-10, 25, 0);
        shape.transform.localPosition = new Vector3(-36, -36, 0);
        shape.transform.localScale = new Vector3(30, 30, 30);

        discoveredShapes.Add(shapeConfig.id + "-", shape);
    }

    /// <summary>
    /// Lists a Spec the same way as listBasicShape, with mode 1.
    /// </summary>
    public void listSpec(ShapeConfig shapeConfig)
    {
        Shape shape = createParticularShape<Spec>(shapeConfig.id + " - Spec");
        shape.mode = 1;
        shape.gameObject.layer = 5;
        setUpContainer(shapeConfig, new Vector3(0, 0, -50), new Vector3(1, 1, 1), shape);

        shape.gameObject.transform.Rotate(-10, 25, 0);
        shape.transform.localPosition = new Vector3(-36, -36, 0);
        shape.transform.localScale = new Vector3(30, 30, 30);

        discoveredShapes.Add(shapeConfig.id + "-", shape);
    }

    /// <summary>
    /// Wraps the shape in a container under listContent that has a randomly coloured Image and a
    /// Button. The Button's click selects this config in the log panel.
    /// </summary>
    public void setUpContainer(ShapeConfig shapeConfig, Vector3 localPosition, Vector3 localScale, Shape shape)
    {
        GameObject container = new GameObject(shapeConfig.id + " Container");
        container.transform.parent = listContent.transform;
        shape.transform.parent = container.transform;

        container.transform.localPosition = localPosition;
        container.transform.localScale = localScale;

        container.AddComponent<RectTransform>();
        Image containerImage = container.AddComponent<Image>();
        containerImage.maskable = true;
        containerImage.color = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));

        container.AddComponent<Button>().onClick.AddListener(
            () =>
            {
                populateLogBasicShape(shapeConfig);
            }
        );
    }

    /// <summary>
    /// Logs which id was duplicated, then rethrows, so a duplicate stops loading.
    /// </summary>
    private Dictionary<string, ShapeConfig> shapeConfigListToDictionary(ShapeConfig[] shapeConfigList)
    {
        Dictionary<string, ShapeConfig> shapeConfigDictionary = new Dictionary<string, ShapeConfig>();
        for (int i = 0; i < shapeConfigList.Length; i++)
        {
            try
            {
                shapeConfigDictionary.Add(shapeConfigList[i].id, shapeConfigList[i]);
            }
            catch (System.ArgumentException)
            {
                Debug.Log("A shape with id \"" + shapeConfigList[i].id + "\" has already been added to the encycloSHAPEia, are you sure it's not appearing in the Shape Data JSON twice?");
                throw;
            }
        }

        return shapeConfigDictionary;
    }

    /// <summary>
    /// Creates the collections before Start, so the list and lab methods have maps to add to.
    /// </summary>
    public Log()
    {
        labShapeSpawn = new Vector3(0, 0, 64);
        discoveredShapes = new Dictionary<string, Shape>();

        shapeTypes = new Dictionary<string, System.Type>()
        {
            { "T3C2C2", typeof(Hive) }
        };

        labShapes = new Dictionary<string, Shape>();
    }

    /// <summary>
    /// Creates a new GameObject at the scene root, adds Tparam and returns the component. The
    /// caller does the parenting and positioning.
    /// </summary>
    private Shape createParticularShape<Tparam>(string label) where Tparam : Shape
    {
        GameObject particularShapeObject = new GameObject(label);
        return particularShapeObject.AddComponent<Tparam>();
    }
}
