/*
 * Keeps collected shapes on a ring under this transform, giving each an arc of the circle
 * proportional to a size derived from its sizeNum, and lifts and spins one focused shape. Every
 * add or remove adjusts allShapeSizes by the same size rule and then calls updateLocations, which
 * rebuilds both angle tables from scratch and restores focus through setIndex. Update runs one
 * mode per frame. In placement mode the focused shape follows a mouse raycast and is handed to a
 * Quadrant on release. In combine mode a shape taken out with q is joined to a mirror. Otherwise
 * keys, clicks and the scroll wheel start those modes, pick shapes up from the world and turn the
 * ring.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour {
    /// <summary>
    /// List order is ring order: setLocation runs in list order, so entry i gets the i-th arc and
    /// the i-th entry of orderedShapeCirclePoints.
    /// </summary>
    public List<Shape> inventoryShapes = new List<Shape>();
    /// <summary>
    /// Momentum gain for rotateShapesByOne; it also divides the applied step, so the ring turns
    /// (360 / count) / rotateSpeed degrees per unit of speed spent.
    /// </summary>
    private float rotateSpeed = 10;
    /// <summary>
    /// Exponent applied to sizeNum before scaling; at 0.5 the ring size grows with the square root,
    /// so a sizeNum of 4 gives 2 * 0.25 = 0.5 with the defaults.
    /// </summary>
    public float inventoryItemScale = 0.5f;
    public float inventoryItemSize = 0.25f;
    /// <summary>
    /// Angle offset taken from the first shape laid out; -1 means not yet set, and updateLocations
    /// restores it before each layout.
    /// </summary>
    private float firstHalfValue = -1;
    public static float scrollScale = 1;
    public float placementDistance = 5;
    public float maxPickUpDistance = 50;
    /// <summary>
    /// Height in local units a focused shape is lifted above its slot; each lift needs exactly one
    /// matching lowering.
    /// </summary>
    private float focusAmount = 0.5f;
    private float spinSpeed = 5;

    private float speed = 0;
    private float scrollValue = 0;
    private float speedUpdate;
    public ShapeValues shapeValues;
    public ToolTips toolTips;

    /// <summary>
    /// Running sum of the ring sizes of the shapes in inventoryShapes; setLocation divides by it,
    /// so the arc fractions only add up to one while it matches the list.
    /// </summary>
    private float allShapeSizes;

    /// <summary>
    /// Fraction of the full circle used so far during a layout, advanced by half a shape's share
    /// before and after placing it.
    /// </summary>
    private float shapeLocationPercentage;
    /// <summary>
    /// Index into orderedShapeCirclePoints of the focused slot; it can exceed the count after a
    /// removal and is wrapped on the next setIndex.
    /// </summary>
    private int currentIndex = 0;

    /// <summary>
    /// Angle key to shape; Dictionary.Add throws if two shapes land on the same angle.
    /// </summary>
    private Dictionary<float, Shape> shapeScaleLocations;

    /// <summary>
    /// Same pairs as shapeScaleLocations but kept in list order so setIndex can reach them by
    /// index; findClosest and checkHalf bisect it and need the angles ascending.
    /// </summary>
    private List<(float, Shape)> orderedShapeCirclePoints;

    private Shape focusedShape = null;
    public Camera ipsoCamera;
    public GameObject ipsoCameraObject;
    public GameObject specCamera;
    public IpsoMovement ipsoMovement;

    /// <summary>
    /// Placement is checked first, then combine, so Update runs exactly one of placement, combine
    /// or browsing per frame.
    /// </summary>
    private bool placementMode = false;
    private bool combineMode = false;
    public LayerMask hitLayers;
    /// <summary>
    /// World-space renderer bounds captured at full scale when placement starts; their extents
    /// offset the snapped drop point.
    /// </summary>
    private Bounds placementBounds;
    /// <summary>
    /// Shape taken out of the ring with q; it stays under the inventory's parent until it is
    /// combined or returned.
    /// </summary>
    private Shape combineShape;
    /// <summary>
    /// Once set, every placed or waiting shape, PLUG included, passes the pickup check in Update.
    /// </summary>
    private bool grabberCombined = false;

    // Start is called before the first frame update
    void Start() {
        populateInventory();
    }

    void populateInventory() {
        updateLocations();
    }

    void updateLocations() {
        // The ring must be unrotated during layout because RotateAround uses world up through the
        // ring centre and the resulting local y angles are stored as keys.
        this.transform.rotation = Quaternion.identity;
        shapeLocationPercentage = 0;
        firstHalfValue = -1;

        shapeScaleLocations = new Dictionary<float, Shape>();

        orderedShapeCirclePoints = new List<(float, Shape)>();
        // setLocation lowers every shape back onto the ring, so the old focus is raised again.
        focusedShape = null;

        for (int i = 0; i < inventoryShapes.Count; i++) {
            setLocation(inventoryShapes[i], i + 1);
        }

        if (inventoryShapes.Count > 0) {
            // Lifts slot 0 directly; focusedShape is null here, so nothing is lowered first.
            setFocusedShape(inventoryShapes[0]);
        }

        // The pair steps the index up one, then down one, with wrapping, and turns the ring to
        // that slot. With 3 shapes and currentIndex 2, -0.1 gives 0 and +0.1 gives 2 again. With 2
        // shapes left and currentIndex still 2, it goes 3 % 2 = 1, then 0.
        setIndex(-0.1f);
        setIndex(+0.1f);
    }

    void populateShape(string code) {
        // Throws KeyNotFoundException for an unknown code. The shape is added without relayout, so
        // updateLocations must run before it appears on the ring.
        var shapeConfig = shapeValues.shapeConfigsDictionary[code];
        var shape = createShape(shapeConfig);
        inventoryShapes.Add(shape);
        shape.gameObject.layer = 12;
    }

    Shape createShape(ShapeConfig shapeConfig) {
        try {
            var createFunction = shapeValues.shapeDelegates[shapeConfig.createFunction];
            // Uses the config's S in the same power rule as setLocation, so the total matches the
            // slot the shape later gets.
            var size = Mathf.Pow(shapeConfig.S, inventoryItemScale) * inventoryItemSize;
            allShapeSizes += size;
            return createFunction(shapeConfig, (int)Quadrant.QuadrantModes.inventory);
        }
        catch {
            Debug.Log("ERROR" + shapeConfig.id + ":" + shapeConfig.name + ":" + shapeConfig.createFunction);
            throw;
        }
    }

    void addShape(Shape shape) {
        shape.setMode((int)Quadrant.QuadrantModes.inventory);
        inventoryShapes.Add(shape);
        float size = 0;
        // Same three-way size rule as setLocation and removeShape: mirrors and T1C1S2 use a fixed
        // 5, grabbers a fixed 0.5, everything else sizeNum. With the defaults a grabber gets
        // sqrt(0.5) * 0.25, about 0.18.
        if (shape.code != "T1C1S2" && shape.code != "IPSOMIRROR" && shape.code != "GRABBER") {
            size = Mathf.Pow(shape.sizeNum, inventoryItemScale) * inventoryItemSize;
        }
        else if (shape.code == "IPSOMIRROR" || shape.code == "T1C1S2") {
            size = Mathf.Pow(5, inventoryItemScale) * inventoryItemSize;
        }
        else if (shape.code == "GRABBER") {
            size = Mathf.Pow(0.5f, inventoryItemScale) * inventoryItemSize;
        }
        allShapeSizes += size;
        updateLocations();
        // A PLUG is laid out and then taken straight back out, so the ring ends unchanged while
        // the plug's mode has been set to inventory.
        if (shape.code == "PLUG") {
            removeShape(shape);
        }
    }

    void removeShape(Shape shape) {
        float size = 0;
        if (shape.code != "T1C1S2" && shape.code != "IPSOMIRROR" && shape.code != "GRABBER") {
            size = Mathf.Pow(shape.sizeNum, inventoryItemScale) * inventoryItemSize;
        }
        else if (shape.code == "IPSOMIRROR" || shape.code == "T1C1S2") {
            size = Mathf.Pow(5, inventoryItemScale) * inventoryItemSize;
        }
        else if (shape.code == "GRABBER") {
            size = Mathf.Pow(0.5f, inventoryItemScale) * inventoryItemSize;
        }
        // Subtracts the same amount addShape added, keeping allShapeSizes equal to the sum over
        // the remaining slots.
        allShapeSizes -= size;
        inventoryShapes.Remove(shape);
        // Cleared so the relayout does not lower the departing shape, which may already be
        // parented elsewhere.
        focusedShape = null;
        updateLocations();
    }

    void setLocation(Shape shape, float invSlot) {
        float dist = 1;
        // Reparenting and zeroing the local pose makes every layout start from the same point and
        // drops any earlier lift or spin.
        shape.transform.parent = this.transform;
        shape.transform.localPosition = new Vector3(0, 0, 0);
        shape.transform.localEulerAngles = new Vector3(0, 0, 0);
        float size = 0;
        if (shape.code != "T1C1S2" && shape.code != "IPSOMIRROR" && shape.code != "GRABBER") {
            size = Mathf.Pow(shape.sizeNum, inventoryItemScale) * inventoryItemSize;
        }
        else if (shape.code == "IPSOMIRROR" || shape.code == "T1C1S2") {
            size = Mathf.Pow(5, inventoryItemScale) * inventoryItemSize;
        }
        else if (shape.code == "GRABBER") {
            size = Mathf.Pow(0.5f, inventoryItemScale) * inventoryItemSize;
        }

        if (firstHalfValue == -1) {
            // Half the first shape's size times 360, not divided by allShapeSizes; it shifts every
            // stored angle by the same amount.
            firstHalfValue = (size / 2) * 360;
        }

        Vector3 centerPos = this.transform.position;
        // Each shape starts at local (1, 0, 1), about 1.41 units from the centre, before it is
        // swung round.
        shape.transform.localPosition = shape.transform.localPosition + new Vector3(dist, 0, dist);
        // Moves the cursor to the centre of this shape's arc. Two shapes of size 0.5 with a total
        // of 1 land at 0.25 and 0.75 of the circle, that is 90 and 270 degrees.
        shapeLocationPercentage += size / allShapeSizes / 2;
        float rotatePoint = shapeLocationPercentage * 360;
        shape.transform.RotateAround(centerPos, new Vector3(0f, 1f, 0f), rotatePoint);
        // RotateAround also turns the shape, so its local y angle equals the swing. In that
        // example firstHalfValue is 90, giving keys 180 and (270 + 90) % 360 = 0.
        float shapeCenterRotatedAmount = (Mathf.RoundToInt(shape.transform.localEulerAngles.y) + firstHalfValue) % 360;
        shapeScaleLocations.Add(shapeCenterRotatedAmount, shape);
        orderedShapeCirclePoints.Add((shapeCenterRotatedAmount, shape));
        // The second half of the share moves the cursor to the end of this arc, where the next
        // shape's arc begins.
        shapeLocationPercentage += size / allShapeSizes / 2;
        if (shape.code != "T1C1S2" && shape.code != "IPSOMIRROR" && shape.code != "GRABBER") {
            shape.transform.localScale = new Vector3(shape.sizeNum, shape.sizeNum, shape.sizeNum);
            shape.transform.localScale = new Vector3(size, size, size);
        }
        else if (shape.code == "IPSOMIRROR" || shape.code == "T1C1S2") {
            shape.transform.localScale = new Vector3(5, 5, 1);
            // Mirrors and T1C1S2 keep a thin z of just inventoryItemSize, since 1 to any power is
            // 1.
            shape.transform.localScale = new Vector3(Mathf.Pow(5, inventoryItemScale) * inventoryItemSize, Mathf.Pow(5, inventoryItemScale) * inventoryItemSize, Mathf.Pow(1, inventoryItemScale) * inventoryItemSize);
        }
        else if (shape.code == "GRABBER") {
            shape.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            shape.transform.localScale = new Vector3(Mathf.Pow(0.5f, inventoryItemScale) * inventoryItemSize, Mathf.Pow(0.5f, inventoryItemScale) * inventoryItemSize, Mathf.Pow(0.5f, inventoryItemScale) * inventoryItemSize);
        }
    }


    /// <summary>
    /// Builds a bare GameObject with the given name and attaches a new Tparam component, unlike
    /// createShape, which goes through the configured delegates.
    /// </summary>
    Shape CreateShape<Tparam>(string label) where Tparam : Shape {
        var gameObj = new GameObject(label);
        return gameObj.AddComponent<Tparam>();
    }

    void rotateShapesByOne() {
        scrollValue = Mathf.Clamp(scrollValue, -1, 1);
        // The push shrinks as |speed| grows and is zero once |speed| reaches 1. With rotateSpeed
        // 10, scrollValue 1, speed 0 and 4 shapes: speed becomes 10, speedUpdate 1, the ring turns
        // 90 * 0.1 = 9 degrees, and speed drops to 9.
        speed += (rotateSpeed * scrollValue - ((rotateSpeed * scrollValue) * Mathf.Clamp01(Mathf.Abs(speed))));
        speedUpdate = Mathf.Min(Mathf.Clamp01(speed) * Mathf.Sign(speed), Mathf.Sign(speed));

        // 360 / Count is integer division, so it needs at least one shape and truncates; 7 shapes
        // give 51 degrees.
        this.transform.Rotate(0, (360 / inventoryShapes.Count) * (speedUpdate * (1f / rotateSpeed)), 0, Space.Self);
        speed -= speedUpdate;
    }

    void removeSpecCamera() {
        Destroy(specCamera);
    }

    // Update is called once per frame
    void Update() {
        if (placementMode) {
            var mousePos = Input.mousePosition;

            var ray = ipsoCamera.ScreenPointToRay(mousePos);

            if (Physics.Raycast(ray, out RaycastHit hit, float.PositiveInfinity, hitLayers)) {
                // Snaps so the shape's lower corner lands on whole units: an x of 3.7 with an
                // extent of 0.5 rounds 3.2 to 3. The y comes straight from the hit.
                var hitPoint = new Vector3(Mathf.Round(hit.point.x - placementBounds.extents.x), hit.point.y, Mathf.Round(hit.point.z - placementBounds.extents.z));
                if (Input.GetMouseButtonUp(0)) {
                    hit.distance = placementDistance;
                    if (hit.collider.gameObject.TryGetComponent(out Quadrant quadrant)) {
                        // The point is passed in the quadrant's local space. If adoptShape
                        // refuses, placement mode stays on and the shape keeps following the
                        // cursor.
                        if (quadrant.adoptShape(focusedShape, quadrant.transform.InverseTransformPoint(hitPoint))) {
                            var tempShape = focusedShape;
                            // removeShape also focuses the shape the ring turns to.
                            removeShape(focusedShape);
                            // Waiting is one of the modes the pickup check accepts, so a dropped
                            // shape can be collected again.
                            tempShape.setMode((int)Quadrant.QuadrantModes.waiting);
                            placementMode = false;
                            Debug.Log(placementMode);
                        }
                    }
                }
                else {
                    focusedShape.transform.position = hitPoint;
                    focusedShape.transform.rotation = Quaternion.identity;
                }
            }
        }
        else {
            if (combineMode) {
                if (Input.GetKeyUp("e") && focusedShape != null) {
                    // The first two branches attach the focused ring shape to the taken-out mirror
                    // and pass true so it also leaves the ring. The last two attach the taken-out
                    // shape to a focused mirror, which stays in the ring.
                    if (combineShape.code == "IPSOMIRROR" &&
                    (focusedShape.code == "T1C1S3" || focusedShape.code == "T2C1S2" || focusedShape.code == "T3C1S1")) {
                        combineMirrorAndSpec(combineShape, focusedShape, true);
                    }
                    else if (combineShape.code == "IPSOMIRROR" && focusedShape.code == "GRABBER") {
                        combineMirrorAndGrabber(combineShape, focusedShape, true);
                    }
                    else if (focusedShape.code == "IPSOMIRROR" &&
                    (combineShape.code == "T1C1S3" || combineShape.code == "T2C1S2" || combineShape.code == "T3C1S1")) {
                        // Undoes one of the two lowerings applied when the shape was taken out
                        // with q, and is reversed if the combination is refused.
                        combineShape.transform.localPosition = combineShape.transform.localPosition + new Vector3(0, focusAmount, 0);
                        if (!combineMirrorAndSpec(focusedShape, combineShape)) {
                            combineShape.transform.localPosition = combineShape.transform.localPosition - new Vector3(0, focusAmount, 0);
                        }
                        else {
                            combineMode = false;
                        }
                    }
                    else if (focusedShape.code == "IPSOMIRROR" && combineShape.code == "GRABBER") {
                        combineShape.transform.localPosition = combineShape.transform.localPosition + new Vector3(0, focusAmount, 0);
                        if (!combineMirrorAndGrabber(focusedShape, combineShape)) {
                            combineShape.transform.localPosition = combineShape.transform.localPosition - new Vector3(0, focusAmount, 0);
                        }
                        else {
                            combineMode = false;
                        }
                    }
                }
                else if (Input.GetKeyUp("q")) {
                    combineMode = false;
                    focusedShape = combineShape;
                    addShape(combineShape);
                    Debug.Log("TODOOOOOOO");
                }
            }
            else if (Input.GetKeyUp("e")) {
                // Grabbers and mirrors cannot be placed. Scale is set to full sizeNum before the
                // bounds are read, so the extents match the size the shape will have in the world.
                if (inventoryShapes.Count > 0 && focusedShape.code != "GRABBER" && focusedShape.code != "IPSOMIRROR") {
                    deFocusShape();
                    focusedShape.setMode((int)Quadrant.QuadrantModes.placing);
                    focusedShape.transform.rotation = Quaternion.identity;
                    focusedShape.transform.localScale = new Vector3(focusedShape.sizeNum, focusedShape.sizeNum, focusedShape.sizeNum);
                    placementMode = true;
                    placementBounds = focusedShape.GetComponent<Renderer>().bounds;
                }
            }
            else if (Input.GetKeyUp("q")) {
                if(inventoryShapes.Count > 0 && focusedShape.combine) {
                deFocusShape();
                focusedShape.transform.rotation = Quaternion.identity;
                // The shape is lowered a second time after deFocusShape, then reparented out of
                // the ring before removeShape so the relayout does not pull it back.
                focusedShape.transform.localPosition = focusedShape.transform.localPosition - new Vector3(0, focusAmount, 0);
                focusedShape.transform.parent = transform.parent;
                combineShape = focusedShape;
                removeShape(focusedShape);
                combineMode = true;
                }
            }

            if (Input.GetMouseButtonDown(0)) {
                var mousePos = Input.mousePosition;

                var ray = ipsoCamera.ScreenPointToRay(mousePos);

                if (Physics.Raycast(ray, out RaycastHit hit, maxPickUpDistance, 16896)) {
                    if (hit.transform.TryGetComponent(out Shape shape)) {
                        
                        // Pickup needs a grabber: one attached to a mirror, a clicked shape that
                        // is itself a grabber, or a focused grabber while the ring holds at most 7
                        // shapes.
                        if (grabberCombined || shape.code == "GRABBER" || (focusedShape != null && focusedShape.code == "GRABBER" && inventoryShapes.Count <= 7)) {
                            if (shape.mode == (int)Quadrant.QuadrantModes.placed || 
                            shape.mode == (int)Quadrant.QuadrantModes.waiting) {
                                
                                if (shape.code == "PLUG") {
                                    if (grabberCombined) {
                                        toolTips.setToolTips(1);
                                        addShape(shape);
                                    }
                                }
                                else {
                                    // Reads transform.parent, so the shape must have a parent. A
                                    // shape owned by a quadrant is released from it before joining
                                    // the ring.
                                    if(shape.gameObject.transform.parent.gameObject.TryGetComponent(out Quadrant quad)) {
                                        Debug.Log("QUADRANT KNOWS");
                                        quad.removeShape(shape);
                                    }else if (shape.code == "IPSOMIRROR") {
                                        Debug.Log("Special Mirror");
                                        // IpsoMovement applies the player's movement input only
                                        // once this flag is set.
                                        ipsoMovement.mirrorCollected = true;
                                    }
                                    addShape(shape);
                                }
                            }
                        }
                    }
                    else {
                        Debug.Log("No Shape or grabber");
                    }
                }
            }

            if (Input.mouseScrollDelta.y != 0) {
                // A negative delta steps to the next index, a positive one to the previous.
                setIndex(Input.mouseScrollDelta.y);
            }
        }
        if (focusedShape != null) {
            // Turns spinSpeed degrees on each axis every frame, not scaled by deltaTime, so the
            // spin rate follows the frame rate.
            focusedShape.transform.Rotate(spinSpeed, spinSpeed, spinSpeed);
        }
    }

    /// <summary>
    /// Always returns true. Because the grabber is parented before removal, the relayout, which
    /// only places listed shapes, leaves it on the mirror at half scale, one unit along the
    /// mirror's local z.
    /// </summary>
    bool combineMirrorAndGrabber(Shape mirror, Shape grabber, bool removeGrabber = false) {
        float dist = 0.5f;
        float zDist = 1;
        grabber.transform.parent = mirror.transform;
        if (removeGrabber) {
            removeShape(grabber);
        }
        grabber.transform.localScale = new Vector3(dist, dist, dist);
        grabber.transform.localPosition = new Vector3(0, 0, zDist);
        grabber.transform.RotateAround(mirror.transform.position, Vector3.up, 0);
        grabberCombined = true;
        return true;
    }

    /// <summary>
    /// Attaches a colour shape to a mirror, turned 0, 90 or 180 degrees about world up through the
    /// mirror for T1C1S3, T2C1S2 and T3C1S1, so each gets its own spot. Returns false when that
    /// colour is already combined or no code matches, so callers can undo their lift.
    /// </summary>
    bool combineMirrorAndSpec(Shape mirror, Shape spec, bool removeSpec = false) {
        float dist = 0.5f;
        float zDist = 1;

        if (spec.code == "T1C1S3") {
            if (!mirror.GetComponent<IpsoMirror>().redCombined) {

                // The spec camera is destroyed only when getRed reports true; the attachment goes
                // ahead either way.
                if (mirror.GetComponent<IpsoMirror>().getRed(ipsoCameraObject)) {
                    removeSpecCamera();
                }
                spec.transform.parent = mirror.transform;
                if (removeSpec) {
                    removeShape(spec);
                }
                spec.transform.localScale = new Vector3(dist, dist, dist);
                spec.transform.localPosition = new Vector3(0, 0, zDist);
                spec.transform.RotateAround(mirror.transform.position, Vector3.up, 0);
                return true;
            }

        }
        else if (spec.code == "T2C1S2") {
            if (!mirror.GetComponent<IpsoMirror>().greenCombined) {
                if (mirror.GetComponent<IpsoMirror>().getGreen(ipsoCameraObject)) {
                    removeSpecCamera();
                }
                spec.transform.parent = mirror.transform;

                if (removeSpec) {
                    removeShape(spec);
                }
                spec.transform.localScale = new Vector3(dist, dist, dist);
                spec.transform.localPosition = new Vector3(0, 0, zDist);
                spec.transform.RotateAround(mirror.transform.position, Vector3.up, 90);
                return true;
            }
        }

        if (spec.code == "T3C1S1") {
            if (!mirror.GetComponent<IpsoMirror>().blueCombined) {

                if (mirror.GetComponent<IpsoMirror>().getBlue(ipsoCameraObject)) {
                    removeSpecCamera();
                }
                spec.transform.parent = mirror.transform;
                if (removeSpec) {
                    removeShape(spec);
                }
                spec.transform.localScale = new Vector3(dist, dist, dist);
                spec.transform.localPosition = new Vector3(0, 0, zDist);
                spec.transform.RotateAround(mirror.transform.position, Vector3.up, 180);
                return true;

            }
        }

        //else don't continue

        return false;
    }

    // sets index of currently focused shape
    void setIndex(float direction) {
        // An empty ring is left alone. With 4 shapes, index 3 and a negative direction wraps to 0;
        // index 0 and a positive one gives negativeMod(-1, 4) = 3.
        if (inventoryShapes.Count > 0) {
            if (direction < 0) {
                currentIndex = (currentIndex + 1) % inventoryShapes.Count;
            }
            else {
                currentIndex = negativeMod(currentIndex - 1, inventoryShapes.Count);
            }
            var currentShapePos = orderedShapeCirclePoints[currentIndex % inventoryShapes.Count];
            this.transform.localEulerAngles = new Vector3(0, 360 - currentShapePos.Item1, 0);
            setFocusedShape(currentShapePos.Item2);
        }
    }

    // sets focused shape, and raises shape to indicate that it is focused
    void setFocusedShape(Shape shape, bool removed = false) {
        if (focusedShape != null) {
            // Refocusing the same object returns early so it is not lifted twice.
            if (focusedShape.gameObject.GetInstanceID() == shape.gameObject.GetInstanceID()) {
                return;
            }

            // Passing removed as true skips lowering the old shape, for callers that have already
            // taken it off the ring.
            if (!removed) {
                deFocusShape();
                focusedShape.setSpin(0f);
            }
        }
        focusedShape = shape;
        // The lift is added to the current position, so focusing an already lifted shape would
        // raise it again.
        focusedShape.transform.localPosition = focusedShape.transform.localPosition + new Vector3(0, focusAmount, 0);
        focusedShape.setSpin(spinSpeed);
    }

    void deFocusShape() {
        focusedShape.setSpin(0f);
        Debug.Log("Shape Lowered");
        focusedShape.transform.localPosition = focusedShape.transform.localPosition - new Vector3(0, focusAmount, 0);
    }

    int findDirection(float currentRotation) {
        //counterclockwise -1
        //clockwise 1
        return findClosest(currentRotation);
    }

    /// <summary>
    /// Bisects between indices min and max until they are adjacent, then returns -1 when
    /// currentRotation is nearer the angle at max and 1 otherwise, ties included.
    /// </summary>
    int checkHalf(int min, int max, float currentRotation) {
        if (max - min == 1) {
            float left = orderedShapeCirclePoints[max].Item1 - currentRotation;
            float right = currentRotation - orderedShapeCirclePoints[min].Item1;
            if (left < right) {
                return -1;
            }
            else {
                return 1;
            }
        }
        var mid = Mathf.FloorToInt((max - min) / 2f) + min;
        if (orderedShapeCirclePoints[mid].Item1 < currentRotation) {
            return checkHalf(mid, max, currentRotation);
        }
        return checkHalf(min, mid, currentRotation);
    }

    /// <summary>
    /// Returns checkDirection's -1 or 1 for the neighbouring pair around currentRotation, or 0 if
    /// the search ends without a pair.
    /// </summary>
    int findClosest(float currentRotation) {
        int length = orderedShapeCirclePoints.Count;

        // if less than whole circle check left and right
        if (currentRotation < orderedShapeCirclePoints[0].Item1) {
            return checkDirection(orderedShapeCirclePoints[length - 1].Item1, orderedShapeCirclePoints[0].Item1, currentRotation);

        }
        if (currentRotation > orderedShapeCirclePoints[length - 1].Item1) {
            return checkDirection(orderedShapeCirclePoints[length - 1].Item1, orderedShapeCirclePoints[0].Item1, currentRotation);
        }

        // With angles 90, 210, 330 and currentRotation 250, middle is 1, 250 lies between 210 and
        // 330, and checkDirection gives 1 because 80 is not less than 40.
        var s = 0;
        var e = length;
        var middle = 0;
        while (s < e) {
            middle = (s + e) / 2;
            if (currentRotation < orderedShapeCirclePoints[middle].Item1) {
                //if not on end, and higher than mid
                if (middle > 0 && currentRotation > orderedShapeCirclePoints[middle - 1].Item1) {
                    return checkDirection(orderedShapeCirclePoints[middle - 1].Item1, orderedShapeCirclePoints[middle].Item1, currentRotation);
                }
                e = middle;
            }
            else {
                //if not on end, and higher than mid
                if (middle < length - 1 && currentRotation < orderedShapeCirclePoints[middle + 1].Item1) {
                    return checkDirection(orderedShapeCirclePoints[middle].Item1, orderedShapeCirclePoints[middle + 1].Item1, currentRotation);
                }
                s = middle + 1;
            }

        }

        return 0;
    }

    int checkDirection(float left, float right, float currentRotation) {
        // Gives -1 only when currentRotation is strictly nearer right: with left 90, right 180 and
        // current 150, 30 < 60, so -1.
        if (right - currentRotation < currentRotation - left) {
            return -1;
        }
        return 1;
    }

    int negativeMod(int value, int modNumber) {
        // C# % keeps the sign of the dividend, so adding modNumber brings negatives into range: -1
        // % 3 is -1, plus 3 is 2, and 2 % 3 is 2.
        return ((value % modNumber) + modNumber) % modNumber;
    }
}
