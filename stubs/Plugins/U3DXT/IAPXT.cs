// Stand-in for the U3DXT iOS plugin's in-app purchase toolkit (U3DXT.iOS.IAP.IAPXT) and the Foundation
// and StoreKit types it hands out. The store it fronts is unpaid: it knows no products, every purchase
// fails, nothing is owned and a restore completes with nothing restored. Only a test's own call
// (TestPay, TestCancelNext) adds a product whose next purchase is paid, or has the buyer cancel the
// next purchase or restore.
// Every answer comes through the toolkit's events on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using U3DXT.Core;
using U3DXT.iOS.Native.Foundation;
using U3DXT.iOS.Native.StoreKit;
using UnityEngine;

namespace U3DXT.Core
{
	public class U3DXTErrorEventArgs : EventArgs
	{
		public string description;
	}
}

namespace U3DXT.iOS.Native.Foundation
{
	public class NSObject
	{
		/// <summary>True for a wrapper holding no native object; the stand-in's objects are all live.</summary>
		public bool IsNil { get { return false; } }
	}

	public class NSError : NSObject
	{
		readonly int code;
		readonly string description;
		public NSError(int code, string description) { this.code = code; this.description = description; }
		public int Code() { return code; }
		public string LocalizedDescription() { return description; }
	}

	public class NSData : NSObject
	{
		readonly byte[] bytes;
		public NSData(byte[] bytes) { this.bytes = bytes; }
		public byte[] ToByteArray() { return bytes; }
		/// <summary>As NSData prints itself: the bytes in hex, in groups of four, between angle brackets.</summary>
		public string Description()
		{
			string hex = string.Concat(bytes.Select(b => b.ToString("x2")));
			return "<" + string.Join(" ", Enumerable.Range(0, (hex.Length + 7) / 8).Select(i => hex.Substring(i * 8, Math.Min(8, hex.Length - i * 8)))) + ">";
		}
	}

	public class NSLocale : NSObject
	{
		readonly string identifier;
		public NSLocale(string identifier) { this.identifier = identifier; }
		public string LocaleIdentifier() { return identifier; }
	}
}

namespace U3DXT.iOS.Native.StoreKit
{
	public enum SKErrorCode { Unknown, ClientInvalid, PaymentCancelled, PaymentInvalid, PaymentNotAllowed, StoreProductNotAvailable }

	public class SKProduct : NSObject
	{
		public string productIdentifier;
		public string localizedPrice;
		public double price;
		public NSLocale priceLocale;
	}

	public class SKPaymentTransaction : NSObject
	{
		public string transactionIdentifier;
		public NSData transactionReceipt;
	}

	public class SKPaymentQueue : NSObject
	{
		static readonly SKPaymentQueue queue = new SKPaymentQueue();
		internal readonly List<SKPaymentTransaction> waiting = new List<SKPaymentTransaction>();

		public static SKPaymentQueue DefaultQueue() { return queue; }
		/// <summary>Transactions not finished yet; the toolkit finishes those it reports, so it stays empty.</summary>
		public SKPaymentTransaction[] transactions { get { return waiting.ToArray(); } }
		public void FinishTransaction(SKPaymentTransaction transaction) { waiting.Remove(transaction); }
	}
}

namespace U3DXT.iOS.IAP
{
	public class InitializationEventArgs : EventArgs
	{
		public NSError error;
	}

	public class TransactionEventArgs : EventArgs
	{
		public string productID;
		public int quantity;
		public SKPaymentTransaction transaction;
		public NSError error;
	}

	public static class IAPXT
	{
		const float StoreDelay = 0.2f;

		public static event EventHandler<InitializationEventArgs> InitializationCompleted;
		public static event EventHandler<InitializationEventArgs> InitializationFailed;
		public static event EventHandler<TransactionEventArgs> TransactionCompleted;
		public static event EventHandler<TransactionEventArgs> TransactionFailed;
		public static event EventHandler<EventArgs> RestorationCompleted;
		public static event EventHandler<U3DXTErrorEventArgs> RestorationFailed;

