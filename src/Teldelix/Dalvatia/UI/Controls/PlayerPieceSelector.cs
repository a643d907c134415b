using System;
using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia.Managers;
using Teldelix.Localization.Generated;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Controls
{
	/// <summary>
	/// One lobby slot. Tapping a free slot opens a popup: take it as your token, or add a computer
	/// player on it. Tapping your own slot gives it up, tapping a computer player's slot removes it.
	/// The owner sends the requests; the slot changes only through UpdatePlayer.
	/// </summary>
	public class PlayerPieceSelector : MonoBehaviour
	{
		[SerializeField] private Button _tokenButton;
		[SerializeField] private Transform _tokenContainer;
		[SerializeField] private Text _playerNameText;
		[SerializeField] private GameObject _glow;
		[SerializeField] private GameObject _popup;
		[SerializeField] private Button _selectAsTokenButton;
		[SerializeField] private Button _addComputerButton;

		public event Action<PlayerPieceSelector> SelectionChanged;
		public event Action<PlayerPieceSelector> SelectionChangedAi;
		public event Action<int> CloseAllOtherPopups;

		public int TokenIndex { get; set; }
		public Guid Player { get; set; }
		public bool IsAI { get; private set; }
		public bool IsFromCastView { get; set; }
		public Transform TokenContainer { get { return _tokenContainer; } }
		public bool IsSelected { get { return Player != Guid.Empty; } }
		public bool IsGlowActive { get { return _glow.activeSelf; } }

		/// <summary>
		/// A cast view's slots only show; they take no taps.
		/// </summary>
		public void Init()
		{
			_glow.SetActive(false);
			_popup.SetActive(false);
			_playerNameText.text = string.Empty;
			_tokenButton.interactable = !IsFromCastView;
			if (!IsFromCastView)
			{
				_selectAsTokenButton.GetComponentInChildren<Text>(true).text = LocalizationService.GetText(LocaleStringNames.LOBBY_SELECTASTOKEN);
				_addComputerButton.GetComponentInChildren<Text>(true).text = LocalizationService.GetText(LocaleStringNames.LOBBY_ADDCOMPUTERPLAYER);
				_tokenButton.onClick.AddListener(OnTokenClicked);
				_selectAsTokenButton.onClick.AddListener(OnSelectAsTokenClicked);
				_addComputerButton.onClick.AddListener(OnAddComputerClicked);
			}
		}

		/// <summary>
		/// Guid.Empty frees the slot; its glow stays on until HideGlowAnimation.
		/// </summary>
		public void UpdatePlayer(Guid player, bool fromCast)
		{
			Player = player;
			var p = player == Guid.Empty ? null : Game.inst.playerManager[player];
			IsAI = p != null && p.isAI;
			if (p == null)
			{
				_playerNameText.text = string.Empty;
				return;
			}
			_playerNameText.text = IsAI ? LocalizationService.GetText(LocaleStringNames.LOBBY_COMPUTEAIPLAYER) : p.name;
			_glow.SetActive(true);
			ClosePopup();
		}

		public void HideGlowAnimation()
		{
			_glow.SetActive(false);
		}

		public void ClosePopup()
		{
			_popup.SetActive(false);
		}

		/// <summary>
		/// Off while the lobby is full.
		/// </summary>
		public void ToggleAIButton(bool enable)
		{
			_addComputerButton.interactable = enable;
		}

		private void OnTokenClicked()
		{
			if (CloseAllOtherPopups != null)
			{
				CloseAllOtherPopups(TokenIndex);
			}

			if (Player == Guid.Empty)
			{
				_popup.SetActive(!_popup.activeSelf);
			}
			else if (IsAI)
			{
				IsAI = false;
				RaiseSelectionChangedAi();
			}
			else
			{
				OnSelectAsTokenClicked();
			}
		}

		private void OnSelectAsTokenClicked()
		{
			ClosePopup();
			if (SelectionChanged != null)
			{
				SelectionChanged(this);
			}
		}

		/// <summary>
		/// IsAI is set first: the owner reads it as the slot's state after the tap.
		/// </summary>
		private void OnAddComputerClicked()
		{
			ClosePopup();
			IsAI = true;
			RaiseSelectionChangedAi();
		}

		private void RaiseSelectionChangedAi()
		{
			if (SelectionChangedAi != null)
			{
				SelectionChangedAi(this);
			}
		}
	}
}
