using Teldelix.Combustion.Flow;
using Teldelix.Combustion.Localization;

namespace Teldelix.Dalvatia.Flow
{
    /// <summary>
    /// Loads in the localized strings the game is to use.
    /// </summary>
    public sealed class LoadLocaleFlowStep : FlowStep
    {
        #region Lifecycle

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadLocaleFlowStep" /> class.
        /// </summary>
        public LoadLocaleFlowStep()
        {
        }

        #endregion Lifecycle

        #region Overridden Methods

        /// <summary>
        /// Called when the flow step has started.
        /// </summary>
        /// <param name='data'>
        /// An array of data that has been packaged in the order the data was added to the flow step.
        /// </param>
        public override void Execute(params object[] data)
        {
            IsRunning = true;
            // The language is always en-us. If loading returns false, the step fails.
            if (LocalizationService.LoadLanguageData("en-us", true))
            {
                MarkAsCompleted();
            }
            else
            {
                MarkAsFailed();
            }
        }

        #endregion Overridden Methods
    }

} // namespace Teldelix.Dalvatia.Flow
