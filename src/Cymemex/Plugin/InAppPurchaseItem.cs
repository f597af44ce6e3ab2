using UnityEngine.Purchasing;

namespace Cymemex.Plugin
{
    /// <summary>A product to register with the store.</summary>
    public class InAppPurchaseItem
    {
        public string productId;
        public ProductType productType;
    }
}
