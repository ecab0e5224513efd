using System.Collections.Generic;
using ServerData;

/// <summary>
/// A story chapter: text, rewards, requirements, and optional intro and outro dialogue.
/// </summary>
public interface IChapter
{
	string Symbol { get; }
	string Title { get; }
	string GuideText { get; }
	List<Reward> Rewards { get; }
	List<IChapterRequirement> Requirements { get; }
	IDialogueConversation IntroDialogueConversation { get; }
	IDialogueConversation OutroDialogueConversation { get; }

	bool HasIncompleteReqForGoto();
	bool IsComplete();

	/// <summary>
	/// Used for Current Chapters so the player gets celebrated again after logging in.
	/// </summary> 
	bool IsRead();
	void MarkAsRead();

	string GetRequirementsDescription();
	float GetCompletionPercentage();

	/// <summary>
	/// Returns an action that navigates toward the next unmet requirement.
	/// </summary>
	UnityEngine.Events.UnityAction GetNextIncompleteReqGoto();
}

public interface IChapterRequirement
{
	bool IsRequirementMet();
	float GetRequirementCompletionPercentage();
}
