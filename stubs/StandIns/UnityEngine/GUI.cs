// Stand-in for the engine's (UnityEngine) GUI; in place of a renderer, GUI.Label writes one line to standard output.
using static System.FormattableString;

namespace UnityEngine;

public static class GUI
{
    public static void Label(Rect position, string text, GUIStyle style)
    {
        var (x, y, width, height) = position;
        var (r, g, b, a) = style.normal.textColor;
        Console.WriteLine(Invariant($"[GUI.Label] ({x}, {y}, {width}x{height}) RGBA({r:0.000}, {g:0.000}, {b:0.000}, {a:0.000}) {text}"));
    }
}

public record struct Rect(float x, float y, float width, float height);

public record struct Color(float r, float g, float b, float a)
{
    public Color(float r, float g, float b) : this(r, g, b, 1f) { }
}

public enum TextAnchor
{
    MiddleLeft = 3,
}

public class Font
{
    public static Font CreateDynamicFontFromOSFont(string[] fontNames, int size) => new();
}

public class GUIStyleState
{
    public Color textColor;
}

public class GUIStyle
{
    public GUIStyle() { }

    // Copies the style, its normal state included.
    public GUIStyle(GUIStyle other)
    {
        font = other.font;
        fontSize = other.fontSize;
        alignment = other.alignment;
        normal.textColor = other.normal.textColor;
    }

    public Font font;
    public int fontSize;
    public TextAnchor alignment;
    public GUIStyleState normal = new();
}
