/*
 * Shows an on-screen frame rate, recalculated every half second and coloured by speed. Update
 * gathers per-frame rates in shared counters and, once the interval runs out, averages them into
 * the label text and style. OnGUI draws that cached text each GUI pass. Awake expects a camera
 * tagged as main to exist.
 */
using UnityEngine;

namespace Teldelix.Combustion.Debugging
{
    /// <summary>
    /// Counter that counts the Frames Per Second (FPS).
    /// </summary>
    sealed class FPSCounter : MonoBehaviour
    {
        /// <summary>
        /// Shared between Update, which changes its colour, and OnGUI, which draws with it.
        /// </summary>
        private readonly GUIStyle _guiStyle = new GUIStyle();
        /// <summary>
        /// Seconds between recalculations. Start and each recalculation reload _timeRemaining from
        /// this value.
        /// </summary>
        private float _updateInterval = 0.5f;

        /// <summary>
        /// Running sum of the per-frame rates since the last recalculation. Divided by _frameCount,
        /// it gives the average rate.
        /// </summary>
        private float _accumulation;
        private float _fps;
        private float _timeRemaining;
        private int _frameCount;
        private string _text;
        private Color _textColor = Color.red;

        private void Awake()
        {
            // have to add GUILayer because we're not using a Camera object
            // http://docs.unity3d.com/Documentation/ScriptReference/GUIText.html
            var cameraObj = Camera.main;
            var guiLayer = cameraObj.GetComponent<GUILayer>();
            if (guiLayer == null)
            {
                cameraObj.gameObject.AddComponent<GUILayer>();
            }
        }

        /// <summary>
        /// Until the first interval ends, _fps is 0, so the label reads "0 fps" in red.
        /// </summary>
        private void Start()
        {
            _timeRemaining = _updateInterval;
            _frameCount = 0;

            _guiStyle.fontSize = 20;
            _guiStyle.alignment = TextAnchor.LowerLeft;
            _guiStyle.normal.textColor = _textColor;
            _text = string.Format("{0:0.} fps", _fps);
        }

        private void Update()
        {
            _timeRemaining -= Time.deltaTime;
            // Each frame adds its own rate, scaled by the time scale. At 1/60 s frames and a time
            // scale of 1, each frame adds 60.
            _accumulation += Time.timeScale / Time.deltaTime;
            ++_frameCount;

            // Update the calculated FPS and reset the counters.
            if (_timeRemaining <= 0f)
            {
                // For example, 30 frames of 1/60 s each reach the 0.5 s interval with a sum of
                // 1800, and 1800 / 30 gives 60 fps, shown in green.
                _fps = _accumulation / _frameCount;
                _textColor = Color.green;
                // Green is used at 30 fps and above, yellow from 20 up to but not including 30,
                // and red below 20.
                if (_fps < 30f && _fps >= 20f)
                {
                    _textColor = Color.yellow;
                }
                else if (_fps < 20f)
                {
                    _textColor = Color.red;
                }
                _text = string.Format("{0:0.} fps", _fps);

                _guiStyle.normal.textColor = _textColor;
                _timeRemaining = _updateInterval;
                _accumulation = 0f;
                _frameCount = 0;
            }
        }

        void OnGUI()
        {
            Rect rect;
            var width = Screen.width;
            var height = Screen.height;

            // Uses integer division for the height, so a 1080-pixel screen gives a label 21 pixels
            // tall, 20 pixels above the bottom edge and 10 pixels from the left.
            rect = new Rect(10f, height - 20f, width, height * 2 / 100);
            GUI.Label( rect, _text, _guiStyle );
        }
    }
}
