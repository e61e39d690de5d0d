// The example host: starts the game the way a Unity player would and plays the user's part,
// reading one command a line from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game headless: Main reads one command per line from standard input and prints Host's
/// replies. Host.Start resets the engine, registers the scene builders, loads the first scene and
/// runs one frame. Run splits a line into words and dispatches it. Click and Show find objects
/// through Active, a depth-first walk over active objects that also builds slash-joined paths. Tap,
/// Drag and Wait drive the game by moving the mouse or by calling Engine.Frame, at 60 frames per
/// simulated second. The program and the tests share Host, and both must call Start before Run.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Both the thread default and the current culture are set to invariant, so parsing and the
        // F2 formatting in Show use a dot as the decimal separator on any machine locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // "designer" counts wherever it appears among the arguments.
        Host.Start(args.Contains("designer"), "playerprefs.txt");
        string line;
        // The loop runs until end of input, where ReadLine returns null, so a piped script runs to
        // its end and the program exits.
        while ((line = Console.ReadLine()) != null)
            foreach (var output in Host.Run(line)) Console.WriteLine(output);
    }
}

/// <summary>The host's commands, shared by the program and the tests.</summary>
public static class Host
{
    public static void Start(bool designer, string prefsFile)
    {
        Engine.Reset();
        PlayerPrefs.FilePath = prefsFile;
        // This has to be set before Register and LoadScene, because Scenes.Level reads it while it
        // builds the level.
        Scenes.designer = designer;
        Scenes.Register();
        // Designer mode skips the main menu and opens Level_001 directly.
        Engine.LoadScene(designer ? "Level_001" : "MainMenu");
        Engine.Frame();
    }

    public static List<string> Run(string line)
    {
        // Only spaces separate words, and empty entries are dropped, so "tap  1 2" gives three
        // words but a tab does not split.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines whose first word starts with # print nothing.
        if (words.Length == 0 || words[0].StartsWith("#")) return new List<string>();
        try
        {
            // F parses word i. A word that is not a number throws FormatException, which the catch
            // below turns into a "bad number" reply.
            float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            // Each case also checks the word count. A known command with the wrong count falls to
            // default, so "tap 1" replies "unknown command: tap 1".
            switch (words[0])
            {
                case "click" when words.Length == 2: return Click(words[1]);
                case "tap" when words.Length == 3: Tap(F(1), F(2)); break;
                case "drag" when words.Length == 5: Drag(F(1), F(2), F(3), F(4)); break;
                case "wait" when words.Length == 2: Wait(F(1)); break;
                case "show" when words.Length == 1: return Show();
                default: return new List<string> { "unknown command: " + line.Trim() };
            }
        }
        catch (FormatException) { return new List<string> { "bad number in: " + line.Trim() }; }
        // tap, drag and wait print nothing when they succeed.
        return new List<string>();
    }

    static IEnumerable<(GameObject go, string path)> Active()
    {
        // The roots are reversed before they are pushed, so the first root is popped first.
        // Children are pushed last-to-first for the same reason, which gives pre-order in index
        // order.
        var stack = new Stack<(GameObject, string)>(Engine.Roots.Reverse().Select(g => (g, g.name)));
        while (stack.Count > 0)
        {
            var (go, path) = stack.Pop();
            // An inactive object is skipped together with its whole subtree, because its children
            // are never pushed. Only the object's own flag is checked.
            if (!go.activeSelf) continue;
            yield return (go, path);
            for (int i = go.transform.childCount - 1; i >= 0; i--)
            {
                var ch = go.transform.GetChild(i).gameObject;
                stack.Push((ch, path + "/" + ch.name));
            }
        }
    }

    public static List<string> Click(string name)
    {
        // The first active Button in walk order whose name matches wins, so a second button with
        // the same name further down is unreachable.
        var button = Active().Select(a => a.go.GetComponent<Button>()).FirstOrDefault(b => b != null && b.name == name);
        if (button == null) return new List<string> { "no button " + name };
        if (!button.enabled) return new List<string> { "button " + name + " is disabled" };
        button.onClick.Invoke();
        Engine.Frame();
        return new List<string>();
    }

    static void MouseAt(float x, float y, bool held)
    {
        // Coordinates are world units, converted through the main camera.
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
        Input.mouseHeld = held;
        Engine.Frame();
    }

    public static void Tap(float x, float y)
    {
        // A tap is one held frame followed by one released frame at the same point.
        MouseAt(x, y, true);
        MouseAt(x, y, false);
    }

    public static void Drag(float x1, float y1, float x2, float y2)
    {
        MouseAt(x1, y1, true);
        // The ten intermediate points end on the target. For example, "drag 0 0 10 0" holds at x
        // 0, 1, …, 10 and then releases at 10, which is 12 frames in total.
        for (int i = 1; i <= 10; i++) MouseAt(x1 + (x2 - x1) * i / 10f, y1 + (y2 - y1) * i / 10f, true);
        MouseAt(x2, y2, false);
    }

    public static void Wait(float seconds)
    {
        // Seconds are rounded to whole frames at 60 per second: 0.5 gives 30 frames, and 0.001
        // gives 0.
        for (int i = 0; i < (int)Math.Round(seconds * 60); i++) Engine.Frame();
    }

    public static List<string> Show()
    {
        var lines = new List<string>();
        foreach (var (go, path) in Active())
        {
            // Each component can add a line. Text is always listed, Button always (with a disabled
            // mark), and Image, SpriteRenderer and AudioSource only when they are enabled or
            // playing. Btn gives every button an Image, so an enabled button shows both an image
            // line and a button line.
            foreach (var c in go.GetComponents<Component>())
                switch (c)
                {
                    case Text t: lines.Add("text " + path + ": " + t.text); break;
                    case Image i when i.enabled: lines.Add("image " + path); break;
                    case Button b: lines.Add("button " + path + (b.enabled ? "" : " disabled")); break;
                    case SpriteRenderer s when s.enabled:
                        var p = go.transform.position;
                        var white = s.color.r == 1 && s.color.g == 1 && s.color.b == 1 && s.color.a == 1;
                        // The colour is appended only when it differs from opaque white.
                        lines.Add($"sprite {path} ({p.x:F2}, {p.y:F2})" + (white ? "" : " " + s.color)); break;
                    case AudioSource a when a.isPlaying: lines.Add("audio " + path); break;
                }
        }
        // The last line always reports the banner state.
        lines.Add(GoogleMobileAds.Api.BannerView.IsShown ? "banner shown" : "banner hidden");
        return lines;
    }
}
