/*
 * Holds one server-sent objective, read and written through a keyed Serialize, and exposes it to
 * UI code as an IChapter. Serialize resets two lazily filled caches, the requirement description
 * and the completion percentage, and refills the chapterRequirements view when requirements are
 * present, so the getters recompute after each update. Completion, claimability and goto lookups
 * walk requirements through ObjectiveRequirement. The read flag is cleared whenever a different id
 * arrives, and set by MarkAsRead or by IsRead when the intro dialogue is empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static JsonSerializable;
using UnityEngine;
using UnityEngine.Events;
using Core.Utility;

public class Objective : ISerializable, ISerializeIdentifiable, IChapter
{
	public int id = -1;
	public int descID;
	public string symbol;
	public string title;
	public string guideText;
	public int priority;
	public List<ServerData.Reward> rewards;
	public DialogueConversation startDialogue;
	public DialogueConversation endDialogue;
	public bool firstInChain;

	/// <summary>
	/// Reset to false by Serialize when the id changes; set by MarkAsRead or IsRead.
	/// </summary>
	private bool isRead;

	public List<ObjectiveRequirement> requirements = new List<ObjectiveRequirement>();
	/// <summary>
	/// The same objects as requirements, held as IChapterRequirement for the Requirements property;
	/// refilled by Serialize.
	/// </summary>
	public List<IChapterRequirement> chapterRequirements = new List<IChapterRequirement>();
	private string requirementsDescription = string.Empty;
	/// <summary>
	/// -1 means not yet computed; Serialize sets it back to -1.
	/// </summary>
	private float completionPercentage;
	public Dictionary<string, string> metadata;

	/// <summary>
	/// Returned by ObjectiveChain.CurrentChapter when the chain has no active objective; its empty
	/// requirement list makes IsComplete false, and its empty intro dialogue makes IsRead true.
	/// </summary>
	public static readonly Objective NullObject = new Objective()
	{
		symbol = "fake_objective",
		rewards = new List<ServerData.Reward>(),
		isRead = true,
        requirements = new List<ObjectiveRequirement>(),
		startDialogue = new DialogueConversation()
        {
            lines = new List<DialogueLine>()
        },
        endDialogue = new DialogueConversation()
        {
            lines = new List<DialogueLine>()
        },
    };

	public long SerializationID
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

	public string GuideText
	{
		get { return guideText; }
	}

	public List<ServerData.Reward> Rewards
	{
		get { return rewards; }
	}

	public List<IChapterRequirement> Requirements
	{
		get { return chapterRequirements; }
	}

	public IDialogueConversation IntroDialogueConversation
	{
		get { return startDialogue; }
	}

	public IDialogueConversation OutroDialogueConversation
	{
		get { return endDialogue; }
	}

	public virtual void Serialize (IStreamSerializer s)
	{
		// Captured before deserialization so that a changed id can be detected below.
		int newId = id;
		s.Serialize ("id", ref id);
		s.Serialize ("symbol", ref symbol);
		s.Serialize ("title", ref title);
		s.Serialize ("guide_text", ref guideText);
		s.Serialize ("desc_id", ref descID);
		s.Serialize ("priority", ref priority);
		s.SerializeList<List<ServerData.Reward>> ("rewards", ref rewards);
		s.SerializeList<List<ObjectiveRequirement>> ("requirements", ref requirements);
		s.Serialize ("first_in_chain", ref firstInChain);
		s.Serialize<DialogueConversation> ("start_dialogue", ref startDialogue);
		s.Serialize<DialogueConversation> ("end_dialogue", ref endDialogue);
		s.SerializeDictionary<string> ("metadata", ref metadata);

		// A new id means a different objective, so it starts unread again.
		if (id != newId)
		{
			isRead = false;
		}

		// Clears the caches so GetRequirementsDescription and GetCompletionPercentage rebuild from
		// the new data.
		requirementsDescription = string.Empty;
		completionPercentage = -1;

		if (requirements == null || requirements.Count == 0)
		{
			return;
		}
		chapterRequirements.Clear();
		for (var i = 0; i < requirements.Count; i++)
		{
			chapterRequirements.Add(requirements[i]);
		}
	}

	public bool IsRead()
	{
		// No intro lines, or a single line with empty text, leaves nothing to read, so the
		// objective is treated as read.
		if (startDialogue.lines.Count == 0 || (startDialogue.lines.Count == 1 && startDialogue.lines[0].text.Length == 0))
		{
			isRead = true;
		}
		return isRead;
	}

	public void MarkAsRead()
	{
		isRead = true;
		// Raised so the HUD footer refreshes after the read state changes.
		Core.Utility.GameEvents.GameEventManager.Raise(ForceHudFooterUpdateEvent.Constant);
	}

	public string GetMetaData(string key)
	{
		// Uses the dictionary indexer, so a missing key throws KeyNotFoundException.
		return metadata[key];
	}

	public string GetRequirementsDescription()
	{
		// Built once and cached; an empty result, as with no requirements, is simply rebuilt on
		// the next call.
		if (requirementsDescription.Length == 0 && requirements != null)
		{
			for (var i = 0; i < requirements.Count; i++)
			{
				strBuilder.AppendLine(requirements[i].ToString());
			}
			requirementsDescription = strBuilder.ToString();
			// Empties the shared builder for the next call.
			strBuilder.Remove(0, strBuilder.Length);
		}

		return requirementsDescription;
	}

	public float GetCompletionPercentage()
	{
		// No requirements gives 0 rather than dividing by a zero count.
		if (!DoesHaveRequirements())
		{
			return 0.0f;
		}
		if (completionPercentage >= 0)
		{
			return completionPercentage;
		}
		// Average of the per-requirement ratios; e.g. requirements at 1/2 and 3/3 give (0.5 + 1.0)
		// / 2 = 0.75. The result is cached until the next Serialize, so requirement values changed
		// any other way are not reflected.
		completionPercentage = 0.0f;
		for (var i = 0; i < requirements.Count; i++)
		{
			completionPercentage += requirements[i].GetRequirementCompletionPercentage();
		}
		completionPercentage /= requirements.Count;
		return completionPercentage;
	}

	public bool IsComplete()
	{
		// An objective with no requirements never counts as complete.
		if (!DoesHaveRequirements())
		{
			return false;
		}
		for (var i = 0; i < requirements.Count; i++)
		{
			if (!requirements[i].IsRequirementMet())
			{
				return false;
			}
		}

		return true;
	}

	public bool IsClaimable()
	{
		// Claimable only when every requirement is met and the intro has been read.
		return IsComplete() && IsRead();
	}

	public bool HasIncompleteReqForGoto()
	{
		if (!DoesHaveRequirements())
		{
			return false;
		}

		foreach (ObjectiveRequirement req in requirements)
		{
			if (!req.IsRequirementMet() && req.goToParams.SupportsGoTo())
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Call HasIncompleteReqForGoto first: it applies the same test, and this method throws when
	/// requirements exist but none is both unmet and goto-capable.
	/// </summary>
	public UnityAction GetNextIncompleteReqGoto()
	{
		if (!DoesHaveRequirements())
		{
			// With no requirements a no-op action is returned instead of throwing.
			return DoNothing;
		}

		foreach (ObjectiveRequirement req in requirements)
		{
			if (!req.IsRequirementMet() && req.goToParams.SupportsGoTo())
			{
				return req.goToParams.GetGotoAction();
			}
		}

		throw new Exception("Could not find an incomplete action that has an available GotoAction");
	}

	private void DoNothing(){}

	private bool DoesHaveRequirements()
	{
		return requirements != null && requirements.Count > 0;
	}

    /// <summary>
    /// Shared by GetRequirementsDescription and emptied after each use.
    /// </summary>
    private StringBuilder strBuilder = new StringBuilder();
}
