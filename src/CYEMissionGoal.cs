using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

//////////////////////////////////////////////
//
// CYEMissionGoal
//
// One goal of a battle, a component on the battle's objects. The mission controller lists
// the goals, saves the achieved ones under NameID and pays their Rewards; the world
// controller completes them when an army is wiped out. A goal with InTime must be achieved
// before its counter runs out, or, with CompleteAfterInTime, is achieved when it runs out.
// Each goal type is told apart by TypeHash == <Type>.GetMyHashType().
//
//////////////////////////////////////////////
public class CYEMissionGoal : MonoBehaviour
{
	/// <summary>
	/// The goal completed last, shown by the success splash.
	/// </summary>
	public static CYEMissionGoal LastCompletedGoal = null;

	public string NameID = string.Empty;
	public string Name = string.Empty;
	public string Description = string.Empty;

	public bool IsMainGoal = false;
	/// <summary>
	/// Goals are listed by ascending SortID, main goals first on a tie.
	/// </summary>
	public int SortID = 0;

	public List<CYEGoalReward> Rewards = new List<CYEGoalReward>();

	public CYE_PLAYER MyPlayer = CYE_PLAYER.PLAYER1;
	public CYE_PLAYER EnemyPlayer = CYE_PLAYER.PLAYER2;

	/// <summary>
	/// Seconds the goal has (0: no limit). InTimeCounter is the time left.
	/// </summary>
	public float InTime = 0;
	public bool CompleteAfterInTime = false;
	[HideInInspector]
	public float InTimeCounter = 0;

	public float TakeYourTime = 0;
	[HideInInspector]
	public float TakeYourTimeCounter = 0;

	public bool CanUseItems = true;
	// Set once MyPlayer has used an item (one that is gone at once, like booze, too).
	[HideInInspector]
	public bool WasItemUsed = false;
	public bool WithoutRecruiting = false;
	public int RequiredMaxPeoplePerSquad = 0;
	[HideInInspector]
	public int PeopleCountInMyBiggestSquad = 0;
	float LastMyPeopleCount = 0;

	/// <summary>
	/// Whether completing the goal during the battle shows the success splash.
	/// </summary>
	public bool ShowMessageBox = true;

	/// <summary>
	/// Dialogue or tutorial queued when the goal is completed.
	/// </summary>
	public CYEStuffToShow StuffToShowOnComplete;

	[HideInInspector]
	public bool Warning = false;
	[HideInInspector]
	public string ChallengeText = string.Empty;
	[HideInInspector]
	public string ChallengeTotalText = string.Empty;

	[HideInInspector]
	public bool IsCompleted = false;
	/// <summary>
	/// Achieved in an earlier attempt (found in the save).
	/// </summary>
	[HideInInspector]
	public bool WasCompleted = false;
	[HideInInspector]
	public bool CanBeAchieved = true;
	[HideInInspector]
	public bool PermanentlyCanBeAchieved = true;
	[HideInInspector]
	public bool PrevPermanentlyCanBeAchieved = true;
	[HideInInspector]
	public bool WasStart = false;

	[HideInInspector]
	public int TypeHash;

	public CYEMissionGoal()
	{
		TypeHash = GetType().Name.GetHashCode();
	}

	void Start()
	{
		Name = GetCompiledName();
		Description = Compile(Description);

		InTimeCounter = InTime;
		TakeYourTimeCounter = TakeYourTime;
		LastMyPeopleCount = CountMyPeople();
		StartGoal();
		WasStart = true;
	}

	/// <summary>
	/// The start of a goal type, run once before the goal counts as started.
	/// </summary>
	protected virtual void StartGoal()
	{
	}

	void Update()
	{
		if(!WasStart || IsCompleted || !PermanentlyCanBeAchieved || Time.timeScale <= 0)
			return;
		if(CYEWorldController.Get() && CYEWorldController.Get().FinishedGame)
			return;

		if(TakeYourTimeCounter > 0)
			TakeYourTimeCounter = Mathf.Max(0, TakeYourTimeCounter - Time.deltaTime);

		if(!CheckOptions())
		{
			SetPermanentlyCantBeAchieved();
			return;
		}

		if(InTime > 0 && InTimeCounter > 0)
		{
			InTimeCounter -= Time.deltaTime;
			if(InTimeCounter <= 0)
			{
				InTimeCounter = 0;
				if(!CompleteAfterInTime)
				{
					SetPermanentlyCantBeAchieved();
					return;
				}

				if(CanBeAchieved && SetIsCompleted())
					CheckCanShowStuff();
				return;
			}
		}

		UpdateGoal();
	}

