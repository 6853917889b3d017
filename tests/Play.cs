// Starts the game the way the host does, from a clean engine, and plays it.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>A fresh engine with the host's scenes, at the given scene; before runs first.</summary>
    public static void From(int scene, Action before = null)
    {
        Engine.Reset();
        Scenes.Register();
        if (before != null) before();
        Engine.LoadLevel(scene);
    }

    /// <summary>From the scene until the player has control (the tutorial's story tapped through).</summary>
    public static void ToControl(int scene)
    {
        From(scene);
        Wait(6);
        if (scene == 1)
        {
            for (int i = 0; i < 3; i++) Tap("Jump");
            Wait(1);
        }
        Assert.True(PlayerMove.instance.canControl);
    }

    public static void Wait(float seconds) { Engine.Run(seconds); }

    public static void Tap(string button)
    {
        Input.SetButton(button, true);
        Engine.Step();
        Input.SetButton(button, false);
        Engine.Step();
    }

    /// <summary>A click at a point of the 960 x 544 screen, top-left origin, and the next frame.</summary>
    public static void Click(float x, float y)
    {
        Input.Click(x, Screen.height - y);
        Engine.Step();
        Engine.Step();
    }

    public static GameObject Find(string name) { return GameObject.Find(name); }
    public static GameObject Player { get { return Find("Player"); } }

    /// <summary>Puts the player at a point, at rest, with its move target updated there.</summary>
    public static void Teleport(float x, float y, float z)
    {
        for (int i = 0; i < 2; i++)
        {
            if (i == 1) Engine.Step();
            Player.transform.position = new Vector3(x, y, z);
            Player.rigidbody.velocity = Vector3.zero;
        }
    }

    public static bool Shows(string text) { return GUI.screen.Any(d => d.text == text); }
    public static GUIDrawn Drawn(string texture) { return GUI.screen.FirstOrDefault(d => d.texture == texture); }
}
