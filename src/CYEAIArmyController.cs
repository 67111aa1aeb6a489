using UnityEngine;

/// <summary>
/// The computer opponent of a skirmish. CYEWorldController instantiates its prefab from the
/// difficulty set chosen in the menu, so each difficulty is a prefab of its own.
/// </summary>
public class CYEAIArmyController : CYEArmyController
{
	protected override void Update()
	{
		// Choosing targets and sending the army's squads (MoveAlongPath with a TASK).
		throw new System.NotImplementedException();
	}
}
