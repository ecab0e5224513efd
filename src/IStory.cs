/*
 * Describes a story by id, symbol and title, its current chapter and completion state, with an
 * event for updates.
 */
using ServerData.Buildings;
using UnityEngine.Events;

public interface IStory
{
	int Id { get; }
	string Symbol { get; }
	string Title {  get; }
    bool IsComplete();
	bool IsClaimable();
	IChapter CurrentChapter { get; }

	UnityEvent OnUpdatedEvent { get; set; }
}
