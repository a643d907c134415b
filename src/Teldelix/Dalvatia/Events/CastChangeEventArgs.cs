using Teldelix.Dalvatia.Defines;
using System;

namespace Teldelix.Dalvatia.Events
{
    /// <summary>
    /// Custom event arguments containing properties related to changing the casting state.
    /// </summary>
    internal sealed class CastChangeEventArgs : EventArgs
    {
        #region Constructor

        /// <summary>
        /// Initializes an instance of the <see cref="CastChangeEventArgs"/> class.
        /// As of now the purpose of initializing is basically just to make sure all the properties here
        /// are read-only.
        /// </summary>
        /// <param name="castingAction">The state of the casting session that this event is representing.</param>
        /// <param name="isLocalPlayer">If this event is representing the local player starting or stopping a casting session.</param>
        public CastChangeEventArgs(CastingAction castingAction, bool isLocalPlayer)
        {
            // Both values are set only here, and the private setters keep them fixed after
            // construction. IsLocalPlayer lets handlers tell the local player's own cast change
            // apart from another player's.
            Action = castingAction;
            IsLocalPlayer = isLocalPlayer;
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the casting event that is occurring.
        /// </summary>
        public CastingAction Action { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CastChangeEventArgs"/> represents a change in
        /// the local player's casting state.
        /// </summary>
        public bool IsLocalPlayer { get; private set; }

        #endregion
    }
}
