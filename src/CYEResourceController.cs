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

	// What is left to gather; the squads gathering it take ExtractingSpeedPerPerson a second
	// for each person.
	public float Quantity = 100f;
	public float ExtractingSpeedPerPerson = 0.5f;

	[HideInInspector]
	public CYETileController Tile;

	/// <summary>
	/// The squad's people gather for a time: what they take goes to their side.
	/// </summary>
	public void Extract(CYESquadController squad, float time)
	{
		float amount = Mathf.Min(Quantity, squad.PeopleHPSumValue * ExtractingSpeedPerPerson * time);
		if(amount <= 0)
			return;
		if(CYENetArmyController.Get())
			CYENetArmyController.Get().ExtractResource(this, amount);
		TakeQuantity(squad.Player, amount);
	}

	/// <summary>
	/// Amount of the resource goes from here to the side.
	/// </summary>
	public void TakeQuantity(CYE_PLAYER player, float amount)
	{
		Quantity = Mathf.Max(0, Quantity - amount);
		if(CYEMainResourcesController.Get())
			CYEMainResourcesController.Get().AddResourceQuantity(player, Type, amount);
	}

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
