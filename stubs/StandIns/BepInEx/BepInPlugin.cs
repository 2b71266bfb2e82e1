// Stand-in for the loader's (BepInEx 6) plug-in attribute.
namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin(string guid, string name, string version) : Attribute
{
    public string GUID => guid;
    public string Name => name;
    public string Version => version;
}
