using UnityEngine;

//////////////////////////////////////////////
//
// CYETileCombine
//
// Combines the look of neighbouring tiles; the world controller calls Recombine once, after
// the margin is built.
//
//////////////////////////////////////////////
public class CYETileCombine : MonoBehaviour
{
	// Tiles of one kind join up. The sprite is picked by which of the four neighbours (up 1,
	// right 2, down 4, left 8) are of the same kind.
	public string Kind = string.Empty;
	public Sprite[] SpritesByNeighbours = new Sprite[0];

	[HideInInspector]
	public int NeighbourMask = 0;

	public void Recombine()
	{
		NeighbourMask = 0;
		int[,] directions = { { 0, 1 }, { 1, 0 }, { 0, -1 }, { -1, 0 } };
		for(int i = 0; i < 4; i++)
		{
			CYETileController tile = CYEWorldController.Get().GetTileControllerAt(transform.position + new Vector3(directions[i, 0], directions[i, 1], 0));
			CYETileCombine other = tile ? tile.GetComponent<CYETileCombine>() : null;
			if(other && other != this && other.Kind == Kind)
				NeighbourMask |= 1 << i;
		}

		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if(sprite && NeighbourMask < SpritesByNeighbours.Length && SpritesByNeighbours[NeighbourMask])
			sprite.sprite = SpritesByNeighbours[NeighbourMask];
	}
}
