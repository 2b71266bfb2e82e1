// Stand-in for the loader's BepInEx.Unity.IL2CPP.Utils namespace, which the plug-in imports and calls nothing from.
namespace BepInEx.Unity.IL2CPP.Utils;

internal static class Utils;
