using System;
using System.Collections.Generic;

using U3DXT.Core;
using U3DXT.iOS.IAP;
using U3DXT.iOS.Native.Foundation;
using U3DXT.iOS.Native.StoreKit;
using UnityEngine;

/// <summary>
/// iOS store backend built on U3DXT. Transactions that arrive before registration are held in
/// m_queuedTransactions and are replayed once initialization completes.
/// </summary>
public class IAPiOS : IAPItem
{
	
	/// <summary>
	/// The queued transactions.  These are transactions that may have come in before your app has
	/// been intialized.  By holding onto these you can reprocess them in your initialization handler.
	/// </summary>
	private List<TransactionEventArgs>	m_queuedTransactions = new List<TransactionEventArgs>();
	
	public IAPiOS ()
	{
	}
	

	/// <summary>
	/// Call me to intialize the iap toolkit.  It will also intialize and get icon information
	/// from your apps product list.
	/// </summary>
	public override void Init()
	{	
		// Repeated calls return early, so base.Init runs only once per instance.
		if (m_isInit)
		{
			return;
		}
		
		base.Init();
		IAPXT.InitializationCompleted += OnInitializationCompleted;
		IAPXT.InitializationFailed += OnInitializationFailed;
		IAPXT.TransactionCompleted += OnTransactionCompleted;
		IAPXT.TransactionFailed += OnTransactionFailed;
		IAPXT.RestorationCompleted += OnRestorationCompleted;
		IAPXT.RestorationFailed += OnRestorationFailed;
		RegisterItems();
	}
	
	void OnDestroy()
	{
		IAPXT.InitializationCompleted -= OnInitializationCompleted;
		IAPXT.InitializationFailed -= OnInitializationFailed;
		IAPXT.TransactionCompleted -= OnTransactionCompleted;
		IAPXT.TransactionFailed -= OnTransactionFailed;
		IAPXT.RestorationCompleted -= OnRestorationCompleted;
		IAPXT.RestorationFailed -= OnRestorationFailed;
	}
	
	public override void RegisterItems(bool force = false)
	{

		
		// A forced re-registration of already registered items does nothing here.
		if ( m_itemsRegistered && force )
		{
			
		}
		if ( !m_itemsRegistered && IAPManager.Instance.GetCurrentStore() == m_store )
			IAPXT.Init( IAPManager.Instance.GetBundleIDs( m_store).ToArray());
	}

	/// <summary>
	/// Called if the IAP toolkit initializes correctly.  This means your application game
	/// store is queryable and your application is authorized to use it.
	/// </summary>
	/// <param name='sender'>
	/// The sender of the event.
	/// </param>
	/// <param name='e'>
	/// Any information returned in the initialization event.
	/// </param>
	void OnInitializationCompleted( object sender, InitializationEventArgs e )
	{
		// Perform any transaction handling here.  This would probably include doing things like
		// flurryAnalytics calls.  This is called when a transaction has occurred while your app
		// was inactive (for example if your app crashed and when it restarted, you had a pending
		// transaction).
		// Set before the flush, so replayed transactions see the items as registered; the flush runs
		// only on the first successful initialization.
		bool wasRegistered = m_itemsRegistered;
		m_itemsRegistered = true;
		if ( !wasRegistered)
			FinishPendingTransactions();
	}
	
	
	/// <summary>
	/// Called if the IAP toolkit fails to initializes.  This should be treated as a severe error with no
	/// purchases available.
	/// </summary>
	/// <param name='sender'>
	/// The sender of the event.
	/// </param>
	/// <param name='e'>
	/// Event data detailing the error.
	/// </param>
	void OnInitializationFailed( object sender, InitializationEventArgs e )
	{
		// The error is logged only when it is present and wraps a live native object.
		if ( e.error != null && !e.error.IsNil )
			Log( e.error.LocalizedDescription() );
		
		// Leaving this false makes OnTransactionCompleted keep queuing transactions instead of
		// reporting them.
		m_itemsRegistered = false;
	}
	
	public override void PurchaseItem( string name)
	{
		IAPXT.Buy( name);
	}
	
	public override bool HasPurchasedItem( string name )
	{
		return false;
		
	}
	
	public override void RestorePurchases()
	{
		IAPXT.RestoreCompletedTransactions();
	}
	

	/// <summary>
	/// Called when the restore purchase has completed.  You don't get any other information other than
	/// an no error.  You can query the IAPXT directly to get information about which items are purchased.
	/// </summary>
	/// <param name='sender'>
	/// The sender of the event.
	/// </param>
	/// <param name='e'>
	/// Event data (presently empty).
	/// </param>
	void OnRestorationCompleted( object sender, EventArgs e)
	{
		UnityEngine.Debug.Log("IAPiOS::OnRestorationCompleted");
		RestorePurchasesSuccess();
	}
	
	
	/// <summary>
	/// Called if the restore fails to completely restore.
	/// </summary>
	/// <param name='sender'>
	/// The sender of the event.
	/// </param>
	/// <param name='e'>
	/// Event data including the error.
	/// </param>
	void OnRestorationFailed( object sender, U3DXTErrorEventArgs e)
	{
		UnityEngine.Debug.Log("IAPiOS::OnRestorationFailed");
		if ( e != null && e.description != null)
		{
			RestorePurchasesFail(e.description);
			
		}
		else
			RestorePurchasesFail("Transaction failed");
	}
	
