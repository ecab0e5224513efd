/*
 * Packs textures into shared square RenderTextures called sheets. Each sheet is split into
 * texturesPerSide by texturesPerSide slots, tracked in a BitGrid. Add and GetRenderLocation try
 * sheets with the requested id in turn and create a new sheet when none has a free slot. Both
 * return a pooled RenderDesc holding the buffer, the slot's UV rect and its index. Add also draws
 * the source into that slot with the manager's shader through immediate-mode GL. Release frees the
 * slot and can also release and drop a sheet left empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class VirtualTexturePageManager : SingletonMonoBehaviour<VirtualTexturePageManager, DontCreateOnRequest>
{
    public Shader shader;
    private List<Sheet> sheets = new List<Sheet>();


    public List<Sheet> GetSheets()
    {
        return sheets;
    }

    public RenderDesc Add(string sheetId, Texture source, int sheetSize = 1024, int texturesPerSide = 8, RenderTextureFormat format = RenderTextureFormat.ARGB32)
    {
        Sheet foundSheet = null;

        for (int s = 0; s < sheets.Count; s++)
        {
            Sheet sheet = sheets[s];

            // Several sheets can share an id; a full sheet returns null, so the search moves on to
            // the next one.
            if (sheet.id == sheetId)
            {
                foundSheet = sheet;
                RenderDesc foundDesc = foundSheet.Add(source);
                if (foundDesc != null)
                    return foundDesc;
            }
        }
        // sheetSize, texturesPerSide and format take effect only here, when a new sheet is
        // created; existing sheets keep their own settings.
        foundSheet = new Sheet(sheetId, sheetSize, texturesPerSide, format);
        sheets.Add(foundSheet);
        return foundSheet.Add(source);
    }

    public RenderDesc GetRenderLocation(string sheetId, int sheetSize = 1024, int texturesPerSide = 8, RenderTextureFormat format = RenderTextureFormat.ARGB32)
    {
        Sheet foundSheet = null;

        for (int s = 0; s < sheets.Count; s++)
        {
            Sheet sheet = sheets[s];

            if (sheet.id == sheetId)
            {
                foundSheet = sheet;
                RenderDesc foundDesc = foundSheet.GetRenderLocation();
                if (foundDesc != null)
                    return foundDesc;
            }
        }
        foundSheet = new Sheet(sheetId, sheetSize, texturesPerSide, format);
        sheets.Add(foundSheet);
        return foundSheet.GetRenderLocation();
    }

    public void Release(RenderDesc rd, bool freeUnusedSheet = false)
    {
        // The sheet is read first because Sheet.Release clears rd.sheet and recycles rd.
        Sheet sheet = rd.sheet;
        rd.sheet.Release(rd);
        if (freeUnusedSheet && !sheet.InUse())
        {
            // Reached only when no slot of the sheet is in use; the RenderTexture's memory is
            // freed and the sheet is forgotten.
            sheet.buffer.Release();
            sheets.Remove(sheet);
        }
    }

    /// <summary>
    /// Pooled descriptor: uvRect is in the 0 to 1 space of the sheet's buffer, and index is the
    /// slot's flat BitGrid index.
    /// </summary>
    public class RenderDesc : ClassPool<RenderDesc>
    {
        public RenderTexture    texture;
        public Rect             uvRect;
        public Sheet            sheet;
        public int              index;
    }

    public class Sheet
    {
        public string id { get; private set; }
        public BitGrid usedTextures { get; private set; }
        public int texPerSide { get; private set; }
        public RenderTexture buffer { get; private set; }

        public Sheet(string _id, int textureSize, int texturesPerSide, RenderTextureFormat format)
        {
            id = _id;
            texPerSide = texturesPerSide;
            buffer = new RenderTexture(textureSize, textureSize, 0, format);
            buffer.DiscardContents();
            buffer.isPowerOfTwo = true;
            usedTextures = new BitGrid(texturesPerSide);
        }

        /// <summary>
        /// One material shared by every sheet, created from the manager's shader on the first draw.
        /// </summary>
        static Material sMat;

        private void DrawToUV(Texture source, RenderTexture dest, Vector2 uvUpperLeft, Vector2 uvLowerRight)
        {
            // Reads the shader from the manager instance; without a shader nothing is drawn, but
            // the slot stays reserved.
            Shader shader = SingletonMonoBehaviour<VirtualTexturePageManager, DontCreateOnRequest>.instance.shader;
            if (shader == null)
            {
                Debug.LogError("VirtualSpriteManager Shader is not assigned");
                return;
            }
            if (sMat == null)
            {
                sMat = new Material(shader);
            }

            // Draws into dest by making it the active render target.
            RenderTexture.active = dest;
            sMat.SetTexture("_MainTex", source);


            GL.PushMatrix();
            // LoadOrtho maps 0 to 1 onto the whole target, so UV coordinates serve directly as
            // vertex positions.
            GL.LoadOrtho();

            sMat.SetPass(0);
            GL.Begin(GL.QUADS);

            // The source's v = 1 edge goes to the upper, higher-y edge of the slot, so the image
            // keeps its orientation.
            GL.TexCoord2(0f, 1f);
            GL.Vertex3(uvUpperLeft.x, uvUpperLeft.y, 0.1f);

            GL.TexCoord2(1f, 1f);
            GL.Vertex3(uvLowerRight.x, uvUpperLeft.y, 0.1f);

            GL.TexCoord2(1f, 0f);
            GL.Vertex3(uvLowerRight.x, uvLowerRight.y, 0.1f);

            GL.TexCoord2(0f, 0f);
            GL.Vertex3(uvUpperLeft.x, uvLowerRight.y, 0.1f);

            GL.End();

            GL.PopMatrix();
        }

        public RenderDesc GetRenderLocation()
        {
            int index = 0;
            // First fit: takes the lowest free index.
            for (index = 0; index < usedTextures.Length; index++)
            {
                if (usedTextures.GetBit(index) == false)
                {
                    break;
                }
            }

            if (index >= usedTextures.Length)
            {
                return null;
            }

            // Slot to UV: with texPerSide 8 and index 19, y = floor(19 / 8) = 2, x = 2.375 - 2 =
            // 0.375 (column 3), y becomes 2 / 8 = 0.25, and the rect is (0.375, 0.25, 0.125,
            // 0.125).
            float pageUvSize = 1f / (float)texPerSide;
            float y = Mathf.Floor(index / (float)texPerSide);
            float x = ((float)index / (float)texPerSide) - y;
            y /= (float)texPerSide;
            // Marked as used before returning, so the next call picks a different slot.
            usedTextures.SetBit(index, true);

            var desc = RenderDesc.Spawn();
            desc.texture = buffer;
            desc.uvRect = new Rect(x, y, pageUvSize, pageUvSize);
            desc.sheet = this;
            desc.index = index;
            return desc;
        }

        public RenderDesc Add(Texture tex)
        {
            float pageUvSize = 1f / (float)texPerSide;

            RenderDesc desc = GetRenderLocation();
            if (desc == null)
                return null;

            // The upper-left corner sits at the rect's top v; the lower-right corner sits at its x
            // + size and its own y.
            Vector2 uvUpperLeft = new Vector2(desc.uvRect.x, desc.uvRect.y + pageUvSize);
            Vector2 uvLowerRight = new Vector2(desc.uvRect.x + pageUvSize, desc.uvRect.y);

            DrawToUV(tex, buffer, uvUpperLeft, uvLowerRight);
            return desc;
        }

        public void Release(RenderDesc rd)
        {
            // Clears the slot bit and resets the descriptor before it goes back to the pool.
            usedTextures.SetBit(rd.index, false);
            rd.texture = null;
            rd.sheet = null;
            rd.index = 0;
            rd.Recycle();
        }

        public bool InUse()
        {
            // Tests whole ints at once; any set bit means some slot is taken.
            for (int i = 0; i < usedTextures.bits.Length; i++)
            {
                if (usedTextures.bits[i] != 0)
                    return true;
            }
            return false;
        }

        private Sheet()
        {

        }
    }
}
