using UnityEngine;

/// <summary>
/// Empty; displayText does nothing yet.
/// </summary>
public class LogText : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void displayText(string text) {
        
    }
}
