/*
 * Wraps the native billing plugin. It caches the last known prices in ES2 storage, fetches store
 * products and maps them onto IAPManager's configured Product list, and turns purchase and restore
 * callbacks into calls to IAPManager.BoughtProduct and RestoredProduct. The constructor loads the
 * saved prices, subscribes to the three Billing events and starts a coroutine on IAPManager that
 * keeps requesting products until the static products dictionary is filled.
 * OnDidFinishProductsRequest rebuilds prices and products under the keys "0", "1" and so on, and
 * BuyItem(string) later looks products up by those keys. IAPManager.listOfProducts must already
 * hold store identifiers before any callback arrives, because every match compares against
 * Product.id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Alrenix.Module.IAP
{
    public class BillingManager
    {
        /// <summary>
        /// ES2 key for the saved price list. It is read at construction and after a failed product
        /// request, and written after each successful one.
        /// </summary>
        [HideInInspector]
        private readonly string UnLocalizedPrices = "unLocalizedPrices";
        /// <summary>
        /// Price strings in the same order as the keys of products, so prices[k] belongs to
        /// products[k.ToString()].
        /// </summary>
        public List<string> prices = new List<string>();

        public BillingManager()
        {
            // Seeds prices from the last successful request so they can be shown before the store
            // answers.
            if (ES2.Exists(UnLocalizedPrices))
            {
                prices = ES2.LoadList<string>(UnLocalizedPrices);
            }
            
            Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
            Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
            Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestoringPurchases;
            // The coroutine runs on the IAPManager component, so IAPManager.Instance must be
            // usable while this constructor runs.
            IAPManager.Instance.StartCoroutine(PeriodicRequestBillingProducts());
        }

        /// <summary>
        /// Static, so it is shared by every BillingManager. Its keys are the consecutive strings
        /// "0", "1" and so on, assigned in listOfProducts order, and only
        /// OnDidFinishProductsRequest fills it.
        /// </summary>
        private static Dictionary<string, BillingProduct> products = new Dictionary<string, BillingProduct>();

        private void PrintTransaction(BillingTransaction _eachTransaction)
        {
            Debug.Log("Product Identifier = " + _eachTransaction.ProductIdentifier);
            Debug.Log("Transaction State = " + _eachTransaction.TransactionState);
            Debug.Log("Verification State = " + _eachTransaction.VerificationState);
            Debug.Log("Transaction Date[UTC] = " + _eachTransaction.TransactionDateUTC);
            Debug.Log("Transaction Date[Local] = " + _eachTransaction.TransactionDateLocal);
            Debug.Log("Transaction Identifier = " + _eachTransaction.TransactionIdentifier);
            Debug.Log("Transaction Receipt = " + _eachTransaction.TransactionReceipt);
            Debug.Log("Error = " + _eachTransaction.Error);
        }


        public void RequestBillingProducts()
        {
            NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
        }

        /// <summary>
        /// The first pass sends a request at once and then repeats every 5 seconds while products
        /// is empty. If no returned product matches an entry in listOfProducts, products stays
        /// empty and the requests go on.
        /// </summary>
        private IEnumerator PeriodicRequestBillingProducts()
        {
            while (products.Keys.Count == 0)
            {
                RequestBillingProducts();
                yield return new WaitForSeconds(5f);
            }
            yield return 0;
        }

        private void OnDidFinishRestoringPurchases(BillingTransaction[] _transactions, string _error)
        {
            Debug.Log("IAPTEST OnDidFinishRestoringPurchasesBilling entered!");
            // Each restored transaction is marked with its own verification state before the error
            // is checked, whether or not it matches a configured product.
            foreach (var transaction in _transactions)
            {
                transaction.OnCustomVerificationFinished(transaction.VerificationState);
            }
            if (_error == null)
            {
                Debug.Log("IAPTEST OnDidFinishRestoringPurchasesBilling no errors!");
                Product packageFound = null;
                BillingTransaction newTransaction = null;
                Debug.Log("IAPTEST OnDidFinishRestoringPurchasesBilling going through transactions");
                for (int i = 0; i < _transactions.Length; i++)
                {
                    newTransaction = _transactions[i];
                    Debug.Log("IAPTEST OnDidFinishRestoringPurchasesBilling checking transaction");
                    // Only SUCCESS transactions unlock anything. Each one disables ads and shows
                    // an alert. RestoredProduct then runs for each configured product whose id
                    // equals the transaction's identifier, and it shows its own alert and requests
                    // products again.
                    if (newTransaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
                    {
                        Debug.Log("IAPTEST OnDidFinishRestoringPurchasesBilling transaction success!");
                        Ads._.adsEnabled = false;
                        NPBinding.UI.ShowAlertDialogWithSingleButton("Purchase successfully restored", string.Empty, "OK");
                        
                        for (int t = 0; t < IAPManager.Instance.listOfProducts.Length; t++)
                        {
                            packageFound = IAPManager.Instance.listOfProducts[t];
                            if (packageFound.id == newTransaction.ProductIdentifier)
                            {
                                Debug.Log("IAPTEST OnDidFinishRestoringPurchasesBilling restored product!");
                                IAPManager.Instance.RestoredProduct(packageFound, t);
                            }
                        }
                    }
                    else if (newTransaction.VerificationState == eBillingTransactionVerificationState.FAILED)
                    {
                        Debug.Log("IAPTEST OnDidFinishRestoringPurchasesBilling error!");
                        Debug.Log("Error restoring1!" + newTransaction.Error);
                    }
                    else
                    {
                        Debug.Log("IAPTEST OnDidFinishRestoringPurchasesBilling errorwtf!");
                        Debug.Log("Error wtf");
                    }
                }
            }
            else
            {
                Debug.Log("IAPTEST OnDidFinishRestoringPurchasesBilling unknown error!" + _error);
                Debug.Log("Error restoring!" + _error);
            }

            
            //Update product price after restore.
            RequestBillingProducts();
        }


        //Event called after RequestBillingProducts method is called
        private void OnDidFinishProductsRequest(BillingProduct[] _regProductsList, string _error)
        {
            // On a failed request the cached prices are reloaded and products is left as it was.
            if (_error != null)
            {
                prices = ES2.LoadList<string>(UnLocalizedPrices);
            }
            else
            {
                prices.Clear();
                products.Clear();

                int count2 = 0;

                // One slot per configured product, so the result follows listOfProducts order
                // rather than the order in which the store returns products.
                var allProductsList = new BillingProduct[IAPManager.Instance.listOfProducts.Length];
                Product packageFound = null;
                foreach(var product in _regProductsList)
                {
                    for (int i = 0; i < IAPManager.Instance.listOfProducts.Length; i++)
                    {
                        packageFound = IAPManager.Instance.listOfProducts[i];
                        if (product.ProductIdentifier == packageFound.id)
                        {
                            allProductsList[i] = product;                            
                        }
                    }
                }

                // Empty slots are skipped and keys are handed out without gaps. Example:
                // listOfProducts holds A, B and C, and the store returns only C and A. The slots
                // are [A, null, C], which gives products {"0": A, "1": C} and prices [A.Price,
                // C.Price]. Keys equal listOfProducts indices only when every configured product
                // came back.
                foreach (var product in allProductsList)
                {
                    if (product == null)
                        continue;
                    prices.Add(product.Price.ToString());
                    products.Add(count2.ToString(), product);
                    count2++;
                }

                // Persists the fresh prices for the next launch and for use after failed requests.
                ES2.Save(prices, UnLocalizedPrices);
            }
        }

        public void RestoreCompletedTransactions()
        {
            NPBinding.Billing.RestorePurchases();
        }

        /// <summary>
        /// Buys only if the plugin doesn't already report the product as purchased, then asks for
        /// the product list again. Otherwise it does nothing.
        /// </summary>
        public void BuyItem(BillingProduct _product)
        {
            if (!NPBinding.Billing.IsProductPurchased(_product))
            {
                NPBinding.Billing.BuyProduct(_product);
                NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Looks the product up by the string key set in OnDidFinishProductsRequest. An unknown key
        /// throws KeyNotFoundException, and that includes any call made before the first successful
        /// request.
        /// </summary>
        public void BuyItem(string _productID)
        {
            var product = products[_productID];
            NPBinding.Billing.BuyProduct(product);
        }

        //Event called when transaction is finished.
        private void OnDidFinishTransaction(BillingTransaction _transaction)
        {
            Debug.Log("IAPTEST OnDidFinishTransactionBilling entered!");
            // Acts only on a non-null transaction that is both verified as SUCCESS and in
            // PURCHASED state. Other transactions are neither handed to IAPManager nor marked
            // verified here.
            if (_transaction != null)
            {
                Debug.Log("IAPTEST OnDidFinishTransactionBilling pass 1!");
                if (_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
                {
                    Debug.Log("IAPTEST OnDidFinishTransactionBilling pass 2!");
                    if (_transaction.TransactionState == eBillingTransactionState.PURCHASED)
                    {
                        Debug.Log("IAPTEST OnDidFinishTransactionBilling pass 3 success!");
                        Ads._.adsEnabled = false;
                        Product packageFound = null; 
                        // Each configured product with a matching id is passed to BoughtProduct
                        // together with its listOfProducts index.
                        for (int i = 0; i < IAPManager.Instance.listOfProducts.Length; i++ )
                        {
                            packageFound = IAPManager.Instance.listOfProducts[i];
                            if (packageFound.id == _transaction.ProductIdentifier)
                            {
                                IAPManager.Instance.BoughtProduct(packageFound, i);
                                foreach (BillingProduct product in products.Values)
                                {
                                    if (product.Name.Equals(packageFound.productType.amount.ToString()))
                                    {
                                    }

                                }
                            }
                        }
                        // Reports verification back to the plugin only after the matching products
                        // have been granted.
                        _transaction.OnCustomVerificationFinished(_transaction.VerificationState);
                    }
                }
            }
        }
    }
}
