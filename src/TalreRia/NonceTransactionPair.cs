namespace TalreRia
{
	/// <summary>
	/// The nonce and transaction id the server issues before a purchase is fulfilled.
	/// </summary>
	public class NonceTransactionPair : JsonSerializable.ISerializable
	{
		private string _nonce;
		private long _transactionId;

		NonceTransactionPair() { }

		public NonceTransactionPair(string nonce, long transactionId)
		{
			_nonce = nonce;
			_transactionId = transactionId;
		}

		public string Nonce { get { return _nonce; } }
		public long TransactionId { get { return _transactionId; } }

		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.Serialize("nonce", ref _nonce);
			s.Serialize("txid", ref _transactionId);
		}
	}
}
