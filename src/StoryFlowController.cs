/*
 * Tracks how far the player has read through the current chapter's dialogue and turns that into UI
 * decisions. Set binds a story and re-derives the read position whenever the story raises its
 * update event. OnDialogueLineRead advances the position, skips lines with no speaker or text, and
 * marks the chapter read after the last line. The conversation in play is the outro once the
 * chapter is both complete and read, and the intro otherwise. GetStoryFlowState combines these
 * checks into Hide, Read, Claim or View for the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class StoryFlowController
{
    private IStory currentStory;
    private bool shouldShowStory = false;
    /// <summary>
    /// Index into the current conversation's Lines. It can run one past the last line once reading
    /// finishes, so the readers clamp it.
    /// </summary>
    private int readIndex = 0;

    public enum State
    {
        Hide,
        Read,
        View,
        Claim
    }

    public void Set(IStory story)
    {
        if (currentStory != null)
            currentStory.OnUpdatedEvent.RemoveAllListeners();
        currentStory = story;
        currentStory.OnUpdatedEvent.AddListener(ResetLocalState);
        ResetLocalState();
    }

    private void ResetLocalState()
    {
        // When the chapter is already read, the index is placed on the last line so the
        // conversation shows as finished: 5 lines give readIndex 4.
        shouldShowStory = !currentStory.IsComplete() &&
                          !currentStory.CurrentChapter.IsRead();
        // want it to be complete if loading the story and read all the dialogue already
        readIndex = currentStory.CurrentChapter.IsRead() ? GetCurrentDialogueConversation().Lines.Count - 1 : 0;
    }

    //returns false if the story is done

    public bool OnDialogueLineRead()
    {
        if (!shouldShowStory || currentStory.CurrentChapter
                                 .IsRead())
            return false;

        readIndex++;

        var dialog = GetCurrentDialogueConversation();

        // Once the index passes the end, the chapter is marked read and the method returns false:
        // with 3 lines, readIndex 3 lands here.
        if (readIndex > dialog.Lines.Count - 1)
        {
            currentStory.CurrentChapter.MarkAsRead();
        }
        // check if we are in conditional logic
        else
        {
            var currentLine = GetCurrentDialogLine();
            if (currentLine == null)
                return false;
            // A line missing a speaker or text is skipped by recursing, which advances the index
            // again.
            if (string.IsNullOrEmpty(currentLine.Text) || string
                                                            .IsNullOrEmpty(currentLine.Speaker))
                OnDialogueLineRead();
        }

        return readIndex < dialog.Lines.Count;
    }

    public IDialogueConversation GetCurrentDialogueConversation()
    {
        IDialogueConversation dialog;
        // we are conversing about rewards so use outro
        if (currentStory.CurrentChapter.IsComplete() && currentStory.CurrentChapter
                                                                    .IsRead())
        {
            dialog = currentStory.CurrentChapter.OutroDialogueConversation;
        }
        else
        {
            dialog = currentStory.CurrentChapter.IntroDialogueConversation;
        }

        return dialog;
    }

    public IDialogueLine GetCurrentDialogLine()
    {
        var dialog = GetCurrentDialogueConversation();
        // Clamping keeps an index that has run past the end on the final line: readIndex 3 with 3
        // lines reads Lines[2].
        return dialog.Lines[Mathf.Clamp(readIndex, 0, dialog.Lines.Count - 1)];
    }

    public string GetCurrentGuideText()
    {
        return currentStory.CurrentChapter.GuideText;
    }

    public string GetCurrentTitle()
    {
        return currentStory.CurrentChapter.Title;
    }

    public PresentationDirection GetPresentationSide()
    {
        if (readIndex == 0)
            return PresentationDirection.Left;
        bool show = true;
        List<IDialogueLine> lines = GetCurrentDialogueConversation().Lines;
        if (lines.Count > 1)
        {
            string priorLine = lines[0].Speaker;
            int loopEnd = Mathf.Clamp(readIndex, 0, lines.Count - 1);
            for (int i = 1; i <= loopEnd; i++)
            {
                var currLine = lines[i].Speaker;
                if (currLine != priorLine)
                {
                    show = !show;
                }
                priorLine = currLine;
            }
        }

        return show ? PresentationDirection.Left : PresentationDirection.Right;
    }

    public bool HasNarrativeToRead()
    {
        if (currentStory.CurrentChapter.IsRead())
            return false;
        List<IDialogueLine> lines = GetCurrentDialogueConversation().Lines;
        // Calls OnDialogueLineRead to step past blank lines, so this check moves readIndex as a
        // side effect.
        while (readIndex <= lines.Count - 1 && (string.IsNullOrEmpty(lines[readIndex].Speaker) ||
                                                string.IsNullOrEmpty(lines[readIndex].Text)))
        {
            OnDialogueLineRead();
        }

        return readIndex <= lines.Count - 1;
    }

    public bool IsLastLineToRead()
    {
        IDialogueConversation currentConvo = GetCurrentDialogueConversation();
        if (currentConvo == null)
        {
            return false;
        }
        return readIndex == currentConvo.Lines.Count - 1;
    }

    public bool IsStoryComplete()
    {
        return currentStory.IsComplete();
    }

    public bool IsChapterComplete()  
    {
        return currentStory.CurrentChapter.IsComplete();
    }

    public bool IsClaimable()
    {
        return !currentStory.IsComplete() && currentStory.CurrentChapter.IsComplete() &&
               currentStory.CurrentChapter.IsRead();
    }

    /// <summary>
    /// The order sets precedence: a complete story hides, unread narrative comes before claiming,
    /// and View is the fallback when there is nothing to read or claim. The HasNarrativeToRead call
    /// here may advance readIndex.
    /// </summary>
    public State GetStoryFlowState()
    {
        var storyComplete = currentStory.IsComplete();
        if (storyComplete)
        {
            return State.Hide;
        }

        if (HasNarrativeToRead())
        {
            return State.Read;
        }

        if (IsClaimable())
        {
            return State.Claim;
        }

        return State.View;
    }

    public bool IsNewOrDifferentSpeaker()
    {
        if (readIndex == 0)
            return true;
        var priorDialog = GetPriorDialogLine();
        var readDialog = GetCurrentDialogLine();

        return readDialog.Speaker != priorDialog.Speaker;
    }

    private IDialogueLine GetPriorDialogLine()
    {
        var dialog = GetCurrentDialogueConversation();
        // Returns the shared NullDialogLine instead of indexing before the start of the list.
        if (readIndex == 0 || dialog.Lines.Count <= 1)
            return DialogueLine.NullDialogLine;
        return dialog.Lines[Mathf.Clamp(readIndex, 0, dialog.Lines.Count - 1) - 1];
    }
}
