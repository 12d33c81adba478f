/*
 * Store product description built either from plain values or from an IAP product, with the price
 * reduced to its digits and separators. PurchaseManager creates one for the next custom bundle
 * offer, including a fixed mock in the editor.
 */
using UnityEngine;
using Prime31;
using System;

// ----------------------------------------------------------------------
public class Product
{
    // ------------------------------------------------------------------
    public Product(string id, string title, string description, string price, string currency)
    {
        this.id = id;
        this.title = title;
        this.description = description;
        // Both constructors clean the price in the same way, so mock and store prices share one
        // format.
        this.price = CleanPrice(price);
        this.currency = currency;

    }

    // ------------------------------------------------------------------
    public Product(IAPProduct product)
    {
        this.id = product.productId;
        this.title = product.title;
        this.description = product.description;
        this.price = CleanPrice(product.price);
        this.currency = product.currencyCode;
    }

    // ------------------------------------------------------------------
    // store's product id
    //
    public string id { get; private set; }

    // ------------------------------------------------------------------
    // nice name of the product
    //
    public string title { get; private set; }
    
    // ------------------------------------------------------------------
    // the localized price in the users store
    //
    public string price { get; private set; }

    // ------------------------------------------------------------------
    // description of product (optional; might be unavailable)
    //
    public string description { get; private set; }

    // ------------------------------------------------------------------
    // the localized currency in the users store
    //
    public string currency { get; private set; }


    // ------------------------------------------------------------------
    // prime31's cleanPrice implementation is private..
    //
    public string CleanPrice(string price)
    {
        string drop = string.Empty;

        // Keeps digits, dots and commas in their original order and drops everything else, such as
        // currency symbols and spaces. For example, € 1,99 becomes 1,99 and 1.234,56 kr becomes
        // 1.234,56. Separators are not normalised, and Char.IsDigit also accepts non-Latin decimal
        // digits.
        foreach (var c in price)
        {
            if (Char.IsDigit(c))
            {
                drop += c;
            }

            if (c == '.' || c == ',')
            {
                drop += c;
            }
        }

        return drop;
    }
}
