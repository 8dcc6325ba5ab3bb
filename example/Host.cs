// The host's side of the engine: runs frames and turns typed commands into input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs one typed command at a time and then one engine frame; replies and the show listing go to
/// output, and exceptions from a command go to Debug.LogError.
/// </summary>
public class Host
{
    readonly TextWriter output;

    public Host(TextWriter output) { this.output = output; }

    /// <summary>The active objects in tree order: roots as created, children by sibling order.</summary>
    public static IEnumerable<GameObject> Active(IEnumerable<GameObject> roots) =>
        roots.Where(o => o.activeInHierarchy).SelectMany(o => new[] { o }.Concat(Active(Children(o.transform))));

    /// <summary>
    /// Active filters on activeInHierarchy before recursing here, so an inactive object hides its
    /// whole subtree from Find and show.
    /// </summary>
    static IEnumerable<GameObject> Children(Transform t) => Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject);

    /// <summary>NAME, or NAME#K for the K-th active object of that name.</summary>
    public static GameObject Find(string name)
    {
        string[] parts = name.Split('#');
        // K counts from 1: "Tile#2" skips one match and returns the second active Tile in tree
        // order; fewer than k matches gives null.
        int k = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        return Active(Engine.Roots).Where(o => o.name == parts[0]).Skip(k - 1).FirstOrDefault();
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; false on quit.</summary>
    public bool Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        // && binds tighter than ||, so show needs a target only when it is given a name; a bare
        // show lists every root.
        bool named = new[] { "tap", "point", "send" }.Contains(w[0]) || w[0] == "show" && w.Length > 1;
        GameObject target = named && w.Length > 1 ? Find(w[1]) : null;
        if (named && target == null)
        {
            output.WriteLine(w.Length > 1 ? "no active object " + w[1] : w[0] + " needs an object's name");
            return true;
        }
        // A failing command, such as drag with one number, is logged below and is still followed
        // by the frame at the end.
        try
        {
            switch (w[0])
            {
                case "tap":
                    if (w.Length > 3) Input.mousePosition = new Vector3(F(w[2]), F(w[3]), 0);
                    Button button = target.GetComponent<Button>();
                    Toggle toggle = target.GetComponent<Toggle>();
                    // A button wins over a toggle; a non-interactable one falls through to the
                    // refusal.
                    if (button != null && button.IsInteractable()) button.onClick.Invoke();
                    else if (toggle != null && toggle.IsInteractable()) toggle.isOn = !toggle.isOn;
                    else output.WriteLine(w[1] + " takes no tap");
                    break;
                case "point":
                    foreach (IPointerEnterHandler handler in target.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(new PointerEventData());
                    break;
                case "drag":
                    Drag(F(w[1]), F(w[2]));
                    break;
                case "scroll":
                    // Sets the content y of the first active scroll view directly; listeners get
                    // Vector2.zero, not the new position.
                    ScrollRect scroll = UnityEngine.Object.FindObjectOfType<ScrollRect>();
                    Vector3 p = scroll.content.localPosition;
                    scroll.content.localPosition = new Vector3(p.x, F(w[1]), p.z);
                    scroll.onValueChanged.Invoke(Vector2.zero);
                    break;
                case "wait":
                    // Seconds become frames at 60 a second: wait 1.5 runs 90 frames, and returning
                    // here skips the frame below.
                    Engine.Frames((int)Math.Round(F(w[1]) * 60));
                    return true;
                case "focus":
                    Engine.Broadcast("OnApplicationFocus", w[1] == "on");
                    break;
                case "send":
                    // A fourth word becomes an int when it parses as one, else a string; without
                    // it the receiver's parameter gets its default.
                    object arg = w.Length < 4 ? null : int.TryParse(w[3], out int i) ? i : (object)w[3];
                    target.SendMessage(w[2], arg);
                    break;
                case "show":
                    Show(w.Length > 1 ? Find(w[1]) : null);
                    return true;
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command " + w[0]);
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception: " + e);
        }
        // Each command that breaks out of the switch ends with exactly one frame, so posted
        // answers and new Start calls run before the next line is read.
        Engine.Frame();
        return true;
    }

    /// <summary>Presses at the screen centre, moves over 30 frames, holds 10 frames, releases.</summary>
    void Drag(float dx, float dy)
    {
        var centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Input.mousePosition = centre;
        Input.pressed = true;
        Engine.Frame();
        for (int i = 1; i <= 30; i++)
        {
            // Each step moves a thirtieth of the way: drag 300 0 goes 10 pixels a frame and ends
            // at centre + (300, 0).
            Input.mousePosition = centre + new Vector3(dx * i / 30, dy * i / 30, 0);
            Engine.Frame();
        }
        Engine.Frames(10);
        Input.pressed = false;
    }

    void Show(GameObject root)
    {
        var depth = new Dictionary<Transform, int>();
        foreach (GameObject o in Active(root == null ? Engine.Roots : new[] { root }))
        {
            Transform parent = o.transform.parent;
            // Active yields a parent before its children, so the parent's depth is already stored;
            // the listed root gets 0.
            int d = depth[o.transform] = parent != null && depth.ContainsKey(parent) ? depth[parent] + 1 : 0;
            string line = new string(' ', 2 * d) + o.name;
            Text text = o.GetComponent<Text>();
            if (text != null) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
            // The Image's sprite comes first; the SpriteRenderer's is read only when that is null.
            Sprite sprite = o.GetComponent<Image>()?.sprite ?? o.GetComponent<SpriteRenderer>()?.sprite;
            if (sprite != null) line += " sprite=" + sprite.name;
            CanvasGroup group = o.GetComponent<CanvasGroup>();
            if (group != null) line += " alpha=" + group.alpha.ToString("0.##", CultureInfo.InvariantCulture);
            Vector3 e = o.transform.localEulerAngles;
            if (Quaternion.Angle(o.transform.localRotation, Quaternion.identity) > 0) line += string.Format(CultureInfo.InvariantCulture, " euler=({0:0.#}, {1:0.#}, {2:0.#})", e.x, e.y, e.z);
            output.WriteLine(line);
        }
    }
}
