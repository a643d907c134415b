using Teldelix.Combustion.UI;
using static Teldelix.Dalvatia.Defines.GameEvents;
using UnityEngine;

namespace Teldelix.Dalvatia
{
    public class GameUtils
    {
        /// <summary>
        /// Each character is drawn independently from the set, so repeats are possible. A length of
        /// 0 or less returns an empty string.
        /// </summary>
        public static string RandomString(int length)
        {
            const string valid = "ABCDEFGHJKLMNPQRSTUWXWZ12346789";
            string res = string.Empty;
            for (int i = 0; i < length; ++i)
            {
                res += valid[Random.Range(0, valid.Length)];
            }
            return res;
        }

        /// <summary>
        /// Returns a scale multiplier for the specified RectTransform.
        /// </summary>
        /// <param name="reference"> The RectTransform to compare against a standard height. </param>
        public static float GetCanvasScale(RectTransform reference)
        {
            float standardHeight = reference.rect.height;
            float userHeight = Screen.height;

            // This is the reference height divided by the screen height. For example, a rect 1080
            // high on a 2160-pixel screen gives 0.5.
            return standardHeight / userHeight;
        }

        /// <summary>
        /// Returns the Cast equivalent of the layer specified.
        /// </summary>
        /// <param name="layerName"> The layer that needs the Cast equivalent. </param>
        public static string GetCastEquivalentLayer(string layerName)
        {
            switch (layerName)
            {
                case "UIHUD":
                    return "CastHUD";
                case "UILoading":
                    return "CastLoading";
                case "UIModals":
                    return "CastModals";
                case "UIScreens":
                    return "CastScreens";
                // UIViews and any unrecognised layer both map to CastScreens.
                case "UIViews":
                    return "CastScreens";
                default:
                    return "CastScreens";
            }
        }

        /// <summary>
        /// Finds first camera with the specified tag, otherwise returns null.
        /// </summary>
        /// <param name="tag"> The tag to find in the cameras. </param>
        /// <returns> Returns the found camera, otherwise returns null. </returns>
        public static Camera FindCameraWithTag(string tag)
        {
            // A null or empty tag returns null without searching.
            if (string.IsNullOrEmpty(tag))
            {
                return null;
            }

            Camera[] cameras = Object.FindObjectsOfType<Camera>();
            // If several cameras share the tag, the first one returned by FindObjectsOfType wins.
            foreach (Camera camera in cameras)
            {
                if (camera.tag.Equals(tag))
                {
                    return camera;
                }
            }

            return null;
        }

        #region GameTimer Helpers

        /// <summary>
        /// Every value currently gets the default timer length.
        /// </summary>
        public static float GetTimerDuration(Game eventType)
        {
            switch (eventType)
            {
                default:
                    return GameDefines.Timer.DEFAULT_TIMER_LENGTH;
            }
        }

        public static float GetTimerDuration(Host eventType)
        {
            switch (eventType)
            {
                default:
                    return GameDefines.Timer.DEFAULT_TIMER_LENGTH;
            }
        }

        #endregion GameTimer Helpers
    }

} // namespace Teldelix.Dalvatia
