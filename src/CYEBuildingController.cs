using UnityEngine;

//////////////////////////////////////////////
//
// CYEBuildingController
//
// A building standing on a map tile (the tile's BuildingOnTile), owned by one side. It keeps
// itself in the world's AllBuildings list.
//
//////////////////////////////////////////////
public class CYEBuildingController : MonoBehaviour
{
	public CYE_PLAYER OwnerPlayer = CYE_PLAYER.NONE;

	// Not yet (re)built: it does not work for its owner until finished.
	public bool Incomplete = false;

	[HideInInspector]
	public CYETileController Tile;

	private bool WasStart = false;

	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllBuildings.Contains(this))
			CYEWorldController.Get().AllBuildings.Add(this);
	}

	/// <summary>
	/// Links the building with the tile under it. The world controller calls it from its own
	/// Start, so it may run before the engine's call; it works once.
	/// </summary>
	public void Start()
	{
		if(WasStart || !CYEWorldController.Get())
			return;
		WasStart = true;

		Tile = CYEWorldController.Get().GetTileControllerAt(transform.position);
		if(Tile)
			Tile.BuildingOnTile = this;
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllBuildings.Remove(this);

		if(Tile && Tile.BuildingOnTile == this)
			Tile.BuildingOnTile = null;
	}

	public CYEBannerController GetBannerController()
	{
		return GetComponentInChildren<CYEBannerController>();
	}
}
