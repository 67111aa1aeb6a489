using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives the RPCs that CYENetController and CYENetArmyController send to the other client, and
/// hands each on to the object it concerns. Squads and items are named by their net IDs, tiles
/// and resources by grid indices.
/// </summary>
public class CYENetViewController : MonoBehaviour
{
	private static CYENetViewController m_Instance = null;

	public static CYENetViewController Get()
	{
		if (m_Instance == null)
		{
			m_Instance = FindObjectOfType<CYENetViewController>();
		}
		return m_Instance;
	}

	private bool OpponentAlreadyLoaded = false;
	private double TimeOfGameStart = 0d;

	void Awake()
	{
		m_Instance = this;
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	public bool GetOpponentAlreadyLoaded()
	{
		return OpponentAlreadyLoaded;
	}

	/// <summary>
	/// The start time (Photon clock) the opponent proposed.
	/// </summary>
	public double GetTimeOfGameStart()
	{
		return TimeOfGameStart;
	}

	// Matchmaking (CYENetController)

	[PunRPC]
	public void OnReadyToBattle(string battleName, bool isOpponentPremium)
	{
		CYENetController.Get().SetOpponentReadyForBattle(battleName, isOpponentPremium);
	}

	// Battle session (CYENetArmyController)

	[PunRPC]
	public void OnOpponentLoaded(double timeOfGameStart)
	{
		OpponentAlreadyLoaded = true;
		TimeOfGameStart = timeOfGameStart;
	}

	/// <summary>
	/// The opponent's chat line is shown in a message box.
	/// </summary>
	[PunRPC]
	public void OnNetChatButton(string text)
	{
		CYEGenericMessageBox.Show(string.Empty, text, CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, I2.Loc.ScriptLocalization.Get("GUI/ok"));
	}

	[PunRPC]
	public void OnOpponentDescription(string playerName, int wonCount, int loseCount, int abandonedCount)
	{
		CYENetController.Get().SetOpponentDescription(playerName, wonCount, loseCount, abandonedCount);
	}

	/// <summary>
	/// Read when the connection drops, to tell an abandonment from a plain disconnection.
	/// </summary>
	[PunRPC]
	public void OnOpponentAbandoned()
	{
		CYENetController.OpponentAbandoned = true;
	}

	[PunRPC]
	public void OnRequestRematch(bool onRandomScene, string battleName)
	{
		if (CYEIngameUI.Get())
		{
			CYEIngameUI.Get().OnReceiveRematchData(onRandomScene, battleName);
		}
	}

	/// <summary>
	/// The opponent accepted this side's rematch: the connection is kept and the battle loaded, as
	/// the accepting side does.
	/// </summary>
	[PunRPC]
	public void OnAcceptRematch(bool onRandomScene, string battleName)
	{
		if (CYENetArmyController.Get())
		{
			CYENetArmyController.Get().CanDisconnect = false;
		}
		if (CYELoadingScreenUI.Get())
		{
			CYELoadingScreenUI.Get().FateToScene(battleName, false);
		}
		else
		{
			Application.LoadLevel(battleName);
		}
	}

	[PunRPC]
	public void OnSetupPhaseOpponentIsReady()
	{
		CYEMainSetupPhaseController.Get().OnSetupPhaseOpponentIsReady();
	}

	[PunRPC]
	public void OnReadyToSummary()
	{
		CYEWorldController.Get().OpponentIsReadyToSummary = true;
	}

	// Squads, tiles, resources and items (CYENetArmyController)

	/// <summary>
	/// The sender's squad took a step to the tile at to: as a whole when it names no other squad,
	/// else amount people into the squad it names (made here when new): the same step is made
	/// here.
	/// </summary>
	[PunRPC]
	public void MoveSquad(int sourceNetID, int destNetID, Vector3 to, float amount)
	{
		CYESquadController squad = FindSquad(sourceNetID);
		CYETileController tile = CYEWorldController.Get().GetTileControllerAt(to);
		if (!squad || !tile)
		{
			return;
		}
		if (destNetID == sourceNetID)
		{
			squad.TakeStep(tile, squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue, null, squad.CurrentTask);
			return;
		}
		CYESquadController moved = squad.TakeStep(tile, amount, FindSquad(destNetID), squad.CurrentTask);
		if (moved)
		{
			moved.NetID = destNetID;
		}
	}

	/// <summary>
	/// The sender sent the squad towards to without naming a new squad: the same move is tried
	/// here (a squad that may not move stays).
	/// </summary>
	[PunRPC]
	public void TryMoveSquad(int sourceNetID, Vector3 to, float amount)
	{
		CYESquadController squad = FindSquad(sourceNetID);
		if (squad)
		{
			squad.StartMovement(to, amount);
		}
	}

	[PunRPC]
	public void KillPeople(int sourceSquadNetID, float amount, float killForce, bool fromCombat)
	{
		CYESquadController squad = FindSquad(sourceSquadNetID);
		if (squad)
		{
			squad.KillPeople(amount, killForce, fromCombat);
		}
	}

	[PunRPC]
	public void PleaseKillPeople(int sourceSquadNetID, float amount, float killForce, bool fromCombat)
	{
		// The owner applies the kill asked for and sends it back, as the asking side did not.
		CYESquadController squad = FindSquad(sourceSquadNetID);
		if (squad)
		{
			squad.KillPeople(amount, killForce, fromCombat);
			CYENetArmyController.Get().KillPeople(sourceSquadNetID, amount, killForce, fromCombat);
		}
	}

	[PunRPC]
	public void KillPeopleComplex(int sourceSquadNetID, float amount, float killForce, bool fromCombat, bool canKillDuringMove, float fromSideX, float fromSideY, bool byBossHit)
	{
		// Sent for distant combat damage, so it is applied as a distant attack like on the sender.
		CYESquadController squad = FindSquad(sourceSquadNetID);
		if (squad)
		{
			squad.KillPeople(amount, killForce, fromCombat, canKillDuringMove, fromSideX, fromSideY, true, byBossHit);
		}
	}

	[PunRPC]
	public void PleaseKillPeopleComplex(int sourceSquadNetID, float amount, float killForce, bool fromCombat, bool canKillDuringMove, float fromSideX, float fromSideY, bool byBossHit)
	{
		// The owner applies the kill asked for and sends it back, as the asking side did not.
		CYESquadController squad = FindSquad(sourceSquadNetID);
		if (squad)
		{
			squad.KillPeople(amount, killForce, fromCombat, canKillDuringMove, fromSideX, fromSideY, true, byBossHit);
			CYENetArmyController.Get().KillPeopleComplex(sourceSquadNetID, amount, killForce, fromCombat, canKillDuringMove, fromSideX, fromSideY, byBossHit);
		}
	}

	[PunRPC]
	public void ChangeTilePlayer(int x, int y, CYE_PLAYER newPlayer)
	{
		CYETileController tile = CYEWorldController.Get().GetTileAtIndex(x, y);
		if (tile)
		{
			tile.Player = newPlayer;
		}
	}

	/// <summary>
	/// The sender's building on tile (x, y) morphed the squad into its kind.
	/// </summary>
	[PunRPC]
	public void MorphSquad(int squadNetID, int x, int y)
	{
		CYESquadController squad = FindSquad(squadNetID);
		CYEBuildingController building = FindBuilding(x, y);
		if (squad && building && building.MorphSquadPrefab)
		{
			building.MorphSquad(squad);
		}
	}

	/// <summary>
	/// The sender's building on tile (x, y) recruited people into its squad there; a squad it
	/// made for them is made here too, with the sender's ID.
	/// </summary>
	[PunRPC]
	public void SpawnPeople(int squadNetID, int x, int y, float peopleCount)
	{
		CYEBuildingController building = FindBuilding(x, y);
		if (!building)
		{
			return;
		}
		CYESquadController squad = FindSquad(squadNetID);
		if (!squad)
		{
			foreach (CYESquadController model in CYEWorldController.Get().AllSquads)
			{
				if (model && model.Player == building.OwnerPlayer && !model.IsKilled)
				{
					squad = model.NewSquadAt(building.Tile);
					squad.NetID = squadNetID;
					break;
				}
			}
		}
		if (squad)
		{
			building.SpawnPeople(squad, peopleCount);
		}
	}

	/// <summary>
	/// The squad finished the building of its side on tile (x, y): it works now.
	/// </summary>
	[PunRPC]
	public void FinishBuilding(int squadNetID, int x, int y)
	{
		CYESquadController squad = FindSquad(squadNetID);
		CYEBuildingController building = FindBuilding(x, y);
		if (squad && building)
		{
			building.FinishBuilding(squad);
		}
	}

	/// <summary>
	/// The source squad's people went over to the destination squad and the source squad is gone.
	/// </summary>
	[PunRPC]
	public void JoinSquad(int sourceSquadNetID, int destSquadNetID)
	{
		CYESquadController source = FindSquad(sourceSquadNetID);
		CYESquadController dest = FindSquad(destSquadNetID);
		if (source && dest)
		{
			source.JoinToSquad(dest);
		}
	}

	/// <summary>
	/// The sender's archers started shooting at the target (stop: ended).
	/// </summary>
	[PunRPC]
	public void OnDistantAttackStart(int attackerSquadNetID, int targetSquadNetID)
	{
		SetDistantAttackTarget(attackerSquadNetID, FindSquad(targetSquadNetID));
	}

	[PunRPC]
	public void OnDistantAttackStop(int attackerSquadNetID)
	{
		SetDistantAttackTarget(attackerSquadNetID, null);
	}

	/// <summary>
	/// A shot of the shooting squad bounced off the source squad on to the target.
	/// </summary>
	[PunRPC]
	public void OnDistantAttackBounceStart(int shootingSquadNetID, int sourceSquadNetID, int targetSquadNetID)
	{
		SetDistantAttackTarget(shootingSquadNetID, FindSquad(targetSquadNetID));
	}

	[PunRPC]
	public void OnDistantAttackBounceStop(int attackerSquadNetID)
	{
		SetDistantAttackTarget(attackerSquadNetID, null);
	}

	void SetDistantAttackTarget(int attackerSquadNetID, CYESquadController target)
	{
		CYESquadController attacker = FindSquad(attackerSquadNetID);
		if (attacker && attacker.HelperDistantAttacks)
		{
			attacker.HelperDistantAttacks.CurrentTarget = target;
		}
	}

	[PunRPC]
	public void StartBuilding(int squadNetID)
	{
		CYESquadController squad = FindSquad(squadNetID);
		if (squad)
		{
			squad.IsDuringBuilding = true;
		}
	}

	[PunRPC]
	public void StopBuilding(int squadNetID)
	{
		CYESquadController squad = FindSquad(squadNetID);
		if (squad)
		{
			squad.IsDuringBuilding = false;
		}
	}

	/// <summary>
	/// The squad's HP was rounded up on the sender; its inactive people are rounded too when it
	/// has some. A squad with nobody left has nothing to round.
	/// </summary>
	[PunRPC]
	public void RoundSquadHP(int squadNetID)
	{
		CYESquadController squad = FindSquad(squadNetID);
		if (squad && squad.People.Count + squad.InactivePeople.Count > 0)
		{
			squad.RoundHP(squad.InactivePeople.Count > 0);
		}
	}

	/// <summary>
	/// quantity of the resource on tile (x, y) was gathered: it leaves the resource and the tile's
	/// owner holds that much more of its type.
	/// </summary>
	[PunRPC]
	public void ExtractResource(int x, int y, float quantity)
	{
		CYETileController tile = CYEWorldController.Get().GetTileAtIndex(x, y);
		if (tile && tile.ResourceOnTile)
		{
			tile.ResourceOnTile.TakeQuantity(tile.Player, quantity);
		}
	}

	/// <summary>
	/// The sender's figure of what is left of the resource on tile (x, y).
	/// </summary>
	[PunRPC]
	public void UpdateResourceQuantity(int x, int y, float quantity)
	{
		CYETileController tile = CYEWorldController.Get().GetTileAtIndex(x, y);
		if (tile && tile.ResourceOnTile)
		{
			tile.ResourceOnTile.Quantity = quantity;
		}
	}

	[PunRPC]
	public void UseItem(string itemName, int x, int y, CYE_PLAYER destPlayer, Vector3 startPos, int newNetID, int dummySquadNetId)
	{
		CYETileController tile = CYEWorldController.Get().GetTileAtIndex(x, y);
		CYEItemsController items = CYEIngameUI.Get().GetItemsControllerForPlayer(destPlayer);
		if (tile && items)
		{
			items.UseItem(itemName, tile, destPlayer, startPos, newNetID, dummySquadNetId);
		}
	}

	[PunRPC]
	public void DestroyItem(int itemId)
	{
		CYEItem item = FindItem(itemId);
		if (item)
		{
			Destroy(item.gameObject);
		}
	}

	[PunRPC]
	public void DestroyDummyItem(int itemId)
	{
		CYEItem item = FindItem(itemId);
		if (item && item.HelperDummy)
		{
			item.HelperDummy.DestroyItem();
		}
	}

	[PunRPC]
	public void TakeLifeInDummyItem(float amount, int itemId)
	{
		CYEItem item = FindItem(itemId);
		if (item && item.HelperDummy)
		{
			item.HelperDummy.TakeLife(amount);
		}
	}

	[PunRPC]
	public void UpdateDummyItemState(float operatingCounter, float hp_qunatity, float morphingSpeedPerSingleItem, float enemyDefenseDivider, int itemId)
	{
		CYEItem item = FindItem(itemId);
		if (item && item.HelperDummy)
		{
			item.HelperDummy.UpdateState(operatingCounter, hp_qunatity, morphingSpeedPerSingleItem, enemyDefenseDivider);
		}
	}

	[PunRPC]
	public void BeginDetonateLandmineItem(float timeOffset, int itemId)
	{
		CYEItem item = FindItem(itemId);
		if (item && item.HelperLandmine)
		{
			item.HelperLandmine.BeginDetonate(timeOffset);
		}
	}

	[PunRPC]
	public void DetonateLandmineItem(int itemId)
	{
		CYEItem item = FindItem(itemId);
		if (item && item.HelperLandmine)
		{
			item.HelperLandmine.Detonate();
		}
	}

	[PunRPC]
	public void DestroySmokescreenItem(int itemId)
	{
		CYEItem item = FindItem(itemId);
		if (item && item.HelperSmokescreen)
		{
			item.HelperSmokescreen.DestroyItem();
		}
	}

	/// <summary>
	/// The boss went over to destPlayer; its flag shows the new side.
	/// </summary>
	[PunRPC]
	public void TakeOverBoss(int bossNetID, int destPlayer)
	{
		CYESquadController boss = FindSquad(bossNetID);
		if (boss)
		{
			boss.Player = (CYE_PLAYER)destPlayer;
			boss.UpdateFlagGraphics();
		}
	}

	/// <summary>
	/// The boss is exhausted (or rested again); with StopMovementDuringRegeneration it may not be
	/// sent meanwhile.
	/// </summary>
	[PunRPC]
	public void SetBossExhausted(int bossNetID, bool exhausted, bool withSFX)
	{
		CYESquadController boss = FindSquad(bossNetID);
		if (boss && boss.ThisIsDragon)
		{
			boss.ThisDragon.IsExhausted = exhausted;
		}
	}

	/// <summary>
	/// The squad with this net ID (the IDs are the same on both clients), or null (logged) when
	/// it is gone.
	/// </summary>
	CYESquadController FindSquad(int netID)
	{
		foreach (CYESquadController squad in CYEWorldController.Get().AllSquads)
		{
			if (squad && squad.NetID == netID)
			{
				return squad;
			}
		}
		foreach (CYESquadController squad in CYEWorldController.Get().AllAnimalSquads)
		{
			if (squad && squad.NetID == netID)
			{
				return squad;
			}
		}
		Debug.LogWarning("No squad with net ID " + netID);
		return null;
	}

	/// <summary>
	/// The building on tile (x, y), or null (logged) when there is none.
	/// </summary>
	CYEBuildingController FindBuilding(int x, int y)
	{
		CYETileController tile = CYEWorldController.Get().GetTileAtIndex(x, y);
		if (tile && tile.BuildingOnTile)
		{
			return tile.BuildingOnTile;
		}
		Debug.LogWarning("No building on tile " + x + ", " + y);
		return null;
	}

	/// <summary>
	/// The item with this net ID, or null (logged) when it is gone.
	/// </summary>
	CYEItem FindItem(int netID)
	{
		foreach (CYEItem item in FindObjectsOfType<CYEItem>())
		{
			if (item.NetID == netID)
			{
				return item;
			}
		}
		Debug.LogWarning("No item with net ID " + netID);
		return null;
	}
}
