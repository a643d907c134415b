using UnityEngine;

namespace Teldelix.Combustion.Extensions
{
    /// <summary>
    /// Extension methods for the <see cref="UnityEngine.Animation"/> object.
    /// </summary>
    public static class AnimationExtensions
    {
        /// <summary>
        /// Fetches the animation clip named <paramref name="clipName"/> and samples the
        /// animation property values at time <paramref name="time"/> on <paramref name="animation"/>.
        /// </summary>
        /// <remarks>
        /// Uses animation preview therefore has no effects on active animations or game state. Untouched properties in
        /// animation clips remain unmodified.
        /// This function is useful for extracting information about an animation at a given point in time, without having
        /// to use Play or animation queue which would in turn affect the animation state.
        /// </remarks>
        public static void SampleClipAtTime(this Animation animation, string clipName, float time)
        {
            var clipState = animation[clipName];
            if (clipState != null)
            {
                clipState.time = time;
                // A near-zero speed keeps Play from advancing the time just set before Sample
                // runs.
                clipState.speed = 0.0001f;
                animation.Play(clipName);
                animation.Sample();
                // Speed is reset to 1 rather than to its earlier value, so a custom clip speed is
                // lost.
                clipState.speed = 1f;
                animation.Stop();
            }
        }

        /// <summary>
        ///   Fetches the animation clip named <paramref name="clipName"/> and samples the
        ///   animation property values at the end point of the clip on <paramref name="animation"/>.
        /// </summary>
        /// <remark>
        ///   Uses animation preview therefore has no effects on active animations or game state. Untouched properties in
        ///   animation clips remain unmodified. This function is useful for extracting information about an animation at
        ///   a given point in time, without having to use Play or animation queue which would in turn affect the animation
        ///   state.
        /// </remark>
        public static void SampleEndOfClip(this Animation animation, string clipName)
        {
            var clipState = animation[clipName];
            if (clipState)
            {
                // Samples slightly before the clip's length, to stay inside the clip rather than
                // at its exact end.
                animation.SampleClipAtTime(clipName, clipState.length - 0.0001f);
            }
        }
    }
}
