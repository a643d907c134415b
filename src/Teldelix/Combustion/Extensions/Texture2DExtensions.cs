using System;
using UnityEngine;

namespace Teldelix.Combustion.Extensions
{
    /// <summary>
    /// A collection of functions for working with textures
    /// </summary>
    public static class Texture2DExtensions
    {
        /// <summary>
        /// Gets a rectangle that defines the full region of the texture.
        /// </summary>
        /// <returns>A rectangle that defines the full region of the texture.</returns>
        public static Rect GetFullRect(this Texture2D texture)
        {
            // The rectangle starts at the origin and is measured in pixels, so a 256x128 texture
            // gives (0, 0, 256, 128).
            return new Rect(0.0f, 0.0f, texture.width, texture.height);
        }

        /// <summary>
        /// Determines if a <see cref="TextureFormat">TextureFormat</see> contains an alpha channel.
        /// </summary>
        /// <returns><c>true</c>, if the texture format uses an alpha channel, <c>false</c> otherwise.</returns>
        public static bool UsesAlphaChannel(this Texture2D texture)
        {
            // Every format that is not listed below throws, so a format added to the engine needs
            // its own case here before textures in it can be checked.
            switch (texture.format)
            {
                case TextureFormat.Alpha8:
                case TextureFormat.ARGB4444:
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                case TextureFormat.BGRA32:
                case TextureFormat.DXT5:
                case TextureFormat.RGBA4444:
                case TextureFormat.RGBAHalf:
                case TextureFormat.RGBAFloat:
                case TextureFormat.PVRTC_RGBA2:
                case TextureFormat.PVRTC_RGBA4:
                case TextureFormat.ATC_RGBA8:
                case TextureFormat.ETC2_RGBA1:
                case TextureFormat.ETC2_RGBA8:
                case TextureFormat.ASTC_RGBA_4x4:
                case TextureFormat.ASTC_RGBA_5x5:
                case TextureFormat.ASTC_RGBA_6x6:
                case TextureFormat.ASTC_RGBA_8x8:
                case TextureFormat.ASTC_RGBA_10x10:
                case TextureFormat.ASTC_RGBA_12x12:
                    return true;

                case TextureFormat.RGB24:
                case TextureFormat.RGB565:
                case TextureFormat.R16:
                case TextureFormat.DXT1:
                case TextureFormat.RHalf:
                case TextureFormat.RGHalf:
                case TextureFormat.RFloat:
                case TextureFormat.RGFloat:
                case TextureFormat.YUY2:
                case TextureFormat.PVRTC_RGB2:
                case TextureFormat.PVRTC_RGB4:
                case TextureFormat.ETC_RGB4:
                case TextureFormat.ATC_RGB4:
                case TextureFormat.EAC_R:
                case TextureFormat.EAC_R_SIGNED:
                case TextureFormat.EAC_RG:
                case TextureFormat.EAC_RG_SIGNED:
                case TextureFormat.ETC2_RGB:
                case TextureFormat.ASTC_RGB_4x4:
                case TextureFormat.ASTC_RGB_5x5:
                case TextureFormat.ASTC_RGB_6x6:
                case TextureFormat.ASTC_RGB_8x8:
                case TextureFormat.ASTC_RGB_10x10:
                case TextureFormat.ASTC_RGB_12x12:
                    return false;

                default:
                    throw new ArgumentOutOfRangeException("format", string.Format("UsesAlphaChannel has encountered an unsupported TextureFormat of '{0}'.", texture.format.ToString()));
            }
        }

        #region COLOR

        /// <summary>
        /// Gets the average color of a texture.
        /// </summary>
        /// <returns>The average color of the texture</returns>
        /// <param name="texture">The texture to determine the average color of.</param>
        /// <remarks>Quality indicates how many pixels on each axis to sample.</remarks>
        public static Color GetAverageColor(this Texture2D texture)
        {
            // The default samples 100 pixels along each axis.
            return GetAverageColor(texture, 100);
        }

        /// <summary>
        /// Gets the average color of a texture.
        /// </summary>
        /// <returns>The average color of the texture</returns>
        /// <param name="texture">Texture to determine the average color of.</param>
        /// <param name="quality">How many pixels on each axis of the texture to sample.</param>
        /// <remarks>
        /// For best results run this method before the texture has had it's alpha premultiplied. Although just running it the once
        /// will cache the color
        /// </remarks>
        public static Color GetAverageColor(this Texture2D texture, int quality)
        {
            // This copies the whole pixel array before sampling, which costs width times height
            // colors of memory.
            return texture.GetPixels().GetAverageColor(quality);
        }

        /// <summary>
        /// Combines two textures with an alpha channel.
        /// </summary>
        /// <param name="bottom">The bottom texture.</param>
        /// <param name="top">The top texture.</param>
        public static Texture2D CombineTextures(this Texture2D bottom, Texture2D top)
        {
            Texture2D blended = null;

            // On a size mismatch the caller gets a 1x1 placeholder instead of an exception, so a
            // caller that needs to tell the cases apart has to check the size of the result.
            if (bottom.width != top.width || bottom.height != top.height)
            {
                Debug.LogError("Textures must be the same size to be blended");
                blended = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                // For a 1x1 texture the only pixel in range is (0, 0).
                blended.SetPixel(0, 0, Color.red);
                blended.Apply();
                return blended;
            }

            int bitmapWidth = bottom.width;
            int bitmapHeight = bottom.height;

            // The result is always RGBA32 and has no mipmaps, whatever format the two inputs use.
            blended = new Texture2D(bottom.width, bottom.height, TextureFormat.RGBA32, false);

            var topPixels = top.GetPixels();
            var bottomPixels = bottom.GetPixels();
            Color[] newPixels = new Color[bottomPixels.Length];
            int i = 0;

            for (int y = 0; y < bitmapHeight; y++)
            {
                for (int x = 0; x < bitmapWidth; x++)
                {
                    // GetPixels returns rows in order from the bottom, so the index is the row
                    // times the width plus the column, for example x=3, y=2, width=10 gives 23.
                    i = x + y * bitmapWidth;
                    newPixels[i] = AlphaBlend(topPixels[i], bottomPixels[i]);
                }
            }

            blended.SetPixels(newPixels);
            blended.Apply();

            return blended;
        }

