using UnityEngine;

public static class Util
{
    /// <summary>
    /// Reads 0xRRGGBBAA as a colour.
    /// </summary>
    public static Color ColorFromHex(uint rgba)
    {
        return new Color((rgba >> 24 & 0xFF) / 255f, (rgba >> 16 & 0xFF) / 255f, (rgba >> 8 & 0xFF) / 255f, (rgba & 0xFF) / 255f);
    }
}
