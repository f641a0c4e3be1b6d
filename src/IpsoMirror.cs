/*
 * Builds a world-mode mirror shape with a realtime reflection probe and tracks colour specs merged
 * into it. Each getRed, getGreen or getBlue call adds a global post-process volume with that
 * colour's profile to the given camera object. The third call instead removes the volumes and
 * returns true. valueSetup, reached through Shape.initialise, sets the mirror material and creates
 * or reconfigures the probe; Start then scales the mirror, and notify switches how often the probe
 * refreshes. In world mode the layer changes when the parent Quadrant's dictionary holds all three
 * keys "T3C1S1", "T2C1S2" and "T1C1S3".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class IpsoMirror : Shape
{
    public bool redCombined = false;
    public bool greenCombined = false;
    public bool blueCombined = false;

    public Dictionary<string, Dictionary<int, Shape>> quadrantShapeDictionary = new Dictionary<string, Dictionary<int, Shape>>();

    private PostProcessVolume redVolume;
    private PostProcessVolume blueVolume;
    private PostProcessVolume greenVolume;

    public ReflectionProbe reflectionProbe;

    /// <summary>
    /// Shared by the three colour calls, and each call adds one whatever its colour, so red, red,
    /// green also reaches 3.
    /// </summary>
    private int colourCount=0;
    private bool reflect;

    public bool triggerMirror;

    private GameObject reflector;

    public bool getRed(GameObject ipsoCamera)
    {
        colourCount++;

        // Example: green, then blue, then red gives counts 1, 2, 3. The red call removes the green
        // and blue volumes plus whichever PostProcessVolume GetComponent returns on the camera. It
        // adds no red volume, returns true and leaves redCombined false.
        if (this.colourCount == 3)
        {
            Destroy(greenVolume);
            Destroy(blueVolume);
            Destroy(ipsoCamera.GetComponent<PostProcessVolume>());

            return true;
        }

        this.redCombined = true;
        // Each call before the third adds a separate volume component, so the colour profiles
        // stack on the camera until the third call.
        redVolume = ipsoCamera.AddComponent<PostProcessVolume>();
        redVolume.sharedProfile = Resources.Load<PostProcessProfile>("PostProcessProfiles/Spec/Red");
        redVolume.isGlobal = true;

        return false;
    }

    public void Update()
    {
        // One-shot flag that turns HDR off on the probe once and then clears itself; setting it
        // again repeats the change.
        if (triggerMirror)
        {
            reflectionProbe.hdr = false;
            triggerMirror = false; 
        }
    }

    public bool getGreen(GameObject ipsoCamera)
    {
        colourCount++;

        if (this.colourCount == 3)
        {
            Destroy(redVolume);
            Destroy(blueVolume);
            Destroy(ipsoCamera.GetComponent<PostProcessVolume>());

            return true;
        }

        this.greenCombined = true;
        greenVolume = ipsoCamera.AddComponent<PostProcessVolume>();
        greenVolume.sharedProfile = Resources.Load<PostProcessProfile>("PostProcessProfiles/Spec/Green");
        greenVolume.isGlobal= true;

        return false;
    }

    public bool getBlue(GameObject ipsoCamera)
    {
        colourCount++;

        if (this.colourCount == 3)
        {
            Destroy(redVolume);
            Destroy(greenVolume);
            Destroy(ipsoCamera.GetComponent<PostProcessVolume>());

            return true;
        }

        this.blueCombined = true;
        blueVolume = ipsoCamera.AddComponent<PostProcessVolume>();
        blueVolume.sharedProfile = Resources.Load<PostProcessProfile>("PostProcessProfiles/Spec/Blue");
        blueVolume.isGlobal = true;

        return false;
    }

    public void Start()
    {
        if (mode==0)
        {
            transform.localScale = new Vector3(4.0f, 5.0f, 1.0f);
            // reflector is only set once valueSetup has set up the probe, so initialise must run in
            // mode 0 before Start.
            reflector.SetActive(false);
            reflector.SetActive(true);
        }
        // Runs in every mode, unlike the scaling and reflector toggle above.
        this.combine = true;
    }

    public override void valueSetup()
    {
        if (mode==0)
        {
            shapeMaterial = "Materials/Shapes/MirrorMaterial";
            this.gameObject.layer = 14;
            setUpReflections();
        }
    }

    public override void setUpMeshComponents()
    {
        if (mode==0)
        {
            this.gameObject.AddComponent<MeshRenderer>();
            this.gameObject.AddComponent<MeshFilter>();
            // The mesh is built at the configured size; Start then rescales the transform to 4 by
            // 5 by 1 in world mode.
            createMesh(this.sizeNum);
            this.gameObject.AddComponent<MeshCollider>();
        }
        
    }

    public override void setMaterial()
    {
        meshRend = GetComponent<MeshRenderer>();

        // Uses materials rather than sharedMaterials, so Unity gives this renderer its own
        // material instances and the swap leaves other renderers using the asset untouched.
        Material[] mats = meshRend.materials;
        mats[0] = (Material)Resources.Load(shapeMaterial);
        meshRend.materials = mats;
    }

    public override void setZero_WorldMode()
    {
        base.setZero_WorldMode();
        this.quadrantShapeDictionary = this.gameObject.GetComponentInParent<Quadrant>().shapeDictionary;
        // Runs after the base call so that layer 9 replaces the 14 the base set. If any of the
        // three keys is missing, the layer stays 14.
        if (this.quadrantShapeDictionary.ContainsKey("T3C1S1") && this.quadrantShapeDictionary.ContainsKey("T2C1S2") && this.quadrantShapeDictionary.ContainsKey("T1C1S3"))
        {
            this.gameObject.layer = 9;
        }
    }

    /// <summary>
    /// Left empty so initialise and world-mode entry do not tint the mirror material with the
    /// palette colour.
    /// </summary>
    public override void setColour(Color32 givenColour)
    {
        //do nothing
    }

    public void setMirrorMode(ReflectionProbeTimeSlicingMode mirrorMode)
    {
        // Expects reflectionProbe to be set, which valueSetup does in world mode.
        reflectionProbe.timeSlicingMode = mirrorMode;
    }

    /// <summary>
    /// A probe already assigned in the inspector is reconfigured as is; only a missing one gets a
    /// child reflector. Either way the probe's object is the reflector that Start turns off and on.
    /// </summary>
    private void setUpReflections(bool active=false)
    {
        if (reflectionProbe == null)
        {
            this.reflector = new GameObject();
            reflector.transform.SetParent(this.transform);
            this.reflector.transform.localPosition = new Vector3(1.0f, 0.5f, 1.0f);
            this.reflectionProbe = this.reflector.AddComponent<ReflectionProbe>();
        }
        this.reflector = this.reflectionProbe.gameObject;


        this.reflectionProbe.realtimeTexture = null;
        this.reflectionProbe.mode = ReflectionProbeMode.Realtime;
        // valueSetup calls this with the default, so the probe starts with OnAwake refresh; notify
        // can switch it to EveryFrame later.
        if (active)
        {
            reflectionProbe.refreshMode = ReflectionProbeRefreshMode.EveryFrame;
        }
        else
        {
            reflectionProbe.refreshMode = ReflectionProbeRefreshMode.OnAwake;
        }
        
        this.reflectionProbe.timeSlicingMode = ReflectionProbeTimeSlicingMode.NoTimeSlicing;
        this.reflectionProbe.importance = 1;
        this.reflectionProbe.intensity = 1.0f;
        this.reflectionProbe.blendDistance = 1.0f;
        this.reflectionProbe.size = new Vector3(10.0f, 10.0f, 10.0f);
        this.reflectionProbe.center = new Vector3(0.0f, 2.5f, 0.0f);
        this.reflectionProbe.resolution = 512;
        this.reflectionProbe.hdr = true;
        this.reflectionProbe.shadowDistance = 32.0f;
        this.reflectionProbe.clearFlags = ReflectionProbeClearFlags.Skybox;
        this.reflectionProbe.cullingMask = 41024;
        this.reflectionProbe.nearClipPlane = 0.3f;
        this.reflectionProbe.farClipPlane = 400.0f;
    }

    public override void notify(int value)
    {
        Debug.Log("Notified");

        // Zero means refresh only on awake; any other value, positive or negative, makes the probe
        // render every frame.
        if (value==0)
        {
            this.reflect = false;
            this.reflectionProbe.refreshMode = ReflectionProbeRefreshMode.OnAwake;
        }
        else
        {
            this.reflect = true;
            reflectionProbe.refreshMode = ReflectionProbeRefreshMode.EveryFrame;
        }

        
    }
}
