using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part for the game's scripts. It builds the scenes, loads scene 0
/// and runs frames of 1/60 s on the input typed on standard input, until the input ends or the
/// game quits.
/// </summary>
public static class Host {
    public const float FrameTime = 1f / 60f;

    public static void Main() {
        Scenes.Register();
        Engine.LoadScene(0);

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
            Run(line);
        }
    }

    /// <summary>
    /// Runs one typed line: "N [input ...]" runs N frames holding the inputs, "click Method" clicks
    /// the button wired to that method, "look" prints the screen.
    /// </summary>
    public static void Run(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return;
        }

        if (words[0] == "look") {
            Look();
        } else if (words[0] == "click" && words.Length == 2) {
            Click(words[1]);
        } else if (int.TryParse(words[0], out int frames) && Hold(words.Skip(1))) {
            for (int i = 0; i < frames && !Engine.QuitRequested; i++) {
                Engine.Frame(FrameTime);
            }
        } else {
            Console.WriteLine($"? '{line}': type 'N [input ...]', 'click <Method>' or 'look'");
        }
    }

    /// <summary>Inputs are KeyCode names (Mouse0 for the left button), Touch, and Tilt=x for the device's sideways tilt.</summary>
    private static bool Hold(IEnumerable<string> inputs) {
        var keys = new List<KeyCode>();
        int touches = 0;
        float tilt = 0;
        foreach (string input in inputs) {
            if (input == "Touch") {
                touches = 1;
            } else if (input.StartsWith("Tilt=") && float.TryParse(input.Substring(5), out float x)) {
                tilt = x;
            } else if (Enum.TryParse(input, out KeyCode key)) {
                keys.Add(key);
            } else {
                Console.WriteLine($"? unknown input '{input}'");
                return false;
            }
        }
        Input.Set(keys, touches, new Vector3(tilt, 0, 0));
        return true;
    }

    /// <summary>Calls the public parameterless method on the active behaviour that has it, as a UI button would.</summary>
    private static void Click(string method) {
        foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, Type.EmptyTypes);
            if (m != null) {
                m.Invoke(b, null);
                return;
            }
        }
        Console.WriteLine($"? no button calls '{method}' here");
    }

    /// <summary>Prints the scene's name and time, then every active object, its position and its text.</summary>
    private static void Look() {
        Console.WriteLine($"== {Engine.SceneName}, {Time.time:0.00} s");
        foreach (GameObject root in Engine.Roots) {
            Print(root.transform, 1);
        }
    }

    private static void Print(Transform t, int depth) {
        if (!t.gameObject.activeSelf) {
            return;
        }
        Text text = t.GetComponent<Text>();
        Console.WriteLine($"{new string(' ', 2 * depth)}{t.name} {t.position}{(text != null ? $" \"{text.text}\"" : "")}");
        for (int i = 0; i < t.childCount; i++) {
            Print(t.GetChild(i), depth + 1);
        }
    }
}
