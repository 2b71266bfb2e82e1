// Stands in for the loader and the game: loads the plug-in as the loader does, then runs one 0.5 s frame a line of
// input, whose words are key names, a number (the game's own jump height) or "menu" (the game leaves gameplay).
using System.Globalization;
using AbyssJumpers;
using UnityEngine;

GameplayControls.Instance = new GameplayControls { jumpHeight = 2f };
new AbyssJumpersPlugin().Load();

while (Console.ReadLine() is { } line)
{
    var keysDown = new List<KeyCode>();
    foreach (var word in line.Split(' ', '\t', StringSplitOptions.RemoveEmptyEntries))
    {
        if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var height))
        {
            (GameplayControls.Instance ??= new GameplayControls()).jumpHeight = height;
        }
        else if (word.Equals("menu", StringComparison.OrdinalIgnoreCase))
        {
            GameplayControls.Instance = null;
        }
        else if (Enum.TryParse(word, ignoreCase: true, out KeyCode key) && Enum.IsDefined(key))
        {
            keysDown.Add(key);
        }
        else
        {
            Console.WriteLine($"'{word}' is no key name, number or menu; ignored.");
        }
    }

    Engine.RunFrame(0.5f, keysDown);
    Console.WriteLine(GameplayControls.Instance == null
        ? "No GameplayControls (not in gameplay)"
        : $"Jump height: {GameplayControls.Instance.jumpHeight.ToString(CultureInfo.InvariantCulture)}");
}
