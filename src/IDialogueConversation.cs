/*
 * Exposes a conversation as an ordered list of dialogue lines.
 */
using System.Collections.Generic;

public interface IDialogueConversation
{
	List<IDialogueLine> Lines { get; }
}
