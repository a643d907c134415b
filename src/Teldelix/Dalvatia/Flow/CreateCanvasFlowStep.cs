/*
 * Builds one UI canvas from a Data object that must be assigned through CanvasData before Execute
 * runs. If the data fails IsValid, the step is marked failed and creates nothing. Otherwise the
 * view manager creates the canvas, which is parented to the given camera. The step then configures
 * the canvas's CanvasScaler for the chosen scale mode and adds each named layer. Last, it sets
 * whether the canvas starts active, and the step completes in the same call.
 */
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Combustion.Flow;

namespace Teldelix.Dalvatia.Flow
{
    /// <summary>
    /// Creates a canvas to render to.
    /// </summary>
    public sealed class CreateCanvasFlowStep : FlowStep
    {
        #region Private Fields

        /// <summary>
        /// Holds the configuration read by Execute; it stays null until CanvasData is assigned.
        /// </summary>
        private Data _data;

        #endregion Private Fields

        #region Lifecycle

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateCanvasFlowStep" /> class.
        /// </summary>
        public CreateCanvasFlowStep()
        {
        }

        #endregion Lifecycle

        #region Public Properties

        /// <summary>
        /// Write-only, and a precondition of Execute, which reads _data without checking for null.
        /// </summary>
        public Data CanvasData
        {
            set
            {
                _data = value;
            }
        }

        #endregion Public Properties

        #region Overridden Methods

        protected override void OnDispose()
        {
        }

        /// <summary>
        /// Called when the flow step has started.
        /// </summary>
        /// <param name='data'>
        /// An array of data that has been packaged in the order the data was added to the flow step.
        /// </param>
        public override void Execute(params object[] data)
        {
            // Validation runs before IsRunning is set, so a failed step never touches the view
            // manager.
            if (_data.IsValid() == false)
            {
                MarkAsFailed();
                return;
            }

            IsRunning = true;

            // The canvas is registered under canvasName, and AddLayer later uses the same name to
            // find it.
            Canvas canvas = _data.viewManager.AddCanvas(_data.canvasName, _data.canvasRenderMode, true);
            // The layer is looked up by name, so canvasLayerName must be a layer defined in the
            // project.
            canvas.gameObject.layer = LayerMask.NameToLayer(_data.canvasLayerName);
            canvas.worldCamera = _data.parentCamera;
            canvas.pixelPerfect = false;
            canvas.planeDistance = 1.0f;
            // Parenting to the camera makes the canvas follow that camera's transform.
            canvas.transform.SetParent(_data.parentCamera.transform);

            CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
            switch (_data.scaleMode)
            {
                case CanvasScaler.ScaleMode.ScaleWithScreenSize:
                    scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                    scaler.referenceResolution = _data.referenceResolution;
                    scaler.screenMatchMode = _data.matchMode;
                    // A weight of 1 matches height only. For example, with a 1920x1080 reference
                    // on a 2560x1440 screen, the scale is 1440/1080 ≈ 1.33, whatever the width.
                    // Unity applies this weight only when matchMode is MatchWidthOrHeight.
                    scaler.matchWidthOrHeight = 1.0f;
                    break;
                case CanvasScaler.ScaleMode.ConstantPixelSize:
                    scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
                    scaler.scaleFactor = _data.scaleFactor;
                    scaler.referencePixelsPerUnit = _data.referencePPU;
                    break;
                // Any other scale mode leaves the scaler's existing settings unchanged.
                default:
                    break;
            }

            foreach (string layerName in _data.canvasLayers)
            {
                Teldelix.Combustion.UI.Layer layer = _data.viewManager.AddLayer(_data.canvasName, layerName);
                // Null layers are skipped. Only in ConstantPixelSize mode is each layer shifted 85
                // units along x.
                if (layer != null && _data.scaleMode == CanvasScaler.ScaleMode.ConstantPixelSize)
                {
                    (layer.transform as RectTransform).localPosition = new Vector3(85, 0.0f, 0.0f);
                }
            }

            // Activation is set only after every layer exists, so the canvas becomes visible
            // already complete.
            canvas.gameObject.SetActive(_data.enabledByDefault);
            MarkAsCompleted();
        }

        #endregion Overridden Methods

        #region Embedded Classes

        public sealed class Data
        {
            public Combustion.Managers.ViewManager viewManager;
            public Camera parentCamera;
            public RenderMode canvasRenderMode;
            public string canvasName;
            public string canvasLayerName;
            public string[] canvasLayers;
            public CanvasScaler.ScaleMode scaleMode;
            public CanvasScaler.ScreenMatchMode matchMode;
            public Vector2 referenceResolution;
            public float scaleFactor;
            public float referencePPU;
            public bool enabledByDefault;

            public Data()
            {
            }

            /// <summary>
            /// Requires every reference and name to be set and at least one layer name. The scaler
            /// values are not checked.
            /// </summary>
            public bool IsValid()
            {
                return viewManager != null &&
                    parentCamera != null &&
                    !string.IsNullOrEmpty(canvasName) &&
                    !string.IsNullOrEmpty(canvasLayerName) &&
                    canvasLayers != null &&
                    canvasLayers.Length > 0;
            }
        }
        #endregion Embedded Classes
    }
}
