using System;
using Teldelix.Combustion.Attributes;
using Teldelix.Combustion.Modes;
using UnityEngine;

namespace Teldelix.Combustion.Managers
{
    /// <summary>
    /// ModeManager deals with loading and disposing 'modes'.
    /// </summary>
    [BoilerplateDescription("An alternative to using multiple scenes to control the application lifecycle")]
    public sealed class ModeManager : BaseManager
    {
        /// <summary>
        /// The current mode.
        /// </summary>
        private Mode _currentMode;

        /// <summary>
        /// The next mode.
        /// </summary>
        private Mode _nextMode;
        
        /// <summary>
        /// Creates an instance of ModeManager.
        /// </summary>
        public ModeManager() { }

        public event Action<Mode> ModeReady;
        public event Action<Mode> LoadingModeFailed;
        public event Action<Mode, float> ModeLoadProgress;

        /// <summary>
        /// Returns the current mode.
        /// </summary>
        public Mode CurrentMode { get { return _currentMode; } }

        #region BaseManager Overrides

        /// <summary>
        /// Called when the manager has been disposed.
        /// </summary>
        protected override void OnDispose()
        {
            if (_currentMode != null)
            {
                _currentMode.Dispose();
                _currentMode = null;
            }

            if (_nextMode != null)
            {
                _nextMode.Dispose();
                _nextMode = null;
            }

            // Only these two events are cleared here. ModeLoadProgress keeps its subscribers after
            // disposal.
            ModeReady = null;
            LoadingModeFailed = null;
        }
        #endregion

        /// <summary>
        /// Changes the current mode to the mode specified by the generic type. The method starts loading the given
        /// mode, and disposes of the current mode. Fires a 'ModeReady' event when the mode has been successfully loaded,
        /// and a 'LoadingModeFailed' event if there is an error.
        /// </summary>
        /// <typeparam name="TMode">The mode to change to.</typeparam>
        /// <param name="args">Custom arguments you want to pass in to the mode to assist with loading data.</param>
        public void ChangeMode<TMode>(params object[] args) where TMode : Mode, new()
        {
            if (_currentMode != null)
            {
                // The old mode is disposed before the new one starts loading. CurrentMode is null
                // for the whole load, so OnUpdate updates no mode in that time.
                _currentMode.Dispose();
                _currentMode = null;
            }

            // A mode still loading (or one that failed) is let go before the new one starts.
            if (_nextMode != null)
            {
                UnregisterFromModeEvents(_nextMode);
                _nextMode.Dispose();
            }

            // Loading happens in StartNewMode, which keeps the new mode in _nextMode and only
            // promotes it when it reports Ready.
            StartNewMode<TMode>(args);
        }

        /// <summary>
        /// Called from the Mediator's Update proceedure.
        /// </summary>
        /// <param name="deltaTime">Real seconds that have elapsed since the last update cycle.</param>
        protected override void OnUpdate(ref float deltaTime)
        {
            // Only the promoted mode is updated. A mode that is still loading never gets Update
            // calls from here.
            if (_currentMode != null)
            {
                _currentMode.Update(ref deltaTime);
            }
        }

        /// <summary>
        /// Starts loading a given mode. Attaches to the Mode's 'Ready', 'LoadFailed' and 'LoadProgress' events.
        /// </summary>
        /// <typeparam name="TMode">The mode type to load assets for.</typeparam>
        /// <param name="args">Arguments to pass in to the mode when it's loading assets.</param>
        private void StartNewMode<TMode>(params object[] args) where TMode : Mode, new()
        {
            _nextMode = new TMode();
            // The mode gets a back-reference to this manager before loading begins.
            _nextMode.__Manager = this;
            _nextMode.Ready += HandleModeReady;
            _nextMode.LoadFailed += HandleModeLoadFailed;
            _nextMode.LoadProgress += HandleLoadProgress;

            // LoadAssets is called only after all handlers are attached, so a Ready, LoadFailed or
            // LoadProgress raised during the call is still received.
            _nextMode.LoadAssets(args);
        }

        private void HandleLoadProgress(Mode mode, float progress)
        {
            if (ModeLoadProgress != null)
                ModeLoadProgress(mode, progress);
        }

        /// <summary>
        /// Ready and LoadFailed both detach all three handlers, so a mode reports at most one
        /// outcome to this manager.
        /// </summary>
        private void UnregisterFromModeEvents(Mode mode)
        {
            mode.Ready -= HandleModeReady;
            mode.LoadFailed -= HandleModeLoadFailed;
            mode.LoadProgress -= HandleLoadProgress;
        }

        /// <summary>
        /// Called when the newly loaded mode has completed loading all assets.
        /// </summary>
        /// <param name="mode">The mode that reported the ready event.</param>
        private void HandleModeReady(Mode mode)
        {
            // Handlers are detached before promotion, so a late event from this mode cannot run
            // promotion again.
            UnregisterFromModeEvents(mode);

            _currentMode = _nextMode;
            _nextMode = null;

            if (ModeReady != null)
                ModeReady(mode);
        }

        /// <summary>
        /// Called when the mode fails to load.
        /// </summary>
        /// <param name="mode">The mode that could not be loaded.</param>
        private void HandleModeLoadFailed(Mode mode)
        {
            // A failed mode is not disposed here and stays in _nextMode. It is disposed by the
            // next ChangeMode or by OnDispose, and CurrentMode stays null.
            UnregisterFromModeEvents(mode);

            if (LoadingModeFailed != null)
                LoadingModeFailed(mode);
        }
    }
}
