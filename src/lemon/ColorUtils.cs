/*
 * Splits a 0xRRGGBB integer into an opaque Color32; for example, 0xFF8000 gives (255, 128, 0,
 * 255), and bits above 24 are ignored.
 */
using UnityEngine;

namespace lemon {
public class ColorUtils {

    public static Color32 FromHex(int hexValue)
    {
        byte R = (byte)((hexValue >> 16) & 0xFF);
        byte G = (byte)((hexValue >> 8) & 0xFF);
        byte B = (byte)((hexValue) & 0xFF);

        return  new Color32(R, G, B, 255);
    }
}
}
