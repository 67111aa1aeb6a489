using UnityEngine;

//////////////////////////////////////////////
//
// CYESquadDragonBoss
//
// Marks a squad as the dragon boss: it may be attacked while neutral and its paths skip the
// enemy scan. With StopMovementDuringRegeneration it cannot be sent while exhausted.
//
//////////////////////////////////////////////
public class CYESquadDragonBoss : MonoBehaviour
{
	public bool StopMovementDuringRegeneration = false;

	[HideInInspector]
	public bool IsExhausted = false;
}
