/*
 * Lets a UI event buy a product by number, forwarded to IAPManager.BuyProduct.
 */
using Alrenix.Framework.Utility;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Alrenix.Module.IAP
{
    public class IAPButton : MonoBehaviour 
    {
        public void DoIAP(int productNr)
        {
            IAPManager.Instance.BuyProduct(productNr);
        }
    }
}
