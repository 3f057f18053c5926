/*
 * Tracks a fixed list of store products and the state of at most one in-app purchase, on a
 * platform where the store features report themselves unavailable. SetProducts builds one
 * ProductRecord per id. Every id-based query resolves the id with FindProductIndex and then reads
 * the record through GetProduct, which rejects bad indices. A purchase runs from BeginPurchase,
 * which flags one record as purchasing, to UpdatePurchaseStatus, which records the outcome and
 * calls EndPurchase to clear the flag and fire the purchase-ended callback. Product fetching is
 * tracked in _productsState, and success completions are delayed until FinishPendingCompletion is
 * polled.
 */
using System;
using System.Collections.Generic;

using Utilities;

namespace App.Cameras {
public class PurchaseManager {
private DisplayProfile _display;
private PurchaseManager.ProductRecord[] _products;
private PurchaseManager.ProductsReceivedCallback _productsReceivedCallback;
private PurchaseManager.PurchaseEndedCallback _purchaseEndedCallback;
private PurchaseManager.PurchaseCallback _purchaseCallback;
private PurchaseManager.CompletionCallback _completionCallback;
private bool _gettingProducts;
/// <summary>
/// 0 means products were not fetched, 1 means they were received and -1 means none arrived or the
/// fetch timed out; IsStateValid treats any other value as an error.
/// </summary>
private sbyte _productsState;
/// <summary>
/// Limits OnProductsReceived to a single re-fetch when the received count differs from the
/// configured count.
/// </summary>
private bool _retriedGettingProducts;
private DateTime _gettingProductsTimeout;
/// <summary>
/// Set by BeginPurchase and cleared by ResetProductStates and CancelRestore; EndPurchase leaves it
/// alone, so it still holds the id after that purchase ends.
/// </summary>
private string _ongoingPurchaseId;
private string _lastFailureMessage;
/// <summary>
/// UTC time of the last successful OnCompletion; FinishPendingCompletion invokes the completion
/// callback one second after it.
/// </summary>
private DateTime? _completionTime;
private const double GettingProductsTimeoutSeconds = 30d;

/// <summary>
/// Returns 0 while _products is null, so the loops bounded by ProductCount do nothing before a
/// successful SetProducts.
/// </summary>
public int ProductCount () {
if ( _products == null ) {
Log2.LogNoteR ( null );
return 0;
}
return _products.Length;
}

public bool IsConsumed ( string productId ) {
// An unknown id gives index -1, which GetProduct rejects, so every id-based query returns false or
// null instead of throwing.
return IsConsumedAt ( FindProductIndex ( productId, true ) );
}

public string GetProductName ( string productId ) {
return GetProductStoreTextAt ( FindProductIndex ( productId, true ) );
}

public string GetProductPrice ( string productId ) {
return GetProductTitleAt ( FindProductIndex ( productId, true ) );
}

public string GetProductCurrency ( string productId ) {
return GetProductCurrencyAt ( FindProductIndex ( productId, true ) );
}

public double? GetProductPriceAmount ( string productId ) {
return GetProductPriceAmountAt ( FindProductIndex ( productId, true ) );
}

public string GetProductLocalPrice ( string productId ) {
return GetProductLocalPriceAt ( FindProductIndex ( productId, true ) );
}

public DateTime? GetPurchaseDate ( string productId ) {
return GetPurchaseDateAt ( FindProductIndex ( productId, true ) );
}

/// <summary>
/// Passes no ended callback, so this also clears any callback left by an earlier BeginPurchase.
/// </summary>
public bool StartPurchase ( string productId ) {
return BeginPurchase ( FindProductIndex ( productId, true ), null );
}

public bool IsPurchased ( string productId ) {
return IsPurchasedAt ( FindProductIndex ( productId, true ) );
}

public bool IsCancelled ( string productId ) {
return IsCancelledAt ( FindProductIndex ( productId, true ) );
}

public bool HasFailed ( string productId ) {
return HasFailedAt ( FindProductIndex ( productId, true ) );
}

public bool IsCompleted ( string productId ) {
return IsCompletedAt ( FindProductIndex ( productId, true ) );
}

public string GetStatusMessage ( string productId ) {
return GetStatusMessageAt ( FindProductIndex ( productId, true ) );
}

public string GetOngoingPurchaseId () {
return _ongoingPurchaseId;
}

public string GetLastFailureMessage () {
return _lastFailureMessage;
}

/// <summary>
/// Always returns false after logging; CanRestorePurchases does the same.
/// </summary>
public static bool IsAvailable () {
Log2.LogNoteM ( null );
return false;
}

public PurchaseManager ( DisplayProfile display, List<string> productIds, List<bool> consumables, PurchaseManager.PurchaseCallback purchaseCallback ) {
_display = display;
SetProducts ( productIds, consumables );
_purchaseCallback = purchaseCallback;
}

/// <summary>
/// Any rejection leaves _products null and returns false. For example, ids ["a", "b"] with
/// consumables [true] fail the count check, and ProductCount then reports 0.
/// </summary>
public bool SetProducts ( List<string> productIds, List<bool> consumables ) {
// Cleared first so that a rejected list never leaves the previous products in place.
_products = null;
if ( ListUtil.IsNullOrEmpty<string> ( productIds ) ) {
Log2.LogStep ( "No products." );
return false;
}
if ( ListUtil.IsNullOrEmpty<bool> ( consumables ) ) {
Log2.LogStep ( "No productsAreConsumables." );
return false;
}
if ( consumables.Count != productIds.Count ) {
Log2.LogStep ( "Count problem." );
return false;
}
int count = productIds.Count;
_products = new PurchaseManager.ProductRecord[count];
for ( int i = 0; i < count; i++ ) {
if ( StringUtil.IsNullOrEmpty ( productIds [ i ] ) ) {
Log2.LogStep ( "Product id " + i.ToString () + " is empty." );
// Drops the partly filled array so that no null record is ever reachable through GetProduct.
_products = null;
return false;
}
_products [ i ] = new PurchaseManager.ProductRecord () { ProductId = productIds [ i ], IsConsumable = consumables [ i ] };
}
return true;
}

public bool CanRestorePurchases () {
Log2.LogNoteM ( null );
return false;
}

public bool IsStateValid () {
if ( ArrayUtil.IsNullOrEmpty<PurchaseManager.ProductRecord> ( _products, false ) ) {
Log2.LogStep ( "No products." );
return false;
}
if ( _productsState < -1 || _productsState > 1 ) {
Log2.LogStep ( "GP Error: " + _productsState.ToString () );
return false;
}
return true;
}

/// <summary>
/// Returns true when a fetch is running or products were already fetched (state 1 or -1). Otherwise
/// it stores the callback and returns false, leaving _gettingProducts unchanged.
/// </summary>
public bool StartGettingProducts ( PurchaseManager.ProductsReceivedCallback callback = null ) {
if ( _gettingProducts ) {
Log2.LogStep ( "Already getting products." );
return true;
}
if ( _productsState != 0 ) {
Log2.LogStep ( "Already got products." );
return true;
}
_productsReceivedCallback = callback;
Log2.LogNoteM ( null );
return false;
}

/// <summary>
/// Returns whether a fetch is still running. Once the timeout passes, it reports zero products
/// through OnProductsReceived, which sets state -1, ends the fetch and fires the received callback.
/// </summary>
public bool CheckGettingProductsTimeout () {
if ( _gettingProducts && DateTime.Now >= _gettingProductsTimeout ) {
Log2.LogStep ( "Timeout getting products." );
_gettingProductsTimeout = DateTime.MinValue;
OnProductsReceived ( 0 );
return true;
}
return _gettingProducts;
}

public bool MarkConsumed ( string productId ) {
int index = FindProductIndex ( productId, true );
if ( index < 0 ) {
return false;
}
_products [ index ].IsConsumed = true;
return true;
}

/// <summary>
/// Ignored unless a fetch is in progress. A positive count sets state 1, and zero or less sets -1;
/// either way the fetch ends and the received callback gets this manager.
/// </summary>
public void OnProductsReceived ( int count ) {
if ( !_gettingProducts ) {
Log2.LogStep ( "Not getting products" );
return;
}
if ( _products == null ) {
Log2.LogNoteR ( null );
return;
}
if ( count > 0 ) {
// Example: with 2 products configured and 1 received, the first time sets the retry flag and
// restarts fetching with the same callback, returning without invoking it. A second mismatch is
// accepted as state 1.
if ( count != ProductCount () ) {
Log2.LogCritical ( "Warning: Got " + count.ToString () + " product(s) not " + ProductCount ().ToString () + "." );
if ( !_retriedGettingProducts ) {
_retriedGettingProducts = true;
_gettingProducts = false;
// Reset to 0 because StartGettingProducts returns early while the state is nonzero.
_productsState = 0;
StartGettingProducts ( _productsReceivedCallback );
return;
}
}
_productsState = 1;
} else {
_productsState = -1;
Log2.LogStep ( "No products." );
}
_gettingProducts = false;
_productsReceivedCallback?.Invoke ( this );
}

/// <summary>
/// Stores the status on any known product, then for the final statuses sets a message. Only when
/// that product is purchasing does it also set the outcome flag and call EndPurchase. Returns false
/// only for an unknown id.
/// </summary>
public bool UpdatePurchaseStatus ( string productId, PurchaseManager.PurchaseStatus status, string message = null, DateTime? completedAt = null ) {
PurchaseManager.ProductRecord product = GetProduct ( FindProductIndex ( productId, true ) );
if ( product == null ) {
return false;
}
product.Status = status;
switch ( status ) {
case PurchaseManager.PurchaseStatus.Pending:
return true;
case PurchaseManager.PurchaseStatus.Purchased:
product.StatusMessage = "The purchase was successful.";
if ( completedAt.HasValue ) {
product.CompletedAt = completedAt;
}
if ( product.IsPurchasing ) {
product.IsPurchased = true;
EndPurchase ( product );
} else {
Log2.LogStep ( "Product " + productId + " is not purchasing [" + status.ToString () + "]." );
}
break;
case PurchaseManager.PurchaseStatus.Cancelled:
product.StatusMessage = "The purchase was cancelled.";
if ( product.IsPurchasing ) {
product.IsCancelled = true;
EndPurchase ( product );
} else {
Log2.LogStep ( "Product " + productId + " is not purchasing [" + status.ToString () + "]." );
}
break;
// Completed sets IsCompleted even when no purchase is running, and it treats a running purchase as
// purchased.
case PurchaseManager.PurchaseStatus.Completed:
product.StatusMessage = "The purchase was completed.";
product.IsCompleted = true;
if ( completedAt.HasValue ) {
product.CompletedAt = completedAt;
}
if ( product.IsPurchasing ) {
product.IsPurchased = true;
EndPurchase ( product );
}
break;
case PurchaseManager.PurchaseStatus.UnknownError:
product.StatusMessage = "An unknown error occurred.";
if ( product.IsPurchasing ) {
product.HasFailed = true;
EndPurchase ( product );
}
break;
case PurchaseManager.PurchaseStatus.CannotPay:
product.StatusMessage = "You cannot make payments.";
if ( product.IsPurchasing ) {
product.HasFailed = true;
EndPurchase ( product );
}
break;
case PurchaseManager.PurchaseStatus.Failed:
// Only Failed lets a caller's message replace the default text.
if ( StringUtil.HasText ( message ) ) {
product.StatusMessage = message;
} else {
product.StatusMessage = "The purchase was not successful.";
}
if ( product.IsPurchasing ) {
product.HasFailed = true;
EndPurchase ( product );
}
break;
// None also lands here, giving the message "An unexpected error occurred: None".
default:
Log2.LogStep ( "Unknown status " + status.ToString () + "." );
product.StatusMessage = "An unexpected error occurred: " + status.ToString ();
if ( product.IsPurchasing ) {
product.HasFailed = true;
EndPurchase ( product );
}
break;
}
return true;
}

/// <summary>
/// Invokes the purchase callback with the id when one is set. Without it, returns true only if a
/// purchase-ended callback exists.
/// </summary>
public bool NotifyPurchase ( string productId ) {
if ( productId == null || StringUtil.IsNullOrEmpty ( productId ) ) {
Log2.LogNoteD ( null );
return false;
}
if ( _purchaseCallback == null ) {
if ( _purchaseEndedCallback == null ) {
Log2.LogStep ( "No callbacks setup." );
return false;
}
return true;
}
_purchaseCallback.Invoke ( productId );
return true;
}

/// <summary>
/// True only when state is 1 and no fetch is running.
/// </summary>
public bool HasProductsReady () {
if ( _gettingProducts ) {
Log2.LogStep ( "Still getting products" );
return false;
}
if ( _productsState == 0 ) {
Log2.LogStep ( "Did not start getting products" );
return false;
}
if ( _productsState < 0 ) {
return false;
}
return true;
}

public bool IsConsumedAt ( int index ) {
PurchaseManager.ProductRecord product = GetProduct ( index );
if ( product == null ) {
return false;
}
return product.IsConsumed;
}

public string GetProductIdAt ( int index ) {
PurchaseManager.ProductRecord product = GetProduct ( index );
if ( product == null ) {
return null;
}
return product.ProductId;
}

/// <summary>
/// Like the other store-text and price getters below, this validates the index and then always
/// returns null after logging.
/// </summary>
public string GetProductCurrencyAt ( int index ) {
if ( GetProduct ( index ) == null ) {
return null;
}
Log2.LogNoteM ( null );
return null;
}

public double? GetProductPriceAmountAt ( int index ) {
if ( GetProduct ( index ) == null ) {
return null;
}
Log2.LogNoteM ( null );
return null;
}

public string GetProductLocalPriceAt ( int index ) {
if ( GetProduct ( index ) == null ) {
return null;
}
Log2.LogNoteM ( null );
return null;
}

public DateTime? GetPurchaseDateAt ( int index ) {
PurchaseManager.ProductRecord product = GetProduct ( index );
if ( product == null ) {
return null;
}
return product.CompletedAt;
}

public string GetProductStoreTextAt ( int index ) {
if ( GetProduct ( index ) == null ) {
return null;
}
Log2.LogNoteM ( null );
return null;
}

public string GetProductTitleAt ( int index ) {
if ( GetProduct ( index ) == null ) {
return null;
}
Log2.LogNoteM ( null );
return null;
}

/// <summary>
/// Always returns false after logging; the callback is not stored.
/// </summary>
public bool RejectCompletionCallback ( PurchaseManager.CompletionCallback callback ) {
Log2.LogNoteM ( null );
return false;
}

/// <summary>
/// Meant to be polled. A second after a successful OnCompletion, it clears the pending callback and
/// the failure message, invokes the callback with success, and clears _completionTime. It does
/// nothing while no time is set.
/// </summary>
public void FinishPendingCompletion () {
if ( _completionTime.HasValue ) {
if ( DateTime.UtcNow >= _completionTime.Value.AddSeconds ( 1d ) ) {
// Taken into a local and cleared before invoking, so IsCompletionPending is already false during
// the call.
PurchaseManager.CompletionCallback callback = _completionCallback;
_completionCallback = null;
_lastFailureMessage = null;
if ( callback != null ) {
callback.Invoke ( true, null );
}
_completionTime = null;
}
}
}

public bool IsCompletionPending () {
if ( _completionCallback != null ) {
return true;
}
return false;
}

/// <summary>
/// A failure is delivered at once, with its message kept in _lastFailureMessage. A success only
/// records the time, so FinishPendingCompletion delivers it a second later. Nothing happens when no
/// callback is pending.
/// </summary>
public void OnCompletion ( bool success, string message ) {
if ( _completionCallback == null ) {
Log2.LogStep ( "No callbacks setup." );
return;
}
if ( !success ) {
Log2.LogStep ( "Did not complete: " + message );
PurchaseManager.CompletionCallback callback = _completionCallback;
_completionCallback = null;
_lastFailureMessage = message;
if ( callback == null ) {
return;
}
callback.Invoke ( success, message );
return;
}
_completionTime = DateTime.UtcNow;
}

/// <summary>
/// Returns the first product flagged as purchasing; BeginPurchase keeps that to at most one.
/// </summary>
public string FindOngoingPurchaseId ( bool logIfNone ) {
for ( int i = 0; i < ProductCount (); i++ ) {
PurchaseManager.ProductRecord product = _products [ i ];
if ( product.IsPurchasing ) {
return product.ProductId;
}
}
if ( logIfNone ) {
Log2.LogStep ( "No purchase ongoing." );
}
return null;
}

/// <summary>
/// The callback and _ongoingPurchaseId are replaced before the checks, so even a rejected call
/// clears the previous ones.
/// </summary>
public bool BeginPurchase ( int index, PurchaseManager.PurchaseEndedCallback callback = null ) {
_purchaseEndedCallback = callback;
_ongoingPurchaseId = null;
if ( index < 0 || index >= ProductCount () ) {
Log2.LogNoteD ( null );
return false;
}
if ( FindOngoingPurchaseId ( false ) != null ) {
Log2.LogStep ( "Already a purchase ongoing [" + FindOngoingPurchaseId ( false ) + "] [" + index.ToString () + "]." );
return false;
}
PurchaseManager.ProductRecord product = _products [ index ];
product.IsPurchasing = true;
_ongoingPurchaseId = product.ProductId;
return true;
}

public bool CheckNoPurchaseOngoing () {
for ( int i = 0; i < ProductCount (); i++ ) {
_ = _products [ i ].IsPurchasing;
}
return false;
}

/// <summary>
/// The callback fires even for a null product.
/// </summary>
public void EndPurchase ( PurchaseManager.ProductRecord product ) {
if ( product != null ) {
product.IsPurchasing = false;
}
_purchaseEndedCallback?.Invoke ( this );
}

/// <summary>
/// Linear search in which the first match wins for duplicate ids; logIfMissing only controls the
/// not-found log.
/// </summary>
public int FindProductIndex ( string productId, bool logIfMissing = true ) {
if ( productId == null || StringUtil.IsNullOrEmpty ( productId ) ) {
Log2.LogNoteD ( null );
return -1;
}
for ( int i = 0; i < ProductCount (); i++ ) {
if ( StringUtil.AreEqual ( _products [ i ].ProductId, productId ) ) {
return i;
}
}
if ( logIfMissing ) {
Log2.LogStep ( "Product [" + productId + "] not found" );
}
return -1;
}

/// <summary>
/// Common guard for every At method. It rejects -1 from failed lookups, indices past the end and
/// records without an id.
/// </summary>
public PurchaseManager.ProductRecord GetProduct ( int index ) {
if ( index < 0 || index >= ProductCount () ) {
Log2.LogStep ( "Bad product num " + index.ToString () + "." );
return null;
}
PurchaseManager.ProductRecord product = _products [ index ];
if ( StringUtil.IsNullOrEmpty ( product.ProductId ) ) {
Log2.LogStep ( "Product " + index.ToString () + " not setup." );
return null;
}
return product;
}

public bool IsPurchasedAt ( int index ) {
PurchaseManager.ProductRecord product = GetProduct ( index );
if ( product == null ) {
return false;
}
return product.IsPurchased;
}

public bool IsCancelledAt ( int index ) {
PurchaseManager.ProductRecord product = GetProduct ( index );
if ( product == null ) {
return false;
}
return product.IsCancelled;
}

public bool HasFailedAt ( int index ) {
PurchaseManager.ProductRecord product = GetProduct ( index );
if ( product == null ) {
return false;
}
return product.HasFailed;
}

public bool IsCompletedAt ( int index ) {
PurchaseManager.ProductRecord product = GetProduct ( index );
if ( product == null ) {
return false;
}
return product.IsCompleted;
}

public string GetStatusMessageAt ( int index ) {
PurchaseManager.ProductRecord product = GetProduct ( index );
if ( product == null ) {
return null;
}
return product.StatusMessage;
}

/// <summary>
/// Clears the purchase flags and status but keeps IsConsumed, CompletedAt and StatusMessage.
/// </summary>
public void ResetProductStates () {
for ( int i = 0; i < ProductCount (); i++ ) {
PurchaseManager.ProductRecord product = _products [ i ];
product.IsPurchasing = false;
product.IsPurchased = false;
product.IsCancelled = false;
product.HasFailed = false;
product.IsCompleted = false;
product.Status = PurchaseManager.PurchaseStatus.None;
}
_ongoingPurchaseId = null;
}

public void OnRestoreFinished () {
}

/// <summary>
/// Only logs when a completion is still pending and does not clear it; it always clears the ongoing
/// id.
/// </summary>
public void CancelRestore () {
if ( IsCompletionPending () ) {
Log2.LogHint ( "We are still restoring purchases." );
}
_ongoingPurchaseId = null;
OnRestoreFinished ();
}

/// <summary>
/// Outcome flags on a product are set by UpdatePurchaseStatus and cleared only by
/// ResetProductStates.
/// </summary>
public class ProductRecord {
public string ProductId;
public bool IsConsumable;
public bool IsConsumed;
public bool IsPurchasing;
public bool IsPurchased;
public bool IsCancelled;
public bool HasFailed;
public bool IsCompleted;
public PurchaseManager.PurchaseStatus Status;
public DateTime? CompletedAt;
public string StatusMessage;
}

public delegate void ProductsReceivedCallback ( PurchaseManager manager );

public delegate void PurchaseCallback ( string productId );

public enum PurchaseStatus : int {
None = 0,
Pending = 1,
Purchased = 2,
Completed = 3,
Cancelled = 4,
UnknownError = 5,
CannotPay = 6,
Failed = 7,
}

public delegate void PurchaseEndedCallback ( PurchaseManager manager );

public delegate void CompletionCallback ( bool success, string message );
}
}
