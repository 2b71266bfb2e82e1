/*
 * Drives the jump plugin end to end. Each test runs in a fresh temporary folder that is also the
 * current directory, with console output captured, Engine components cleared and a
 * GameplayControls whose jumpHeight is 2. Each test loads the plugin, optionally after writing a
 * settings file first, then steps frames through Engine.RunFrame with the keys held in that frame.
 * Assertions read the captured log, the live jumpHeight and the settings file the plugin writes
 * back.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

namespace AbyssJumpers.Tests;

// One class, so the tests run one at a time, each in a folder of its own.
public sealed class AbyssJumpersPluginTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly TextWriter consoleOut = Console.Out;
    private readonly StringWriter output = new();

    public AbyssJumpersPluginTests()
    {
        // The plugin's settings file lands under the current directory, which is why SettingsPath
        // is built from folder.
        Directory.SetCurrentDirectory(folder);
        // Fixes number formatting, so that values such as "10.00" are logged with a dot whatever
        // the machine's culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.SetOut(output);
        Engine.Components.Clear();
        GameplayControls.Instance = new GameplayControls { jumpHeight = 2f };
    }

    public void Dispose()
    {
        Console.SetOut(consoleOut);
        // Steps out of the folder first, so the directory being deleted is not the current one.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(folder, recursive: true);
    }

    private string SettingsPath => Path.Combine(folder, "BepInEx", "config", "QuameRio.AbyssJumpers.cfg");

    private static float Height => GameplayControls.Instance!.jumpHeight;

    private void Load(string? settings = null)
    {
        if (settings != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
            File.WriteAllText(SettingsPath, settings);
        }

        new AbyssJumpersPlugin().Load();
    }

    private static void Frame(float deltaTime, params KeyCode[] keysDown) => Engine.RunFrame(deltaTime, keysDown);

    private string TakeOutput()
    {
        var text = output.ToString();
        // Empties the capture, so the next TakeOutput sees only what was written after this call.
        output.GetStringBuilder().Clear();
        return text;
    }

    [Fact]
    public void LoadingWithNoSettingsFileWritesTheDefaultsAndLogsTheLoadLine()
    {
        Load();

        Assert.Contains("[Info   :Abyss Jumpers] Abyss Jumpers v1.0.0 loaded. Jump multiplier: 1.5, toggle key: F1", TakeOutput());
        // Blank and comment lines are filtered out, leaving the section headers and key lines in
        // the order they were written.
        Assert.Equal(
            ["[General]", "JumpMultiplier = 1.5", "MultiplierStep = 0.1", "[Keybinds]", "ToggleKey = F1", "IncreaseKey = PageUp", "DecreaseKey = PageDown", "ResetKey = Home"],
            File.ReadAllLines(SettingsPath).Where(line => line != "" && !line.StartsWith('#')));
    }

    [Fact]
    public void KeysAndValuesComeFromTheSettingsFileAndAnUnknownKeyNameFallsBack()
    {
        // The test expects 50 to be clamped to 10.0, lowercase "f2" to be read as F2, the number
        // 122 to be taken as KeyCode.Z, and "Banana" to be replaced by Home with a warning.
        Load("[General]\nJumpMultiplier = 50\nMultiplierStep = 0.5\n[Keybinds]\nToggleKey = f2\nDecreaseKey = 122\nResetKey = Banana\n");

        var log = TakeOutput();
        Assert.Contains("[Warning:Abyss Jumpers] 'Banana' isn't a recognized key name for ResetKey, falling back to Home.", log);
        Assert.Contains("Jump multiplier: 10.0, toggle key: F2", log);
        Frame(0.1f, KeyCode.F2, KeyCode.Z);
        // Toggled on at 10, Z lowers by the step of 0.5 to 9.5, and 2 × 9.5 gives 19.
        Assert.Equal(19f, Height);
        Frame(0.1f, KeyCode.Home);
        Assert.Equal(3f, Height);
    }

    [Fact]
    public void TogglingMultipliesTheGamesOwnJumpHeightAndGivesItBack()
    {
        Load();

        // With the default multiplier of 1.5, the height of 2 becomes 3.
        Frame(0.1f, KeyCode.F1);
        Assert.Equal(3f, Height);
        Assert.Contains("Abyss Jumpers: ON", TakeOutput());
        // A frame with no keys must leave 3 as it is rather than multiply it again.
        Frame(0.1f);
        Assert.Equal(3f, Height);
        Frame(0.1f, KeyCode.F1);
        Assert.Equal(2f, Height);
        Assert.Contains("Abyss Jumpers: OFF", TakeOutput());
    }

    [Fact]
    public void RaisingAndLoweringStayWithinTheRangeAndAreKeptInTheFile()
    {
        Load("[General]\nJumpMultiplier = 9.95\n");

        // 9.95 + 0.1 gives 10.05, which is clamped to 10, so the height is 2 × 10 = 20.
        Frame(0.1f, KeyCode.F1, KeyCode.PageUp);
        Assert.Contains("Jump Multiplier: 10.00", TakeOutput());
        Assert.Equal(20f, Height);
        Frame(0.1f, KeyCode.PageDown);
        Assert.Contains("Jump Multiplier: 9.90", TakeOutput());
        // The lowered value is saved at once and written as 9.9 in the invariant culture.
        Assert.Contains("JumpMultiplier = 9.9", File.ReadAllLines(SettingsPath));
    }

    [Fact]
    public void ResettingSetsTheMultiplierBackToOneAndAHalf()
    {
        Load("[General]\nJumpMultiplier = 3\n");

        Frame(0.1f, KeyCode.F1, KeyCode.Home);
        // A height of 3 shows the reset 1.5 applied to the base of 2, not the file's 3, which
        // would give 6.
        Assert.Equal(3f, Height);
        Assert.Contains("Jump Multiplier: 1.50 (reset)", TakeOutput());
        Assert.Contains("JumpMultiplier = 1.5", File.ReadAllLines(SettingsPath));
    }

    [Fact]
    public void TheLabelIsDrawnOverItsShadowAndGoesAfterTwoAndAHalfSeconds()
    {
        Load();
        TakeOutput();

        // With a zero time step, the label appears in this same frame. The black shadow is drawn
        // first, one pixel right of and below the coloured text.
        Frame(0f, KeyCode.F1);
        Assert.Equal(
            ["[GUI.Label] (13, 1002, 300x24) RGBA(0.000, 0.000, 0.000, 0.800) Abyss Jumpers: ON",
             "[GUI.Label] (12, 1001, 300x24) RGBA(0.824, 0.804, 0.894, 1.000) Abyss Jumpers: ON"],
            TakeOutput().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        Frame(2.25f);
        Assert.Contains("Abyss Jumpers: ON", TakeOutput());
        // Together with the previous frame this makes 2.5 seconds, after which nothing is drawn.
        Frame(0.25f);
        Assert.Equal("", TakeOutput());
    }

    [Fact]
    public void TheBaselineIsTakenAnewWhenTheGameChangesItsJumpHeightOrComesBack()
    {
        Load();
        Frame(0.1f, KeyCode.F1);

        GameplayControls.Instance!.jumpHeight = 4f;
        Frame(0.1f);
        // The game's new 4 becomes the baseline, and 4 × 1.5 gives 6.
        Assert.Equal(6f, Height);

        // New controls that hold what was last written still hold the game's own figure.
        GameplayControls.Instance = null;
        Frame(0.1f);
        GameplayControls.Instance = new GameplayControls { jumpHeight = 6f };
        Frame(0.1f);
        // The value of 6 is multiplied again, giving 6 × 1.5 = 9.
        Assert.Equal(9f, Height);
    }
}
