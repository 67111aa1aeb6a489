/*
 * Keeps achievement state in the FakeServer component and mirrors changes to Unity's Social API.
 * Reads return null without a FakeServer, while writes call the base version, then FakeServer,
 * then report progress.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using System;



public class ATMacAppStoreMethods : ATMethods
{
	public ATFakeSarver FakeServer;
	
	public override void Ini()
	{
		base.Ini();

	}
	
	public override List<ATAchievements.Achievement> GetAllAchievements()
	{
		// Unity object truthiness is false when the reference is unassigned or destroyed.
		if(FakeServer)
			return FakeServer.GetAllAchievements();
		else
			return null;
	}
	
	public override ATAchievements.Achievement GetAchievement(string id)
	{
		if(FakeServer)
			return FakeServer.GetAchievement(id);
		else
			return null;
	}
	
	public override void IncrementAchievement(string id, int numSteps)
	{
		base.IncrementAchievement(id, numSteps);

		FakeServer.IncrementAchievement(id, numSteps);
		// Re-read after the increment so the reported percentage uses the updated step count.
		ATAchievements.Achievement achievement = FakeServer.GetAchievement(id);
		if (achievement != null)
		{
			// Casting to double avoids integer division; 3 of 4 steps reports 75 percent.
			Social.ReportProgress(id,(double) achievement.CurrentSteps/ (double)achievement.TotalSteps * 100f,(bool result) => {
				Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
			});
		}
	}

	public override void RevealAchievement(string id)
	{	
		base.RevealAchievement(id);

		// A reveal is recorded only in FakeServer and is not sent to Social.
		FakeServer.RevealAchievement(id);
	}

	public override void SetStepsAchievement(string id, int numSteps)
	{	
		base.SetStepsAchievement(id, numSteps);

		FakeServer.SetStepsAchievement(id, numSteps);
		ATAchievements.Achievement achievement = FakeServer.GetAchievement(id);
		if (achievement != null)
		{
			Social.ReportProgress(id,(double) achievement.CurrentSteps/ (double)achievement.TotalSteps * 100f,(bool result) => {
				Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
			});
		}
	}

	public override void UnlockAchievement(string id)
	{	
		base.UnlockAchievement(id);

		FakeServer.UnlockAchievement(id);
		
		// Unlocking reports a full 100 percent without reading the step counts.
		Social.ReportProgress(id, 100.0f, (bool result) => {
			Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
		});
	}
	
	public override void DisplayAchievements()
	{
		base.DisplayAchievements();
		
		Social.ShowAchievementsUI();
	}
}
