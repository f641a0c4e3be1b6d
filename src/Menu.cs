using UnityEngine;

/// <summary>
/// Empty menu behaviour with no logic.
/// </summary>
public class Menu : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
