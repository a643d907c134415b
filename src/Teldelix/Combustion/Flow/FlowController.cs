using System;
using System.Collections.Generic;

namespace Teldelix.Combustion.Flow
{
    /// <summary>
    /// A container object for <see cref="FlowStep">steps</see>.
    /// This object will iterate over its steps until it finishes or encounters a failed step.
    /// </summary>
    /// <remarks>
    /// Flow controllers are ideal for things like setting up scene data or preloading data that all
    /// or most scenes will use.
    /// </remarks>
    public sealed class FlowController : FlowStep
    {
        /// <summary>
        /// A step appears at most once, and the list can only change before the first Execute or
        /// after a Reset.
        /// </summary>
        private List<FlowStep> _steps = new List<FlowStep>(8);
        private int _currentStepIndex;
        /// <summary>
        /// This stays null when Execute gets no data, and each step then receives null.
        /// </summary>
        private object[] _data;

        /// <summary>
        /// Progress goes from 0 to 1 and is the number of finished steps divided by the number of
        /// steps.
        /// </summary>
        public event Action<float> ProgressUpdated;

        public int CurrentStep {
            get {
                return _currentStepIndex;
            }
        }

        public int StepCount {
            get {
                return _steps.Count;
            }
        }

        /// <summary>
        /// Adds a step to the end of this flow controller.
        /// </summary>
        /// <param name="step">
        /// The step to add.
        /// </param>
        /// <remarks>
        /// This method does nothing if the supplied step is null or if the supplied step is already contained
        /// within this controller.
        /// </remarks>
        public void AddStep(FlowStep step)
        {
            if (step == null)
            {
                return;
            }
            // Adding is refused while a run is in progress or after it has ended, so the step
            // count cannot change partway through. Call Reset first to add more.
            if (IsRunning)
            {
                return;
            }
            if (HasCompleted || HasFailed)
            {
                return;
            }
            if (_steps.Contains(step))
            {
                return;
            }
            _steps.Add(step);
        }

        public override void Execute(params object[] data)
        {
            // A second Execute while the first is running does nothing. It does not restart the
            // chain.
            if (IsRunning)
            {
                return;
            }
            if (_steps.Count == 0)
            {
                // An empty controller completes at once and never raises ProgressUpdated.
                MarkAsCompleted();
                return;
            }

            IsRunning = true;
            _currentStepIndex = 0;
            if (data != null && data.Length > 0)
            {
                // A copy is kept, so later changes to the caller's array do not reach steps that
                // run afterwards.
                _data = new object[data.Length];
                data.CopyTo(_data, 0);
            }
            if (ProgressUpdated != null)
            {
                ProgressUpdated(0.0f);
            }
            // A step that completes synchronously reenters OnStepComplete from inside this call,
            // so a long chain of synchronous steps makes the call stack deeper.
            ProcessNextStep();
        }

        protected override void OnReset()
        {
            // Child steps that are still running ignore Reset, because FlowStep.Reset returns
            // early while running.
            base.OnReset();
            foreach (FlowStep step in _steps)
            {
                step.Reset();
            }
            _currentStepIndex = 0;
            _data = null;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            foreach (FlowStep step in _steps)
            {
                step.Dispose();
            }
        }

        #region Private methods

        private void ProcessNextStep()
        {
            // The handlers are attached just before Execute so that a step which completes
            // synchronously is still seen.
            _steps[_currentStepIndex].Completed += OnStepComplete;
            _steps[_currentStepIndex].Failed += OnStepFailed;
            _steps[_currentStepIndex].Execute(_data);
        }

        private void OnStepComplete()
        {
            // The handlers are detached before moving on, so the same step instance does not call
            // back into this controller twice.
            _steps[_currentStepIndex].Completed -= OnStepComplete;
            _steps[_currentStepIndex].Failed -= OnStepFailed;
            ++_currentStepIndex;
            // For example, after 2 of 4 steps the progress is 0.5.
            float progress = (float)_currentStepIndex / (float)_steps.Count;
            if (ProgressUpdated != null)
            {
                ProgressUpdated(progress);
            }
            // If this is the last step...
            if (_currentStepIndex > _steps.Count - 1)
            {
                MarkAsCompleted();
            }
            // Else there are more steps...
            else
            {
                ProcessNextStep();
            }
        }

        private void OnStepFailed()
        {
            // The failed step's handlers are detached, as on completion, and the index does not
            // advance. Later steps never run.
            _steps[_currentStepIndex].Completed -= OnStepComplete;
            _steps[_currentStepIndex].Failed -= OnStepFailed;
            MarkAsFailed();
        }

        #endregion
    }
}
