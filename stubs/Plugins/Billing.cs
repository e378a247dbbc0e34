// Stand-in for VoxelBusters Native Plugins billing (VoxelBusters.NativePlugins, VoxelBusters.Utility): answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.Utility;

namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string s)
        {
            return s ?? "NULL";
        }
    }
}

namespace VoxelBusters.NativePlugins
{
    public enum eBillingTransactionState
    {
        PURCHASED,
        FAILED,
        RESTORED
    }

    public enum eBillingTransactionVerificationState
    {
        NOTCHECKED,
        SUCCESS
    }

    public class BillingProduct
    {
        public string ProductIdentifier { get; set; }

        public BillingProduct(string productIdentifier)
        {
            ProductIdentifier = productIdentifier;
        }
    }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; private set; }
        public eBillingTransactionState TransactionState { get; private set; }
        public eBillingTransactionVerificationState VerificationState { get; private set; }

        public BillingTransaction(string productIdentifier, eBillingTransactionState state,
            eBillingTransactionVerificationState verification)
        {
            ProductIdentifier = productIdentifier;
            TransactionState = state;
            VerificationState = verification;
        }
    }

    // The store. No payment can be made here: a product counts as bought only after a test's own
    // call to MarkBoughtForTest. Answers are raised at once, inside the call.
    public class Billing
    {
        public static event Action<BillingProduct[], string> DidFinishRequestForBillingProductsEvent;
        public static event Action<BillingTransaction> DidFinishProductPurchaseEvent;
        public static event Action<BillingTransaction[], string> DidFinishRestoringPurchasesEvent;

        static readonly HashSet<string> bought = new HashSet<string>();

        // For tests only: the store will report this product as bought.
        public static void MarkBoughtForTest(string productId)
        {
            bought.Add(productId);
        }

        // For tests and hosts: forgets bought products and every listener.
        public static void ResetForTest()
        {
            bought.Clear();
            DidFinishRequestForBillingProductsEvent = null;
            DidFinishProductPurchaseEvent = null;
            DidFinishRestoringPurchasesEvent = null;
        }

        public void RequestForBillingProducts(BillingProduct[] products)
        {
            Debug.Log("[billing] RequestForBillingProducts " + (products == null ? 0 : products.Length));
            // The array passed in comes straight back with no error, and no store is asked, so an
            // unknown id is returned as if it existed.
            DidFinishRequestForBillingProductsEvent?.Invoke(products, null);
        }

        public void BuyProduct(BillingProduct product)
        {
            string id = product == null ? null : product.ProductIdentifier;
            BillingTransaction t = id != null && bought.Contains(id)
                ? new BillingTransaction(id, eBillingTransactionState.PURCHASED, eBillingTransactionVerificationState.SUCCESS)
                : new BillingTransaction(id, eBillingTransactionState.FAILED, eBillingTransactionVerificationState.NOTCHECKED);
            Debug.Log("[billing] BuyProduct " + id.GetPrintableString() + " -> " + t.TransactionState);
            DidFinishProductPurchaseEvent?.Invoke(t);
        }

        public void RestorePurchases()
        {
            List<BillingTransaction> list = new List<BillingTransaction>();
            foreach (string id in bought)
                list.Add(new BillingTransaction(id, eBillingTransactionState.RESTORED, eBillingTransactionVerificationState.SUCCESS));
            Debug.Log("[billing] RestorePurchases -> " + list.Count + " transactions");
            DidFinishRestoringPurchasesEvent?.Invoke(list.ToArray(), null);
        }
    }

    public class BillingSettings
    {
        // The store's product list; the host sets it.
        public BillingProduct[] Products = new BillingProduct[0];
    }

    public static class NPSettings
    {
        public static BillingSettings Billing { get; } = new BillingSettings();
    }

    public static class NPBinding
    {
        public static Billing Billing { get; } = new Billing();
    }
}
