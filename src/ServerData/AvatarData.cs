/*
 * Pairs an avatar index with its image reference. AvatarUtility builds that reference from
 * avatar_atlas_ plus the index and the fixed ui_avatar_atlas_info string.
 */
namespace ServerData
{
    public class AvatarData
    {
        public int avatarIndex;
        public ImageRef avatarImageRef;

        public AvatarData(int anIndex)
        {
            avatarIndex = anIndex;
            avatarImageRef = AvatarUtility.ImageRef(avatarIndex);
        }
    }

    public static class AvatarUtility
    {
        public static ImageRef ImageRef(int index)
        {
            return new ImageRef("avatar_atlas_" + index, "ui_avatar_atlas_info");
        }
    }
}
