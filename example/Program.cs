// The console host: plays the engine's part. It registers the scenes, loads the first one and
// then runs the commands it reads, one a line, printing scene loads, the game's log lines and
// logged exceptions. See README.md for the commands.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // Invariant culture makes int.Parse and the numbers printed by music and show use the same
        // '.' decimal point on every machine.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        // Subscribed before any scene loads, so the first load below is printed too.
        Engine.levelLoaded += n => Console.WriteLine("-- scene " + n + " loaded");
        Scenes.Register();
        // The optional first argument picks the starting scene; it is parsed outside the loop's
        // catch, so a non-number ends the program before any command runs.
        Engine.LoadLevel(args.Length > 0 ? int.Parse(args[0]) : 0);
        string line;
        // ReadLine gives null at the end of input, which ends the program; each other line is one
        // command.
        while ((line = Console.ReadLine()) != null)
        {
            // A null separator array splits on any whitespace and empty entries are dropped, so "
            // click   10  20 " becomes click, 10, 20.
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped without being
            // echoed.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + string.Join(" ", words));
            // Only parse and lookup errors are reported before the loop goes on: a missing word
            // (wait with no number) gives IndexOutOfRangeException, a bad number gives
            // FormatException and an unknown enum name gives ArgumentException. Any other
            // exception leaves Main.
            try { Run(words); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
    }

    private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    private static void Run(string[] w)
    {
        switch (w[0])
        {
            // wait runs the engine for the given seconds; frames steps it the given number of
            // times, and not at all when the count is zero or negative.
            case "wait": Engine.Run(Number(w[1])); break;
            case "frames": for (int i = int.Parse(w[1]); i > 0; i--) Engine.Step(); break;
            // Click coordinates count from the top of the screen and are flipped for Input.Click:
            // with a 600-high screen, click 100 50 lands at (100, 550). Two frames then run.
            case "click": Input.Click(Number(w[1]), Screen.height - Number(w[2])); Engine.Step(); Engine.Step(); break;
            case "press": Input.SetButton(w[1], true); break;
            case "release": Input.SetButton(w[1], false); break;
            // tap holds a named button for one frame, then releases it and runs one more frame.
            case "tap": Input.SetButton(w[1], true); Engine.Step(); Input.SetButton(w[1], false); Engine.Step(); break;
            // Enum.Parse matches the KeyCode name as typed, including its case.
            case "key": Input.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); Engine.Step(); break;
            case "axis": Input.SetAxis(w[1], Number(w[2])); break;
            case "moga":
                // The BUTTON_ prefix is optional: moga A and moga BUTTON_A parse to the same code,
                // which is then held for one frame.
                Moga_Input.MOGAKeyCode code = (Moga_Input.MOGAKeyCode)Enum.Parse(typeof(Moga_Input.MOGAKeyCode), w[1].StartsWith("BUTTON_") ? w[1] : "BUTTON_" + w[1]);
                Moga_Input.Press(code, true); Engine.Step(); Moga_Input.Press(code, false); Engine.Step();
                break;
            case "moga-axis":
                // AXIS_ is added in the same way when it is missing.
                Moga_Input.SetAxis((Moga_Input.MOGAAxis)Enum.Parse(typeof(Moga_Input.MOGAAxis), w[1].StartsWith("AXIS_") ? w[1] : "AXIS_" + w[1]), Number(w[2]));
                break;
            case "send":
                // GameObject.Find sees only active objects, hence the wording of the message.
                GameObject target = GameObject.Find(w[1]);
                if (!target) { Console.WriteLine("no active object " + w[1]); break; }
                // The optional fourth word picks the message argument: none, x,y as a Vector2
                // (send Player Jump 1,2 passes (1, 2)), or a single float.
                if (w.Length < 4) target.SendMessage(w[2]);
                else if (w[3].Contains(",")) target.SendMessage(w[2], new Vector2(Number(w[3].Split(',')[0]), Number(w[3].Split(',')[1])));
                else target.SendMessage(w[2], Number(w[3]));
                break;
            case "screen":
                foreach (GUIDrawn d in GUI.screen) Console.WriteLine("  " + d);
                break;
            // Names may hold spaces, so the remaining words are joined back: show Main Camera
            // looks for "Main Camera".
            case "show": Show(string.Join(" ", w.Skip(1))); break;
            case "prefs":
                foreach (var p in PlayerPrefs.entries) Console.WriteLine("  " + p.Key + " = " + p.Value);
                break;
            case "music":
                MusicController music = MusicController.instance;
                // Counts active objects carrying a MusicController, so more than one shows up as a
                // count above 1 beside the instance's song.
                int count = Engine.allObjects.Count(g => g.GetComponent<MusicController>() && g.activeInHierarchy);
                if (!music) Console.WriteLine("  no music");
                else Console.WriteLine(string.Format("  song {0}, volume {1:0.00}, {2}, music objects: {3}",
                    music.audioSource.clip ? music.audioSource.clip.name : "none", music.audioSource.volume,
                    music.audioSource.isPlaying ? "playing" : "not playing", count));
                break;
            default: Console.WriteLine("? unknown command " + w[0]); break;
        }
    }

    /// <summary>Prints an object's state and its components' public fields and properties.</summary>
    private static void Show(string name)
    {
        // Active objects are searched first; the fallback searches all engine objects by exact
        // name, so inactive ones can be shown too.
        GameObject go = GameObject.Find(name) ?? Engine.allObjects.FirstOrDefault(g => g.name == name);
        if (!go) { Console.WriteLine("  no object " + name); return; }
        Console.WriteLine(string.Format("  {0}: {1}, tag {2}, position {3}, rotation {4}", go.name,
            go.activeInHierarchy ? "active" : "inactive", go.tag, go.transform.position, go.transform.eulerAngles));
        foreach (Component c in go.GetComponents<Component>())
        {
            // Transform is skipped because its position and rotation are already on the line
            // above.
            if (c is Transform) continue;
            Type type = c.GetType();
            // Public fields count unless they are declared on Component or UnityEngine.Object.
            // Properties count only when declared on the component's own type, readable and
            // without index parameters, which leaves out inherited ones.
            var values = type.GetFields(BindingFlags.Instance | BindingFlags.Public)
                .Where(f => f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(UnityEngine.Object))
                .Select(f => f.Name + "=" + Format(f.GetValue(c)))
                .Concat(type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                    .Select(p => p.Name + "=" + Format(p.GetValue(c))));
            Console.WriteLine("    " + type.Name + ": " + string.Join(", ", values));
        }
    }

    private static string Format(object v)
    {
        // A destroyed Unity object is not a C# null but tests false, so both cases print null.
        if (v == null || (v is UnityEngine.Object && !(UnityEngine.Object)v)) return "null";
        // Floats keep at most two decimals: 2.5 prints 2.5 and 1.004 prints 1.
        if (v is float) return ((float)v).ToString("0.##");
        // Strings are tested before IEnumerable, because a string enumerates its characters and
        // would otherwise print as a list.
        if (v is string) return "\"" + v + "\"";
        // Material is tested before the general UnityEngine.Object case, which would print only
        // its name.
        if (v is Material) return "material " + ((Material)v).name + " offset " + ((Material)v).GetTextureOffset("_MainTex");
        if (v is UnityEngine.Object) return ((UnityEngine.Object)v).name;
        // Dictionaries come before the IEnumerable case and print key:value pairs, with each value
        // formatted by this method again.
        if (v is IDictionary)
        {
            IDictionary d = (IDictionary)v;
            return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ":" + Format(d[k]))) + "}";
        }
        if (v is IEnumerable) return "[" + string.Join(", ", ((IEnumerable)v).Cast<object>().Select(Format)) + "]";
        return v.ToString();
    }
}
