/*
 * Holds a purchase receipt delivered as a mailbox report, with the reward items and a transaction
 * id, a localized header and its own prefab key.
 */
using UnityEngine;

public class OfferReceiptReport : BaseReport
{
	public ServerData.Reward[] spoils;
	public string transactionId = string.Empty;
	
	public override void Serialize (JsonSerializable.IStreamSerializer s)
	{
		base.Serialize (s);
		// The rewards are stored under the JSON key "items", while the field is named spoils.
		s.SerializeArray<ServerData.Reward>("items", ref spoils);
		// transactionId starts as an empty string and is only replaced if the data holds "xn_id".
		s.Serialize ("xn_id", ref transactionId);
	}

	public override string ToString ()
	{
		return "Receipt";
	}

	public override string HeaderText
	{
		get
		{
			return LanguageManager.Get("OfferReceiptHeader");
		}
	}

	public override Mailbox.PrefabKey PrefabKey
	{
		get { return Mailbox.PrefabKey.OfferReceiptReport; }
	}
}
