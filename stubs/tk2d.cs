// Stand-in for 2D Toolkit (tk2d), the sprite plug-in the game draws with; it draws nothing. A sprite collection
// (atlas) holds sprite names only, and a sprite keeps which of them it shows.
using UnityEngine;

public class tk2dSpriteCollectionData : Object
{
	public string[] spriteNames = new string[0];
}

public class tk2dSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public Color color = new Color(1, 1, 1, 1);
	public int SortingOrder;
	private int _SpriteId = -1;

	// -1 when the collection has no sprite of that name.
	public int GetSpriteIdByName(string name) => Collection == null ? -1 : System.Array.IndexOf(Collection.spriteNames, name);

	public void SetSprite(int spriteId)
	{
		_SpriteId = spriteId;
	}

	public string CurrentSpriteName => Collection != null && _SpriteId >= 0 ? Collection.spriteNames[_SpriteId] : null;
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
}
