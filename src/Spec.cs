/*
 * A shape that, in mode 0, turns on a colour effect when its parent Quadrant's shape dictionary
 * holds the key T1C1S2. When on, it notifies the Quadrant with its typeNum, loads a red, green or
 * blue post-process profile chosen by typeNum, and adds a child trigger volume that applies that
 * profile around the shape. Inventory mode and notify(0) turn the effect off and destroy the
 * volume. setColour writes the base colour, the spec colour and fixed shader parameters to the
 * material.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using TMPro;

public class Spec : Shape
{
    /// <summary>
    /// Start (in mode 0) and setZero_WorldMode replace this with the parent Quadrant's dictionary,
    /// so the empty starting one stays only if neither runs.
    /// </summary>
    public Dictionary<string, Dictionary<int, Shape>> quadrantShapeDictionary = new Dictionary<string, Dictionary<int, Shape>>();

    private PostProcessProfile volumePPP;
    private Color32 specColour;

    private GameObject postPE;
    private bool colourActivate = false;

    /// <summary>
    /// valueSetup runs before createColourBubble so that volumePPP is loaded before the new volume
    /// receives it. combine is set in every mode.
    /// </summary>
    void Start() {
        if (mode == 0) {
            quadrantShapeDictionary = gameObject.GetComponentInParent<Quadrant>().shapeDictionary;
            if (quadrantShapeDictionary.ContainsKey("T1C1S2") == true) {
                colourActivate = true;
                gameObject.GetComponentInParent<Quadrant>().notifyColour(typeNum);
                valueSetup();
                createColourBubble();
            }
        }
        combine = true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// If the key is absent, colourActivate keeps its earlier value rather than being cleared.
    /// setProfile runs before setColour so specColour already holds the type's colour when it is
    /// written to the material. createColourBubble comes last because it reads the Renderer's
    /// bounds to place the volume.
    /// </summary>
    public override void setZero_WorldMode() {
        quadrantShapeDictionary = gameObject.GetComponentInParent<Quadrant>().shapeDictionary;
        if (quadrantShapeDictionary.ContainsKey("T1C1S2") == true) {
            colourActivate = true;
        }

        // change base layer colour
        if (colourActivate == true) {
            gameObject.layer = 9;
            gameObject.GetComponentInParent<Quadrant>().notifyColour(typeNum);
        }
        else {
            gameObject.layer = 14;
        }
        

        if (colourActivate == true) {
            setProfile();
        }
        setUpMeshComponents();
        setMaterial();
        setColour(colour);

        if (colourActivate == true) {
            createColourBubble();
        }
    }

    /// <summary>
    /// Clears the reference after Destroy so later null checks treat the volume as gone.
    /// </summary>
    public override void setThree_InventoryMode() {
        colourActivate = false;
        gameObject.layer = 12;
        if (postPE != null) {
            Destroy(postPE);
            postPE = null;
        }
    }

    public override void setFour_PlacementMode() {
        setPlacementMaterial();
    }

    /// <summary>
    /// Value 0 turns the effect off and removes the volume. Value 1 only sets the flag and creates
    /// no volume. Any other value is ignored.
    /// </summary>
    public override void notify(int value) {
        if (value == 0) {
            colourActivate = false;
            if (postPE != null) {
                Destroy(postPE);
                postPE = null;
            }
        }
        else if (value == 1) {
            colourActivate = true;
            Debug.Log("FINISH");
        }
    }

    /// <summary>
    /// Places the child at the Renderer's world-space bounds centre, converted into this object's
    /// local space, on layer 8. A local PostProcessVolume takes its area from the colliders on its
    /// GameObject, so the 5x5x5 trigger box sets where the profile applies, and it blends in over
    /// 10 units outside that box.
    /// </summary>
    private void createColourBubble() {
        postPE = new GameObject("postPE");
        postPE.transform.parent = transform;
        postPE.transform.localPosition = gameObject.transform.InverseTransformPoint(GetComponent<Renderer>().bounds.center);
        postPE.layer = 8;
        postPE.AddComponent<BoxCollider>();
        BoxCollider postPECollider = postPE.GetComponent<BoxCollider>();
        postPECollider.size = new Vector3(5, 5, 5);
        postPECollider.isTrigger = true;
        PostProcessVolume volumePP = postPE.AddComponent<PostProcessVolume>();
        volumePP.isGlobal = false;
        volumePP.blendDistance = 10;
        volumePP.profile = volumePPP;
    }

    /// <summary>
    /// The layer is set only in mode 0 (9 when the effect is on, 14 when it is off), but setProfile
    /// runs in every mode.
    /// </summary>
    public override void valueSetup() {
        shapeMaterial = "Materials/Shapes/SpecMaterial";
        if (mode == 0 && colourActivate == true) {
            gameObject.layer = 9;
        }
        else if (mode == 0)
        {
            gameObject.layer = 14;
        }
        setProfile();
    }

    private void setProfile() {
        // A typeNum outside 1 to 3 leaves volumePPP and specColour unchanged, which is null and
        // the default Color32 if nothing set them before.
        switch (typeNum) {
            case 1:
                volumePPP = Resources.Load<PostProcessProfile>("PostProcessProfiles/Spec/Red");
                specColour = Color.red;
                break;
            case 2:
                volumePPP = Resources.Load<PostProcessProfile>("PostProcessProfiles/Spec/Green");
                specColour = Color.green;
                break;
            case 3:
                volumePPP = Resources.Load<PostProcessProfile>("PostProcessProfiles/Spec/Blue");
                specColour = Color.blue;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// givenColour is stored in colour, but the material's base colour comes from
    /// WorldGenerator.globalPalette by colourNum in mode 0, and is gray in every other mode.
    /// Reading renderer.material gives this renderer its own material instance, so these values
    /// affect only this shape.
    /// </summary>
    public override void setColour(Color32 givenColour) {
        colour = givenColour;
        Renderer renderer = GetComponent<Renderer>();
        if (mode == 0) {
            renderer.material.SetColor("_BaseColour", WorldGenerator.globalPalette.getPastelColour(colourNum));
        }
        else {
            renderer.material.SetColor("_BaseColour", Color.gray);
        }

        renderer.material.SetColor("_SpecColour", specColour);
        renderer.material.SetInt("_Tiling", 6);
        renderer.material.SetFloat("_Direction", 0.184f);
        renderer.material.SetFloat("_WarpScale", 0.222f);
        renderer.material.SetFloat("_WarpTiling", 2.72f);
    }
}
