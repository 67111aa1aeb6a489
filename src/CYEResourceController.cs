using UnityEngine;

//////////////////////////////////////////////
//
// CYEResourceController
//
// A resource lying on a map tile (the tile's ResourceOnTile). Squads standing on it spread over
// ExtractingArea.
//
//////////////////////////////////////////////
public class CYEResourceController : MonoBehaviour
{
	// Resource type, e.g. "Food".
	public string Type = string.Empty;

	// Icon shown in the resource slots of the UI.
	public Sprite SpriteUI;

	// World area the extracting people spread over; zero size keeps them in the squad.
	public Rect ExtractingArea;

	[HideInInspector]
	public CYETileController Tile;

	void Awake()
	{
		CYEMainResourcesController main = CYEMainResourcesController.Get();
		if(main && !main.AllResourcesList.Contains(this))
			main.AllResourcesList.Add(this);
	}

	// The tile is looked up in Start, after the world has set up its tile grid in Awake.
	void Start()
	{
		if(!CYEWorldController.Get())
			return;

		Tile = CYEWorldController.Get().GetTileControllerAt(transform.position);
		if(Tile)
			Tile.ResourceOnTile = this;
	}

	void OnDestroy()
	{
		if(CYEMainResourcesController.Get())
			CYEMainResourcesController.Get().AllResourcesList.Remove(this);

		if(Tile && Tile.ResourceOnTile == this)
			Tile.ResourceOnTile = null;
	}
}
