/*
 * Play-through tests of the world scene, driven by simulated input through EngineHost and Play
 * command scripts such as axis, frames, click, key, scroll and wait. The static Ipso helper turns
 * mouse-axis input into exact turns, walks with the Vertical axis, aims the screen-centre
 * crosshair at points and shapes, and wraps the pick, combine, focus and place steps that later
 * tests chain together. WorldSightJobTests share one BuiltWorld through an xUnit class fixture;
 * WorldJobTests load a new world in every test, since they move Ipso and move shapes between
 * quadrants and the inventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

/// <summary>
/// Ipso in the world scene, moved as a user moves it: mouse axes turn it, Vertical walks it, clicks
/// and keys act on what the crosshair (the screen centre) points at.
/// </summary>
static class Ipso
{
    // Degrees turned per frame by an axis of 1: mouseSensitivity 100 times Time.deltaTime 1/60.
    const float degreesPerFrame = 100f / 60;

    /// <summary>
    /// Looked up on every access, so these follow whichever world the current scene holds.
    /// </summary>
    public static Transform body => Play.find("Ipso").transform;
    static Transform eye => Play.find("Ipso Camera").transform;
    public static GameObject inventory => Play.find("Inventory");

    /// <summary>The world scene once its first quadrants are built and their shapes started.</summary>
    public static void world()
    {
        // Runs a wait step and then one more frame before returning.
        Play.scene("world");
        Play.run("wait", "frames 1");
    }

    static float degrees(double radians) => (float)(radians * 180 / Math.PI);

    static void turn(string axis, float angle)
    {
        // Spreads the turn over whole frames at an axis of at most 1: 20.5 degrees needs
        // ceil(12.3) = 13 frames at 20.5 / (13 × 1.667) ≈ 0.946; Max keeps a zero turn at one
        // frame, avoiding a division by zero.
        int frames = Math.Max(1, (int)Math.Ceiling(Math.Abs(angle) / degreesPerFrame));
        EngineHost.SetAxis(axis, angle / (frames * degreesPerFrame));
        EngineHost.RunFrames(frames);
        // The axis is reset so the next step starts with no turning input.
        EngineHost.SetAxis(axis, 0);
    }

    static void face(Vector3 target)
    {
        Vector3 d = target - body.position;
        // Heading wanted minus heading now, in degrees from +z towards +x.
        float yaw = degrees(Math.Atan2(d.x, d.z)) - body.eulerAngles.y;
        // Wraps to the nearest equivalent angle so turns stay within ±180: a raw 350 becomes -10.
        turn("Mouse X", yaw - 360 * (float)Math.Round(yaw / 360));
    }

    /// <summary>Turns and pitches until the crosshair is on the target.</summary>
    public static void look(Vector3 target)
    {
        face(target);
        Vector3 d = target - eye.position;
        // Downward pitch is positive here: a target below the eye gives a positive angle.
        float pitch = degrees(Math.Atan2(-d.y, Math.Sqrt(d.x * d.x + d.z * d.z)));
        // Current pitch minus wanted pitch, as a negative Mouse Y looks down.
        turn("Mouse Y", degrees(Math.Asin(-eye.forward.y)) - pitch);
    }

    public static void walkTo(Vector3 target, float stopShort)
    {
        face(target);
        Vector3 d = target - body.position;
        // Assumes 0.2 units walked per frame, counted over the horizontal distance less stopShort;
        // a negative stopShort walks past the target.
        int frames = (int)Math.Round((Math.Sqrt(d.x * d.x + d.z * d.z) - stopShort) / 0.2);
        // Then 40 frames with the axis released before the next step.
        Play.run("axis Vertical 1", "frames " + frames, "axis Vertical 0", "frames 40");
    }

    /// <summary>The terrain point under (x, z).</summary>
    public static Vector3 ground(float x, float z)
    {
        // Casts down from a height of 100 over 200 units against layers 13 and 15 only, failing
        // the test if nothing is hit.
        Assert.True(Physics.Raycast(new Ray(new Vector3(x, 100, z), Vector3.down), out RaycastHit hit, 200, (1 << 13) | (1 << 15)));
        return hit.point;
    }

    /// <summary>The shape of that name in the quadrant nearest to Ipso.</summary>
    public static GameObject shape(string quadrant, string name)
    {
        // First throws if the quadrant has no child of that name.
        return Play.children(Play.find(quadrant)).Where(c => c.name == name).OrderBy(c => (c.transform.position - body.position).sqrMagnitude).First();
    }

    public static void pick(GameObject shape)
    {
        // Stops 2.5 units short, then aims at the centre of the renderer's bounds rather than the
        // shape's pivot before clicking.
        walkTo(shape.transform.position, 2.5f);
        look(shape.GetComponent<Renderer>().bounds.center);
        Play.run("click", "frames 3");
    }

    /// <summary>The grabber 30 degrees to the right, then the mirror straight ahead.</summary>
    public static void collectGrabberAndMirror()
    {
        // 18 frames at 100/60 degrees each make 30; the turn back restores the starting heading
        // before the second click.
        Play.run("axis Mouse X 1", "frames 18", "axis Mouse X 0", "click", "frames 3",
            "axis Mouse X -1", "frames 18", "axis Mouse X 0", "click", "frames 3");
    }

    /// <summary>q takes the focused grabber out, e joins it to the mirror.</summary>
    public static void combineGrabber()
    {
        Play.run("key q", "frames 3", "key e", "frames 3");
    }

    public static void collectThreeSpecs()
    {
        collectGrabberAndMirror();
        combineGrabber();
        // Blue, Red then Green, the order later tests expect on the ring.
        pick(shape("Quadrant [0,1]", "Blue Spec"));
        pick(shape("Quadrant [1,0]", "Red Spec"));
        pick(shape("Quadrant [1,-1]", "Green Spec"));
    }

    /// <summary>The focused shape is the one spinning.</summary>
    public static bool spinning(GameObject shape)
    {
        // A shape at rest keeps exactly the same quaternion across one frame.
        Quaternion rotation = shape.transform.rotation;
        Play.run("frames 1");
        return !rotation.Equals(shape.transform.rotation);
    }

    /// <summary>Scrolls until that held shape is the focused one.</summary>
    public static void focus(string name)
    {
        GameObject shape = Play.child(inventory, name);
        // At most six scrolls of -1, two frames each, before the final assert fails the test.
        for (int i = 0; i < 6 && !spinning(shape); i++)
        {
            Play.run("scroll -1", "frames 2");
        }
        Assert.True(spinning(shape));
    }

    /// <summary>Focus the held shape, e for placement mode, aim at the ground point and click.</summary>
    public static void place(string name, Vector3 point)
    {
        focus(name);
        // Two frames run between aiming and clicking.
        Play.run("key e", "frames 3");
        look(point);
        Play.run("frames 2", "click", "frames 3");
    }

    public static string[] volumes()
    {
        // Profile names in component order, which the combining test compares with the colours
        // combined so far.
        return eye.GetComponents<PostProcessVolume>().Select(v => v.sharedProfile.name).ToArray();
    }

    public static ReflectionProbeRefreshMode probe(GameObject mirror)
    {
        // Refresh mode of the first ReflectionProbe among the mirror's children; First throws if
        // there is none.
        return Play.children(mirror).Select(c => c.GetComponent<ReflectionProbe>()).First(p => p != null).refreshMode;
    }
}

/// <summary>One world for the tests that only look at it, turn Ipso's view or page the tips.</summary>
public class BuiltWorld
{
    /// <summary>
    /// xUnit builds this once and shares it across every test in WorldSightJobTests.
    /// </summary>
    public BuiltWorld()
    {
        Ipso.world();
    }
}

public class WorldSightJobTests : IClassFixture<BuiltWorld>
{
    [Fact]
    public void World_generation_builds_15_by_15_quadrants_with_biome_colours_and_hashed_shapes()
    {
        WorldGenerator generator = Play.find("World").GetComponent<WorldGenerator>();
        int shapes = 0;
        HashSet<string> kinds = new HashSet<string>();
        // 15 by 15 quadrants, -7 to 7 on both axes, 64 units apart.
        for (int x = -7; x <= 7; x++)
        {
            for (int z = -7; z <= 7; z++)
            {
                GameObject quadrant = Play.find("Quadrant [" + x + "," + z + "]");
                Assert.True(quadrant.activeSelf);
                Assert.Equal(new Vector3(64 * x, 0, 64 * z), quadrant.transform.position);
                // 4225 is 65 × 65, the same as the texture's size.
                Assert.Equal(4225, quadrant.GetComponent<MeshFilter>().sharedMesh.vertexCount);
                Texture texture = quadrant.GetComponent<Renderer>().sharedMaterial.mainTexture;
                Assert.Equal((65, 65), (texture.width, texture.height));
                Assert.Equal(generator.calculateBiome(x, z).groundColour, Play.colour(quadrant));
                foreach (GameObject shape in Play.children(quadrant).Where(c => c.GetComponent<Shape>() != null))
                {
                    // Each shape stands on a cell whose hash is within the limits and chooses it.
                    Vector3 local = shape.transform.localPosition;
                    Assert.Equal(Math.Round(local.x), local.x);
                    Assert.Equal(Math.Round(local.z), local.z);
                    // The hash is fed the local x and z plus 32, the quadrant's world origin and
                    // the generator's seed, so each shape can be checked against the cell it
                    // stands on.
                    int[] hash = Algorithms.spookyHashV2((int)local.x + 32, (int)local.z + 32, 64 * x, 64 * z, generator.shapeLocationSeed);
                    // An accepted cell's first three hash values are within 30, 30 and 21, and
                    // chooseShape on them must give this shape's name.
                    Assert.True(hash[0] <= 30 && hash[1] <= 30 && hash[2] <= 21);
                    Assert.Equal(WorldGenerator.shapeValues.chooseShape(hash[0], hash[1], hash[2]).name, shape.name);
                    kinds.Add(shape.name);
                    shapes++;
                }
            }
        }
        Assert.Equal(13, Play.find("Quadrant [0,0]").layer);
        // More than 500 shapes in total over the 225 quadrants.
        Assert.True(shapes > 500, shapes + " shapes");
        // Every kind of shape, of every size band, is found somewhere.
        Assert.Equal(WorldGenerator.shapeValues.shapeConfigsDictionary.Values.Select(c => c.name).OrderBy(n => n), kinds.OrderBy(n => n));
        Vector3[] terrain = Play.find("Quadrant [0,0]").GetComponent<MeshFilter>().sharedMesh.vertices;
        // Terrain height varies by more than one unit within the starting quadrant.
        Assert.True(terrain.Max(v => v.y) - terrain.Min(v => v.y) > 1);
    }

    [Fact]
    public void Mouse_look_turns_the_body_and_pitches_only_the_camera_within_90_degrees()
    {
        Transform camera = Play.find("Ipso Camera").transform;
        float yaw = Ipso.body.eulerAngles.y;
        // 18 frames at axis 1 turn 30 degrees; the modulo keeps the expected yaw in 0 to 360, as
        // eulerAngles is.
        Play.run("axis Mouse X 1", "frames 18", "axis Mouse X 0");
        Assert.Equal((yaw + 30) % 360, Ipso.body.eulerAngles.y, 2);
        // The inventory in front of Ipso swings round with it.
        Vector3 offset = Ipso.inventory.transform.position - Ipso.body.position;
        // The expected yaw is moved into -180 to 180 to match Atan2's range.
        Assert.Equal(Math.Atan2(offset.x, offset.z) * 180 / Math.PI, (yaw + 30 + 180) % 360 - 180, 1);

        // 300 frames at -1 would be 500 degrees, so ending straight down shows the pitch stops at
        // 90, while the body stays level.
        Play.run("axis Mouse Y -1", "frames 300", "axis Mouse Y 0");
        Assert.Equal(-1, camera.forward.y, 3);
        Assert.Equal(0, Ipso.body.forward.y, 3);
        // 30 frames up turn 50 degrees, leaving the camera 40 below the horizon, so forward.y is
        // -sin 40°.
        Play.run("axis Mouse Y 1", "frames 30", "axis Mouse Y 0");
        Assert.Equal(-Math.Sin(40 * Math.PI / 180), camera.forward.y, 3);
        Play.run("axis Mouse Y 1", "frames 300", "axis Mouse Y 0");
        Assert.Equal(1, camera.forward.y, 3);
    }

    [Fact]
    public void Shape_behaviours_mad_shaps_colour_bubbles_probes_rolling_grabber_and_skylight()
    {
        // Spawned shapes get a random tilt, so one next to another may spawn in one run and not the
        // next: the quadrants are picked by what they hold.
        List<GameObject> quadrants = EngineHost.AllObjects.Where(o => o.GetComponent<Quadrant>() != null).ToList();
        HashSet<bool> stirredHives = new HashSet<bool>();
        foreach (GameObject hive in quadrants.Select(q => Play.child(q, "Hive")).Where(h => h != null))
        {
            // The mad spawner should play exactly when a Hive Stirrer sits in the hive's quadrant,
            // the happy one otherwise.
            bool stirred = Play.child(hive.transform.parent.gameObject, "Hive Stirrer") != null;
            Assert.Equal(stirred, Play.child(hive, "Mad Shap Spawner").GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(!stirred, Play.child(hive, "Happy Shap Spawner").GetComponent<ParticleSystem>().isPlaying);
            stirredHives.Add(stirred);
        }
        // Both stirred and calm hives must exist so that both cases are checked.
        Assert.Equal(2, stirredHives.Count);
        // A quadrant holding a mirror and at least one spec.
        GameObject quadrant = quadrants.First(q => Play.child(q, "Mirror") != null && Play.children(q).Any(c => c.GetComponent<Spec>() != null));
        List<GameObject> specs = Play.children(quadrant).Where(c => c.GetComponent<Spec>() != null).ToList();
        foreach (GameObject spec in specs)
        {
            // The volume profile is named by the spec name's first word, as Blue for Blue Spec.
            GameObject bubble = Play.child(spec, "postPE");
            Assert.Equal(8, bubble.layer);
            Assert.NotNull(bubble.GetComponent<BoxCollider>());
            Assert.Equal(spec.name.Split(' ')[0], bubble.GetComponent<PostProcessVolume>().profile.name);
        }
        // The mirror's probe starts with OnAwake refresh.
        Assert.Equal(ReflectionProbeRefreshMode.OnAwake, Ipso.probe(Play.child(quadrant, "Mirror")));

        // The tower's hand-placed shapes, set up by ShapeInitialiser.
        foreach (string name in new[] { "Ipso Mirror", "Grabber", "Plug", "Skylight" })
        {
            Assert.Equal(14, Play.find(name).layer);
        }
        Assert.Equal((Color)ShapeValues.globalPalette.getColour(2), Play.colour(Play.find("Grabber")));
        Assert.Equal((Color)ShapeValues.globalPalette.getColour(3), Play.colour(Play.find("Plug")));
        Assert.Equal(ReflectionProbeRefreshMode.OnAwake, Ipso.probe(Play.find("Ipso Mirror")));
        IpsoMirror towerMirror = Play.find("Ipso Mirror").GetComponent<IpsoMirror>();
        // The slicing mode set on the mirror is passed on to its probe.
        towerMirror.setMirrorMode(ReflectionProbeTimeSlicingMode.AllFacesAtOnce);
        Assert.Equal(ReflectionProbeTimeSlicingMode.AllFacesAtOnce, towerMirror.reflectionProbe.timeSlicingMode);
        // A mirror whose probe was given in the inspector sets that probe up and starts.
        IpsoMirror givenMirror = new GameObject("Given Mirror").AddComponent<IpsoMirror>();
        givenMirror.reflectionProbe = new GameObject("Given Probe").AddComponent<ReflectionProbe>();
        givenMirror.reflectionProbe.transform.parent = givenMirror.transform;
        givenMirror.initialise(WorldGenerator.shapeValues.shapeConfigsDictionary["T1C1S2"], WorldGenerator.shapeValues.shapeMeshes["CubeMesh"], 0);
        Play.run("frames 1");
        // After one frame the given probe is used as it is: combine is set and the probe is
        // realtime.
        Assert.True(givenMirror.combine);
        Assert.Equal(ReflectionProbeMode.Realtime, givenMirror.reflectionProbe.mode);
        Light light = Play.find("Skylight").GetComponent<Light>();
        Assert.Equal((LightType.Point, 25f), (light.type, light.range));
        // The skylight's diamond: both apexes over the centre of its unit base.
        Bounds diamond = Play.find("Skylight").GetComponent<MeshFilter>().sharedMesh.bounds;
        Assert.Equal((new Vector3(0.5f, 0, 0.5f), new Vector3(1, 2, 1)), (diamond.center, diamond.size));

        // Over 30 frames the grabber both moves along its local x and rolls about z.
        Transform grabber = Play.find("Grabber").transform;
        (float x, float roll) = (grabber.localPosition.x, grabber.localEulerAngles.z);
        Play.run("frames 30");
        Assert.NotEqual(x, grabber.localPosition.x);
        Assert.NotEqual(roll, grabber.localEulerAngles.z);
    }

    [Fact]
    public void Tips_F_and_G_page_through_ten_tower_tips()
    {
        // g shows the first page; f and F both go to the next.
        Play.run("key g", "frames 2");
        Assert.StartsWith("Welcome to tutorial tower!", Play.text("Tool Tips"));
        Assert.EndsWith("\n\nPress 'F' to view the next tip.\nTip 1 of 10", Play.text("Tool Tips"));
        Play.run("key F", "frames 2");
        Assert.StartsWith("In front of the player", Play.text("Tool Tips"));
        Assert.EndsWith("'G' to view the previous tip.\nTip 2 of 10", Play.text("Tool Tips"));
        // Nine presses from tip 2 would reach 11, so ending on tip 10 shows the paging stops at
        // the last tip.
        for (int i = 0; i < 9; i++)
        {
            Play.run("key f", "frames 2");
        }
        Assert.StartsWith("Then, press the 'E' key", Play.text("Tool Tips"));
        Assert.EndsWith("\n\nPress 'G' to view the previous tip.\nTip 10 of 10", Play.text("Tool Tips"));
    }
}

/// <summary>Each test starts its own world, as Ipso changes it.</summary>
public class WorldJobTests
{
    static GameObject parent(GameObject shape) => shape.transform.parent.gameObject;

    [Fact]
    public void World_streaming_builds_the_row_ahead_and_hides_the_row_behind()
    {
        // Where an earlier world's Ipso last stood is not where this one starts.
        WorldGenerator.ipsoPastLocation = new Vector2(0, 3);
        Ipso.world();
        // Before Ipso moves, no quadrant exists beyond the front row or far behind.
        Assert.Null(Play.find("Quadrant [0,8]"));
        Assert.Null(Play.find("Quadrant [0,-21]"));
        Ipso.collectGrabberAndMirror();
        // Collecting the mirror lets Ipso walk; 200 frames at 0.2 carry it about 40 units, into
        // the row from 32 to 96.
        Play.run("axis Vertical 1", "frames 200", "axis Vertical 0", "frames 20", "wait");
        Assert.InRange(Ipso.body.position.z, 32, 96);
        // Entering row 1 builds row 8 at z 512 and hides row -7, leaving rows -6 to 8 shown.
        for (int x = -7; x <= 7; x++)
        {
            GameObject ahead = Play.find("Quadrant [" + x + ",8]");
            Assert.True(ahead.activeSelf);
            Assert.Equal(new Vector3(64 * x, 0, 512), ahead.transform.position);
            Assert.Equal(4225, ahead.GetComponent<MeshFilter>().sharedMesh.vertexCount);
            Assert.False(Play.find("Quadrant [" + x + ",-7]").activeSelf);
            Assert.True(Play.find("Quadrant [" + x + ",7]").activeSelf);
        }

        // Across a corner into [1,2]: the row and the column behind are hidden, their corner too.
        Ipso.walkTo(new Vector3(32, 0, 96), -5);
        Play.run("wait");
        IEnumerable<string> shown = EngineHost.AllObjects.Where(o => o.GetComponent<Quadrant>() != null && o.activeSelf).Select(o => o.name);
        // i / 15 and i % 15 each count 0 to 14, so x runs -6 to 8 and z -5 to 9.
        IEnumerable<string> square = Enumerable.Range(0, 225).Select(i => "Quadrant [" + (i / 15 - 6) + "," + (i % 15 - 5) + "]");
        Assert.Equal(square.OrderBy(n => n), shown.OrderBy(n => n));
    }

    /// <summary>Destroys the first quadrant in the frame the world starts building it.</summary>
    class FirstQuadrantDestroyer : MonoBehaviour
    {
        void Start()
        {
            // DestroyImmediate removes it at once, not at the end of the frame.
            DestroyImmediate(GameObject.Find("Quadrant [-7,-7]"));
        }
    }

    [Fact]
    public void Quadrant_destroyed_while_it_generates_stops_its_work_quietly()
    {
        Play.scene("world");
        new GameObject("Destroyer").AddComponent<FirstQuadrantDestroyer>();
        // Console output of the frame and the wait is captured and must hold no exception.
        string log = Play.console(() => Play.run("frames 1", "wait"));
        Assert.Null(Play.find("Quadrant [-7,-7]"));
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void Ipso_is_frozen_until_the_mirror_then_walks_falls_to_the_ground_and_wakes_mirrors()
    {
        Ipso.world();
        // Walking before the mirror is held leaves Ipso exactly at its start, 20 above the origin.
        Play.run("axis Vertical 1", "frames 30", "axis Vertical 0");
        Assert.Equal(new Vector3(0, 20, 0), Ipso.body.position);

        Ipso.collectGrabberAndMirror();
        // 40 frames at 0.2 walk 8 units along z; 150 more frames let Ipso come down onto the
        // terrain, within one decimal place of the ground under it.
        Play.run("axis Vertical 1", "frames 40", "axis Vertical 0", "frames 150");
        Vector3 position = Ipso.body.position;
        Assert.Equal(8, position.z, 1);
        Assert.Equal(0, position.x, 1);
        Assert.Equal(Ipso.ground(position.x, position.z).y, position.y, 1);

        // Entering a quadrant makes its mirror live; leaving it again puts it back.
        GameObject mirror = Ipso.shape("Quadrant [0,0]", "Mirror");
        Assert.Equal(ReflectionProbeRefreshMode.OnAwake, Ipso.probe(mirror));
        // 130 frames on and 20 back net 110 × 0.2 = 22 units, from z 8 to about 30, still in
        // [0,0]; the next 20 frames on, 4 units, reach about 34, beyond its edge at 32.
        Play.run("axis Vertical 1", "frames 130", "axis Vertical -1", "frames 20", "axis Vertical 0", "frames 2");
        Assert.Equal(ReflectionProbeRefreshMode.EveryFrame, Ipso.probe(mirror));
        Play.run("axis Vertical 1", "frames 20", "axis Vertical 0", "frames 2");
        Assert.Equal(ReflectionProbeRefreshMode.OnAwake, Ipso.probe(mirror));

        // i hides the inventory, and a second i shows it again.
        Play.run("key i", "frames 3");
        Assert.False(Ipso.inventory.activeSelf);
        Play.run("key i", "frames 3");
        Assert.True(Ipso.inventory.activeSelf);
    }

    static void assertFocused(GameObject focused, GameObject other)
    {
        // The focused shape sits 0.5 higher than the other and more than one unit ahead of the
        // inventory centre along Ipso's forward, and spins while the other keeps its rotation.
        Assert.Equal(0.5f, focused.transform.localPosition.y - other.transform.localPosition.y, 3);
        Assert.True(Vector3.Dot(focused.transform.position - Ipso.inventory.transform.position, Ipso.body.forward) > 1);
        Quaternion still = other.transform.rotation;
        Assert.True(Ipso.spinning(focused));
        Assert.Equal(still, other.transform.rotation);
    }

    [Fact]
    public void Pick_up_takes_the_grabber_first_then_the_mirror_onto_the_ring_and_scroll_moves_focus()
    {
        Ipso.world();
        // A click straight ahead before the grabber is held picks up nothing, though the mirror
        // lies there.
        Play.run("click", "frames 3");
        Assert.Empty(Play.childNames("Inventory"));

        Play.run("axis Mouse X 1", "frames 18", "axis Mouse X 0", "click", "frames 3");
        Assert.Equal(new[] { "Grabber" }, Play.childNames("Inventory"));
        // q takes the only held shape out to combine, e finds nothing to combine it with, q puts it back.
        string log = Play.console(() => Play.run("key q", "frames 3", "key e", "frames 3"));
        Assert.DoesNotContain("Exception", log);
        Assert.Empty(Play.childNames("Inventory"));
        Play.run("key q", "frames 3");
        Assert.Equal(new[] { "Grabber" }, Play.childNames("Inventory"));
        Play.run("axis Mouse X -1", "frames 18", "axis Mouse X 0", "click", "frames 3");
        Assert.Equal(new[] { "Grabber", "Ipso Mirror" }, Play.childNames("Inventory"));
        GameObject grabber = Play.find("Grabber"), mirror = Play.find("Ipso Mirror");
        // Held shapes are on layer 12.
        Assert.Equal((12, 12), (grabber.layer, mirror.layer));

        assertFocused(grabber, mirror);
        // With two shapes held, each scroll of 1 moves the focus to the other.
        Play.run("scroll 1", "frames 2");
        assertFocused(mirror, grabber);
        Play.run("scroll 1", "frames 2");
        assertFocused(grabber, mirror);
    }

    [Fact]
    public void Placement_puts_the_focused_shape_on_the_terrain_but_not_where_a_shape_stands()
    {
        Ipso.world();
        Ipso.collectGrabberAndMirror();
        Ipso.combineGrabber();
        GameObject blue = Ipso.shape("Quadrant [0,1]", "Blue Spec");
        Ipso.pick(blue);
        Assert.Equal(Ipso.inventory, parent(blue));

        GameObject mirror = Ipso.shape("Quadrant [0,0]", "Mirror");
        // The spot under the mirror is refused, so the spec stays on the ring.
        Ipso.place("Blue Spec", Ipso.ground(mirror.transform.position.x, mirror.transform.position.z));
        Assert.Equal(Ipso.inventory, parent(blue));

        // Aiming at 8.9, 26.9 checks that placement uses whole units.
        Ipso.look(Ipso.ground(8.9f, 26.9f));
        Play.run("frames 2");
        // The overlap box stands where the shape is to go, not where it is now.
        Quadrant quadrant = parent(mirror).GetComponent<Quadrant>();
        Vector3 mirrorSpot = quadrant.transform.InverseTransformPoint(Ipso.ground(mirror.transform.position.x, mirror.transform.position.z));
        // adoptShape refuses the mirror's spot in quadrant space.
        Assert.False(quadrant.adoptShape(blue.GetComponent<Shape>(), mirrorSpot));
        Play.run("click", "frames 3");
        Assert.Equal("Quadrant [0,0]", parent(blue).name);
        // The mirror left on the ring is focused once, raised by the focus amount.
        Assert.Equal(0.5f, Play.find("Ipso Mirror").transform.localPosition.y, 3);
        Vector3 local = blue.transform.localPosition;
        // The aimed point 8.9, 26.9 becomes local 8, 26, so placement rounds down to whole units.
        Assert.Equal((8f, 26f), (local.x, local.z));
        Assert.Equal(Ipso.ground(8, 26).y, blue.transform.position.y, 2);
        // Back in world mode; the quadrant holds a mirror, so it brings colour back.
        Assert.Equal(9, blue.layer);
        Assert.NotNull(Play.child(blue, "postPE"));
    }

    [Fact]
    public void Combining_the_grabber_then_three_specs_adds_colour_volumes_and_the_third_removes_them()
    {
        Ipso.world();
        Ipso.collectThreeSpecs();
        // The grabber ends up as a child of Ipso Mirror, leaving the mirror and the three specs on
        // the ring in pick-up order.
        Assert.Equal("Ipso Mirror", Play.find("Grabber").transform.parent.name);
        Assert.Equal(new[] { "Ipso Mirror", "Blue Spec", "Red Spec", "Green Spec" }, Play.childNames("Inventory"));

        Ipso.focus("Ipso Mirror");
        // q takes the mirror out and the first e combines Blue, giving one volume.
        Play.run("key q", "frames 3", "key e", "frames 3");
        Assert.Equal(new[] { "Blue" }, Ipso.volumes());
        Play.run("key e", "frames 3");
        Assert.Equal(new[] { "Blue", "Red" }, Ipso.volumes());
        Assert.NotNull(Play.find("Spec Camera"));
        // The third e removes every volume and the Spec Camera.
        Play.run("key e", "frames 3");
        Assert.Empty(Ipso.volumes());
        Assert.Null(Play.find("Spec Camera"));

        Play.run("key q", "frames 3");
        Assert.Equal(new[] { "Ipso Mirror" }, Play.childNames("Inventory"));
        // q returns the mirror to the ring; the combined shapes remain its children, with any New
        // Game Object child left out of the check.
        Assert.Equal(new[] { "Grabber", "Blue Spec", "Red Spec", "Green Spec" }, Play.childNames("Ipso Mirror").Where(n => n != "New Game Object"));
    }

    [Fact]
    public void Plug_clicked_after_the_grabber_is_combined_switches_to_the_ground_tips()
    {
        Ipso.world();
        // A 30-degree turn left to the plug and a click before the grabber is combined leave the
        // tower tips in place.
        Play.run("axis Mouse X -1", "frames 18", "axis Mouse X 0", "click", "frames 3");
        Assert.EndsWith("Tip 1 of 10", Play.text("Tool Tips"));

        // Turns back to the starting heading so the helpers' turns find the grabber and mirror.
        Play.run("axis Mouse X 1", "frames 18", "axis Mouse X 0");
        Ipso.collectGrabberAndMirror();
        Ipso.combineGrabber();
        Play.run("axis Mouse X -1", "frames 18", "axis Mouse X 0", "click", "frames 3");
        // After combining, the same click on the plug gives the 12 ground tips.
        Assert.StartsWith("Jump through the hole", Play.text("Tool Tips"));
        Assert.EndsWith("Tip 1 of 12", Play.text("Tool Tips"));
        Play.run("key f", "frames 3");
        Assert.StartsWith("Controls:", Play.text("Tool Tips"));
        Assert.EndsWith("Tip 2 of 12", Play.text("Tool Tips"));
    }

    [Fact]
    public void Quadrant_with_mirror_and_all_three_specs_goes_to_layer_15_until_one_is_taken()
    {
        Ipso.world();
        Ipso.collectThreeSpecs();
        // Every target point below lies within Quadrant [0,0], which spans -32 to 32.
        Ipso.walkTo(new Vector3(2, 0, -2), 0);
        Ipso.place("Blue Spec", Ipso.ground(-12, -4));
        Ipso.place("Red Spec", Ipso.ground(0, -14));
        Ipso.place("Green Spec", Ipso.ground(14, -26));

        GameObject quadrant = Play.find("Quadrant [0,0]");
        List<GameObject> shapes = Play.children(quadrant);
        Assert.Equal(new[] { "Hive", "Mirror", "Blue Spec", "Red Spec", "Green Spec" }, shapes.Select(s => s.name));
        // Mirror plus all three colours: quadrant on 15 and every shape on 9, as in the Quadrant
        // unit tests.
        Assert.Equal(15, quadrant.layer);
        Assert.All(shapes, s => Assert.Equal(9, s.layer));
        foreach (GameObject spec in shapes.Skip(2))
        {
            Assert.Equal(spec.name.Split(' ')[0], Play.child(spec, "postPE").GetComponent<PostProcessVolume>().profile.name);
        }

        // Taking one spec back clears the full set: the quadrant drops to 13 and the rest to 14.
        Ipso.pick(shapes[2]);
        Assert.Equal(Ipso.inventory, parent(shapes[2]));
        Assert.Equal(13, quadrant.layer);
        Assert.All(shapes.Where(s => s != shapes[2]), s => Assert.Equal(14, s.layer));
    }
}
