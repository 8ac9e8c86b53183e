using System;
using UnityEngine.Purchasing;

/// <summary>
/// A real-money product; id is the store product id and the catalog item id.
/// </summary>
[Serializable]
public class IAPData
{
    public string id;
    /// <summary>
    /// The store page that lists the product.
    /// </summary>
    public string category;
    public bool active;
    public ProductType productType;
}
