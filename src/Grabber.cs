/*
 * Rolls a shape back and forth along local x while tilting it about z. Both motions run each frame
 * in world mode, come from one looping animation curve, and are measured from the pose captured in
 * Start.
 */
using UnityEngine;

public class Grabber : Shape
{
    public float rollSpeed = 0.5f;
    public float rotateAmount = 180.0f;
    public float rollDistance = 0.25f;

    public AnimationCurve rollBackAndForth;

    /// <summary>
    /// Captured once in Start, so each frame's offset and tilt are set relative to these instead of
    /// piling up.
    /// </summary>
    private Vector3 originalPosition;
    private Vector3 originalRotation;

    void Start()
    {
        originalPosition = transform.localPosition;
        originalRotation = transform.localEulerAngles;
        sizeNum = 0.25f;
        combine = true;
    }

    void Update()
    {
        if (mode==0)
        {
            // Time is wrapped by the curve's last key time, so the roll loops; the curve output
            // times rollDistance gives the x offset.
            float offset = rollBackAndForth.Evaluate((Time.time * rollSpeed) % (rollBackAndForth.keys[rollBackAndForth.length - 1].time)) * rollDistance;

            transform.localPosition = new Vector3(originalPosition.x + offset, transform.localPosition.y, transform.localPosition.z);

            // Uses the same wrapped curve sample as the offset, scaled by rotateAmount. With the
            // defaults, Time.time 3, rollSpeed 0.5 and a last key at time 1 give sample time 0.5;
            // a curve value of 0.5 there yields a 0.125 shift and 90 degrees subtracted from the
            // original z.
            float rotation = rollBackAndForth.Evaluate((Time.time * rollSpeed) % (rollBackAndForth.keys[rollBackAndForth.length - 1].time)) * rotateAmount;

            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, (originalRotation.z - rotation));
        }
    }
}
