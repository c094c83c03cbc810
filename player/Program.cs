// The host program: does the engine player's part for the game's scripts. It builds the boot scene, runs
// fixed frames of 1/30 s and reads commands from standard input: show, tap, type, key, wait, quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Drives the game headlessly from text commands: the constructor routes scene building to text
/// files under the Scenes folder, Start builds a scene and lets it settle, and each Command changes
/// the game and then runs frames through Run before the next line is read. Objects are addressed by
/// name or path suffix (FindTarget), searching only the active hierarchy walked by Active, with
/// popup screens ranked first. Show turns that same active hierarchy into indented text. Main
/// parses the flags, optionally starts the local server and forces a screen, then feeds each stdin
/// line to Command until end of input or quit.
/// </summary>
public class GamePlayer
{
    public const float Settle = 2f;
    float settle = Settle;
    readonly TextWriter output;

    public GamePlayer(TextWriter output)
    {
        this.output = output;
        typeof(Bootstrap).Assembly.GetTypes();
        Engine.SceneBuilder = BuildScene;
    }

    public static bool BuildScene(string name)
    {
        // A scene named "Boot" is read from Scenes/Boot.txt next to the executable; false tells
        // the engine there is no such scene file.
        var file = Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".txt");
        if (!File.Exists(file)) return false;
        Views.BuildScene(File.ReadAllText(file));
        return true;
    }

    public void Start(string scene = "Boot")
    {
        Engine.BuildScene(scene, false);
        Run(Settle);
    }

    public void Run(float seconds)
    {
        // The 1e-4 margin absorbs float drift in t: at 1/30 s per frame, 2 s gives exactly 60
        // ticks rather than a 61st from rounding error. A quit request stops the loop early.
        for (float t = 0; t < seconds - 1e-4f && !Engine.QuitRequested; t += Engine.FrameTime) Engine.Tick();
    }

    // Runs one command line; false once the game should end.
    public bool Command(string line)
    {
        // Splitting into at most three parts keeps spaces inside the text of "type NAME TEXT" in
        // parts[2].
        var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        switch (parts[0])
        {
            // Show and settle return at once, without running frames; the cases that break fall
            // through to Run(settle) below.
            case "show": output.Write(Show()); return true;
            case "quit": return false;
            case "wait": Run(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); break;
            case "settle": settle = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture); return true;
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true)); break;
            case "tap":
            {
                // Everything after "tap " is the name, so names containing spaces still work; a
                // bare "tap" searches for the empty name.
                var go = FindTarget(parts.Length > 1 ? line.Trim().Substring(4).Trim() : "");
                if (go == null) { output.WriteLine("no such object: " + line.Trim().Substring(3).Trim()); return true; }
                go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                break;
            }
            case "type":
            {
                var go = parts.Length > 1 ? FindTarget(parts[1]) : null;
                // The input may sit on the named object or any child, inactive ones included.
                var input = go == null ? null : go.GetComponentInChildren<UIInput>(true);
                if (input == null) { output.WriteLine("no such input: " + (parts.Length > 1 ? parts[1] : "")); return true; }
                input.value = parts.Length > 2 ? parts[2] : "";
                break;
            }
            default: output.WriteLine("commands: show, tap NAME, type NAME TEXT, key KEY, wait S, settle S, quit"); return true;
        }
        Run(settle);
        return !Engine.QuitRequested;
    }

    static IEnumerable<GameObject> Active()
    {
        var q = new Queue<Transform>(Engine.Roots().Where(r => r.activeInHierarchy).Select(r => r.transform));
        // Breadth-first walk: a child is queued only if activeSelf, and since its parent was
        // reached, it is then active in the hierarchy.
        while (q.Count > 0) { var t = q.Dequeue(); yield return t.gameObject; foreach (Transform c in t) if (c.gameObject.activeSelf) q.Enqueue(c); }
    }

    static int Rank(GameObject go)
    {
        // The nearest tagged ancestor, starting with the object itself, decides the rank: popup 0,
        // immediate screen 1, untagged 2.
        for (var t = go.transform; t != null; t = t.parent)
            if (t.CompareTag("ScreenParentPopup")) return 0;
            else if (t.CompareTag("ScreenParentImmediate")) return 1;
        return 2;
    }

    // An active object by name or by the end of its path; popups first, then the newest.
    public static GameObject FindTarget(string name)
    {
        // A path match needs a whole segment: "Popup/OK" matches "Root/Popup/OK" but not
        // "Root/MyPopup/OK". Ties after rank go to the highest instance id.
        return Active().Where(g => g.name == name || PathOf(g).EndsWith("/" + name))
            .OrderBy(Rank).ThenByDescending(g => g.GetInstanceID()).FirstOrDefault();
    }

    static string PathOf(GameObject g) { return g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name; }

    // The screen as text: every active object that shows something, indented by depth.
    public static string Show()
    {
        var sb = new StringBuilder();
        foreach (var r in Engine.Roots().Where(r => r.activeInHierarchy)) Show(r.transform, 0, sb);
        return sb.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder sb)
    {
        var go = t.gameObject;
        var line = new StringBuilder();
        var label = go.GetComponent<UILabel>();
        if (label != null && label.enabled) line.Append(" \"" + label.text + "\"");
        var sprite = go.GetComponent<UISprite>();
        if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName)) line.Append(" (" + sprite.spriteName + ")");
        var text = go.GetComponent<TextMesh>()?.text ?? go.GetComponent<GUIText>()?.text ?? go.GetComponent<UnityEngine.UI.Text>()?.text;
        if (!string.IsNullOrEmpty(text)) line.Append(" \"" + text.Replace("\n", " / ") + "\"");
        var input = go.GetComponent<UIInput>();
        if (input != null) line.Append(" [input: " + input.value + "]");
        if (go.GetComponent<UIButtonMessage>() != null || go.GetComponent<UIButton>() != null || go.GetComponent<UnityEngine.UI.Button>() != null) line.Append(" [button]");
        // GetComponent<MonoBehaviour> returns the first behaviour only, so an object is listed for
        // a Script component only when that comes first.
        bool shown = line.Length > 0 || go.GetComponent<MonoBehaviour>() is MonoBehaviour mb && mb.GetType().Name.EndsWith("Script");
        if (shown) sb.Append(new string(' ', depth * 2)).Append(go.name).Append(line).Append('\n');
        // Depth grows only under listed objects, so unlisted containers add no indentation.
        foreach (Transform c in t) if (c.gameObject.activeSelf) Show(c, shown ? depth + 1 : depth, sb);
    }

    public static void Main(string[] args)
    {
        var player = new GamePlayer(Console.Out);
        string scene = "Boot";
        string screen = null;
        // Stopping at Length - 1 ensures each flag has a following value; a flag in the last
        // position is ignored.
        for (int i = 0; i < args.Length - 1; i++) if (args[i] == "--scene") scene = args[i + 1]; else if (args[i] == "--screen") screen = args[i + 1];
        if (Array.IndexOf(args, "--server") >= 0) Server.GameServer.StartForPlayer(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "dynamic.json"));
        player.Start(scene);
        // The forced screen is loaded by raising the loading-complete event after the boot settle,
        // and then gets a settle of its own.
        if (screen != null) { Helpers.instance.FORCE_SCREEN_LOAD = screen; LoadingScreenScript.RaiseLoadComplete(); player.Run(Settle); }
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!player.Command(line)) break;
    }
}
