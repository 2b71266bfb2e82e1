// Stand-in for the loader's (BepInEx 6) settings file: [Section] headers, each setting's description as a
// comment line, then Key = value, numbers in the invariant culture.
using System.Globalization;

namespace BepInEx.Configuration;

public class ConfigFile(string path)
{
    private readonly Dictionary<(string Section, string Key), string> fileValues = Read(path);
    private readonly List<(string Section, string Key, string Description, Func<object> Value)> settings = new();

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
        Bind(section, key, defaultValue, new ConfigDescription(description, null));

    // Gives the value in the file, else the default, within the setting's range, and writes the file.
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
    {
        var entry = new ConfigEntry<T>(this, configDescription.AcceptableValues);
        // Binding the same section and key twice adds a second setting here, so the key is written
        // twice; BepInEx hands back the entry already bound.
        settings.Add((section, key, configDescription.Description, () => entry.Value));
        var value = defaultValue;
        try
        {
            if (fileValues.TryGetValue((section, key), out var text))
            {
                value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
        }
        catch (FormatException)
        {
        }

        entry.Value = value;
        return entry;
    }

    internal void Save()
    {
        var lines = new List<string>();
        foreach (var group in settings.GroupBy(setting => setting.Section))
        {
            lines.AddRange([$"[{group.Key}]", ""]);
            foreach (var (_, key, description, value) in group)
            {
                lines.AddRange([$"# {description}", $"{key} = {Convert.ToString(value(), CultureInfo.InvariantCulture)}", ""]);
            }
        }

        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllLines(path, lines);
    }

    private static Dictionary<(string Section, string Key), string> Read(string path)
    {
        var values = new Dictionary<(string Section, string Key), string>();
        var section = "";
        foreach (var line in File.Exists(path) ? File.ReadAllLines(path).Select(line => line.Trim()) : [])
        {
            if (line.StartsWith('[') && line.EndsWith(']'))
            {
                section = line[1..^1].Trim();
            }
            else if (!line.StartsWith('#') && line.IndexOf('=') is var split and > 0)
            {
                values[(section, line[..split].Trim())] = line[(split + 1)..].Trim();
            }
        }

        return values;
    }
}

public sealed class ConfigEntry<T>(ConfigFile file, AcceptableValueBase range)
{
    public T Value
    {
        get;
        set
        {
            field = range == null ? value : (T)range.Clamp(value);
            file.Save();
        }
    }
}

public record ConfigDescription(string Description, AcceptableValueBase AcceptableValues);

public abstract class AcceptableValueBase
{
    public abstract object Clamp(object value);
}

/// <summary>
/// This stub accepts a minimum above the maximum, unlike BepInEx, which throws.
/// </summary>
public class AcceptableValueRange<T>(T minValue, T maxValue) : AcceptableValueBase where T : IComparable
{
    public override object Clamp(object value) =>
        minValue.CompareTo(value) > 0 ? minValue : maxValue.CompareTo(value) < 0 ? maxValue : value;
}
