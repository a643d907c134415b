/*
 * Informational modal that stores a seen flag in the user prefs on awake. The Okay button closes
 * it. The cast button raises CastButtonPressed without closing it.
 */
using System;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Modals
{
	public sealed class PlayOnCastModal : BlurredAnimatedView
	{

		#region Events
		public event Action<PlayerDisconnectedModal> RemovePlayer;
		public event Action CastButtonPressed;

		#endregion

		#region Inspector attributes
		
		[SerializeField]
		private Button _okayButton = null;
		
		[SerializeField]
		private Button _castButton = null;
		
		#endregion

		#region Private members
		private NetworkManager _netManager;
		#endregion

		#region Unity overrides

		/// <summary>
		/// The flag is written on every awake, so it is set once the modal is created, whichever
		/// button is later pressed.
		/// </summary>
		protected override void OnViewAwake()
		{
			base.OnViewAwake();
			_netManager = SingletonMonoBehaviour<GameController>.Instance.NetworkManager;

			_okayButton.onClick.AddListener(OnOkayClicked);
			_castButton.onClick.AddListener (OnCastButtonPressed);

			//set we have seen the modal
			SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetBool(GameDefines.UserData.HAS_SEEN_FTUX_GOOGLE_CAST, true);
		}

		protected override void OnViewDestroy()
		{
			_okayButton.onClick.RemoveListener(OnOkayClicked);
			_castButton.onClick.RemoveListener (OnCastButtonPressed);

			base.OnViewDestroy();
		}
		
		#endregion
		
		#region Private methods

		private void OnCastButtonPressed()
		{
			// Raised on every press; with no subscriber, the press has no effect.
			if(CastButtonPressed != null)
				CastButtonPressed();
		}

		private void OnOkayClicked()
		{
			Close();
		}

		#endregion
	}
}
