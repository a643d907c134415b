using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Teldelix.Combustion.Input
{
    /// <summary>
    /// Tracks each pointer from press to release and dispatches one Complete swipe event carrying
    /// its distance, duration and speed; the mouse is used when touch is not supported.
    /// </summary>
    public class SwipeInputProcessor : InputProcessor
    {

        protected Vector2 _lastMousePosition;
        protected Vector2 _mousePosition;

        private readonly Dictionary<int, SwipePointerData> _swipeData = new Dictionary<int, SwipePointerData>();

        public override bool IsSupported()
        {
            return (UnityEngine.Input.touchSupported || Application.isEditor);
        }

        public override bool ShouldProcessThisFrame()
        {
            if (UseFakeInput())
            {
                bool result = UnityEngine.Input.GetMouseButtonDown(0);
                // A release is processed even when the mouse did not move that frame.
                result |= UnityEngine.Input.GetMouseButtonUp(0);
                // Any mouse movement since the previous PreProcess counts as activity, so hovering
                // keeps processing running.
                result |= ((_mousePosition - _lastMousePosition).sqrMagnitude > 0.0f);

                return (result);
            }
            else
            {
                for (int i = 0, endI = UnityEngine.Input.touchCount; i < endI; ++i)
                {
                    Touch touch = UnityEngine.Input.GetTouch(i);
                    // This covers every touch phase, so the method is true whenever at least one
                    // touch exists.
                    if (touch.phase == TouchPhase.Began ||
                        touch.phase == TouchPhase.Moved ||
                        touch.phase == TouchPhase.Stationary ||
                        touch.phase == TouchPhase.Ended ||
                        touch.phase == TouchPhase.Canceled)
                    {
                        return (true);
                    }
                }
            }

            return (false);
        }

        /// <summary>
        /// Stuff that we need to get before processing Unity's fixed timeframe...
        /// </summary>
        public override void PreProcess()
        {
            if (UseFakeInput())
            {
                // These must be updated once per frame, before ShouldProcessThisFrame compares
                // them.
                _lastMousePosition = _mousePosition;
                _mousePosition = UnityEngine.Input.mousePosition;
            }
        }

        public override void Process()
        {
            if (UseFakeInput())
            {
                ProcessFakeInput();
            }
            else
            {
                ProcessTouchEvents();
            }
        }

        protected SwipePointerData GetSwipePointerData(int pointerId)
        {
            SwipePointerData result = null;
            if (!_swipeData.TryGetValue(pointerId, out result))
            {
                result = new SwipePointerData()
                {
                    pointerId = pointerId,
                    startPosition = (UseFakeInput() ? _mousePosition : GetTouchById(pointerId).position),
                    startTime = Time.unscaledTime
                };

                _swipeData.Add(pointerId, result);
            }

            if (UseFakeInput())
            {
                // In emulation the pointer id doubles as a mouse button index, and only 0 is ever
                // passed.
                result.pressedThisFrame = UnityEngine.Input.GetMouseButtonDown(pointerId);
                result.releasedThisFrame = UnityEngine.Input.GetMouseButtonUp(pointerId);
                result.currentPosition = _mousePosition;
            }
            else
            {
                // Touch entries are keyed by fingerId, and the touch is looked up by that id.
                Touch touch = GetTouchById(pointerId);

                result.pressedThisFrame = (touch.phase == TouchPhase.Began);
                result.releasedThisFrame = (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
                result.currentPosition = touch.position;
            }

            return (result);
        }

        protected void RemoveSwipePointerData(SwipePointerData data)
        {
            _swipeData.Remove(data.pointerId);
        }

        private bool UseFakeInput()
        {
            return (!UnityEngine.Input.touchSupported);
        }

        private void ProcessFakeInput()
        {
            SwipePointerData pointerEvent = GetSwipePointerData(0);

            // HACK: need to do a touch process for just one location because Unity quits receiving move events when the cursor
            // is over a UI GameObject when the mouse is not clicked down; this virtually means that when the user hovers over
            // a UI component and does not touch the mouse button, no move events will be dispatched; this, in turn, means that
            // the mouse position will not be correctly updated to the latest mouse location when the user lifts...
            ProcessTouch(pointerEvent);

            if (UnityEngine.Input.GetMouseButton(0))
            {
                ProcessMove(pointerEvent);
            }
        }

        private void ProcessTouchEvents()
        {
            // For each of the pointers that we handle (generally just 1 for mobile), we want to send out a DragEvent...
            for (int i = 0, endI = UnityEngine.Input.touchCount; i < endI; ++i)
            {
                Touch touch = UnityEngine.Input.GetTouch(i);
                SwipePointerData pointerEvent = GetSwipePointerData(touch.fingerId);

                ProcessTouch(pointerEvent);

                if (!pointerEvent.releasedThisFrame)
                {
                    ProcessMove(pointerEvent);
                }
            }
        }

        private void ProcessMove(SwipePointerData pointerEvent)
        {
            if (UseFakeInput())
            {
                pointerEvent.currentPosition = _mousePosition;
            }
            else
            {
                Touch touch = GetTouchById(pointerEvent.pointerId);
                pointerEvent.currentPosition = touch.position;
            }
        }    

        private void ProcessTouch(SwipePointerData pointerEvent)
        {
            // Check to see if we need to "press" the virtual button...
            if (!pointerEvent.pressedLastFrame && pointerEvent.pressedThisFrame)
            {
                // The swipe starts at the press; with the mouse, its data may have been made
                // earlier, while it only hovered.
                pointerEvent.startPosition = pointerEvent.currentPosition;
                pointerEvent.startTime = Time.unscaledTime;
                // A press that starts over a UI element is not recorded as pressed; the release
                // still dispatches a Complete event either way.
                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    pointerEvent.pressedLastFrame = true;
                }
            }

            // Trigger a button "release" event (really touch up or mouse up)...
            if (pointerEvent.releasedThisFrame)
            {
                Vector2 delta = (pointerEvent.currentPosition - pointerEvent.startPosition);
                float distance = Vector2.Distance(pointerEvent.currentPosition, pointerEvent.startPosition);
                float duration = (Time.unscaledTime - pointerEvent.startTime);
                // A press and release in the same frame can give a duration of zero, which makes
                // the speed infinity or NaN.
                float speed = (distance / duration);

                SwipeEventArgs eventArgs = new SwipeEventArgs(
                    SwipeEventArgs.SwipeType.Complete
                    )
                {
                    PointerId = pointerEvent.pointerId,
                    StartPosition = pointerEvent.startPosition,
                    EndPosition = pointerEvent.currentPosition,
                    Delta = delta,
                    Duration = duration,
                    Speed = speed
                };

                DispatchEvent(eventArgs);
                RemoveSwipePointerData(pointerEvent);
            }
        }    

        protected class SwipePointerData
        {

            public int pointerId;

            public float startTime;
            public Vector2 startPosition;
            public Vector2 currentPosition;

            public bool pressedLastFrame;
            public bool pressedThisFrame;
            public bool releasedThisFrame;

        }

    }

} // end namespce
