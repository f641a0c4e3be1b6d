using UnityEngine;

public class IpsoMovement : MonoBehaviour {
    public CharacterController ipsoController;
    public float speed = 12f;
    public float gravity = -9.8f;
    public Vector3 velocity;
    public float floatSpeed = .5f;
    public AnimationCurve floatCurve;
    public GameObject ipsoMeshes;

    public bool mirrorCollected = false;

    public (int, int) currentQuadrantCoords;
    public Quadrant currentQuadrant;

    public GameObject inventory;

    void Update()
    {
        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");

        // Before the mirror is collected, input is read but the player does not move; gravity
        // below is still tracked.
        if (mirrorCollected) {
            Vector3 move = transform.right * x + transform.forward * z;
            ipsoController.Move((move * speed + velocity) * Time.deltaTime);
        }

        if(!ipsoController.isGrounded) {
            velocity.y += gravity * Time.deltaTime;
        }
        else {
            // Landing clears all velocity, so falling speed does not build up.
            velocity = Vector3.zero;
        }
        
        // Wrapped by the curve's last key time so the bob loops; this moves only the meshes, not the
        // controller.
        ipsoMeshes.transform.localPosition = new Vector3(ipsoMeshes.transform.localPosition.x,floatCurve.Evaluate((Time.time*floatSpeed)%floatCurve.keys[floatCurve.length - 1].time),ipsoMeshes.transform.localPosition.z);
        
        // Quadrants are 64 units wide and centred on multiples of 64, so x from -32 up to 32
        // gives index 0.
        if (Mathf.FloorToInt((transform.position.x + 32) / 64) != currentQuadrantCoords.Item1 || Mathf.FloorToInt((transform.position.z + 32) / 64) != currentQuadrantCoords.Item2) {
            currentQuadrantCoords = (Mathf.FloorToInt((transform.position.x + 32) / 64), Mathf.FloorToInt((transform.position.z + 32) / 64));
            Debug.Log("Checking: Quadrant [" + currentQuadrantCoords.Item1 + "," + currentQuadrantCoords.Item2 + "]");
            // Looks the quadrant up by its object name, so names must match this format exactly.
            GameObject newQuadrant = GameObject.Find("Quadrant [" + currentQuadrantCoords.Item1 + "," + currentQuadrantCoords.Item2 + "]");
            
            // The previous quadrant's mirrors are reset before the new one's are set to bouncing.
            if (currentQuadrant != null) {
                //notify the mirrors of the previous quadrant that you are no longer close
                currentQuadrant.notifyMirrors((int)Quadrant.QuadrantModes.bounceReady);
            }
            if (newQuadrant != null) {
                //notify the mirrors of the current quadrant that you are there
                Quadrant quadrant = newQuadrant.GetComponent<Quadrant>();
                quadrant.notifyMirrors((int)Quadrant.QuadrantModes.bouncing);
                currentQuadrant = quadrant;
            }
        }

        if (Input.GetKeyUp("i")) {
            toggleInventory();
        }
    }

    void toggleInventory() {
        inventory.SetActive(!inventory.activeSelf);
    }

    int negativeMod(int value, int modNumber) {
        return ((value % modNumber) + modNumber) % modNumber;
    }

}
