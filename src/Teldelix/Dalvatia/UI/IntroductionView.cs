/*
 * Shows an introduction on a blurred, animated view with a single close button: clicking it calls
 * Close, and enabling or disabling input sets the button's interactable flag. The listener added
 * in OnViewAwake is removed in OnViewDestroy before the base teardown.
 */
using Teldelix.Dalvatia;
using Teldelix.Combustion.UI;
using Teldelix.Dalvatia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI
{
    public class IntroductionView : BlurredAnimatedView
    {
        [SerializeField] private Button _closeButton;
        public Button CloseButton
        {
            get { return _closeButton; }
        }
        #region Initialization
        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            //Set button listeners
            _closeButton.onClick.AddListener(OnClose);
        }
        protected override void OnViewDestroy()
        {
            // Remove listeners
            _closeButton.onClick.RemoveListener(OnClose);

            base.OnViewDestroy();
        }
        protected override void OnEnableInput(bool enable)
        {
            _closeButton.interactable = enable;
        }
        #endregion
        #region Button Callbacks
        private void OnClose()
        {
            Close();
        }
        #endregion
    }
}
