// Stand-in for the native plug-in (billing, game services, sharing, native UI and utility). Billing
// is a store stand-in that answers unpaid; game services is a plain sign-in and leaderboard
// stand-in kept in memory; sharing, alerts and store links print what they would show.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;

public static class NPBinding
{
    internal static Billing billing = new Billing();
    internal static GameServices gameServices = new GameServices();

    public static Billing Billing
    {
        get { return billing; }
    }

    public static GameServices GameServices
    {
        get { return gameServices; }
    }

    public static Sharing Sharing { get; } = new Sharing();
    public static NativeUI UI { get; } = new NativeUI();
    public static NativeUtility Utility { get; } = new NativeUtility();
}

public static class NPSettings
{
    public static BillingSettings Billing { get; } = new BillingSettings();
}

namespace VoxelBusters.NativePlugins
{
    public class BillingSettings
    {
        /// <summary>
        /// The products the host configures.
        /// </summary>
        public BillingProduct[] Products { get; set; } = new BillingProduct[0];
    }

    public class BillingProduct
    {
        public string Name { get; set; }
        public string ProductIdentifier { get; set; }
        public float Price { get; set; }
        public bool IsConsumable { get; set; }
    }

    public enum eBillingTransactionState
    {
        PURCHASED,
        FAILED
    }

