using System;
using UnityEngine;

namespace Teldelix.Dalvatia.Defines
{
    /// <summary>
    /// Provides constants for passport related values.
    /// </summary>
    public static class PassportDefines
    {
        #region Variables

        /// <summary>
        /// The height of the tray when the passport is stamped from the bottom up starting on the left.
        /// </summary>
        public static readonly float TrayHeightLeft = 400f;

        /// <summary>
        /// The height of the tray when the passport is stamped from the bottom up starting on the right.
        /// </summary>
        public static readonly float TrayHeightRight = 350f;

        /// <summary>
        /// The width of the tray.
        /// </summary>
        public static readonly float TrayWidth = 130f;

        #endregion

        #region Enum

        /// <summary>
        /// Defines the different sizes of stamps that the passport can have.
        /// </summary>
        public enum eStampSize
        {
            /// <summary>
            /// Indicates that the airport's stamp should be the first class airport stamp.
            /// </summary>
            FIRST_CLASS,

            /// <summary>
            /// Indicates that the stamp should be the small size.
            /// </summary>
            SMALL,

            /// <summary>
            /// Indicates that the stamp should be the medium size.
            /// </summary>
            MEDIUM,

            /// <summary>
            /// Indicates that the stamp should be the large size.
            /// </summary>
            LARGE,

            /// <summary>
            /// Indicates that the stamp should be the extra large size.
            /// </summary>
            XLARGE,
        }

        #endregion

        #region Static Variables

        /// <summary>
        /// Stores the radius values for each of the stamps which we lovingly refer to as "A Stamp of Service" 
        /// </summary>
        private static readonly float[] _stampRadius = { 35f, 40f, 47.5f, 55f, 62.5f };

        /// <summary>
        /// Stores the values for the maximum offset between two stamps for all known sizes.
        /// </summary>
        private static readonly float[,] _stampOffsetMatrix = 
        { 
            { 35f, 24.5f, 15.5f, 10f, 6f }, 
            { 24.5f, 18f, 11.5f, 7f, 4.5f }, 
            { 15.5f, 11.5f, 7.5f, 4.5f, 2f }, 
            { 10f, 7f, 4.5f, 2.5f, 1f }, 
            { 6f, 4.5f, 2f, 1f, 0.5f } 
        };

        #endregion

        #region Methods

        /// <summary>
        /// Gets the stamp radius for the specified stamp.
        /// </summary>
        /// <param name="stampSize">The stamp size enumerator to get the radius of.</param>
        /// <returns>The radius of the stamp.</returns>
        public static float GetStampRadius(eStampSize stampSize)
        {
            // The enum's numeric order is the array index. FIRST_CLASS=0 gives 35, XLARGE=4 gives
            // 62.5. Adding or reordering members without updating both arrays shifts every value
            // or throws IndexOutOfRangeException.
            return _stampRadius[(int)stampSize];
        }

        /// <summary>
        /// Gets the stamp diameter for the specified stamp.
        /// </summary>
        /// <param name="stampSize">The stamp size enumerator to get the radius of.</param>
        /// <returns>The diameter of the stamp.</returns>
        public static float GetStampDiameter(eStampSize stampSize)
        {
            // Always twice the radius. For example, MEDIUM gives 47.5 * 2 = 95.
            return _stampRadius[(int)stampSize] * 2;
        }

        /// <summary>
        /// Gets the maximum close offset from the specified stamps.
        /// </summary>
        /// <param name="stamp1">The first stamp in the pair.</param>
        /// <param name="stamp2">The second stamp in the pair.</param>
        /// <returns>The close offset of the two.</returns>
        public static float GetStampOffset(eStampSize stamp1, eStampSize stamp2)
        {
            // The matrix is symmetric, so argument order does not matter. For example, SMALL with
            // LARGE and LARGE with SMALL both give 7. Offsets shrink as either stamp grows, down
            // to 0.5 for two XLARGE stamps.
            return _stampOffsetMatrix[(int)stamp1, (int)stamp2];
        }

        #endregion
    }
}
