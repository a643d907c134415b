/*
 * Modal for a disconnected player. SetDisconnectedPlayer fills in the waiting text and shows the
 * host-only controls. The remove button raises RemovePlayer with this modal without closing it.
 */
using System;
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Modals
{
	public sealed class PlayerDisconnectedModal : CastableView
	{
		#region Public Events
		
		public event Action<PlayerDisconnectedModal> RemovePlayer;
		
		#endregion
		
		#region Inspector attributes
		
		[SerializeField]
		private Button _removeButton = null;

		[SerializeField]
		private Text _waitingPlayerText = null;

		[SerializeField]
		private GameObject _hostMode = null;
		
		#endregion
		
		#region Unity overrides
		
		protected override void OnViewAwake()
		{
			base.OnViewAwake();
			
			_removeButton.onClick.AddListener(OnRemoveClicked);
		}
		
		protected override void OnViewDestroy()
		{
			_removeButton.onClick.RemoveListener(OnRemoveClicked);

			base.OnViewDestroy();
		}
		
		#endregion
		
		/// <summary>
		/// name replaces the "player" token in the localized wait message. _hostMode is active only
		/// when isUserHost is true.
		/// </summary>
		public void SetDisconnectedPlayer(string name, bool isUserHost)
		{
			_waitingPlayerText.text = LocalizationService.GetText(LocaleStringNames.DISCONNECT_PLAYER_WAIT, new Token[]{new Token("player", name)});
			_hostMode.gameObject.SetActive(isUserHost);
		}
		
		private void OnRemoveClicked()
		{
			if(RemovePlayer != null)
				RemovePlayer(this);
		}
	}
}
