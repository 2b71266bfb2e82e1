// Stand-in for the engine (UnityEngine): input, time, screen and maths as the plug-in calls them, and Engine, a
// frame step for the host program in stubs/Game and the tests (no part of the engine's own API).
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    public static readonly List<MonoBehaviour> Components = new();

    /// <summary>
    /// Sets the frame's keys down and its length, then calls Update, then OnGUI (found by name) on each component.
    /// </summary>
    public static void RunFrame(float deltaTime, IEnumerable<KeyCode> keysDown)
    {
        Input.KeysDown = new HashSet<KeyCode>(keysDown);
        Time.deltaTime = deltaTime;
        foreach (var methodName in new[] { "Update", "OnGUI" })
        {
            foreach (var component in Components)
            {
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                    ?.Invoke(component, null);
            }
        }
    }
}

public class MonoBehaviour
{
    public MonoBehaviour(IntPtr ptr) { }
}

public static class Input
{
    internal static HashSet<KeyCode> KeysDown = new();

    public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
}

public static class Time
{
    public static float deltaTime { get; internal set; }
}

// A 1920 x 1080 screen.
public static class Screen
{
    public static int height => 1080;
}

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
}
