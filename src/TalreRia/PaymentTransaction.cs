namespace TalreRia
{
	/// <summary>
	/// A store purchase on its way to the server: who bought which product, the store's receipt and
	/// local price, and the nonce/transaction pair once the server has issued one. Serializable so
	/// PaymentManager can keep unfinished transactions across restarts.
	/// </summary>
	public class PaymentTransaction : JsonSerializable.ISerializable
	{
		private string _dbid;
		private string _symbol;
		private string _receipt;
		private string _priceInLocalCurrency;
		private string _isoCurrencySymbol;
		private NonceTransactionPair _nonceTxPair;

		PaymentTransaction() { }

		public PaymentTransaction(string dbid, string symbol, string receipt, string priceInLocalCurrency, string isoCurrencySymbol, NonceTransactionPair nonceTxPair)
		{
			_dbid = dbid;
			_symbol = symbol;
			_receipt = receipt;
			_priceInLocalCurrency = priceInLocalCurrency;
			_isoCurrencySymbol = isoCurrencySymbol;
			_nonceTxPair = nonceTxPair;
		}

		public string Dbid { get { return _dbid; } }
		public string Symbol { get { return _symbol; } }
		public string Receipt { get { return _receipt; } }
		public string PriceInLocalCurrency { get { return _priceInLocalCurrency; } }
		public string IsoCurrencySymbol { get { return _isoCurrencySymbol; } }

		/// <summary>
		/// Null until the server has issued the pair for this transaction.
		/// </summary>
		public NonceTransactionPair NonceTxPair
		{
			get { return _nonceTxPair; }
			set { _nonceTxPair = value; }
		}

		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.Serialize("dbid", ref _dbid);
			s.Serialize("symbol", ref _symbol);
			s.Serialize("receipt", ref _receipt);
			s.Serialize("lp", ref _priceInLocalCurrency);
			s.Serialize("lc", ref _isoCurrencySymbol);
			s.Serialize("nonce_tx", ref _nonceTxPair);
		}
	}
}
