namespace Teldelix.Combustion.Input
{
        /// <summary>
        /// Defines strongly-named constants used to identify different types
        /// of input events.
        /// </summary>
        public enum InputEventType
        {
                /// <summary>
                /// This event is raised when the user makes a number of touches on the screen and ends the 
                /// gesture by removing all of her touches in unison.
                /// </summary>
                SwipeEnd,

                /// <summary>
                /// This event is raised when a pinching event has been detected between two user touches.
                /// </summary>
                PinchBegin,

                /// <summary>
                /// This event is raised when the pinching gesture has concluded and the user plans to lift off
                /// of her touches.
                /// </summary>
                PinchEnd,

                /// <summary>
                /// This event is raised when the user continues to pinch after a <see cref="InputEvent.PinchBegin"/>
                /// event has been raised.
                /// </summary>
                PinchMove,

                /// <summary>
                /// This event is raised when the keyboard is shown on-screen.
                /// </summary>
                KeyboardBegin,

                /// <summary>
                /// This event is raised when the keyboard has been hidden from the screen.
                /// </summary>
                KeyboardEnd,

                /// <summary>
                /// This event is raised any time that the text in a text field is updated while the keyboard is
                /// on-screen.
                /// </summary>
                KeyboardUpdate,

                /// <summary>
                /// Indicates the starting point for user-defined events.
                /// </summary>
                UserDefined = 100,
        }
}
