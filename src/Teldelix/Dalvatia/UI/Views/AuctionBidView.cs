/*
 * Runs the auction panel for one board location. It shows the location card and a gold tray badge,
 * lets the player pick a bid from a horizontal strip of price labels in steps of 20, and reports
 * the choice through the Bid or Pass events. Initialize runs once; after that, each
 * UpdateAuctionBidView switches the panels by AuctionViewState, builds the strip on the first
 * BIDDING update and trims it on later ones, and restarts a countdown tween whose end counts as a
 * pass. When the top bidder changes, the tray slides out, shows that bidder's token and price, and
 * slides back in. The countdown pauses and resumes with the game's pause signal.
 */
using System;
using System.Collections.Generic;

using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Logging;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.UI.Controls;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Views
{
	/// <summary>
	/// The Beginning of the Auction tracking system.
	/// </summary>
	public sealed class AuctionBidView : BlurredAnimatedView
	{
		const float CENTER_POINT = 0; 

		#region Inspector Fields

		[SerializeField] Transform _locationCardContainer = null;
		[SerializeField] LocationCard _locationCardPrefab = null;
		[SerializeField] Text _descriptionText = null;
		[SerializeField] Text _cantOutBidText = null;
		[SerializeField] Button _passButton = null;
		[SerializeField] Button _bidButton = null;
		[SerializeField] Image _timerFiller = null;

		[SerializeField] Image _MrCapitalismLoser = null;
		[SerializeField] Image _MrCapitalismWinner = null;
		[SerializeField] Text _winnerText = null;

		[SerializeField] GameObject _textTemplate = null;
		[SerializeField] GameObject _slidePanel = null;
		[SerializeField] GameObject _biddingArea = null;
		[SerializeField] RectTransform _centerReference;
		/// <summary>
		/// Gap between neighbouring price labels in the strip, added to the template width to give
		/// the spacing.
		/// </summary>
		[SerializeField] float _margin = 20;
		/// <summary>
		/// Distance the strip is nudged on each OnScroll call while the selected label is off
		/// centre.
		/// </summary>
		[SerializeField] float _driftSpeed = 2;
		/// <summary>
		/// Horizontal scroll speed below which the scroll rect is stopped once a label is centred.
		/// </summary>
		[SerializeField] int _stopVelocityThreshold = 500;

		[SerializeField] float _edgeThreshold = 1;
		/// <summary>
		/// Distance from the centre reference's pivot within which a label counts as centred and
		/// stops drifting.
		/// </summary>
		[SerializeField] float _centerThreshold = .2f;

		[SerializeField] RectTransform _goldTray = null;
		/// <summary>
		/// Anchored y positions between which the gold tray tweens, hidden and shown.
		/// </summary>
		[SerializeField] float _trayHiddenY = -180;
		[SerializeField] float _trayShownY = 107;
		[SerializeField] float _trayAnimateTime = 0.5f;
		/// <summary>
		/// Delay before the tray slides in, used both on Initialize and after each top bidder swap.
		/// </summary>
		[SerializeField] float _firstTimeDelay = 0.25f;
		[SerializeField] LeanTweenType _trayAnimateInType = LeanTweenType.easeOutBack;
		[SerializeField] LeanTweenType _trayAnimateOutType = LeanTweenType.easeInBack;

		[SerializeField] GameObject _upForAuctionLayout = null;
		[SerializeField] Text _upForAuctionText = null;

		[SerializeField] GameObject _topBidLayout = null;
		[SerializeField] Image _topBidTokenImage = null;
		[SerializeField] Text _TopBidText = null;

		[SerializeField] Text _badgeText_TopBid = null;
		[SerializeField] Text _badgeText_Winner = null;
		#endregion

		#region Private Member Fields
		BoardSpace _locationData = null;

		/// <summary>
		/// Last amount sent through Bid; zero means no bid yet, and the WAITING state uses it to
		/// pick its message.
		/// </summary>
		int _yourLastBidAmount = 0;
		int _highestBidAmount = 0;
		/// <summary>
		/// Player money from Initialize; no label above it is created or kept.
		/// </summary>
		int _maxValue;
		/// <summary>
		/// Value of the first label; replaced on every update from minimumBid.
		/// </summary>
		int _minValue;
		bool _sliderSetUp = false;

		/// <summary>
		/// Label i is worth _minValue + 20 × i, which OnBidClicked relies on to turn the selection
		/// back into an amount.
		/// </summary>
		List<GameObject> _scrollValueObjects;
		/// <summary>
		/// Index into _scrollValueObjects of the label in the centre window, set by OnScroll and
		/// reset to zero by UpdateSlider.
		/// </summary>
		int _currentSelectionID;
		RectTransform _templateRectTransform;
		RectTransform _sliderRectTransform;
		AuctionViewState _state;

		/// <summary>
		/// Token index of the bidder now shown on the tray; -1 means none has been shown yet.
		/// </summary>
		int _highestBidderTokenIndex = -1;
		#endregion

		#region Public Methods
		/// <summary>
		/// Raised when an AuctionView is passing.
		/// </summary>
		public event Action Pass;

		/// <summary>
		/// Raised when an AuctionView is bidding.
		/// </summary>
		public event Action<int> Bid;

		/// <summary>
		/// Update UI to enable input.
		/// </summary>
		public bool EnableInteractions
		{
			set
			{
				_bidButton.interactable = value;
				_passButton.interactable = value;
			}
		}

		/// <summary>
		/// Update UI to show or hide Bid Buttons
		/// </summary>
		public bool ShowBidButtons
		{
			set
			{
				_bidButton.gameObject.SetActive(value);
				_passButton.gameObject.SetActive(value);
				_biddingArea.SetActive(value);
				_timerFiller.gameObject.SetActive(value);
			}
		}
		#endregion

		#region AuctionView Inherited Methods
		/// <summary>
		/// OnViewAwake is called when the view is first created.
		/// </summary>
		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			// Matched by Unsubscribe in OnViewDestroy, so the timer tween follows the game's pause
			// state only while the view exists.
			Game.inst.Paused.Subscribe(OnGamePaused);

			SetTextOnButton(_passButton, LocalizationService.GetText(LocaleStringNames.AUCTION_BUTTON_PASS));
			SetTextOnButton(_bidButton, LocalizationService.GetText(LocaleStringNames.AUCTION_BUTTON_BID));
			_descriptionText.text = LocalizationService.GetText(LocaleStringNames.AUCTION_WAITTURN);
			_cantOutBidText.text = LocalizationService.GetText(LocaleStringNames.AUCTION_NOMONEY);
			_winnerText.text = LocalizationService.GetText(LocaleStringNames.AUCTION_WINNER);
			_MrCapitalismLoser.gameObject.SetActive(false);
			_MrCapitalismWinner.gameObject.SetActive(false);

			_bidButton.onClick.AddListener(OnBidClicked);
			_passButton.onClick.AddListener(OnPassClicked);

			_sliderSetUp = false;
			_scrollValueObjects = new List<GameObject>();
			_templateRectTransform = _textTemplate.GetComponent<RectTransform>();
			_sliderRectTransform = _slidePanel.GetComponent<RectTransform>();

			_upForAuctionLayout.SetActive(true);
			_topBidLayout.SetActive(false);

			//Badges
			_upForAuctionText.text = LocalizationService.GetText(LocaleStringNames.AUCTION_UP_FOR_AUCTION);
			_badgeText_TopBid.text = LocalizationService.GetText(LocaleStringNames.AUCTION_TOPBID);
			_badgeText_Winner.text = LocalizationService.GetText(LocaleStringNames.AUCTION_WINNER);
			_badgeText_Winner.gameObject.SetActive(false);

			// Places the tray at its hidden height so that Initialize can slide it into view.
			UpdateGoldTrayAnimation(_trayHiddenY);
            LocalyticsManager.TagScreen("Auction");
		}

		/// <summary>
		/// OnViewDestroy is called when the view is being destroyed.
		/// </summary>
		protected override void OnViewDestroy()
		{
			// Clearing both events removes every subscriber the view was given before it goes
			// away.
			Pass = null;
			Bid = null;

			Game.inst.Paused.Unsubscribe(OnGamePaused);

			LeanTween.cancel(_timerFiller.gameObject);

			base.OnViewDestroy();
		}

		/// <summary>
		/// OnEnableInput is called when you want the view to enable or disable Input.
		/// </summary>
		/// <param name="enable">Determines whether input is enabled for this view.</param>
		protected override void OnEnableInput(bool enable)
		{
			EnableInteractions = enable;
		}
		#endregion

		#region Public API

		/// <summary>
		/// Initializes the Auction view with data needed by the view.
		/// </summary>
		/// <param name="gameClient">GameClient.</param>
		/// <param name="location">BoardSpace.</param>
		/// <param name="playerMoney">int amount player has.</param>
		public void Initialize(GameClient gameClient, BoardSpace location, int playerMoney)
		{
			// Cache data
			_locationData = location;
			// Sets the top of the bid strip; SetUpSlider stops at the last step of 20 from the
			// minimum that does not exceed this.
			_maxValue = playerMoney;

			// Init the card..
			LocationCard newLocationCardView = Instantiate(_locationCardPrefab);
			newLocationCardView.transform.SetParent(_locationCardContainer);
			newLocationCardView.transform.localScale = Vector3.one;
			newLocationCardView.transform.localPosition = Vector3.zero;
			newLocationCardView.Initialize(gameClient, location, false);

			// The tray slides in from its hidden height set in OnViewAwake.
			AnimateInGoldTray(_firstTimeDelay);
		}

		/// <summary>
		/// Plays the tutorial animation found in the Animator component.
		/// </summary>
		public void PlayTutorialAnimation()
		{
			bool shouldDisplayTutorial;
			Teldelix.Combustion.Utilities.SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetBool(GameDefines.UserData.SHOW_AUCTION_TUTORIAL, out shouldDisplayTutorial, true);

			if (shouldDisplayTutorial)
			{
				_animator.SetTrigger("Tutorial");
				Teldelix.Combustion.Utilities.SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetBool(GameDefines.UserData.SHOW_AUCTION_TUTORIAL, false);
			}
		}

		/// <summary>
		/// Updates the auction bid view.
		/// </summary>
		/// <param name="state">AuctionViewState.</param>
		/// <param name="currentBid">Current minimum bid.</param>
		public void UpdateAuctionBidView(AuctionViewState state, int currentBid, int highestBidderTokenIndex = -1, int minimumBid = 0)
		{
			_state = state;
			_highestBidAmount = currentBid;
			_minValue = minimumBid;

			switch(_state)
			{
				case AuctionViewState.BIDDING:
					// The first BIDDING update creates the labels; later ones only relabel or
					// remove existing labels.
					if (_sliderSetUp) 
					{
						UpdateSlider();
					}
					else
					{
						_sliderSetUp = true;
						SetUpSlider();
					}

					_descriptionText.gameObject.SetActive(false);
					_cantOutBidText.gameObject.SetActive(false);
					ShowBidButtons = true;
					EnableInteractions = true;

					// Called on every BIDDING update, but the prefs flag lets the tutorial play
					// only once.
					PlayTutorialAnimation();
					// Restarts the countdown from full on each BIDDING update.
					StartTimer();

					break;
				case AuctionViewState.PASSED:
					_descriptionText.gameObject.SetActive(true);
					_cantOutBidText.gameObject.SetActive(false);

					_descriptionText.text = LocalizationService.GetText(LocaleStringNames.AUCTION_PASSED);

					ShowBidButtons = false;
					EnableInteractions = false;

                    break;
				case AuctionViewState.WAITING:
					_descriptionText.gameObject.SetActive(true);
					_cantOutBidText.gameObject.SetActive(false);

					// A message with the player's own bid is shown only after this view has sent a
					// bid.
					if (_yourLastBidAmount > 0)
					{
						_descriptionText.text = LocalizationService.GetText(LocaleStringNames.AUCTION_YOUR_LAST_BID, new Token("BID", _yourLastBidAmount.ToString()));
					}
					else
                    {
						_descriptionText.text = LocalizationService.GetText(LocaleStringNames.AUCTION_WAITTURN);
                    }

					ShowBidButtons = false;
					EnableInteractions = false;

					break;
				case AuctionViewState.CANT_OUT_BID:
					_descriptionText.gameObject.SetActive(false);
					_cantOutBidText.gameObject.SetActive(true);

					_MrCapitalismLoser.gameObject.SetActive(true);

					ShowBidButtons = false;
					EnableInteractions = false;
					break;
			}

			// The tray animates only for a non-negative index that differs from the one shown. For
			// example, updates with indexes 2, 2, 3 animate on the first 2 and on the 3, and the
			// default -1 leaves the tray alone.
			if (highestBidderTokenIndex >= 0 && _highestBidderTokenIndex != highestBidderTokenIndex)
			{
				_highestBidderTokenIndex = highestBidderTokenIndex;
				AnimateOutGoldTray();
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// States of the auction view.
		/// </summary>
		public enum AuctionViewState
		{
			/// <summary>
			/// When the user can happily bid on the property.
			/// </summary>
			BIDDING,

			/// <summary>
			/// When the user has passed on the property.
			/// </summary>
			PASSED,

			/// <summary>
			/// When the user is waiting for their turn to bid.
			/// </summary>
			WAITING,

			/// <summary>
			/// When the user cannot outbid the most recent bidder.
			/// </summary>
			CANT_OUT_BID
		}
		#endregion

		#region Gold Tray Animation
		private void AnimateInGoldTray(float delay)
		{
			// Any running tray tween is cancelled first so that two tweens do not fight over the
			// position; the new one starts from wherever the tray is now.
			LeanTween.cancel(_goldTray.gameObject);
			LeanTween.value(_goldTray.gameObject, UpdateGoldTrayAnimation, _goldTray.anchoredPosition.y, _trayShownY, _trayAnimateTime).setEase(_trayAnimateInType).setDelay(delay);
		}

		private void AnimateOutGoldTray()
		{
			LeanTween.cancel(_goldTray.gameObject);
			// The content swap happens in the completion callback, while the tray is out of view.
			LeanTween.value(_goldTray.gameObject, UpdateGoldTrayAnimation, _goldTray.anchoredPosition.y, _trayHiddenY, _trayAnimateTime)
				.setEase(_trayAnimateOutType).setOnComplete(OnGoldTrayAnimateOutComplete);
		}

		private void UpdateGoldTrayAnimation(float value)
		{
			_goldTray.anchoredPosition = new Vector3(_goldTray.anchoredPosition.x, value);
		}

		private void OnGoldTrayAnimateOutComplete()
		{
			if (_highestBidderTokenIndex >= 0)
			{
				_topBidTokenImage.sprite = SingletonMonoBehaviour<GameController>.Instance.GetPlayerTokenImage(_highestBidderTokenIndex);
				// Uses _highestBidAmount as it stands when the slide-out ends, which is the
				// currentBid of the latest update.
				_TopBidText.text = LocalizationService.GetText(LocaleStringNames.MISC_PRICETAG, new Token("price", _highestBidAmount.ToString()));
				_upForAuctionLayout.SetActive(false);
				_topBidLayout.SetActive(true);
			}

			AnimateInGoldTray(_firstTimeDelay);
		}
		#endregion

		#region Slider Logic
		private void SetUpSlider()
		{
			int pos = 0;

			// For example, min 100 and max 150 give labels 100, 120 and 140, since 160 > 150 ends
			// the loop; if min exceeds max, no labels are made.
			for (int i = _minValue; i <= _maxValue; i+=20)
			{
				GameObject scrollValue = Instantiate(_textTemplate);
				scrollValue.SetActive(true);
				scrollValue.transform.SetParent(_slidePanel.transform);
				scrollValue.transform.localScale = new Vector3(1F, 1F, 1F);
				scrollValue.transform.localPosition = _textTemplate.transform.localPosition;
				Text text = scrollValue.GetComponent<Text>();
				text.text = LocalizationService.GetText(LocaleStringNames.MISC_PRICETAG, new Token("price", i.ToString()));

				// The first label keeps the template position; label pos sits pos × (template
				// width + margin) to the right of the template x.
				if (pos > 0)
				{
					scrollValue.transform.localPosition = new Vector3(scrollValue.transform.localPosition.x + (pos * (_templateRectTransform.sizeDelta.x + _margin)), 0, 0);
				}

				_scrollValueObjects.Add(scrollValue);
				pos++;
			}

			// The panel width covers every label slot plus the template's x offset on both ends;
			// the panel is reset to x 0 so the first label starts in view.
			_sliderRectTransform.sizeDelta = new Vector2(((pos * (_templateRectTransform.sizeDelta.x + _margin)) + _textTemplate.transform.localPosition.x * 2), _sliderRectTransform.sizeDelta.y);
			_slidePanel.transform.localPosition = new Vector3(0, _slidePanel.transform.localPosition.y, _slidePanel.transform.localPosition.z);

			// The template is hidden after being copied, but it still supplies the size and offset
			// used in the width formulas.
			_textTemplate.SetActive(false);
		}

		/// <summary>
		/// Reuses the existing labels and never adds any, so the strip can only keep or lose
		/// entries. For example, five labels with a new min 160 and max 200 become 160, 180 and
		/// 200, and the last two are destroyed.
		/// </summary>
		private void UpdateSlider()
		{
			_slidePanel.transform.localPosition = new Vector3(0, _slidePanel.transform.localPosition.y, _slidePanel.transform.localPosition.z);
			// The selection goes back to the first label, matching the panel reset to x 0.
			_currentSelectionID = 0;

			List<GameObject> _newScrollValueObjectList = new List<GameObject>();

			int i = _minValue;
			for (int j = 0; j < _scrollValueObjects.Count; j++)
			{
				if (i <= _maxValue)
				{
					Text text = _scrollValueObjects[j].GetComponent<Text>();
					text.text = LocalizationService.GetText(LocaleStringNames.MISC_PRICETAG, new Token("price", i.ToString()));

					_newScrollValueObjectList.Add(_scrollValueObjects[j]);
				}
				else
				{
					_scrollValueObjects[j].SetActive(false);
					Destroy(_scrollValueObjects[j]);
					_scrollValueObjects[j] = null;
				}
				i += 20;
			}

			// The list is rebuilt from the kept labels so that no destroyed entries remain in it.
			_scrollValueObjects.Clear();
			_scrollValueObjects.AddRange(_newScrollValueObjectList);

			_sliderRectTransform.sizeDelta = new Vector2((_scrollValueObjects.Count * (_templateRectTransform.sizeDelta.x + _margin)) + _textTemplate.transform.localPosition.x * 2, _sliderRectTransform.sizeDelta.y);
		}

		void OnBidClicked()
		{
			SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);

			StopCoroutine("UpdateTimer");
			// The timer tween is cancelled because its completion calls OnPassClicked, which would
			// otherwise fire a pass after the bid.
			LeanTween.cancel(_timerFiller.gameObject);
			
			ShowBidButtons = false;
			EnableInteractions = false;

			// For example, with a minimum of 100 and the third label selected (index 2), the bid
			// is 2 × 20 + 100 = 140.
			_yourLastBidAmount = (_currentSelectionID*20) + _minValue;

			if (null != Bid)
			{
				Bid(_yourLastBidAmount);
			}
		}

		void OnPassClicked()
		{
			SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel);

			StopCoroutine("UpdateTimer");
			// This handler also runs when the countdown ends; cancelling an already finished tween
			// is harmless.
			LeanTween.cancel(_timerFiller.gameObject);

			ShowBidButtons = false;
			EnableInteractions = false;

			if (null != Pass)
			{
				Pass();
			}
		}

		public void OnScroll(Vector2 scrollPos)
		{
			// Each label's world position is mapped into the centre reference's local space, and
			// its x is its offset from that pivot. For example, a reference 200 wide gives a
			// selection window of ±100. If several labels fall inside the window, the last one in
			// the list becomes the selection.
			for (int i = 0; i < _scrollValueObjects.Count; i++) 
			{
				Vector3 pointInReference = _centerReference.InverseTransformPoint(_scrollValueObjects[i].transform.position);
				float distance = Math.Abs(pointInReference.x);

                if (distance < (_centerReference.rect.width/2)) 
				{
					if (_currentSelectionID != i) 
					{
						_currentSelectionID = i;
					}

					UnityEngine.Debug.Log(distance);

					// Outside the centre threshold, the panel is nudged by _driftSpeed toward the
					// label: a positive x moves the panel by -_driftSpeed, and a negative x moves
					// it the other way.
					if (distance > _centerThreshold) 
					{
						//Not too close to center...

						if (pointInReference.x > 0) 
						{
							//On Left..
							_slidePanel.transform.localPosition = new Vector3(_slidePanel.transform.localPosition.x - _driftSpeed, _slidePanel.transform.localPosition.y, _slidePanel.transform.localPosition.z);
						}
						else
						{
							//On Right..
							_slidePanel.transform.localPosition = new Vector3(_slidePanel.transform.localPosition.x + _driftSpeed, _slidePanel.transform.localPosition.y, _slidePanel.transform.localPosition.z);
						}
					}
					else
					{
						//Within center threshold...
						ScrollRect scrollRect = _slidePanel.GetComponentInParent<ScrollRect>();

						// A fast fling keeps moving past the centre; only a slow scroll is stopped
						// on the centred label.
						if (Math.Abs(scrollRect.velocity.x) < _stopVelocityThreshold)
						{
							scrollRect.StopMovement();
						}
					}
				}
			}
		}

		#endregion

		#region Timer Logic
		void OnGamePaused(bool paused)
		{
			if (paused)
			{
				// Pausing the tween keeps the bid countdown from running out while the game is
				// paused.
				LeanTween.pause(_timerFiller.gameObject);
			}
			else
			{
				LeanTween.resume(_timerFiller.gameObject);
			}
		}

		void StartTimer()
		{
			LeanTween.cancel(_timerFiller.gameObject);
			// The filler drains from 1 to 0 over GameDefines.Auction.TIME_LIMIT_TO_BID, and
			// reaching zero is treated as a pass.
			LeanTween.value(_timerFiller.gameObject, OnTweenUpdate, 1f, 0, GameDefines.Auction.TIME_LIMIT_TO_BID).setOnComplete(OnTweenComplete);
		}

		void OnTweenUpdate(float progress)
		{
			_timerFiller.fillAmount = progress;
		}

		void OnTweenComplete()
		{
			 OnPassClicked();
		}
		#endregion

		#region Text Utils
		static void SetTextOnButton(Button button, string text)
		{
			// The button needs a Text component somewhere under it, or the assignment below
			// throws.
			Text textComp = button.GetComponentInChildren<Text>();

			textComp.text = text;
		}
		#endregion
	}
}