        #region Private Methods

        private static float BlendSubpixel(float top, float bottom, float alphaTop, float alphaBottom)
        {
            // Each channel is the top value weighted by the top alpha plus the bottom value
            // weighted by the bottom alpha and by one minus the top alpha. With top 1, alpha 0.5
            // and bottom 0, alpha 1, this gives 0.5.
            return top * alphaTop + bottom * alphaBottom * (1.0f - alphaTop);
        }

        private static Color AlphaBlend(Color top, Color bottom)
        {
            // The channels are weighted by alpha, so they are divided by the result's alpha.
            var alpha = top.a + bottom.a * (1.0f - top.a);
            if (alpha <= 0.0f)
                return new Color(0.0f, 0.0f, 0.0f, 0.0f);
            return new Color(
               BlendSubpixel(top.r, bottom.r, top.a, bottom.a) / alpha,
               BlendSubpixel(top.g, bottom.g, top.a, bottom.a) / alpha,
               BlendSubpixel(top.b, bottom.b, top.a, bottom.a) / alpha,
               alpha);
        }

        #endregion
        #endregion
        #region EFFECTS

        /// <summary>
        /// Blurs an image.
        /// </summary>
        /// <param name="input">Input.</param>
        /// <param name="radius">Radius.</param>
        /// <param name="iterations">Iterations.</param>
        /// <param name="mipmap">If set to <c>true</c> mipmap.</param>
        public static Texture2D BlurImage(this Texture2D input, int radius, int iterations, bool mipmap)
        {
            var width = input.width;
            var height = input.height;
            var pixels = input.GetPixels();

            for (var i = 0; i < iterations; i++)
            {
                // Half the radius is passed in and truncated toward zero, so a radius of 5 becomes
                // 2. A radius of 0 or 1 is raised to 1.
                pixels = HorizontalBlur(pixels, width, height, Mathf.Max(1, (int)(radius * 0.5f)));
                pixels = VerticalBlur(pixels, width, height, Mathf.Max(1, (int)(radius * 0.5f)));
            }

            // The output is always RGBA32, so SetPixels can write to it whatever format the
            // input uses.
            var output = new Texture2D(width, height, TextureFormat.RGBA32, mipmap);
            output.SetPixels(pixels);
            output.Apply();

            return output;
        }

        /// <summary>
        /// This is a box blur along each row. Only red, green and blue are averaged, and each pixel
        /// keeps its own alpha.
        /// </summary>
        private static Color[] HorizontalBlur(Color[] inputPixels, int width, int height, int radius)
        {
            var outputPixels = new Color[inputPixels.Length];
            int total = 0, index = 0, offset;
            float rr = 0, gg = 0, bb = 0;

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    index = x + y * width;
                    total = 0;
                    rr = 0;
                    gg = 0;
                    bb = 0;

                    // The window covers 2*radius-1 pixels, so a radius of 2 reads from -1 to +1. A
                    // radius of 0 leaves the window empty, total stays 0, and every channel
                    // becomes NaN.
                    for (var j = -radius + 1; j < radius; j++)
                    {
                        offset = index + j;

                        // Only the ends of the whole array are guarded, so near the left and right
                        // edges the window takes in pixels from the next or previous row.
                        if (offset < 0 || offset >= inputPixels.Length)
                        {
                            continue;
                        }

                        rr += inputPixels[offset].r;
                        gg += inputPixels[offset].g;
                        bb += inputPixels[offset].b;

                        total++;
                    }

                    outputPixels[index] = new Color(rr / total, gg / total, bb / total, inputPixels[index].a);
                }
            }

            return outputPixels;
        }

        private static Color[] VerticalBlur(Color[] inputPixels, int width, int height, int radius)
        {
            var outputPixels = new Color[inputPixels.Length];
            int total = 0, index = 0, offset;
            float rr = 0, gg = 0, bb = 0;

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    index = x + y * width;
                    total = 0;
                    rr = 0;
                    gg = 0;
                    bb = 0;

                    for (var j = -radius + 1; j < radius; j++)
                    {
                        // Each step moves by a full row, so j walks up and down the column.
                        // Offsets past the top or bottom row are skipped, which makes the window
                        // smaller at the edges.
                        offset = index + j * width;

                        if (offset < 0 || offset >= inputPixels.Length)
                        {
                            continue;
                        }

                        rr += inputPixels[offset].r;
                        gg += inputPixels[offset].g;
                        bb += inputPixels[offset].b;

                        total++;
                    }

                    outputPixels[index] = new Color(rr / total, gg / total, bb / total, inputPixels[index].a);
                }
            }

            return outputPixels;
        }

        #endregion
    }
}