	/// <summary>
	/// Called when a purchase is being processed.
	/// </summary>
	/// <param name='sender'>
	/// The sender of the event.
	/// </param>
	/// <param name='e'>
	/// Event arguments including IAP data.
	/// </param>
	void OnTransactionCompleted( object sender, TransactionEventArgs e)
	{
		// This scenario should only occur when a money transaction completes _after_ we clear the purchase queue.
		// In this case we need to perform the post transaction that would have happened during intialization.
		// We push the transaction aside to be processed in the initialization handler.
		if ( e != null)
		{
			// Until registration succeeds, transactions are parked, and an event already queued is
			// not queued again.
			if (!m_itemsRegistered)
			{
				Log("OnTransactionCompleted Not init yet, queuing for " + e.productID);
				if ( !m_queuedTransactions.Contains( e))
					m_queuedTransactions.Add( e);
				return;
			}
			Log( "TransactionCompleted: " + e.productID + ", " + e.quantity + " identifier : " + e.transaction.transactionIdentifier);
			
			// Given the above branching behavior, this logic should never occur, but we list it here to
			// serve as an example of responding to normal transaction handling.
			SKProduct storeItem = IAPXT.GetProduct( e.productID);	// See if we can get info about our purchased item from the store.
			
			PurchaseEvent purchaseEvent = new PurchaseEvent();
			
			// This assumes the transaction, the product and its price locale are all non-null. A
			// product that the store does not know fails here.
			purchaseEvent.transactionIdentifier = e.transaction.transactionIdentifier;
			purchaseEvent.iapPrice = (double) storeItem.price;
			string identifier = storeItem.priceLocale.LocaleIdentifier ();
			// The currency is the part after the first '=' in the locale identifier. Without an
			// '=' iapCurrency keeps its default.
			if (storeItem.priceLocale.LocaleIdentifier().Split ('=').Length > 1) {
				purchaseEvent.iapCurrency = storeItem.priceLocale.LocaleIdentifier().Split('=')[1];
			}
			purchaseEvent.transactionReceipt = e.transaction.transactionReceipt.Description() ;
			purchaseEvent.receiptLength = purchaseEvent.transactionReceipt.Length;
			
			purchaseEvent.transactionReceiptBytes = e.transaction.transactionReceipt.ToByteArray();
			purchaseEvent.receiptBytesLength = purchaseEvent.transactionReceiptBytes != null ? purchaseEvent.transactionReceiptBytes.Length : 0;
			
			purchaseEvent.transactionTime = (int)(System.DateTime.Now - m_lastPurchaseStartDateTime).TotalMilliseconds;
			
			PurchaseItemSuccess(e.productID, purchaseEvent);
		}
		else 
		{
			Log("Transaction completed but no data!");
		}
	}
	
	/// <summary>
	/// Called if a transaction fails.  This might be caused because of an apple internal
	/// error or because the user abandoned the transaction.
	/// </summary>
	/// <param name='sender'>
	/// Sender of the event.
	/// </param>
	/// <param name='e'>
	/// Event data detailing which transactions failed and why.
	/// </param>
	void OnTransactionFailed( object sender, TransactionEventArgs e)
	{
		if ( e != null && e.error != null)
		{
			// Only a user cancellation is told apart. Every other store error is reported as
			// "Error".
			if ( e.error.Code() == (int) SKErrorCode.PaymentCancelled )
			{
				PurchaseItemFail("Cancelled");
			}
			else
			{
				PurchaseItemFail("Error");
			}
		}
		else
		{

			Log("Transaction failed but no data!");
		}
	}
	
	public override string GetBundlePrice( string bundleID)
	{
		SKProduct storeItem = IAPXT.GetProduct( bundleID);	// See if we can get info about our purchased item from the store.
		
		if ( storeItem != null && !storeItem.IsNil )
		{
			UnityEngine.Debug.Log("IAPiOS::GetBundlePrice for " + bundleID + " localizedPrice:" + storeItem.localizedPrice +
					"localeIdentifier:" + storeItem.priceLocale.LocaleIdentifier());
			return storeItem.localizedPrice;
		}
		// Shown as the price while the product has not been loaded from the store.
		return "...";
	}
	
	/// <summary>
	/// Finishes transactions.
	/// </summary>
	private void FinishPendingTransactions()
	{
		// If we got transaction info before initialization (because we haven't finished initializing) go
		// ahead and process those transactions here.  If we didn't have any transactions queued, then that
		// means that the any transactions that are pending from a prior session were processed by iOS when
		// our initialization actually finished.  We can safely call finish transaction multiple times to
		// clear the queue.
		if ( m_queuedTransactions != null)
		{
			// Replaying passes a null sender. This runs after m_itemsRegistered is set, so the
			// queued events are reported instead of being queued again.
			foreach (TransactionEventArgs args in m_queuedTransactions)
			{
				OnTransactionCompleted(null, args);
			}
			m_queuedTransactions.Clear();
		}
		UnityEngine.Debug.Log("FinishPendingTransactions... ? #" + SKPaymentQueue.DefaultQueue().transactions.Length);
		
		// Bounded by the payment queue's transaction count but indexes IAPXT.pendingTransactions,
		// so the two arrays must be at least that long.
		for ( int i = 0; i < SKPaymentQueue.DefaultQueue().transactions.Length; ++i )
		{
			// Finish the transaction as we are managing it manually
			UnityEngine.Debug.Log("Finish pending transaction SKPaymentQueue.DefaultQueue #");
			// Any pending transaction finished in this loop is finished again by the next loop.
			SKPaymentQueue.DefaultQueue().FinishTransaction( IAPXT.pendingTransactions[ i] );
		}
		for ( int i = 0; i < IAPXT.pendingTransactions.Length; ++i )
		{
			// Finish the transaction as we are managing it manually
			UnityEngine.Debug.Log("Finish pending transaction #" + i + " identifier:" + IAPXT.pendingTransactions[ i].transactionIdentifier);
			SKPaymentQueue.DefaultQueue().FinishTransaction( IAPXT.pendingTransactions[ i] );
		}
	}
}
