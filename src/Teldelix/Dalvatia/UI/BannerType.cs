namespace Teldelix.Dalvatia.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Defines a set of identifiers that can be used to request particular
    /// banners be shown or hidden.
    /// </summary>
    public enum BannerType
    {
        /// <summary>
        /// GO_TO_JAIL is zero, the value an unset banner type takes.
        /// </summary>
        GO_TO_JAIL,
        PASS_GO,
        FREE_PARKING,
        DOUBLES,
        SNEAKY_SWAPPER,
        FULL_SET
    }
}
