using UnityEngine;

namespace Teldelix.Combustion.Input
{
    /// <summary>
    /// A custom EventArgs class containing information about a pinch gesture.
    /// </summary>
    public class PinchEventArgs : InputEventArgs
    {
        // The center point of the pinch.
        private Vector2 _center;

        // The change amount of the pinch.
        private Vector2 _delta;

        // How large the pinch area is.
        private float _size;

        /// <summary>
        /// The pinch event types, numbered as InputEventType numbers them.
        /// </summary>
        public static class PinchType
        {
            public const int Start = (int)InputEventType.PinchBegin;
            public const int End = (int)InputEventType.PinchEnd;
            public const int Move = (int)InputEventType.PinchMove;
        }

        /// <summary>
        /// The fields start at their defaults until the sender sets them.
        /// </summary>
        public PinchEventArgs(int eventType) : base(eventType)
        {
        }

        /// <summary>
        /// The center point of the pinch.
        /// </summary>
        public Vector2 Center {
            get {
                return _center;
            }
            set {
                _center = value;
            }
        }

        /// <summary>
        /// The delta position from the previous input event.
        /// </summary>
        public Vector2 Delta {
            get {
                return _delta;
            }
            set {
                _delta = value;
            }
        }

        /// <summary>
        /// The total allocation of the visible screen that this event takes up.
        /// </summary>
        public float Size {
            // This is a single value, so a subscriber has to know what scale the sender used.
            get {
                return _size;
            }
            set {
                _size = value;
            }
        }
    }
}
