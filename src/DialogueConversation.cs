/*
 * Holds a dialogue read from a serialized lines list and exposes it as IDialogueLine entries.
 * Serialize copies each DialogueLine into dialogueLines, which Lines returns, so the view only
 * refreshes when Serialize runs.
 */
using System.Collections.Generic;



public class DialogueConversation : JsonSerializable.ISerializable, IDialogueConversation
{
    
    // Public
    public List<DialogueLine> lines;

    /// <summary>
    /// Kept as a separate list because a List&lt;DialogueLine&gt; cannot be returned as a
    /// List&lt;IDialogueLine&gt;.
    /// </summary>
    List<IDialogueLine> dialogueLines = new List<IDialogueLine>();

    // Public
    public DialogueConversation()
    {
    }

    # region JsonSerializable.ISerializable implementation
    public virtual void Serialize (JsonSerializable.IStreamSerializer s)
    {
        s.SerializeList ("lines", ref lines);
        // When no list was read, the earlier dialogueLines contents are kept.
        if (lines == null)
            return;

        dialogueLines.Clear ();
        for (int i = 0; i < lines.Count; ++i) {
            dialogueLines.Add (lines [i]);
        }

    }
    # endregion JsonSerializable.ISerializable implementation

    /// <summary>
    /// Never serialized, so its Lines view stays empty.
    /// </summary>
    public static readonly DialogueConversation NullObject = new DialogueConversation ()
    {
                lines = new List<DialogueLine>()
    };
    
    #region IDialogueConversation overrides
    public List<IDialogueLine> Lines { get { return dialogueLines; } }    
    #endregion IDialogueConversation overrides

}
