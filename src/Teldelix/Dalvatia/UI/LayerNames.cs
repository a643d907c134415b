/*
 * Layer name strings in two groups: six UI_ names and four CAST_ names.
 */
namespace Teldelix.Dalvatia.UI
{
    using UnityEngine;

    public static class LayerNames
    {
        public const string UI_LOADING = "UILoading";
        public const string UI_DEBUG = "UIDebug";
        public const string UI_MODALS = "UIModals";
        public const string UI_VIEWS = "UIViews";
        public const string UI_SCREENS = "UIScreens";
        public const string UI_HUD = "UIHUD";

        /// <summary>
        /// The CAST_ group has loading, screens, HUD and modals, but no debug or views layer.
        /// </summary>
        public const string CAST_LOADING = "CastLoading";
        public const string CAST_SCREENS = "CastScreens";
        public const string CAST_HUD = "CastHUD";
        public const string CAST_MODALS = "CastModals";
    }
}
