/*
 * Holds the configured Product assets and owns the BillingManager that talks to the store. On wake
 * it resolves each product's store identifier and loads its saved purchase flag, then creates
 * BillingManager, so the identifiers are ready before any store callback is matched against them.
 * In Start it subscribes its own purchase and restore handlers to the same Billing events that
 * BillingManager uses, so both classes react to each event; the handlers here only disable ads,
 * show an alert and log. BoughtProduct and RestoredProduct apply a purchase through Product.Buy
 * and announce it with a GameEventManager event.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Alrenix.Module.IAP
{
    public class IAPManager : Singleton<IAPManager>
    {

        /// <summary>
        /// Configured products. An entry's index in this array is the index passed on to
        /// Product.Buy and ProductType.Buy.
        /// </summary>
        public Product[] listOfProducts;

        [HideInInspector]
        public bool showLanguageCode = false;

        [HideInInspector]
        public BillingManager billing;

        protected override void AwakeSingleton()
        {
            // Identifiers are set before BillingManager exists because its callbacks match store
            // products by Product.id.
            for (int i = 0; i < listOfProducts.Length; i++)
            {
                listOfProducts[i].SetProductIdentifier();
                listOfProducts[i].LoadData();
            }
            billing = new BillingManager();
            // Sends a request in addition to the one that the BillingManager constructor's
            // coroutine sends on its first pass.
            billing.RequestBillingProducts();
        }

        void Start()
        {
            // These handlers run alongside BillingManager's handlers for the same events, so they
            // stick to ads, alerts and logging and don't grant products.
            Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
            Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestorePurchases;
        }

        void OnDidFinishTransaction(BillingTransaction _transaction)
        {
            Debug.Log("IAPTEST OnDidFinishTransaction");
            if (_transaction != null)
            {
                Debug.Log("IAPTEST OnDidFinishTransaction pass 2");
                // Ads are turned off only for a verified transaction in PURCHASED state. Every
                // other case just logs which check failed.
                if (_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
                {
                    Debug.Log("IAPTEST OnDidFinishTransaction pass 3");
                    if (_transaction.TransactionState == eBillingTransactionState.PURCHASED)
                    {
                        Debug.Log("IAPTEST OnDidFinishTransaction pass 4: success");
                        Ads._.adsEnabled = false;
                    }
                    else
                    {
                        Debug.Log("IAPTEST OnDidFinishTransaction pass 3 failed: transactionstate not purchased");
                    }
                }
                else
                {
                    Debug.Log("IAPTEST OnDidFinishTransaction pass 2 failed: VerificationState not successful");
                }
            }
            else
            {
                Debug.Log("IAPTEST OnDidFinishTransaction pass 1 failed: not null");
            }
        }

        void OnDidFinishRestorePurchases(BillingTransaction[] _transactions, string _error)
        {
            bool restored = false;
            Debug.Log("IAPTEST OnDidFinishRestorePurchases");
            foreach (var item in _transactions)
            {
                Debug.Log("IAPTEST OnDidFinishRestorePurchases Going through transactions");
            }
            // Each verified restored transaction turns ads off and shows an alert.
            if (_error == null)
            {
                Debug.Log("IAPTEST OnDidFinishRestorePurchases No errors, going through transactions");
                Debug.Log(string.Format("Count of transaction information received = {0}.", _transactions.Length));
                foreach (BillingTransaction _eachTransaction in _transactions)
                {
                    Debug.Log("IAPTEST OnDidFinishRestorePurchases Going through transaction");
                    if (_eachTransaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
                    {
                        Debug.Log("IAPTEST OnDidFinishRestorePurchases Transaction success!");
                        Debug.Log("Product Identifier = " + _eachTransaction.ProductIdentifier);
                        Debug.Log("Transaction State = " + _eachTransaction.TransactionState);
                        Debug.Log("Verification State = " + _eachTransaction.VerificationState);
                        Debug.Log("Transaction Date[UTC] = " + _eachTransaction.TransactionDateUTC);
                        Debug.Log("Transaction Date[Local] = " + _eachTransaction.TransactionDateLocal);
                        Debug.Log("Transaction Identifier = " + _eachTransaction.TransactionIdentifier);
                        Debug.Log("Transaction Receipt = " + _eachTransaction.TransactionReceipt);
                        Debug.Log("Error = " + _eachTransaction.Error);


                        NPBinding.UI.ShowAlertDialogWithSingleButton("Purchase successfully restored", string.Empty, "OK");
                        Ads._.adsEnabled = false;
                        restored = true;
                    }
                    else if (_eachTransaction.VerificationState == eBillingTransactionVerificationState.FAILED)
                    {
                        Debug.Log("IAPTEST OnDidFinishRestorePurchases Transaction not success!");
                        Debug.Log("Error restoring:" + _eachTransaction.Error);
                    }
                    else
                    {
                        Debug.Log("IAPTEST OnDidFinishRestorePurchases Transaction unknown error!");
                        Debug.Log("Error wtf");
                    }
                }
            }
            else
            {
                Debug.Log("IAPTEST OnDidFinishRestorePurchases error! " + _error);
                Debug.Log("Error restoring!" + _error);
            }
        }

        /// <summary>
        /// The number becomes the string key of BillingManager.products. It must therefore match
        /// that dictionary's compacted keys, which are not always listOfProducts positions.
        /// </summary>
        public void BuyProduct(int id)
        {
            billing.BuyItem(id.ToString());
        }

        /// <summary>
        /// Product.Buy saves the purchase and runs the product type's effect before the event goes
        /// out, so listeners see the updated state. The Product is the event's only argument.
        /// </summary>
        public void BoughtProduct(Product p, int index)
        {
            p.Buy(index);
            Debug.Log("IAPTEST BoughtProduct Product bought!");
            Ads._.adsEnabled = false;
            GameEventManager.Instance.Notify(IAPEvents.onProductBought, new GameEventArgs(new object[] { p }));
        }

        /// <summary>
        /// Same steps as BoughtProduct, plus a fresh product request and an alert. It raises
        /// onProductRestored instead.
        /// </summary>
        public void RestoredProduct(Product p, int index)
        {
            p.Buy(index);
            billing.RequestBillingProducts();
            GameEventManager.Instance.Notify(IAPEvents.onProductRestored, new GameEventArgs(new object[] { p }));
            NPBinding.UI.ShowAlertDialogWithSingleButton("Purchase successfully restored", string.Empty, "OK");
            Ads._.adsEnabled = false;
        }


        /// <summary>
        /// Linear search that returns the first product whose id matches, or null.
        /// </summary>
        public Product GetProduct(string productId)
        {
            for (int i = 0; i < listOfProducts.Length; i++)
            {
                if (listOfProducts[i].id == productId)
                {
                    return listOfProducts[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Results arrive through the restore events handled both here and in BillingManager.
        /// </summary>
        public void RestorePurchases()
        {
            billing.RestoreCompletedTransactions();
        }
    }
}
