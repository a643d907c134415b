/*
 * A value type that bundles a store product id, an optional sale product id, display price
 * strings, float prices, a sale flag and a sort order. The constructor always leaves ProductSaleId
 * empty and both float prices at 0, so callers fill those in afterwards through the properties.
 */
using UnityEngine;

public struct StoreOffer
{
    private string _productId;
    private string _productSaleId;
    private string _dollarValue;
    private string _dollarSaleValue;

    private float _dollarFloat;
    private float _dollarSaleFloat;

    private bool _sale;

    private int _order;

    /// <summary>
    /// Order defaults to -1 when the caller doesn't pass one, which is also what Empty carries.
    /// </summary>
    public StoreOffer(string productId, string dollarValue, string dollarSaleValue, bool sale, int order = -1)
    {
        this._productId = productId;
        this._productSaleId = string.Empty;
        this._dollarValue = dollarValue;
        this._dollarSaleValue = dollarSaleValue;
        this._sale = sale;
        this._dollarFloat = _dollarSaleFloat = 0;

        this._order = order;
    }

    /// <summary>
    /// Shared placeholder with empty strings, Sale false and Order -1.
    /// </summary>
    public static readonly StoreOffer Empty = new StoreOffer(string.Empty, string.Empty, string.Empty, false);

    #region PROPERTIES

    public int Order
    {
        get { return _order; }
        set { _order = value; }
    }

    public string ProductId
    {
        set { _productId = value; }
        get { return _productId; }
    }

    public string ProductSaleId
    {
        set { _productSaleId = value; }
        get { return _productSaleId; }
    }

    public string DollarValue
    {
        set { _dollarValue = value; }
        get { return _dollarValue; }
    }

    public string DollarSaleValue
    {
        set { _dollarSaleValue = value; }
        get { return _dollarSaleValue; }
    }

    public float DollarFloat
    {
        set { _dollarFloat = value; }
        get { return _dollarFloat; }
    }

    public float DollarSaleFloat
    {
        set { _dollarSaleFloat = value; }
        get { return _dollarSaleFloat; }
    }

    public bool Sale
    {
        set { _sale = value; }
        get { return _sale; }
    }

    #endregion

    /// <summary>
    /// Logs the contents of a StoreOffer
    /// </summary>
    /// <returns></returns>
	public string ToString () {
		// Produces text like "id(saleId) 1.99(0.99) Sale:True - Order:2", with the sale id in
		// brackets empty unless it was set after construction.
		return string.Format("{0}({1}) {2}({3}) Sale:{4} - Order:{5}", _productId, _productSaleId, _dollarValue, _dollarSaleValue, _sale, _order);
	}
}
