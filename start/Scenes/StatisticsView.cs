using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The statistics panel's texts (what the menu's panel shows in the engine's build): the counts of
/// all battles kept in the saved game state, written each time the panel opens.
/// </summary>
public class CYEStartStatisticsView : MonoBehaviour
{
	public Text StatisticsText;

	void OnEnable()
	{
		CYEGameplayStatistics stat = CYEGameStateController.Get().GameState.GlobalStatistics;
		StatisticsText.text = ScriptLocalization.Get("GUI/stats_battles") + ": " + stat.Visits
			+ "\n" + ScriptLocalization.Get("GUI/multi_won") + ": " + stat.Wins
			+ "\n" + ScriptLocalization.Get("GUI/multi_lost") + ": " + stat.Loses
			+ "\n" + ScriptLocalization.Get("GUI/stats_draws") + ": " + stat.Draws
			+ "\n" + ScriptLocalization.Get("GUI/multi_abandoned") + ": " + stat.Escapes
			+ "\n" + ScriptLocalization.Get("GUI/stats_kills") + ": " + Mathf.RoundToInt(stat.MyKills)
			+ "\n" + ScriptLocalization.Get("GUI/stats_losses") + ": " + Mathf.RoundToInt(stat.EnemyKills);
	}
}
