/*
 * A ScriptableObject describing one purchasable item. Its store identifier comes from NPSettings
 * by matching the asset name, its purchase flag is saved in ES2 storage under the asset name, and
 * buying hands the effect to its ProductType.
 */
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;

namespace Alrenix.Module.IAP
{
    [CreateAssetMenu(fileName = "Product1", menuName = "Alrenix Template/Product")]
    public class Product : ScriptableObject
    {
        [SerializeField]
        public ProductType productType;
        public string pName;
        public string id;
        public string price;
        public bool isConsumable = false;
        public bool isPurchased = false;

        public Product() { }

        public Product(string name)
        {
            
        }


        /// <summary>
        /// Consumables keep no saved flag. For a non-consumable asset named "NoAds" the key is
        /// "NoAds_IsPurchased": the first run saves the inspector value, and later runs overwrite
        /// isPurchased with the stored one.
        /// </summary>
        public void LoadData()
        {
            if (!isConsumable)
            {
                if (!ES2.Exists(name + "_IsPurchased"))
                {
                    ES2.Save(isPurchased, name + "_IsPurchased");
                }
                else
                {
                    isPurchased = ES2.Load<bool>(name + "_IsPurchased");
                }
            }
        }

        public string GetProductType()
        {
            return productType.ProductTypeString;
        }

        /// <summary>
        /// The flag is saved before the type's effect runs, so a non-consumable stays purchased
        /// even if that effect throws.
        /// </summary>
        public void Buy(int index)
        {
            if (!isConsumable)
            {
                isPurchased = true;
                ES2.Save(isPurchased, name + "_IsPurchased");
            }

            productType.Buy(index, this);
        }

        public static string[] GetProductTypes()
        {
            return ProductType.GetProductTypes();
        }

        /// <summary>
        /// Compares the asset name with each NPSettings billing product's Name. The last match
        /// wins, and id keeps its old value when nothing matches.
        /// </summary>
        public void SetProductIdentifier()
        {
            pName = name;
            for (int i = 0; i < NPSettings.Billing.Products.Length; i++)
            {
                if (NPSettings.Billing.Products[i].Name.Equals(pName))
                {
                    id = NPSettings.Billing.Products[i].ProductIdentifier;
                }
            }
        }
    }

    public class ProductPurchaseTypeEvent
    {
        /// <summary>
        /// Event name raised by the product type Buy methods, with the index and the Product as
        /// arguments.
        /// </summary>
        public const string onProductPurchased = "OnProductPurchased";
    }
}
