/*
 * Drives a message tray that slides between two Y positions and shows one of three text layouts,
 * plus an optional stamp, money-bags image and badge. Each setup call also passes the same content
 * on to CastView as a GameplayMessageCastTray. InitializeContent must run first, then
 * InitializeMrMoneyBags or InitializeBadge, and only then OnViewStart, because OnViewStart reads
 * which images are active to choose its tweens. OnAnimateOut plays the same steps in reverse. The
 * _showForMyself flag is shared by every tween callback, and each callback re-forces the tray
 * alpha, so a tray not shown for this player stays invisible while it still animates.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Teldelix.Dalvatia.UI.Views
{
public sealed class GameplayMessageTray : CastableView
{
	public enum GameplayMessageTray_Layout
	{
		SIMPLE_TEXT,
		TWO_LEVEL_TEXT,
		PLAYER_AND_MONEY
	}
	
	/// <summary>
	/// These values index _mrMoneyBagsImages directly. UNDEFINED (-1) means no image and is checked
	/// before any indexing.
	/// </summary>
	public enum GameplayMessageTray_MoneyBagsImageIndex
	{
		CELEBRATE = 0,
		UP_FOR_AUCTION = 1,
		PAY_UP = 2,
		UNDEFINED=-1
	}
	
	public enum GameplayMessageTray_BadgeStarsIndex
	{
		UNDEFINED,
		VISITOR_FEE_STARS,
		WINNER_STARS,
		TOP_BID_STARS
	}
	
	#region Serialized Members
	
	[SerializeField] private CanvasGroup _trayCanvasGroup;
	[SerializeField] private GameObject _messageTray;
	[SerializeField] private GameObject _simpleTextLayout;
	[SerializeField] private UnityEngine.UI.Text _simpleTextLayout_Text;
	[SerializeField] private GameObject _twoLevelTextLayout;
	[SerializeField] private UnityEngine.UI.Text _twoLevelTextLayout_TopText;
	[SerializeField] private UnityEngine.UI.Text _twoLevelTextLayout_BottomText;
	[SerializeField] private GameObject _playerAndMoneyLayout;
	[SerializeField] private UnityEngine.UI.Image _playerAndMoneyLayout_PlayerTokenImage;
	[SerializeField] private UnityEngine.UI.Text _playerAndMoneyLayout_MoneyText;
	[SerializeField] private CanvasGroup _fadeAnimationContainer;
	[SerializeField] private List<UnityEngine.UI.Image> _mrMoneyBagsImages = new List<UnityEngine.UI.Image>();
	/// <summary>
	/// With the defaults the tray moves from -1076 to -768, which is 308 units over
	/// _trayAnimateTime (0.5 s).
	/// </summary>
	[SerializeField] private float _trayHiddenY = -1076f;
	[SerializeField] private float _trayShownY = -768.0f;
	[SerializeField] private float _trayAnimateTime = 0.5f;
	[SerializeField] private float _mrDalvatiaFadeInTime = 0.3f;
	[SerializeField] private float _mrDalvatiaFadeInDelay = 0.35f;
	[SerializeField] private float _mrDalvatiaFadeOutTime = 0.3f;
	[SerializeField] private float _trayAnimateOutDelay = 0.25f;
	[SerializeField] private LeanTweenType _trayAnimateInType = LeanTweenType.easeOutBack;
	[SerializeField] private LeanTweenType _trayAnimateOutType = LeanTweenType.easeInBack;
	[SerializeField] private UnityEngine.UI.Image _badgeImage;
	[SerializeField] private UnityEngine.UI.Text _badgeText;
	[SerializeField] private GameObject _visitorFeeStars;
	[SerializeField] private GameObject _winnerStars;
	[SerializeField] private GameObject _topBidStars;
	[SerializeField] private GameObject _rays;
	[SerializeField] private List<StampBehaviour> _stamps = new List<StampBehaviour>();
	[SerializeField] private GameObject _stampContainer;
	#endregion
	
	#region Private members
	
	private StampBehaviour _stamp;
	
	/// <summary>
	/// Set to UNDEFINED in OnViewAwake and changed only by InitializeMrMoneyBags.
	/// </summary>
	private GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex _moneyBagsIndex;
	private GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex _badgeStarsIndex;
	
	/// <summary>
	/// Set by InitializeContent. When false, every animation step pins the tray alpha to 0.
	/// </summary>
	private bool _showForMyself;
	
	#endregion
	
	
	#region Protected methods
	
	protected override void OnViewAwake()
	{
		base.OnViewAwake();
		
		// Parks the tray at its hidden Y with the fade container transparent, so nothing is
		// visible before the slide-in.
		_moneyBagsIndex = GameplayMessageTray_MoneyBagsImageIndex.UNDEFINED;
		UpdateTrayAnimation(_trayHiddenY);
		UpdateFadeAnimation(0f);
	}
	
	protected override void OnEnableInput(bool enable)
	{
	}
	
	protected override void OnViewStart()
	{
		base.OnViewStart();
		
		if (!_showForMyself)
		{
			_trayCanvasGroup.alpha = 0f;
		}
		else
		{
			_trayCanvasGroup.alpha = 1f;
		}
		
		// Ensures exactly one tween carries OnAnimateInCompleted. For example, with only a badge,
		// its fade ends at 0.35 + 0.3 = 0.65 s, which is after the 0.5 s slide, so completion
		// waits for the fade.
		bool leanTweenAdded = false;
		
		if (_moneyBagsIndex != GameplayMessageTray_MoneyBagsImageIndex.UNDEFINED && _mrMoneyBagsImages[(int)_moneyBagsIndex].gameObject.activeSelf)
		{
			// Both image tweens call UpdateFadeAnimation, which sets a single container alpha.
			// They share the same time and delay, so their values agree.
			LeanTween.value( _mrMoneyBagsImages[(int)_moneyBagsIndex].gameObject, UpdateFadeAnimation, 0f, 1f, _mrDalvatiaFadeInTime).setDelay(_mrDalvatiaFadeInDelay).setOnComplete(OnAnimateInCompleted);
			leanTweenAdded = true;
		}
		
		if (_badgeImage.gameObject.activeSelf)
		{
			if (leanTweenAdded)
			{
				LeanTween.value( _badgeImage.gameObject, UpdateFadeAnimation, 0f, 1f, _mrDalvatiaFadeInTime).setDelay(_mrDalvatiaFadeInDelay);
			}
			else
			{
				LeanTween.value( _badgeImage.gameObject, UpdateFadeAnimation, 0f, 1f, _mrDalvatiaFadeInTime).setDelay(_mrDalvatiaFadeInDelay).setOnComplete(OnAnimateInCompleted);
				leanTweenAdded = true;
				
			}
		}
		
		if (!leanTweenAdded)
		{
			LeanTween.value( _messageTray, UpdateTrayAnimation, _trayHiddenY, _trayShownY, _trayAnimateTime).setOnComplete(OnAnimateInCompleted).setEase(_trayAnimateInType);
		}
		else
		{
			LeanTween.value( _messageTray, UpdateTrayAnimation, _trayHiddenY, _trayShownY, _trayAnimateTime).setEase(_trayAnimateInType);
		}
	}
	
	protected override void OnAnimateOut()
	{		
		// The image fades start at once, while the slide-down waits _trayAnimateOutDelay (0.25 s
		// by default) and then reports OnAnimateOutCompleted.
		base.OnAnimateOut();
		
		
		if (_moneyBagsIndex != GameplayMessageTray_MoneyBagsImageIndex.UNDEFINED && _mrMoneyBagsImages[(int)_moneyBagsIndex].gameObject.activeSelf)
		{
			// Fades out over the fade-in time; _mrDalvatiaFadeOutTime is not used here.
			LeanTween.value( _mrMoneyBagsImages[(int)_moneyBagsIndex].gameObject, UpdateFadeAnimation, 1f, 0f, _mrDalvatiaFadeInTime);
		}
		
		if (_badgeImage.gameObject.activeSelf)
		{
			LeanTween.value( _badgeImage.gameObject, UpdateFadeAnimation, 1f, 0f, _mrDalvatiaFadeInTime);
		}
		
		LeanTween.value( _messageTray, UpdateTrayAnimation, _trayShownY, _trayHiddenY, _trayAnimateTime).setOnComplete(OnAnimateOutCompleted).setEase(_trayAnimateOutType).setDelay(_trayAnimateOutDelay);
	}
	
	#endregion
	
	#region Public Methods
	
	/// <summary>
	/// Hides every layout, money-bags image and the badge before enabling the chosen layout. text2
	/// is read only for TWO_LEVEL_TEXT and tokenIndex only for PLAYER_AND_MONEY.
	/// </summary>
	public void InitializeContent(bool showForMyself, GameplayMessageTray_Layout layout, string text1, string text2 = null, int tokenIndex = -1, int stampId = -1)
	{
		_showForMyself = showForMyself;
			
		if (!_showForMyself)
		{
			_trayCanvasGroup.alpha = 0f;
		}
		else
		{
			_trayCanvasGroup.alpha = 1f;
		}
		
		_simpleTextLayout.SetActive(false);
		_twoLevelTextLayout.SetActive(false);
		_playerAndMoneyLayout.SetActive(false);
		
		foreach(var image in _mrMoneyBagsImages)
		{
			image.gameObject.SetActive(false);
		}
		
		_badgeImage.gameObject.SetActive(false);
		
		switch(layout)
		{
			case GameplayMessageTray_Layout.SIMPLE_TEXT:
				_simpleTextLayout.SetActive(true);
				_simpleTextLayout_Text.text = text1;
				break;
			case GameplayMessageTray_Layout.TWO_LEVEL_TEXT:
				_twoLevelTextLayout.SetActive(true);
				_twoLevelTextLayout_TopText.text = text1;
				_twoLevelTextLayout_BottomText.text = text2;
				break;
			case GameplayMessageTray_Layout.PLAYER_AND_MONEY:
				_playerAndMoneyLayout.SetActive(true);
				_playerAndMoneyLayout_MoneyText.text = text1;
				var img = Combustion.Utilities.SingletonMonoBehaviour<GameController>.Instance.GetPlayerTokenImage(tokenIndex);
				_playerAndMoneyLayout_PlayerTokenImage.sprite = img;	
				break;
		}
		
		// A negative stampId skips both the stamp and the animator. A non-negative id with no
		// matching prefab still plays the "AnimateOut" state.
		if (stampId >= 0)
		{
			var stampPrefab = GetStamp(stampId);
			if (stampPrefab != null)
			{
				var stamp = Instantiate(stampPrefab);
				// SetParent keeps the world transform here, so scale 2 and a zero local position
				// are applied afterwards. The local position is set last and places the stamp on
				// the container's pivot.
				stamp.transform.SetParent(_stampContainer.transform);
				var pos = stamp.transform as RectTransform;
				pos.anchoredPosition = new Vector2(0.5f, 0.5f);
				stamp.transform.localScale = new Vector3(2f, 2f, 1f);
				stamp.transform.localPosition = new Vector3(0f, 0f, 0f);

				_stamp = stamp;
			}
			
			_animator.Play("AnimateOut");
		}
			
		(CastView as GameplayMessageCastTray).InitializeContent(layout, text1, text2, tokenIndex, stampId);
	}
	
	/// <summary>
	/// Call after InitializeContent, which would otherwise hide the image again.
	/// </summary>
	public void InitializeMrMoneyBags(GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex index)
	{
		foreach(var image in _mrMoneyBagsImages)
		{
			image.gameObject.SetActive(false);
		}
		
		_moneyBagsIndex = index;
		// index must name a real list entry. UNDEFINED (-1) is out of range for the list.
		_mrMoneyBagsImages[(int)index].gameObject.SetActive(true);
		
		(CastView as GameplayMessageCastTray).InitializeMrMoneyBags(_moneyBagsIndex);
	}
	
	/// <summary>
	/// Stores no state of its own. OnViewStart and OnAnimateOut detect the badge only through
	/// _badgeImage.activeSelf, so this must also follow InitializeContent.
	/// </summary>
	public void InitializeBadge(string badgeText, GameplayMessageTray_BadgeStarsIndex index)
	{
		_badgeImage.gameObject.SetActive(true);
		_badgeText.text = badgeText;
		
		switch(index)
		{
			case GameplayMessageTray_BadgeStarsIndex.VISITOR_FEE_STARS:
				_visitorFeeStars.gameObject.SetActive(true);
				_winnerStars.gameObject.SetActive(false);
				_topBidStars.gameObject.SetActive(false);
				break;
			case GameplayMessageTray_BadgeStarsIndex.WINNER_STARS:
				_visitorFeeStars.gameObject.SetActive(false);
				_winnerStars.gameObject.SetActive(true);
				_topBidStars.gameObject.SetActive(false);
				break;
			case GameplayMessageTray_BadgeStarsIndex.TOP_BID_STARS:
				_visitorFeeStars.gameObject.SetActive(false);
				_winnerStars.gameObject.SetActive(false);
				_topBidStars.gameObject.SetActive(true);
				break;
			// UNDEFINED, or any value not listed above, hides all three star sets.
			default:
				_visitorFeeStars.gameObject.SetActive(false);
				_winnerStars.gameObject.SetActive(false);
				_topBidStars.gameObject.SetActive(false);
				break;
		}
		
		(CastView as GameplayMessageCastTray).InitializeBadge(badgeText, index);
	}
	
	#endregion
	
	#region Private methods
	
	/// <summary>
	/// Linear search that returns the first prefab whose id matches, or null when none does.
	/// </summary>
	private StampBehaviour GetStamp(int id)
	{
		foreach(var stamp in _stamps)
		{
			if (stamp.id == id)
			{
				return stamp;
			}
		}
		
		return null;
	}
	
	private void UpdateTrayAnimation(float value)
	{
		// Changes only Y, keeping the tray's current x and z.
		_messageTray.transform.localPosition = new Vector3(_messageTray.transform.localPosition.x, value, _messageTray.transform.localPosition.z);
		
		// Reapplied on every tween step so the slide animation cannot make a hidden tray visible.
		if (!_showForMyself)
		{
			_trayCanvasGroup.alpha = 0f;
		}
		else
		{
			_trayCanvasGroup.alpha = 1f;
		}
	}
	
	private void UpdateFadeAnimation(float value)
	{
		// A single container alpha serves every image fade, so the money-bags image and the badge
		// always share the same opacity.
		_fadeAnimationContainer.alpha = value;
		
		if (!_showForMyself)
		{
			_trayCanvasGroup.alpha = 0f;
		}
		else
		{
			_trayCanvasGroup.alpha = 1f;
		}
	}
	
	#endregion
}
}
