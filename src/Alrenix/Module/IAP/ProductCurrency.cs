/*
 * Product type for currency packs: buying rewards the configured amount, saves all stats and
 * announces the purchase.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using UnityEngine;

namespace Alrenix.Module.IAP
{
    public class ProductCurrency : ProductType
    {
        public override int GetAmount()
        {
            return amount;
        }

        public override string GetProductType
        {
            get
            {
                return "Currency Pack";
            }
        }

        public override void Buy(int index, Product product)
        {
            // The amount is read from product.productType because ProductType.Buy invokes this
            // method on a freshly created instance, whose own amount is the default 0.
            GameEventManager.Instance.Notify("RewardTotalCurrency", new GameEventArgs(new object[] { product.productType.amount }));
            StatManager.Instance.SaveAllStats();
            GameEventManager.Instance.Notify(ProductPurchaseTypeEvent.onProductPurchased, new GameEventArgs(new object[] { index, product }));
        }
    }
}
