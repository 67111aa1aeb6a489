using UnityEngine;

//////////////////////////////////////////////
//
// CYEStoryMapBattleController
//
// A battle on the campaign map, standing on a tile (the tile's StoryBattleOnTile). Its object's
// name is the battle's ID and the name of the battle's scene. Until it is won, the tiles under
// StoryAreaToUnlock stay closed to the army squad.
//
//////////////////////////////////////////////
public class CYEStoryMapBattleController : MonoBehaviour
{
	/// <summary>
	/// Parent of the tiles this battle opens once won (none: it opens nothing).
	/// </summary>
	public GameObject StoryAreaToUnlock;

	/// <summary>
	/// Respect the campaign must have gathered before this battle may be fought.
	/// </summary>
	public int RespectToUnlock = 0;

	[HideInInspector]
	public CYETileController Tile;

	/// <summary>
	/// Links the battle with the tile under it and with the map (after every Awake, so the world
	/// knows its tiles and its map controller).
	/// </summary>
	void Start()
	{
		CYEWorldController world = CYEWorldController.Get();
		if (!world)
		{
			return;
		}

		Tile = world.GetTileControllerAt(transform.position);
		if (Tile)
		{
			Tile.StoryBattleOnTile = this;
			// A won battle's tile belongs to the campaign's side (PLAYER1), so the army walks
			// through it; an unwon one stays foreign and stops the walk.
			if (IsWon())
			{
				Tile.Player = CYE_PLAYER.PLAYER1;
			}
		}

		// A premium battle is grey for a free account (its "Let's fight" opens the premium message).
		CYEBattleDescription description = GetDescription();
		SpriteRenderer look = GetComponent<SpriteRenderer>();
		if (look && description && !description.AvailableOnFreeAccountStatus && CYEGameStateController.Get().IsFreeAccount())
		{
			look.color = Color.grey;
		}

		if (world.StoryMapController && !world.StoryMapController.AllStoryMapBattles.Contains(this))
		{
			world.StoryMapController.AllStoryMapBattles.Add(this);
		}
	}

	void OnDestroy()
	{
		CYEWorldController world = CYEWorldController.Get();
		if (world && world.StoryMapController)
		{
			world.StoryMapController.AllStoryMapBattles.Remove(this);
		}

		if (Tile && Tile.StoryBattleOnTile == this)
		{
			Tile.StoryBattleOnTile = null;
		}
	}

	/// <summary>
	/// The saved state of this battle in the current campaign, null when never visited.
	/// </summary>
	public CYEBattleState GetBattleState()
	{
		CYECampaignState campaign = CYEGameStateController.Get().CurrentCampaign;
		if (campaign == null || campaign.VisitedBattles == null)
		{
			return null;
		}
		foreach (CYEBattleState state in campaign.VisitedBattles)
		{
			if (state != null && state.NameID == gameObject.name)
			{
				return state;
			}
		}
		return null;
	}

	public bool IsWon()
	{
		CYEBattleState state = GetBattleState();
		return state != null && state.WasWon;
	}

	/// <summary>
	/// True while the tile is closed by this battle: it is not won yet and the tile lies in its
	/// area.
	/// </summary>
	public bool IsLockingTile(CYETileController tile)
	{
		return StoryAreaToUnlock && tile && tile.transform.IsChildOf(StoryAreaToUnlock.transform) && !IsWon();
	}

	/// <summary>
	/// The battle's description among the battles of the current campaign (a CYEBattlesList beside
	/// the campaign's description), null when not listed.
	/// </summary>
	public CYEBattleDescription GetDescription()
	{
		CYEGameStateController state = CYEGameStateController.Get();
		if (state.CampaignsList == null || state.CurrentCampaign == null)
		{
			return null;
		}
		foreach (CYECampaignDescription campaign in state.CampaignsList.Campaigns)
		{
			if (!campaign || campaign.name != state.CurrentCampaign.NameID)
			{
				continue;
			}
			CYEBattlesList battles = campaign.GetComponent<CYEBattlesList>();
			if (battles)
			{
				foreach (CYEBattleDescription battle in battles.Battles)
				{
					if (battle && battle.name == gameObject.name)
					{
						return battle;
					}
				}
			}
		}
		return null;
	}
}
