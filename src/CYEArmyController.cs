using UnityEngine;

//////////////////////////////////////////////
//
// CYEArmyController
//
// Base of the components that command one side (human input, network, computer). They sit on
// the world controller's object, which collects them with GetComponents.
//
//////////////////////////////////////////////
public class CYEArmyController : MonoBehaviour
{
	public CYE_PLAYER Player;

	// Hooks for the derived armies, which call them from their own Start and Update; the base
	// army has no start-up or per-frame work of its own.
	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	public virtual void ChangePlayer(CYE_PLAYER newPlayer)
	{
		Player = newPlayer;
	}
}
