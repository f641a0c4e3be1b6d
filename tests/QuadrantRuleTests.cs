/*
 * Drives Quadrant and Inventory directly in a fresh engine scene, without the world generator.
 * Probe shapes built from shape codes go into a quadrant, which buckets them by code into
 * dictionaries keyed by instance ID. Colour notifications and removals are then checked against
 * the quadrant's layer, its shapes' layers and the values each Probe records from notify. The
 * inventory tests reach the ring's private addShape, removeShape and allShapeSizes field through
 * reflection, then check each shape's scale and angle on the ring and how scrolling moves the
 * focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Quadrant's shape buckets, colour flags and layers, and the inventory ring's sizes and focus.
/// </summary>
public class QuadrantRuleTests
{
    /// <summary>A shape that only records what its quadrant tells it.</summary>
    class Probe : Shape
    {
        /// <summary>
        /// Every value passed to notify, in call order, so a test can compare the whole sequence at
        /// once.
        /// </summary>
        public List<int> told = new List<int>();
        public override void notify(int value) { told.Add(value); }
    }

    /// <summary>
    /// Sets the code that addShapeToDictionary uses as the bucket key; two probes with one code are
    /// still separate entries, as their instance IDs differ.
    /// </summary>
    static Probe probe(string code)
    {
        Probe shape = new GameObject(code).AddComponent<Probe>();
        shape.code = code;
        return shape;
    }

    static Quadrant quadrantWith(params Shape[] shapes)
    {
        // Shapes are bucketed in argument order, which matters for the mirror rule: the specs
        // already present when the first T1C1S2 arrives are the ones told 1.
        Quadrant quadrant = new GameObject("Quadrant [0,0]").AddComponent<Quadrant>();
        foreach (Shape shape in shapes) quadrant.addShapeToDictionary(shape);
        return quadrant;
    }

    static void notifyColours(Quadrant quadrant, params int[] colours)
    {
        // Sends each colour in turn, so a sequence such as 0, 4, 1, 2, 2 shows that values outside
        // 1 to 3 and repeats do not complete the set.
        foreach (int colour in colours) quadrant.notifyColour(colour);
    }

    [Fact]
    public void AddShapeToDictionary_buckets_by_code_and_the_first_mirror_tells_the_specs_1()
    {
        EngineHost.NewScene();
        // Two reds share the T1C1S3 bucket; T3C2S2 is the hive, which is not counted among the
        // specs told by a mirror.
        Probe red1 = probe("T1C1S3"), red2 = probe("T1C1S3"), green = probe("T2C1S2"), blue = probe("T3C1S1"), hive = probe("T3C2S2");
        Probe mirror1 = probe("T1C1S2"), mirror2 = probe("T1C1S2");
        Quadrant quadrant = quadrantWith(red1, red2, green, blue, hive);

        // One key per distinct code, so the second red adds no key.
        Assert.Equal(new[] { "T1C1S3", "T2C1S2", "T3C1S1", "T3C2S2" }, quadrant.shapeDictionary.Keys);
        Assert.Equal(new Dictionary<int, Shape> { { red1.GetInstanceID(), red1 }, { red2.GetInstanceID(), red2 } }, quadrant.shapeDictionary["T1C1S3"]);
        // Adding shapes without a mirror tells no one anything.
        Assert.All(new[] { red1, red2, green, blue, hive }, s => Assert.Empty(s.told));

        quadrant.addShapeToDictionary(mirror1);
        quadrant.addShapeToDictionary(mirror2);
        Assert.Equal(2, quadrant.shapeDictionary["T1C1S2"].Count);
        // Only the first T1C1S2 tells the specs: each, both reds included, is told 1 exactly once,
        // and the second mirror adds nothing.
        Assert.All(new[] { red1, red2, green, blue }, s => Assert.Equal(new[] { 1 }, s.told));
        Assert.Empty(hive.told);
    }

    [Fact]
    public void NotifyColour_needs_red_green_and_blue_before_the_layers_change()
    {
        EngineHost.NewScene();
        Probe basic = probe("T1C1S1"), hive = probe("T3C2S2");
        Quadrant quadrant = quadrantWith(basic, hive);

        // Red and green arrive, as does an unknown 0 and 4, yet without blue the layers stay at 0.
        notifyColours(quadrant, 0, 4, 1, 2, 2);
        Assert.Equal(0, quadrant.gameObject.layer);
        Assert.Equal(0, basic.gameObject.layer);
        Assert.Empty(hive.told);

        // The third distinct colour lifts the quadrant to 15 and every shape to 9; the hive is
        // also told 9 through notify.
        quadrant.notifyColour(3);
        Assert.Equal(15, quadrant.gameObject.layer);
        Assert.Equal(9, basic.gameObject.layer);
        Assert.Equal(9, hive.gameObject.layer);
        Assert.Equal(new[] { 9 }, hive.told);
    }

    [Fact]
    public void RemoveShape_drops_empty_buckets_and_the_last_spec_of_a_colour_clears_it()
    {
        EngineHost.NewScene();
        Probe basic = probe("T1C1S1"), red1 = probe("T1C1S3"), red2 = probe("T1C1S3"), green = probe("T2C1S2"), blue = probe("T3C1S1"), hive = probe("T3C2S2"), mirror = probe("T1C1S2");
        Quadrant quadrant = quadrantWith(basic, red1, red2, green, blue, hive, mirror);
        // All three colours are set first, so each removal can be seen to clear them or not.
        notifyColours(quadrant, 1, 2, 3);

        // Neither a plain code's last shape nor one of two reds changes the colours.
        quadrant.removeShape(basic);
        quadrant.removeShape(red1);
        Assert.False(quadrant.shapeDictionary.ContainsKey("T1C1S1"));
        // The remaining red is still keyed by its own instance ID.
        Assert.Equal(new[] { red2.GetInstanceID() }, quadrant.shapeDictionary["T1C1S3"].Keys);
        Assert.Equal(15, quadrant.gameObject.layer);
        Assert.Equal(9, red2.gameObject.layer);

        // The last red gone, its bucket is dropped, the quadrant falls to 13 and the remaining
        // shapes to 14; the hive is told 14 after its 9, while green, a spec, gets nothing new.
        quadrant.removeShape(red2);
        Assert.False(quadrant.shapeDictionary.ContainsKey("T1C1S3"));
        Assert.Equal(13, quadrant.gameObject.layer);
        Assert.All(new[] { green, blue, hive, mirror }, s => Assert.Equal(14, s.gameObject.layer));
        Assert.Equal(new[] { 9, 14 }, hive.told);
        Assert.Equal(new[] { 1 }, green.told);
        // Green and blue are still set: only red is missing.
        notifyColours(quadrant, 2, 3);
        Assert.Equal(13, quadrant.gameObject.layer);
        // Re-sending red alone brings back 15, so removing the last red cleared red only.
        quadrant.notifyColour(1);
        Assert.Equal(15, quadrant.gameObject.layer);
    }

    [Fact]
    public void RemoveShape_last_mirror_clears_every_colour_and_tells_the_specs_0()
    {
        // Runs three times, each leaving a different colour out when the colours are sent again at
        // the end.
        for (int kept = 1; kept <= 3; kept++)
        {
            EngineHost.NewScene();
            // No red spec bucket: the specs are told 0 all the same.
            Probe green = probe("T2C1S2"), blue = probe("T3C1S1"), mirror = probe("T1C1S2"), mirror2 = probe("T1C1S2");
            Quadrant quadrant = quadrantWith(green, blue, mirror, mirror2);
            notifyColours(quadrant, 1, 2, 3);

            // With a second mirror still held by the quadrant, nothing changes and green is told
            // nothing more.
            quadrant.removeShape(mirror2);
            Assert.Equal(15, quadrant.gameObject.layer);
            Assert.Equal(new[] { 1 }, green.told);

            // The last mirror's removal drops its bucket, lowers the layers to 13 and 14, and
            // tells each spec 0 after its earlier 1.
            quadrant.removeShape(mirror);
            Assert.False(quadrant.shapeDictionary.ContainsKey("T1C1S2"));
            Assert.Equal(13, quadrant.gameObject.layer);
            Assert.Equal(14, green.gameObject.layer);
            Assert.Equal(new[] { 1, 0 }, green.told);
            Assert.Equal(new[] { 1, 0 }, blue.told);
            // Setting the two other colours again is not enough: the third was cleared too.
            notifyColours(quadrant, new[] { 1, 2, 3 }.Where(c => c != kept).ToArray());
            Assert.Equal(13, quadrant.gameObject.layer);
        }
    }

    /// <summary>
    /// Instance members that are not public, the only ones these tests reach by reflection.
    /// </summary>
    static readonly BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Invokes a private Inventory method by name with one Shape argument.
    /// </summary>
    static void call(Inventory inventory, string method, Shape shape) => typeof(Inventory).GetMethod(method, hidden).Invoke(inventory, new object[] { shape });

    /// <summary>
    /// T and C are fixed at 1; the code becomes both id and name, and size becomes S.
    /// </summary>
    static Shape ringShape(ShapeValues shapeValues, string code, int size) =>
        shapeValues.create_BasicShape(new ShapeConfig { id = code, name = code, T = 1, C = 1, S = size, mesh = "CubeMesh" });

    /// <summary>
    /// Within 0.001 in distance, as the ring layout's float maths will not give exact equality.
    /// </summary>
    static bool near(Vector3 a, Vector3 b) => (a - b).magnitude < 0.001f;

    [Fact]
    public void Ring_counts_mirrors_as_size_5_and_the_grabber_as_half_when_adding_laying_out_and_removing()
    {
        EngineHost.NewScene();
        ShapeValues shapeValues = new GameObject("Shape Values").AddComponent<ShapeValues>();
        Inventory inventory = new GameObject("Inventory").AddComponent<Inventory>();
        // Expected ring size: square root of the counted size times 0.25, so size 4 gives 0.5 and
        // size 1 gives 0.25.
        float ringSize(float size) => Mathf.Sqrt(size) * 0.25f;
        float allShapeSizes() => (float)typeof(Inventory).GetField("allShapeSizes", hidden).GetValue(inventory);
        Shape mirror = ringShape(shapeValues, "T1C1S2", 2), ipsoMirror = ringShape(shapeValues, "IPSOMIRROR", 2);
        Shape grabber = ringShape(shapeValues, "GRABBER", 1), red = ringShape(shapeValues, "T1C1S3", 3);
        Shape[] shapes = { mirror, ipsoMirror, grabber, red };

        foreach (Shape shape in shapes) call(inventory, "addShape", shape);

        // Both mirrors, T1C1S2 and IPSOMIRROR, count as size 5 though built with 2, and GRABBER as
        // 0.5 though built with 1: 2 × 0.559 + 0.177 + 0.433 ≈ 1.728.
        Assert.Equal(2 * ringSize(5) + ringSize(0.5f) + ringSize(3), allShapeSizes(), 4);
        // Mirrors take their ring size in x and y but stay 0.25 deep in z.
        Assert.All(new[] { mirror, ipsoMirror }, s => Assert.True(near(new Vector3(ringSize(5), ringSize(5), 0.25f), s.transform.localScale)));
        Assert.True(near(Vector3.one * ringSize(0.5f), grabber.transform.localScale));
        Assert.True(near(Vector3.one * ringSize(3), red.transform.localScale));
        // Each shape's centre sits at the middle of its share of the circle, (1, 0, 1) turned round y.
        float[] sizes = { ringSize(5), ringSize(5), ringSize(0.5f), ringSize(3) };
        for (int i = 0; i < shapes.Length; i++)
        {
            Vector3 at = shapes[i].transform.localPosition;
            // Atan2(x, z) measures from +z towards +x; adding 315 and wrapping puts the (1, 0, 1)
            // direction, at 45 degrees, at zero.
            double angle = (Math.Atan2(at.x, at.z) * 180 / Math.PI + 315) % 360;
            // Sizes before this shape plus half its own, as a share of the circle: the first
            // mirror is at 360 × 0.2795 / 1.728 ≈ 58 degrees.
            Assert.Equal(360 * (sizes.Take(i).Sum() + sizes[i] / 2) / sizes.Sum(), angle, 0.5);
        }

        // Removal subtracts the same counted sizes, mirror as 5 and grabber as 0.5, so after all
        // four the total is back to 0.
        call(inventory, "removeShape", mirror);
        Assert.Equal(ringSize(5) + ringSize(0.5f) + ringSize(3), allShapeSizes(), 4);
        call(inventory, "removeShape", grabber);
        Assert.Equal(ringSize(5) + ringSize(3), allShapeSizes(), 4);
        call(inventory, "removeShape", ipsoMirror);
        call(inventory, "removeShape", red);
        Assert.Equal(0, allShapeSizes(), 4);
    }

    [Fact]
    public void Scrolling_the_ring_wraps_the_focus_round_both_ends()
    {
        EngineHost.NewScene();
        ShapeValues shapeValues = new GameObject("Shape Values").AddComponent<ShapeValues>();
        Inventory inventory = new GameObject("Inventory").AddComponent<Inventory>();
        // Three size-1 shapes, each taking an equal third of the ring.
        Shape[] shapes = { ringShape(shapeValues, "T1C1S1", 1), ringShape(shapeValues, "T2C1S1", 1), ringShape(shapeValues, "T1C3S1", 1) };
        foreach (Shape shape in shapes) call(inventory, "addShape", shape);
        // After one frame the first shape is focused; its world position becomes the front spot
        // the later checks compare with.
        EngineHost.RunFrame();
        Vector3 front = shapes[0].transform.position;

        // Up goes back, down goes on; each scroll should focus the next index round the ring.
        foreach (var (scroll, index) in new[] { (0f, 0), (1f, 2), (-1f, 0), (-1f, 1), (-1f, 2), (-1f, 0) })
        {
            // The zero entry checks the state before any scroll.
            if (scroll != 0)
            {
                EngineHost.Scroll(scroll);
                EngineHost.RunFrame();
            }
            // The focused shape alone spins at speed 5.
            Assert.Equal(new[] { shapes[index] }, shapes.Where(s => s.spinSpeed == 5f));
            // Raised by the focus amount, the others lowered again.
            Assert.Equal(shapes.Select(s => s == shapes[index] ? 0.5f : 0f), shapes.Select(s => s.transform.localPosition.y));
            Vector3 at = shapes[index].transform.position;
            // Only x and z are compared, within 0.05, since the focused shape is also raised.
            Assert.True(Mathf.Abs(at.x - front.x) < 0.05f && Mathf.Abs(at.z - front.z) < 0.05f, "the focused shape is turned to the front");
        }
    }
}