	/// <summary>
	/// The check of a goal type, run every frame while the goal is open.
	/// </summary>
	protected virtual void UpdateGoal()
	{
	}

	/// <summary>
	/// Marks the goal completed. Returns false when it already was or can no longer be achieved.
	/// </summary>
	public bool SetIsCompleted()
	{
		if(IsCompleted || !PermanentlyCanBeAchieved)
			return false;

		// Reached before TakeYourTime has passed, or against its options: the goal is failed.
		if(TakeYourTimeCounter > 0 || !CheckOptions())
		{
			SetPermanentlyCantBeAchieved();
			return false;
		}

		IsCompleted = true;
		LastCompletedGoal = this;

		// A goal new to this battle asks the in-game UI for the success splash.
		if(ShowMessageBox && !WasCompleted && CYEIngameUI.Get())
			CYEIngameUI.Get().ShowFirstSuccessSplash = true;

		return true;
	}

	/// <summary>
	/// The goal was achieved in an earlier attempt.
	/// </summary>
	public void SetWasCompleted()
	{
		WasCompleted = true;
	}

	public void SetPermanentlyCantBeAchieved()
	{
		PrevPermanentlyCanBeAchieved = PermanentlyCanBeAchieved;
		PermanentlyCanBeAchieved = false;
		CanBeAchieved = false;
	}

	/// <summary>
	/// Queues the goal's dialogue or tutorial once the goal is completed.
	/// </summary>
	public void CheckCanShowStuff()
	{
		if(IsCompleted && StuffToShowOnComplete && CYEWorldController.Get())
			CYEWorldController.Get().QueueStuffToShow(StuffToShowOnComplete);
	}

	/// <summary>
	/// The name in the current language (Name may be a localization term) with the goal's
	/// numbers put in: {0} the time it has (InTime, else TakeYourTime) as mm:ss, {1}
	/// RequiredMaxPeoplePerSquad.
	/// </summary>
	public string GetCompiledName()
	{
		return Compile(Name);
	}

	string Compile(string text)
	{
		string localized = ScriptLocalization.Get(text);
		if(localized != string.Empty)
			text = localized;
		if(!text.Contains("{"))
			return text;

		float time = InTime > 0 ? InTime : TakeYourTime;
		int minutes = Mathf.FloorToInt(time / 60);
		string timeText = string.Format("{0:00}:{1:00}", minutes, Mathf.RoundToInt(time - minutes * 60));
		return string.Format(text, timeText, RequiredMaxPeoplePerSquad);
	}

	public void NotifyItemUsed(CYE_PLAYER player)
	{
		if(player == MyPlayer)
			WasItemUsed = true;
	}

	/// <summary>
	/// False once MyPlayer has broken one of the goal's options: used an item (CanUseItems off),
	/// gained people (WithoutRecruiting; a dummy item's squad does not count) or has a squad
	/// bigger than RequiredMaxPeoplePerSquad.
	/// </summary>
	bool CheckOptions()
	{
		CYEWorldController world = CYEWorldController.Get();
		if(!world)
			return true;

		if(!CanUseItems)
		{
			if(WasItemUsed)
				return false;
			foreach(CYEItem item in world.AllItems)
			if(item && item.OwnerPlayer == MyPlayer)
				return false;
		}

		if(RequiredMaxPeoplePerSquad > 0)
		{
			PeopleCountInMyBiggestSquad = 0;
			foreach(CYESquadController squad in world.AllSquads)
			if(IsMyRealSquad(squad))
				PeopleCountInMyBiggestSquad = Mathf.Max(PeopleCountInMyBiggestSquad, Mathf.CeilToInt(squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue));

			if(PeopleCountInMyBiggestSquad > RequiredMaxPeoplePerSquad)
				return false;
		}

		if(WithoutRecruiting)
		{
			// Fights and rounding only take people away; a whole person more is a recruit.
			float people = CountMyPeople();
			bool recruited = people - LastMyPeopleCount >= 1f;
			LastMyPeopleCount = people;
			if(recruited)
				return false;
		}

		return true;
	}

	float CountMyPeople()
	{
		float people = 0;
		if(CYEWorldController.Get())
		{
			foreach(CYESquadController squad in CYEWorldController.Get().AllSquads)
			if(IsMyRealSquad(squad))
				people += squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue;
		}
		return people;
	}

	bool IsMyRealSquad(CYESquadController squad)
	{
		if(!squad || squad.Player != MyPlayer)
			return false;

		foreach(CYEItem item in CYEWorldController.Get().AllItems)
		{
			CYEDummyItemController dummy = item ? item.GetComponent<CYEDummyItemController>() : null;
			if(dummy && dummy.MySquad == squad)
				return false;
		}
		return true;
	}
}
