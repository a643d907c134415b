/*
 * Lets the player fly from an airport or pass it, raising the Fly or Pass event for the owner to
 * handle. Button labels are localized on awake. The owner supplies the airport text and whether
 * flying is allowed.
 */
using Teldelix.Dalvatia;
using UnityEngine.UI;
using Teldelix.Localization.Generated;
using Teldelix.Combustion.Localization;

namespace Teldelix.Dalvatia.UI.Views
{
	public sealed class AirportChoiceView : BlurredAnimatedView
	{
		[UnityEngine.SerializeField] private Text _airportText;
		[UnityEngine.SerializeField] private Button _flyButton;
		[UnityEngine.SerializeField] private Text _flyButtonText;
		[UnityEngine.SerializeField] private Button _passButton;
		[UnityEngine.SerializeField] private Text _passButtonText;

		private bool isAbleToFly = true;

		public event System.Action Fly;
		public event System.Action Pass;

		/// <summary>
		/// The value is only stored here and reaches the Fly button the next time OnEnableInput
		/// runs. Set it before input is enabled.
		/// </summary>
		public bool CanFly{
			set{ 
				isAbleToFly = value;
			}
		}

		public string AirportText{
			set{ 
				_airportText.text = value;
			}
		}

		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			_flyButtonText.text = LocalizationService.GetText(Localization.Generated.LocaleStringNames.AIRPORT_FLY);
			_passButtonText.text = LocalizationService.GetText(Localization.Generated.LocaleStringNames.AIRPORT_PASS);

			_flyButton.onClick.AddListener(OnFlyButtonPressed);
			_passButton.onClick.AddListener(OnPassButtonPressed);

			LocalyticsManager.TagScreen ("Airport Choice");
		}

		protected override void OnViewDestroy()
		{
			_flyButton.onClick.RemoveListener(OnFlyButtonPressed);
			_passButton.onClick.RemoveListener(OnPassButtonPressed);

			// Subscribers are cleared on destroy so the destroyed view no longer holds them.
			Fly = null;
			Pass = null;

			base.OnViewDestroy();
		}

		protected override void OnEnableInput(bool enable)
		{
			// The Fly button follows CanFly alone, even when input is being disabled. The Pass
			// button follows the enable flag.
			_flyButton.interactable = isAbleToFly;
			_passButton.interactable = enable;
		}

		private void OnFlyButtonPressed()
		{
			if (Fly != null)
			{
				Fly();
			}
		}

		private void OnPassButtonPressed()
		{
			if (Pass != null)
			{
				Pass();
			}
		}
	}
}
