/*
 * Event names passed to GameEventManager.Notify: IAPManager raises the bought and restored events,
 * and ProductType.Buy raises the ads-disabled one.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using UnityEngine;

namespace Alrenix.Module.IAP
{
    public class IAPEvents 
    {
        public const string onProductBought = "OnProductBought";
        public const string onProductRestored = "OnProductRestored";
        public const string onAdsDisabled = "OnAdsDisabled";
    }
}
