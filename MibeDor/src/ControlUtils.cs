/*
 * Chooses black or white text to contrast with a background color, using a weighted brightness
 * score.
 */
using System.Drawing;

namespace MibeDor
{
    public static class ControlUtils
    {
        public static Color ContrastColor(this Color color)
        {
            // The weights sum to 1, so the score runs from 0 to 255. For example, pure red
            // (255,0,0) scores 76.5, which is not above 130, so the result is White.
            double dTmp = 0.3 * color.R + 0.6 * color.G + 0.1 * color.B;
            return (dTmp > 130.0) ? Color.Black : Color.White;
        }
    }
}
