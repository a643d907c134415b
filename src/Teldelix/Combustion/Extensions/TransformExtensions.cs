using UnityEngine;

namespace Teldelix.Combustion.Extensions
{
    /// <summary>
    /// A collection of functions for working with and modifying transforms
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// Resets the supplied transform's position, rotation, and scale to their original values.
        /// </summary>
        /// <param name="transform">The transform to reset.</param>
        public static void ResetTransforms(this Transform transform)
        {
            // This sets world-space values. On a child object the local values that result depend
            // on the parent.
            transform.position = Vector3.zero;
            transform.eulerAngles = Vector3.zero;
            // Scale is always local, because a transform has no settable world scale.
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Resets the supplied transform's local position, local rotation, and local scale to their original values.
        /// </summary>
        /// <param name="transform">The transform to reset.</param>
        public static void ResetLocalTransforms(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = Vector3.one;
        }
    }
}
