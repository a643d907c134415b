/*
 * Terms modal that closes when its close button is pressed. The listener is added on awake and
 * removed on destroy.
 */
using Teldelix.Combustion.Localization;
using UnityEngine.UI;
namespace Teldelix.Dalvatia.UI.Modals
{
	public class TermsModal : BlurredAnimatedView
	{
		[UnityEngine.SerializeField] private Button _closeButton;
		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			_closeButton.onClick.AddListener(OnClose);
		}

		protected override void OnViewDestroy()
		{
			base.OnViewDestroy();

			_closeButton.onClick.RemoveListener(OnClose);
		}

		protected override void OnEnableInput(bool enable)
		{
		}

		private void OnClose()
		{
			Close();
		}
	}
}
