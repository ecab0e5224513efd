/*
 * Holds a reference to an image file, with optional sprite atlas info and offsets, and serializes
 * it through IStreamSerializer under the "file" and "atlas_info" names.
 */
using static JsonSerializable;
using UnityEngine;

/// <summary>
/// Reference to a serializable image from a json file
/// </summary>
public class ImageRef : ISerializable {
    /// <summary>
    /// Two references are equivalent when they are the same object (or both null), or both non-null
    /// with equal file and atlas strings; offsets are ignored.
    /// </summary>
    public static bool Equivalent(ImageRef a, ImageRef b) {
        if (a == b)
            return true;
        if (a == null || b == null)
            return false;

        return a.file == b.file && a.spriteAtlasInfo == b.spriteAtlasInfo;
    }

    public string file;
    public string spriteAtlasInfo;
    public float xOffset = 0;
    public float yOffset = 0;

    public ImageRef() {}
    public ImageRef(string file) {
        this.file = file;
        this.spriteAtlasInfo = null;
    }

    public ImageRef(string file, string atlasInfo) {
        this.file = file;
        this.spriteAtlasInfo = atlasInfo;
    }

    public void Serialize(IStreamSerializer s) {
        s.Serialize("file", ref file);
        s.Serialize("atlas_info", ref spriteAtlasInfo);
    }
}
