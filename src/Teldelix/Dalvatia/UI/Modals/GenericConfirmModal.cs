/*
 * Reusable confirmation modal with title and description text and OK and Cancel buttons. Each
 * button plays the click sound and raises its event with this modal as the argument. The modal
 * never closes itself, so subscribers call Close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Dalvatia.UI.Modals
{
	public sealed class GenericConfirmModal : BlurredAnimatedView
	{
		#region Public events
		
		public event Action<GenericConfirmModal> OkClick;
		public event Action<GenericConfirmModal> CancelClick;
		
		#endregion
		
		#region Inspector attributes
		
		[SerializeField]
		private Button _cancelButton = null;
		
		[SerializeField]
		private Button _okButton = null;
		
		[SerializeField]
		private Text _titleText = null;
		
		[SerializeField]
		private Text _descriptionText= null;
		
		#endregion
		
		#region Properties
		
		/// <summary>
		/// Write-only; the value goes straight into the label.
		/// </summary>
		public string Title
		{
			set { _titleText.text = value; }
		}
		
		public string Description
		{
			set { _descriptionText.text = value; }
		}
		
		/// <summary>
		/// Reads and sets whether the Cancel button's object is active, which shows or hides that
		/// button.
		/// </summary>
		public bool CancelButtonAvailable
		{
			get { return _cancelButton.gameObject.activeSelf; }
			set { _cancelButton.gameObject.SetActive(value); }
		}
		
		#endregion

		#region Unity overrides

		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			_okButton.onClick.AddListener(OnOkClicked);
			_cancelButton.onClick.AddListener(OnCancelClicked);
		}
		
		protected override void OnViewDestroy()
		{
			// Clearing the subscribers here stops any handler from outliving this view.
			OkClick = null;
			CancelClick = null;

			base.OnViewDestroy();
		}
		
		/// <summary>
		/// Both buttons follow the input state together.
		/// </summary>
		protected override void OnEnableInput(bool enable)
		{
			_okButton.interactable = enable;
			_cancelButton.interactable = enable;
		}
		
		#endregion
		
		#region Private methods
		
		private void OnCancelClicked()
		{
			SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);

			if(CancelClick != null)
				CancelClick(this);
		}

		private void OnOkClicked()
		{
			SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);

			if(OkClick != null)
				OkClick(this);
		}

		#endregion
	}
}
