// The host program doing Unity's part: typed keyboard and mouse commands, and a look at the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Parses one text command per call and drives the Engine and the scene's UI with it; the only
/// state kept between calls is the object the pointer is over.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Numbers in commands and in Show's report use the invariant culture, so "1.5" parses and
    /// prints the same on any machine locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // one command line -> what it prints ("" for most)
    public static string Run(string line)
    {
        // Splitting on spaces with RemoveEmptyEntries collapses runs of spaces, so "aim  1  2"
        // gives three parts; a blank line gives none.
        var p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0 || p[0].StartsWith("#")) return "";
        // rest rejoins the arguments with single spaces, so names that contain spaces, like
        // "Health Option/Buy Button", reach Click, Hover and load whole.
        string rest = string.Join(" ", p.Skip(1));
        switch (p[0])
        {
            // A missing or non-numeric argument throws here and in the cases below; Run does not
            // catch it.
            case "wait": Engine.Frames(int.Parse(p[1])); return "";
            // hold keeps the keys down for the given number of frames and then releases them;
            // press does the same for exactly one frame.
            case "hold": Keys(p[1], true); Engine.Frames(int.Parse(p[2])); Keys(p[1], false); return "";
            case "press": Keys(p[1], true); Engine.Frame(); Keys(p[1], false); return "";
            // down and up change key state only, so a later wait advances frames with the keys
            // still held.
            case "down": Keys(p[1], true); return "";
            case "up": Keys(p[1], false); return "";
            // aim takes world coordinates x and y, not screen pixels.
            case "aim": Engine.SetMouseWorld(new Vector2(float.Parse(p[1], Inv), float.Parse(p[2], Inv))); return "";
            case "click": return Click(rest);
            case "hover": return Hover(rest);
            case "set": return Set(p);
            case "load":
                // A numeric argument loads by index, anything else by scene name.
                if (int.TryParse(rest, out int i)) Engine.LoadScene(i); else Engine.LoadScene(rest);
                return "";
            case "show": return Show();
            default: return "unknown command: " + line.Trim();
        }
    }

    static void Keys(string keys, bool down)
    {
        // KEYS is a comma-separated list such as "w,d", so several keys go down or up together;
        // empty items are skipped.
        foreach (var k in keys.Split(',', StringSplitOptions.RemoveEmptyEntries)) Engine.SetInput(k, down);
    }

    // every active object under the scene's "Canvas"
    public static IEnumerable<GameObject> Ui()
    {
        // A depth-first walk with an explicit stack; children are pushed last to first so that
        // they pop, and are reported, in sibling order.
        var stack = new Stack<Transform>();
        // Only the first object named Canvas is searched; with none, the enumeration is empty.
        var c = GameObject.Find("Canvas");
        if (c != null) stack.Push(c.transform);
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            // An inactive object is skipped together with its whole subtree, because its children
            // are never pushed.
            if (!t.gameObject.activeInHierarchy) continue;
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
    }

    // NAME is an object's name or the end of its path ("Health Option/Buy Button")
    static bool Named(GameObject go, string name) => ("/" + Path(go)).EndsWith("/" + name);

    // the path below the Canvas ("Achievements/Health Option/Level")
    public static string Path(GameObject go)
    {
        string path = go.name;
        // The loop stops before the root transform, so the Canvas name itself is left out: Level
        // under Health Option under Achievements under Canvas gives "Achievements/Health
        // Option/Level".
        for (var t = go.transform.parent; t != null && t.parent != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    /// <summary>
    /// Takes the first object in Ui order that matches NAME and also carries a T component; a match
    /// without T is passed over, so the search goes on to later objects.
    /// </summary>
    public static T Find<T>(string name) where T : Component => Ui().Where(g => Named(g, name)).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

    static string Click(string name)
    {
        var b = Find<Button>(name);
        // A button under an inactive parent is never reached by Ui, so it reports "no button"
        // rather than "not interactable".
        if (b == null) return "no button " + name;
        if (!b.interactable) return "button " + name + " is not interactable";
        // The listeners run directly, in the order they were added; no pointer events are sent.
        b.onClick.Invoke();
        return "";
    }

    /// <summary>
    /// The object the pointer is over, kept across commands so that the next hover can send it exit
    /// first.
    /// </summary>
    static GameObject hovered;

    // the pointer leaves the object it was over and enters the active object NAME ("" leaves only)
    static string Hover(string name)
    {
        var go = name == "" ? null : Ui().FirstOrDefault(g => Named(g, name));
        // An unknown name returns before anything changes, so the object hovered before keeps its
        // state.
        if (name != "" && go == null) return "no object " + name;
        // Exit reaches the old object before enter reaches the new one, so hovering the same
        // object again sends exit and then enter; objects without PointerEvents are passed over
        // silently.
        if (hovered != null) hovered.GetComponent<PointerEvents>()?.exit.Invoke();
        hovered = go;
        if (go != null) go.GetComponent<PointerEvents>()?.enter.Invoke();
        return "";
    }

    // "set NAME VALUE": NAME is the longest leading part that names a control; VALUE a number, true/false or an option's text
    static string Set(string[] p)
    {
        // Tries split points from the longest name down: "set Options Menu/Volume 0.5" first tries
        // the name "Options Menu/Volume" with the value "0.5". Because k stops at 2, the name
        // always has at least one word and the value is never empty.
        for (int k = p.Length - 1; k >= 2; k--)
        {
            string name = string.Join(" ", p[1..k]), value = string.Join(" ", p[k..]);
            var s = Find<Slider>(name);
            // A slider is matched before a toggle or a dropdown. A value that is not a number
            // throws here instead of a shorter name being tried.
            if (s != null) { s.value = float.Parse(value, Inv); return ""; }
            var t = Find<Toggle>(name);
            // Any value other than true, 1 or on turns the toggle off.
            if (t != null) { t.isOn = value == "true" || value == "1" || value == "on"; return ""; }
            var d = Find<Dropdown>(name);
            if (d == null) continue;
            // A number is used as the option index as it stands; other text picks the first option
            // whose text begins with it (case-sensitive), and gives -1 when none does.
            int n = int.TryParse(value, out int i) ? i : d.options.FindIndex(o => o.text.StartsWith(value));
            if (n < 0) return "no option " + value + " in " + name;
            d.value = n;
            return "";
        }
        // Also reached when fewer than three parts were given, because the loop does not run then.
        return "no slider, toggle or dropdown in: " + string.Join(" ", p);
    }

    /// <summary>
    /// Two decimals with the invariant culture: 0.5 prints as "0.50".
    /// </summary>
    static string F(float f) => f.ToString("0.00", Inv);
    static string Pos(Vector3 v) => "(" + F(v.x) + ", " + F(v.y) + ")";
    /// <summary>
    /// Escapes newlines so that a multi-line Text still takes a single line of the report.
    /// </summary>
    static string Line(string s) => s.Replace("\n", "\\n");

    public static string Show()
    {
        var sb = new StringBuilder();
        sb.Append("scene: ").Append(Engine.ActiveScene).Append('\n');
        var info = LevelInfo.Instance;
        // The floor and time line needs a LevelInfo; the phase field is read by reflection only
        // for the tutorial manager, and "paused" is added when getPaused is true.
        if (info != null)
            sb.Append("floor: ").Append(info.floor).Append("  time: ").Append(F(info.time))
              .Append(info is TutorialManager ? "  phase: " + Make.Get(info, "phase") : "").Append(info.getPaused() ? "  paused" : "").Append('\n');
        var hero = GameObject.Find("hero1");
        // Health and force print as the LevelInfo value, a slash, then the PlayerStats value, for
        // example "health: 4/6".
        if (hero != null && info != null && PlayerStats.Instance != null)
            sb.Append("player: ").Append(Pos(hero.transform.position))
              .Append("  health: ").Append(info.getPlayerHealth()).Append('/').Append(PlayerStats.Instance.PlayerHealth)
              .Append("  force: ").Append(F(info.getForceBar())).Append('/').Append(PlayerStats.Instance.PlayerForce)
              .Append("  essence: ").Append(PlayerStats.Instance.PlayerEssence).Append('\n');
        // Make.Get returns null for a missing Shooting component or weapon field, and the pattern
        // match then drops the line; "(Clone)" is stripped so a copied weapon prints under its
        // prefab name.
        if (hero != null && Make.Get(hero.GetComponent<Shooting>(), "weapon") is Weapon weapon)
            sb.Append("weapon: ").Append(weapon.name.Replace("(Clone)", "")).Append('\n');
        var music = GameObject.Find("Music")?.GetComponent<AudioSource>();
        // Music is listed while playing or while the AudioSource's paused field is true, and only
        // the second case is marked paused.
        if (music != null && music.clip != null && (music.isPlaying || (bool)Make.Get(music, "paused")))
            sb.Append("music: ").Append(music.clip.name).Append("  volume: ").Append(F(music.volume)).Append(music.isPlaying ? "" : "  paused").Append('\n');
        foreach (var g in Ui())
        {
            var s = g.GetComponent<Slider>();
            // One UI object can add several lines, one each for a Slider, a Toggle and a Text it
            // carries; disabled or empty texts are skipped.
            if (s != null) sb.Append("Slider ").Append(Path(g)).Append(": ").Append(F(s.value)).Append('/').Append(F(s.maxValue)).Append('\n');
            var o = g.GetComponent<Toggle>();
            if (o != null) sb.Append("Toggle ").Append(Path(g)).Append(": ").Append(o.isOn ? "on" : "off").Append('\n');
            var t = g.GetComponent<Text>();
            if (t == null || !t.enabled || string.IsNullOrEmpty(t.text)) continue;
            sb.Append("Text ").Append(Path(g)).Append(": ").Append(Line(t.text)).Append('\n');
        }
        // Every object with one of these tags is listed; health and state come only for objects
        // with an Enemy component, read from fields by reflection.
        foreach (var tag in new[] { "Enemy", "Boss", "Object" })
            foreach (var e in GameObject.FindGameObjectsWithTag(tag))
            {
                var enemy = e.GetComponent<Enemy>();
                sb.Append(tag).Append(' ').Append(e.name).Append(": ").Append(Pos(e.transform.position));
                if (enemy != null) sb.Append("  health ").Append(Make.Get(enemy, "health")).Append("  ").Append(Make.Get(enemy, "state"));
                sb.Append('\n');
            }
        if (Engine.GuiDrawn.Count > 0) sb.Append("GUI: ").Append(Line(string.Join(", ", Engine.GuiDrawn))).Append('\n');
        // The last newline is trimmed, so the caller's WriteLine adds the only line break.
        return sb.ToString().TrimEnd('\n');
    }
}
