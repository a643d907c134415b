/*
 * Runs the settings screen: volume sliders, back, quit, help, legal, terms, ads-info modals and a
 * cast button. Awake caches managers from the GameController singleton, sets the sliders from
 * stored audio values and subscribes every handler; OnViewDestroy removes each of them. Modals
 * open on the "UIModals" layer and are removed from it by their Closed handlers. Quitting goes
 * through a confirm modal, then reports the player's standing, clears the session ids, shows
 * loading and on the next frame switches to MenuMode.
 */
using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Audio;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI.Controls;
using Teldelix.Dalvatia.UI.Modals;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Views
{
	public class SettingsView : BlurredAnimatedView
	{
		public SettingsViewResult Result { get { return _result; } set { _result = value; } }

		[SerializeField] private Button _backButton = null;
		[SerializeField] private Button _quitButton = null;
		[SerializeField] private Button _helpButton = null;
		[SerializeField] private Button _legalButton = null;
		[SerializeField] private Button _termsButton = null;
		[SerializeField] private Button _aboutAddsButton = null;
		[SerializeField] private Slider _musicSlider = null;
		[SerializeField] private Slider _fxSlider = null;
		[SerializeField] private CastButton _castButton = null;

		private NetworkManager _netManager;
		private GameController _gameController;
		private AudioManager _audioManager;
		private ViewManager _viewManager;
		private LoadingTransitionManager _loadTransitionManager;
		private LegalModal _legalModal;
		private TermsModal _termsModal;
		private TutorialModal _tutorialModal;

		/// <summary>
		/// Starts as NONE; this class changes it only through the Result setter.
		/// </summary>
		private SettingsViewResult _result = SettingsViewResult.NONE;

		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			_gameController = SingletonMonoBehaviour<GameController>.Instance;
			_netManager = _gameController.NetworkManager;
			_audioManager = _gameController.AudioManager;
			_viewManager = _gameController.ViewManager;
			_loadTransitionManager = _gameController.LoadingTransitionManager;

			// Paired with the Unsubscribe in OnViewDestroy so a destroyed view gets no more
			// network callbacks.
			_netManager.Subscribe(NetworkEventType.System, OnSystemEvent);

			_legalButton.onClick.AddListener(OnLegalButtonPressed);
			_termsButton.onClick.AddListener(OnTermsButtonPressed);
			_aboutAddsButton.onClick.AddListener(OnWebSiteButtonPressed);
			_backButton.onClick.AddListener(OnBackButtonPressed);
			_quitButton.onClick.AddListener(OnQuitButtonPressed);
			_helpButton.onClick.AddListener(OnHelpButtonPressed);
            _castButton.Casting += OnCastingRequested;

			_audioManager.ValueChanged += OnValueChanged;

			// Values are set before the listeners are added below, so loading them does not call
			// back into SetFloatValue.
			_fxSlider.value = _audioManager.GetFloatValue("gameplaySfxVolume");
			_musicSlider.value = _audioManager.GetFloatValue("musicVolume");
			_fxSlider.onValueChanged.AddListener(OnFXSliderChange);
			_musicSlider.onValueChanged.AddListener(OnMusicSliderChange);

            LocalyticsManager.TagScreen("Settings");
		}

		protected override void OnViewDestroy()
		{
			base.OnViewDestroy();

			_audioManager.ValueChanged -= OnValueChanged;

			_netManager.Unsubscribe(NetworkEventType.System, OnSystemEvent);

			_legalButton.onClick.RemoveListener(OnLegalButtonPressed);
			_termsButton.onClick.RemoveListener(OnTermsButtonPressed);
			_aboutAddsButton.onClick.RemoveListener(OnWebSiteButtonPressed);
			_backButton.onClick.RemoveListener(OnBackButtonPressed);
			_quitButton.onClick.RemoveListener(OnQuitButtonPressed);
			_helpButton.onClick.RemoveListener(OnHelpButtonPressed);
            _castButton.Casting -= OnCastingRequested;
            _fxSlider.onValueChanged.RemoveListener(OnFXSliderChange);
			_musicSlider.onValueChanged.RemoveListener(OnMusicSliderChange);
		}

		protected override void OnEnableInput(bool enable)
		{
			_backButton.interactable = enable;
			// Quit only works during a game; OnQuitButtonPressed checks the same flag again.
			_quitButton.interactable = Game.inst.StateData.InGame ? enable : false;
			_helpButton.interactable = enable;

			_fxSlider.interactable = enable;
			_musicSlider.interactable = enable;

			_castButton.interactable = enable;
		}

		/// <summary>
		/// Keeps the sliders in step when the audio manager reports a change; keys other than the
		/// two slider keys are ignored.
		/// </summary>
		private void OnValueChanged(string audioValue, float value)
		{
			switch (audioValue)
			{
				case "gameplaySfxVolume":
					_fxSlider.value = value;
					break;
				case "musicVolume":
					_musicSlider.value = value;
					break;
			}
		}

		private void OnFXSliderChange(float newValue)
		{
            // We do not want to adjust player sfx while they are cast.
            // If they adjust this, it will adjust for ALL sounds.
            if(!_gameController.CastManager.IsCasting)
            {
                _audioManager.SetFloatValue("sfxVolume", newValue);
            }

            // gameplaySfxVolume is stored even while casting, so the slider value persists
            // although the global sfxVolume stays untouched.
            _audioManager.SetFloatValue("gameplaySfxVolume", newValue);
		}

		private void OnMusicSliderChange(float newValue)
		{
			_audioManager.SetFloatValue("musicVolume", newValue);
		}
		
        private void OnBackButtonPressed()
        {
			_gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiGreyButtonClick, GameDefines.Audio.Channels.SfxChannel);

            Close();
        }

		private void OnLegalButtonPressed()
		{
			_gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);
			LocalyticsManager.TagEvent("SettingsMenu_Privacy");

			// The modal reference is kept in a field so OnLegalModalClosed can detach from it and
			// clear it.
			LegalModal modalPrefab = _gameController.GetAsset<LegalModal>("Master", GameDefines.Assets.MODAL_LEGAL);
			_legalModal = _viewManager.AddView(modalPrefab, "UIModals", true);
			_legalModal.Closed += OnLegalModalClosed;
		}

		private void OnTermsButtonPressed()
		{
			_gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);
			LocalyticsManager.TagEvent("SettingsMenu_Terms");

			TermsModal modalPrefab = _gameController.GetAsset<TermsModal>("Master", GameDefines.Assets.MODAL_TERMS);
			_termsModal = _viewManager.AddView(modalPrefab, "UIModals", true);
			_termsModal.Closed += OnTermsModalClosed;
		}

		private void OnWebSiteButtonPressed()
		{
			AboutAddsModal aboutModalPrefab = _gameController.GetAsset<AboutAddsModal>("Master", GameDefines.Assets.MODAL_ABOUT_ADS);

			// If the asset lookup returns null, no modal opens.
			if (aboutModalPrefab == null) return;

			AboutAddsModal aboutModal = _viewManager.AddView(aboutModalPrefab, "UIModals", true);
			aboutModal.Closed += OnWebModalClosed;
		}

		/// <summary>
		/// Each close handler detaches itself before removing the view from the layer named by the
		/// event.
		/// </summary>
		private void OnWebModalClosed(Layer layer, View view)
		{
			AboutAddsModal aboutModal = view as AboutAddsModal;
			aboutModal.Closed -= OnWebModalClosed;
			_viewManager.RemoveView(layer.Name, view.Name, true);
		}

		private void OnLegalModalClosed(Layer layer, View view)
		{
			_legalModal.Closed -= OnLegalModalClosed;
			_viewManager.RemoveView(layer.Name, view.Name, true);
			_legalModal = null;
		}

		private void OnTermsModalClosed(Layer layer, View view)
		{
			_termsModal.Closed -= OnTermsModalClosed;
			_viewManager.RemoveView(layer.Name, view.Name, true);
			_termsModal = null;
		}

		private void OnHelpButtonPressed()
		{
			_gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);

			TutorialModal tutorialViewPrefab = _gameController.GetAsset<TutorialModal>("Master", GameDefines.Assets.VIEW_TUTORIAL);
			_tutorialModal = _gameController.ViewManager.AddView(tutorialViewPrefab, "UIModals", true);
			_tutorialModal.Closed += OnTutorialClosed;

            LocalyticsManager.TagEvent("SettingsMenu_Help");
		}

		/// <summary>
		/// Removes the tutorial view from its layer, passing false where the other modal handlers
		/// pass true.
		/// </summary>
		private void OnTutorialClosed(Layer layer, View view)
		{
			_gameController.ViewManager.RemoveView(layer.Name, view.Name, false);
		}

		private void OnQuitButtonPressed()
		{
			// Same InGame guard as OnEnableInput, so the action is refused even if the button is
			// somehow pressed.
			if (!Game.inst.StateData.InGame)
				return;

			_gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);

			GenericConfirmModal modalPrefab = _gameController.GetAsset<GenericConfirmModal>("Master", GameDefines.Assets.MODAL_GENERIC_CONFIRM);

			if (modalPrefab == null) return;

			GenericConfirmModal modal = _viewManager.AddView(modalPrefab, "UIModals", true);
			modal.Title = LocalizationService.GetText(LocaleStringNames.GAME_QUITTITLE);
			modal.Description = LocalizationService.GetText(LocaleStringNames.GAME_QUITDESCRIPTION);

			// All three handlers are detached in OnQuitModalClosed.
			modal.OkClick += OnQuitConfirmed;
			modal.CancelClick += OnCancelClicked;
			modal.Closed += OnQuitModalClosed;
		}

		private void OnQuitModalClosed(Layer layer, View view)
		{
			GenericConfirmModal modal = view as GenericConfirmModal;
			modal.OkClick -= OnQuitConfirmed;
			modal.CancelClick -= OnCancelClicked;
			modal.Closed -= OnQuitModalClosed;

			_viewManager.RemoveView(layer.Name, view.Name, true);
		}

		/// <summary>
		/// Ranks players by total stamp height before leaving. Dictionary.Add throws if two players
		/// share an id.
		/// </summary>
		private void OnQuitConfirmed(GenericConfirmModal modal)
		{
            Dictionary<System.Guid, float> passportHeights = new Dictionary<System.Guid, float>();

            //Calculating Player Standings
            foreach(Player player in Game.inst.playerManager.Players)
            {
                passportHeights.Add(player.id, PassportController.CalculateTotalStampHeight(player));
            }

            List<KeyValuePair<System.Guid, float>> finalPlayerStandings = passportHeights.ToList();

            // Sorts ascending by height; Reverse below makes it descending, so index 0 holds the
            // highest total. List.Sort is not stable, so players with equal heights have no fixed
            // order.
            finalPlayerStandings.Sort((KeyValuePair<System.Guid, float> firstPair, KeyValuePair<System.Guid, float> nextPair) => { return firstPair.Value.CompareTo(nextPair.Value); });

            List<string> finalPlayerIDs = new List<string>();

            foreach(var keyValuePair in finalPlayerStandings)
            {
                finalPlayerIDs.Add(keyValuePair.Key.ToString());
            }

            // Example: heights A=3, B=7, C=5 sort to A, C, B and reverse to B, C, A; B is the
            // winner and a local player C gets standing 2.
            finalPlayerIDs.Reverse();

            // Figuring out if the ai won
			var winnerID = new System.Guid(finalPlayerIDs[0]);
			var winnerIsAI = Game.inst.playerManager[winnerID].isAI;
			// IndexOf gives -1 when the local id is absent, which makes the standing 0.
			var playerStanding = finalPlayerIDs.IndexOf(Game.inst.player.id.ToString()) + 1;

			var placePropViewEvent = new Dictionary<string, string>
			{
				{ "Podium_Place", playerStanding.ToString() }
			};

            LocalyticsManager.TagEvent("SettingsMenu_Quit", placePropViewEvent);

			// The extra AI-loss event is tagged only when the top-ranked player is an AI.
			if (winnerIsAI)
			{
				LocalyticsManager.TagEvent("GameOver_Loser_AI", placePropViewEvent);
			}

            // The client id and last room name are cleared before the loading view appears and the
            // mode changes.
            Game.inst.ClientId = System.Guid.Empty;
            Game.inst.LastRoomName = null;
			_loadTransitionManager.ShowLoading(GameDefines.Game.LoadingViewName, "UILoading", true);
            // DelayedClose closes the confirm modal and changes to MenuMode at the end of the
            // frame.
            StartCoroutine(DelayedClose(modal));
		}
		
        private void OnCancelClicked(GenericConfirmModal modal)
        {
			modal.Close();
        }

        /// <summary>
        /// Sets someoneCasting for CastingStarted, IsCasting and RequestToCast, then ORs in whether
        /// any player is already casting. The host writes the serialized state to the room
        /// properties, and any connected client raises CAST_REQUESTED with the action as an int.
        /// </summary>
        private void OnCastingRequested(CastingAction castingAction)
        {
            bool someoneCasting = false;

            switch(castingAction)
            {
                case CastingAction.CastingStarted:
                case CastingAction.IsCasting:
                case CastingAction.RequestToCast:
                    someoneCasting = true;
                    break;
            }

            Game.inst.StateData.IsSomeoneCasting = someoneCasting || Game.inst.playerManager.AreAnyPlayersCasting();

            if(_netManager.IsHost)
            {
                _netManager.RoomProperties = Game.inst.StateData.Serialize();
            }

            if(_netManager.IsConnected)
            {
                _netManager.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.CAST_REQUESTED, new Dictionary<string, object>()
                {
                    { "CAST_ACTION", (int)castingAction },
                });
            }
        }

		private void OnSystemEvent(NetworkEvent e)
		{
			switch (e.EventID)
			{
				case (int)SystemEvent.ClientStateChanged:
					ClientState state = (ClientState)(int)e.Data[SystemEventData.ClientState.State];
					break;
			}
		}

        /// <summary>
        /// Waiting for the end of frame lets the loading view shown in OnQuitConfirmed come up
        /// before the modal closes and the mode changes.
        /// </summary>
        private IEnumerator DelayedClose(GenericConfirmModal modal)
        {
            yield return new WaitForEndOfFrame();

            modal.Close();
            
            SingletonMonoBehaviour<GameController>.Instance.ModeManager.ChangeMode<Modes.MenuMode>();
        }

		public enum SettingsViewResult
		{
			NONE,
			HOST,
			JOIN,
			MAIN
		}
	}
}
