using System.Globalization;
using UnityEngine;

namespace Teldelix.Combustion.Extensions
{
    /// <summary>
    /// Extension methods for Unity's <see cref="UnityEngine.Color"/> and <see cref="UnityEngine.Color32"/> objects.
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// Compares <paramref name="color"/>'s RGB values to <paramref name="other"/>, using an <paramref name="epsilon"/> for
        /// comparing determining whether they are sufficiently similar.
        /// </summary>
        /// <remarks>
        /// We define <paramref name="epsilon"/> as such, because many images exclude channel-specific information. As such, certain channels
        /// may not align 1:1. In this context, we can test for similarity, rather than random values.
        /// </remarks>
        public static bool ApproximatelyRGB( this Color32 color, Color32 other, int epsilon )
        {
            // Alpha is ignored. The byte fields are promoted to int, so the difference cannot wrap
            // around.
            var er = Mathf.Abs( color.r - other.r );
            var eg = Mathf.Abs( color.g - other.g );
            var eb = Mathf.Abs( color.b - other.b );
            // A negative epsilon is treated as 0, meaning only an exact RGB match passes.
            epsilon = Mathf.Max( 0, epsilon );

            return er <= epsilon && eg <= epsilon && eb <= epsilon;
        }

        /// <summary>
        ///   Converts <paramref name="color" /> to its hex color value as a <see cref="string" /> by zeroing the alpha
        ///   channel.
        /// </summary>
        /// <param name="color">
        ///   This <see cref="Color32" /> instance.
        /// </param>
        /// <returns>
        ///   The hex string representation of of the current <see cref="Color32" /> zeroing the alpha channel.
        /// </returns>
        public static string ToHex(this Color32 color)
        {
            // Alpha is left out, so the output is always 6 hex digits. For example, (255,0,16)
            // gives "FF0010".
            string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
            return hex;
        }

        /// <summary>
        ///   Converts <paramref name="color" /> to its hex color value as a <see cref="string" /> by zeroing the alpha
        ///   channel.
        /// </summary>
        /// <param name="color">
        ///   This <see cref="Color" /> instance.
        /// </param>
        /// <returns>
        ///   The hex string representation of of the current <see cref="Color" /> zeroing the alpha channel.
        /// </returns>
        public static string ToHex( this Color color )
        {
            // The implicit conversion rounds each channel from the 0 to 1 range to a byte from 0
            // to 255.
            Color32 c = color;
            string hex = c.r.ToString( "X2" ) + c.g.ToString( "X2" ) + c.b.ToString( "X2" );
            return hex;
        }

        /// <summary>
        ///   String representation of the values of the current <see cref="Color" />.
        /// </summary>
        /// <param name="color">
        ///   This <see cref="Color" /> instance.
        /// </param>
        /// <returns>
        ///   A string describing the values channel values of the current <see cref="Color" />.
        /// </returns>
        public static string ToString(this Color color)
        {
            // Color already has an instance ToString, which wins over this extension in normal
            // call syntax. It runs only when called statically.
            return string.Format("R: {0}, G: {1}, B: {2}, A: {3}", color.r.ToString(), color.g.ToString(), color.b.ToString(), color.a.ToString());
        }

        /// <summary>
        /// String representation of the values of the current <see cref="Color32"/>.
        /// </summary>
        /// <param name="color">This <see cref="Color32"/> instance.</param>
        /// <returns>A string describing the values channel values of the current <see cref="Color32"/>.</returns>
        public static string ToString(this Color32 color)
        {
            return string.Format("R: {0}, G: {1}, B: {2}, A: {3}", color.r.ToString(), color.g.ToString(), color.b.ToString(), color.a.ToString());
        }

        /// <summary>
        ///   Converts the hexadecimal representation of an RGB value into a <see cref="UnityEngine.Color" />
        /// </summary>
        /// <param name="source">
        ///   Hex value string
        /// </param>
        /// <returns>
        ///   <see cref="UnityEngine.Color" /> equivalent of the original hex string
        /// </returns>
        public static Color ToColorRGB(this string source)
        {
            if(string.IsNullOrEmpty(source))
                return Color.white;

            // Expects exactly "RRGGBB" with no '#'. A shorter string throws and extra characters
            // are ignored.
            var red = byte.Parse(source.Substring(0, 2), NumberStyles.HexNumber);
            var green = byte.Parse(source.Substring(2, 2), NumberStyles.HexNumber);
            var blue = byte.Parse(source.Substring(4, 2), NumberStyles.HexNumber);
            return new Color32(red, green, blue, byte.MaxValue);
        }

        /// <summary>
        ///   Converts the hexadecimal representation of an ARGB value into a <see cref="UnityEngine.Color" />
        /// </summary>
        /// <param name="source">
        ///   Hex value string
        /// </param>
        /// <returns>
        ///   <see cref="UnityEngine.Color" /> equivalent of the original hex string
        /// </returns>
        public static Color ToColorARGB(this string source)
        {
            if(string.IsNullOrEmpty(source))
                return Color.white;

            // Alpha comes first here. For example, "80FF0000" is red at about half opacity.
            var alpha = byte.Parse(source.Substring(0, 2), NumberStyles.HexNumber);
            var red = byte.Parse(source.Substring(2, 2), NumberStyles.HexNumber);
            var green = byte.Parse(source.Substring(4, 2), NumberStyles.HexNumber);
            var blue = byte.Parse(source.Substring(6, 2), NumberStyles.HexNumber);
            return new Color32(red, green, blue, alpha);
        }

        /// <summary>
        ///   Finds the average the color values in a collection of <see cref="UnityEngine.Color" />
        /// </summary>
        /// <param name="colors">Collection of <see cref="UnityEngine.Color" /></param>
        /// <returns><see cref="UnityEngine.Color" /> representing the average color of the collection</returns>
        public static Color GetAverageColor( this Color[] colors )
        {
            return GetAverageColor( colors, 1 );
        }

        /// <summary>
        ///   Finds the average the color values in a collection of <see cref="UnityEngine.Color" />
        /// </summary>
        /// <param name="quality">Defines the resolution of collection iteration</param>
        /// <param name="colors">Collection of <see cref="UnityEngine.Color" /></param>
        /// <returns><see cref="UnityEngine.Color" /> representing the average color of the collection</returns>
        public static Color GetAverageColor( this Color[] colors, int quality )
        {
            var count           = 0;
            var x               = 0;
            var r               = 0f;
            var g               = 0f;
            var b               = 0f;
            
            // quality is the sampling stride. For example, 2 averages the elements at even indices
            // only. It must be positive, or the loop never ends.
            for (x = 0; x < colors.Length; x += quality)
            {
                if (x >= colors.Length)
                    break;

                r += colors[x].r;
                g += colors[x].g;
                b += colors[x].b;
                ++count;
            }

            // With an empty array, count is 0 and the division gives NaN channels. Alpha is always
            // 1.
            r /= count;
            g /= count;
            b /= count;

            return new Color(r, g, b);
        }
    }
}
