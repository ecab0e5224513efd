/*
 * Reads a full-body image path plus left and right offsets, then builds three ImageRefs from them.
 * The plain imageRef uses the path alone. The left and right refs each copy x and y from their
 * matching offset. These refs only exist after Serialize has run.
 */
using static JsonSerializable;


public class FullBodyPortrait : JsonSerializable.ISerializable
{

    // Public
    public string image;
    public ImageRefOffset leftOffset;
    public ImageRefOffset rightOffset;

    public ImageRef imageRef;
    public ImageRef leftOffsetImageRef;
    public ImageRef rightOffsetImageRef;


    // Public
    public FullBodyPortrait ()
    {
    }

    # region JsonSerializable.ISerializable implementation
    public void Serialize (JsonSerializable.IStreamSerializer s)
    {
        s.Serialize ("image", ref image);
        s.Serialize ("left_offset", ref leftOffset);
        s.Serialize ("right_offset", ref rightOffset);

        imageRef = new ImageRef(image);
        leftOffsetImageRef = new ImageRef(image);
        leftOffsetImageRef.xOffset = leftOffset.xOffset;
        leftOffsetImageRef.yOffset = leftOffset.yOffset;
        rightOffsetImageRef = new ImageRef(image);
        rightOffsetImageRef.xOffset = rightOffset.xOffset;
        rightOffsetImageRef.yOffset = rightOffset.yOffset;
    }
    # endregion JsonSerializable.ISerializable implementation





}
