using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// One battle; its object's name is the battle's ID and the name of its scene.
/// </summary>
public class CYEBattleDescription : MonoBehaviour
{
	/// <summary>
	/// Localization term of the battle's name.
	/// </summary>
	public string BattleName = string.Empty;

	/// <summary>
	/// False for a premium battle, which a free account cannot play.
	/// </summary>
	public bool AvailableOnFreeAccountStatus;

	public List<string> AvailableSquadTypesInBattle = new List<string>();
	public List<string> AvailableResourceTypesInBattle = new List<string>();

	public string GetBattleName()
	{
		return ScriptLocalization.Get(BattleName);
	}

	/// <summary>
	/// The battle's ID, shown by the debug overlay.
	/// </summary>
	public string GetDebugBattleName()
	{
		return gameObject.name;
	}
}
