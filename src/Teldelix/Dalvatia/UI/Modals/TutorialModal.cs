/*
 * How-to-play modal. It records a "How To Play" screen view for analytics when it wakes and closes
 * when its close button is pressed.
 */
using Teldelix.Combustion.UI;
using UnityEngine.UI;
using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Managers;
using Teldelix.Combustion.Utilities;


namespace Teldelix.Dalvatia.UI.Modals
{
	public sealed class TutorialModal : View
	{
		[UnityEngine.SerializeField] private Button _closeButton;

		protected override void OnViewAwake()
		{
			base.OnViewAwake();
			
			_closeButton.onClick.AddListener(OnClose);

			// Tagged in awake, so it is recorded once for each created instance.
			LocalyticsManager.TagScreen("How To Play");
		}

		protected override void OnViewDestroy()
		{
			_closeButton.onClick.AddListener(OnClose);

			base.OnViewDestroy();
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
