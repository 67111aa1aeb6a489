using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A local stand-in for an achievement server: keeps the achievements (defined in Achievements
/// with their ID, TotalSteps and starting State) on this machine. On Start it takes over the
/// progress saved in the game state, so progress lasts between runs.
/// </summary>
public class ATFakeSarver : MonoBehaviour
{
	public List<ATAchievements.Achievement> Achievements = new List<ATAchievements.Achievement>();

	void Start()
	{
		foreach (ATAchievements.Achievement saved in CYEGameStateController.Get().GameState.Achievements)
		{
			ATAchievements.Achievement achievement = (saved != null) ? GetAchievement(saved.ID) : null;
			if (achievement != null)
			{
				achievement.Merge(saved);
			}
		}
	}

	public List<ATAchievements.Achievement> GetAllAchievements()
	{
		return Achievements;
	}

	public ATAchievements.Achievement GetAchievement(string id)
	{
		foreach (ATAchievements.Achievement achievement in Achievements)
		{
			if (achievement != null && achievement.ID == id)
			{
				return achievement;
			}
		}
		return null;
	}

	/// <summary>
	/// Adds steps; reaching TotalSteps unlocks. An unlocked achievement is left as it is.
	/// </summary>
	public void IncrementAchievement(string id, int numSteps)
	{
		ATAchievements.Achievement achievement = GetAchievement(id);
		if (achievement != null && achievement.State != ATAchievements.Achievement.STATE.UNLOCKED)
		{
			SetSteps(achievement, achievement.CurrentSteps + numSteps);
		}
	}

	public void RevealAchievement(string id)
	{
		ATAchievements.Achievement achievement = GetAchievement(id);
		if (achievement != null && achievement.State == ATAchievements.Achievement.STATE.HIDDEN)
		{
			achievement.State = ATAchievements.Achievement.STATE.REVEALED;
		}
	}

	/// <summary>
	/// Raises the steps to numSteps (steps never go down); reaching TotalSteps unlocks.
	/// </summary>
	public void SetStepsAchievement(string id, int numSteps)
	{
		ATAchievements.Achievement achievement = GetAchievement(id);
		if (achievement != null && achievement.State != ATAchievements.Achievement.STATE.UNLOCKED && numSteps > achievement.CurrentSteps)
		{
			SetSteps(achievement, numSteps);
		}
	}

	public void UnlockAchievement(string id)
	{
		ATAchievements.Achievement achievement = GetAchievement(id);
		if (achievement != null)
		{
			achievement.State = ATAchievements.Achievement.STATE.UNLOCKED;
			achievement.CurrentSteps = Mathf.Max(achievement.CurrentSteps, achievement.TotalSteps);
		}
	}

	void SetSteps(ATAchievements.Achievement achievement, int steps)
	{
		achievement.CurrentSteps = steps;
		if (achievement.TotalSteps > 0 && achievement.CurrentSteps >= achievement.TotalSteps)
		{
			achievement.CurrentSteps = achievement.TotalSteps;
			achievement.State = ATAchievements.Achievement.STATE.UNLOCKED;
		}
	}
}
