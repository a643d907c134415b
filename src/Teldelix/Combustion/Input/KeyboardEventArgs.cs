using UnityEngine;

namespace Teldelix.Combustion.Input
{
    /// <summary>
    /// Contains information about a soft keyboard event.
    /// </summary>
    public class KeyboardEventArgs : InputEventArgs
    {
        // The string value of the keyboard input.
        private string _inputString;

        // Flag to determine if the text entry was cancelled.
        private bool _wasCancelled;

        // The rectable that the keyboard takes up on the screen.
        private Rect _area;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventType">The type of event.</param>
        public KeyboardEventArgs(int eventType) : base(eventType)
        {
        }

        /// <summary>
        /// The value of the keyboard input.
        /// </summary>
        public string InputString {
            get {
                return _inputString;
            }
            set {
                // Keyboard events are created with object initializers, so these properties need
                // setters.
                _inputString = value;
            }
        }

        /// <summary>
        /// Flag determining whether the user cancelled text input.
        /// </summary>
        public bool WasCancelled {
            get {
                return _wasCancelled;
            }
            set {
                _wasCancelled = value;
            }
        }

        /// <summary>
        /// The area of the screen that the keyboard is taking up.
        /// </summary>
        public Rect Area {
            get {
                return _area;
            }
            set {
                // The keyboard processor always sends an empty rectangle.
                _area = value;
            }
        }
    }
}
