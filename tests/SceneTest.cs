using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads one of the example's scenes on a fresh engine, with the log captured and the player
/// preferences in a temporary file; lines run as the host runs typed input.
/// </summary>
public abstract class SceneTest : IDisposable {
    private readonly TextWriter _console = Console.Out;
    private readonly StringWriter _output = new StringWriter();
    private readonly string _prefs = Path.GetTempFileName();

    protected SceneTest(int scene) {
        PlayerPrefs.FilePath = _prefs;
        Console.SetOut(_output);
        Engine.Reset();
        if (scene >= 0) {
            Scenes.Register();
            Engine.LoadScene(scene);
        }
    }

    protected string Output => _output.ToString();

    /// <summary>How many lines of the log so far contain the text.</summary>
    protected int Count(string text) => Regex.Matches(Output, Regex.Escape(text)).Count;

    protected static void Run(params string[] lines) {
        foreach (string line in lines) {
            Host.Run(line);
        }
    }

    protected static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    public void Dispose() {
        Engine.Reset();
        Console.SetOut(_console);
        File.Delete(_prefs);
    }
}
