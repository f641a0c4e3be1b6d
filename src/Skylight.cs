/*
 * A shape that adds a point light with range 25 to its GameObject on Awake and points valueSetup
 * at the sky light material.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using TMPro;

public class Skylight : Shape
{
    void Awake()
    {
        Light light = gameObject.AddComponent<Light>();
        light.type = LightType.Point;
        light.range = 25.0f;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public override void valueSetup() {
        shapeMaterial = "Materials/Shapes/SkyLightMaterial";
    }
}
