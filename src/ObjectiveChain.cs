/*
 * Holds a server-sent chain of objectives whose only loaded step is activeObjective, exposed as an
 * IStory. Serialize fills the fields and then notifies listeners: the static created hook on the
 * first fill, the static updated hook on later ones, and after either of them the per-instance
 * OnUpdatedEvent.
 */
using static JsonSerializable;
using UnityEngine.Events;
using System;

public class ObjectiveChain : ISerializable, ISerializeIdentifiable, IStory
{
	public enum Status
	{
		active,
		completed
	}

	public int id;
	public int descID;
	public string symbol;
	public string title;
	public Status status;

	public Objective activeObjective;

	public static Action<ObjectiveChain> OnObjectiveChainCreated;

	public static Action<ObjectiveChain> OnObjectiveChainUpdated;

	public ObjectiveChain()
	{
		OnUpdatedEvent = new UnityEvent();
	}

	public long SerializationID
	{
		get { return id; }
	}

	public int Id
	{
		get { return id; }
	}

	public string Symbol
	{
		get { return symbol; }
	}

	public string Title
	{
		get { return title; }
	}

	public IChapter CurrentChapter
	{
		// Falls back to Objective.NullObject so callers never receive null.
		get { return activeObjective != null ? activeObjective : Objective.NullObject; }
	}

	public bool IsComplete()
	{
		// A chain with no active objective counts as finished, whatever its status.
		return status == Status.completed || activeObjective == null;
	}

	public bool IsClaimable()
	{
		return !IsComplete() && CurrentChapter.IsComplete() && CurrentChapter.IsRead();
	}

	public UnityEvent OnUpdatedEvent { get; set; }
	public virtual void Serialize(IStreamSerializer s)
	{
		// Decided before reading, since an id of 0 means this instance has not been filled yet.
		bool isCreation = (id == 0);
		s.Serialize("id", ref id);
		s.Serialize("desc_id", ref descID);
		s.Serialize("symbol", ref symbol);
		s.Serialize("title", ref title);
		s.SerializeEnum<Status>("status", ref status);
		s.Serialize<Objective>("active_objective", ref activeObjective);


		// On creation only OnObjectiveChainCreated fires; OnObjectiveChainUpdated is not invoked
		// that time.
		if (isCreation && OnObjectiveChainCreated != null)
		{
			OnObjectiveChainCreated.Invoke(this);
		}
		else if (OnObjectiveChainUpdated != null)
		{
			OnObjectiveChainUpdated.Invoke(this);
		}

		// Fires on every Serialize, after whichever static hook applied.
		OnUpdatedEvent.Invoke();
	}

	public void ClaimRewardForActiveObjective(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		// Sends the chain id, not the objective id.
		ObjectiveMessages.ClaimRewardForObjective(id, success, error);
	}
}
