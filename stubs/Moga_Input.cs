// Stand-in for the MOGA game pad plug-in (a device): the game's button and axis names are mapped
// to pad codes, and reads go through that map. No pad is connected, so it rests unless the host
// or a test presses a pad code or moves a pad axis (the stand-in-only Press and SetAxis).
using System.Collections.Generic;
using UnityEngine;

public static class Moga_Input
{
    public enum MOGAAxis { AXIS_X, AXIS_Y, AXIS_Z, AXIS_RZ }
    public enum MOGAKeyCode { BUTTON_A, BUTTON_B, BUTTON_X, BUTTON_Y, BUTTON_MENU }

    private static Dictionary<string, MOGAAxis> axisNames = new Dictionary<string, MOGAAxis>();
    private static Dictionary<string, MOGAKeyCode> buttonNames = new Dictionary<string, MOGAKeyCode>();
    private static Dictionary<MOGAAxis, float> axes = new Dictionary<MOGAAxis, float>();
    private static Dictionary<MOGAKeyCode, bool> held = new Dictionary<MOGAKeyCode, bool>();
    private static Dictionary<MOGAKeyCode, int> downFrame = new Dictionary<MOGAKeyCode, int>(), upFrame = new Dictionary<MOGAKeyCode, int>();

    public static void RegisterInputAxis(string name, MOGAAxis axis) { axisNames[name] = axis; }
    public static void RegisterInputButton(string name, MOGAKeyCode code) { buttonNames[name] = code; }

    public static float GetAxisRaw(string name)
    {
        MOGAAxis axis;
        float v;
        return axisNames.TryGetValue(name, out axis) && axes.TryGetValue(axis, out v) ? v : 0;
    }

    public static bool GetButton(string name) { MOGAKeyCode code; bool v; return buttonNames.TryGetValue(name, out code) && held.TryGetValue(code, out v) && v; }
    public static bool GetButtonDown(string name) { return OnThisFrame(downFrame, name); }
    public static bool GetButtonUp(string name) { return OnThisFrame(upFrame, name); }

    private static bool OnThisFrame(Dictionary<MOGAKeyCode, int> frames, string name)
    {
        MOGAKeyCode code;
        int f;
        return buttonNames.TryGetValue(name, out code) && frames.TryGetValue(code, out f) && f == Time.frameCount;
    }

    /// <summary>Stand-in only: presses or releases a pad button, seen on the next frame.</summary>
    public static void Press(MOGAKeyCode code, bool down)
    {
        bool was;
        held.TryGetValue(code, out was);
        if (down != was) (down ? downFrame : upFrame)[code] = Time.frameCount + 1;
        held[code] = down;
    }

    /// <summary>Stand-in only: moves a pad axis.</summary>
    public static void SetAxis(MOGAAxis axis, float value) { axes[axis] = value; }
}
