// Stand-in for the store / in-app billing plug-in (StoreManager): loads the product and its sale variant
// with display prices and answers unpaid. A purchase fails and a restore finds nothing, unless a test's own
// call to SetPaidForTests(true) says the product is paid. Every answer arrives on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class StoreManager
{
	public static event Action OnStoreDataLoaded;
	public static event Action OnStoreDataFailed;
	public static event Action<StoreOffer> OnOfferRestoration;
	public static event Action<StoreOffer> OnPurchaseSuccessful;
	public static event Action<StoreOffer, string> OnPurchaseFailure;

	const string Price = "$2.99", SalePrice = "$1.99";

	static readonly Dictionary<string, StoreOffer> _offers = new Dictionary<string, StoreOffer>();
	static readonly Queue<Action> _answers = new Queue<Action>();
	static bool _paid;

	// For tests only: nothing in the game or its settings sets this.
	public static void SetPaidForTests(bool paid)
	{
		_paid = paid;
	}

	public static void Initialize(string productId, string saleSuffix)
	{
		if (string.IsNullOrEmpty(productId))
		{
			Answer(() => OnStoreDataFailed?.Invoke());
			return;
		}
		var offer = new StoreOffer(productId, Price, SalePrice, false)
		{
			ProductSaleId = productId + saleSuffix,
			DollarFloat = 2.99f,
			DollarSaleFloat = 1.99f
		};
		_offers[productId] = offer;
		Answer(() => OnStoreDataLoaded?.Invoke());
	}

	public static StoreOffer GetOffer(string productId)
	{
		StoreOffer offer;
		return _offers.TryGetValue(productId, out offer) ? offer : StoreOffer.Empty;
	}

	// Restores purchases: only a paid product is found again.
	public static void RefreshProducts()
	{
		if (!_paid) return;
		foreach (var offer in new List<StoreOffer>(_offers.Values))
			Answer(() => OnOfferRestoration?.Invoke(offer));
	}

	public static void PurchaseProduct(StoreOffer offer, bool sale)
	{
		Debug.Log("Store: purchase " + (sale ? offer.ProductSaleId : offer.ProductId) + (_paid ? " paid" : " not paid"));
		if (_paid) Answer(() => OnPurchaseSuccessful?.Invoke(offer));
		else Answer(() => OnPurchaseFailure?.Invoke(offer, "Payment not completed"));
	}

	static void Answer(Action answer)
	{
		_answers.Enqueue(answer);
		EngineLoop.BeforeFrame -= Deliver;
		EngineLoop.BeforeFrame += Deliver;
	}

	static void Deliver()
	{
		EngineLoop.BeforeFrame -= Deliver;
		var answers = _answers.ToArray();
		_answers.Clear();
		foreach (var answer in answers) answer();
	}
}
