/*
 * Two-finger pinch gestures are turned into Start, Move and End events, with an emulated pinch
 * (Ctrl held while dragging the left mouse button) used in the editor or when multitouch is off.
 * ShouldProcessThisFrame decides whether Process runs, and Process sends each frame to the
 * fake-input or the real-touch path. Both paths keep per-pointer state in one dictionary, created
 * lazily by GetPinchEventData and cleared when a pinch ends. An entry's presence means a pinch is
 * in progress, and that presence is what keeps processing going until End has been dispatched.
 * PreProcess caches the mouse position that the fake path reads, so it has to run before Process
 * in a frame.
 */
using System.Collections.Generic;

using Teldelix.Combustion.Logging;
using Teldelix.Combustion.Utilities;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Teldelix.Combustion.Input
{
    public class PinchInputProcessor : InputProcessor
    {

        /// <summary>
        /// A pinch needs exactly this many touches; any other count ends a pinch that is in
        /// progress.
        /// </summary>
        protected const int TOUCH_COUNT = 2;

        /// <summary>
        /// When true, IsSupported reports support even without touch and multitouch, so the mouse
        /// emulation can run on a standalone build.
        /// </summary>
        private bool _allowActivationOnStandalone = false;
        /// <summary>
        /// Written only by PreProcess; new fake entries and every fake update read this cached
        /// value.
        /// </summary>
        protected Vector2 _mousePosition;

        /// <summary>
        /// Key 0 holds the emulated pinch, and touch fingerIds are the keys otherwise; each entry
        /// lives from the first frame a pointer is seen until an End clears it.
        /// </summary>
        private readonly Dictionary<int, PinchEventData> _pinchEventData = new Dictionary<int, PinchEventData>(new GenericEqualityComparer<int>());

        public bool AllowActivationOnStandalone
        {
            get { return _allowActivationOnStandalone; }
            set { _allowActivationOnStandalone = value; }
        }

        public override bool IsSupported()
        {
            return (_allowActivationOnStandalone || (UnityEngine.Input.touchSupported && UnityEngine.Input.multiTouchEnabled));
        }

        public override bool ShouldProcessThisFrame()
        {
            if (UseFakeInput())
            {
                // Entry 0 exists from the Start frame until ProcessFakeInputEnd removes it, so
                // processing continues on the frame Ctrl or the button is released and End can be
                // dispatched.
                bool isPinchComplete = _pinchEventData.ContainsKey(0);
                bool isInGestureInput = (
                    UnityEngine.Input.GetKey(KeyCode.LeftControl) ||
                    UnityEngine.Input.GetKey(KeyCode.RightControl)
                );

                // An emulated pinch starts or continues only while a Ctrl key is held together
                // with the left mouse button.
                bool result = (UnityEngine.Input.GetMouseButtonDown(0) && isInGestureInput);
                result |= (UnityEngine.Input.GetMouseButton(0) && isInGestureInput);
                result |= isPinchComplete;

                return (result);
            }
            else
            {
                // Any other finger count ends a pinch that is in progress and is otherwise
                // ignored.
                if (UnityEngine.Input.touchCount != TOUCH_COUNT)
                {
                    // Returns true only while entries exist, so ProcessTouches dispatches exactly
                    // one End and clears them; with nothing tracked the frame is skipped.
                    return (_pinchEventData.Count > 0);
                }

                // Two fingers that are both Stationary skip the frame and keep their state; any
                // other phase on either finger lets it run.
                bool isaToucha = false;
                for (int i = 0; i < TOUCH_COUNT; ++i)
                {
                    Touch touch = UnityEngine.Input.GetTouch(i);
                    if (touch.phase != TouchPhase.Stationary)
                    {
                        isaToucha = true;
                    }
                }

                return (isaToucha);
            }
        }

        /// <summary>
        /// Stuff that we need to get before processing Unity's fixed timeframe...
        /// </summary>
        public override void PreProcess()
        {
            _mousePosition = UnityEngine.Input.mousePosition;
        }

        public override void Process()
        {
            if (UseFakeInput())
            {
                ProcessFakeInput();
            }
            else
            {
                ProcessTouches();
            }
        }

        /// <summary>
        /// Entries are created lazily, and a new entry starts at the current position with phase
        /// Began because that is the enum default.
        /// </summary>
        protected PinchEventData GetPinchEventData(int pointerId)
        {
            PinchEventData result = null;
            if (!_pinchEventData.TryGetValue(pointerId, out result))
            {
                // Position and lastPosition start equal to the start point, so the first frame of
                // a new entry reports a zero delta.
                Vector2 startPosition = (UseFakeInput() ? _mousePosition : GetTouchById(pointerId).position);
                result = new PinchEventData()
                {
                    pointerId = pointerId,
                    startPosition = startPosition,
                    position = startPosition,
                    lastPosition = startPosition
                };

                _pinchEventData.Add(pointerId, result);
            }

            return (result);
        }

        protected void RemovePinchEventData(PinchEventData pinchEvent)
        {
            _pinchEventData.Remove(pinchEvent.pointerId);
        }

        protected void RemoveAllEventData()
        {
            _pinchEventData.Clear();
        }

        private bool UseFakeInput()
        {
            // The editor always uses mouse emulation, even on a touch-capable device.
            if (Application.isEditor || !UnityEngine.Input.multiTouchEnabled)
            {
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// End carries no center, delta or size. Removing entry 0 lets the next Ctrl+click create a
        /// fresh entry in phase Began.
        /// </summary>
        private void ProcessFakeInputEnd(PinchEventData pinchEvent)
        {
            PinchEventArgs eventArgs = new PinchEventArgs(
                PinchEventArgs.PinchType.End
                );

            DispatchEvent(eventArgs);

            RemovePinchEventData(pinchEvent);
        }

        private void ProcessFakeMove(PinchEventData pinchEvent)
        {
            float sqrMag = pinchEvent.deltaPosition.sqrMagnitude;
            // A frame with no mouse movement marks the pointer Stationary and sends no Move.
            if (Mathf.Approximately(sqrMag, 0.0f))
            {
                pinchEvent.phase = TouchPhase.Stationary;

                return;
            }

            pinchEvent.phase = TouchPhase.Moved;

            // The start point acts as a fixed center, and the cursor's distance from it is doubled
            // into a finger spread: start (100,100) and mouse (130,140) give diff (-30,-40),
            // magnitude 50, Size 100.
            Vector2 diff = (pinchEvent.startPosition - pinchEvent.position);
            PinchEventArgs eventArgs = new PinchEventArgs(
                PinchEventArgs.PinchType.Move
                )
            {
                Center = pinchEvent.startPosition,
                Delta = pinchEvent.deltaPosition,
                Size = (diff.magnitude * 2.0f)
            };

            DispatchEvent(eventArgs);
        }

        private void ProcessFakeInput()
        {
            PinchEventData pinchEvent = GetPinchEventData(0);

            // A fresh entry is in Began. Switching it to Stationary makes Start dispatch only
            // once, with zero delta and size.
            if (pinchEvent.phase == TouchPhase.Began)
            {
                pinchEvent.phase = TouchPhase.Stationary;

                PinchEventArgs eventArgs = new PinchEventArgs(
                    PinchEventArgs.PinchType.Start
                )
                {
                    Center = pinchEvent.startPosition,
                    Delta = Vector2.zero,
                    Size = 0.0f
                };

                DispatchEvent(eventArgs);
            }
            else
            {
                bool isInputCompleted = (
                    !UnityEngine.Input.GetKey(KeyCode.LeftControl) &&
                    !UnityEngine.Input.GetKey(KeyCode.RightControl)
                );

                // The pinch ends on the frame the button is released or as soon as neither Ctrl
                // key is held.
                bool isComplete = UnityEngine.Input.GetMouseButtonUp(0) || isInputCompleted;

                // Positions are advanced before the end check, so both Move and End see this
                // frame's cursor.
                pinchEvent.lastPosition = pinchEvent.position;
                pinchEvent.position = _mousePosition;
                pinchEvent.deltaPosition = (_mousePosition - pinchEvent.lastPosition);

                if (!isComplete)
                {
                    ProcessFakeMove(pinchEvent);
                }
                else
                {
                    ProcessFakeInputEnd(pinchEvent);
                }
            }
        }

        private void ProcessTouches()
        {
            // Clearing every entry makes the next two-finger contact count as untracked, so it
            // begins with a fresh Start.
            if (UnityEngine.Input.touchCount != TOUCH_COUNT)
            {
                DispatchEvent(
                    new PinchEventArgs(
                        PinchEventArgs.PinchType.End
                    )
                );

                RemoveAllEventData();
                return;
            }

            // Grab both of our touches and check if they've been completed completed...
            bool isStartOfEvent = true;
            bool isEndOfEvent = false;
            bool isDragging = false;

            float totalX = 0.0f;
            float totalY = 0.0f;
            float lastTotalX = 0.0f;
            float lastTotalY = 0.0f;
            for (int i = 0; i < TOUCH_COUNT; ++i)
            {
                Touch touch = UnityEngine.Input.GetTouch(i);
                // This is checked before GetPinchEventData, because that call creates the entry.
                bool isTracked = _pinchEventData.ContainsKey(touch.fingerId);
                // Entries are keyed by fingerId, and GetPinchEventData builds new entries from
                // the touch whose fingerId matches.
                PinchEventData pinchEvent = GetPinchEventData(touch.fingerId);

                // If one of the touches was already tracked then it is not the begining of a pinch event...
                if (isTracked)
                {
                    // Start is reported only when neither finger was tracked before this frame.
                    isStartOfEvent = false;
                }

                // Janky touch goodness...
                pinchEvent.phase = touch.phase;
                pinchEvent.lastPosition = pinchEvent.position;
                pinchEvent.position = touch.position;
                pinchEvent.deltaPosition = touch.deltaPosition;

                // Accumulate positions so that we can determine the center of the touch...
                totalX += touch.position.x;
                totalY += touch.position.y;

                // For an entry created this frame lastPosition equals the current position, so it
                // adds nothing to the center delta.
                lastTotalX += pinchEvent.lastPosition.x;
                lastTotalY += pinchEvent.lastPosition.y;

                // Check to see if we've stopped with touch and if we've ended the event...
                if (pinchEvent.phase == TouchPhase.Ended || pinchEvent.phase == TouchPhase.Canceled)
                {
                    isEndOfEvent = true;
                }
                else if (pinchEvent.phase == TouchPhase.Moved)
                {
                    isDragging = true;
                }
            }

            // Each center is the midpoint of the two touches: touches at (100,200) and (300,400)
            // give (200,300).
            Vector2 lastCenter = new Vector2((lastTotalX * 0.5f), (lastTotalY * 0.5f));
            Vector2 curCenter = new Vector2((totalX * 0.5f), (totalY * 0.5f));

            Vector2 deltaPosition = (curCenter - lastCenter);

            // The distance from touch index 1 to the midpoint is half the finger spread: (300,400)
            // minus (200,300) is (100,100), so Size is about 141.4.
            Touch leftTouch = UnityEngine.Input.GetTouch(1);
            PinchEventData leftPinchEvent = GetPinchEventData(leftTouch.fingerId);

            Vector2 direction = (leftPinchEvent.position - curCenter);
            float pinchMargin = direction.magnitude;

            // Determine how we should dispatch our event...
            if (isStartOfEvent)
            {
                // At most one event goes out per frame, with priority Start, then End, then Move.
                PinchEventArgs eventArgs = new PinchEventArgs(
                    PinchEventArgs.PinchType.Start
                    )
                {
                    Center = curCenter,
                    Delta = deltaPosition,
                    Size = pinchMargin
                };
                DispatchEvent(eventArgs);
            }
            else if (isEndOfEvent)
            {
                DispatchEvent(
                    new PinchEventArgs(
                        PinchEventArgs.PinchType.End
                    )
                );

                RemoveAllEventData();
            }
            else if (isDragging)
            {
                // Move needs at least one finger in Moved; a frame with no Moved finger and no end
                // sends nothing.
                PinchEventArgs eventArgs = new PinchEventArgs(
                    PinchEventArgs.PinchType.Move
                    )
                {
                    Center = curCenter,
                    Delta = deltaPosition,
                    Size = pinchMargin
                };
                DispatchEvent(eventArgs);
            }
        }

        /// <summary>
        /// A mutable per-pointer record. A fake entry starts with phase Began, because that is the
        /// enum default.
        /// </summary>
        protected class PinchEventData
        {

            public int pointerId;
            public TouchPhase phase;

            public Vector2 startPosition;
            public Vector2 position;
            public Vector2 lastPosition;
            public Vector2 deltaPosition;

        }

    }

} // end namespace
