/*
 * Turns clicks on a RawImage showing the top camera's view into scene raycasts, so shapes can be
 * picked on pointer down and dropped on pointer up. Each handler maps the screen point to a local
 * point in the image rect, normalises it to a viewport point and casts a ray from topCamera.
 * Pointer down stores a hit Shape in lastGameObject. Pointer up, in the top view, reparents that
 * shape under the hit LogQuadrant at a floored position and moves its bounds entry between
 * quadrant dictionaries. Pointer down must come first, since only it sets lastGameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class LogCamera : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler
{
    [SerializeField] protected Camera topCamera;
    [SerializeField] protected RectTransform topCameraRawImageTransform;
    [SerializeField] protected Camera menuCamera;

    /// <summary>
    /// 0 drops the shape onto a quadrant and 1 moves it in x and y. Any other value leaves the
    /// shape where it is on pointer up.
    /// </summary>
    public int cameraAngle;

    private Vector2 lastClickLocation;
    /// <summary>
    /// The shape picked on pointer down, or null. Pointer up moves nothing while this is null.
    /// </summary>
    private GameObject lastGameObject;
    public LogQuadrant mainQuad;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public Vector3 translateCornerToQuadLocation(Vector3 someLocation)
    {
        return new Vector3(someLocation.x - 32, someLocation.y, someLocation.z - 32);
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        Debug.Log("Click Event Data: " + pointerEventData.position);

        RectTransformUtility.ScreenPointToLocalPointInRectangle(topCameraRawImageTransform, pointerEventData.position, menuCamera, out Vector2 clickLocation);
        Debug.Log("Click Location: " + clickLocation);

        // Example: a click at the centre of the image rect normalises to (0.5, 0.5), which
        // ViewportPointToRay treats as the centre of topCamera's view.
        Vector2 normalisedClickLocation = Rect.PointToNormalized(topCameraRawImageTransform.rect, clickLocation);
        Debug.Log("Normalised Click Location: " + normalisedClickLocation);

        Ray clickRay = topCamera.ViewportPointToRay(normalisedClickLocation);
        Debug.Log("clickray origin: " + clickRay.origin);
        Debug.Log("clickray point" + clickRay.GetPoint(10));

        if (Physics.Raycast(clickRay, out RaycastHit rayHit))
        {
            Debug.Log("raycast point: " + rayHit.point);
            Debug.Log("raycast: " + rayHit);

            // Only a hit collider carrying a Shape is picked. Any other hit, such as a quadrant,
            // clears the pick, so a drag must start on a shape.
            if (rayHit.collider.gameObject.GetComponent<Shape>())
            {
                lastGameObject = rayHit.collider.gameObject;
                Debug.Log("Last Object: " + lastGameObject.name);
            } else
            {
                Debug.Log("Quadrant Hit: " + rayHit.point);
                Debug.Log("Local for Quadrant: " + rayHit.collider.gameObject.transform.InverseTransformPoint(rayHit.point));

                lastGameObject = null;
                Debug.Log("Last Object: null");
            }
        }else
        {
            lastGameObject = null;
            Debug.Log("Last Object: null");
        }
    }

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        Debug.Log("Up Click Event Data: " + pointerEventData.position);

        RectTransformUtility.ScreenPointToLocalPointInRectangle(topCameraRawImageTransform, pointerEventData.position, menuCamera, out Vector2 clickLocation);
        Debug.Log("Up Click Location: " + clickLocation);
        Vector2 normalisedClickLocation = Rect.PointToNormalized(topCameraRawImageTransform.rect, clickLocation);
        Debug.Log("Normalised Up Click Location: " + normalisedClickLocation);

        Ray clickRay = topCamera.ViewportPointToRay(normalisedClickLocation);

        if (lastGameObject != null)
        {
            Debug.Log("Moving: " + lastGameObject.name);
            if (this.cameraAngle == 0)
            {
                // The shape is dropped only when the ray hits a LogQuadrant; otherwise it stays
                // put.
                if (Physics.Raycast(clickRay, out RaycastHit rayHit) && rayHit.collider.gameObject.GetComponent<LogQuadrant>())
                {
                    LogQuadrant q = rayHit.collider.gameObject.GetComponent<LogQuadrant>();

                    Debug.Log("Current: " + lastGameObject.transform.localPosition);
                    Debug.Log("Quadrant Hit: " + rayHit.point);
                    Debug.Log("Local for Quadrant: " + rayHit.collider.gameObject.transform.InverseTransformPoint(rayHit.point));
                    Vector3 newLocation = rayHit.collider.gameObject.transform.InverseTransformPoint(rayHit.point);
                    // The shape's bounds live in the quadrant it stands under; it moves under the hit
                    // quadrant, whose local space the new position is in.
                    LogQuadrant shapeQuad = lastGameObject.GetComponentInParent<LogQuadrant>();
                    lastGameObject.transform.parent = q.transform;
                    // Setting parent keeps the world position, so the retained y is the shape's
                    // height expressed in the new quadrant's space. Example: a local hit of (3.7,
                    // 0.2, -5.3) gives x 3 and z -6.
                    lastGameObject.transform.localPosition = new Vector3(Mathf.Floor(newLocation.x), lastGameObject.transform.localPosition.y, Mathf.Floor(newLocation.z));

                    Shape shape = lastGameObject.GetComponent<Shape>();

                    // A shape with no bounds entry, such as one never registered, only moves.
                    if (shapeQuad != null && shapeQuad.shapeDictionary.TryGetValue(shape.code, out Dictionary<Shape, Bounds> lastShapeDict)
                        && lastShapeDict.TryGetValue(shape, out Bounds shapeBounds))
                    {
                        // The bounds entry is moved with the shape: it is removed from the quad
                        // that held it and added to the hit quadrant at the new centre. This keeps
                        // proximity checks in step with the shape's position.
                        lastShapeDict.Remove(shape);
                        // Bounds is a struct, so this changes the local copy before it is stored
                        // in the hit quadrant.
                        shapeBounds.center = lastGameObject.transform.localPosition;

                        // Dropping an emptied id means a lookup such as proximityCheck's
                        // ElementAt(0) does not meet an empty entry.
                        if (lastShapeDict.Count == 0)
                        {
                            shapeQuad.shapeDictionary.Remove(shape.code);
                        }

                        // The shape is appended to an existing id entry in the hit quadrant, or a
                        // new entry is created for it.
                        if (q.shapeDictionary.TryGetValue(shape.code, out Dictionary<Shape, Bounds> shapesInQuadrant))
                        {
                            shapesInQuadrant.Add(shape, shapeBounds);
                        }
                        else
                        {
                            q.shapeDictionary.Add(shape.code, new Dictionary<Shape, Bounds> { { shape, shapeBounds} });
                        }
                    }

                    Debug.Log("New: " + lastGameObject.transform.localPosition);
                }
            } else if (this.cameraAngle == 1)
            {
                // The side view moves the shape in x and y to where the click ray starts, keeping
                // its depth in z.
                lastGameObject.transform.position = new Vector3(clickRay.origin.x, clickRay.origin.y, lastGameObject.transform.position.z);
            }
        }
    }
}
