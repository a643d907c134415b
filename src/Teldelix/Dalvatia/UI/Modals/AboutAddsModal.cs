/*
 * Modal with an OK button that closes it and a privacy button that opens a generic confirmation
 * modal on the UIModals layer. Confirming opens an external privacy page and closes the
 * confirmation. OnWebModalClosed detaches the handlers from the confirmation and removes its view
 * through the ViewManager.
 */
using System;
using Teldelix.Combustion.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;

namespace Teldelix.Dalvatia.UI.Modals
{
	public class AboutAddsModal : BlurredAnimatedView
	{
		#region Public events
		
		public event Action OkClick;
		
		#endregion
		
		#region Inspector attributes
		
		[SerializeField]
		private Button _privacyButton = null;
		
		[SerializeField]
		private Button _okButton = null;
		
		#endregion
		
		#region Private members
		
		private GameController _gameController;
		private ViewManager _viewManager;
		
		#endregion
		
		
		#region Unity overrides
		
		protected override void OnViewAwake()
		{
			base.OnViewAwake();
			
			_okButton.onClick.AddListener(OnOkClicked);
			_privacyButton.onClick.AddListener(OnLinkClicked);
			
			// Looked up once here; the click handlers depend on these fields.
			_gameController = SingletonMonoBehaviour<GameController>.Instance;
			_viewManager = _gameController.ViewManager;
		}
		
		protected override void OnViewDestroy()
		{
			OkClick = null;
			_okButton.onClick.RemoveListener(OnOkClicked);
			_privacyButton.onClick.RemoveListener(OnLinkClicked);

			base.OnViewDestroy();
		}
		
		/// <summary>
		/// Only the OK button follows the input state; the privacy button stays clickable.
		/// </summary>
		protected override void OnEnableInput(bool enable)
		{
			_okButton.interactable = enable;
		}
		
		#endregion
		
		private void OnLinkClicked()
		{
			_gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);

			GenericConfirmModal modalAsset = _gameController.GetAsset<GenericConfirmModal>("Master", GameDefines.Assets.MODAL_GENERIC_CONFIRM);
			// If the asset is missing, no modal is shown and the click only plays its sound.
			if(modalAsset == null)
				return;

			GenericConfirmModal modal = _viewManager.AddView(modalAsset, "UIModals");
			modal.Title = LocalizationService.GetText(LocaleStringNames.DIALOG_ATTENTION);
			modal.Description = "You are about to leave the application to access a Ralrelia website. Would you like to continue?";
			modal.OkClick += OnWebConfirmed;
			modal.CancelClick += OnWebCancelClicked;
			modal.Closed += OnWebModalClosed;
		}

		/// <summary>
		/// The page is opened before the confirmation is closed.
		/// </summary>
		private void OnWebConfirmed(GenericConfirmModal modal)
		{
			Application.OpenURL("http://www.toymaker.example/en-us/privacy-connectedtv#ADS");
			modal.Close();
		}

		private void OnWebCancelClicked(GenericConfirmModal modal)
		{
			modal.Close();
		}

		/// <summary>
		/// Runs for either confirmation button, since both handlers call Close. The view is cast
		/// back to GenericConfirmModal, so this handler only fits modals of that type.
		/// </summary>
		private void OnWebModalClosed(Layer layer, View view)
		{
			GenericConfirmModal modal = view as GenericConfirmModal;
			modal.OkClick -= OnWebConfirmed;
			modal.CancelClick -= OnWebCancelClicked;
			modal.Closed -= OnWebModalClosed;
			_viewManager.RemoveView(layer.Name, view.Name, true);
		}

		private void OnOkClicked()
		{
			_gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);
			Close();
		}
	}
}
