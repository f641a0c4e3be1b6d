/*
 * Locks the cursor and turns mouse motion into first-person looking: vertical motion pitches this
 * object, clamped to ±90 degrees, and horizontal motion turns ipsoBody about world up. OnGUI draws
 * a 10-pixel box at screen centre.
 */
using UnityEngine;

public class CameraTracking : MonoBehaviour
{

    new Camera camera;

    public float mouseSensitivity = 100f;

    float xRotation = 0f;

    public Transform ipsoBody;

    void Awake()
    {
        
    }

    void Start()
    {
        camera = Camera.main;
        Cursor.lockState = CursorLockMode.Locked;
    }

    // Update is called once per frame
    void Update()
    {
        float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
        float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;

        // Subtracting makes upward mouse motion tilt the view up, since a positive x rotation
        // pitches downward.
        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);
        transform.localRotation = Quaternion.Euler(xRotation, 0, 0);

        ipsoBody.Rotate(Vector3.up * mouseX);
    }

    void OnGUI()
    {
        GUI.Box(new Rect(Screen.width / 2, Screen.height / 2, 10, 10), "");
        Event e = Event.current;
        Vector2 c = new Vector2();
        c.x = e.mousePosition.x;
        // GUI mouse y counts down from the top, so it is flipped against pixelHeight for the
        // bottom-up screen space of ScreenToWorldPoint.
        c.y = camera.pixelHeight - e.mousePosition.y;
        camera.ScreenToWorldPoint(new Vector3(c.x, c.y, camera.nearClipPlane));
    }
}
