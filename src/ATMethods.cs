using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The platform's achievement service; each platform has its own subclass (ATSteamMethods,
/// ATMacAppStoreMethods). The base part only logs the calls.
/// </summary>
public abstract class ATMethods : MonoBehaviour
{
	public virtual void Ini()
	{
		Log("Ini");
	}

	public abstract List<ATAchievements.Achievement> GetAllAchievements();

	public abstract ATAchievements.Achievement GetAchievement(string id);

	public virtual void IncrementAchievement(string id, int numSteps)
	{
		Log("IncrementAchievement " + id + " by " + numSteps);
	}

	public virtual void RevealAchievement(string id)
	{
		Log("RevealAchievement " + id);
	}

	public virtual void SetStepsAchievement(string id, int numSteps)
	{
		Log("SetStepsAchievement " + id + " to " + numSteps);
	}

	public virtual void UnlockAchievement(string id)
	{
		Log("UnlockAchievement " + id);
	}

	/// <summary>
	/// Lists the platform's achievements with their state and steps (the platform's own view of
	/// them is not reached from here).
	/// </summary>
	public virtual void DisplayAchievements()
	{
		Log("DisplayAchievements");
		List<ATAchievements.Achievement> achievements = GetAllAchievements();
		if (achievements == null)
		{
			Debug.Log("Achievements: none known");
			return;
		}
		Debug.Log("Achievements:");
		foreach (ATAchievements.Achievement achievement in achievements)
		{
			if (achievement != null)
			{
				Debug.Log("  " + achievement.ID + " " + achievement.State + " " + achievement.CurrentSteps + "/" + achievement.TotalSteps);
			}
		}
	}

	protected void Log(string message)
	{
		if (CYEGameStateController.ShowOtherLogs)
		{
			Debug.Log(GetType().Name + ": " + message);
		}
	}
}