		// The products the store sells (test-made only), the ids Init asked for, and the test's settings.
		static readonly Dictionary<string, SKProduct> catalogue = new Dictionary<string, SKProduct>();
		static readonly HashSet<string> requested = new HashSet<string>();
		static readonly HashSet<string> paying = new HashSet<string>();
		static bool cancelNext;
		static int transactions;

		static IAPXT() { Host.Resetting += Reset; }

		static void Reset()
		{
			InitializationCompleted = InitializationFailed = null;
			TransactionCompleted = TransactionFailed = null;
			RestorationCompleted = null;
			RestorationFailed = null;
			catalogue.Clear();
			requested.Clear();
			paying.Clear();
			cancelNext = false;
			transactions = 0;
			SKPaymentQueue.DefaultQueue().waiting.Clear();
		}

		/// <summary>Test only: the store sells this product, and its next purchase is paid.</summary>
		public static void TestPay(string productID, double price, string localeIdentifier, string localizedPrice)
		{
			catalogue[productID] = new SKProduct { productIdentifier = productID, price = price, priceLocale = new NSLocale(localeIdentifier), localizedPrice = localizedPrice };
			paying.Add(productID);
		}

		/// <summary>Test only: the buyer cancels the next purchase or restore.</summary>
		public static void TestCancelNext() { cancelNext = true; }

		/// <summary>Asks the store for these products; those it does not sell stay unknown.</summary>
		public static void Init(string[] productIDs)
		{
			Host.Later(StoreDelay, () =>
			{
				requested.UnionWith(productIDs);
				if (InitializationCompleted != null) InitializationCompleted(null, new InitializationEventArgs());
			});
		}

		/// <summary>A product Init asked for that the store sells, or null.</summary>
		public static SKProduct GetProduct(string productID)
		{
			SKProduct p;
			return productID != null && requested.Contains(productID) && catalogue.TryGetValue(productID, out p) ? p : null;
		}

		public static SKPaymentTransaction[] pendingTransactions { get { return SKPaymentQueue.DefaultQueue().transactions; } }

		public static void Buy(string productID, int quantity = 1)
		{
			Host.Later(StoreDelay, () =>
			{
				TransactionEventArgs e = new TransactionEventArgs { productID = productID, quantity = quantity };
				if (cancelNext)
				{
					cancelNext = false;
					e.error = new NSError((int)SKErrorCode.PaymentCancelled, "Cannot connect to iTunes Store");
				}
				else if (GetProduct(productID) == null)
					e.error = new NSError((int)SKErrorCode.StoreProductNotAvailable, "The product is not available in the store.");
				else if (!paying.Remove(productID))
					e.error = new NSError((int)SKErrorCode.PaymentNotAllowed, "This device is not allowed to make payments.");
				if (e.error != null)
				{
					if (TransactionFailed != null) TransactionFailed(null, e);
					return;
				}
				transactions++;
				e.transaction = new SKPaymentTransaction
				{
					transactionIdentifier = "1000000" + transactions.ToString("000000000"),
					transactionReceipt = new NSData(System.Text.Encoding.UTF8.GetBytes("{\"product-id\" = \"" + productID + "\"; \"transaction-id\" = \"" + transactions + "\";}"))
				};
				if (TransactionCompleted != null) TransactionCompleted(null, e);
			});
		}

		/// <summary>Nothing was ever bought from this store, so nothing is restored; a cancelled restore fails.</summary>
		public static void RestoreCompletedTransactions()
		{
			Host.Later(StoreDelay, () =>
			{
				if (cancelNext)
				{
					cancelNext = false;
					if (RestorationFailed != null) RestorationFailed(null, new U3DXTErrorEventArgs { description = "Cannot connect to iTunes Store" });
				}
				else if (RestorationCompleted != null) RestorationCompleted(null, EventArgs.Empty);
			});
		}
	}
}
