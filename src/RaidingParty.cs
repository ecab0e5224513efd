/*
 * Extends the public raiding-party data with the owner's party type and loadout, and keeps a
 * status refresh scheduled. Each Serialize reads the base fields and then this class's own,
 * schedules a callback for shortly after the current state ends, and raises Changed. AfterDelete
 * cancels that callback under the same job key and raises Deleted.
 */
using System;
using static JsonSerializable;
using TalreRia;
using ServerData.Map.RaidingParties;

public class RaidingParty : RaidingPartyPublic, IDeletable
{
	public event Action Changed;

	public RaidingPartyType type;
	public Loadout loadout;

	/// <summary>
	/// Inactive or complete parties count as available; the three active states do not.
	/// </summary>
	public bool Available { get { return status == Status.inactive || status == Status.complete; } }

	public void AfterDelete()
	{
		if (id != 0)
		{
			string jobKey = "raiding_party_callback_" + id;
			// Checks exists so that deleting does not create the notification manager just to
			// cancel a job.
			if(SingletonMonoBehaviour<NotificationManager, CreateOnRequest>.exists)
			{
				NotificationManager notificationManager = SingletonMonoBehaviour<NotificationManager, CreateOnRequest>.instance;
				notificationManager.CancelInGameNotification(jobKey);
			}
		}

		if(Deleted != null)
		{
			Deleted();
		}
	}

	public event Action Deleted;

	public override void Serialize(IStreamSerializer s)
	{
		base.Serialize(s);
		s.SerializeEnum<RaidingPartyType>("type", ref type);
		s.Serialize<Loadout>("loadout", ref loadout);

		SetupTimer();

		if (Changed != null)
		{
			Changed();
		}
	}

	private void SetupTimer()
	{
		if (status != Status.inactive)
		{
			string jobKey = "raiding_party_callback_" + id;
			// One second is added past the state's end; e.g. an end 30 seconds away gives a
			// 31-second delay.
			float delay = NextRelevantTime().SecondsFromNow + 1;
			if (delay > 0)
			{
				TimeSpan ts = TimeSpan.FromSeconds(delay);
				NotificationManager notificationManager = SingletonMonoBehaviour<NotificationManager, CreateOnRequest>.instance;
				// The job key matches the one AfterDelete cancels.
				notificationManager.ScheduleInGameNotification(jobKey, string.Empty, ts, delegate{					
					NetMsg.CallbackDelegate error = ErrorPanel.DoStandardError;
					RequestStatus(null, error);
				});
			}
		}
	}

	public void RequestStatus(NetMsg.CallbackDelegate success = null, NetMsg.CallbackDelegate error = null)
    {
		NetMsg.CallbackDelegate e = ErrorPanel.DoStandardError;
		RaidingPartyMessages.RequestStatus(this.id, this.loadout, null, e);
	}
}
