using System;
using UnityEngine;

/// <summary>
/// Fixed set of colours indexed by colour number (shapes use 1 to 4, biomes 0 to 3); each has a
/// lighter pastel tone.
/// </summary>
public class ColourPalette
{
    private Color32[] colours;

    /// <summary>
    /// With no colours given, makes count colours of its own: hues evenly spaced round the colour
    /// wheel from red, so the same count always gives the same palette.
    /// </summary>
    public ColourPalette(int count, Color32[] colours)
    {
        if (colours == null)
        {
            colours = new Color32[count];
            for (int i = 0; i < count; i++)
            {
                colours[i] = hueColour((float)i / count, 0.75f, 0.9f);
            }
        }
        this.colours = colours;
    }

    public Color32 getColour(int colourNum)
    {
        return colours[colourNum];
    }

    /// <summary>
    /// Halfway between the colour and white. For example, (200, 40, 40) gives (227, 147, 147).
    /// </summary>
    public Color32 getPastelColour(int colourNum)
    {
        Color32 colour = colours[colourNum];
        return new Color32((byte)((colour.r + 255) / 2), (byte)((colour.g + 255) / 2), (byte)((colour.b + 255) / 2), colour.a);
    }

    private static Color32 hueColour(float hue, float saturation, float value)
    {
        byte[] channels = new byte[3];
        int[] n = { 5, 3, 1 };
        for (int c = 0; c < 3; c++)
        {
            float k = (n[c] + hue * 6) % 6;
            float f = value - value * saturation * Math.Max(0, Math.Min(Math.Min(k, 4 - k), 1));
            channels[c] = (byte)Math.Round(f * 255);
        }
        return new Color32(channels[0], channels[1], channels[2], 255);
    }
}
