/*
 * Base class and dispatcher for product effects. Each subclass names itself through the
 * GetProductType property, and the serialized productType string picks which subclass handles a
 * purchase. Buy and InspectorView scan the assembly for subclasses, create one of each, and call
 * the method on the first one whose name matches. GetProductTypes builds the list of those names
 * once and caches it. Each subclass needs a public parameterless constructor, because every scan
 * instantiates each subclass.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using System;
using System.Linq;
using UnityEngine;

namespace Alrenix.Module.IAP
{
    [Serializable]
    public class ProductType
    {
        /// <summary>
        /// Must equal some subclass's GetProductType value, such as "Currency Pack", or Buy runs no
        /// subclass effect.
        /// </summary>
        [SerializeField]
        private string productType;

        [SerializeField]
        private int rewardInt;

        /// <summary>
        /// Read directly by ProductCurrency.Buy as product.productType.amount, because the handling
        /// instance carries only default values.
        /// </summary>
        [SerializeField]
        public int amount;

        /// <summary>
        /// When true, the base Buy turns ads off and raises onAdsDisabled after the subclass effect
        /// has run.
        /// </summary>
        [SerializeField]
        private bool disablesAds = true;

        private string value = string.Empty;
        private static string[] productTypesCache = null;

        /// <summary>
        /// Scratch fields for the reflection in Buy. They are overwritten on each loop pass and
        /// hold only the last lookup.
        /// </summary>
        System.Reflection.MethodInfo method;
        System.Object instance;
        System.Reflection.PropertyInfo property;
        object[] parametersArray;

        /// <summary>
        /// Scratch fields that play the same role for InspectorView.
        /// </summary>
        System.Reflection.MethodInfo insp_method;
        System.Object insp_instance;
        System.Reflection.PropertyInfo insp_property;
        object[] inspectorParametersArray;
        string insp_value = string.Empty;

        public virtual int GetAmount()
        {
            return amount;
        }

        public string Get()
        {
            return productType;
        }

        public string ProductTypeString
        {
            get
            {
                return productType;
            }
            set
            {
                productType = value;
            }
        }

        public int ProductTypeInt
        {
            get
            {
                return rewardInt;
            }
            set
            {
                rewardInt = value;
            }
        }

        /// <summary>
        /// The getter goes through the virtual GetAmount, so a subclass can report a different
        /// amount than the stored field.
        /// </summary>
        public int Amount
        {
            get
            {
                return GetAmount();
            }
            set
            {
                amount = value;
            }
        }

        public bool DisableAds
        {
            get
            {
                return disablesAds;
            }
            set
            {
                disablesAds = value;
            }
        }

        /// <summary>
        /// Names are listed in the order Assembly.GetTypes returns the subclasses and are computed
        /// only on the first call. Later calls return the same array instance, so changing an
        /// element changes it for every caller.
        /// </summary>
        public static string[] GetProductTypes()
        {
            if (productTypesCache == null)
            {
                var allTypes = typeof(ProductType).Assembly.GetTypes()
                    .Where(type => type.IsSubclassOf(typeof(ProductType)));

                //create a string array of all product type names
                int allTypesCount = allTypes.Count();
                string[] allTypesStrings = new string[allTypesCount];


                int i = 0;
                foreach (Type type in allTypes)
                {
                    System.Reflection.PropertyInfo pInfo = type.GetProperty("GetProductType");
                    System.Object obj = Activator.CreateInstance(type);
                    string value = pInfo.GetValue(obj, null).ToString();
                    allTypesStrings[i++] = value;
                }

                productTypesCache = allTypesStrings;
                return allTypesStrings;
            }
            else
                return productTypesCache;
        }

        /// <summary>
        /// Subclasses override this with a fixed name. The base value is never compared, because
        /// the scans only look at subclasses.
        /// </summary>
        public virtual string GetProductType
        {
            get
            {
                return "N/A";
            }
        }

        /// <summary>
        /// Finds the subclass whose name equals ProductTypeString and invokes that subclass's Buy
        /// on a new instance, passing index and product. ProductCurrency and ProductDoubleValue
        /// don't call base.Buy, so the ads step below runs once per dispatch, and it also runs when
        /// no subclass matched.
        /// </summary>
        public virtual void Buy(int index, Product product)
        {
            //Assemble the sub action list
            var allTypes = typeof(ProductType).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(ProductType)));

            //Loop thtough each Product and check if it is the same as the selected action to perform,
            //if so then perform that action
            foreach (Type type in allTypes)
            {
                property = type.GetProperty("GetProductType");
                instance = Activator.CreateInstance(type);
                value = property.GetValue(instance, null).ToString();
                // String Equals compares ordinally. The first matching subclass wins, and the
                // break stops further instances from being created.
                if (value.Equals(ProductTypeString))
                {
                    //passes in the index and the product to the method call
                    parametersArray = new object[] { index, product };
                    // GetMethod returns the override declared on the subclass. It runs on a new
                    // instance with default fields, so it must take what it needs from product.
                    method = type.GetMethod("Buy");
                    method.Invoke(instance, parametersArray);
                    break;
                }
            }
            if (disablesAds)
            {
                Ads._.adsEnabled = false;
                GameEventManager.Instance.Notify(IAPEvents.onAdsDisabled, new GameEventArgs(new object[0]));
            }
        }
        /// <summary>
        /// Same lookup as Buy, but it calls the matching subclass's InspectorView with only the
        /// product. Nothing happens when no subclass name matches.
        /// </summary>
        public virtual void InspectorView(Product product)
        {
            //Assemble the sub action list
            var allTypes = typeof(ProductType).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(ProductType)));

            //Loop thtough each Product and check if it is the same as the selected action to perform,
            //if so then perform that action
            foreach (Type type in allTypes)
            {
                insp_property = type.GetProperty("GetProductType");
                insp_instance = Activator.CreateInstance(type);
                insp_value = insp_property.GetValue(insp_instance, null).ToString();
                if (insp_value.Equals(ProductTypeString))
                {
                    insp_method = type.GetMethod("InspectorView");
                    inspectorParametersArray = new object[] { product };
                    insp_method.Invoke(insp_instance, inspectorParametersArray);
                    break;
                }
            }
        }
    }
}
