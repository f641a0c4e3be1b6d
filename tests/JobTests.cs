/*
 * Drives the example's scenes the way a user would, then checks the objects, text and console
 * output they leave. Play.scene builds a named scene, Play.run feeds it command lines such as "key
 * f", "button …", "pointer …" and "frames n", and find, children, text and colour read the result
 * back by object name. Play.console wraps a run to capture what it prints, and the tests check
 * that output for findShape results and for "Exception". Each fact starts with Play.scene, and
 * static state that outlives a scene must be cleared there by hand, as scene does for
 * WorldGenerator's biome table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// What a user does and sees: the example's scenes, its commands and the objects they leave.
/// </summary>
static class Play
{
    public static void run(params string[] lines)
    {
        // Commands keeps the writer it is given, and Console.Out is read here, when run starts, so
        // Play.console must swap the writer before calling run for the commands' output to be
        // captured.
        Commands commands = new Commands(Console.Out);
        // Lines run in order on one Commands instance, so the commands in one call share it.
        foreach (string line in lines)
        {
            commands.run(line);
        }
    }

    /// <summary>The first live object of that name, active or not.</summary>
    public static GameObject find(string name)
    {
        // Gives null when no object has the name, and callers such as childNames or text then
        // throw a NullReferenceException, which fails the test.
        return EngineHost.AllObjects.FirstOrDefault(o => o.name == name);
    }

    public static List<GameObject> children(GameObject parent)
    {
        // The tests compare this list's names in order, so it keeps the order in which the
        // transform enumerates its children.
        List<GameObject> list = new List<GameObject>();
        foreach (Transform child in parent.transform)
        {
            list.Add(child.gameObject);
        }
        return list;
    }

    public static List<string> childNames(string parent)
    {
        return children(find(parent)).Select(c => c.name).ToList();
    }

    public static GameObject child(GameObject parent, string name)
    {
        return children(parent).FirstOrDefault(c => c.name == name);
    }

    public static string text(string name)
    {
        // Throws when the object is missing or has no TextMeshProUGUI, so a missing label fails
        // the test rather than comparing against null.
        return find(name).GetComponent<TextMeshProUGUI>().text;
    }

    public static Color colour(GameObject gameObject)
    {
        // Reads sharedMaterial rather than material, so checking a colour does not make the
        // renderer copy its material; a material with no _Color gives the all-zero default.
        return gameObject.GetComponent<Renderer>().sharedMaterial.GetColor("_Color");
    }

    /// <summary>
    /// A new scene of the example. WorldGenerator's statics outlive a scene: the biome table is
    /// cleared (Start adds to it).
    /// </summary>
    public static void scene(string name)
    {
        EngineHost.NewScene();
        if (name == "world")
        {
            WorldGenerator.biomeConfigDictionary.Clear();
        }
        // A false result from Scenes.build fails the test here, before any command runs.
        Assert.True(Scenes.build(name));
    }

    /// <summary>Standard output while the action runs (the logs a user reads).</summary>
    public static string console(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        try
        {
            action();
        }
        finally
        {
            // Restoring the writer in finally keeps later tests from printing into this
            // StringWriter when the action throws; the exception then propagates and the captured
            // text is not returned.
            Console.SetOut(old);
        }
        return captured.ToString();
    }
}

public class JobTests
{
    [Fact]
    public void Old_tips_F_and_G_page_through_five_tips_within_their_bounds()
    {
        Play.scene("oldtips");
        // One frame lets the scene start before the first key, and each key is then followed by
        // two frames: a queued press reads as down on one frame and up on the next.
        Play.run("frames 1", "key g", "frames 2");
        Assert.StartsWith("Welcome to tutorial tower!", Play.text("Tool Tips"));
        Assert.EndsWith("\nTip 1 of 5", Play.text("Tool Tips"));

        Play.run("key f", "frames 2");
        Assert.StartsWith("In front of the player", Play.text("Tool Tips"));
        Assert.EndsWith("\nTip 2 of 5", Play.text("Tool Tips"));

        // Five more F presses from tip 2 would reach tip 7 if nothing stopped them, so ending on 5
        // of 5 shows that F stops at the last tip without wrapping.
        for (int i = 0; i < 5; i++)
        {
            Play.run("key f", "frames 2");
        }
        Assert.StartsWith("Collecting the mirror", Play.text("Tool Tips"));
        Assert.EndsWith("\nTip 5 of 5", Play.text("Tool Tips"));

        // One G from tip 5 gives tip 4, so G still steps back after the F presses were held at the
        // end.
        Play.run("key g", "frames 2");
        Assert.EndsWith("\nTip 4 of 5", Play.text("Tool Tips"));
    }

    [Fact]
    public void Logbook_lists_seen_shapes_adds_once_and_logs_the_proximity_note_with_sprites()
    {
        Play.scene("log");
        Play.run("frames 2");
        // The list holds the seven shapes the user has seen, in this order, once the scene has run
        // two frames.
        Assert.Equal(new[] { "T1C1S1 Container", "T2C1S1 Container", "T1C1S3 Container", "T2C1S2 Container", "T3C1S1 Container", "T1C3S1 Container", "T3C2S2 Container" },
            Play.childNames("List Content"));

        // T1C3S1 gets Add Shape twice, yet the lab holds it once, as checked below, and the title
        // follows the last shape selected.
        Play.run("button T3C2S2 Container", "button Add Shape", "button T1C3S1 Container", "button Add Shape", "button Add Shape", "frames 2");
        Assert.Equal("T1C3S1 - Hive Stirrer", Play.text("Selected Shape Title"));
        Assert.Equal(new[] { "T3C2S2", "T1C3S1" }, Play.childNames("Lab Quad"));
        // Adding shapes alone writes no note; the note appears only after Check Log.
        Assert.Empty(Play.childNames("Log Text Content"));

        Play.run("button Check Log", "frames 2");
        GameObject note = Assert.Single(Play.children(Play.find("Log Text Content")));
        Assert.Equal("T1C3S1-T3C2S2(PROXIMITY) Container", note.name);
        // The proximity note replaces each starred name with a TextMeshPro sprite tag, and the
        // effect line ends with the mad shap sprite.
        Assert.Equal("A <sprite=\"HiveStirrer\" name=\"HiveStirrer\"> stood close to a <sprite=\"Hive\" name=\"Hive\">: \n\nThe hive's shaps turned mad <sprite=\"shapMad\" name=\"shapMad\">",
            note.GetComponent<TextMeshProUGUI>().text);
        GameObject hive = Play.child(Play.find("Lab Quad"), "T3C2S2");
        // The proximity effect starts the hive's mad spawner and leaves the happy one stopped.
        Assert.True(Play.child(hive, "Mad Shap Spawner").GetComponent<ParticleSystem>().isPlaying);
        Assert.False(Play.child(hive, "Happy Shap Spawner").GetComponent<ParticleSystem>().isPlaying);

        // Logged: the stirrer's notes show it whenever it is selected again.
        Play.run("button T3C2S2 Container", "frames 1", "button T1C3S1 Container", "frames 2");
        Assert.Equal(new[] { "T1C3S1-T3C2S2(PROXIMITY) Container" }, Play.childNames("Log Text Content"));
    }

    [Fact]
    public void Check_Log_refreshes_the_checked_shape_whether_or_not_a_hive_is_in_the_lab()
    {
        Play.scene("log");
        Play.run("frames 2");
        // Both basic shapes get an interaction with themselves of type SHARE_QUADRANT, so each
        // check has exactly one note to find, whatever else is in the lab.
        Dictionary<string, ShapeConfig> configs = Play.find("Log").GetComponent<NewLog>().shapeValues.shapeConfigsDictionary;
        foreach (string id in new[] { "T1C1S1", "T2C1S1" })
        {
            configs[id].interactions = new[] { new Interaction { interactors = new[] { id }, interactionType = "SHARE_QUADRANT", causeText = "*" + id + "* in the lab", effectText = "" } };
        }

        void checkLog(string id, string title, params string[] commands)
        {
            // Any extra commands, here putting the hive in the lab, run first; then the shape is
            // selected, added and checked, with frames after each step.
            string log = Play.console(() => Play.run(commands.Concat(new[] { "button " + id + " Container", "button Add Shape", "frames 2", "button Check Log", "frames 2" }).ToArray()));
            // An exception that is caught and only logged still fails the test here, because the
            // captured output is searched for it.
            Assert.DoesNotContain("Exception", log);
            Assert.Equal(title, Play.text("Selected Shape Title"));
            Assert.Equal(new[] { id + "-" + id + "(SHARE_QUADRANT) Container" }, Play.childNames("Log Text Content"));
        }
        // No hive in the lab, then one.
        checkLog("T1C1S1", "T1C1S1 - Basic Pyramid");
        checkLog("T2C1S1", "T2C1S1 - Basic Cube", "button T3C2S2 Container", "button Add Shape", "frames 2");
    }

    [Fact]
    public void Lab_drag_moves_the_hive_to_the_floored_cell_and_its_bounds_follow()
    {
        Play.scene("log");
        // The drag ends on a fractional screen point, and the hive must land on whole cell (5, 0,
        // -8), so the drop cell is floored rather than left fractional.
        Play.run("frames 2", "button T3C2S2 Container", "button Add Shape", "button T1C3S1 Container", "button Add Shape", "frames 2",
            "pointer down Top Camera View 918 582", "pointer up Top Camera View 1014.3 481", "frames 1");
        GameObject hive = Play.child(Play.find("Lab Quad"), "T3C2S2");
        Assert.Equal(new Vector3(5, 0, -8), hive.transform.localPosition);

        // Its bounds moved with it: the stirrer is no longer close to a hive.
        Play.run("button Check Log", "frames 2");
        Assert.Empty(Play.childNames("Log Text Content"));
        // With no proximity note after the move, the mad spawner is not playing.
        Assert.False(Play.child(hive, "Mad Shap Spawner").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void Old_logbook_lists_shapes_logs_findShape_results_and_the_interaction()
    {
        Play.scene("oldlog");
        string log = Play.console(() => Play.run("frames 2"));
        Assert.Equal(new[] { "T1C1S1 Container", "T2C1S1 Container", "T1C1S3 Container", "T2C1S2 Container", "T3C1S1 Container", "T1C3S1 Container", "T3C2S2 Container" },
            Play.childNames("List Content"));
        // Keeps only the findShape lines, trimmed: those starting with "Shape: " or equal to "No
        // Shape", in the order they were printed.
        string[] lines = log.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Shape: ") || l == "No Shape").ToArray();
        Assert.Equal(new[] { "Shape: T3C1S1", "Shape: Blue Spec", "Shape: T1C3S1", "Shape: Hive Stirrer", "No Shape", "Shape: T2C1S2", "Shape: Green Spec",
            "Shape: T3C2S2", "Shape: Hive", "No Shape", "No Shape", "Shape: T1C1S1", "Shape: Basic Pyramid" }, lines);

        // The output of both runs is joined so that the exception check below covers them.
        log += Play.console(() => Play.run("button T1C3S1 Container", "button Add Shape", "button Check Log", "button T3C2S2 Container", "button Add Shape",
            "button T1C1S3 Container", "button Add Shape", "frames 1"));
        // Check Log was pressed before the hive was in the lab, so no interaction may be reported
        // yet.
        Assert.DoesNotContain("Interaction true", log);
        Assert.Equal(new[] { "T1C3S1", "T3C2S2" }, Play.childNames("Lab Quad"));
        // Checking T1C3S1 again with the hive in the lab reports the interaction.
        string checkedLog = Play.console(() => Play.run("button T1C3S1 Container", "button Check Log", "frames 2"));
        Assert.Contains("Interaction true", checkedLog);
        Assert.DoesNotContain("Exception", log + checkedLog);

        Play.run("button T1C3S1 Container", "frames 2");
        Assert.Equal("T1C3S1 - Hive Stirrer", Play.text("Selected Shape Title"));
        GameObject note = Assert.Single(Play.children(Play.find("Log Text Content")));
        Assert.Equal("T1C3S1-T3C2S2(PROXIMITY) Container", note.name);
        Assert.StartsWith("A *T1C3S1* stood close to a *T3C2S2*", note.GetComponent<TextMeshProUGUI>().text);
    }

    /// <summary>
    /// Every object named Plane, in AllObjects order, which the grid checks compare one position at
    /// a time.
    /// </summary>
    static List<GameObject> planes()
    {
        return EngineHost.AllObjects.Where(o => o.name == "Plane").ToList();
    }

    [Fact]
    public void Biome_preview_colours_every_plane_by_one_of_its_three_biomes()
    {
        Play.scene("biomes");
        Play.run("frames 2");
        BiomeGenerationStarry generator = Play.find("Biome Generator").GetComponent<BiomeGenerationStarry>();
        Assert.False(generator.generate);
        List<GameObject> grid = planes();
        Assert.Equal(10000, grid.Count);
        // Plane i is expected at x = i / 100 and z = i % 100 with integer division, so plane 250
        // sits at (2, 0, 50) and the grid is filled one x row at a time.
        Assert.Equal(Enumerable.Range(0, 10000).Select(i => new Vector3(i / 100, 0, i % 100)), grid.Select(p => p.transform.position));
        Color[] biomes = generator.biomeColours.Select(c => (Color)c).ToArray();
        Assert.Equal(3, biomes.Length);
        // Both sides are sorted by r + 2g + 4b only so that they line up: the distinct plane
        // colours must be exactly the generator's three biome colours.
        Assert.Equal(biomes.OrderBy(c => c.r + 2 * c.g + 4 * c.b), grid.Select(Play.colour).Distinct().OrderBy(c => c.r + 2 * c.g + 4 * c.b));

        // A distance penalty above every hash value, then no neighbours at all: each plane still
        // takes a biome.
        foreach (Action change in new Action[] { () => generator.distanceScale = 1000, () => generator.calcDistance = 0 })
        {
            // Each change is followed by setting generate and running one frame, and generate must
            // be false again afterwards, with no exception in the output.
            change();
            generator.generate = true;
            Assert.DoesNotContain("Exception", Play.console(() => Play.run("frames 1")));
            Assert.False(generator.generate);
        }
    }

    [Fact]
    public void Biome_test_grid_colours_100_by_100_planes_red_green_or_blue()
    {
        Play.scene("biometest");
        Play.run("frames 2");
        List<GameObject> grid = planes();
        Assert.Equal(10000, grid.Count);
        Assert.Equal(Enumerable.Range(0, 10000).Select(i => new Vector3(i / 100, 0, i % 100)), grid.Select(p => p.transform.position));
        Dictionary<Color, int> counts = grid.GroupBy(Play.colour).ToDictionary(g => g.Key, g => g.Count());
        // Ordering by b and then g puts red (b 0, g 0) first, then green (b 0, g 1), then blue (b
        // 1), matching the expected array.
        Assert.Equal(new[] { Color.red, Color.green, Color.blue }, counts.Keys.OrderBy(c => c.b).ThenBy(c => c.g));
        // Each colour covers more than 1000 of the 10000 planes, so no biome is close to missing.
        Assert.All(counts.Values, n => Assert.True(n > 1000));
    }

    [Fact]
    public void Noise_preview_draws_the_grey_noise_texture_and_its_terrain_mesh()
    {
        Play.scene("noise");
        GameObject plane = Play.find("Noise Texture");
        // The plane is scaled to 65 in x and z to match the 65 by 65 texture, with y left at 1.
        Assert.Equal(new Vector3(65, 1, 65), plane.transform.localScale);
        Texture2D texture = (Texture2D)plane.GetComponent<Renderer>().sharedMaterial.mainTexture;
        Assert.Equal((65, 65), (texture.width, texture.height));
        Color[] pixels = texture.GetPixels();
        // Equal r, g and b in every pixel make the texture grey.
        Assert.All(pixels, p => Assert.True(p.r == p.g && p.g == p.b));
        // More than 100 distinct grey levels shows varied noise rather than a flat fill.
        Assert.True(pixels.Select(p => p.r).Distinct().Count() > 100);

        GameObject preview = Play.find("Noise Map");
        Assert.Equal(Vector3.one, preview.transform.localScale);
        Assert.Same(texture, preview.GetComponent<Renderer>().sharedMaterial.mainTexture);
        Mesh mesh = preview.GetComponent<MeshFilter>().sharedMesh;
        // 4225 is 65 × 65: one vertex for each texel.
        Assert.Equal(4225, mesh.vertexCount);
        Vector3[] vertices = mesh.vertices;
        // Each vertex stands over its texel, as high as the texel is light.
        AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        // Every 97th vertex is sampled; 97 is not a multiple of 65, so the samples fall on
        // differing columns.
        for (int i = 0; i < vertices.Length; i += 97)
        {
            // Vertex i sits at column i % 65 and row i / 65, both shifted by -32 to centre the
            // mesh: vertex 97 is at x 0, z -31.
            Assert.Equal(new Vector2(i % 65 - 32, i / 65 - 32), new Vector2(vertices[i].x, vertices[i].z));
            // The height is the texel's red value passed through a curve from (0, 0) to (1, 1) and
            // scaled by a new WorldGenerator's default heightScale, compared to 3 decimal places.
            Assert.Equal(curve.Evaluate(pixels[i].r) * new WorldGenerator().heightScale, vertices[i].y, 3);
        }
    }
}
