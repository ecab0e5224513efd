
/// <summary>
/// One line of dialogue with a speaker name, text and CharacterArt, read by Serialize and exposed
/// through IDialogueLine. SpeakerImageRef returns the art's portrait, and GetOffsetSpeakerImageRef
/// asks the art for the left or right offset full-body image. Both therefore need art to be
/// non-null. NullDialogLine is a shared preset line whose full-body portrait only has its image
/// path set. Because that portrait never goes through Serialize, its derived ImageRef fields stay
/// null.
/// </summary>
public class DialogueLine : JsonSerializable.ISerializable, IDialogueLine
{
    
    // Public
    public string speaker;
    public CharacterArt art;
    public string text;


    // Public
    public DialogueLine()
    {
    }


    # region JsonSerializable.ISerializable implementation
    public virtual void Serialize (JsonSerializable.IStreamSerializer s)
    {
        s.Serialize ("speaker", ref speaker);
        s.Serialize ("art", ref art);
        s.Serialize ("text", ref text);
    }
    # endregion JsonSerializable.ISerializable implementation



    public static readonly DialogueLine NullDialogLine = new DialogueLine()
    {
        speaker = "Shadow", 
        art = new CharacterArt()
        {
            portrait = new ImageRef() {
                file = "/council/shadow_icon"
            },
            fullBodyPortrait =  new FullBodyPortrait() {
                image = "/council/shadow_fullbody"
            }
        }, 
        text = "Missing a dialog line...."
    };

    #region IDialogueLine overrides
    public string Speaker { get { return speaker; } }    
    public string Text { get { return text; } }
    public ImageRef SpeakerImageRef { get { return art.portrait; } }
    public ImageRef GetOffsetSpeakerImageRef (PresentationDirection dir) { return art.GetOffsetFullBodyPortrait(dir); }
    #endregion IDialogueLine overrides


}
