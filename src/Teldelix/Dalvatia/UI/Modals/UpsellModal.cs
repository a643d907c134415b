/*
 * Premium upgrade modal that shows the store price, offers buy and restore, and marks the player
 * premium when the store reports success for this product. On awake it reads the premium offer and
 * the active sale type. It switches to a sale theme when a promotion is running or the offer
 * itself is discounted. It listens to static StoreManager events until it is destroyed. Analytics
 * events are tagged on show, success and close, with extra SALE_ tags only during a promotion.
 */
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia.Managers;
using UnityEngine.UI;
using UnityEngine;

namespace Teldelix.Dalvatia.UI.Modals
{
	public class UpsellModal : BlurredAnimatedView
	{
		[UnityEngine.SerializeField] private Button _closeButton;
		[UnityEngine.SerializeField] private Button _buyNowButton;
		[UnityEngine.SerializeField] private Button _restoreButton;
		[UnityEngine.SerializeField] private List<GameObject> _themes;
		[UnityEngine.SerializeField] private Text _priceText;
		[UnityEngine.SerializeField] private GameObject _saleObject;
		[UnityEngine.SerializeField] private GameObject _origianlPriceObject;
		[UnityEngine.SerializeField] private Text _originalPriceText;
		[UnityEngine.SerializeField] private Text _salePriceText;

		/// <summary>
		/// Starts as StoreOffer.Empty and is replaced by the premium offer on awake. Product ids
		/// from store callbacks are compared against it.
		/// </summary>
		private StoreOffer _offer = StoreOffer.Empty;
		private SaleType _saleType;

		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			_closeButton.onClick.AddListener(OnCloseClicked);
			_buyNowButton.onClick.AddListener(OnBuyClicked);
			_restoreButton.onClick.AddListener(OnRestoreClicked);

			StoreManager.OnOfferRestoration += HandleOnRestoreSuccess;
			StoreManager.OnPurchaseSuccessful += HandleOnPurchaseSuccess;
			StoreManager.OnPurchaseFailure += HandleOnPurchaseFailure;

			_offer = StoreManager.GetOffer(GameDefines.IAP.Premium);
			// The plain label shows the sale price when the offer is discounted. A sale theme
			// later hides this label.
			_priceText.text = _offer.Sale ? _offer.DollarSaleValue : _offer.DollarValue;

			_saleType = PremiumSaleManager.GetSaleType();
			if (_saleType != SaleType.NONE) {
				EnableSaleTheme(_saleType);
				LocalyticsManager.TagEvent("SALE_PremiumUpsell_Show");
			}
			else if (_offer.Sale)
			{
				// With no promotion running, a discounted store offer still gets the generic
				// theme.
				EnableSaleTheme(SaleType.GENERIC_SALE);
			}
		}

		protected override void OnViewDestroy()
		{
			base.OnViewDestroy();

			_closeButton.onClick.RemoveListener(OnCloseClicked);
			_buyNowButton.onClick.RemoveListener(OnBuyClicked);
			_restoreButton.onClick.RemoveListener(OnRestoreClicked);

			// The StoreManager events are static, so these handlers must be removed here or the
			// events would keep referencing this destroyed view.
			StoreManager.OnOfferRestoration -= HandleOnRestoreSuccess;
			StoreManager.OnPurchaseSuccessful -= HandleOnPurchaseSuccess;
			StoreManager.OnPurchaseFailure -= HandleOnPurchaseFailure;
		}

		private void OnRestoreClicked()
		{
			StoreManager.RefreshProducts();
		}

		private void OnBuyClicked()
		{
			StoreManager.PurchaseProduct(_offer, false);
		}

		private void EnableSaleTheme(SaleType saleType)
		{
			// _themes is indexed by the SaleType value, so it needs an entry for each theme used,
			// with the generic theme at 0.
			_themes[0].SetActive(false);	//turn off generic theme
			_themes[(int)saleType].SetActive(true);

			_priceText.gameObject.SetActive(false);
			_saleObject.SetActive(true);

			if (_offer.Sale) {
				_originalPriceText.text = _offer.DollarValue;
				_salePriceText.text = _offer.DollarSaleValue;
			}
			else
			{
				// Without a discount there is no original price to show, so the regular price goes
				// in the sale price slot.
				_origianlPriceObject.SetActive(false);
				_salePriceText.text = _offer.DollarValue;
			}
		}

		private void HandleOnRestoreSuccess(StoreOffer offer)
		{
			// Offers for other products are ignored.
			if (offer.ProductId == _offer.ProductId)
			{
				GameController.Instance.PrefsManager.SetBool(GameDefines.UserData.PREMIUM, true);
				Close();
			}
		}

		private void HandleOnPurchaseSuccess(StoreOffer offer)
		{
			if (offer.ProductId == _offer.ProductId)
			{
				if (_saleType != SaleType.NONE) 
				{
					LocalyticsManager.TagEvent("SALE_PremiumUpsell_Success");

					if (LocalNotificationManager.IsFromLaunch) 
					{
						LocalyticsManager.TagEvent("SALE_PremiumUpsell_Success_Notification");
					}
				}
				LocalyticsManager.TagEvent("PremiumUpsell_Success");

				GameController.Instance.PrefsManager.SetBool(GameDefines.UserData.PREMIUM, true);

				// Once premium is bought, all pending local notifications are cancelled.
				LocalNotificationManager.CancelAllNotifications();

				Close();
			}
		}

		private void HandleOnPurchaseFailure(StoreOffer offer, string error)
		{
		}

		private void OnCloseClicked()
		{
			if(_saleType != SaleType.NONE){
				LocalyticsManager.TagEvent("SALE_PremiumUpsell_Close");
			}

			// Closing resets IsFromLaunch, so a later purchase is not tagged with the notification
			// success event.
			LocalNotificationManager.IsFromLaunch = false;
			LocalyticsManager.TagEvent("PremiumUpsell_Closed");

			Close();
		}

		protected override void OnEnableInput(bool enable)
		{
		}
	}
}