    public enum eBillingTransactionVerificationState
    {
        SUCCESS,
        FAILED
    }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; internal set; }
        public eBillingTransactionState TransactionState { get; internal set; }
        public eBillingTransactionVerificationState VerificationState { get; internal set; }
        public DateTime TransactionDateUTC { get; internal set; }
        public DateTime TransactionDateLocal { get; internal set; }
        public string TransactionIdentifier { get; internal set; }
        public string TransactionReceipt { get; internal set; }
        public string Error { get; internal set; }

        public void OnCustomVerificationFinished(eBillingTransactionVerificationState state)
        {
            VerificationState = state;
        }
    }

    /// <summary>
    /// Answers at once through its events. Unpaid unless a test has set StoreControl.Paid.
    /// </summary>
    public class Billing
    {
        public delegate void ProductsRequestCompletion(BillingProduct[] products, string error);
        public delegate void PurchaseCompletion(BillingTransaction transaction);
        public delegate void RestoreCompletion(BillingTransaction[] transactions, string error);

        public static event ProductsRequestCompletion DidFinishRequestForBillingProductsEvent;
        public static event PurchaseCompletion DidFinishProductPurchaseEvent;
        public static event RestoreCompletion DidFinishRestoringPurchasesEvent;

        /// <summary>
        /// The paid products that are not consumable: a store restores only those.
        /// </summary>
        internal readonly List<string> bought = new List<string>();

        internal static void ClearEvents()
        {
            DidFinishRequestForBillingProductsEvent = null;
            DidFinishProductPurchaseEvent = null;
            DidFinishRestoringPurchasesEvent = null;
        }

        public void RequestForBillingProducts(BillingProduct[] products)
        {
            Console.WriteLine("[store] products requested");
            if (StoreControl.StoreError != null)
            {
                DidFinishRequestForBillingProductsEvent?.Invoke(null, StoreControl.StoreError);
            }
            else
            {
                DidFinishRequestForBillingProductsEvent?.Invoke(products, null);
            }
        }

        /// <summary>
        /// Any product is charged as Paid says, even one that is not among the configured products,
        /// where a real store rejects an identifier it does not know.
        /// </summary>
        public void BuyProduct(BillingProduct product)
        {
            bool paid = StoreControl.Paid;
            Console.WriteLine("[store] buy " + product.ProductIdentifier + (paid ? ": paid" : ": not paid"));
            if (paid && !product.IsConsumable)
            {
                bought.Add(product.ProductIdentifier);
            }
            DidFinishProductPurchaseEvent?.Invoke(Transaction(product.ProductIdentifier, paid));
        }

        public bool IsProductPurchased(BillingProduct product)
        {
            return StoreControl.Paid && bought.Contains(product.ProductIdentifier);
        }

        public void RestorePurchases()
        {
            Console.WriteLine("[store] restore purchases: " + bought.Count + " found");
            DidFinishRestoringPurchasesEvent?.Invoke(bought.Select(id => Transaction(id, true)).ToArray(), null);
        }

        /// <summary>
        /// The receipt is always empty, where a store gives one that can be verified, and each call
        /// makes a fresh identifier, so restoring gives the same purchase a different identifier
        /// each time.
        /// </summary>
        private static BillingTransaction Transaction(string productId, bool paid)
        {
            return new BillingTransaction
            {
                ProductIdentifier = productId,
                TransactionState = paid ? eBillingTransactionState.PURCHASED : eBillingTransactionState.FAILED,
                VerificationState = paid ? eBillingTransactionVerificationState.SUCCESS : eBillingTransactionVerificationState.FAILED,
                TransactionDateUTC = DateTime.UtcNow,
                TransactionDateLocal = DateTime.Now,
                TransactionIdentifier = Guid.NewGuid().ToString(),
                TransactionReceipt = string.Empty,
                Error = paid ? null : "payment not completed"
            };
        }
    }

    /// <summary>
    /// The host's side of the store stand-in, not part of the imitated API. Only a test's own call
    /// sets Paid or StoreError.
    /// </summary>
    public static class StoreControl
    {
        public static bool Paid { get; set; }
        public static string StoreError { get; set; }

        public static void Reset()
        {
            Paid = false;
            StoreError = null;
            Billing.ClearEvents();
            NPBinding.billing = new Billing();
            NPBinding.gameServices = new GameServices();
        }
    }

    public enum eLeaderboardTimeScope
    {
        ALL_TIME
    }

    public class Score
    {
        public int Rank { get; internal set; }
        public string User { get; internal set; }
        public long Value { get; internal set; }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// Signs in on the next frame, as a sign-in takes its time.
        /// </summary>
        public void Authenticate(Action<bool, string> onCompletion)
        {
            NextFrame.Run(() =>
            {
                IsAuthenticated = true;
                Console.WriteLine("[game services] signed in");
                onCompletion(true, null);
            });
        }
    }

    internal class NextFrame : MonoBehaviour
    {
        private static NextFrame runner;
        private readonly List<Action> pending = new List<Action>();

        internal static void Run(Action action)
        {
            if (runner == null)
            {
                var go = new GameObject("Native Plugin Callbacks");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<NextFrame>();
            }
            runner.pending.Add(action);
        }

        void Update()
        {
            List<Action> due = pending.ToList();
            pending.Clear();
            due.ForEach(action => action());
        }
    }

    public class Leaderboard
    {
        internal string id;
        internal GameServices services;

        /// <summary>
        /// The local player's best, if reported; the second argument is the same score.
        /// </summary>
        public void LoadTopScores(Action<Score[], Score, string> onCompletion)
        {
            Score[] top = services.TopScores(id);
            onCompletion(top, top.FirstOrDefault(), null);
        }
    }

    public class GameServices
    {
        /// <summary>
        /// Each board's best score of the local player, null until one is reported.
        /// </summary>
        private readonly Dictionary<string, long?> best = new Dictionary<string, long?>();

        public LocalUser LocalUser { get; } = new LocalUser();

        /// <summary>
        /// Always true here, where the plugin answers whether the device's game service can be
        /// used.
        /// </summary>
        public bool IsAvailable()
        {
            return true;
        }

        public Leaderboard CreateLeaderboardWithGlobalID(string globalId)
        {
            if (!best.ContainsKey(globalId))
            {
                best[globalId] = null;
            }
            return new Leaderboard { id = globalId, services = this };
        }

        /// <summary>
        /// In this stub the board must first be made through CreateLeaderboardWithGlobalID, or the
        /// report fails; the plugin finds boards by the identifiers in its settings.
        /// </summary>
        public void ReportScoreWithGlobalID(string globalId, long score, Action<bool, string> onCompletion)
        {
            if (!LocalUser.IsAuthenticated || !best.ContainsKey(globalId))
            {
                onCompletion(false, LocalUser.IsAuthenticated ? "no leaderboard " + globalId : "not signed in");
                return;
            }
            best[globalId] = Math.Max(best[globalId] ?? score, score);
            onCompletion(true, null);
        }

        internal Score[] TopScores(string globalId)
        {
            best.TryGetValue(globalId, out long? score);
            return score == null ? new Score[0] : new[] { new Score { Rank = 1, User = "Player", Value = score.Value } };
        }

        /// <summary>
        /// The completion runs at once with no error, where the plugin calls it when the player
        /// closes the leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUIWithGlobalID(string globalId, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            Console.WriteLine("[leaderboard " + globalId + "]");
            foreach (Score score in TopScores(globalId))
            {
                Console.WriteLine("  " + score.Rank + ". " + score.User + " " + score.Value);
            }
            onCompletion(null);
        }
    }

    public enum eShareResult
    {
        CLOSED
    }

    public class ShareSheet
    {
        public string Text { get; set; }
        internal string ImagePath { get; private set; }

        public void AttachImageAtPath(string path)
        {
            ImagePath = path;
        }
    }

    public class Sharing
    {
        /// <summary>
        /// Reports CLOSED at once, where the plugin reports when the player dismisses the share
        /// sheet.
        /// </summary>
        public void ShowView(ShareSheet sheet, Action<eShareResult> onCompletion)
        {
            Console.WriteLine("[share] " + sheet.Text + " (image " + sheet.ImagePath + ")");
            onCompletion(eShareResult.CLOSED);
        }
    }

    public class NativeUI
    {
        public void ShowAlertDialogWithSingleButton(string title, string message, string button)
        {
            Console.WriteLine("[alert] " + title + " [" + button + "]");
        }

        /// <summary>
        /// Does nothing here; the plugin uses it to set where a popover points on iPad.
        /// </summary>
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    public class NativeUtility
    {
        public void OpenStoreLink(string applicationId)
        {
            Console.WriteLine("[store link] " + applicationId);
        }

        public string GetBundleIdentifier()
        {
            return Application.identifier;
        }
    }
}

namespace VoxelBusters.Utility
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// The plug-in pauses nothing here, so there is nothing to resume.
        /// </summary>
        public static void ResumeUnity(this MonoBehaviour behaviour)
        {
        }
    }
}
