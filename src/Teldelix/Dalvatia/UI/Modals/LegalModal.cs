/*
 * Legal modal with three buttons: one opens a mail client through a mailto link, and one closes
 * the modal. The third opens a generic confirmation modal before the full policy page is shown.
 * When the confirmation closes, its handlers are detached and its view removed, and all listeners
 * here are removed on destroy.
 */
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Managers;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.UI.Modals;
namespace Teldelix.Dalvatia.UI.Modals
{
	public class LegalModal : BlurredAnimatedView
	{
		#region Inspector attributes
		
		[SerializeField]
		private Text _legalText = null;
			
		[SerializeField]
		private Button _emailButton = null;
		
		[SerializeField]
		private Button _fullPolicyButton = null;
		
		[SerializeField]
		private Button _closeButton = null;

		private ViewManager _viewManager;

		#endregion
		
		#region Unity overrides
		
		protected override void OnViewAwake()
		{
			base.OnViewAwake();
			
			_emailButton.onClick.AddListener(OnContactRalrelia);
			_fullPolicyButton.onClick.AddListener(OnFullPolicy);
			_closeButton.onClick.AddListener(OnClose);

			// Used to add and remove the confirmation view; set back to null in OnViewDestroy.
			_viewManager = SingletonMonoBehaviour<GameController>.Instance.ViewManager;
		}
		
		protected override void OnViewDestroy()
		{
			base.OnViewDestroy();

			_emailButton.onClick.RemoveListener(OnContactRalrelia);
			_fullPolicyButton.onClick.RemoveListener(OnFullPolicy);
			_closeButton.onClick.RemoveListener(OnClose);

			_viewManager = null;
		}
		
		#endregion
		
		#region Private methods
		
		private void OnContactRalrelia()
		{
			Application.OpenURL("mailto:registration@toymaker.example");
		}
		
		private void OnFullPolicy()
		{
			GenericConfirmModal modalAsset = SingletonMonoBehaviour<GameController>.Instance.GetAsset<GenericConfirmModal>("Master", GameDefines.Assets.MODAL_GENERIC_CONFIRM);
			// If the asset cannot be found, the button does nothing.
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
		/// Reached whichever confirmation button was pressed, since both handlers call Close. The
		/// view is assumed to be a GenericConfirmModal.
		/// </summary>
		private void OnWebModalClosed(Layer layer, View view)
		{
			GenericConfirmModal modal = view as GenericConfirmModal;
			modal.OkClick -= OnWebConfirmed;
			modal.CancelClick -= OnWebCancelClicked;
			modal.Closed -= OnWebModalClosed;
			_viewManager.RemoveView(layer.Name, view.Name, true);
		}
		
		/// <summary>
		/// Closes the confirmation before opening the page.
		/// </summary>
		private void OnWebConfirmed(GenericConfirmModal modal)
		{
			modal.Close();
			Application.OpenURL("http://www.toymaker.example/en-us/privacy-connectedtv#ADS");
		}
		
		private void OnWebCancelClicked(GenericConfirmModal modal)
		{
			modal.Close();
		}
		
		protected override void OnEnableInput(bool enable)
		{
			// Does nothing.
		}
		
		private void OnClose()
		{
			Close();
		}
		
		#endregion
	}
}
