using System;
using System.Collections.Generic;
using UnityEngine;
using static JsonSerializable;

namespace TalreRia
{
	/// <summary>
	/// An instance of this class should be present in any scene involving payment processing.
	/// This class will serve to manage the queing/backup/restore, of incomplete payment transactions.
	/// </summary>
	public class PaymentManager : SingletonMonoBehaviour<PaymentManager, CreateOnRequest>
	{
		public event Action<PaymentTransaction> OnPaymentComplete;
		public event Action<ErrorCode, PaymentTransaction> OnPaymentFailed;

		private InAppPurchaseService service;
		private bool transactionInProgress = false;
		private readonly Queue<PaymentTransaction> pendingTransactions = new Queue<PaymentTransaction>();

		/// <summary>
		/// Changing this key orphans transactions saved by earlier sessions under the old key.
		/// </summary>
		private string unsolvedStorageKey = "unsolved_transactions";


		private void Start()
		{
			service = new InAppPurchaseService (Config.GetString ("server"));

			// Runs after the service exists so restored transactions can be processed by the next
			// Update.
			RestoreUnsolvedTransactions();
		}

		private void Update()
		{
			// See if we can fufill the next transaction
			if(pendingTransactions.Count > 0 && !transactionInProgress)
			{
				// Only one transaction is in flight at a time; the flag is cleared only by
				// PaymentCompleted or PaymentFailed.
				ProcessNextTransaction();
			}
		}

		/// <summary>
		/// Adds a transaction to the transaction queue to be processed by this manager.
		/// Nonce and Transaction Id are required in the paymentTransaction object.  If Nonce is present it means a prior failed attempt had already gotten the Nonce.  If Nonce is null but Transaction ID is present it means previous attempt failed to get the Nonce.  If both Nonce and TransactionId is empty it is a deferred transaction waiting for prior transactions to succeed.
		/// </summary>
		public PaymentTransaction Add(PaymentTransaction paymentTransaction)
		{
			// Persisted immediately so a crash before processing still leaves the transaction
			// saved for the next launch.
			pendingTransactions.Enqueue (paymentTransaction);
			BackupUnsolvedTransactions();
			return paymentTransaction;
		}

		/// <summary>
		/// 1.) Requests a nonce server side that we will use to create the popup display, then return the fulfilled payment transaction
		/// This method is called periodically until all pending transactions are processed
		/// One transaction will at a time
		/// </summary>
		private void ProcessNextTransaction()
		{
			transactionInProgress = true;
			// Peek, not Dequeue: the transaction stays queued and backed up until it completes or
			// fails.
			PaymentTransaction currentTransaction = pendingTransactions.Peek ();

			// If we already have the nonce just FulfillTransaction
			if(currentTransaction.NonceTxPair != null)
			{
				FulfillTransaction(currentTransaction);
			}
			else
			{
				// Get the nonce for the transaction
				service.GetNonceTransactionPair(delegate(NonceTransactionPair nonceTxPair) {
					// Storing the pair on the transaction means a later retry skips the nonce
					// request.
					currentTransaction.NonceTxPair = nonceTxPair;
					FulfillTransaction(currentTransaction);
				},
				delegate(NetMsg.Response error) {
					ErrorCode errorCode = new ErrorCode(1, GameSystem.GAME_CLIENT);
					UnityEngine.Debug.LogError("[PaymentManager] ProcessNextTransaction: Error getting Nonce/Tx Pair!");
					PaymentFailed(errorCode, currentTransaction, error);
				});
			}
		}

		/// <summary>
		/// 2.) Based on the platform, buy the item
		/// </summary>
		/// <param name="paymentTransaction"></param>
		private void FulfillTransaction(PaymentTransaction paymentTransaction)
		{
			// With a null transaction or nonce nothing is called back, so transactionInProgress
			// stays true and the queue stops.
			if (paymentTransaction != null && paymentTransaction.NonceTxPair != null) {
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					service.iosPurchase(paymentTransaction, PaymentCompleted, PaymentFailed);
				} else if (Application.platform == RuntimePlatform.Android) {
					service.androidPurchase (paymentTransaction, PaymentCompleted, PaymentFailed);
				} else {
					Debug.LogWarning ("[PaymentManager] Fulfill Transaction: Unsupported Platform");
					// Purchases run only on iPhone and Android; elsewhere each transaction fails
					// with code 4 and is dropped.
					ErrorCode errorCode = new ErrorCode (4, GameSystem.GAME_CLIENT);
					PaymentFailed (errorCode, paymentTransaction, null);
				}
			}
		}

