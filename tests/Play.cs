// Starts the game the way the host does, from a clean engine, and plays it.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>A fresh engine with the host's scenes, at the given scene.</summary>
    public static void From(int scene)
    {
        Engine.Reset();
        Scenes.Register();
        Engine.LoadLevel(scene);
    }

    public static void Wait(float seconds) { Engine.Run(seconds); }

    public static void Tap(string button)
    {
        Input.SetButton(button, true);
        Engine.Step();
        Input.SetButton(button, false);
        Engine.Step();
    }

    /// <summary>A click at a point of the 960 x 544 screen, top-left origin.</summary>
    public static void Click(float x, float y)
    {
        Input.Click(x, Screen.height - y);
        Engine.Step();
    }

    public static GameObject Find(string name) { return GameObject.Find(name); }

    public static bool Shows(string text) { return GUI.screen.Any(d => d.text == text); }
}
