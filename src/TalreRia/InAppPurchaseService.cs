/*
 * Sends in-app purchase requests to a payment server and reports each outcome through callbacks.
 * Every public method starts a coroutine on the response handler from PlatformService. That
 * coroutine posts a form, with an Accept header of application/json, to one of the URLs built in
 * the constructor and then waits for the reply. Both a transport error and a JSON body with an
 * error key count as failure. The purchase forms carry a nonce and transaction id read from the
 * transaction's NonceTxPair, the same two values GetNonceTransactionPair fetches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalreRia;

namespace TalreRia
{
    /// <summary>
    /// No per-request state is kept on the instance. Each coroutine works only from its arguments,
    /// its locals and the endpoint strings.
    /// </summary>
    public class InAppPurchaseService : PlatformService
    {
        //======================================
        // Consts
        //======================================

        private const string acceptHeader               = "application/json";

        //======================================
        // Private vars
        //======================================

        private string server;
        /// <summary>
        /// Full URLs, built once in the constructor by appending a fixed path to server. No other
        /// code shown here reassigns them.
        /// </summary>
        private string prePurchaseEndpoint;
        private string iosPurchaseEndpoint;
        private string testPurchaseEndpoint;
        private string googlePurchaseEndpoint;
        private string facebookPurchaseEndpoint;
        private string offerPurchaseEndpoint;

        //======================================
        // Public methods
        //======================================

        public InAppPurchaseService(string server)
        {
            // The server is joined without a separator, so it must end with a slash. A base of S/
            // gives S/thorium/iapnonce for the nonce endpoint.
            this.server = server;
            prePurchaseEndpoint     = string.Format("{0}{1}", this.server, "thorium/iapnonce");
            iosPurchaseEndpoint     = string.Format("{0}{1}", this.server, "thorium/payment/ios");
            testPurchaseEndpoint    = string.Format("{0}{1}", this.server, "thorium/payment/test");
            googlePurchaseEndpoint  = string.Format("{0}{1}", this.server, "thorium/payment/google");
            facebookPurchaseEndpoint = string.Format("{0}{1}", this.server, "thorium/payment/facebook");
            offerPurchaseEndpoint   = string.Format("{0}{1}", this.server, "thorium/payment/v2_offer_purchase");
        }

        /// <summary>
        /// Get a nonce/transaction pair for safe iOS transactions
        /// </summary>
        public void GetNonceTransactionPair(Action<NonceTransactionPair> success, NetMsg.CallbackDelegate error)
        {
            // The coroutine runs on the shared response handler rather than on the caller. On
            // success the callback receives the parsed pair, and on failure it receives the
            // wrapped request.
            PlatformService.GetResponseHandler().StartCoroutine(QueryNonceTransactionPair(success, error));
        }

        private IEnumerator QueryNonceTransactionPair(Action<NonceTransactionPair> SuccessDelegate, 
                                                        NetMsg.CallbackDelegate ErrorDelegate)
        {
            // No post data is given, so this is a plain GET to the nonce endpoint.
            WWW request = new WWW(prePurchaseEndpoint);
            yield return request;

            if (!string.IsNullOrEmpty(request.error))
            {
                ErrorDelegate(new NetMsg.Response(request));
            }
            else
            {
                // A reply that parses to a dictionary with an error key is a failure, even though
                // the transport succeeded.
                Dictionary<string, object> table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
                if (table.ContainsKey("error"))
                {
                    ErrorDelegate(new NetMsg.Response(request));
                }
                else
                {
                    // A missing nonce becomes an empty string and a missing txid becomes 0 through
                    // the helpers below, instead of failing.
                    string nonce = GetString("nonce", table);
                    long txid = GetInteger("txid", table);

                    SuccessDelegate(new NonceTransactionPair(nonce, txid));
                }
            }
        }

        public void fullFillTestPurchase(PaymentTransaction paymentTransaction, Action<PaymentTransaction> success, Action<ErrorCode, PaymentTransaction, NetMsg.Response> error)
        {
            // The four purchase entry points differ only in which coroutine they start, and so in
            // which endpoint they post to. All of them share one callback signature.
            PlatformService.GetResponseHandler().StartCoroutine(QueryTestPurchase(paymentTransaction, success, error));
        }

        public void androidPurchase(PaymentTransaction paymentTransaction, Action<PaymentTransaction> success, Action<ErrorCode, PaymentTransaction, NetMsg.Response> error)
        {
            PlatformService.GetResponseHandler().StartCoroutine(QueryAndroidPurchase(paymentTransaction, success, error));
        }

        public void iosPurchase(PaymentTransaction paymentTransaction, Action<PaymentTransaction> success, Action<ErrorCode, PaymentTransaction, NetMsg.Response> error)
        {
            PlatformService.GetResponseHandler().StartCoroutine(QueryIOSPurchase(paymentTransaction, success, error));
        }

        public void facebookPurchase(PaymentTransaction paymentTransaction, Action<PaymentTransaction> success, Action<ErrorCode, PaymentTransaction, NetMsg.Response> error)
        {
            PlatformService.GetResponseHandler().StartCoroutine(QueryFacebookPurchase(paymentTransaction, success, error));
        }

        public void InitiateOfferPurchaseRequest(string listingSymbol, string offerSymbol, Action<string> successAction, Action<string, NetMsg.Response> errorAction)
        {
            // The purchase is named by symbols rather than by a PaymentTransaction. Both callbacks
            // receive offerSymbol, so the caller can tell which offer finished.
            PlatformService.GetResponseHandler().StartCoroutine(OfferPurchaseRequest(listingSymbol, offerSymbol, successAction, errorAction));
        }

        private IEnumerator QueryIOSPurchase(PaymentTransaction paymentTransaction, 
                                            Action<PaymentTransaction> SuccessDelegate, 
                                            Action<ErrorCode, PaymentTransaction, NetMsg.Response> ErrorDelegate)
        {
            WWWForm _form = new WWWForm();
            // Real data is sent only when the transaction and all three of these members are
            // present. Otherwise a single dummy field is posted, and the server's reply still
            // decides which callback runs.
            if (paymentTransaction != null && 
                paymentTransaction.Dbid != null &&
                paymentTransaction.Receipt != null &&
                paymentTransaction.NonceTxPair != null)
            {
                _form.AddField("dbid", paymentTransaction.Dbid);
                _form.AddField("receipt", paymentTransaction.Receipt);
                // The numeric transaction id is sent as its decimal string, so 1234 goes as
                // "1234".
                _form.AddField("txid", paymentTransaction.NonceTxPair.TransactionId.ToString());
                _form.AddField("nonce", paymentTransaction.NonceTxPair.Nonce);
                // lp and lc carry the price in local currency and its ISO currency symbol.
                _form.AddField("lp", paymentTransaction.PriceInLocalCurrency);
                _form.AddField("lc", paymentTransaction.IsoCurrencySymbol);
            }
            else
            {
                // Gives the form one field, so it still has post data to send.
                _form.AddField("dummy", string.Empty);
            }
            Dictionary<string, string> _postHeader = _form.headers;
            // Accept is added to the headers taken from the form, which already describe the
            // form's content.
            _postHeader.Add("Accept", acceptHeader);
            WWW request = new WWW(iosPurchaseEndpoint, _form.data, _postHeader);
            yield return request;

            if (!string.IsNullOrEmpty(request.error))
            {
                // Code 2 marks a transport failure, and code 3 below marks an error reported in
                // the reply body. Both pass the caller's transaction back together with the
                // wrapped request.
                ErrorCode returnCode = new ErrorCode(2, GameSystem.GAME_CLIENT);
                ErrorDelegate(returnCode, paymentTransaction, new NetMsg.Response(request));
            }
            else
            {
                Dictionary<string, object> table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
                if (table.ContainsKey("error"))
                {
                    ErrorCode returnCode = new ErrorCode(3, GameSystem.GAME_CLIENT);
                    ErrorDelegate(returnCode, paymentTransaction, new NetMsg.Response(request));
                }
                else
                {
                    // Success returns the same transaction the caller passed in. Nothing from the
                    // reply body is copied onto it.
                    SuccessDelegate(paymentTransaction);
                }
            }
        }
        /// <summary>
        /// Same flow as the iOS query, with the same fields, guard and error codes, but it posts to
        /// the Google endpoint.
        /// </summary>
        private IEnumerator QueryAndroidPurchase(PaymentTransaction paymentTransaction, 
                                            Action<PaymentTransaction> SuccessDelegate, 
                                            Action<ErrorCode, PaymentTransaction, NetMsg.Response> ErrorDelegate)
        {
            WWWForm _form = new WWWForm();
            if (paymentTransaction != null && 
                paymentTransaction.Dbid != null &&
                paymentTransaction.Receipt != null &&
                paymentTransaction.NonceTxPair != null)
            {
                _form.AddField("dbid", paymentTransaction.Dbid);
                _form.AddField("receipt", paymentTransaction.Receipt);
                _form.AddField("txid", paymentTransaction.NonceTxPair.TransactionId.ToString());
                _form.AddField("nonce", paymentTransaction.NonceTxPair.Nonce);
                _form.AddField("lp", paymentTransaction.PriceInLocalCurrency);
                _form.AddField("lc", paymentTransaction.IsoCurrencySymbol);
            }
            else
            {
                _form.AddField("dummy", string.Empty);
            }
            Dictionary<string, string> _postHeader = _form.headers;
            _postHeader.Add("Accept", acceptHeader);
            WWW request = new WWW(googlePurchaseEndpoint, _form.data, _postHeader);
            yield return request;

            if (!string.IsNullOrEmpty(request.error))
            {
                ErrorCode returnCode = new ErrorCode(2, GameSystem.GAME_CLIENT);
                ErrorDelegate(returnCode, paymentTransaction, new NetMsg.Response(request));
            }
            else
            {
                Dictionary<string, object> table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
                if (table.ContainsKey("error"))
                {
                    ErrorCode returnCode = new ErrorCode(3, GameSystem.GAME_CLIENT);
                    ErrorDelegate(returnCode, paymentTransaction, new NetMsg.Response(request));
                }
                else
                {
                    SuccessDelegate(paymentTransaction);
                }
            }
        }
        /// <summary>
        /// Same flow again, with the same fields, guard and error codes, posting to the Facebook
        /// endpoint.
        /// </summary>
        private IEnumerator QueryFacebookPurchase(PaymentTransaction paymentTransaction, 
                                            Action<PaymentTransaction> SuccessDelegate, 
                                            Action<ErrorCode, PaymentTransaction, NetMsg.Response> ErrorDelegate)
        {
            WWWForm _form = new WWWForm();
            if (paymentTransaction != null && 
                paymentTransaction.Dbid != null &&
                paymentTransaction.Receipt != null &&
                paymentTransaction.NonceTxPair != null)
            {
                _form.AddField("dbid", paymentTransaction.Dbid);
                _form.AddField("receipt", paymentTransaction.Receipt);
                _form.AddField("txid", paymentTransaction.NonceTxPair.TransactionId.ToString());
                _form.AddField("nonce", paymentTransaction.NonceTxPair.Nonce);
                _form.AddField("lp", paymentTransaction.PriceInLocalCurrency);
                _form.AddField("lc", paymentTransaction.IsoCurrencySymbol);
            }
            else
            {
                _form.AddField("dummy", string.Empty);
            }
            Dictionary<string, string> _postHeader = _form.headers;
            _postHeader.Add("Accept", acceptHeader);
            WWW request = new WWW(facebookPurchaseEndpoint, _form.data, _postHeader);
            yield return request;

            if (!string.IsNullOrEmpty(request.error))
            {
                ErrorCode returnCode = new ErrorCode(2, GameSystem.GAME_CLIENT);
                ErrorDelegate(returnCode, paymentTransaction, new NetMsg.Response(request));
            }
            else
            {
                Dictionary<string, object> table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
                if (table.ContainsKey("error"))
                {
                    ErrorCode returnCode = new ErrorCode(3, GameSystem.GAME_CLIENT);
                    ErrorDelegate(returnCode, paymentTransaction, new NetMsg.Response(request));
                }
                else
                {
                    SuccessDelegate(paymentTransaction);
                }
            }
        }

        /// <summary>
        /// Unlike the store queries, this checks only the transaction itself for null. Its form
        /// sends symbol instead of the receipt and local price fields.
        /// </summary>
        private IEnumerator QueryTestPurchase(PaymentTransaction paymentTransaction, 
                                                Action<PaymentTransaction> SuccessDelegate,
                                                Action<ErrorCode, PaymentTransaction, NetMsg.Response> ErrorDelegate)
        {
            WWWForm _form = new WWWForm();
            if (paymentTransaction != null)
            {
                _form.AddField("dbid", paymentTransaction.Dbid);
                _form.AddField("symbol", paymentTransaction.Symbol);
                // NonceTxPair is read without its own check, so any non-null transaction reaching
                // here must carry a pair.
                _form.AddField("txid", paymentTransaction.NonceTxPair.TransactionId.ToString());
                _form.AddField("nonce", paymentTransaction.NonceTxPair.Nonce);
            }
            else
            {
                _form.AddField("dummy", string.Empty);
            }
            Dictionary<string, string> _postHeader = _form.headers;
            _postHeader.Add("Accept", acceptHeader);
            WWW request = new WWW(testPurchaseEndpoint, _form.data, _postHeader);
            yield return request;

            if (!string.IsNullOrEmpty(request.error))
            {
                ErrorCode returnCode = new ErrorCode(2, GameSystem.GAME_CLIENT);
                ErrorDelegate(returnCode, paymentTransaction, new NetMsg.Response(request));
            }
            else
            {
                Dictionary<string, object> table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
                if (table.ContainsKey("error"))
                {
                    ErrorCode returnCode = new ErrorCode(3, GameSystem.GAME_CLIENT);
                    ErrorDelegate(returnCode, paymentTransaction, new NetMsg.Response(request));
                }
                else
                {
                    SuccessDelegate(paymentTransaction);
                }
            }
        }

        private IEnumerator OfferPurchaseRequest(string listingSymbol, string offerSymbol,
                                                Action<string> successAction,
                                                Action<string, NetMsg.Response> errorAction)
        {
            WWWForm _form = new WWWForm();

            // The player id comes from the current account, not from the caller.
            _form.AddField("dbid", Account.Instance.dbid.ToString());
            _form.AddField("listing_symbol", listingSymbol);
            _form.AddField("offer_symbol", offerSymbol);

            Dictionary<string, string> _postHeader = _form.headers;
            _postHeader.Add("Accept", acceptHeader);

            WWW request = new WWW(offerPurchaseEndpoint, _form.data, _postHeader);
            yield return request;

            if (!string.IsNullOrEmpty(request.error))
            {
                errorAction(offerSymbol, new NetMsg.Response(request));
            }
            else
            {
                Dictionary<string, object> table = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
                // Both failure paths report through errorAction with the offer symbol, so
                // transport and server errors look alike to the caller apart from the response
                // they carry.
                if (table.ContainsKey("error"))
                {
                    errorAction(offerSymbol, new NetMsg.Response(request));
                }
                else
                {
                    successAction(offerSymbol);
                }
            }
        }
        //=========================================
        // Dictionary table retrieval function
        //=========================================
        private static string GetString(string key, Dictionary<string, object> table)
        {
            // Returns the value when it is a string. A present key with a non-string value gives
            // null, and a missing key gives an empty string.
            if (table.ContainsKey(key))
                return table[key] as string;
            else
                return string.Empty;
        }

        private static long GetInteger(string key, Dictionary<string, object> table)
        {
            // Convert.ToInt64 takes the numeric types a JSON parser yields, so a long 12 or a
            // double 12.0 both give 12. A missing key gives 0.
            if (table.ContainsKey(key))
                return System.Convert.ToInt64(table[key]);
            else
                return 0;
        }

        private static Dictionary<string, object> GetTable(string key, Dictionary<string, object> table)
        {
            // A missing key gives a new empty dictionary, while a present value that is not a
            // dictionary gives null.
            if (table.ContainsKey(key))
                return table[key] as Dictionary<string, object>;
            else
                return new Dictionary<string, object>();
        }
    }
}
