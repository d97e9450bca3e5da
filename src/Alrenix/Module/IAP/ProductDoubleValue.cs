/*
 * Product type named "Double Value" whose purchase only raises onProductPurchased with the index
 * and the Product, leaving any effect to that event's subscribers.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using UnityEngine;

namespace Alrenix.Module.IAP
{
    public class ProductDoubleValue : ProductType
    { 
        public override string GetProductType
        {
            get
            {
                return "Double Value";
            }
        }

        public override void Buy(int index, Product product)
        {
            GameEventManager.Instance.Notify(ProductPurchaseTypeEvent.onProductPurchased, new GameEventArgs(new object[] { index, product }));
        }
    }
}
