using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The shape lookups (ShapeValues.chooseShape, Log.findShape) and the logbook's rules
/// (NewLog.textManager, NewLog.check_Proximity, Log.proximityCheck).
/// </summary>
public class ShapeRuleTests
{
    /// <summary>
    /// t, c and s values at both sides of every band edge, and the shape each picks (null: none).
    /// Bands come from the equivalent values: size 16, 21, 22; colour 21, 26, 29, 31; type 16, 26, 31.
    /// </summary>
    static readonly (int t, int c, int s, string id)[] bands = {
        // size, with colour and type at 0
        (0, 0, 15, "T1C1S1"), (0, 0, 16, "T1C1S2"), (0, 0, 20, "T1C1S2"), (0, 0, 21, "T1C1S3"), (0, 0, 22, null),
        // colour, in the first size band: 21 and 29 are its only colour lists
        (0, 20, 0, "T1C1S1"), (0, 21, 0, "T1C3S1"), (0, 28, 0, "T1C3S1"), (0, 29, 0, null),
        // colour in the second size band, where the colour 26 list holds only type 31
        (30, 25, 16, "T3C2S2"), (30, 26, 16, null),
        // type, in the first size and colour bands
        (15, 0, 0, "T1C1S1"), (16, 0, 0, "T2C1S1"), (25, 0, 0, "T2C1S1"), (26, 0, 0, "T3C1S1"), (30, 0, 0, "T3C1S1"), (31, 0, 0, null),
    };

    [Fact]
    public void ChooseShape_size_colour_and_type_bands_end_at_their_edges()
    {
        EngineHost.NewScene();
        ShapeValues shapeValues = new GameObject("Shape Values").AddComponent<ShapeValues>();

        foreach (var band in bands)
        {
            Assert.True(band.id == shapeValues.chooseShape(band.t, band.c, band.s)?.id, $"chooseShape({band.t}, {band.c}, {band.s}) should be {band.id ?? "null"}");
        }
    }

    static Log startOldLog()
    {
        EngineHost.NewScene();
        Scenes.oldlog();
        // Start lists the shapes and fills the equivalent values that sizeCheck reads.
        Play.console(() => EngineHost.RunFrame());
        return GameObject.Find("Log").GetComponent<Log>();
    }

    [Fact]
    public void Log_findShape_finds_the_same_bands_whatever_order_the_shapes_are_inserted_in()
    {
        Log log = startOldLog();
        ShapeConfig[] shapes = JsonHelper.FromJson<ShapeConfig>(Resources.Load<TextAsset>("JSONs/ShapeData all").text);

        foreach (IEnumerable<ShapeConfig> order in new[] { shapes, shapes.Reverse(), shapes.OrderBy(s => s.id) })
        {
            List<valueShape> sizeMaxList = new List<valueShape>();
            Play.console(() => { foreach (ShapeConfig shape in order) log.sizeCheck(shape, sizeMaxList); });

            Assert.Equal(new[] { 16, 21, 22 }, sizeMaxList.Select(n => n.value));
            Assert.Equal(new[] { 21, 29 }, sizeMaxList[0].list.Select(n => n.value));
            Assert.Equal(new[] { 16, 26, 31 }, sizeMaxList[0].list[0].list.Select(n => n.value));
            foreach (var band in bands)
            {
                string found = Play.console(() => log.findShape(band.t, band.c, band.s, sizeMaxList));
                Assert.StartsWith(band.id == null ? "No Shape" : "Shape: " + band.id + Environment.NewLine, found);
            }
        }
    }

    static NewLog startLog()
    {
        EngineHost.NewScene();
        Scenes.log();
        EngineHost.RunFrame();
        return GameObject.Find("Log").GetComponent<NewLog>();
    }

    [Fact]
    public void TextManager_turns_every_star_token_into_its_sprite_tag()
    {
        NewLog log = startLog();

        Assert.Equal("A <sprite=\"HiveStirrer\" name=\"HiveStirrer\"> stood close to a <sprite=\"Hive\" name=\"Hive\">: \n\nmad <sprite=\"shapMad\" name=\"shapMad\">",
            log.textManager("A *T1C3S1* stood close to a *T3C2S2*: \n\nmad *SHAPS-MAD*"));
        // A repeated token and two tokens side by side.
        Assert.Equal("<sprite=\"BasicCube\" name=\"BasicCube\"> and <sprite=\"BasicCube\" name=\"BasicCube\"><sprite=\"RedSpec\" name=\"RedSpec\">",
            log.textManager("*IPSO* and *IPSO**T1C1S3*"));
        Assert.Equal("no tokens here", log.textManager("no tokens here"));
    }

    /// <summary>
    /// The stirrer (size 1) is added at the lab spawn; the hive (size 2) dx further along x. With
    /// proximity 2 the stirrer's bounds reach 0.5 + 2 out and the hive's 1 back, so they meet up to
    /// dx 3.5: 3.4 is near, 3.6 far. The old logbook's check keeps the same rule.
    /// </summary>
    [Fact]
    public void Check_Proximity_needs_every_interactor_placed_within_the_proximity()
    {
        bool hiveAt(float dx, bool addHive = true)
        {
            NewLog log = startLog();
            LogQuadrant quad = log.mainQuad.GetComponent<LogQuadrant>();
            ShapeConfig stirrer = log.shapeValues.shapeConfigsDictionary["T1C3S1"];
            Interaction interaction = stirrer.interactions[0];
            Assert.False(log.check_Proximity(stirrer, interaction, quad));
            log.addToLab_Basic(stirrer);
            if (addHive)
            {
                log.labShapeSpawn += new Vector3(dx, 0, 0);
                log.addToLab_Hive(log.shapeValues.shapeConfigsDictionary["T3C2S2"]);
            }
            return log.check_Proximity(stirrer, interaction, quad);
        }

        bool oldHiveAt(float dx)
        {
            Log log = startOldLog();
            ShapeConfig[] shapes = JsonHelper.FromJson<ShapeConfig>(Resources.Load<TextAsset>("JSONs/ShapeData").text);
            ShapeConfig stirrer = shapes.First(s => s.id == "T1C3S1");
            log.addBasicShapeToLab(stirrer);
            log.labShapeSpawn += new Vector3(dx, 0, 0);
            log.addBasicShapeToLab(shapes.First(s => s.id == "T3C2S2"));
            return log.proximityCheck(stirrer, stirrer.interactions[0], log.mainQuad.GetComponent<LogQuadrant>());
        }

        Assert.False(hiveAt(0, false));
        Assert.True(hiveAt(3.4f));
        Assert.False(hiveAt(3.6f));
        Assert.True(oldHiveAt(3.4f));
        Assert.False(oldHiveAt(3.6f));
    }
}
