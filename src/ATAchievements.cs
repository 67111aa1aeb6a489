using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's side of the achievements: changes go to the platform methods (ATMethods), and the
/// result is kept in the saved game state (CYEGameState.Achievements) with the game's own data.
/// </summary>
public class ATAchievements : MonoBehaviour
{
	/// <summary>
	/// One achievement's state; saved with the game state, so it keeps public fields and a
	/// parameterless constructor.
	/// </summary>
	[Serializable]
	public class Achievement
	{
		public enum STATE
		{
			HIDDEN,
			REVEALED,
			UNLOCKED
		}

		public string ID = string.Empty;
		public STATE State = STATE.HIDDEN;
		public int CurrentSteps = 0;
		public int TotalSteps = 0;
		/// <summary>
		/// The game's own data for the achievement, e.g. battle names each followed by ";".
		/// </summary>
		public string UserDataString = string.Empty;

		public Achievement()
		{
		}

		/// <summary>
		/// The further state and the larger step counts win; the ";" lists of UserDataString are
		/// joined. Returns false (nothing changed) for null or another ID.
		/// </summary>
		public bool Merge(Achievement achievement)
		{
			if (achievement == null || achievement.ID != this.ID)
			{
				return false;
			}

			if (achievement.State > this.State)
			{
				this.State = achievement.State;
			}
			this.CurrentSteps = Mathf.Max(this.CurrentSteps, achievement.CurrentSteps);
			this.TotalSteps = Mathf.Max(this.TotalSteps, achievement.TotalSteps);

			if (!string.IsNullOrEmpty(achievement.UserDataString))
			{
				if (this.UserDataString == null)
				{
					this.UserDataString = string.Empty;
				}
				List<string> entries = new List<string>(this.UserDataString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
				foreach (string entry in achievement.UserDataString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (!entries.Contains(entry))
					{
						entries.Add(entry);
						this.UserDataString += entry + ";";
					}
				}
			}
			return true;
		}
	}

	public ATMethods Methods;

	void Awake()
	{
		if (Methods == null)
		{
			Methods = GetComponent<ATMethods>();
		}
	}

	void Start()
	{
		if (Methods)
		{
			Methods.Ini();
		}
	}

	/// <summary>
	/// The saved state of the achievement, or null when none is saved yet.
	/// </summary>
	public Achievement GetAchievementSavedState(string id)
	{
		foreach (Achievement achievement in CYEGameStateController.Get().GameState.Achievements)
		{
			if (achievement != null && achievement.ID == id)
			{
				return achievement;
			}
		}
		return null;
	}

	/// <summary>
	/// Copies the platform's state, steps and total of the achievement into its saved state (made
	/// when missing); the saved UserDataString is kept. False when the platform does not know it.
	/// </summary>
	public bool UpdateSavedState(string id)
	{
		Achievement platform = Methods.GetAchievement(id);
		if (platform == null)
		{
			return false;
		}

		Achievement saved = GetAchievementSavedState(id);
		if (saved == null)
		{
			saved = new Achievement();
			saved.ID = id;
			CYEGameStateController.Get().GameState.Achievements.Add(saved);
		}
		saved.State = platform.State;
		saved.CurrentSteps = platform.CurrentSteps;
		saved.TotalSteps = platform.TotalSteps;
		return true;
	}

	public void Unlock(string id)
	{
		Methods.UnlockAchievement(id);
		UpdateSavedState(id);
	}

	public void Increment(string id)
	{
		Methods.IncrementAchievement(id, 1);
		UpdateSavedState(id);
	}

	public void Display()
	{
		Methods.DisplayAchievements();
	}
}
