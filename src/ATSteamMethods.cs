/*
 * Achievement queries and updates run the base ATMethods behaviour, then go to the FakeServer
 * object, which holds the achievement data. Queries return null when FakeServer tests false.
 * Update methods call FakeServer without that test, so it must be assigned before any update.
 * DisplayAchievements also logs when the platform controller reports Steam enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class ATSteamMethods : ATMethods
{
	public ATFakeSarver FakeServer;

	public ATSteamMethods ()
	{
	}

	public override void Ini ()
	{
		base.Ini ();
	}

	public override List<ATAchievements.Achievement> GetAllAchievements ()
	{
		// A missing server gives callers null, not an empty list, so callers must check for null.
		if (FakeServer) {
			return FakeServer.GetAllAchievements ();
		}
		return null;
	}

	public override ATAchievements.Achievement GetAchievement (string id)
	{
		if (FakeServer) {
			return FakeServer.GetAchievement (id);
		}

		return null;
	}


	public override void IncrementAchievement (string id, int numSteps)
	{
		// The base bookkeeping runs first, then the same id and step count are passed to
		// FakeServer.
		base.IncrementAchievement (id, numSteps);
		FakeServer.IncrementAchievement (id, numSteps);
		ATAchievements.Achievement achievement = FakeServer.GetAchievement (id);
		if (achievement != null && CYEPlatformController.Get ().SteamEnabled) {
		}
	}

	public override void RevealAchievement (string id)
	{
		base.RevealAchievement (id);
		FakeServer.RevealAchievement (id);
	}

	public override void SetStepsAchievement (string id, int numSteps)
	{
		base.SetStepsAchievement (id, numSteps);
		FakeServer.SetStepsAchievement (id, numSteps);
		ATAchievements.Achievement achievement = FakeServer.GetAchievement (id);
		if (achievement != null && CYEPlatformController.Get ().SteamEnabled) {
		}
	}

	public override void UnlockAchievement (string id)
	{
		base.UnlockAchievement (id);
		FakeServer.UnlockAchievement (id);

		if (CYEPlatformController.Get ().SteamEnabled) {
		}
	}

	public override void DisplayAchievements ()
	{
		base.DisplayAchievements ();
		if (CYEPlatformController.Get ().SteamEnabled) {
			Debug.Log ("CYEPlatformController.Get().SteamEnabled");
		}
	}
}
