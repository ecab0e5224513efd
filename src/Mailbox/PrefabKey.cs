/*
 * Seven keys for mailbox prefabs, from simple text to offer receipt reports.
 */
using UnityEngine;

namespace Mailbox
{
	public enum PrefabKey
	{
		SimpleText,
		BattleReport,
		ResourceReport,
		ScoutingReport,
		MissionReport,
		ObituaryReport,
		OfferReceiptReport,
	}
}
