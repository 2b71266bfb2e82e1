// Stand-in for the loader's (BepInEx 6) log source: one line to standard output with the level and the source's name.
namespace BepInEx.Logging;

public class ManualLogSource(string sourceName)
{
    public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");

    public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");
}
