/*
 * Shows a rate-the-app prompt and turns each button press into one of three events for the caller
 * to handle. The close button and the remind-me-later button both route to the remind-me-later
 * event, so closing counts as postponing rather than declining. Each handler raises its event only
 * when something is subscribed. The listeners added in OnViewAwake are removed again in
 * OnViewDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Dalvatia.Managers;
using Teldelix.Combustion.Localization;
using System;

namespace Teldelix.Dalvatia.UI
{
    public class RateAppView : BlurredAnimatedView
    {
        /// <summary>
        /// Triggered when okay button is pressed
        /// </summary>
        public event Action OkayPressed;

        /// <summary>
        /// Triggered when remind me later or close button is pressed
        /// </summary>
        public event Action RemindMeLaterPressed;

        /// <summary>
        /// Triggered when no thanks button is pressed
        /// </summary>
        public event Action NoThanksPressed;

        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private Button _okayButton;
        [SerializeField]
        private Button _remindMeLaterButton;
        [SerializeField]
        private Button _noThanksButton;

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _closeButton.onClick.AddListener(OnRemindMeLater);
            _okayButton.onClick.AddListener(OnOkay);
            _remindMeLaterButton.onClick.AddListener(OnRemindMeLater);
            _noThanksButton.onClick.AddListener(OnNoThanks);

            // Records the screen name for analytics each time the view wakes.
            LocalyticsManager.TagScreen("Rate App");
        }

        protected override void OnViewDestroy()
        {
            base.OnViewDestroy();
            // The four removals mirror the registrations in OnViewAwake, and run after the base
            // teardown.
            _closeButton.onClick.RemoveListener(OnRemindMeLater);
            _okayButton.onClick.RemoveListener(OnOkay);
            _remindMeLaterButton.onClick.RemoveListener(OnRemindMeLater);
            _noThanksButton.onClick.RemoveListener(OnNoThanks);
        }



        private void OnOkay()
        {
            if (OkayPressed != null)
            {
                OkayPressed();
            }
        }

        private void OnRemindMeLater()
        {
            if (RemindMeLaterPressed != null)
            {
                RemindMeLaterPressed();
            }
        }

        private void OnNoThanks()
        {
            if (NoThanksPressed != null)
            {
                NoThanksPressed();
            }
        }
    }

}
