/*
 * One-button error modal whose title and description are set by its caller. It records a
 * JoinMenu_Error event when it awakes. OK plays the click sound and closes it.
 */
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Modals
{
	public sealed class JoinFailedModal : BlurredAnimatedView
	{
		#region Inspector attributes
		
		[SerializeField]
		private Button _okButton = null;
		
		[SerializeField]
		private Text _titleText = null;
		
		[SerializeField]
		private Text _descriptionText= null;
		
		#endregion
		
		#region Properties
		
		public string Title
		{
			set { _titleText.text = value; }
		}
		
		public string Description
		{
			set { _descriptionText.text = value; }
		}
		
		#endregion
		
		
		#region Unity overrides

		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			_okButton.onClick.AddListener(OnOkayClicked);

			// Sent on every awake, so each created instance records one event.
			LocalyticsManager.TagEvent("JoinMenu_Error");
		}

		protected override void OnViewDestroy()
		{
			_okButton.onClick.RemoveListener(OnOkayClicked);

			base.OnViewDestroy();
		}
		
		#endregion
		
		
		#region Private methods

		private void OnOkayClicked()
		{
			SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);
			Close();
		}

		#endregion
	}
}
