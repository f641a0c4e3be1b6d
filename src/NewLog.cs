/*
 * Drives a shape log screen: it lists seen shape configs as clickable entries, shows the notes of
 * a selected shape, places shapes in a lab quadrant and tests their interactions. Start builds
 * string-keyed delegate maps first, because each list, add and interaction step is chosen by a
 * string taken from the shape config. Selecting an entry rewires the add and check buttons for
 * that config. Adding a shape records it and its bounds in the quadrant's shapeDictionary, which
 * the interaction tests then read. A passing test marks the interaction logged and redraws the
 * notes.
 */
using System.Linq;
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class NewLog : MonoBehaviour
{

    public ShapeValues shapeValues;
    public GameObject listContent;
    public GameObject logTextContent;
    public GameObject selectedShapeTitle;
    public Button addShape;
    public Button checkLog;
    public Vector3 labShapeSpawn = new Vector3(0f, 0f, 64f);
    /// <summary>
    /// Holds lab shapes by config id, at most one per id, and is what blocks a second add of the
    /// same id.
    /// </summary>
    private Dictionary<string, Shape> labShapes = new Dictionary<string, Shape>();

    /// <summary>
    /// This is the same dictionary object as shapeValues.shapeConfigsDictionary. It is assigned in
    /// initialiseDelegateDictionaries.
    /// </summary>
    private Dictionary<string, ShapeConfig> encycloSHAPEia;
    private Dictionary<string, logDelegate> shapeListFunctions;
    private Dictionary<string, logDelegate> shapeNotesFunctions;
    private Dictionary<string, logDelegate> shapeAddFunctions;
    private Dictionary<string, interactionDelegate> interactionFunctions;
    public GameObject mainQuad;
    public bool alter;
    private Dictionary<string, string> shapeToSprite;

    /// <summary>
    /// Must run before any list, notes, add or check call, since each of those looks up one of
    /// these maps by a string from a ShapeConfig. A string with no entry throws
    /// KeyNotFoundException at the lookup.
    /// </summary>
    public void initialiseDelegateDictionaries()
    {
        encycloSHAPEia = shapeValues.shapeConfigsDictionary;
        shapeListFunctions = new Dictionary<string, logDelegate>{
            {"List_Basic", list_Basic},
            {"List_Spec", list_Spec},
            {"List_Hive", list_Hive},
        };
        shapeNotesFunctions = new Dictionary<string, logDelegate>{
            {"ShowNotes_Basic", showNotes_Basic},
        };
        shapeAddFunctions = new Dictionary<string, logDelegate>{
            {"AddToLab_Basic", addToLab_Basic},
            {"AddToLab_Spec", addToLab_Spec},
            {"AddToLab_Hive", addToLab_Hive},
        };
        interactionFunctions = new Dictionary<string, interactionDelegate>{
            {"PROXIMITY", check_Proximity},
            {"SHARE_QUADRANT", check_ShareQuadrant}
        };
        // Maps the code written between a pair of asterisks in interaction text to a TextMeshPro
        // sprite name, for use by textManager.
        shapeToSprite = new Dictionary<string, string>{
            {"T1C1S1", "BasicPyramid"},
            {"T2C1S1", "BasicCube"},
            {"T3C1S1", "BlueSpec"},
            {"T1C3S1", "HiveStirrer"},
            {"T2C1S2", "GreenSpec"},
            {"T3C2S2", "Hive"},
            {"T1C1S3", "RedSpec"},
            {"IPSO", "BasicCube"},
            {"SHAPS-HAPPY", "shapHappy"},
            {"SHAPS-MAD", "shapMad"}
        };
    }

    public delegate bool interactionDelegate(ShapeConfig currentShape, Interaction interaction, LogQuadrant quadrant);

    public delegate void logDelegate(ShapeConfig shapeConfig);

    public void setUpContainer(ShapeConfig shapeConfig, Vector3 localPosition, Vector3 localScale, Shape shape)
    {
        // Each list entry is a tinted, clickable UI image under listContent, with the shape model
        // as its child.
        GameObject container = new GameObject(shapeConfig.id + " Container");
        container.transform.parent = listContent.transform;
        shape.transform.parent = container.transform;
        container.transform.localPosition = localPosition;
        container.transform.localScale = localScale;
        container.AddComponent<RectTransform>();
        Image contImg = container.AddComponent<Image>();
        contImg.maskable = true;
        contImg.color = new Color32(238, 232, 152, 255);

        Button contBut = container.AddComponent<Button>();
        // The lambda captures shapeConfig, so each entry's button keeps showing the notes of its
        // own config.
        contBut.onClick.AddListener(() =>
        {
            showNotes_Basic(shapeConfig);
        });
    }
    
    public void clearLogTextContent()
    {
        // Destroy takes effect at the end of the frame, so the old children still exist while new
        // text containers are added in the same call.
        foreach (Transform child in logTextContent.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    public GameObject setUpTextContainer(string combinationCode, Vector3 localPosition, Vector3 localScale)
    {
        GameObject container = new GameObject(combinationCode + " Container");
        container.transform.parent = logTextContent.transform;
        // Layer 5 is Unity's built-in UI layer, the same layer the list shapes use. The 700 by 50
        // size sets each text block's area.
        container.layer = 5;
        container.transform.localPosition = localPosition;
        container.transform.localScale = localScale;
        container.AddComponent<RectTransform>().sizeDelta = new Vector2(700f, 50f);

        return container;
    }

    /// <summary>
    /// Replaces each *CODE* token with a TextMeshPro sprite tag. For "a *IPSO* b": f = 2, l = 7,
    /// and the substring length is 7 - (2 - 1) = 6, which gives "*IPSO*". Its inner code "IPSO"
    /// maps to BasicCube, and every copy of the token becomes &lt;sprite="BasicCube"
    /// name="BasicCube"&gt;. The loop ends once no asterisk remains, since the tags contain none.
    /// Each asterisk must be paired and enclose a shapeToSprite key; otherwise Substring or the
    /// dictionary lookup throws.
    /// </summary>
    public string textManager(string text)
    {
        string newText = text;

        while (newText.IndexOf('*') != -1)
        {
            int f = newText.IndexOf('*');
            int l = newText.IndexOf('*', f + 1);

            string substring = newText.Substring(f, l - (f - 1));
            Debug.Log(substring);

            newText = newText.Replace(substring, "<sprite=\"" + shapeToSprite[substring.Substring(1, substring.Count() - 2)] + "\" name=\"" + shapeToSprite[substring.Substring(1, substring.Count() - 2)] + "\">");
        }

        return newText;
    }

    public void translateQuadLocationToCorner(Vector3 someLocation)
    {
    }

    /// <summary>
    /// Shifts x and z by -32, half the 64-unit span of the LogQuadrant grid. This turns a position
    /// measured from the quad's corner into one measured from its centre, so (0, 0, 60) becomes
    /// (-32, 0, 28).
    /// </summary>
    public Vector3 translateCornerToQuadLocation(Vector3 someLocation)
    {
        return new Vector3(someLocation.x - 32, someLocation.y, someLocation.z - 32);
    }

    /// <summary>
    /// Builds a list entry for a basic shape. The three list functions differ only in component
    /// type and object name. They all call initialise with 1, while the lab adders pass 2.
    /// </summary>
    public void list_Basic(ShapeConfig shapeConfig)
    {
        Shape shape = shapeValues.createParticularShape<BasicShape>(shapeConfig.id);
        shape.gameObject.layer = 5;
        shape.initialise(shapeConfig, shapeValues.shapeMeshes[shapeConfig.mesh], 1);

        setUpContainer(shapeConfig, new Vector3(0, 0, -50), new Vector3(1, 1, 1), shape);

        shape.gameObject.transform.Rotate(-10, 25, 0);

        // The offset scales with the config's S. For S = 2 the shape sits at (-36, -36, 0) inside
        // its container, at 30 times scale.
        shape.gameObject.transform.localPosition = new Vector3(-18 * shapeConfig.S, -18 * shapeConfig.S, 0);
        shape.gameObject.transform.localScale = new Vector3(30, 30, 30);


    }

    public void list_Spec(ShapeConfig shapeConfig)
    {
        Shape shape = shapeValues.createParticularShape<Spec>(shapeConfig.id + " - Spec");
        shape.gameObject.layer = 5;
        shape.initialise(shapeConfig, shapeValues.shapeMeshes[shapeConfig.mesh], 1);

        setUpContainer(shapeConfig, new Vector3(0, 0, -50), new Vector3(1, 1, 1), shape);

        shape.gameObject.transform.Rotate(-10, 25, 0);

        shape.gameObject.transform.localPosition = new Vector3(-18 * shapeConfig.S, -18 * shapeConfig.S, 0);
        shape.gameObject.transform.localScale = new Vector3(30, 30, 30);

    }

    public void list_Hive(ShapeConfig shapeConfig)
    {
        Shape shape = shapeValues.createParticularShape<Hive>(shapeConfig.id + " - Hive");
        shape.gameObject.layer = 5;
        shape.initialise(shapeConfig, shapeValues.shapeMeshes[shapeConfig.mesh], 1);

        setUpContainer(shapeConfig, new Vector3(0, 0, -50), new Vector3(1, 1, 1), shape);

        shape.gameObject.transform.Rotate(-10, 25, 0);

        shape.gameObject.transform.localPosition = new Vector3(-18 * shapeConfig.S, -18 * shapeConfig.S, 0);
        shape.gameObject.transform.localScale = new Vector3(30, 30, 30);

    }

    /// <summary>
    /// Clearing listeners before adding keeps each button bound to the selected config only;
    /// without it, every earlier selection would also fire on a click. RemoveAllListeners clears
    /// only listeners added from script.
    /// </summary>
    public void showNotes_Basic(ShapeConfig shapeConfig)
    {
        addShape.onClick.RemoveAllListeners();
        // The lookup happens now, so a config whose addShapeToLabFunction has no entry throws on
        // selection rather than on the add click.
        logDelegate labAdder = shapeAddFunctions[shapeConfig.addShapeToLabFunction];
        addShape.onClick.AddListener(() =>
        {
            labAdder(shapeConfig);
        });

        checkLog.onClick.RemoveAllListeners();
        checkLog.onClick.AddListener(() =>
        {
            checkForInteraction(shapeConfig);
        });

        Debug.Log("Check button added for " + shapeConfig.id);

        clearLogTextContent();

        selectedShapeTitle.GetComponent<TextMeshProUGUI>().SetText(shapeConfig.id + " - " + shapeConfig.name);
        // Only logged interactions get a text block here. Each interaction needs at least one
        // interactor, because the container name reads interactors[0].
        for (int i = 0; i < shapeConfig.interactions.Length; i++)
        {
            Interaction currentInteraction = shapeConfig.interactions[i];
            Debug.Log("CurrentInteraction: " + currentInteraction.causeText + " " + currentInteraction.logged.ToString());
            if (currentInteraction.logged == true)
            {
                GameObject container = setUpTextContainer(shapeConfig.id + "-" + currentInteraction.interactors[0] + "(" + currentInteraction.interactionType + ")",
                new Vector3(0, 0, 0), new Vector3(1, 1, 1));
                TextMeshProUGUI text = container.AddComponent<TextMeshProUGUI>();
                text.SetText(textManager(currentInteraction.causeText + ": \n\n" + currentInteraction.effectText));
                text.color = Color.black;
                text.fontSize = 18;
                text.fontStyle = FontStyles.Bold;
                text.alignment = TextAlignmentOptions.TopGeoAligned;
            }

        }

    }
    
    /// <summary>
    /// Same as showNotes_Basic but shows every interaction, logged or not, and first notifies the
    /// first placed "T3C2S2" shape, if one is in the quad.
    /// </summary>
    public void showNotes_Basic2(ShapeConfig shapeConfig)
    {
        // The lab adders create this entry holding one shape. First would throw on an empty map.
        if (mainQuad.GetComponent<LogQuadrant>().shapeDictionary.TryGetValue("T3C2S2", out Dictionary<Shape, Bounds> hives))
        {
            KeyValuePair<Shape, Bounds> kvp = hives.First();
            Shape theKey = kvp.Key;

            theKey.notify(1);
        }

        addShape.onClick.RemoveAllListeners();
        logDelegate labAdder = shapeAddFunctions[shapeConfig.addShapeToLabFunction];
        addShape.onClick.AddListener(() =>
        {
            labAdder(shapeConfig);
        });

        checkLog.onClick.RemoveAllListeners();
        checkLog.onClick.AddListener(() =>
        {
            checkForInteraction(shapeConfig);
        });

        Debug.Log("Check button added for " + shapeConfig.id);

        clearLogTextContent();

        selectedShapeTitle.GetComponent<TextMeshProUGUI>().SetText(shapeConfig.id + " - " + shapeConfig.name);
        for (int i = 0; i < shapeConfig.interactions.Length; i++)
        {
            Interaction currentInteraction = shapeConfig.interactions[i];
            Debug.Log("CurrentInteraction: " + currentInteraction.causeText + " " + currentInteraction.logged.ToString());
            
            GameObject container = setUpTextContainer(shapeConfig.id + "-" + currentInteraction.interactors[0] + "(" + currentInteraction.interactionType + ")",
            new Vector3(0, 0, 0), new Vector3(1, 1, 1));
            TextMeshProUGUI text = container.AddComponent<TextMeshProUGUI>();
            text.SetText(textManager(currentInteraction.causeText + ": \n\n" + currentInteraction.effectText));
            text.color = Color.black;
            text.fontSize = 18;
            text.fontStyle = FontStyles.Bold;
            text.alignment = TextAlignmentOptions.TopGeoAligned;
        }

    }
    
    public void addToLab_Basic(ShapeConfig shapeConfig)
    {
        // For an id already in the lab, this does nothing but write a log line.
        if (labShapes.ContainsKey(shapeConfig.id) == false)
        {
            Debug.Log("Adding " + shapeConfig.id);

            Shape addToLabShape = shapeValues.createParticularShape<BasicShape>(shapeConfig.id);

            //Sets right spot on quad
            Vector3 centredSpawn = new Vector3(labShapeSpawn.x, labShapeSpawn.y, labShapeSpawn.z - shapeConfig.S);
            // Parenting comes before setting localPosition, so the position is relative to
            // mainQuad, the same space the bounds below use. With labShapeSpawn (0, 0, 64) and S =
            // 4, centredSpawn is (0, 0, 60) and the local position becomes (-32, 0, 28).
            addToLabShape.transform.parent = mainQuad.transform;
            addToLabShape.transform.localPosition = translateCornerToQuadLocation(centredSpawn);
            
            addToLabShape.initialise(shapeConfig, shapeValues.shapeMeshes[shapeConfig.mesh], 2);

            //Add shape to local lab shape dictionary within addShapeToLab
            labShapes.Add(shapeConfig.id, addToLabShape);

            //Add to bound dictionary
            Dictionary<string, Dictionary<Shape, Bounds>> quadDic = mainQuad.GetComponent<LogQuadrant>().shapeDictionary;
            //Means that this type of shape is not in the quadrant
            if (quadDic.ContainsKey(shapeConfig.id) == false)
            {
                // A new id gets an inner map holding only this shape, with a cube of bounds of
                // side S centred on its local position. If the quadrant already has the id,
                // nothing is added to its map.
                quadDic.Add(shapeConfig.id, 
                    new Dictionary<Shape, Bounds>{
                        {addToLabShape, new Bounds(addToLabShape.transform.localPosition, new Vector3(shapeConfig.S, shapeConfig.S, shapeConfig.S))}
                    });
            }
        }
        else
        {
            Debug.Log("Shape with ID " + shapeConfig.id + " already in lab.");
        }
    }
    
    /// <summary>
    /// Same steps as addToLab_Basic, but creates a Spec component.
    /// </summary>
    public void addToLab_Spec(ShapeConfig shapeConfig)
    {
        if (labShapes.ContainsKey(shapeConfig.id) == false)
        {
            Debug.Log("Adding " + shapeConfig.id);

            Shape addToLabShape = shapeValues.createParticularShape<Spec>(shapeConfig.id);

            //Sets right spot on quad
            Vector3 centredSpawn = new Vector3(labShapeSpawn.x, labShapeSpawn.y, labShapeSpawn.z - shapeConfig.S);
            addToLabShape.transform.parent = mainQuad.transform;
            addToLabShape.transform.localPosition = translateCornerToQuadLocation(centredSpawn);

            addToLabShape.initialise(shapeConfig, shapeValues.shapeMeshes[shapeConfig.mesh], 2);

            //Add shape to local lab shape dictionary within addShapeToLab
            labShapes.Add(shapeConfig.id, addToLabShape);

            //Add to bound dictionary
            Dictionary<string, Dictionary<Shape, Bounds>> quadDic = mainQuad.GetComponent<LogQuadrant>().shapeDictionary;
            //Means that this type of shape is not in the quadrant
            if (quadDic.ContainsKey(shapeConfig.id) == false)
            {
                quadDic.Add(shapeConfig.id,
                    new Dictionary<Shape, Bounds>{
                        {addToLabShape, new Bounds(addToLabShape.transform.localPosition, new Vector3(shapeConfig.S, shapeConfig.S, shapeConfig.S))}
                    });
            }
        }
        else
        {
            Debug.Log("Shape with ID " + shapeConfig.id + " already in lab.");
        }
    }
    
    /// <summary>
    /// Same steps as addToLab_Basic, but creates a Hive component.
    /// </summary>
    public void addToLab_Hive(ShapeConfig shapeConfig)
    {
        if (labShapes.ContainsKey(shapeConfig.id) == false)
        {
            Debug.Log("Adding " + shapeConfig.id);

            Shape addToLabShape = shapeValues.createParticularShape<Hive>(shapeConfig.id);

            //Sets right spot on quad
            Vector3 centredSpawn = new Vector3(labShapeSpawn.x, labShapeSpawn.y, labShapeSpawn.z - shapeConfig.S);
            addToLabShape.transform.parent = mainQuad.transform;
            addToLabShape.transform.localPosition = translateCornerToQuadLocation(centredSpawn);

            addToLabShape.initialise(shapeConfig, shapeValues.shapeMeshes[shapeConfig.mesh], 2);

            //Add shape to local lab shape dictionary within addShapeToLab
            labShapes.Add(shapeConfig.id, addToLabShape);

            //Add to bound dictionary
            Dictionary<string, Dictionary<Shape, Bounds>> quadDic = mainQuad.GetComponent<LogQuadrant>().shapeDictionary;
            //Means that this type of shape is not in the quadrant
            if (quadDic.ContainsKey(shapeConfig.id) == false)
            {
                quadDic.Add(shapeConfig.id,
                    new Dictionary<Shape, Bounds>{
                        {addToLabShape, new Bounds(addToLabShape.transform.localPosition, new Vector3(shapeConfig.S, shapeConfig.S, shapeConfig.S))}
                    });
            }
        }
        else
        {
            Debug.Log("Shape with ID " + shapeConfig.id + " already in lab.");
        }
    }
    
    /// <summary>
    /// True only when every interactor id has at least one placed shape whose bounds touch the
    /// current shape's bounds grown on each side by the proximity value.
    /// </summary>
    public bool check_Proximity(ShapeConfig currentShape, Interaction interaction, LogQuadrant quadrant)
    {
        Dictionary<string, Dictionary<Shape, Bounds>> allShapes = quadrant.shapeDictionary;
        //Go through each interaction, matching the proximity array, making sure they are all close to each other
        Debug.Log("Interaction: " + interaction.interactors[0]);
        int proximityVal = interaction.proximity;
        Debug.Log("Checking proximity for " + currentShape.id);
        // A shape that was never added to the quadrant cannot interact, so the check fails at
        // once.
        if (allShapes.TryGetValue(currentShape.id, out Dictionary<Shape, Bounds> currentShapeDict))
        {
            //Should only be one shape
            Bounds currentShapeBounds = currentShapeDict.ElementAt(0).Value;
            // This is a separate value, so expanding it leaves the stored bounds unchanged.
            Bounds currentBoundsPlusProxVal = new Bounds(currentShapeBounds.center, currentShapeBounds.size);
            //BigO(n^2) here

            // Expand grows the whole size, so twice the proximity grows each side by it.
            currentBoundsPlusProxVal.Expand(proximityVal * 2);

            // For S = 4 and proximity 3, the test box grows from size 4 to 10, reaching 5 from the
            // centre on each axis instead of 2. With no interactors the loop does nothing and the
            // check passes.
            for (int i = 0; i < interaction.interactors.Length; i++)
            {
                Debug.Log("Trying: " + interaction.interactors[i]);
                Debug.Log("allShapes: " + allShapes.ElementAtOrDefault(i).ToString());
                //Need to see if this contains a shape that is within this bound
                if (allShapes.TryGetValue(interaction.interactors[i], out Dictionary<Shape, Bounds> potentialInteractors))
                { //Got a list of shapes of one type, need to see if anything passes the test
                    Debug.Log("potentialInteractors: " + potentialInteractors.ToString());
                    //List of shapes returned
                    bool anyPass = false;
                    foreach (KeyValuePair<Shape, Bounds> kvp in potentialInteractors)
                    {
                        Debug.Log("currentShapeBounds: " + currentShapeBounds.ToString());
                        Debug.Log("currentBoundsPlusProxVal: " + currentBoundsPlusProxVal.ToString());
                        Debug.Log("otherShapeBounds: " + kvp.Key.ToString());
                        // Intersects counts touching faces as a hit, and one hit per interactor
                        // type is enough.
                        if (currentBoundsPlusProxVal.Intersects(kvp.Value) == true)
                        {
                            anyPass = true;
                            break; //Only need one to be true for this check
                        }
                    }
                    if (anyPass==false)
                    {
                        return false; //For loop return false
                    }
                }
                else
                {
                    return false; //If they have this key then they will have at least one object to test against
                }
            }
        }
        else
        {
            return false;
        }
        //Need to make sure all conditions are true, this function is getting called once per shape, so only need to trigger the effects assoc once
        return true;
    }

    public bool check_ShareQuadrant(ShapeConfig currentShape, Interaction interaction, LogQuadrant quadrant)
    {
        // Passes for any input, so a SHARE_QUADRANT interaction passes on its first check.
        return true;
    }

    public void checkForInteraction(ShapeConfig currentShape)
    {
        checkQuadInteractions(mainQuad.GetComponent<LogQuadrant>(), currentShape);
    }

    public void checkQuadInteractions(LogQuadrant quadrant, ShapeConfig currentShape)
    {
        // Only unlogged interactions are tested. The test is chosen by the interactionType string,
        // and an unknown type throws KeyNotFoundException.
        for (int i = 0; i < currentShape.interactions.Length; i++)
        {
            Interaction anInteraction = currentShape.interactions[i];
            if (anInteraction.logged==false)
            {
                //Pass in the gameobject (shape) that is currently active, the interaction we are checking for, and the quadrant that the shape is in
                if (interactionFunctions[anInteraction.interactionType](currentShape, anInteraction, quadrant) == true)
                {
                    // Each passing interaction redraws the notes, so several passes in one call
                    // redraw them several times.
                    Debug.Log(anInteraction.causeText);
                    anInteraction.logged = true;

                    Debug.Log("Interaction true: " + anInteraction.ToString());
                    
                    // Refreshes the notes of the shape that was checked.
                    showNotes_Basic2(currentShape);
                }
            }
           }
    }

    // Start is called before the first frame update
    void Start()
    {
        
        // Must come first, because the loop below reads encycloSHAPEia and shapeListFunctions,
        // which are both set there. Only configs marked seen get a list entry, built by the
        // function their listFunction names.
        initialiseDelegateDictionaries();
        Debug.Log(encycloSHAPEia.Count);
        foreach (KeyValuePair<string, ShapeConfig> kvp in encycloSHAPEia)
        {
            if (kvp.Value.seen == true)
            {
                Debug.Log("seen");
                shapeListFunctions[kvp.Value.listFunction](kvp.Value);
            }
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
