// Starts the main scene, or with "tool IMAGE.png" the tracing tool, then reads commands from
// standard input, one a line, and prints the log as it comes.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Engine.Output = Console.WriteLine;
        if (args.Length > 1 && args[0] == "tool") ToolScene.Build(args[1]);
        else MainScene.Build();
        Engine.Frames(60);
        var host = new Host(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null && host.Run(line)) { }
        // The engine writes the player prefs when the application quits.
        PlayerPrefs.Save();
    }
}
