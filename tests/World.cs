// Each test starts from a fresh world: clean player prefs in a temporary GAME_DATA_DIR, no
// objects, and the scripts' static state as at a new start. The engine world is one per process,
// so the tests run one at a time.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter output = new StringWriter();
    protected readonly Host host;
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

    protected World()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Environment.SetEnvironmentVariable("ABTEST_VALUES", null);
        Engine.Output = null;
        NewProcess();
        host = new Host(output);
    }

    /// <summary>Empties the world and sets the scripts' statics as a new process has them.</summary>
    static void NewProcess()
    {
        Type[] scripts = typeof(GameController).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains('<')).ToArray();
        foreach (Type t in scripts) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
        Engine.Reset();
        foreach (Type t in scripts)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            // The runtime runs a type initializer once; calling its code again starts it anew.
            if (t.TypeInitializer != null) unsafe { ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())(); }
        }
    }

    /// <summary>Quits, saving the prefs as the engine does, and starts the game again.</summary>
    protected void Restart()
    {
        PlayerPrefs.Save();
        NewProcess();
        StartGame();
    }

    public void Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
    }

    /// <summary>Builds the main scene and runs a second of frames, as the example host does.</summary>
    protected void StartGame()
    {
        MainScene.Build();
        Engine.Frames(60);
    }

    /// <summary>Runs commands as typed into the example host; returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands) host.Run(command);
        return output.ToString();
    }

    protected static T Get<T>(string name) => Host.Find(name).GetComponent<T>();
    protected static bool Logged(string text) => Engine.Log.Any(line => line != null && line.Contains(text));
    protected static int Count(string text) => Engine.Log.Count(line => line != null && line.Contains(text));
    protected static bool Active(string name) => Host.Find(name) != null;
    protected static void NoException() => Assert.DoesNotContain(Engine.Log, line => line != null && line.StartsWith("Error"));
}