		private void PaymentCompleted(PaymentTransaction paymentTransaction)
		{
			// Assumes the completed transaction is still the queue head, because only the head is
			// ever processed.
			pendingTransactions.Dequeue ();
			transactionInProgress = false;
			// Saves the shortened queue before notifying listeners, so the finished transaction is
			// not restored later.
			BackupUnsolvedTransactions();

			if(OnPaymentComplete != null)
			{
				OnPaymentComplete(paymentTransaction);
			}
		}

		private void PaymentFailed(ErrorCode errorCode, PaymentTransaction paymentTransaction, NetMsg.Response errorResponse)
		{
			// A failure also removes the transaction, so failed purchases are not retried
			// automatically.
			pendingTransactions.Dequeue ();
			transactionInProgress = false;
			BackupUnsolvedTransactions();

			if(OnPaymentFailed != null)
			{
				OnPaymentFailed(errorCode, paymentTransaction);
			}
		}

		/// <summary>
		/// This will add transactions that may have been unresolved in a prior session.
		/// These IAPTransactions will only succeed if we are restoring on the same platform they were intiated on.
		/// </summary>
		private void RestoreUnsolvedTransactions() {
			try {
				// recreate any transactions from the user defaults object.
				
				string encodedTransactions = PlayerPrefs.GetString(unsolvedStorageKey);
				// An empty or missing value means nothing to restore.
				if(!string.IsNullOrEmpty(encodedTransactions))
				{
					string decodedTransactions = TalreRia.WebRequestUtil.FromBase64(encodedTransactions);
					if(string.IsNullOrEmpty(decodedTransactions) == false)
					{
						Dictionary<string, object> dictionary = MiniJSON.Json.Deserialize(decodedTransactions) as Dictionary<string, object>;
						if(dictionary != null)
						{
							PaymentTransactionList transactionList = new PaymentTransactionList();
							JsonSerializable.Deserialize(transactionList, dictionary, JsonSerializable.ListMode.kReplace);
							if(transactionList.PaymentTransactions != null)
							{
								for(int i = 0; i < transactionList.PaymentTransactions.Count; i++)
								{
									// Goes through Add, which rewrites the stored backup after
									// each restored transaction.
									Add(transactionList.PaymentTransactions[i]);
								}
							}
						}
					}
				}
			} catch (Exception exception) {
				// Corrupt saved data is logged and skipped, so startup continues with an empty
				// queue.
				Debug.LogException (exception);
			}
		}

		/// <summary>
		/// This helps us to restore processing of our transactions on restart of the app when they were unable to complete for any reason.
		/// </summary>
		private void BackupUnsolvedTransactions() {
			try {
				// Clear any transactions being stored and save away our current transactions.
				PaymentTransactionList transactionList = new PaymentTransactionList (pendingTransactions.ToArray());
				Dictionary<string, object> dictionary = JsonSerializable.Serialize(transactionList);
				string jsonString = MiniJSON.Json.Serialize(dictionary);
				// Stored as Base64 JSON; RestoreUnsolvedTransactions reverses these steps in
				// opposite order.
				string encodedString = TalreRia.WebRequestUtil.ToBase64(TalreRia.WebRequestUtil.GetBytes(jsonString));
				PlayerPrefs.SetString (unsolvedStorageKey, encodedString);
				PlayerPrefs.Save ();
			} catch (Exception) {
			}
		}
	}

	public class PaymentTransactionList : JsonSerializable.ISerializable
	{
		private List<PaymentTransaction> _paymentTransactions;

		public PaymentTransactionList()
		{
			_paymentTransactions = new List<PaymentTransaction> ();
		}

		public PaymentTransactionList(List<PaymentTransaction> paymentTransactions)
		{
			// Keeps the caller's list rather than copying it, so later changes to that list show
			// here.
			_paymentTransactions = paymentTransactions;
		}

		public PaymentTransactionList(PaymentTransaction[] paymentTransactions)
		{
			_paymentTransactions = new List<PaymentTransaction> ();
			// Copies into a new list, so the array may be reused by the caller.
			for(int i = 0; i < paymentTransactions.Length; i++)
			{
				_paymentTransactions.Add(paymentTransactions[i]);
			}
		}

		public List<PaymentTransaction> PaymentTransactions
		{
			get { return _paymentTransactions; }
		}

		public void Serialize (JsonSerializable.IStreamSerializer s)
		{
			s.SerializeList("paymentTransactions", ref _paymentTransactions);
		}
	}
}
