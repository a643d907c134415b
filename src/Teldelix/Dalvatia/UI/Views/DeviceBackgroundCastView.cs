/*
 * Shows a background image when the view wakes and lets callers hide or show it again, and plays
 * in or out states on a bar animator, with a jail sound when the bars come in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Teldelix.Combustion.UI;
using Teldelix.Dalvatia.UI;


namespace Teldelix.Dalvatia.UI.Views
{
    internal sealed class DeviceBackgroundCastView : View
    {
        #region Editor Fields

        [SerializeField] private Image _backgroundImage = null;
        [SerializeField] private Animator _barAnimator = null;

        #endregion

        #region Main Methods

        protected override void OnViewAwake()
        {
            _backgroundImage.gameObject.SetActive (true);
        }

        #endregion

        #region Base Class Overrides

        protected override void OnEnableInput (bool enable)
        {
            // Nothing
        }

        #endregion

        #region Action Methods

        public void ShowBackground(bool isShown)
        {
            _backgroundImage.gameObject.SetActive(isShown);
        }

        public void ShowJailBars (bool show)
        {
            if (show)
            {
                GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Jail_Part4, GameDefines.Audio.Channels.SfxChannel);
                // Plays animator states by name, so the bar animator needs states called AnimateIn
                // and AnimateOut.
                _barAnimator.Play("AnimateIn");
            }
            else
            {
                _barAnimator.Play("AnimateOut");
            }
        }

        #endregion
    }
}
