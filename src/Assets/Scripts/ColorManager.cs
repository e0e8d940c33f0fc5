/*
 * Singleton palette that hands out a random palette color re-lit to a requested brightness. The
 * palette can be swapped at runtime.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorManager : MonoBehaviour
{
    public static ColorManager Instance;

    public List<Color> colors;

    void Awake ()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    internal Color GetRandomColor(float brightness)
    {
        Color color = colors[Random.Range(0, colors.Count)];
        float hue;float saturation;float brightnessBase;
        // Only hue and saturation are kept and V is replaced, e.g. brightness 0.5 turns pure red
        // into (0.5, 0, 0).
        Color.RGBToHSV(color, out hue, out saturation, out brightnessBase);
        color = Color.HSVToRGB(hue, saturation, brightness);
        return color;
    }

    internal void SetColors(List<Color> fireworkColors)
    {
        colors = fireworkColors;
    }
}
