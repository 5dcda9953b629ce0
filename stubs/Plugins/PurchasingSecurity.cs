// Stand-in for the store billing library's receipt check (UnityEngine.Purchasing.Security): accepts only receipts the billing stand-in issued; no keys.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException()
        {
        }

        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public enum GooglePurchaseState
    {
        Purchased
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public GooglePurchaseState purchaseState { get; private set; }

        public GooglePlayReceipt(string productID, string transactionID, DateTime purchaseDate, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseDate = purchaseDate;
            this.purchaseState = purchaseState;
        }
    }

    /// <summary>Holds no key: the stand-in validator needs none.</summary>
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>Holds no certificate: the stand-in validator needs none.</summary>
    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>
        /// One receipt per product for a receipt this stand-in issued; anything else throws
        /// IAPSecurityException.
        /// </summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            string product_id;
            string transaction_id;
            if (!IssuedReceipts.TryGet(unityIAPReceipt, out product_id, out transaction_id))
                throw new IAPSecurityException("Receipt not issued by this store");

            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt(product_id, transaction_id, DateTime.UtcNow, GooglePurchaseState.Purchased)
            };
        }
    }
}
