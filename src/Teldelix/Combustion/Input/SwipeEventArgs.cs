using UnityEngine;

namespace Teldelix.Combustion.Input
{
    /// <summary>
    /// A custom EventArgs class used to invoke a swipe gesture.
    /// </summary>
    public class SwipeEventArgs : InputEventArgs
    {
        // Where the swipe started from.
        private Vector2 _startPosition;

        // Where the swiped ended.
        private Vector2 _endPosition;

        // The amount that the swipe position changed along each axis.
        private Vector2 _delta;

        // How long, in seconds, it took to complete the gesture.
        private float _duration;

        // How fast the gesture occurred.
        private float _speed;

        // The pointer id for the event.
        private int _pointerId;

        /// <summary>
        /// The swipe event types, numbered as InputEventType numbers them.
        /// </summary>
        public static class SwipeType
        {
            public const int Complete = (int)InputEventType.SwipeEnd;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventType">The type of event to be invoked.</param>
        public SwipeEventArgs(int eventType) : base(eventType)
        {
        }

        /// <summary>
        /// The starting point of the swipe.
        /// </summary>
        public Vector2 StartPosition {
            // The position fields use the coordinates the sender supplies. Delta is kept
            // separately and is not worked out from the start and end points here.
            get {
                return _startPosition;
            }
            set {
                _startPosition = value;
            }
        }

        /// <summary>
        /// The ending point of the swipe.
        /// </summary>
        public Vector2 EndPosition {
            get {
                return _endPosition;
            }
            set {
                _endPosition = value;
            }
        }

        /// <summary>
        /// The change in direction from the last event.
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
        /// How long, in seconds, it took to complete the gesture.
        /// </summary>
        public float Duration {
            get {
                return _duration;
            }
            set {
                _duration = value;
            }
        }

        /// <summary>
        /// How fast the gesture occurs.
        /// </summary>
        public float Speed {
            // Speed is stored as set and not derived from Delta and Duration, so the sender has to
            // keep them consistent.
            get {
                return _speed;
            }
            set {
                _speed = value;
            }
        }

        /// <summary>
        /// The ID of the touch that originated this event.
        /// </summary>
        public int PointerId {
            get {
                return _pointerId;
            }
            set {
                _pointerId = value;
            }
        }

        public override string ToString()
        {
            // The format string never closes its opening bracket, so output ends after the pointer
            // ID.
            return string.Format(
                "[SwipeEventArgs: StartPosition={0}, EndPosition={1}, Delta={2}, Duration={3}, Speed={4}, PointerId={5}",
                _startPosition,
                _endPosition,
                _delta,
                _duration,
                _speed,
                _pointerId );
        }
    }
}
