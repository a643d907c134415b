/*
 * Asks the player to rate the app, with OK, Later, No and close buttons. Every button only closes
 * the modal, and the close button shares the No handler.
 */
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Modals
{
	public sealed class RateThisAppModal : BlurredAnimatedView
	{
		[SerializeField] private Button _closeButton;
		[SerializeField] private Button _okButton;
		[SerializeField] private Button _laterButton;
		[SerializeField] private Button _noButton;

		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			_okButton.onClick.AddListener(OnOkayClicked);
			_laterButton.onClick.AddListener(OnLaterClicked);
			_noButton.onClick.AddListener(OnNoClicked);

			// Closing with the close button is handled exactly like choosing No.
			_closeButton.onClick.AddListener(OnNoClicked);
		}

		protected override void OnViewDestroy()
		{
			_okButton.onClick.RemoveListener(OnOkayClicked);
			_laterButton.onClick.RemoveListener(OnLaterClicked);
			_noButton.onClick.RemoveListener(OnNoClicked);

			_closeButton.onClick.AddListener(OnNoClicked);

			base.OnViewDestroy();
		}

		/// <summary>
		/// No rating action happens here. Each choice only dismisses the view.
		/// </summary>
		private void OnOkayClicked()
		{
			Close();
		}

		private void OnLaterClicked()
		{
			Close();
		}

		private void OnNoClicked()
		{
			Close();
		}
	}
}
