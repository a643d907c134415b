/*
 * Captures what the attached camera renders into a Texture2D. TakeScreenshot chooses a render
 * texture: either a temporary one sized to the screen and assigned to the camera, or the camera's
 * existing target. It then raises ScreenshotAboutToBeTaken and starts HandleScreenshot, which
 * waits for the end of the frame, reads the pixels and raises ScreenshotTaken. _inProgress covers
 * the gap between these two steps.
 */
using System.Collections;
using UnityEngine;

namespace Teldelix.Combustion.Utilities
{
    [RequireComponent(typeof(Camera))]
    public class ScreenshotUtility : MonoBehaviour
    {
        public delegate void ScreenshotTakenDelegate(Texture2D texture);

        public event System.Action ScreenshotAboutToBeTaken;
        public event ScreenshotTakenDelegate ScreenshotTaken;

        public bool UseAlpha { get { return _useAlpha; } set { _useAlpha = value; } }
        public bool UseCameraTargetTexture { get { return _useCameraTargetTexture; } set { _useCameraTargetTexture = value; } }

		[Tooltip("Tells the script whether or not the RenderTexture that is set on this script's Camera should be used instead of creating a temporary RenderTexture.")]
        [SerializeField]
        private bool _useCameraTargetTexture;

        private Camera _camera;
        private RenderTexture _renderTexture;
        private RenderTexture _oldRenderTexture;
        private bool _inProgress;

        [Tooltip("Indicates whether the background of the screenshot taken should include an alpha channel. If false, then a texture in the format of RGB24 will be given back.")]
        [SerializeField]
        private bool _useAlpha = true;

        void Awake()
        {
            _camera = GetComponent<Camera>();
            OnScreenshotUtilityAwake();
        }

        protected virtual void OnScreenshotUtilityAwake() { }

        void OnDestroy()
        {
            ScreenshotTaken = null;
            ScreenshotAboutToBeTaken = null;
        }

        public void TakeScreenshot()
        {
            // A call made while a capture is pending is dropped rather than queued, so only one
            // ScreenshotTaken follows.
            if (_inProgress)
                return;

            if (!_useCameraTargetTexture)
            {
                // The texture is sized to the current screen in pixels with a 24-bit depth buffer,
                // and the camera renders into it until HandleScreenshot sets targetTexture back to
                // null.
                _renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 24, _useAlpha ? RenderTextureFormat.ARGB32 : RenderTextureFormat.RGB565);
                _renderTexture.name = "ScreenshotUtilityRenderTexture";
                _renderTexture.Create();
                _camera.targetTexture = _renderTexture;
            }
            else
            {
                _renderTexture = _camera.targetTexture;
            }

            OnTakeScreenshot();

            if (ScreenshotAboutToBeTaken != null)
            {
                ScreenshotAboutToBeTaken();
            }

            _inProgress = true;
            StartCoroutine(HandleScreenshot());
        }

        protected virtual void OnTakeScreenshot() { }

        private IEnumerator HandleScreenshot()
        {
            if (!_inProgress)
            {
                yield return null;
            }

            // Waiting for the end of the frame lets the camera finish rendering into
            // _renderTexture before it is read.
            yield return new WaitForEndOfFrame();

            // ReadPixels reads from the active render texture, so the current one is saved and
            // _renderTexture is made active.
            _oldRenderTexture = RenderTexture.active;

            RenderTexture.active = _renderTexture;

            Texture2D texture = new Texture2D(_renderTexture.width, _renderTexture.height, _useAlpha ? TextureFormat.ARGB32 : TextureFormat.RGB24, false);

            // Copies the whole render texture from (0,0); Apply uploads the pixels so the texture
            // can be used by listeners.
            texture.ReadPixels(new Rect(0, 0, _renderTexture.width, _renderTexture.height), 0, 0);
            texture.Apply();

            if (!_useCameraTargetTexture)
            {
                RenderTexture.ReleaseTemporary(_renderTexture);
                RenderTexture.active = _oldRenderTexture;
                _camera.targetTexture = null;

                _renderTexture.Release();
                _renderTexture.DiscardContents();
                _renderTexture = null;
            }

            _inProgress = false;

            // A new texture is created on every capture and passed to listeners; this class keeps
            // no reference to it.
            if (ScreenshotTaken != null)
            {
                ScreenshotTaken(texture);
            }
        }
	
    }
}
