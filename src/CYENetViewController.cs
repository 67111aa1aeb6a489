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

	[PunRPC]
	public void OnNetChatButton(string text)
	{
		throw new System.NotImplementedException();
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

	[PunRPC]
	public void MoveSquad(int sourceNetID, int destNetID, Vector3 to, float amount)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void TryMoveSquad(int sourceNetID, Vector3 to, float amount)
	{
		throw new System.NotImplementedException();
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

	[PunRPC]
	public void MorphSquad(int squadNetID, int x, int y)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void SpawnPeople(int squadNetID, int x, int y, float peopleCount)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void FinishBuilding(int squadNetID, int x, int y)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void JoinSquad(int sourceSquadNetID, int destSquadNetID)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void OnDistantAttackStart(int attackerSquadNetID, int targetSquadNetID)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void OnDistantAttackStop(int attackerSquadNetID)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void OnDistantAttackBounceStart(int shootingSquadNetID, int sourceSquadNetID, int targetSquadNetID)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void OnDistantAttackBounceStop(int attackerSquadNetID)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void StartBuilding(int squadNetID)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void StopBuilding(int squadNetID)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void RoundSquadHP(int squadNetID)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void ExtractResource(int x, int y, float quantity)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void UpdateResourceQuantity(int x, int y, float quantity)
	{
		throw new System.NotImplementedException();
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

	[PunRPC]
	public void TakeOverBoss(int bossNetID, int destPlayer)
	{
		throw new System.NotImplementedException();
	}

	[PunRPC]
	public void SetBossExhausted(int bossNetID, bool exhausted, bool withSFX)
	{
		throw new System.NotImplementedException();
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
