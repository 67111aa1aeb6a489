using UnityEngine;

//////////////////////////////////////////////
//
// CYESquadDistantAttacks
//
// Ranged attacks of a squad (archers). Attacks come in series of TickCountForDistantAttackSeries
// ticks, then the squad regenerates for TickCountForDistantAttackCooldown ticks. One tick lasts
// the combat tick interval times PeopleKillIntervalMult. The world controller ticks every active
// one once a frame.
//
//////////////////////////////////////////////
public class CYESquadDistantAttacks : MonoBehaviour
{
	public float PeopleKillIntervalMult = 1f;

	/// <summary>
	/// Enemy paths avoid the tiles this squad covers.
	/// </summary>
	public bool BlockDistantAttackTarget = false;

	public int TickCountForDistantAttackSeries = 1;
	public int TickCountForDistantAttackCooldown = 1;

	[HideInInspector]
	public int TickCounterForDistantAttackSeries = 0;
	[HideInInspector]
	public int TickCounterForDistantAttackCooldown = 0;
	[HideInInspector]
	public float TimeToNextDistantAttack = 0;
	[HideInInspector]
	public bool IsDuringRegeneration = false;

	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllDistantAttackSquads.Contains(this))
			CYEWorldController.Get().AllDistantAttackSquads.Add(this);
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllDistantAttackSquads.Remove(this);
	}

	public void TickDistantAttacks()
	{
		throw new System.NotImplementedException();
	}
}
