// Stand-in for the loader's (BepInEx 6, IL2CPP) plug-in base class: its log, and its settings file under the folder
// the program was started in.
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx.Unity.IL2CPP;

public abstract class BasePlugin
{
    protected BasePlugin()
    {
        var metadata = GetType().GetCustomAttribute<BepInPlugin>();
        Log = new ManualLogSource(metadata.Name);
        Config = new ConfigFile(Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config", metadata.GUID + ".cfg"));
    }

    public ManualLogSource Log { get; }

    public ConfigFile Config { get; }

    public abstract void Load();

    // The engine runs the component every frame.
    public T AddComponent<T>() where T : MonoBehaviour
    {
        var component = (T)Activator.CreateInstance(typeof(T), IntPtr.Zero);
        Engine.Components.Add(component);
        return component;
    }
}
