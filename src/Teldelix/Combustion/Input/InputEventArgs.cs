using System;

namespace Teldelix.Combustion.Input
{
    /// <summary>
    /// This is the base for input events. EventType decides which subscribers MultiEventObserver
    /// calls.
    /// </summary>
    public abstract class InputEventArgs : EventArgs
    {
        /// <summary>
        /// Each processor defines its own event type numbers, for example 5 and 6 for the keyboard.
        /// </summary>
        private int _eventType;

        public InputEventArgs(int eventType)
        {
            _eventType = eventType;
        }

        public int EventType {
            get {
                return _eventType;
            }
        }
    }
}
