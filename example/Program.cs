using System;
using System.Globalization;
using System.Linq;
using Tiny;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
/// <summary>
/// The start: builds the scene, runs the frame loop at a fixed step of game time and stands in for
/// the device with commands read from standard input, one a line.
/// </summary>
public static class Program {
    const float STEP = 1 / 60f;
    const int DRAG_FRAMES = 10;

    public static void Main() {
        Application.bundleIdentifier = BundleInfo.bundleIdentifier;
        Engine.Load(Scene.Build);
        Engine.Frame(STEP);
        string line;
        while ((line = Console.ReadLine()) != null && Run(line)) { }
        Engine.Quit();
    }

    /// <summary>
    /// Runs one command; false for quit.
    /// </summary>
    public static bool Run(string line) {
        Console.WriteLine("> " + line);
        var words = line.Trim().Split(new[] { ' ' }, 2);
        var argument = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0]) {
            case "tap": Touch(argument, 0, 0, 0); break;
            case "drag":
                var parts = argument.Split(' ');
                Touch(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), DRAG_FRAMES);
                break;
            case "type":
                if (!TouchScreenKeyboard.Enter(argument)) Console.WriteLine("no keyboard is open");
                Frames(2);
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument));
                Frames(2);
                break;
            case "wait": Frames((int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / STEP)); break;
            case "look": Look(); break;
            case "quit": return false;
            case "": break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
        return true;
    }

    static void Frames(int count) {
        for (int i = 0; i < count; i++) Engine.Frame(STEP);
    }

    /// <summary>
    /// A touch that begins on the object's screen point, moves by dx, dy world units over the given
    /// frames and ends.
    /// </summary>
    static void Touch(string name, float dx, float dy, int moveFrames) {
        var target = Object.FindObjectsOfType<GameObject>().FirstOrDefault(go => go.name == name);
        if (target == null) {
            Console.WriteLine("no active object " + name);
            return;
        }
        var start = target.transform.position;
        var camera = Camera.main;
        Input.SetTouch(camera.WorldToScreenPoint(start), TouchPhase.Began);
        Frames(1);
        for (int i = 1; i <= moveFrames; i++) {
            Input.SetTouch(camera.WorldToScreenPoint(start + new Vector3(dx, dy, 0) * i / moveFrames), TouchPhase.Moved);
            Frames(1);
        }
        Input.SetTouch(camera.WorldToScreenPoint(start + new Vector3(dx, dy, 0)), TouchPhase.Ended);
        Frames(3);
    }

    /// <summary>
    /// In place of a screen: each active object that shows text, and the open dialogs.
    /// </summary>
    static void Look() {
        foreach (var go in Object.FindObjectsOfType<GameObject>()) {
            var renderer = go.GetComponent<MeshRenderer>();
            if (renderer == null || !renderer.enabled) continue;
            var textMesh = go.GetComponent<TextMesh>();
            var pro = go.GetComponent<TextMeshPro>();
            var text = textMesh != null ? textMesh.text : pro != null ? pro.text : null;
            if (string.IsNullOrEmpty(text)) continue;
            var alpha = textMesh != null ? textMesh.color.a : pro.color.a;
            var position = go.transform.position;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "text {0} ({1:F1}, {2:F1}){3}: {4}", go.name, position.x, position.y,
                alpha < 1 ? string.Format(CultureInfo.InvariantCulture, " alpha {0:F2}", alpha) : string.Empty, text.Replace("\n", "\\n")));
        }
        foreach (var dialog in UIDialog.Stack.Where(d => d != null && d.IsShowing)) Console.WriteLine("dialog " + dialog.name);
    }
}
