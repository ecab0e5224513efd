/*
 * Find returns the first sprite named exactly as asked, or null, including when sprites or atlas
 * is unset.
 */
using UnityEngine;

[CreateAssetMenu]
public class SpriteAtlasInfo : ScriptableObject {

	public Sprite[] sprites;
	public Texture2D atlas;

	public Sprite Find(string name) {
		if (sprites == null || atlas == null) 
		{
			return null;
		}

		for (int x = 0; x < sprites.Length; x++) 
		{
			if(sprites[x].name == name)
			{
				return sprites[x];
			}
		}

		return null;
	}

}
