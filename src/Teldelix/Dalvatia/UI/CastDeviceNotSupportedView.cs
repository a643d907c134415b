/*
 * Dismissible notice view: on wake it wires its OK button and tags an analytics event, and
 * pressing OK plays the generic click sound and then closes the view.
 */
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Dalvatia.UI
{
    public sealed class CastDeviceNotSupportedView : BlurredAnimatedView
    {
        [SerializeField]
        private Button _okButton;

        protected override void OnViewAwake()
        {
            base.OnViewAwake();
            // The listener is added here and is not removed anywhere in this class.
            _okButton.onClick.AddListener(OnOkClicked);
            LocalyticsManager.TagEvent("PlayonTV_ReqFail");
        }

        private void OnOkClicked()
        {
            GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel, false, 1);
            Close();
        }
    }
}
