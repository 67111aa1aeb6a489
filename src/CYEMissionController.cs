/*
 * Runs a battle's mission goals: it gathers every goal component in the scene, filters and sorts
 * them, records newly completed goals and their rewards into the saved battle state, and drives
 * the in-game challenge widgets and the goals summary panel. Start looks up the UI children and
 * calls LoadGoals, which builds AllGoals and Goals through UpdateGoals and
 * CheckIsSomeUnachievedMainGoal. From then on, LateUpdate rebuilds the challenge text every frame
 * until the summary has been shown. At battle end, ShowMissionSummary calls
 * UpdateGameStateAfterSummary, which records goals through UpdateMissionGoalsState and saves, and
 * then it submits analytics. IsSomeUnachievedMainGoal is shared state: while it is true,
 * additional goals stay out of Goals, and disabled main goals are still counted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Used as a scene singleton reached through Get. Its fields are filled in Awake and Start, so
/// other methods assume those have already run.
/// </summary>
public class CYEMissionController : MonoBehaviour
{
    /// <summary>
    /// Template that LoadGoals clones when no enabled main goal ends up in Goals. If it is left
    /// null, the battle runs without a main goal.
    /// </summary>
    public CYEMissionGoal DefaultMainGoal = null;

    [HideInInspector]
    public Text TimeText = null;

    GameObject PanelObject = null;
    [HideInInspector]
    public GameObject TimerPanelObject = null;
    [HideInInspector]
    public List<CYEGoalReward> TotalRewards = new List<CYEGoalReward>();
    /// <summary>
    /// Each inactive object here is activated once by ShowObjectsOnWinBattle, and then the list is
    /// emptied.
    /// </summary>
    public List<GameObject> ObjectsToShowOnWinBattle = new List<GameObject>();

    [HideInInspector]
    public bool WasShowMissionSummary;
    /// <summary>
    /// Gives LateUpdate one more refresh after the summary was processed. LateUpdate clears it.
    /// </summary>
    bool IsJustShowMissionSummary = false;
    /// <summary>
    /// Allows a single LateUpdate refresh after the game has finished, even while time is paused.
    /// </summary>
    bool WasFirstShowAfterFinishedGame = false;

    GameObject MissionGoalsPanel = null;
    Text HeaderText = null;
    GameObject GoalCompletedPanel = null;
    Text GoalCompletedDescriptionText = null;

    GameObject SummaryPanel = null;
    Text SummaryText = null;

    /// <summary>
    /// The three fixed summary slots: the main goal slot, then two additional slots. Start finds
    /// them by name and disables them, and ShowMissionSummary enables and fills them.
    /// </summary>
    Text MainGoalText = null;
    Text MainGoalDescText = null;
    Text AdditionalGoalText1 = null;
    Text AdditionalGoalDescText1 = null;
    Text AdditionalGoalText2 = null;
    Text AdditionalGoalDescText2 = null;

    [HideInInspector]
    public List<CYEMissionGoal> Goals = new List<CYEMissionGoal>();
    [HideInInspector]
    public CYEBattleState CurrentBattleState = null;
    [HideInInspector]
    public bool IsSomeUnachievedMainGoal = false;
    [HideInInspector]
    public bool WasFirstDisplay = false;
    /// <summary>
    /// Makes sure StuffToShowAfterMainLose is shown at most once.
    /// </summary>
    bool WasStuffToShowAfter = false;
	
    /// <summary>
    /// Looked up by name under SummaryPanel the first time the summary is filled, then cached.
    /// </summary>
    GameObject VictoryObjects = null;
    GameObject FailObjects = null;
    GameObject SummaryObjects = null;

    /// <summary>
    /// Icons, one per summary row, instantiated in Start. Awake empties the list so that Start
    /// builds a fresh set.
    /// </summary>
    List<GameObject> RespectObjects = new List<GameObject>();

    [HideInInspector]
    public bool IsJustAchievedSomeGoal = false;

    [HideInInspector]
    public bool IsEvenOneGoalAchieved = false;
    /// <summary>
    /// These flags refer to positions in the sorted Goals list, not to particular goals: index 0 is
    /// whichever goal sorts first.
    /// </summary>
    bool FirstGoalAchieved = false;
    bool SecondGoalAchieved = false;
    bool ThirdGoalAchieved = false;

    [HideInInspector]
    public CYEMissionGoal[] AllGoals = null;

    [HideInInspector]
    public bool BattleIsJustWon = false;

    /// <summary>
    /// Limits SubmitAnalytics to a single run. It is set even when no event was sent.
    /// </summary>
    bool WasAnalyticsSubmited = false;

    /// <summary>
    /// Scratch references that are reset for each summary row before its children are looked up.
    /// </summary>
    Image StickImage = null;
    Image HeadImage = null;

    /// <summary>
    /// Cached singleton. ResetInstance clears it so that the next Get searches the scene again.
    /// </summary>
    static CYEMissionController m_Instance = null;
    /// <summary>
    /// On the story map, while a story map controller exists, returns null without caching
    /// anything. Otherwise it finds the first controller in the scene and caches it. If none is
    /// found, FindObjectOfType returns null, and the search is tried again on the next call.
    /// </summary>
    public static CYEMissionController Get()
    {
        if (m_Instance == null)
        {
            if (CYEWorldController.IsStoryMap && CYEWorldController.Get() && CYEWorldController.Get().StoryMapController)
            {
                return null;
            }

            m_Instance = (CYEMissionController)FindObjectOfType(typeof(CYEMissionController));
        }

        return m_Instance;
    }

    public void ResetInstance()
    {
        m_Instance = null;
    }

    /// <summary>
    /// Runs before Start, taking the timer panel from the in-game UI so that Start can look up its
    /// children.
    /// </summary>
    void Awake()
    {
        BattleIsJustWon = false;

        TimerPanelObject = CYEIngameUI.Get().TimerPanelObject;

        // Empties the icon list so the count check in Start builds three new icons.
        RespectObjects.Clear();
    }

    // Use this for initialization
    void Start()
    {
        // The timer is optional. Without a timer panel, TimeText stays null, and LateUpdate skips
        // the timer display.
        if (TimerPanelObject)
        {
            PanelObject = TimerPanelObject.transform.FindChild("Panel").gameObject;
            TimeText = PanelObject.transform.FindChild("TimeText").GetComponent<Text>();
        }

        // Without an in-game UI, setup stops here and LoadGoals is never called, so Goals stays
        // empty and the summary methods do nothing.
        if (!CYEIngameUI.Get())
        {
            return;
        }

        MissionGoalsPanel = CYEIngameUI.Get().MissionGoalsPanel;
        if (MissionGoalsPanel)
        {
            var folder = MissionGoalsPanel.transform.FindChild("SimplePanel");
            // The goal-completed panel and its Goal text child are cached, and the panel starts
            // hidden.
            folder = MissionGoalsPanel.transform.FindChild("GoalCompletedPanel");
            if (folder)
            {
                GoalCompletedPanel = folder.gameObject;
            }
            if (GoalCompletedPanel)
            {
                var folder2 = folder.FindChild("Goal");
                if (folder2)
                {
                    GoalCompletedDescriptionText = folder2.GetComponent<Text>();
                }

                GoalCompletedPanel.SetActive(false);
            }

            // The summary panel is switched on while its children are set up and switched off
            // again once the icons are built.
            folder = MissionGoalsPanel.transform.FindChild("SummaryPanel");
            if (folder)
            {
                SummaryPanel = folder.gameObject;
            }
            if (SummaryPanel)
            {
                var folder2 = folder.FindChild("Summary");
                if (folder2)
                {
                    SummaryText = folder2.GetComponent<Text>();
                }

                SummaryPanel.SetActive(true);

                // These lookups have no null checks, so the summary panel must contain these named
                // children or Start throws.
                MainGoalText = SummaryPanel.transform.FindChild("MainGoalText").GetComponent<Text>();
                MainGoalText.enabled = false;
                MainGoalDescText = MainGoalText.transform.FindChild("MainGoalDescText").GetComponent<Text>();
                MainGoalDescText.enabled = false;
                AdditionalGoalText1 = SummaryPanel.transform.FindChild("AdditionalGoalText1").GetComponent<Text>();
                AdditionalGoalText1.enabled = false;
                AdditionalGoalDescText1 = AdditionalGoalText1.transform.FindChild("AdditionalGoalDescText1").GetComponent<Text>();
                AdditionalGoalDescText1.enabled = false;
                AdditionalGoalText2 = SummaryPanel.transform.FindChild("AdditionalGoalText2").GetComponent<Text>();
                AdditionalGoalText2.enabled = false;
                AdditionalGoalDescText2 = AdditionalGoalText2.transform.FindChild("AdditionalGoalDescText2").GetComponent<Text>();
                AdditionalGoalDescText2.enabled = false;

                folder = SummaryPanel.transform.FindChild("Header");
                if (folder)
                {
                    HeaderText = folder.gameObject.GetComponent<Text>();
                }

                // Icons are built only when the list is empty, so an already filled list keeps its
                // icons.
                if (RespectObjects.Count <= 0)
                {
                    // Three icons, one for each of the three goal text slots.
                    for (int i = 0; i < 3; i++)
                    {
                        GameObject respectObject = Instantiate(CYEIngameUI.Get().RespectObjectPrefab, Vector2.zero, Quaternion.identity);
                        if (respectObject)
                        {
                            // The icons stack down the left edge as squares of the prefab's
                            // height, starting 25 units below the anchors. For a height of 20,
                            // icon 0 spans y from -45 to -25 and icon 1 spans y from -65 to -45,
                            // both with x from 10 to 30.
                            float height = respectObject.transform.GetComponent<RectTransform>().sizeDelta.y;
                            float y = -25;
                            respectObject.transform.SetParent(SummaryPanel.transform);

                            respectObject.transform.GetComponent<RectTransform>().offsetMin = new Vector2(10, (y - i * height) - height);
                            respectObject.transform.GetComponent<RectTransform>().offsetMax = new Vector2(10 + height, y - i * height);
                            // SetParent keeps the world scale by default, which can leave a
                            // non-unit local scale, so the local scale is reset to 1.
                            respectObject.transform.localScale = new Vector3(1f, 1f, 1f);

                            RespectObjects.Add(respectObject);
                        }
                    }
                }

                SummaryPanel.SetActive(false);
            }
        }

        // Outside the story map, the battle state is loaded by the scene name. On the story map,
        // Update refreshes it every frame instead.
        if (!CYEWorldController.Get().StoryMapController)
        {
            CurrentBattleState = CYEWorldController.Get().GetBattleStateFromSave(Application.loadedLevelName, true);
        }

        // Must run after CurrentBattleState is set, because LoadGoals marks the goals already
        // recorded there as completed.
        LoadGoals();
    }

    /// <summary>
    /// Returns true when any active, enabled main goal has no matching NameID in
    /// state.AchievedGoals, and returns true for a null state. Unless real is set, the search runs
    /// only when HideAdditionalGoalsBeforeMain is on and otherwise returns false. With that flag on
    /// and a true result, every non-main goal is made unachievable, and also disabled if
    /// disableUnachieveable is set. Example: for main A and extra B, achieved {A} gives false,
    /// while achieved {} gives true and locks B.
    /// </summary>
    public static bool CheckIsSomeUnachievedMainGoal (CYEMissionGoal[] goals, CYEBattleState state, bool disableUnachieveable = false, bool real = false)
    {
        bool result = true;

        if (state != null)
        {
            result = false;

            if (real || CYEMainConfig.Get().GameplaySettings.HideAdditionalGoalsBeforeMain)
            {

                {
                    int goalCount = goals.Length;
                    for (int j = 0; j < goalCount; j++)
                    {
                        var goal = goals[j];
                        // Inactive or disabled goals are skipped, so they can never make the
                        // result true.
                        if (!goal.isActiveAndEnabled)
                        {
                            continue;
                        }

                        if (goal.IsMainGoal)
                        {
                            bool was = false;
                            // Matches by NameID with a linear scan, stopping at the first hit.
                            foreach (var acheiev in state.AchievedGoals)
                            {
                                if (acheiev.NameID == goal.NameID)
                                {
                                    was = true;
                                    break;
                                }
                            }

                            if (!was)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }

                // The lock applies to every non-main goal in the array, whatever its active state.
                // This happens even when the call came in with real set.
                if (result && CYEMainConfig.Get().GameplaySettings.HideAdditionalGoalsBeforeMain)
                {
                    int goalCount = goals.Length;
                    for (int j = 0; j < goalCount; j++)
                    {
                        var goal = goals[j];
                        if (!goal.IsMainGoal)
                        {
                            goal.PermanentlyCanBeAchieved = false;
                            goal.PrevPermanentlyCanBeAchieved = false;
                            goal.CanBeAchieved = false;

                            if (disableUnachieveable)
                            {
                                goal.enabled = false;
                            }
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Opens the goals panel in summary-only mode, pausing time and hiding the game panel. It does
    /// nothing when there are no goals or when the debug setting ShowMissionGoalsOnStart is off.
    /// </summary>
    public void DisplayGoals()
    {
        if (CYEGameStateController.ShowOtherLogs)
        {
            Debug.Log("DisplayGoals()");
        }

        if (Goals.Count <= 0 ||
            !CYEMainConfig.Get().DebugSettings.ShowMissionGoalsOnStart)
        {
            return;
        }

        MissionGoalsPanel.SetActive(true);

        Time.timeScale = 0;
        CYEIngameUI.Get().SetGamePanelActive(false);

        ShowMissionSummary(true);
    }

    /// <summary>
    /// Runs once only. It marks the first display as done and clears CanShowGoalsOnStart, even when
    /// DisplayGoals returned early.
    /// </summary>
    public void FirstDisplayGoals()
    {
        if (!WasFirstDisplay)
        {
            DisplayGoals();
            WasFirstDisplay = true;

            CYEGameStateController.Get().GameState.CanShowGoalsOnStart = false;
        }
    }

    /// <summary>
    /// Recomputes IsSomeUnachievedMainGoal from AllGoals, which may lock additional goals as a side
    /// effect. It then appends each enabled goal from AllGoals whose NameID is not yet in the list,
    /// leaving out non-main goals while a main goal is open, and sorts the result. Entries already
    /// in the list are kept, so callers clear it first when they want a fresh set.
    /// </summary>
    public void UpdateGoals(List<CYEMissionGoal> goals2update)
    {
        IsSomeUnachievedMainGoal = CheckIsSomeUnachievedMainGoal(AllGoals, CurrentBattleState);

        foreach (var goal in AllGoals)
        {
            // Checks enabled rather than isActiveAndEnabled, so goals on inactive objects can
            // still enter the list.
            if (!goal.enabled)
            {
                continue;
            }

            if (IsSomeUnachievedMainGoal && !goal.IsMainGoal)
            {
                continue;
            }

            bool add = true;
            foreach (var g in goals2update)
            {
                if (g.NameID == goal.NameID)
                {
                    add = false;
                    break;
                }
            }

            if (add)
            {
                goals2update.Add(goal);
            }
        }

        // List.Sort is not stable, so goals that compare equal may end up in either order.
        CYEMissionController.CompareMissionGoal comparer = new CYEMissionController.CompareMissionGoal();
        goals2update.Sort(comparer);
    }

    /// <summary>
    /// Rebuilds AllGoals and Goals from the scene and adds a clone of DefaultMainGoal when no
    /// enabled main goal is present. It then locks additional goals if a main goal is open and
    /// marks goals recorded in the battle state as completed. Returns true when the goals panel
    /// exists and at least one goal was counted.
    /// </summary>
    public bool LoadGoals()
    {
        AllGoals = FindObjectsOfType<CYEMissionGoal>();

        Goals.Clear();

        UpdateGoals(Goals);

        bool is_main_goal_found = false;
        // isActiveAndEnabled also excludes goals whose GameObject is inactive, so such a main goal
        // does not count as found.
        foreach (var goal in Goals)
        {
            if (!goal.isActiveAndEnabled)
            {
            }
            else if (goal.IsMainGoal)
            {
                is_main_goal_found = true;
                break;
            }
        }

        if (Goals.Count <= 0 || !is_main_goal_found)
        {
            if (DefaultMainGoal)
            {
                CYEBattleDescription battle_info = FindObjectOfType<CYEBattleDescription>();

                CYEMissionGoal newMainGoal = null;

                // Instantiate clones the whole GameObject. When a battle description exists, the
                // component is copied onto it, and the clone is destroyed immediately rather than
                // at the end of the frame, so the rescan below finds only the copy.
                CYEMissionGoal goalCopy = Instantiate(DefaultMainGoal);
                if (battle_info)
                {
                    newMainGoal = CYECloneComponent.CopyComponent(goalCopy, battle_info.gameObject) as CYEMissionGoal;
                    DestroyImmediate(goalCopy.gameObject);
                }
                else
                {
                    newMainGoal = goalCopy;
                }

                // Rescans the scene so the added main goal becomes part of AllGoals and Goals.
                AllGoals = FindObjectsOfType<CYEMissionGoal>();

                Goals.Clear();

                UpdateGoals(Goals);
            }
        }

        {
            CheckIsSomeUnachievedMainGoal(AllGoals, CurrentBattleState);
        }

        // Runs on the filtered list with disableUnachieveable set. While a main goal is open and
        // the config flag is on, the additional goals in Goals are also disabled.
        IsSomeUnachievedMainGoal = CheckIsSomeUnachievedMainGoal(Goals.ToArray(), CurrentBattleState, true);

        if (MissionGoalsPanel && Goals.Count > 0)
        {
            int count = 0;

            foreach (var goal in Goals)
            {
                // A disabled goal is made fully unachievable and not counted, unless it is a main
                // goal while some main goal is still unachieved. Such a main goal keeps counting.
                if (!goal.isActiveAndEnabled)
                {
                    if (!IsSomeUnachievedMainGoal || !goal.IsMainGoal)
                    {
                        goal.PermanentlyCanBeAchieved = false;
                        goal.PrevPermanentlyCanBeAchieved = false;
                        goal.CanBeAchieved = false;

                        continue;
                    }
                }

                bool was = false;
                if (CurrentBattleState != null)
                {
                    foreach (var acheiev in CurrentBattleState.AchievedGoals)
                    {
                        if (acheiev.NameID == goal.NameID)
                        {
                            was = true;
                            break;
                        }
                    }
                }

                // A goal already present in the saved achieved list is marked as completed before
                // play starts.
                if (was)
                {
                    goal.SetWasCompleted();
                }

                count++;
            }

            if (count > 0)
            {
                return true;
            }
        }

        return false;
    }
	
	/// <summary>
	/// Reports each goal completed during this play once: it clears ShowMessageBox so the same goal
	/// is not reported again. It also returns true while the goal-completed panel is open. Goals
	/// are scanned only while time runs and the goals panel exists.
	/// </summary>
	public bool CheckIsSomeGoalCompleted()
	{
        if ((Goals != null) && (Time.timeScale > 0) && (MissionGoalsPanel))
        {
            foreach (var goal in Goals)
            {
                if (!goal)
                {
                    continue;
                }

                // The usual filter: disabled goals are skipped, except main goals while a main
                // goal is still unachieved.
                if (!goal.isActiveAndEnabled && (!IsSomeUnachievedMainGoal || !goal.IsMainGoal))
                {
                    continue;
                }

                if (!goal.WasCompleted && goal.IsCompleted && goal.ShowMessageBox)
                {
                    goal.ShowMessageBox = false;
                    return true;
                }
            }
        }

        if (GoalCompletedPanel && GoalCompletedPanel.GetActive())
            return true;

        return false;
	}
	
	/// <summary>
	/// Sends Unity Analytics custom events once, and only in single-player battles off the story
	/// map. It can send victory or defeat, then one failedGoal event per goal never achieved and
	/// one achievedGoal event per goal achieved now. Each goal event is keyed by the battle ID and
	/// the goal ID joined with a hyphen.
	/// </summary>
	public void SubmitAnalytics()
	{
		if (WasAnalyticsSubmited || CYEWorldController.Get().StoryMapController || CYEWorldController.Get().IsMultiplayer() || CYEGameStateController.IsLocalMultiplayer())
		{
			return;
		}
		
		if (CurrentBattleState != null && CYEGameStateController.Get().CurrentCampaign != null)
		{
            if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
		        Debug.Log ("=== Analytics === START");
			
			string GoalsListStr = string.Empty;
			int count = 0;
			int count_real = 0;
			
			List <string> NowAcheviedGoalIDs = new List<string>();
			List <string> WasAcheviedGoalIDs = new List<string>();
			List <string> NeverAcheviedGoalIDs = new List<string>();
			List <string> AllGoals = new List<string>();
			
			foreach (var goal in Goals)
			{
				if (!goal.enabled) continue;
				
				// count_real counts the enabled goals and is the total that the victory and defeat
				// checks compare against.
				count_real++;
				
                if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
				    Debug.Log (count + " " + goal.GetCompiledName());
				
				bool was = false;
				bool WasAddedToInitialList = false;
				
				// Earlier achievements are read from the world controller's BattleState. A goal
				// found there is never reported as never achieved.
				if (CYEWorldController.Get().BattleState != null)
				{
					foreach (var acheiev in CYEWorldController.Get().BattleState.AchievedGoals)
					{
						if (acheiev.NameID == goal.NameID)
						{
                            if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
						        Debug.Log (count + " was acheived");
							
							WasAcheviedGoalIDs.Add(goal.NameID);
							was = true;
							break;
						}
					}
				}
				
				if (goal && goal.isActiveAndEnabled)
				{
					// A goal counts as achieved now when it is completed and still permanently
					// achievable. Any other goal that was not recorded earlier goes to the
					// never-achieved list. A goal recorded earlier but not achieved now goes to
					// neither list.
					if (goal.PermanentlyCanBeAchieved && goal.IsCompleted)
					{
                        if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
						    Debug.Log (count + " is acheived");
						
						NowAcheviedGoalIDs.Add(goal.NameID);
						
						if (GoalsListStr != string.Empty)
						{
							GoalsListStr += ", ";
						}
						
						GoalsListStr += goal.NameID;
					}
					else if (!was)
					{
						NeverAcheviedGoalIDs.Add(goal.NameID);
					}
				}
				
				count++;
			}
			
			// Example with three enabled goals: the main goal achieved now and two others failed
			// gives 1 achieved now and 2 never achieved, which is fewer than 3, so victory is sent
			// if BattleIsJustWon is set.
			if (BattleIsJustWon && NowAcheviedGoalIDs.Count > 0 && NeverAcheviedGoalIDs.Count < count_real)
			{
                if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
                {
				    Debug.Log ("eventName: victory");
				    Debug.Log ("battle_id: " + CurrentBattleState.NameID);
                }
				
				AnalyticsResult result = Analytics.CustomEvent("victory", new Dictionary<string, object> {
					{ "battle_id", CurrentBattleState.NameID }
				});
				
                if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
				    Debug.Log ("result: " + result);

                if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
				    Debug.Log (string.Empty);
			}
			
			
			// Defeat requires every enabled goal to be never achieved and none to be achieved now.
			// Victory needs at least one goal achieved now, so the two events cannot both fire.
			if (NeverAcheviedGoalIDs.Count >= count_real && NowAcheviedGoalIDs.Count <= 0)
			{
                if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
                {
				    Debug.Log ("eventName: defeat");
				    Debug.Log ("battle_id: " + CurrentBattleState.NameID);
                }
				
				AnalyticsResult result = Analytics.CustomEvent("defeat", new Dictionary<string, object> {
					{ "battle_id", CurrentBattleState.NameID }
				});
				
                if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
				    Debug.Log ("result: " + result);

                if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
				    Debug.Log (string.Empty);
			}
			
			
			if (NeverAcheviedGoalIDs.Count > 0)
			{
                if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
				    Debug.Log ("neverAcheviedGoalID");
				
				foreach (var goal in NeverAcheviedGoalIDs)
				{
                    if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
					    Debug.Log ("eventName: failedGoal");
					
					string goal_and_battle_id = CurrentBattleState.NameID + "-" + goal;
					
                    if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
					    Debug.Log ("battle_and_goal_id: " + goal_and_battle_id);
					
					AnalyticsResult result = Analytics.CustomEvent("failedGoal", new Dictionary<string, object> {
						{ "battle_and_goal_id", goal_and_battle_id }
					});
					
                    if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
					    Debug.Log ("result: " + result);

                    if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
					    Debug.Log (string.Empty);
				}
			}
			
			if (NowAcheviedGoalIDs.Count > 0)
			{
                if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
				    Debug.Log ("nowAcheviedGoalIDs");
				
				foreach (var goal in NowAcheviedGoalIDs)
				{
                    if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
					    Debug.Log ("eventName: achievedGoal");
					
					string goal_and_battle_id = CurrentBattleState.NameID + "-" + goal;
					
                    if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
					    Debug.Log ("battle_and_goal_id: " + goal_and_battle_id);
					
					AnalyticsResult result = Analytics.CustomEvent("achievedGoal", new Dictionary<string, object> {
						{ "battle_and_goal_id", goal_and_battle_id }
					});
					
                    if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
					    Debug.Log ("result: " + result);

                    if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
					    Debug.Log (string.Empty);
				}
			}

            if (CYEMainConfig.Get().DebugSettings.ShowAnalyticsLogs)
			    Debug.Log ("=== Analytics === END");
		}

		// Set outside the block, so a call without a battle state or campaign also uses up the
		// single submission.
		WasAnalyticsSubmited = true;
	}
	
	/// <summary>
	/// When only_show is false, this is the end-of-battle path. On the first call that processes
	/// the battle, it opens the pause panel, focuses the campaign map button on a win or the
	/// try-again button otherwise, hides the resume button and submits analytics. Later calls
	/// return false. When only_show is true, it fills the summary panel without saving anything.
	/// </summary>
	public bool ShowMissionSummary(bool only_show = false)
	{
		if (CYEGameStateController.ShowOtherLogs)
		{
			Debug.Log ("ShowMissionSummary: only_show = " + only_show);
		}
		
		if (!only_show)
		{
			if (UpdateGameStateAfterSummary())
			{
				CYEIngameUI.Get().SetPausePanelActive(true);
				CYEIngameUI.Get().OnIngameMenuShow();

				CYEIngameUI.Get().SetGamePanelActive(false);

				if (EventSystem.current)
				{
					if (CYEWorldController.Get().GameResult == CYE_GAMERESULTTYPE.PLAYER1WINS)
					{
						EventSystem.current.SetSelectedGameObject(CYEIngameUI.Get().GetCampaignMapButton());
					}
					else
					{
						EventSystem.current.SetSelectedGameObject(CYEIngameUI.Get().GetTryAgainButton());
					}
				}

				Transform ResumeButton = CYEIngameUI.Get().SimplePanelInPausePanel.transform.FindChild("BackToBattleButton");
				if (ResumeButton)
				{
					ResumeButton.gameObject.SetActive(false);
				}
				
				SubmitAnalytics();
				
				return true;
			}
			
			return false;
		}
		
		// Needs goals, the goals panel and a closed summary panel. If the summary is already open,
		// the method falls through to the final return true.
		if (Goals.Count > 0 && MissionGoalsPanel && !SummaryPanel.GetActive())
		{
			if (!WasShowMissionSummary || only_show)
			{
				if (!only_show)
				{
					WasShowMissionSummary = true;
					IsJustShowMissionSummary = true;
				}

				if (SummaryObjects == null)
				{
					SummaryObjects = SummaryPanel.transform.FindChild("SummaryObjects").gameObject;
				}

				if (VictoryObjects == null)
				{
					VictoryObjects = SummaryPanel.transform.FindChild("VictoryObjects").gameObject;
				}
				
				if (FailObjects == null)
				{
					FailObjects = SummaryPanel.transform.FindChild("FailObjects").gameObject;
				}

				if (only_show)
				{
					VictoryObjects.SetActive(false);
					FailObjects.SetActive(false);
					SummaryObjects.SetActive(true);

					HeaderText.text = "Mission Summary";
				}
				else if (CYEWorldController.Get().GameResult == CYE_GAMERESULTTYPE.PLAYER1WINS)
				{
					VictoryObjects.SetActive(true);
					FailObjects.SetActive(false);
					SummaryObjects.SetActive(false);
					
					HeaderText.text = "Victory!";
				}
				else
				{
					VictoryObjects.SetActive(false);
					FailObjects.SetActive(true);
					SummaryObjects.SetActive(false);
					
					HeaderText.text = "Fail";
				}

				// Pauses the game while the summary is on screen. Update also keeps timeScale at 0
				// for as long as the goals panel is active.
				Time.timeScale = 0;

                foreach (var g in RespectObjects)
                {
                    g.SetActive(false);
                }

                bool was_unachieving = IsSomeUnachievedMainGoal;

                if (!only_show)
                {
                    CYEMissionController.Get().UpdateMissionGoalsState();
                }

                // Rows are built from every scene goal, so additional goals hidden during play
                // also appear. UpdateGoals adds nothing here, because every goal is already
                // present by NameID, but it sorts the list and recomputes
                // IsSomeUnachievedMainGoal. The earlier value of that field is restored right
                // after.
                List<CYEMissionGoal> LastGoals = new List<CYEMissionGoal>();
                {
                    LastGoals.Clear();
                    foreach (var goal in Goals)
                    {
                        goal.enabled = true;
                    }

                    foreach (var goal in AllGoals)
                    {
                        LastGoals.Add(goal);
                    }

                    bool wasupdate = IsSomeUnachievedMainGoal;
                    UpdateGoals(LastGoals);
                    IsSomeUnachievedMainGoal = wasupdate;
                }

                CYEIngameUI.Get().SetGamePanelActive(false);
				MissionGoalsPanel.SetActive(true);

                if (SummaryPanel)
                {
				    SummaryPanel.SetActive(true);
                }

                if (GoalCompletedPanel)
                {
				    GoalCompletedPanel.SetActive(false);
                }

				// The plain-text summary below is rebuilt, but its object stays hidden.
				SummaryText.text = string.Empty;
				SummaryText.gameObject.SetActive(false);

				if (MissionGoalsPanel && LastGoals.Count > 0)
				{
					int count = 0;
					
					foreach (var goal in LastGoals)
					{
                        if (!goal.isActiveAndEnabled)
                        {
                        }
						else
						{
							bool was = false;
							if (CurrentBattleState != null)
							{
								foreach (var acheiev in CurrentBattleState.AchievedGoals)
								{
									if (acheiev.NameID == goal.NameID)
									{
										was = true;
										break;
									}
								}
							}
							
							// Row colour is white by default, red when the goal is no longer
							// achievable and not complete, and yellow when WasCompleted is set.
							Color color = new Color (1f, 1f, 1f, 1f);
							if (!goal.PermanentlyCanBeAchieved && !goal.IsCompleted)
							{
								color = new Color (1f, 0f, 0f, 1f);
							}
							else if (goal.WasCompleted)
							{
								color = new Color (1f, 1f, 0f, 1f);
							}
                            // Only the first three shown rows get an icon. The head image is shown
                            // only when the goal is completed now and is also recorded in the
                            // battle state.
                            if (count < RespectObjects.Count)
                            {
                                GameObject resp = RespectObjects[count];
                                if (resp)
                                {
                                    resp.SetActive(true);

                                    StickImage = null;
                                    HeadImage = null;

                                    Transform folder = resp.transform.FindChild("StickImage");
                                    if (folder)
                                    {
                                        StickImage = folder.GetComponent<Image>();
                                    }

                                    folder = resp.transform.FindChild("HeadImage");
                                    if (folder)
                                    {
                                        HeadImage = folder.GetComponent<Image>();
                                    }

                                    if (HeadImage)
                                    {
                                        HeadImage.enabled = goal.IsCompleted && was;
                                    }
                                    if (StickImage)
                                    {
                                        StickImage.GetComponent<Image>().color = color;
                                    }
                                    if (HeadImage)
                                    {
                                        HeadImage.GetComponent<Image>().color = color;
                                    }
                                }
                            }

							count++;

							// Rows are separated by newlines. Braces mark goals with WasCompleted
							// set and brackets mark the others, with a plus or minus for
							// completion. For example, a main goal recorded earlier and still
							// complete reads "{+} " followed by its description.
							if (count > 1)
							{
								SummaryText.text += "\n";
							}

							if (goal.WasCompleted)
							{
								SummaryText.text += goal.IsCompleted ? "{+} " : "{-} ";
							}
							else
							{
								SummaryText.text += goal.IsCompleted ? "[+] " : "[-] ";
							}
							SummaryText.text += goal.Description;

							// The first three rows map to the slots: a main goal always goes to
							// the main slot, row 2 to the first additional slot, and row 3 to the
							// second. A non-main goal in row 1 gets no slot.
							if (count <= 3)
							{
								Text text = null;
								Text textDesc = null;
								
								if (goal.IsMainGoal)
								{
									text = MainGoalText;
									textDesc = MainGoalDescText;
								}
								else if (count == 2)
								{
									text = AdditionalGoalText1;
									textDesc = AdditionalGoalDescText1;
								}
								else if (count == 3)
								{
									text = AdditionalGoalText2;
									textDesc = AdditionalGoalDescText2;
								}
                            
								
								if (text)
								{
                                    // With HideAdditionalGoalsBeforeMain on, an unrecorded
                                    // additional goal shows as a cyan locked placeholder until a
                                    // won battle state exists with no main goal open. The continue
                                    // skips the normal name and description.
                                    if (CYEMainConfig.Get().GameplaySettings.HideAdditionalGoalsBeforeMain)
                                    {
                                        if (CurrentBattleState == null || !CurrentBattleState.WasWon || IsSomeUnachievedMainGoal)
                                        {
                                            if (!goal.IsMainGoal && !was)
                                            {
                                                text.enabled = true;
								                text.text = "Additional Locked Goal";
                                                text.color = Color.cyan;

								                if (textDesc)
								                {
                                                    textDesc.enabled = true;
									                textDesc.text = "???";
                                                    textDesc.color = Color.cyan;
								                }

                                                continue;
                                            }
                                        }
                                    }

									text.enabled = true;
									text.text = goal.Name;
									text.color = color;
									
									if (textDesc)
									{
										textDesc.enabled = true;
										textDesc.text = goal.Description;
										textDesc.color = color;
									}
								}
							}
						}
					}
				}
				
				return true;
			}
		}
		
		// Also returns true when the summary panel is already showing, so a repeated request
		// counts as handled.
		if (SummaryPanel && SummaryPanel.GetActive ())
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Runs only on the first call with goals present, guarded by WasShowMissionSummary. It records
	/// completed goals and rewards, re-enables every goal, shows only the win or lose variant of
	/// the pause panel, then updates statistics and saves. Returns true only on that first run.
	/// </summary>
	public bool UpdateGameStateAfterSummary()
	{
		if (Goals.Count > 0 && !WasShowMissionSummary)
		{
			if (CYEGameStateController.ShowOtherLogs)
			{
				Debug.Log ("UpdateGameStateAfterSummary");
			}

			WasShowMissionSummary = true;
			IsJustShowMissionSummary = true;

			// Recording has to come before SaveState so that new achievements and reward totals
			// are written.
			CYEMissionController.Get().UpdateMissionGoalsState();

			foreach (var goal in Goals)
			{
				goal.enabled = true;
			}
			
			if (CYEWorldController.Get().GameResult == CYE_GAMERESULTTYPE.PLAYER1WINS)
			{
                if (CYEIngameUI.Get().PP_PauseAfterGoalWonOnly)
                {
                    CYEIngameUI.Get().PP_PauseAfterGoalWonOnly.SetActive(false);
                }
                if (CYEIngameUI.Get().PP_PauseOnly)
                {
				    CYEIngameUI.Get().PP_PauseOnly.SetActive(false);
                }
                if (CYEIngameUI.Get().PP_WinOnly)
                {
				    CYEIngameUI.Get().PP_WinOnly.SetActive(true);
                }
                if (CYEIngameUI.Get().PP_LoseOnly)
                {
				    CYEIngameUI.Get().PP_LoseOnly.SetActive(false);
                }
			}
			else
			{
                if (CYEIngameUI.Get().PP_PauseAfterGoalWonOnly)
                {
                    CYEIngameUI.Get().PP_PauseAfterGoalWonOnly.SetActive(false);
                }
                if (CYEIngameUI.Get().PP_PauseOnly)
                {
				    CYEIngameUI.Get().PP_PauseOnly.SetActive(false);
                }
                if (CYEIngameUI.Get().PP_WinOnly)
                {
				    CYEIngameUI.Get().PP_WinOnly.SetActive(false);
                }
                if (CYEIngameUI.Get().PP_LoseOnly)
                {
				    CYEIngameUI.Get().PP_LoseOnly.SetActive(true);
                }
			}
			
			CYEGameStateController.Get().UpdateStatisticsAfterBattle();
			
			CYEGameStateController.Get().SaveState();

			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns false when Goals is empty or as soon as one counted goal is incomplete, and true
	/// otherwise. A list whose goals are all filtered out also gives true.
	/// </summary>
	public bool CheckThatAllGoalsAreCompleted()
	{
		if (Goals.Count <= 0)
		{
			return false;
		}
		
		int completed = 0;
		int used_goals = 0;

        foreach(var goal in Goals)
        {
            if (!goal)
            {
                continue;
            }

            // The same filter as in CheckIsSomeGoalCompleted.
            if (!goal.isActiveAndEnabled && (!IsSomeUnachievedMainGoal || !goal.IsMainGoal))
            {
                continue;
            }

            used_goals += 1;

            if (goal.IsCompleted)
			{
				completed++;
			}

			if (!goal.IsCompleted)
			{
				return false;
			}
		}
		
		if (completed >= Goals.Count)
		{
			return true;
		}

        return true;
	}

    /// <summary>
    /// Checks main goals in real mode against the saved achieved list, so a main goal counts only
    /// after UpdateMissionGoalsState has recorded it. With no battle state, the static check
    /// returns true, so this returns false. With the config flag on, it may lock additional goals
    /// as a side effect.
    /// </summary>
    public bool CheckThatAllMainGoalsAreCompleted()
    {
        if (Goals.Count <= 0)
        {
            return false;
        }

        bool was = IsSomeUnachievedMainGoal;
        bool isSomeUnachieved = CheckIsSomeUnachievedMainGoal(AllGoals, CurrentBattleState, false, true);
        IsSomeUnachievedMainGoal = was;

        return !isSomeUnachieved;
    }
	
	/// <summary>
	/// For each goal in Goals that is completed now, not WasCompleted and not yet present by
	/// NameID, appends a state entry and applies rewards. Respect and Beer quantities are cast to
	/// int and added to both the battle totals and the campaign; other reward names are ignored.
	/// Calling it again does not add a goal twice, because of the NameID check. It also sets the
	/// positional achieved flags.
	/// </summary>
	public void UpdateMissionGoalsState()
	{
		if (CYEGameStateController.ShowOtherLogs)
		{
			Debug.Log ("UpdateMissionGoalsState: " + CurrentBattleState);
		}
		
		if (CurrentBattleState == null)
		{
			return;
		}
		
		// A missing list is created first, so the check and the append below never run on null.
		if (CurrentBattleState.AchievedGoals == null)
		{
			CurrentBattleState.AchievedGoals = new List<CYEMissionGoalState>();
		}

		if (CurrentBattleState.AchievedGoals != null)
		{
			int j = 0;
			foreach (var goal in CYEMissionController.Get().Goals)
			{
				if (goal.IsCompleted)
				{
					if (!IsEvenOneGoalAchieved)
					{
                        if (CYEIngameUI.Get() && CYEIngameUI.Get().PP_PauseAfterGoalWonOnly)
                        {
                            if (CYEIngameUI.Get().PP_PauseOnly)
                            {
                                CYEIngameUI.Get().PP_PauseOnly.SetActive(false);
                            }

                            CYEIngameUI.Get().PP_PauseAfterGoalWonOnly.SetActive(true);
                        }
					}
					IsEvenOneGoalAchieved = true;
					
					// j advances for every goal in Goals, completed or not, so index 1 always
					// means the second goal in sorted order.
					if (j == 0) FirstGoalAchieved = true;
					if (j == 1) SecondGoalAchieved = true;
					if (j == 2) ThirdGoalAchieved = true;
				}
				
				j++;
			
				if (goal.IsCompleted && !goal.WasCompleted)
				{
					bool was = false;
					foreach (var acheiev in CurrentBattleState.AchievedGoals)
					{
						if (acheiev.NameID == goal.NameID)
						{
							was = true;
							break;
						}
					}
					
					if (!was)
					{
						CYEMissionGoalState newGoal = new CYEMissionGoalState();
						newGoal.NameID = goal.NameID;
						
						IsJustAchievedSomeGoal = true;

                        // With the config flag off, recording any new goal marks the battle as
                        // won. With the flag on, SetWon is not called here.
                        if (!CurrentBattleState.WasWon && !CYEMainConfig.Get().GameplaySettings.HideAdditionalGoalsBeforeMain)
                        {
						    CurrentBattleState.SetWon();
                        }

						CurrentBattleState.AchievedGoals.Add(newGoal);
						
						if (CYEGameStateController.ShowOtherLogs)
						{
							Debug.Log("CurrentBattleState.AchievedGoals.Add: " + goal.NameID);
							Debug.Log("TotalRewards: " + goal.Rewards.Count);
						}
						
						if (goal.Rewards.Count > 0)
						{
							foreach (var reward in goal.Rewards)
							{
								if (reward.Name == "Respect")
								{
									CurrentBattleState.ObtainedRespectPoints += (int)reward.Quantity;
									CYEGameStateController.Get().CurrentCampaign.RespectPoints += (int)reward.Quantity;
								}
								else if (reward.Name == "Beer")
								{
									CurrentBattleState.BeersToEarn += (int)reward.Quantity;
									CYEGameStateController.Get().CurrentCampaign.BeerCount += (int)reward.Quantity;
								}
							}
						}
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// On the story map, the battle state follows the campaign's currently selected battle
		// every frame, and is null when no battle is selected.
		if (CYEWorldController.IsStoryMap && CYEWorldController.Get() && CYEWorldController.Get().StoryMapController)
		{
			if (CYEGameStateController.Get().CurrentCampaign.CurrentBattleNameID != null && CYEGameStateController.Get().CurrentCampaign.CurrentBattleNameID != string.Empty)
			{
				CurrentBattleState = CYEWorldController.Get().GetBattleStateFromSave(CYEGameStateController.Get().CurrentCampaign.CurrentBattleNameID, true);
			}
			else
			{
				CurrentBattleState = null;
			}
		}

        // Keeps the game paused for as long as the goals panel is showing, overriding anything
        // that resumed time in the meantime.
        if (MissionGoalsPanel && MissionGoalsPanel.GetActive())
        {
            Time.timeScale = 0;
        }
    }
	
	// Update is called once per frame
	void LateUpdate()
	{
        // Win objects are shown before the early returns below, so they appear even in multiplayer
        // or while a splash is up.
        if (BattleIsJustWon)
        {
            ShowObjectsOnWinBattle();
        }

        if (CYEIngameUI.Get())
        {
            // While a success or failure splash is showing, the challenge UI is left as it is.
            if (CYEIngameUI.Get().SuccessSplash.GetActive() || CYEIngameUI.Get().FailureSplash.GetActive())
			    return;
        }

		if (CYEWorldController.Get().IsMultiplayer() || CYEGameStateController.IsLocalMultiplayer())
		{
			return;
		}
		
		// The refresh runs every frame until the summary has been processed, once more right after
		// that, and once after the game finishes.
		if (!WasShowMissionSummary || IsJustShowMissionSummary)
		{
			// Refreshes while time runs and the victory-screen countdown is zero or has reached
			// its limit, or once after the game has finished, even when paused.
			if ((Time.timeScale > 0 &&
				 (!CYEIngameUI.Get() || CYEIngameUI.Get().CurrentTimeToShowVictoryScreen <= 0.0f || CYEIngameUI.Get().CurrentTimeToShowVictoryScreen >= CYEIngameUI.Get().TimeToShowVictoryScreen)) ||
				(CYEWorldController.Get().FinishedGame && !WasFirstShowAfterFinishedGame))
			{
				IsJustShowMissionSummary = false;

				if (CYEWorldController.Get().FinishedGame)
				{
					WasFirstShowAfterFinishedGame = true;
				}

				bool was_unachieving = false;
				int count = 0;

                // main_completed becomes false if any main goal is neither completed now nor
                // completed earlier.
                bool main_completed = true;
                int challenge_index = 0;
                foreach (var go in Goals)
                {
                    if (go.IsMainGoal && !go.WasCompleted && !go.IsCompleted)
                    {
                        main_completed = false;
                        break;
                }
                }

                float text_stamp_time = 0f;
                float text_stamp_time_count = 0f;

                float text_threat_time_stamp = -1;
                float text_threat_time_stamp_count = -1;

				// The first pass picks the timer to show and the nearest deadline. Among
				// achievable goals, text_stamp_time takes the largest running TakeYourTime or
				// InTime, and text_threat_time_stamp the smallest InTime whose counter runs, or
				// -1. Example: InTime 120 with counter 30 and InTime 300 with counter 50 give a
				// stamp of 300 with count 50, and a threat of 120.
				foreach (var goal in Goals)
				{
					if (!goal.isActiveAndEnabled && (!IsSomeUnachievedMainGoal || !goal.IsMainGoal))
					{
						continue;
					}
					
					if (goal.IsCompleted) continue;
					
					count++;

					if (goal.CanBeAchieved)
					{
						// was_unachieving records that some incomplete counted goal can still be
						// achieved, which the end-of-battle check below reads.
						was_unachieving = true;

						if (!IsSomeUnachievedMainGoal || goal.IsMainGoal)
						{
                            if (!goal.IsCompleted && goal.CanBeAchieved && goal.PermanentlyCanBeAchieved)
						{
                            if (goal.TakeYourTime > 0f && goal.TakeYourTimeCounter > 0f && goal.TakeYourTime > text_stamp_time)
                            {
                                text_stamp_time = goal.TakeYourTime;
                                text_stamp_time_count = Mathf.Max(goal.TakeYourTimeCounter, 0);
                            }
                            else if (goal.InTime > text_stamp_time)
                            {
                                text_stamp_time = goal.InTime;
                                text_stamp_time_count = Mathf.Max(goal.InTimeCounter, 0);
                            }

                            if (goal.InTime > 0f && goal.InTimeCounter > 0f)
                            {
                                if (text_threat_time_stamp == -1f || goal.InTime < text_threat_time_stamp)
                                {
                                    text_threat_time_stamp = goal.InTime;
                                    text_threat_time_stamp_count = Mathf.Max(goal.InTimeCounter, 0);
                                }
                            }
							continue;
						}
						}

						// The pass stops at the first achievable goal it does not time: an
						// additional goal while a main goal is open, or a goal no longer
						// permanently achievable.
						break;
					}
				}

                // The second pass gives each counted goal, completed ones included, a challenge
                // slot, a type id and short text, and fills ChallengeText and ChallengeTotalText.
                // The value "none" means no rule set any text.
                bool prev_add_to = false;
				foreach (var goal in Goals)
				{
					if (!goal.isActiveAndEnabled && (!IsSomeUnachievedMainGoal || !goal.IsMainGoal))
					{
						continue;
					}
					
					string new_text = "none";
					int type_id = -1;
					bool add_to = false;
					bool is_time = false;

                    if (!goal.IsCompleted)
                    {
						// The first matching rule wins, in this order: recruiting ban, squad size,
						// seizing all tiles, final strike squad type, minimum kills, maximum
						// kills, remaining people, then the timer and other rules.
						if (goal.WithoutRecruiting)
						{
							type_id = 10;
							new_text = string.Empty;
						}
						else if (goal.RequiredMaxPeoplePerSquad > 0)
						{
							type_id = 14;
							new_text = string.Empty;
							new_text = goal.PeopleCountInMyBiggestSquad.ToString();

                            goal.ChallengeText = new_text;
                            goal.ChallengeTotalText = goal.RequiredMaxPeoplePerSquad.ToString();
						}
						else if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() &&
                        ((CYECrushYourEnemiesGoal)goal).RequiredSeizedAllEnemyTiles)
						{
                            type_id = 9;
							new_text = goal.ChallengeText;
						}
						else if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() &&
                            ((CYECrushYourEnemiesGoal)goal).RequairedFinalStrikeSquadType != string.Empty)
						{
							type_id = 2;
							new_text = string.Empty;
						}
						else if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() &&
                             ((CYECrushYourEnemiesGoal)goal).RequiredMinimumKillsCount > 0)
						{
                            // Kills still needed, clamped at 0: required 10 with 4 current gives
                            // "6".
                            float value = Mathf.Max(0, ((CYECrushYourEnemiesGoal)goal).RequiredMinimumKillsCount - ((CYECrushYourEnemiesGoal)goal).CurrentKillsCount);
							new_text = value.ToString();

                            goal.ChallengeText = ((CYECrushYourEnemiesGoal)goal).CurrentKillsCount.ToString();
                            goal.ChallengeTotalText = ((CYECrushYourEnemiesGoal)goal).RequiredMinimumKillsCount.ToString();
							type_id = 2;
						}
						else if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() &&
                             ((CYECrushYourEnemiesGoal)goal).RequiredMaximumKillsCount >= 0)
						{
                            // Kills still allowed, with a plus sign when positive: a maximum of 5
                            // with 2 current gives "+3", and with 7 current gives "0".
                            float value1 = Mathf.Max(0, ((CYECrushYourEnemiesGoal)goal).RequiredMaximumKillsCount - ((CYECrushYourEnemiesGoal)goal).CurrentKillsCount);
							new_text = value1.ToString();
							if (value1 > 0)
							{
								new_text = "+" + new_text;
							}
            
                            goal.ChallengeText = ((CYECrushYourEnemiesGoal)goal).CurrentKillsCount.ToString();
                            goal.ChallengeTotalText = ((CYECrushYourEnemiesGoal)goal).RequiredMaximumKillsCount.ToString();
							
							type_id = 2;
						}
						else if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() &&
                            ((CYECrushYourEnemiesGoal)goal).RequiredRmainingPeopleCount > 0)
						{
                            // Not clamped: 8 current against 5 required gives "+3", and 3 current
                            // gives "-2".
                            float value1 = ((CYECrushYourEnemiesGoal)goal).RequiredRmainingPeopleCurrentCount - ((CYECrushYourEnemiesGoal)goal).RequiredRmainingPeopleCount;
							new_text = value1.ToString();
							if (value1 > 0)
							{
								new_text = "+" + new_text;
							}

                            goal.ChallengeText = ((CYECrushYourEnemiesGoal)goal).RequiredRmainingPeopleCurrentCount.ToString();
                            goal.ChallengeTotalText = ((CYECrushYourEnemiesGoal)goal).RequiredRmainingPeopleCount.ToString();
							
							type_id = 1;
						}
						else
						{
                            float sec = -1f;
                            float sec_full = -1f;
							bool is_additional = false;

                            // TakeYourTime takes precedence over InTime, and is_additional marks
                            // the TakeYourTime case.
                            if (goal.TakeYourTime > 0f)
                            {
                                sec_full = goal.TakeYourTime;
                                sec = goal.TakeYourTimeCounter;
                                is_additional = true;
                            }
                            else if (goal.InTime > 0f)
                            {
                                sec_full = goal.InTime;
                                sec = goal.InTimeCounter;
                            }

                            

							if ((goal.TakeYourTime > 0f && goal.TakeYourTimeCounter > 0f) || goal.InTime > 0f)
							{
								int minutes = 0;
								int seconds = 0;

                                {
                                    // ChallengeText shows the time left and ChallengeTotalText the
                                    // full limit. Minutes are passed as a string, so only the
                                    // seconds are padded to two digits: a 120 s limit with counter
                                    // 45 gives "1:15" and "2:00".
                                    float value1 = sec;
                                    if (goal.TypeHash == CYETimeSurvivalGoal.GetMyHashType() || goal.InTime > 0f || goal.TakeYourTime > 0f)
                                    {
                                        value1 = sec_full - value1;
                                    }

                                    minutes = Mathf.FloorToInt(value1 / 60);
							        seconds = Mathf.RoundToInt(value1 - minutes * 60);

                                    goal.ChallengeText = string.Format("{0:00}:{1:00}", minutes.ToString(), seconds);

                                    minutes = Mathf.FloorToInt(sec_full / 60);
							        seconds = Mathf.RoundToInt(sec_full - minutes * 60);

                                    goal.ChallengeTotalText = string.Format("{0:00}:{1:00}", minutes.ToString(), seconds);
                                }

                                // Other non-additional timers show how many seconds longer they
                                // run than the nearest deadline. With limits of 300 and 120, the
                                // 300 s goal shows "+ 180".
                                if (text_threat_time_stamp >= 0f && sec_full != text_threat_time_stamp && !is_additional)
                                {
                                    sec_full -= text_threat_time_stamp;

                                    minutes = Mathf.FloorToInt(sec_full / 60);
								    seconds = Mathf.RoundToInt(sec_full - minutes * 60);

                                    new_text = string.Format("+ {0:00}", (int)sec_full);
									is_time = true;
                                }
                                else
                                {
                                    // Otherwise the raw counter is shown: a counter of 45 gives
                                    // "0:45".
                                    minutes = Mathf.FloorToInt(sec / 60);
								    seconds = Mathf.RoundToInt(sec - minutes * 60);

                                    new_text = string.Format("{0:00}:{1:00}", minutes.ToString(), seconds);
									
									if (is_additional)
									{
										is_time = true;
									}
								}

								type_id = 0;
							}
							else if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() && !goal.CanUseItems)
							{
								type_id = 11;
								
								if (new_text == "none")
								{
									new_text = string.Empty;
								}
							}
							else if (goal.TypeHash == CYEGatherResourceGoal.GetMyHashType())
							{
								// Remaining quantity, rounded up: required 50 with 47.5 extracted
								// gives "3".
								new_text = Mathf.CeilToInt(((CYEGatherResourceGoal)goal).RequiredTotalExtractedQuantity -
                                                           ((CYEGatherResourceGoal)goal).TotalExtractedQuantity).ToString();
								
                                if (((CYEGatherResourceGoal)goal).ResourceType.Contains("Food"))
								{
									type_id = 13;
								}
								else if (((CYEGatherResourceGoal)goal).ResourceType.Contains("Wood"))
								{
									type_id = 16;
								}
								else
								{
									type_id = 2;
								}

                                goal.ChallengeText = new_text;
                                goal.ChallengeTotalText = string.Empty;
							}
							else if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType())
							{
								// Sums the HP of enemy squads owned by EnemyPlayer and not flagged
								// CanMeleeWithHis, over the goal's area tiles or over all squads
								// when no area is set. With an area and at most 1 HP left, the
								// text is blank. add_to marks this HP count.
								float count_hp = 0;
								
								if (((CYECrushYourEnemiesGoal)goal).AreaTiles.Count > 0)
								{
                                    foreach (CYETileController Tile in ((CYECrushYourEnemiesGoal)goal).AreaTiles)
									{
										if (Tile.SquadsList.Count > 0)
										{
											foreach (CYESquadController Squad in Tile.SquadsList)
											{
                                                if (Squad.Player == goal.EnemyPlayer &&
												    !Squad.CanMeleeWithHis)
												{
													count_hp += Squad.PeopleHPSumValue + Squad.InactivePeopleHPSumValue;
												}
											}
										}
									}
								}
								else
								{
									foreach (var squad in CYEWorldController.Get().AllSquads)
									{
                                        if (squad.Player == goal.EnemyPlayer &&
										    !squad.CanMeleeWithHis)
										{
											count_hp += squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue;
										}
									}
								}
								
								if (((CYECrushYourEnemiesGoal)goal).AreaTiles.Count > 0 &&
                                    count_hp <= 1)
								{
									new_text = string.Empty;
								}
								else
								{
									new_text = Mathf.CeilToInt(count_hp).ToString();
								}

                                goal.ChallengeText = new_text;
                                goal.ChallengeTotalText = string.Empty;

								type_id = 2;
								add_to = true;
							}
							else
							{
                                new_text = string.Empty;
								type_id = 2;

                                goal.ChallengeText = new_text;
                                goal.ChallengeTotalText = string.Empty;
							}

                            // Building goals override the type id chosen above, using a squad-type
                            // id when the required types contain Archer, Shielder or Booster.
                            if (goal.TypeHash == CYECaptureBuildingGoal.GetMyHashType() || goal.TypeHash == CYEProtectTheBuildingGoal.GetMyHashType())
							{
                                    type_id = 3;
								
								if (goal.TypeHash == CYECaptureBuildingGoal.GetMyHashType())
								{
                                        if (((CYECaptureBuildingGoal)goal).RequairedSquadTypes.Contains("Archer"))
									{
											type_id = 4;
									}
									else if (((CYECaptureBuildingGoal)goal).RequairedSquadTypes.Contains("Shielder"))
									{
											type_id = 5;
									}
									else if (((CYECaptureBuildingGoal)goal).RequairedSquadTypes.Contains("Booster"))
									{
											type_id = 15;
									}
								}
							}
						}

                        // After the rule chain, the squad types on crush goals override the type
                        // id. The text is cleared when no rule set any, or when both this goal and
                        // the previous counted goal produced an enemy HP count.
                        if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() &&
                            ((CYECrushYourEnemiesGoal)goal).RequairedSquadTypes.Length > 0)
                        {
                            if (((CYECrushYourEnemiesGoal)goal).RequairedSquadTypes.Contains("Archer"))
						    {
							    type_id = 4;
						    }
						    else if (((CYECrushYourEnemiesGoal)goal).RequairedSquadTypes.Contains("Shielder"))
						    {
							    type_id = 5;
						    }
						    else if (((CYECrushYourEnemiesGoal)goal).RequairedSquadTypes.Contains("Booster"))
						    {
							    type_id = 15;
						    }

                            if (new_text == "none" || (prev_add_to && add_to))
                            {
                                new_text = string.Empty;
                                goal.ChallengeText = new_text;
                                goal.ChallengeTotalText = string.Empty;
                            }
                        }
                        else if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() &&
                            ((CYECrushYourEnemiesGoal)goal).ProhibitedSquadTypes.Length > 0)
                        {
                            if (new_text == "none" || (prev_add_to && add_to))
                            {
                                new_text = string.Empty;
                                goal.ChallengeText = new_text;
                                goal.ChallengeTotalText = string.Empty;
                            }

                            if (((CYECrushYourEnemiesGoal)goal).ProhibitedSquadTypes.Contains("Archer"))
						    {
							    type_id = 12;
						    }
                        }
                        else if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() &&
                            ((CYECrushYourEnemiesGoal)goal).RequiredRmainingPeopleSquadType.Length > 0)
                        {
						    if (((CYECrushYourEnemiesGoal)goal).RequiredRmainingPeopleSquadType.Contains("Archer"))
						    {
							    type_id = 4;
						    }
						    else if (((CYECrushYourEnemiesGoal)goal).RequiredRmainingPeopleSquadType.Contains("Shielder"))
						    {
							    type_id = 5;
						    }
						    else if (((CYECrushYourEnemiesGoal)goal).RequiredRmainingPeopleSquadType.Contains("Booster"))
						    {
							    type_id = 15;
						    }
                        }
					}

                    // Crush goals with TakeYourTime get type id 6, whether or not they are
                    // completed.
                    if (goal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() && goal.TakeYourTime > 0f)
                    {
                        type_id = 6;
                    }
					
					// The state argument is 1 for completed, 2 for no longer achievable and 0
					// otherwise. The time flag is dropped while goal.Warning is set.
					CYEIngameUI.Get().SetChallengeState(challenge_index, type_id, new_text, goal.IsCompleted ? 1 : (!goal.PermanentlyCanBeAchieved ? 2 : 0), is_time && !goal.Warning);
					challenge_index++;
                prev_add_to = add_to;
                }

                // Shows the counter of the goal picked in the first pass as padded mm:ss: 125 s
                // gives "02:05".
                if (TimerPanelObject && text_stamp_time > 0 && TimeText)
                {
                    int minutes = Mathf.FloorToInt(text_stamp_time_count / 60);
                    int seconds = Mathf.RoundToInt(text_stamp_time_count - minutes * 60);

                    TimeText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
                }

				// count > 0 means a counted goal is still incomplete, and was_unachieving false
				// means none of those goals can still be achieved. The battle then ends as a
				// player 1 win if any goal was completed, and as a player 2 win otherwise.
				if (Time.timeScale > 0 && CYEWorldController.Get().IsMultiplayer() && count > 0 && !was_unachieving)
				{
					CYEMissionController.Get().UpdateMissionGoalsState();
					if (CYEMissionController.Get().IsEvenOneGoalAchieved)
					{
						CYEWorldController.Get().GameResult = CYE_GAMERESULTTYPE.PLAYER1WINS;
					}
					else
					{
						CYEWorldController.Get().GameResult = CYE_GAMERESULTTYPE.PLAYER2WINS;
					}
					CYEWorldController.Get().SetFinishedGame(CYEWorldController.Get().GameResult);
					
					// After a loss with the main goal unfinished, the configured after-lose
					// content is shown once. If ShowUIStuff returns false, the victory screen is
					// shown instead.
					if (!CYEMissionController.Get().IsEvenOneGoalAchieved && !main_completed && !WasStuffToShowAfter && CYEWorldController.Get().StuffToShowAfterMainLose)
					{
						WasStuffToShowAfter = true;
						
						if (!CYEWorldController.Get().ShowUIStuff(CYEWorldController.Get().StuffToShowAfterMainLose))
						{
							CYEIngameUI.Get().ShowVictoryScreen(CYEWorldController.Get().GameResult, true);
						}
					}
					else
					{
						CYEIngameUI.Get().ShowVictoryScreen(CYEWorldController.Get().GameResult, true);
					}
				}
			}
		}
	}

    /// <summary>
    /// Only inactive objects are switched on. Clearing the list makes the calls in later frames,
    /// while BattleIsJustWon stays set, do nothing.
    /// </summary>
    public void ShowObjectsOnWinBattle()
    {
        foreach (var obj in ObjectsToShowOnWinBattle)
        {
            if (obj)
            {
                if (!obj.GetActive())
                {
                    obj.SetActive(true);
                }
            }
        }

        ObjectsToShowOnWinBattle.Clear();
    }
	
	/// <summary>
	/// The positions refer to the sorted Goals list as it was when UpdateMissionGoalsState set the
	/// flags.
	/// </summary>
	public bool IsFirstGoalAchieved()
	{
		return FirstGoalAchieved;
	}
	
	public bool IsSecondGoalAchieved()
	{
		return SecondGoalAchieved;
	}
	
	public bool IsThirdGoalAchieved()
	{
		return ThirdGoalAchieved;
	}

    public class CompareMissionGoal : IComparer<CYEMissionGoal>
    {
        /// <summary>
        /// Sorts by ascending SortID, then main goals before additional ones, and treats the rest
        /// as equal. Example: extra with SortID 1, main with SortID 1 and extra with SortID 0 sort
        /// as extra 0, main 1, extra 1.
        /// </summary>
        public int Compare(CYEMissionGoal x, CYEMissionGoal y)
        {
            if (x.SortID < y.SortID)
            {
                return -1;
            }
            else if (x.SortID > y.SortID)
            {
                return 1;
            }
            else if (x.SortID == y.SortID)
            {
                if (x.IsMainGoal && !y.IsMainGoal)
                {
                    return -1;
                }
                else if (!x.IsMainGoal && y.IsMainGoal)
                {
                    return 1;
                }
            }

            return 0;
        }
    }
}
