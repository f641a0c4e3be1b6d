/*
 * Turns one line of text into calls on EngineHost or into reads of the scene, and writes any
 * result or complaint to the writer given to the constructor. run splits the line, picks a handler
 * by its first word, and catches every exception from parsing or handling. A bad line therefore
 * prints its exception, and the next line still runs. The input commands only store state for
 * later frames, so frames or wait must follow before the scene reacts. tree reaches print, which
 * walks the hierarchy depth first and builds each line from describe, vector and f.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// One command a line: frames N, wait, key K, axis NAME V, mouse X Y, click, scroll D, button NAME,
/// pointer down|up NAME X Y, tree [NAME]. Input takes effect in the next frames run. tree prints one
/// object a line, indented by depth: name, active or inactive, layer, world position, local scale, world
/// rotation (Euler degrees) and its components with what a person would see of them.
/// </summary>
public class Commands
{
    /// <summary>
    /// Receives results, "no object" messages and caught exceptions alike; it is set once in the
    /// constructor.
    /// </summary>
    private TextWriter output;

    public Commands(TextWriter output)
    {
        this.output = output;
    }

    public void run(string line)
    {
        line = line.Trim();
        // The check comes after Trim, so an indented "# note" is skipped as well; an empty line
        // returns before words[0] is read.
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }
        // Splits on the space character only and drops empty entries, so runs of spaces collapse,
        // but a tab stays inside a word.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Keeps the inner spacing of a name, unlike words: for "button Play  Again", rest is "Play
        // Again".
        string rest = line.Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                // A missing or non-numeric count throws here and is printed by the catch below.
                case "frames": EngineHost.RunFrames(int.Parse(words[1])); break;
                case "wait": output.WriteLine("waited " + EngineHost.RunUntilIdle() + " frames"); break;
                case "key": EngineHost.PressKey(rest); break;
                // The last word is the value and everything between is the name: "axis Mouse X
                // 0.5" sets axis "Mouse X" to 0.5.
                case "axis": EngineHost.SetAxis(withoutLast(words, 1), number(words[^1])); break;
                case "mouse": EngineHost.SetMousePosition(number(words[1]), number(words[2])); break;
                case "click": EngineHost.Click(); break;
                case "scroll": EngineHost.Scroll(number(words[1])); break;
                case "button": button(rest); break;
                // The first word after pointer is the action, the last two are x and y, and the
                // words between are joined by single spaces as the name. For "pointer down Start
                // Button 10 20", the action is down, the name is "Start Button" and the position
                // is (10, 20). A line with fewer than four words makes the range throw, and the
                // catch prints the exception.
                case "pointer": pointer(words[1], string.Join(" ", words[2..^2]), new Vector2(number(words[^2]), number(words[^1]))); break;
                case "tree": tree(rest); break;
                // Echoes the whole trimmed line, not only the unknown word.
                default: output.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e)
        {
            // Prints the exception's full text; anything the command did before it threw, such as
            // frames already run, stays done.
            output.WriteLine(e);
        }
    }

    private static float number(string word)
    {
        // Invariant culture makes "0.5" parse the same on every machine; "0,5" throws.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static string withoutLast(string[] words, int count)
    {
        // Drops the command word and the last count words, then joins the rest with single spaces.
        return string.Join(" ", words[1..^count]);
    }

    private static GameObject activeObject(string name)
    {
        // Takes the first match in AllObjects order and skips objects under an inactive parent;
        // gives null when nothing matches.
        return EngineHost.AllObjects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
    }

    /// <summary>
    /// Clicks the Button on the active object named name, as a user clicks it.
    /// </summary>
    private void button(string name)
    {
        // Requiring a Button means an active object of the same name without one does not hide the
        // button.
        GameObject target = EngineHost.AllObjects.FirstOrDefault(o => o.activeInHierarchy && o.name == name && o.GetComponent<Button>() != null);
        if (target == null)
        {
            output.WriteLine("no active button named " + name);
            return;
        }
        target.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Delivers a press or release at a screen point to the pointer handlers on the object, as the
    /// event system does.
    /// </summary>
    private void pointer(string action, string name, Vector2 position)
    {
        GameObject target = activeObject(name);
        if (target == null)
        {
            output.WriteLine("no active object named " + name);
            return;
        }
        // No EventSystem is passed and only position is set, so handlers see default values in
        // every other field.
        PointerEventData data = new PointerEventData(null) { position = position };
        // Every component that implements the matching handler gets the event, in component order;
        // an action other than down or up does nothing and prints nothing.
        foreach (Component component in target.GetComponents<Component>())
        {
            if (action == "down" && component is IPointerDownHandler down)
            {
                down.OnPointerDown(data);
            }
            else if (action == "up" && component is IPointerUpHandler up)
            {
                up.OnPointerUp(data);
            }
        }
    }

    private void tree(string name)
    {
        if (name.Length == 0)
        {
            // ToList takes a snapshot of the roots before printing starts.
            foreach (GameObject root in EngineHost.RootObjects.ToList())
            {
                print(root, 0);
            }
            return;
        }
        // Unlike button and pointer, the lookup includes inactive objects, so hidden parts can be
        // inspected.
        GameObject target = EngineHost.AllObjects.FirstOrDefault(o => o.name == name);
        if (target == null)
        {
            output.WriteLine("no object named " + name);
            return;
        }
        print(target, 0);
    }

    private void print(GameObject gameObject, int depth)
    {
        // Two spaces per level: depth 2 starts with four spaces.
        StringBuilder line = new StringBuilder(new string(' ', depth * 2));
        // Uses activeSelf, so a child under an inactive parent still reads "active".
        line.Append(gameObject.name).Append(gameObject.activeSelf ? " active" : " inactive");
        line.Append(" layer ").Append(gameObject.layer);
        line.Append(" at ").Append(vector(gameObject.transform.position));
        line.Append(" scale ").Append(vector(gameObject.transform.localScale));
        line.Append(" rotation ").Append(vector(gameObject.transform.eulerAngles));
        foreach (Component component in gameObject.GetComponents<Component>())
        {
            // Transform is skipped because its position, scale and rotation are already on the
            // line.
            if (!(component is Transform))
            {
                line.Append(" | ").Append(describe(component));
            }
        }
        output.WriteLine(line);
        // Recursion gives depth-first order, with children in transform order, each one level
        // deeper.
        foreach (Transform child in gameObject.transform)
        {
            print(child.gameObject, depth + 1);
        }
    }

    /// <summary>
    /// The component's type and what a person would see of it.
    /// </summary>
    private static string describe(Component component)
    {
        string text = component.GetType().Name;
        if (component is TextMeshProUGUI textMesh)
        {
            // Newlines become a literal \n so that each object stays on one output line.
            text += " \"" + (textMesh.text ?? "").Replace("\n", "\\n") + "\"";
        }
        else if (component is ParticleSystem particles)
        {
            text += particles.isPlaying ? " playing" : " stopped";
        }
        else if (component is Renderer renderer && renderer.sharedMaterial != null)
        {
            Material material = renderer.sharedMaterial;
            if (material.HasProperty("_Color"))
            {
                Color colour = material.GetColor("_Color");
                text += " _Color (" + f(colour.r) + ", " + f(colour.g) + ", " + f(colour.b) + ", " + f(colour.a) + ")";
            }
            if (material.mainTexture != null)
            {
                text += " texture " + material.mainTexture.width + "x" + material.mainTexture.height;
            }
        }
        else if (component is MeshFilter filter && filter.sharedMesh != null)
        {
            text += " " + filter.sharedMesh.vertexCount + " vertices";
        }
        else if (component is ReflectionProbe probe)
        {
            text += " " + probe.refreshMode;
        }
        else if (component is Light light)
        {
            text += " " + light.type + " range " + f(light.range);
        }
        else if (component is PostProcessVolume volume)
        {
            // "none" is printed when the volume has no profile.
            text += " profile " + (volume.profile != null ? volume.profile.name : "none");
        }
        return text;
    }

    private static string vector(Vector3 v)
    {
        return "(" + f(v.x) + ", " + f(v.y) + ", " + f(v.z) + ")";
    }

    private static string f(float value)
    {
        // At most two decimals with trailing zeros dropped: 3.14159 gives "3.14", 2 gives "2",
        // -0.5 gives "-0.5".
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
