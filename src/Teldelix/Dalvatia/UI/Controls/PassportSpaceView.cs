using System;
using Teldelix.Dalvatia.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Controls
{
	/// <summary>
	/// One player's passport in the passport picker: a tappable tile with a glow in the player's
	/// colour while selected, and optionally a copy of the player's top stamp shown while selected.
	/// </summary>
	public class PassportSpaceView : MonoBehaviour
	{
		[SerializeField] private PassportController _passportController;
		[SerializeField] private Button _button;
		[SerializeField] private Image _glow;
		[SerializeField] private Transform _stampIndicatorContainer;

		private Guid _playerId;
		private StampBehaviour _stampIndicator;

		public event Action<PassportSpaceView> PassportPressed;

		public Guid PlayerId { get { return _playerId; } }
		public PassportController PassportControl { get { return _passportController; } }
		public bool ShouldShowStampIndicator { get; set; }

		public bool TouchEnabled
		{
			get { return _button.interactable; }
			set { _button.interactable = value; }
		}

		private void Awake()
		{
			_button.onClick.AddListener(OnPressed);
		}

		private void OnDestroy()
		{
			_button.onClick.RemoveListener(OnPressed);
		}

		public void Initialize(Player player, Color glow)
		{
			_playerId = player.id;
			_passportController.Initialize(player);
			_passportController.UpdatePassportTray(false);
			_glow.color = glow;
			_glow.gameObject.SetActive(false);
		}

		public void SetStampIndicator(StampBehaviour stamp, float scale)
		{
			_stampIndicator = Instantiate(stamp);
			_stampIndicator.transform.SetParent(_stampIndicatorContainer, false);
			_stampIndicator.transform.localScale = new Vector3(scale, scale, 1);
			_stampIndicator.gameObject.SetActive(false);
		}

		/// <summary>
		/// Selects this passport as if tapped; it takes effect only for an owner listening to it.
		/// </summary>
		public void DefaultToBeSelected(bool showStampIndicator)
		{
			ShouldShowStampIndicator = showStampIndicator;
			OnPressed();
		}

		public void SetIsSelected(bool selected)
		{
			_glow.gameObject.SetActive(selected);
			if (_stampIndicator != null)
			{
				_stampIndicator.gameObject.SetActive(selected && ShouldShowStampIndicator);
			}
		}

		private void OnPressed()
		{
			if (PassportPressed != null)
			{
				PassportPressed(this);
			}
		}
	}
}
