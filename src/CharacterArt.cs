/*
 * Holds a character's portrait and full-body portrait art, filled by Serialize. Also hands out the
 * left or right offset version of the full-body image.
 */
using System;


public class CharacterArt : JsonSerializable.ISerializable
{
    // Public
    public ImageRef portrait;
    public FullBodyPortrait fullBodyPortrait;

    // Public
    public CharacterArt()
    {
    }

    # region JsonSerializable.ISerializable implementation
    public void Serialize (JsonSerializable.IStreamSerializer s)
    {
        s.Serialize ("portrait", ref portrait);
        s.Serialize ("full_body_portrait", ref fullBodyPortrait);
    }
    # endregion JsonSerializable.ISerializable implementation

    /// <summary>
    /// Left and Right map to the matching offset ImageRef that FullBodyPortrait.Serialize builds.
    /// Any other direction throws ArgumentOutOfRangeException.
    /// </summary>
    public ImageRef GetOffsetFullBodyPortrait(PresentationDirection direction)
    {
        switch(direction)
        {
                case PresentationDirection.Left:
            return fullBodyPortrait.leftOffsetImageRef;
                case PresentationDirection.Right:
            return fullBodyPortrait.rightOffsetImageRef;
            default:
        throw new System.ArgumentOutOfRangeException ();
        }
    }


}
