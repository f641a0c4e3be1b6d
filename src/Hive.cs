/*
 * Gives a shape two child particle emitters, a calm one and an angry one, and plays one of them
 * depending on whether the key "T1C3S1" is in the parent Quadrant's shape dictionary. The emitters
 * are built by Start (mode 0 or 2) or on world-mode entry. In world mode, Update watches the
 * shared dictionary and swaps which emitter plays only when the key's presence changes. Mode
 * switches move the emitters between layers or hide them; notify either relayers them or forces
 * the angry emitter in lab mode.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(ParticleSystem))]
public class Hive : Shape
{
    /// <summary>
    /// Holds the parent Quadrant's own dictionary object, not a copy, so Update sees additions and
    /// removals made there.
    /// </summary>
    public Dictionary<string, Dictionary<int, Shape>> quadrantShapeDictionary = new Dictionary<string, Dictionary<int, Shape>>();

    private ParticleSystem shapParticles;

    private GameObject happyShaps;
    private GameObject madShaps;

    /// <summary>
    /// Records which emitter is meant to play. Update compares it with the dictionary so Play and
    /// Stop are called only on a change, and world-mode entry uses it to restore the right emitter.
    /// </summary>
    private bool shapsAngry;

    void Start()
    {
        if (mode==0)
        {
            this.quadrantShapeDictionary = this.gameObject.GetComponentInParent<Quadrant>().shapeDictionary;
            createShaps();
        }
        else if (mode==2)
        {
            createShaps();
        }
        

        

    }

    /// <summary>
    /// Both emitters sit at local (1,1,1), have their emission shape turned -90 degrees about x and
    /// share the hive's layer. The calm one starts playing and the angry one starts stopped.
    /// </summary>
    private void createShaps()
    {
        happyShaps = new GameObject("Happy Shap Spawner");
        happyShaps.transform.parent = this.transform;
        happyShaps.transform.localPosition = Vector3.one;
        var system = happyShaps.AddComponent<ParticleSystem>();


        this.happyShaps.layer = this.gameObject.layer;

        var shape = system.shape;
        shape.rotation = new Vector3(-90.0f, 0.0f, 0.0f);

        happyShaps.GetComponent<ParticleSystemRenderer>().sharedMaterial = Resources.Load<Material>("Materials/Shapes/HiveShapMaterial");
        happyShaps.GetComponent<ParticleSystem>().Play();

        madShaps = new GameObject("Mad Shap Spawner");
        madShaps.transform.parent = this.transform;
        madShaps.transform.localPosition = Vector3.one;
        var madSystem = madShaps.AddComponent<ParticleSystem>();

        this.madShaps.layer = this.gameObject.layer;

        shape = madSystem.shape;
        shape.rotation = new Vector3(-90.0f, 0.0f, 0.0f);

        madShaps.GetComponent<ParticleSystemRenderer>().sharedMaterial = Resources.Load<Material>("Materials/Shapes/HiveShapMaterialMad");
        madShaps.GetComponent<ParticleSystem>().Stop();
    }

    public override void setZero_WorldMode()
    {
        this.quadrantShapeDictionary = this.gameObject.GetComponentInParent<Quadrant>().shapeDictionary;
        this.gameObject.layer = 14;
        // The emitters exist only if Start ran in mode 0 or 2, or if this method ran before.
        // Otherwise they are built here, which starts the calm one before the state check below
        // picks the right one.
        if (happyShaps == null)
        {
            createShaps();
        }
        else
        {
            this.happyShaps.SetActive(true);
            this.madShaps.SetActive(true);
        }

        if (this.shapsAngry)
        {
            madShaps.GetComponent<ParticleSystem>().Play();
            happyShaps.GetComponent<ParticleSystem>().Stop();
        }else
        {
            happyShaps.GetComponent<ParticleSystem>().Play();
            madShaps.GetComponent<ParticleSystem>().Stop();
        }

        this.happyShaps.layer = 14;
        this.madShaps.layer = 14;


        setMaterial();
        setColour(this.colour);
    }

    public override void setThree_InventoryMode()
    {
        this.gameObject.layer = 12;
        // Expects the emitters to exist already, built by Start or by world-mode entry.
        this.happyShaps.SetActive(false);
        this.madShaps.SetActive(false);
    }

    public override void setFour_PlacementMode()
    {
        setPlacementMaterial();
    }


    void Update()
    {
        if (mode==0)
        {

            //Red/Mad tests
            if (this.quadrantShapeDictionary.ContainsKey("T1C3S1") && (!this.shapsAngry))
            {
                shapsAngry = true;

                madShaps.GetComponent<ParticleSystem>().Play();
                happyShaps.GetComponent<ParticleSystem>().Stop();
            }
            else if (shapsAngry && (!this.quadrantShapeDictionary.ContainsKey("T1C3S1")))
            {
                shapsAngry = false;

                happyShaps.GetComponent<ParticleSystem>().Play();
                madShaps.GetComponent<ParticleSystem>().Stop();
            }
        }
    }

    public override void notify(int value)
    {
        if (mode == 0)
        {
            happyShaps.layer = value;
            madShaps.layer = value;
        }else if (mode == 2)
        {
            // Lab mode forces the angry emitter without changing shapsAngry, so a later world-mode
            // entry still restores from the stored state.
            madShaps.GetComponent<ParticleSystem>().Play();
            happyShaps.GetComponent<ParticleSystem>().Stop();
        }
    }
}
