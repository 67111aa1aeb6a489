/*
 * Runs one battle scene or the story map. It caches itself as a static instance, builds a grid of
 * tiles from the scene, and answers tile lookup, snapping and squad lookup queries for other
 * components. Awake resets the other scene singletons, sets up army controllers for local
 * multiplayer or AI play, checks the current campaign and indexes tiles. Start then builds the
 * walking graph from that grid and loads the battle's saved state, so IniTiles must run before
 * BuildWalkingGraph. Update drives timers, queued dialogue or tutorial content, tribute icons and
 * the cleanup of persons without a squad. LateUpdate applies queued ranged damage, counts living
 * squads per player and decides the game result from mission goals, using public lists it iterates
 * but, apart from the tiles, does not fill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


//////////////////////////////////////////////
//
// CYEWorldController
//
//////////////////////////////////////////////
public class CYEWorldController : MonoBehaviour
{
	/// <summary>
	/// Cleared when a lookup in Get finds no controller, so later calls skip the scene search.
	/// Awake, ResetInstance, OnDestroy and OnApplicationQuit set it back to true.
	/// </summary>
	public static bool CanFindInstance = true;
	private static CYEWorldController m_Instance = null;

	/// <summary>
	/// Set in OnApplicationQuit and cleared in Awake. While it is set, Get does not search the
	/// scene, though it still returns any cached instance.
	/// </summary>
	private static bool WasQuit = false;

	/// <summary>
	/// Returns the cached controller, and searches the scene only when nothing is cached, lookups
	/// are allowed and the application is not quitting. Destroyed Unity objects compare equal to
	/// null, so a controller destroyed with its scene leads to a fresh search on the next call
	/// rather than being returned. A failed search turns off further searches until one of the
	/// resetting methods sets CanFindInstance again.
	/// </summary>
	public static CYEWorldController Get()
	{
	  if(CYEWorldController.CanFindInstance && !CYEWorldController.WasQuit && m_Instance == null)
	  {
		 m_Instance = (CYEWorldController)FindObjectOfType(typeof(CYEWorldController));

		 if(!m_Instance)
		 {
			CanFindInstance = false;
		 }
	  }

	  return m_Instance;
	}

	/// <summary>
	/// Drops the cached instance and turns lookups back on, so the next Get searches the scene
	/// again.
	/// </summary>
	public static void ResetInstance()
	{
		m_Instance = null;
		CanFindInstance = true;
	}

	/// <summary>
	/// Timers advanced in Update with per-frame clamping. TimeOfGameplay grows only while time runs
	/// and the game is unfinished; the other two are zeroed in Awake and in OnDestroy.
	/// </summary>
	[HideInInspector]
	public float TimeOfGameplay = 0;
	[HideInInspector]
	public float TimeSinceAwake = 0;
	[HideInInspector]
	public float UnscaledTimeSinceAwake = 0;

	[HideInInspector]
	public bool WasDestroy = false;

	/// <summary>
	/// Resets the timers and turns instance lookup back on so the next scene's controller can be
	/// found. It then unloads the loaded sample data of each audio clip in memory that is not
	/// marked to preload.
	/// </summary>
	void OnDestroy()
	{
	   WasDestroy = true;
	   TimeSinceAwake = 0f;
	   UnscaledTimeSinceAwake = 0f;
	   CYEWorldController.CanFindInstance = true;

		foreach (AudioClip item in Resources.FindObjectsOfTypeAll<AudioClip>())
		{
			if(!item.preloadAudioData)
			  item.UnloadAudioData();
		}
	}

	/// <summary>
	/// Stops Get from searching the scene during shutdown; a later Awake clears the flag again.
	/// </summary>
	void OnApplicationQuit()
	{
		CYEWorldController.WasQuit = true;
		CYEWorldController.CanFindInstance = true;
	}

	public GameObject ShopPrefab;

	public float CurrentPersonCorpsesOnSceneCount = 0;

	[HideInInspector]
	public CYEBattleDescription BattleDescription;
	[HideInInspector]
	public CYEBattleState BattleState;
	[HideInInspector]
	public bool PrevBattleStateWon;
	[HideInInspector]
	public CYEStoryMapController StoryMapController;
	[HideInInspector]
	public Bounds GlobalBounds;
	/// <summary>
	/// Copies of GlobalBounds.min and max taken in IniTiles, used by the snapping and index
	/// helpers.
	/// </summary>
	private Vector3 GlobalBoundsMin;
	private Vector3 GlobalBoundsMax;

	/// <summary>
	/// Counts TickDistantCombat calls since the last RegisterDistantCombatDamage. Queued damage is
	/// applied only once this count exceeds one.
	/// </summary>
	private int TickSinceLastDistantDamagesAdd=0;
	/// <summary>
	/// Scratch vector written by CalculateIndexOfPositon just before it is returned.
	/// </summary>
	private Vector3 IndexOfPositon2Return = Vector3.zero;

	void OnApplicationFocus(bool focusStatus) 
	{
		if(!focusStatus && Application.isMobilePlatform)
		{
		}
	}

	/// <summary>
	/// On pause, it does nothing while an ad is showing, or while the premium summary message
	/// exists but is hidden. In an online battle (ingame UI plus a network army controller) it
	/// disconnects from Photon and leaves through the ingame UI's continue handler with the
	/// campaign_map argument. Otherwise it tries to open the pause menu.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) 
	{
		if(pauseStatus)
		{
			if((CYEPremiumSummaryMessage.Get() && !GameObjectExtensions.GetActive(CYEPremiumSummaryMessage.Get().gameObject) || CYEPlatformController.IsAdShowing()))
				return;

			if(CYEIngameUI.Get() && CYENetArmyController.Get())
			{
				PhotonNetwork.Disconnect();
				CYEIngameUI.Get().OnContinue("campaign_map");
			}
			else
	          TryPauseGame();
		}
	}

	/// <summary>
	/// Opens the pause menu only when no UI locker, message box or dialogue is up and the game is
	/// not finished. In battle it also needs the game panel shown, no success, failure or prepare
	/// splash, and the setup phase started. On the story map it needs the battle panel closed. Each
	/// branch hides the game panel, runs the menu-show hook and then shows the pause panel, in that
	/// order.
	/// </summary>
	private void TryPauseGame()
	{
	    if(!CYEGenericUILocker.GetCurrentUILocker(false) && !CYEGenericMessageBox.GetCurrentMessageBox() && !FinishedGame && !CYEDialogueUI.Get().IsDialoguePanelActive())
		{
		  if(CYEIngameUI.Get())
		  {
			if(CYEIngameUI.Get().IsGamePanelActive() && !CYEIngameUI.Get().IsSuccessSplashActive() && !CYEIngameUI.Get().IsFailureSplashPanelActive() && !CYEIngameUI.Get().IsPrepareSplashPanelActive() && CYEMainSetupPhaseController.Get().IsGameStarted)
			{
			   CYEIngameUI.Get().SetGamePanelActive(false);
			   CYEIngameUI.Get().OnIngameMenuShow();
			   CYEIngameUI.Get().SetPausePanelActive(true);
			}
		  }else if(CYEStoryMapUI.Get())
		  {
			if(!CYEStoryMapUI.Get().IsBattlePanelActive() && CYEStoryMapUI.Get().IsGamePanelActive())
			{
			   CYEStoryMapUI.Get().SetGamePanelActive(false);
			   CYEStoryMapUI.Get().OnInStoryMapMenuShow();
			   CYEStoryMapUI.Get().SetPausePanelActive(true);
			}

		  }
		}
	}

	[HideInInspector]
	public float PixelSize = 0.02f;
	[HideInInspector]
	public float FlagsSwingDelta;

	/// <summary>
	/// Grid size in tiles; -1 until IniTiles derives it from GlobalBounds. Exposed as SizeX and
	/// SizeY.
	/// </summary>
	private int TileCountX = -1;
	private int TileCountY = -1;


	[HideInInspector]
	public List<GameObject> AllObjectsWithTileTag = new List<GameObject>();

	[HideInInspector]
	public List<CYEMarginTile> TopMarginTiles = new List<CYEMarginTile>();
	[HideInInspector]
	public List<CYETileLocker> AllTileLockers = new List<CYETileLocker>();
	[HideInInspector]
	public List<CYECountLocker> AllCountLockers = new List<CYECountLocker>();

	[HideInInspector]
	public LinkedList<CYESquadController> AllSquads= new LinkedList<CYESquadController>();

	[HideInInspector]
	public List<CYEFlagController> AllFlags = new List<CYEFlagController>();
	[HideInInspector]
	public List<CYESquadDistantAttacks> AllDistantAttackSquads = new List<CYESquadDistantAttacks>();
	[HideInInspector]
	public List<CYESquadController> AllAnimalSquads = new List<CYESquadController>();
	[HideInInspector]
	public List<CYESquadBooster> AllBoosters = new List<CYESquadBooster>();
	[HideInInspector]
	public List<CYESquadPersonController> AllPersons = new List<CYESquadPersonController>();
	[HideInInspector]
	public List<CYEBuildingController> AllBuildings = new List<CYEBuildingController>();
	[HideInInspector]
	public List<CYEItem> AllItems = new List<CYEItem>();
	[HideInInspector]
	public List<CYEParabolicMove> AllParabolicMoves = new List<CYEParabolicMove>();
	[HideInInspector]
	public List<CYETributeIcon> AllTributeIcons = new List<CYETributeIcon>();
	[HideInInspector]
	public List<CYESetupSlotController> AllSetupSlots = new List<CYESetupSlotController>();
	/// <summary>
	/// Scaled seconds to wait before animated tribute icons may appear; Update counts it down.
	/// </summary>
	private float TributeStartDelay = 1f;

	[HideInInspector]
	public List<CYESquadSmoothCountController> AllSquadSmoothCountControllers = new List<CYESquadSmoothCountController>();

	[HideInInspector]
	public List<CYEInputController> AllInputControllers = new List<CYEInputController>();

	[HideInInspector]
	public bool ShowDragPathInBattle = true;
	public bool CanDragSquadInBattle = true;

	/// <summary>
	/// Eight step directions filled in Awake, starting east and going clockwise with y pointing up.
	/// SnapToPossibleDir chooses among them.
	/// </summary>
	private Vector3[] PossibleDirections = new Vector3[8];

	[HideInInspector]
	public CYEWalkingGraph WalkingGraph = new CYEWalkingGraph();

	/// <summary>
	/// Ranged hits queued by RegisterDistantCombatDamage as boxed DistantCombatDamage values and
	/// drained by TickDistantCombat.
	/// </summary>
	public ArrayList DistantDamages = new ArrayList();

	[HideInInspector]
	public List<CYEInterruptActionConditionSet> AllInterruptActionConditions = new List<CYEInterruptActionConditionSet>();

	/// <summary>
	/// Per-player kill tallies with one entry per killer squad type, kept by UpdateKillStatistics.
	/// Killers that are neither PLAYER1 nor PLAYER2 go into the third list.
	/// </summary>
	[HideInInspector]
	public List<KillStatistics> KillStatisticsForPlayer1 = new List<KillStatistics>();
	[HideInInspector]
	public List<KillStatistics> KillStatisticsForPlayer2 = new List<KillStatistics>();
	[HideInInspector]
	public List<KillStatistics> KillStatisticsForOtherPlayers = new List<KillStatistics>();

	[HideInInspector]
	public List<CYETileController> LastPlayer1DeathsOnTiles = new List<CYETileController>();
	[HideInInspector]
	public List<CYETileController> LastPlayer2DeathsOnTiles = new List<CYETileController>();

	/// <summary>
	/// Indexed by CYE_PLAYER cast to int, so there is one slot per enum value below MAX.
	/// </summary>
	[HideInInspector]
	public CYESquadController[] CurrentControlledSquadForPlayer = new CYESquadController[(int)CYE_PLAYER.MAX];

	[HideInInspector]
	public List<CYEHumanArmyController> HumanArmyControllers = new List<CYEHumanArmyController>();

	[HideInInspector]
	public CYESquadController FinalStrikeSquadForPlayer1;
	[HideInInspector]
	public CYESquadController FinalStrikeSquadForPlayer2;

	[HideInInspector]
	public CYESquadSmoothCountController SquadSmoothCountControllerForPlayer1;
	[HideInInspector]
	public CYESquadSmoothCountController SquadSmoothCountControllerForPlayer2;

	[HideInInspector]
	public Vector3 CurrentCameraPosition = Vector3.zero;

	[HideInInspector]
	public bool IsHumanArmyControllerForPlayer1 = false;
	[HideInInspector]
	public bool IsHumanArmyControllerForPlayer2 = false;

	[HideInInspector]
	public List<CYEArmyController> ArmyControllers = new List<CYEArmyController>();
	[HideInInspector]
	public bool IsArmyControllerForPlayer1 = false;
	[HideInInspector]
	public bool IsArmyControllerForPlayer2 = false;

	private CYE_GAMERESULTTYPE CurrentGameResult;
	/// <summary>
	/// Logs each change when other logs are enabled, which shows the several places in LateUpdate
	/// that set or override the result.
	/// </summary>
	public CYE_GAMERESULTTYPE GameResult
	 {
		get { return CurrentGameResult; }
		set
		{
		    if(CYEGameStateController.ShowOtherLogs)
			  Debug.Log("Set CurrentGameResult (" + CurrentGameResult + ") to " + value);
		   CurrentGameResult = value;
		}
	 }
	/// <summary>
	/// In multiplayer, set once a side has no living squads and the network controller has been
	/// told. A network game then waits in LateUpdate for OpponentIsReadyToSummary before deciding
	/// the result.
	/// </summary>
	[HideInInspector]
	public bool IsReadyToSummary = false;

	[HideInInspector]
	public bool OpponentIsReadyToSummary = false;
	[HideInInspector]
	public bool FinishedGame = false;
	private bool GamePaused = false;

	[HideInInspector]
	public float UIScaleFactor = 1.0f;

	[HideInInspector]
	public Canvas MainCanvas;
	private CYEMarginGenerator MyMarginGen;

	/// <summary>
	/// Set after the one-time tile recombine in LateUpdate. That recombine waits for the margin
	/// generator to finish building, if an active generator exists.
	/// </summary>
	private bool WasTilesRecombine = false;

	/// <summary>
	/// Tile grid indexed [x,y] from the minimum corner of GlobalBounds; cells with no tile stay
	/// null. AllTiles holds every tile found, whatever its position.
	/// </summary>
	private CYETileController[,] Tiles;
	[HideInInspector]
	public CYETileController[] AllTiles;

	[HideInInspector]
	public CYEDayNightController DayNightController;

	[HideInInspector]
	public CYECameraController MainCamera;
	
	/// <summary>
	/// Content waiting to be shown through ShowUIStuff. CheckQueueAndShowNextStuff takes at most
	/// one entry per frame.
	/// </summary>
	private Queue<CYEStuffToShow> StuffToShowQueue = new Queue<CYEStuffToShow>();

	public CYEStuffToShow StuffToShowBeforeMainWin;
	public CYEStuffToShow StuffToShowAfterMainWin;
	public CYEStuffToShow StuffToShowAfterMainLose;

	[HideInInspector]
	public CYEWaterRender WaterRender;

	public static bool IsStoryMap = false;

	/// <summary>
	/// The player treated as the local side for statistics and achievements. GetOpponentPlayer
	/// derives the other side from it.
	/// </summary>
	private CYE_PLAYER LeadingPlayer = CYE_PLAYER.PLAYER1;

	/// <summary>
	/// Clamped time gathered toward the next sweep for persons without a squad, which runs each
	/// time it passes 2.5.
	/// </summary>
	private float TimeToNextClearPersonsWithoutSquads = 0;

	private bool WasFirstUpdate = true;

	/// <summary>
	/// Set at the end of Awake and of Start. The early return in Awake on a missing campaign leaves
	/// WasAwake false.
	/// </summary>
	[HideInInspector]
	public bool WasAwake = false;
	[HideInInspector]
	public bool WasStart = false;

	/// <summary>
	/// Sets up the scene in a fixed order. The instance is cached first, so the Get call further
	/// down returns this object. The other scene singletons are reset so they search the new scene.
	/// Unused assets are unloaded and garbage collected before any other setup work.
	/// </summary>
	void Awake ()
	{
		m_Instance = this;

		CYEWorldController.CanFindInstance = true;

		CYEMainSetupPhaseController.ResetInstance();
		CYEIngameUI.ResetInstance();
		CYEStoryMapUI.ResetInstance();
		CYEDialogueUI.ResetInstance();
		CYEMainMenuUI.ResetInstance();
		CYENetArmyController.ResetInstance();
		
		WasDestroy = false;
		WasQuit = false;

		TimeSinceAwake = 0f;
	    UnscaledTimeSinceAwake = 0f;

		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		// A disabled water renderer is treated as absent, so other code only needs a null test.
		WaterRender = GetComponent<CYEWaterRender>();
		if(!WaterRender.enabled)
		  WaterRender = null;

        StoryMapController = gameObject.GetComponent<CYEStoryMapController>();

		// A story map controller on this object marks the scene as the story map. Otherwise the
		// scene is a battle, and local multiplayer setup follows.
		if(StoryMapController)
		{
		   CYEGameStateController.Get().GameState.IsStartFromMap = true;
		   CYEWorldController.IsStoryMap = true;
		}else
		{
		  CYEWorldController.IsStoryMap = false;

		  // Local multiplayer removes every network army controller, destroying them from the end
		  // of the array.
		  if(CYEGameStateController.IsLocalMultiplayer())
		  {
			CYENetArmyController[] AllNetControllers = GameObject.FindObjectsOfType<CYENetArmyController>();
			if(AllNetControllers.Length > 0)
			{
			  for(int i=AllNetControllers.Length-1;i>=0;i--)
			  DestroyImmediate(AllNetControllers[i]);
			}

			// Versus human: each human controller found is enabled, and one is added to this
			// object for each player that has none, so both players end up with a human
			// controller.
			if(CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman)
			{
			  List<CYEHumanArmyController> AllHumanControllers = new List<CYEHumanArmyController>(GameObject.FindObjectsOfType<CYEHumanArmyController>());
			  bool HasHumanControllerForPlayer1 = false;
			  bool HasHumanControllerForPlayer2 = false;
			  foreach(CYEHumanArmyController e in AllHumanControllers)
			  if(e)
			  {
			    if(e.Player == CYE_PLAYER.PLAYER1)
				  HasHumanControllerForPlayer1 = true;
				else if(e.Player == CYE_PLAYER.PLAYER2)
				  HasHumanControllerForPlayer2 = true;

			    if(!e.enabled)
				  e.enabled = true;
			  }

			  if(!HasHumanControllerForPlayer1)
			  {
				 CYEHumanArmyController h = gameObject.AddComponent<CYEHumanArmyController>();
			     h.Player = CYE_PLAYER.PLAYER1;
			  }

			  if(!HasHumanControllerForPlayer2)
			  {
				 CYEHumanArmyController h = gameObject.AddComponent<CYEHumanArmyController>();
			     h.Player = CYE_PLAYER.PLAYER2;
			  }
			}else if(CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusAI)
			{
			   // Versus AI: uses the first difficulty set with a non-empty name that matches the
			   // chosen difficulty, or simply the first such set when no difficulty is chosen. If
			   // no AI army controller exists yet, it instantiates the resources-scene prefab when
			   // a resources controller is enabled and has children, and the default prefab
			   // otherwise. The loop stops at the first matching set in either case.
			   foreach(CYEGameplaySettings.AIArmyControllerByDifficultSet set in CYEMainConfig.Get().GameplaySettings.AIArmyControllerByDifficultSets)
			   if(set!=null)
			   if(set.DifficultLevelName != string.Empty)
			   if(CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel == string.Empty || 
				   (CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevelLocalizedName == string.Empty && set.DifficultLevelName == CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel
				   || set.DifficultLevelName == CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel))
			   {
				 CYEAIArmyController c = FindObjectOfType<CYEAIArmyController>();
				 if(!c)
				 {
					if(set.ForSceneWithResourcesController && CYEMainResourcesController.Get() && CYEMainResourcesController.Get().enabled && CYEMainResourcesController.Get().transform.GetChildCount() > 0)
					  Instantiate(set.ForSceneWithResourcesController);
					else if(set.DefaultController)
					  Instantiate(set.DefaultController);
				 }

				 break;
			   }
			}
		  }
		}

		DayNightController = FindObjectOfType<CYEDayNightController>();

		// Story maps request the campaign with an empty map id; battles pass the last active
		// campaign map. If that fails or leaves no campaign, the main menu scene is loaded and the
		// rest of Awake is skipped.
		if(!CYEGameStateController.Get().UpdateCurrentCampaign(CYEWorldController.IsStoryMap? string.Empty : CYEGameStateController.Get().LastActiveCampaignMapNameID) || CYEGameStateController.Get().CurrentCampaign==null)
		{
			Debug.LogError("NO CurrentCampaign!");
			Application.LoadLevel(CYEMainConfig.Get().MainMenuSceneName);
			return;
		}

		if(CYEGameStateController.Get().CurrentCampaign != null)
		{
		  // Records which campaign map was last open; battle scenes later pass it to
		  // UpdateCurrentCampaign.
		  if(CYEWorldController.IsStoryMap)
		    CYEGameStateController.Get().LastActiveCampaignMapNameID = CYEGameStateController.Get().CurrentCampaign.NameID;
		  if(CYEGameStateController.ShowOtherLogs)
		    Debug.Log("CurrentCampaign = " + CYEGameStateController.Get().CurrentCampaign.NameID);
		}
		
		CYEGameStateController.Get().WasUpdateStatisticsAfterBattle = false;

		// A margin generator that is present but inactive is treated as absent, so LateUpdate
		// recombines tiles without waiting for it.
		MyMarginGen = CYEWorldController.Get().GetComponent<CYEMarginGenerator>();
		if(MyMarginGen && !MyMarginGen.isActiveAndEnabled)
		  MyMarginGen = null;

		if(!StoryMapController)
		{
		  BattleDescription = FindObjectOfType<CYEBattleDescription>();
  
		  // If the campaign has no current battle id, the name of the scene's battle description
		  // object is used. An error is logged if the id is still empty.
		  if(CYEGameStateController.Get().CurrentCampaign.CurrentBattleNameID == null || CYEGameStateController.Get().CurrentCampaign.CurrentBattleNameID == string.Empty)
		  {
			if(BattleDescription)
			 CYEGameStateController.Get().CurrentCampaign.CurrentBattleNameID = BattleDescription.gameObject.name; 
		  }
  
		  if(CYEGameStateController.Get().CurrentCampaign.CurrentBattleNameID == null || CYEGameStateController.Get().CurrentCampaign.CurrentBattleNameID == string.Empty)
			Debug.LogError("No Battle Name ID!");
		}

		// Creates the shop from its prefab only when no shop controller exists yet, then
		// initialises it.
		if(ShopPrefab && !CYEShopController.Get())
		{
		  GameObject.Instantiate(ShopPrefab);
		  CYEShopController.Get().Ini();
		}

		MainCamera = FindObjectOfType<CYECameraController>();
		if(MainCamera)
		  UIScaleFactor = MainCamera.Multiplier;

		// Tiles, Squads and Buildings children must exist under this object. The Resources and
		// Items containers are created and parented here when missing.
		TilesContainer = transform.FindChild("Tiles").gameObject;
		SquadsContainer = transform.FindChild("Squads").gameObject;
		BuildingsContainer = transform.FindChild("Buildings").gameObject;
		Transform RC = transform.FindChild("Resources");
		if(!RC)
		  RC = new GameObject("Resources").transform;
		RC.parent = transform;
		ResourcesContainer = RC.gameObject;

		Transform IC = transform.FindChild("Items");
		if(!IC)
		  IC = new GameObject("Items").transform;
		IC.parent = transform;
		ItemsContainer = IC.gameObject;
		
		// Tiles must be indexed before the camera is centred on GlobalBounds and before Start
		// builds the walking graph.
		IniTiles();

		if(CYEGameStateController.ShowOtherLogs)
		{
		  Debug.Log("TileCountX: " + TileCountX);
		  Debug.Log("TileCountY: " + TileCountY);
		}

		// The order of these entries matters: when two directions tie in SnapToPossibleDir, the
		// later index wins.
		PossibleDirections[0] = new Vector3(1,0,0);
		PossibleDirections[1] = new Vector3(1,-1,0);
		PossibleDirections[2] = new Vector3(0,-1,0);
		PossibleDirections[3] = new Vector3(-1,-1,0);
		PossibleDirections[4] = new Vector3(-1,0,0);
		PossibleDirections[5] = new Vector3(-1,1,0);
		PossibleDirections[6] = new Vector3(0,1,0);
		PossibleDirections[7] = new Vector3(1,1,0);

      // Centres the camera on the tile area while keeping its z, then raises it by 0.22 world
      // units.
      MainCamera.transform.position = new Vector3(GlobalBounds.center.x, GlobalBounds.center.y, MainCamera.transform.position.z);
      Vector3 addCameraBias = new Vector3(0,0.22f,0);
      MainCamera.transform.position+=addCameraBias;

	    // Human controllers are collected only here, from components on this object.
	    // UpdateArmyControllersExisting later recomputes the flags from this list without reading
	    // the components again.
	    HumanArmyControllers.Clear();
	    HumanArmyControllers.AddRange(GetComponents<CYEHumanArmyController>());

        UpdateArmyControllersExisting();
		
        // Resolves the sound manager singleton during Awake.
        CYESoundManager.Get();
		
		WasAwake = true;
	}

	/// <summary>
	/// Snaps each tile to the nearest half unit in x and y with z set to 0, and grows GlobalBounds
	/// by a 1x1x1 box around it. It then gives the bounds a z extent of 100 around the centre, so
	/// GlobalBounds.Contains accepts points whose z is within 50 of it. Tile counts are the rounded
	/// bounds size, and each tile's index is its offset from the minimum corner, truncated to int.
	/// Example: tiles at x 0 and 3 give min.x -0.5 and size 4, so TileCountX is 4 and the tiles sit
	/// at x indices 0 and 3.
	/// </summary>
	public void IniTiles()
	{
		AllTiles = FindObjectsOfType<CYETileController>();

		GlobalBounds = new Bounds();
		foreach(CYETileController Tile in AllTiles)
		{
		   Tile.transform.position = new Vector3(Mathf.Round(Tile.transform.position.x*2f)*0.5f,Mathf.Round(Tile.transform.position.y*2f)*0.5f,0);

		   Bounds bound = new Bounds(Tile.transform.position, new Vector3(1,1,1));
		   GlobalBounds.Encapsulate(bound);
		}


		Bounds bound2 = new Bounds(GlobalBounds.center, new Vector3(0,0,100));
		GlobalBounds.Encapsulate(bound2);

		TileCountX = Mathf.RoundToInt(GlobalBounds.size.x);
		TileCountY = Mathf.RoundToInt(GlobalBounds.size.y);
		
		Tiles = new CYETileController[TileCountX, TileCountY];

		GlobalBoundsMin = GlobalBounds.min;
		GlobalBoundsMax = GlobalBounds.max;

		foreach(CYETileController Tile in AllTiles)
		{
			// Skips entries that are null or whose objects were destroyed after the search.
			if(!Tile)
				continue;
		   int x = (int)(Tile.transform.position.x - GlobalBounds.min.x);
		   int y = (int)(Tile.transform.position.y - GlobalBounds.min.y);

		   Tiles[x,y] = Tile;
		   Tile.TileIndex.x = x;
		   Tile.TileIndex.y = y;
		}
	}

	/// <summary>
	/// Start runs after the Awake of every object in the loaded scene, so army controllers added
	/// during Awake are counted when the flags are refreshed here.
	/// </summary>
	void Start()
	{
		CYEGameStateController.Get().ForceSaveInCloud = true;
		CYEPlatformController.LastSceneWhereAdsWasDisplayed = -1;
		CurrentCameraPosition = Camera.main.transform.position;

		UpdateArmyControllersExisting();

		// With no network army controller the scene is played offline: any Photon connection is
		// closed and offline mode is turned on.
		if(FindObjectOfType<CYENetArmyController>() == null)
		{
		  if(PhotonNetwork.connected)
		    PhotonNetwork.Disconnect();
		  PhotonNetwork.offlineMode = true;
		}

		// Needs the tile counts and grid from IniTiles.
		BuildWalkingGraph(WalkingGraph);

		// The configured game speed becomes the time scale. Later code treats a time scale of 0 as
		// paused.
		Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;

		if(!StoryMapController)
		{
		  // Battle scenes load, or create, the saved state keyed by the loaded level name. They
		  // count one visit in the battle and global statistics, plus the online-only statistics
		  // when a network controller exists, and then save.
		  BattleState = GetBattleStateFromSave(Application.loadedLevelName, true);
		  if(BattleState != null)
		    PrevBattleStateWon = BattleState.WasWon;

		  if(BattleState != null && BattleState.Statistics != null)
		  {
			if(CYENetArmyController.Get())
			  CYEGameStateController.Get().GameState.UpdateOnlyMultiGlobalStatistics();

			BattleState.Statistics.Visits++;
			CYEGameStateController.Get().GameState.GlobalStatistics.Visits++;

			if(CYENetArmyController.Get())
			  CYEGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Visits++;

			CYEGameStateController.Get().SaveState();
		  }
		}

		// Content meant for before the first win freezes time while it is shown. If nothing could
		// be shown, time resumes at once.
		if(StuffToShowBeforeMainWin && BattleState != null && !BattleState.WasWon)
		{
		  Time.timeScale = 0;
		  if(!Get().ShowUIStuff(StuffToShowBeforeMainWin))
		    Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
		}

		// Makes each squad's flag refresh its graphics and text at startup.
		foreach(CYESquadController Squad in AllSquads)
		{
		  if(Squad && Squad.SquadFlag)
		  {
			Squad.FlagLifeTime = 1f;
			Squad.UpdateFlagGraphics();
			Squad.UpdateFlagText(true);
		  }
		}

		// Calls each building's Start directly and passes its owner to the SetPlayer receivers
		// under its banner.
		foreach(CYEBuildingController Building in AllBuildings)
		{
		  if(Building)
		  {
			Building.Start();
			CYEBannerController Banner = Building.GetBannerController();
			if(Banner)
			  Banner.BroadcastMessage("SetPlayer", Building.OwnerPlayer, SendMessageOptions.DontRequireReceiver);
		  }
		}

		WasStart = true;
	}

	/// <summary>
	/// Refreshes the canvas reference each frame from whichever UI exists. The story map UI comes
	/// first, but only in story map scenes.
	/// </summary>
	void Update()
	{
		if(StoryMapController && CYEStoryMapUI.Get())
		  MainCanvas = CYEStoryMapUI.Get().GetComponent<Canvas>();
		else if(CYEIngameUI.Get())
		  MainCanvas = CYEIngameUI.Get().GetComponent<Canvas>();

	    if(WasFirstUpdate)
		{
	      // Each frame adds at most 0.0357 seconds to the awake timers and at most 0.0556 seconds
	      // to gameplay time, so a long hitch adds only a small step. Gameplay time counts only
	      // while time runs and the game is unfinished.
	      TimeSinceAwake += Mathf.Clamp(Time.deltaTime, 0, 0.035714287f);
		  UnscaledTimeSinceAwake += Mathf.Clamp(Time.unscaledDeltaTime, 0, 0.035714287f);

		  if(Time.timeScale > 0 && !FinishedGame)
		    TimeOfGameplay += Mathf.Clamp(Time.unscaledDeltaTime, 0, 0.055555556f);
		}

		UpdateArmyControllersExisting();

        if(MainCamera)
          UIScaleFactor = MainCamera.Multiplier;


		// Difference in world x between screen pixel columns 0 and 1, recomputed each frame so
		// that camera zoom changes are followed.
		PixelSize = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).x - Camera.main.ScreenToWorldPoint(new Vector3(1, 0, 0)).x;


		  // When a battle UI exists, no dialogue is open and time runs, the mission goals get
		  // their first display. WasFirstDisplay is set to true beforehand when goals should not
		  // be shown on start or the scene was entered from the map.
		  if(CYEIngameUI.Get())
		  {
			 if(!CYEDialogueUI.Get() || !CYEDialogueUI.Get().IsDialoguePanelActive())
			 {
				if(Time.timeScale > 0 && CYEMissionController.Get())
        		{
				  if(CYEMissionController.Get())
					if(!CYEGameStateController.Get().GameState.CanShowGoalsOnStart || CYEGameStateController.Get().GameState.IsStartFromMap)
				       CYEMissionController.Get().WasFirstDisplay = true;
        		  CYEMissionController.Get().FirstDisplayGoals();
				}
			  }
		  }

		CheckQueueAndShowNextStuff();

		foreach(CYETileLocker TL in AllTileLockers)
		{
			TL.UpdateState();
		}

		// Animated tribute icons stay hidden until the start delay has passed; icons without
		// animation are active at once. When an icon switches from inactive to active this frame,
		// its parabolic move is initialised again at that moment.
		TributeStartDelay -= Time.deltaTime;
		bool TributeDelayPassed = TributeStartDelay <= 0;
		foreach(CYETributeIcon TI in AllTributeIcons)
		{
		   bool NeedBeActive = (TI.WithAnimation?TributeDelayPassed:true);
		   bool WasCheckTransformOfParabolic = false;
		   if(NeedBeActive && !GameObjectExtensions.GetActive(TI.gameObject))
		     WasCheckTransformOfParabolic = true;

		   TI.gameObject.SetActive(NeedBeActive);
		   if(WasCheckTransformOfParabolic)
		   {
			   CYEParabolicMove MyParabolicMove = TI.GetComponent<CYEParabolicMove>();
			   if(MyParabolicMove)
				 MyParabolicMove.Ini();
		   }
		}

		TryClearPersonsWithoutSquads();
		
		/**
		Flags animation phase update
		*/
		FlagsSwingDelta += Time.deltaTime; 
		// Wraps the flag swing phase back by 1 once it goes past 1.
		if(FlagsSwingDelta > 1)
		  FlagsSwingDelta-=1;

		WasFirstUpdate = true;
	}

    /// <summary>
    /// Each time the clamped timer passes 2.5, this sweeps persons that are neither dead nor
    /// attached to a squad. The timer gains at most 0.0167 per frame, so with long frames it runs
    /// slower than real time. Destroyed entries are removed, and the backward loop keeps RemoveAt
    /// from shifting items not yet visited. Each such person is looked for in every squad's active
    /// people, then its inactive people. A match restores MySquad; otherwise the person's object is
    /// destroyed immediately.
    /// </summary>
    private void TryClearPersonsWithoutSquads()
	{
        TimeToNextClearPersonsWithoutSquads += Mathf.Clamp(Time.deltaTime, 0, 0.016666668f);
        if(TimeToNextClearPersonsWithoutSquads > 2.5f)
		{
		  TimeToNextClearPersonsWithoutSquads-=2.5f;
		  
		  for(int i=AllPersons.Count-1;i >= 0;i--)
		  {
			CYESquadPersonController NowPerson = AllPersons[i];

			if(!NowPerson)
			{
			  AllPersons.RemoveAt(i);
			  continue;
			}

			if(NowPerson.IsDie || NowPerson.MySquad)
			  continue;

			bool WasFindSquadForMe = false;
			foreach(CYESquadController Squad in AllSquads)
			{
			   if(!Squad)
				  continue;

			   // Walks the list from last to first, reading Previous before the body runs.
			   for(LinkedListNode<CYESquadPersonController> LevelPerson = Squad.People.Last,PrevPerson = LevelPerson;PrevPerson!=null;)
			   {
			       LevelPerson = PrevPerson;
			       PrevPerson = PrevPerson.Previous;

				   CYESquadPersonController NowInstance = LevelPerson.Value;
				   if(NowInstance != NowPerson)
					  continue;

				   if(CYEGameStateController.ShowOtherLogs)
					 Debug.LogError("Update MySquad in Person: " +NowPerson.name);
				   NowPerson.MySquad = Squad;
				   WasFindSquadForMe = true;
				   break;
			   }

			   // The inactive list is searched only when the person was not among the active
			   // people.
			   if(!WasFindSquadForMe)
			   for(LinkedListNode<CYESquadPersonController> LevelPerson = Squad.InactivePeople.Last,PrevPerson = LevelPerson;PrevPerson!=null;)
			   {
			       LevelPerson = PrevPerson;
			       PrevPerson = PrevPerson.Previous;

				   CYESquadPersonController NowInstance = LevelPerson.Value;
				   if(NowInstance != NowPerson)
					  continue;

				   if(CYEGameStateController.ShowOtherLogs)
					 Debug.LogError("Update MySquad in Person: " +NowPerson.name);
				   NowPerson.MySquad = Squad;
				   WasFindSquadForMe = true;
				   break;
			   }

			   if(WasFindSquadForMe)
			     break;
			}

		   if(!WasFindSquadForMe)
		   {
			 if(CYEGameStateController.ShowOtherLogs)
		       Debug.LogError("No MySquad and no Die");
			 DestroyImmediate(NowPerson.gameObject);
		   }
		  }
		}
	}

	public void QueueStuffToShow(CYEStuffToShow stuff)
	{
	    StuffToShowQueue.Enqueue(stuff);
	}
	
  /// <summary>
  /// Once the margin generator, if active, has built, every CYETileCombine in the scene is
  /// recombined one time.
  /// </summary>
  void LateUpdate()
  {
	  if(!WasTilesRecombine && WasFirstUpdate)
	  {
		  if(!MyMarginGen || MyMarginGen.WasBuild)
		  {
			  foreach(CYETileCombine t in GameObject.FindObjectsOfType<CYETileCombine>())
				  t.Recombine();
			  WasTilesRecombine = true;
		  }
	  }
	  
	  // Result checks stop while time is stopped and while the victory screen countdown is
	  // running. In single player they also stop on a frame where some mission goal was just
	  // completed.
	  if((!IsMultiplayer() && CYEMissionController.Get() && CYEMissionController.Get().CheckIsSomeGoalCompleted())
	     || Time.timeScale <= 0)
		    return;

	  if(CYEIngameUI.Get() && CYEIngameUI.Get().CurrentTimeToShowVictoryScreen > 0 && CYEIngameUI.Get().CurrentTimeToShowVictoryScreen < CYEIngameUI.Get().TimeToShowVictoryScreen)
		    return;

	  // This block decides the outcome only until the game is finished. After that, only the
	  // after-lose branch at the end can show the victory screen again.
	  if(!FinishedGame)
	  {
		  /**
		  Distance combat damage application
		  */
		  TickDistantCombat();
		  
		  // Everything below needs a battle scene with the ingame UI.
		  if(!StoryMapController && CYEIngameUI.Get())
		  {
			  if(CYEGameStateController.LocalMultiplayerState != CYEGameStateController.LocalMultiplayerStates.VersusHuman)
			  {
				  // Outside local versus-human play, HITEM_WITH_ECONOMY unlocks under three
				  // conditions. Every building on a Food resource tile must be complete and owned
				  // by the leading player, the opponent's Food must be zero or less, and the
				  // battle description must not be named resources_true_intro. The count stops at
				  // the first food building that fails, which leaves the two counts unequal.
				  // Example: three food buildings, all owned and complete, give 3 and 3.
				  ATAchievements.Achievement a = AchieveThat.Get().Achievements.GetAchievementSavedState("HITEM_WITH_ECONOMY");
				  if(a == null || a.State != ATAchievements.Achievement.STATE.UNLOCKED)
				  {
					  int CountOfFoodBuildings=0;
					  int CountOfMyFoodBuildings=0;
					  foreach(CYEBuildingController Building in AllBuildings)
						  if(Building && Building.Tile && Building.Tile.ResourceOnTile && Building.Tile.ResourceOnTile.Type == "Food")
						  {
							  CountOfFoodBuildings++;
							  
							  if(!Building.Incomplete && Building.OwnerPlayer == GetLeadingPlayer())
								  CountOfMyFoodBuildings++;
							  else
								  break;
						  }
					  
					  if(CountOfFoodBuildings > 0 && CountOfMyFoodBuildings >= CountOfFoodBuildings && CYEMainResourcesController.Get().GetResourceQuantity(GetOpponentPlayer(), "Food") <= 0 && BattleDescription && BattleDescription.name != "resources_true_intro")
					  {
						  AchieveThat.Get().Achievements.Unlock("HITEM_WITH_ECONOMY");
					  }
				  }
			  }

			  // Counts each player's squads whose active plus inactive HP sum is above zero;
			  // squads of other players are not counted. These counts drive every outcome decision
			  // below.
			  int p1 = 0, p2 = 0;
			  foreach(CYESquadController Squad in Get().AllSquads)
			  {
				  if(Squad.PeopleHPSumValue + Squad.InactivePeopleHPSumValue > 0)
				  switch(Squad.Player)
			      {
					  case CYE_PLAYER.PLAYER1:
					       ++p1;
			               break;
			          case CYE_PLAYER.PLAYER2:
					      ++p2;
			              break;
			       }
			  }

			  // In multiplayer, the first frame a side is empty signals readiness for the summary,
			  // once. A network game then returns on each frame until OpponentIsReadyToSummary is
			  // set.
			  if(!FinishedGame && IsMultiplayer())
			  {
				  if(p1 == 0 || p2 == 0)
				  {
					  if(!IsReadyToSummary)
					  {
						  if(CYENetArmyController.Get())
							  CYENetArmyController.Get().OnReadyToSummary();
						  IsReadyToSummary = true;
					  }

					  if(CYENetArmyController.Get() && !OpponentIsReadyToSummary)
						  return;
				  }
			  }

			  // In single-player battles where player 1 still has squads, player 1's recorded
			  // death tiles are cleared and the Failure title is shown; otherwise the Crush title
			  // is shown. Player 2's death tiles are cleared while it has squads.
			  if(p1 > 0 && !CYENetArmyController.Get() && !CYEGameStateController.IsLocalMultiplayer())
			  {
				 LastPlayer1DeathsOnTiles.Clear();

				 CYEIngameUI.Get().FS_Title_General_Crush.gameObject.SetActive(false);
				 CYEIngameUI.Get().FS_Title_General_Failure.gameObject.SetActive(true);
			  }else if(CYEIngameUI.Get())
			  {
				 CYEIngameUI.Get().FS_Title_General_Crush.gameObject.SetActive(true);
				 CYEIngameUI.Get().FS_Title_General_Failure.gameObject.SetActive(false);
			  }

			  if(p2 > 0)
			    LastPlayer2DeathsOnTiles.Clear();
			   
			  // The multiplayer outcome comes only from the counts: both sides empty is a draw,
			  // and otherwise the side that still has squads wins. Example: p1 2, p2 0 gives
			  // PLAYER1WINS.
			  if(IsMultiplayer())
			  {
			      if(!FinishedGame)
			      {
				      if(p1==0 || p2==0)
				      {
						if(p1==0 && p2==0)
						  SetFinishedGame(CYE_GAMERESULTTYPE.DRAW);
						else if(p2==0)
						  SetFinishedGame(CYE_GAMERESULTTYPE.PLAYER1WINS);
						else if(p1==0)
						  SetFinishedGame(CYE_GAMERESULTTYPE.PLAYER2WINS);
	                  }
				  }
			  }else if(!IsMultiplayer())
			  {
			      bool TempWasMissionGoalAchieved = false;

		    	  if(CYEMissionController.Get())
			      {
					 // First pass over the usable goals (active, not completed, still achievable).
					 // While player 2 is empty, started capture-building goals check their
					 // completion again. Any achievable goal without CompleteAfterInTime counts as
					 // an open goal. Any achievable goal that is untimed, or still has InTime
					 // left, means not all goals are done.
					 bool TempAllMyGoalsCompleted = true;
					 bool TempExistsNotCompletedGoal = false;
	    			 foreach(CYEMissionGoal MyGoal in CYEMissionController.Get().Goals)
	    			 {
						if(!MyGoal.isActiveAndEnabled || MyGoal.IsCompleted || !MyGoal.PermanentlyCanBeAchieved)
							continue;
						
						if(p2 == 0 && MyGoal.TypeHash==CYECaptureBuildingGoal.GetMyHashType() && ((CYECaptureBuildingGoal)MyGoal).WasStart)
					      ((CYECaptureBuildingGoal)MyGoal).UpdateGameState(((CYECaptureBuildingGoal)MyGoal).CheckCanBeCompleted(true));

						if(MyGoal.CanBeAchieved)
						{
							if(!MyGoal.CompleteAfterInTime)
								TempExistsNotCompletedGoal = true;
							
							if(!MyGoal.CompleteAfterInTime || MyGoal.InTime > 0)
								TempAllMyGoalsCompleted = false;
						}
	    			 }
					
					 // Player 1 has wiped out player 2 but an untimed goal is still open, so no
					 // result is decided this frame.
					 if(p1 > 0 && p2 == 0 && TempExistsNotCompletedGoal)
						return;
					
					 // When player 2 is empty or all goals are done, started time-survival goals,
					 // crush-your-enemies goals and, with player 2 empty, protect-the-building
					 // goals are completed if still achievable. Crush goals first check their own
					 // completion. A goal whose SetIsCompleted succeeds may show its linked
					 // content.
					 if(p2 == 0 || TempAllMyGoalsCompleted)
					  foreach(CYEMissionGoal MyGoal in CYEMissionController.Get().Goals)
					  {
						if(!MyGoal || !MyGoal.isActiveAndEnabled)
							continue;

						if((MyGoal.TypeHash == CYETimeSurvivalGoal.GetMyHashType() && ((CYETimeSurvivalGoal)MyGoal).WasStart) 
						   || (MyGoal.TypeHash == CYEProtectTheBuildingGoal.GetMyHashType() && ((CYEProtectTheBuildingGoal)MyGoal).WasStart && p2 == 0)
						   || (MyGoal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() && ((CYECrushYourEnemiesGoal)MyGoal).WasStart))
						{
							if(MyGoal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType())
								((CYECrushYourEnemiesGoal)MyGoal).CheckCanBeCompleted();

							if(MyGoal.TypeHash == CYECaptureBuildingGoal.GetMyHashType() && !MyGoal.IsCompleted)
							{
								 MyGoal.SetPermanentlyCantBeAchieved();
								 TempWasMissionGoalAchieved |= true;
							}
							
							if(!MyGoal.IsCompleted && MyGoal.CanBeAchieved && MyGoal.PermanentlyCanBeAchieved)
							 if(MyGoal.SetIsCompleted())
					         {
							   MyGoal.CheckCanShowStuff();
					           TempWasMissionGoalAchieved = true;
							   Debug.Log(MyGoal);
					         }
						}
					  }
				
					 if(TempWasMissionGoalAchieved && TempAllMyGoalsCompleted)
					 {
						 Debug.Log("areUncompletedOnlyNullTimeGoals");
					 }
			      }

			      /**
			      If NO P1 units, try to achieve LetTheEnemiesCrushYouGoal goal
		    	  */
		    	  if(p1 <= 0 && CYEMissionController.Get())
			      foreach(CYEMissionGoal MyGoal in CYEMissionController.Get().Goals)
			        if(MyGoal && MyGoal.TypeHash == CYELetTheEnemiesCrushYouGoal.GetMyHashType() && ((CYELetTheEnemiesCrushYouGoal)MyGoal).WasStart && MyGoal.isActiveAndEnabled && !MyGoal.IsCompleted && MyGoal.CanBeAchieved && MyGoal.PermanentlyCanBeAchieved)
			          if(MyGoal.SetIsCompleted())
					  {
					    MyGoal.CheckCanShowStuff();
			            TempWasMissionGoalAchieved = true;
					  }

			      /**
			      If ALL mission goals are completed, try to achieve main
			      */
			      if(CYEMissionController.Get() && CYEMissionController.Get().CheckThatAllMainGoalsAreCompleted() && BattleState!=null && !BattleState.WasWon)
			      {
	                // WasWon is tested first, so the saved battle state is marked won only once.
	                BattleState.SetWon();
			        TempWasMissionGoalAchieved = true;
			      }

			      // Any goal change refreshes the mission state and asks for a state save through
			      // NotifySaveState.
			      if(TempWasMissionGoalAchieved)
	              {
	                CYEMissionController.Get().UpdateMissionGoalsState();
			        CYEGameStateController.Get().NotifySaveState(1f);
	              }

			      // Stops here if time is paused or a completed goal is still pending. Otherwise,
			      // all goals complete means player 1 wins.
			      if(Time.timeScale <= 0)
					      return;
			      if(CYEMissionController.Get() && CYEMissionController.Get().CheckIsSomeGoalCompleted())
			          return;
			      if(CYEMissionController.Get() && CYEMissionController.Get().CheckThatAllGoalsAreCompleted())
				  {
				    SetFinishedGame(CYE_GAMERESULTTYPE.PLAYER1WINS);
				  }

	            // If a side is empty and no result is set yet, both sides empty is a draw. When
	            // goals exist and no started, still open crush-your-enemies goal remains, the
	            // result is PLAYER2WINS whichever side is empty; otherwise the surviving side
	            // wins. Example: p1 3, p2 0, goals present and no open crush goal gives
	            // PLAYER2WINS.
	            if(!FinishedGame)
			    {
			     if (p1 == 0 || p2 == 0)
			     {
	               if (p1 == 0 && p2 == 0)
	               {
	                 SetFinishedGame(CYE_GAMERESULTTYPE.DRAW);
	               }else
	               {
	                 bool TempExistsCrushYourEnemiesGoal = false;
	                 if (CYEMissionController.Get())
	                 foreach (CYEMissionGoal MyGoal in CYEMissionController.Get().Goals)
	                 if (MyGoal && MyGoal.TypeHash == CYECrushYourEnemiesGoal.GetMyHashType() && ((CYECrushYourEnemiesGoal)MyGoal).WasStart && MyGoal.isActiveAndEnabled && !MyGoal.IsCompleted && MyGoal.CanBeAchieved && MyGoal.PermanentlyCanBeAchieved)
	                 {
	                    TempExistsCrushYourEnemiesGoal = true;
	                    break;
	                 }

	                 if (CYEMissionController.Get() && CYEMissionController.Get().Goals.Count > 0 && !TempExistsCrushYourEnemiesGoal)
	                 {
	                    SetFinishedGame(CYE_GAMERESULTTYPE.PLAYER2WINS);
	                 }
	                 else if (p2 == 0)
	                   SetFinishedGame(CYE_GAMERESULTTYPE.PLAYER1WINS);
	                 else if (p1 == 0)
	                   SetFinishedGame(CYE_GAMERESULTTYPE.PLAYER2WINS);
	               }
	            }
	          }
			  }
			      
			  // While the game is unfinished, the UI checks whether to show the success splash.
			  if(!FinishedGame && CYEIngameUI.Get())
	             CYEIngameUI.Get().CheckCanShowSuccessSplash(false);

			  if(!IsMultiplayer())
			  {
			     /**
			     Update unchecked Tile Objects
			     */
			     List<CYETileController> TilesToShow = new List<CYETileController>();
			     List<CYETileController> TilesToHide = new List<CYETileController>();

			     // Takes each started capture-building goal that is still open. Tiles whose
			     // building is not owned by the goal's player, or must be rebuilt and is
			     // incomplete, are marked to hide. The goal's other tiles are marked to show,
			     // including every tile of goals that are already completed. A tile marked to hide
			     // by any goal is then taken off the show list.
			     if(CYEMissionController.Get())
		         foreach(CYEMissionGoal MyGoal in CYEMissionController.Get().Goals)
			       if(MyGoal && MyGoal.isActiveAndEnabled && MyGoal.TypeHash == CYECaptureBuildingGoal.GetMyHashType() && ((CYECaptureBuildingGoal)MyGoal).WasStart)
			       {
	             
			    	 foreach(CYETileController TileObject in ((CYECaptureBuildingGoal)MyGoal).AllBuildingTileObjects)
			         if(TileObject)
			         {
			    	   if(!MyGoal.IsCompleted && MyGoal.PermanentlyCanBeAchieved && TileObject.BuildingOnTile)
			    	   if((((CYECaptureBuildingGoal)MyGoal).MustRebuildOwnBuilding && TileObject.BuildingOnTile.Incomplete) || TileObject.BuildingOnTile.OwnerPlayer != MyGoal.MyPlayer)
			    	   {
			    		 if(!TilesToHide.Contains(TileObject))
			    	       TilesToHide.Add(TileObject);
			    		 continue;
			    	   }

			    	   if(!TilesToShow.Contains(TileObject))
			              TilesToShow.Add(TileObject);
			         }
			       }

				  // Adds one skull prefab instance as a child of each hidden tile. An existing
				  // child whose name contains the prefab name counts as a skull, so repeated
				  // frames do not stack copies. Shown tiles lose their first such child.
				  foreach(CYETileController Tile in TilesToHide)
				  {
					TilesToShow.Remove(Tile);

					bool FindedSkullObject = false;
	            
			        foreach(Transform child in Tile.transform)
					if(child.name.Contains(CYEMainConfig.Get().GraphicsSettings.BuildingSkullPrefab.name))
					{
						FindedSkullObject = true;
	                    break;
					}

				    if(!FindedSkullObject)
				    {
				       GameObject NewInstance = Instantiate(CYEMainConfig.Get().GraphicsSettings.BuildingSkullPrefab, Tile.transform.position, Quaternion.identity) as GameObject;
				       NewInstance.transform.parent = Tile.transform;
				    }
				  }

				  foreach(CYETileController Tile in TilesToShow)
				   foreach(Transform child in Tile.transform)
			       if(child.name.Contains(CYEMainConfig.Get().GraphicsSettings.BuildingSkullPrefab.name))
			       {
			          Destroy(child.gameObject);
					  break;
			       }
			  }

			  // On finishing in single player, goal state overrides the result. Player 2 wins if
			  // it still has squads and no goal was achieved; player 1 wins if at least one goal
			  // was achieved; otherwise the earlier result stands.
			  if(!IsMultiplayer() && FinishedGame && CYEMissionController.Get())
			  {
				  CYEMissionController.Get().UpdateMissionGoalsState();

			      if(p2 > 0 && CYEMissionController.Get() && !CYEMissionController.Get().IsJustAchievedSomeGoal && !CYEMissionController.Get().IsEvenOneGoalAchieved)
				  GameResult = CYE_GAMERESULTTYPE.PLAYER2WINS;
				  else if(CYEMissionController.Get().IsEvenOneGoalAchieved)
				  GameResult = CYE_GAMERESULTTYPE.PLAYER1WINS;
			  }

			  // The victory screen is shown and the state saved on the frame the game finishes.
			  if(FinishedGame)
			  {
		  	   CYEIngameUI.Get().ShowVictoryScreen(GameResult, true);
			   
			   CYEGameStateController.Get().SaveState();
		  	  }
		  }
	  }else if(StuffToShowAfterMainLose && Time.timeScale > 0)
	  {
	     // After the game is finished, with after-lose content assigned and time running, the
	     // victory screen is shown again whenever its countdown is not in progress.
	     if(CYEIngameUI.Get().CurrentTimeToShowVictoryScreen <= 0 || CYEIngameUI.Get().CurrentTimeToShowVictoryScreen >= CYEIngameUI.Get().TimeToShowVictoryScreen)
	  	   CYEIngameUI.Get().ShowVictoryScreen(GameResult, true);
	  }
  }
    
    /// <summary>
    /// Sets the flag that stops the outcome logic and records the result. It shows nothing by
    /// itself.
    /// </summary>
    public void SetFinishedGame(CYE_GAMERESULTTYPE result)
    {
      if(CYEGameStateController.ShowOtherLogs)
      	Debug.Log("SetFinishedGame: " + result);
      FinishedGame = true;
      GameResult = result;
    }

    /// <summary>
    /// The item is dequeued even when showing it fails, so a failing item is dropped and not
    /// retried.
    /// </summary>
    void CheckQueueAndShowNextStuff()
    {
        if (Time.timeScale > 0 && StuffToShowQueue.Count > 0)
        {
            CYEStuffToShow stuff = StuffToShowQueue.Dequeue();
            if (stuff != null)
                CYEWorldController.Get().ShowUIStuff(stuff);
        }
    }

    /// <summary>
    /// Linear search by exact name in either the global shown list or the current campaign's list.
    /// </summary>
    public bool CheckWasShown(string stuff_name,bool onlyGlobals=false)
    {
        if (onlyGlobals)
        {
            foreach (string WasStuff in CYEGameStateController.Get().GameState.ShownGlobalStuff)
            {
                if (WasStuff == stuff_name)
                    return true;
            }
        }else
        {
            foreach(string WasStuff in CYEGameStateController.Get().CurrentCampaign.ShownStuff)
            {
                if (WasStuff == stuff_name)
                    return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Returns true when the content is, or stays, on screen. If it is the current dialogue set,
	/// true needs the panel active, time stopped and chunks left. Otherwise a dialogue set
	/// component is added and shown, or a tutorial set is shown through the tutorial UI; with
	/// neither it returns false. Start relies on false to unfreeze time.
	/// </summary>
	public bool ShowUIStuff(CYEStuffToShow stuffToShow)
	{
	  if(stuffToShow == null)
	    return false;

	  if(!CYEDialogueUI.Get())
	    return false;

	  if(CYEDialogueUI.Get().CurrentDialogueSet != null && CYEDialogueUI.Get().CurrentDialogueSet.DialogueSetID == stuffToShow.name)
	  {
	     if(!CYEDialogueUI.Get().IsDialoguePanelActive() || Time.timeScale > 0 || CYEDialogueUI.Get().CurrentDialogueChunkId >= CYEDialogueUI.Get().CurrentDialogueSet.Content.Count)
	       return false;
	     return true;
	  }

	  CYEDialogueSet d = stuffToShow.gameObject.GetComponent<CYEDialogueSet>();
	  if(d)
	  {
		  if(CYEDialogueUI.Get().AddNewDialogue(d))
	   	    return CYEDialogueUI.Get().ShowNewDialogue(stuffToShow.name);
    	  else
		    return false;
	  }

	  if(CYETutorialUI.Get() && stuffToShow.gameObject.GetComponent<CYETutorialSet>())
		return CYETutorialUI.Get().ShowNewTutorial(stuffToShow.name);

	  return false;
	}

	/// <summary>
	/// Finds the current campaign's saved battle with this NameID, creating and appending one when
	/// asked, and makes sure the result's Statistics is not null. A null or empty name returns null
	/// without touching the save.
	/// </summary>
	public CYEBattleState GetBattleStateFromSave(string battleName,bool addIfNotExist=true)
	{
		CYEBattleState result = null;
		if(battleName!=null && battleName != string.Empty)
		{
		  List<CYEBattleState> NowBattles = CYEGameStateController.Get().CurrentCampaign.VisitedBattles;
		  foreach(CYEBattleState WasBattle in NowBattles)
		  if(WasBattle.NameID != null && WasBattle.NameID != string.Empty && WasBattle.NameID == battleName)
		  {
		    result = WasBattle;
		    break;
		  }

		  if(addIfNotExist && result == null)
		  {
		    result = new CYEBattleState();
			result.NameID = battleName;
		    CYEGameStateController.Get().CurrentCampaign.VisitedBattles.Add(result);
		  }

		  if(result!=null && result.Statistics==null)
			  result.Statistics = new CYEGameplayStatistics();
		}

		return result;
	}

	/// <summary>
	/// Shows the bottom fraction delta of defaultSprite, or the top fraction when inverse, by
	/// creating a cropped sprite. It does so only when the crop differs from the current sprite,
	/// and then returns true. Delta is clamped to [0, 1]. Example: height 32 and delta 0.5 give a
	/// 16-pixel rect, and inverse shifts that rect up by 16 to keep the top half.
	/// </summary>
	public bool UpdateMorphSprite(SpriteRenderer spriteRenderer2Update, Sprite defaultSprite, float delta, bool inverse = false, float yPivotOffset = 0)
	{
	   if(!spriteRenderer2Update || !defaultSprite)
	      return false;
			   
	   delta = Mathf.Clamp(delta,0,1);
	      
	   if (inverse)
		    delta = (1f - delta);

	   Rect NowMorphRect = new Rect(Mathf.RoundToInt(defaultSprite.textureRect.xMin),
		    Mathf.RoundToInt(defaultSprite.textureRect.yMin + (inverse?(defaultSprite.rect.height*(1f-delta)):0)),
			Mathf.RoundToInt(defaultSprite.rect.width),
			Mathf.RoundToInt(defaultSprite.rect.height * delta));

	   if(!spriteRenderer2Update.sprite || spriteRenderer2Update.sprite.texture != defaultSprite.texture || spriteRenderer2Update.sprite.rect.min != NowMorphRect.min || spriteRenderer2Update.sprite.rect.max != NowMorphRect.max)
	   {
			   // The pivot is normalised, then divided by the kept fraction so it stays on the
			   // same texture point within the shorter sprite; inverse measures it from the top.
			   // Example: a centre pivot of 0.5 with half the height kept becomes 1.0, the top
			   // edge of the cropped sprite. A zero fraction leaves the pivot unscaled.
			   Vector2 pivot = defaultSprite.pivot;
			   pivot.x/=defaultSprite.rect.width;
			   pivot.y/=defaultSprite.rect.height;
			   pivot.y+=yPivotOffset;

			   float realMorphValue = (float)(Mathf.RoundToInt(defaultSprite.rect.height * delta)) / defaultSprite.rect.height;
			   if(inverse)
			     pivot.y = 1f-pivot.y;
			   if(realMorphValue != 0)
			      pivot.y /= realMorphValue; 
			   if(inverse)
			     pivot.y = 1f-pivot.y;

		       Sprite CreatedSprite = Sprite.Create(defaultSprite.texture,
		   	   NowMorphRect,
		   	   pivot,
		   	   defaultSprite.pixelsPerUnit,
		   	   0,
		   	   SpriteMeshType.FullRect
		   	   );
		   
		       CreatedSprite.name = "MS";
               spriteRenderer2Update.sprite = CreatedSprite;
		       return true;
	   }

	   return false;
	}

	/// <summary>
	/// Assigns dst unless the current material's name already contains dst's name; a null dst is
	/// assigned as well. A current material whose name contains (Instance), the suffix Unity gives
	/// per-renderer copies, is destroyed first. Returns whether an assignment happened.
	/// </summary>
	public bool SetNewMaterial(SpriteRenderer src, Material dst)
	{
		if(!src)
		  return false;

		if(src.material == null && dst != null || (dst == null || src.material.name.Contains(dst.name)==false))
		{
		  if(src.material && src.material.name.Contains("(Instance)")==true)
		    Destroy(src.material);
		  
		  src.material = dst;
		  return true;
		}
		
		return false;
	}

	/// <summary>
	/// Same rule as SetNewMaterial, applied to the shared material.
	/// </summary>
	public bool SetNewSharedMaterial(SpriteRenderer src, Material dst)
	{
		if(!src)
		  return false;
		
		if(src.sharedMaterial == null && dst != null || (dst == null || src.sharedMaterial.name.Contains(dst.name)==false))
		{
		  if(src.sharedMaterial && src.sharedMaterial.name.Contains("(Instance)")==true)
		    Destroy(src.sharedMaterial);

		  src.sharedMaterial = dst;
		  return true;
		}

		return false;
	}

	/// <summary>
	/// Rebuilds ArmyControllers from the components on this object and sets the per-player flags
	/// from those that are active and enabled. The human flags come from HumanArmyControllers as
	/// filled in Awake. It runs in Awake, Start and each Update, so disabling a controller changes
	/// the flags on the next frame.
	/// </summary>
	private void UpdateArmyControllersExisting()
	{
		ArmyControllers.Clear();
		CYEArmyController[] AC = GetComponents<CYEArmyController>();
		if(AC.Length > 0)
			ArmyControllers.AddRange(AC);

		IsArmyControllerForPlayer1 = false;
		IsArmyControllerForPlayer2 = false;
		foreach(CYEArmyController Controller in ArmyControllers)
		{ 
			if(!Controller.isActiveAndEnabled)
			   continue;

			if(Controller.Player == CYE_PLAYER.PLAYER1)
			  IsArmyControllerForPlayer1 = true;
			else if(Controller.Player == CYE_PLAYER.PLAYER2)
			  IsArmyControllerForPlayer2 = true;
		}

		IsHumanArmyControllerForPlayer1 = false;
		IsHumanArmyControllerForPlayer2 = false;
		foreach(CYEHumanArmyController Controller in HumanArmyControllers) 
		{ 
			if(!Controller.isActiveAndEnabled)
			   continue;

			if(Controller.Player == CYE_PLAYER.PLAYER1)
			  IsHumanArmyControllerForPlayer1 = true;
			else if(Controller.Player == CYE_PLAYER.PLAYER2)
			  IsHumanArmyControllerForPlayer2 = true;
		}
	}

	/// <summary>
	/// Local multiplayer here means both players have active human controllers.
	/// </summary>
	public bool IsLocalMultiplayer()
	{
		return IsHumanArmyControllerForPlayer1 && IsHumanArmyControllerForPlayer2;
	}

	/// <summary>
	/// True for online play (a network army controller exists) or for local two-human play.
	/// </summary>
	public bool IsMultiplayer()
	{
		return CYENetArmyController.Get() || IsLocalMultiplayer();
	}

	public bool IsHumanPlayer(CYE_PLAYER player)
	{
		if(player==CYE_PLAYER.PLAYER1)
		  return IsHumanArmyControllerForPlayer1;
		else if(player==CYE_PLAYER.PLAYER2)
		  return IsHumanArmyControllerForPlayer2;
		return false;
	}

	/// <summary>
	/// Returns the first human controller for the player, or null.
	/// </summary>
	public CYEHumanArmyController GetHumanArmyController(CYE_PLAYER player)
	{
		for(int i=0;i<HumanArmyControllers.Count;i++)
	    if(HumanArmyControllers[i].Player == player)
		{
			return HumanArmyControllers[i];
		}
	  return null;
	}

    GameObject TilesContainer;
    GameObject SquadsContainer;
    GameObject BuildingsContainer;
    GameObject ResourcesContainer;
    GameObject ItemsContainer;

    /// <summary>
    /// One ranged hit waiting for TickDistantCombat. It holds the kill amount and force, the target
    /// squad and its network id, the attacking squad, the hit direction, and the killer's player
    /// and squad type for statistics.
    /// </summary>
    public struct DistantCombatDamage
    {
		public float KillCount;
		public float KillForce;
		public CYESquadController SquadToDamage;
		public int SquadToDamageNetID;
		public CYESquadDistantAttacks DamagerDistantAttacksSquad;
		public Vector2 AttackFromSide;
        public CYE_PLAYER KillerPlayer;
        public string KillerSquadType;
	}
	
#region Getters
	public int SizeX
	{
		get { return TileCountX; }
	}
	
	public int SizeY
	{
		get { return TileCountY; }
	}

    public GameObject TilesContainerObject
    {
	  get { return TilesContainer; }
    }

    public GameObject SquadsContainerObject
    {
      get { return SquadsContainer; }
    }

    public GameObject BuildingsContainerObject
    {
	  get { return BuildingsContainer; }
    }

    public GameObject ResourcesContainerObject
    {
	  get { return ResourcesContainer; }
    }

    /// <summary>
    /// The only container with a setter, so other code can replace the items parent.
    /// </summary>
    public GameObject ItemsContainerObject
    {
	  get { return ItemsContainer; }
	  set { ItemsContainer = value; }
    }

    [System.Serializable]
    public class KillStatistics
    {
        public float KillsCount;
	    public float DistantKillsCount;
	    public string KillerSquadType = string.Empty;
    }
#endregion
	
#region subFunctions
	/// <summary>
	/// Picks the player's list and returns the first entry whose KillerSquadType occurs inside the
	/// given type string. An empty query matches nothing, while an entry with an empty type matches
	/// any non-empty query.
	/// </summary>
	public KillStatistics GetKillStatistics(CYE_PLAYER killer_player, string killerSquadType)
    {
	    List<KillStatistics> NowList = null;

        if (killer_player == CYE_PLAYER.PLAYER1)
            NowList = KillStatisticsForPlayer1;
        else if (killer_player == CYE_PLAYER.PLAYER2)
            NowList = KillStatisticsForPlayer2;
        else
            NowList = KillStatisticsForOtherPlayers;

        if (NowList != null && NowList.Count > 0)
        {
			for (int i = 0; i < NowList.Count; i++)
			{
                KillStatistics KS = NowList[i];
			    if (killerSquadType != string.Empty && killerSquadType.Contains(KS.KillerSquadType))
                    return KS;
			}
        }

        return null;
    }

	/// <summary>
	/// Sums kills, or only distant kills, over all squad types in the player's list; an empty list
	/// gives 0.
	/// </summary>
	public float GetTotalKillsCount(CYE_PLAYER killer_player, bool onlyDistantKilling = false)
	{
	    List<KillStatistics> NowList = null;

        if (killer_player == CYE_PLAYER.PLAYER1)
            NowList = KillStatisticsForPlayer1;
        else if (killer_player == CYE_PLAYER.PLAYER2)
            NowList = KillStatisticsForPlayer2;
        else
            NowList = KillStatisticsForOtherPlayers;

        float killCount = 0;
        if (NowList != null && NowList.Count > 0)
        {
            for (int i = 0; i < NowList.Count; i++)
            {
                KillStatistics KS = NowList[i];

		        if(onlyDistantKilling)
		           killCount += KS.DistantKillsCount;
		        else
		           killCount += KS.KillsCount;
            }
        }

        return killCount;
	}

	/// <summary>
	/// Adds the count to the entry for this killer and squad type, or creates one whose distant
	/// kills are 0 or the count. Outside local versus-human play, positive counts also go into the
	/// battle and global statistics. Leading-player kills count as single or multi kills, depending
	/// on whether a network controller exists, and as MyKills. Opponent kills count as EnemyKills.
	/// The online-only statistics are refreshed and updated when a network controller exists.
	/// </summary>
	public bool UpdateKillStatistics(CYE_PLAYER killer_player, string killerSquadType, float count, CYETileController kill_on_tile, bool isDistantKilling = false)
    {
	    KillStatistics NowKillStat = GetKillStatistics(killer_player, killerSquadType);
	    if(NowKillStat == null)
	    {
	       List<KillStatistics> NowList = null;
           if (killer_player == CYE_PLAYER.PLAYER1)
               NowList = KillStatisticsForPlayer1;
           else if (killer_player == CYE_PLAYER.PLAYER2)
               NowList = KillStatisticsForPlayer2;
           else
               NowList = KillStatisticsForOtherPlayers;
		   
           if (NowList != null)
           {
			  NowKillStat = new KillStatistics();
			  NowKillStat.KillerSquadType = killerSquadType;
			  NowKillStat.KillsCount = count;
			  if(isDistantKilling)
				 NowKillStat.DistantKillsCount = count;
			  else
				 NowKillStat.DistantKillsCount = 0;
			  NowList.Add(NowKillStat);
           }
	    }else
		{
		  NowKillStat.KillsCount += count;
		  if(isDistantKilling)
		    NowKillStat.DistantKillsCount += count;
		}

		if(CYEGameStateController.LocalMultiplayerState != CYEGameStateController.LocalMultiplayerStates.VersusHuman && count > 0)
		{
			if(CYENetArmyController.Get())
		      CYEGameStateController.Get().GameState.UpdateOnlyMultiGlobalStatistics();

		    if(killer_player == GetLeadingPlayer())
		    {
				if(!CYENetArmyController.Get())
				{
				  if(BattleState!=null)
					BattleState.Statistics.TotalSingleKills+=count;
				  CYEGameStateController.Get().GameState.GlobalStatistics.TotalSingleKills+=count;
				}else
				{
				  if(BattleState!=null)
					BattleState.Statistics.TotalMultiKills+=count;
				  CYEGameStateController.Get().GameState.GlobalStatistics.TotalMultiKills+=count;
				  CYEGameStateController.Get().GameState.OnlyMultiGlobalStatistics.TotalMultiKills+=count;
				}
				
				if(BattleState!=null)
					BattleState.Statistics.MyKills+=count;
				CYEGameStateController.Get().GameState.GlobalStatistics.MyKills+=count;
				
				if(CYENetArmyController.Get())
					CYEGameStateController.Get().GameState.OnlyMultiGlobalStatistics.MyKills+=count;
		    }else if(killer_player == GetOpponentPlayer())
		    {
				if(BattleState!=null)
					BattleState.Statistics.EnemyKills+=count;
				CYEGameStateController.Get().GameState.GlobalStatistics.EnemyKills+=count;
				
				if(CYENetArmyController.Get())
					CYEGameStateController.Get().GameState.OnlyMultiGlobalStatistics.EnemyKills+=count;
		    }
		}
		
		return false;
	}

    public void SetLeadingPlayer(CYE_PLAYER player)
    {
        LeadingPlayer = player;
    }

    public CYE_PLAYER GetLeadingPlayer()
    {
        return LeadingPlayer;
    }

    /// <summary>
    /// Any leading player other than PLAYER1 gives PLAYER1.
    /// </summary>
    public CYE_PLAYER GetOpponentPlayer()
    {
        if (LeadingPlayer == CYE_PLAYER.PLAYER1)
            return CYE_PLAYER.PLAYER2;
        return CYE_PLAYER.PLAYER1;
    }

  /// <summary>
  /// Splits count into icons of at most MaxBeerTributeCountPerIcon each; for example 7 with a
  /// maximum of 3 spawns icons of 3, 3 and 1. A count of 0 or less spawns nothing and plays no
  /// sound. Random is reseeded from the time and the position.
  /// </summary>
  public void SpawnNewBeer(Vector3 position, int count, Transform parent = null, bool with_animation = true)
  {
	  int CurrentBeerCount = count;
	  UnityEngine.Debug.Log("SpawnNewBeer with anim " + with_animation);
	  UnityEngine.Random.seed = (int)(Time.time * 10000 + position.x + position.y);

	  if(CurrentBeerCount > 0 && with_animation)
		CYESoundManager.Get().SpawnRandomSound(CYEMainConfig.Get().AudioSettings.BeerTributeDropSounds
		   , position, 1, true, false, 0, 0, string.Empty, false, true);
	  
	  while(CurrentBeerCount > 0)
	  {
		  int IconTributeCount = Mathf.Min(CurrentBeerCount, CYEMainConfig.Get().GameplaySettings.MaxBeerTributeCountPerIcon);
		  CurrentBeerCount -= IconTributeCount;
		  GameObject NewInstance = Instantiate(CYEMainConfig.Get().GameplaySettings.BeerTributeIconPrefab, position, UnityEngine.Quaternion.Euler(0,0,0))
			  as GameObject;
		  
		  if(parent)
		    NewInstance.transform.parent = parent;
		  
		  if(NewInstance)
		  {
			  CYETributeIcon NewInstanceTributeIcon = NewInstance.GetComponent<CYETributeIcon>();
			  if(NewInstanceTributeIcon)
			  	NewInstanceTributeIcon.TributeCount = IconTributeCount;

			  CYEParabolicMove NewInstanceParabolicMove = NewInstance.GetComponent<CYEParabolicMove>();
			  if(NewInstanceParabolicMove)
			  {
				  // After two unscaled seconds the seed is also offset by each instance's id. Each
				  // icon gets random min and max landing spots up to Delta (1.5 to 2.5) away
				  // horizontally and half that vertically. Their y is clamped to 0.28 above the
				  // bottom and 0.25 below the top of the tile bounds.
				  if(Get().UnscaledTimeSinceAwake > 2f)
				    Random.seed += NewInstance.GetInstanceID();
				  float Delta = Random.Range(1.5f,2.5f);
				  NewInstanceParabolicMove.MinDestinationPlace = new UnityEngine.Vector2(position.x + Random.Range(-Delta,Delta), position.y + 0.5f * Random.Range(-Delta,Delta));
				  NewInstanceParabolicMove.MaxDestinationPlace = new UnityEngine.Vector2(position.x + Random.Range(-Delta,Delta), position.y + 0.5f * Random.Range(-Delta,Delta));
				  NewInstanceParabolicMove.MinDestinationPlace.y = Mathf.Clamp(NewInstanceParabolicMove.MinDestinationPlace.y, Get().GlobalBounds.min.y + 0.28f, Get().GlobalBounds.max.y-0.25f);
				  NewInstanceParabolicMove.MaxDestinationPlace.y = Mathf.Clamp(NewInstanceParabolicMove.MaxDestinationPlace.y, Get().GlobalBounds.min.y + 0.28f, Get().GlobalBounds.max.y-0.25f);

				  NewInstanceParabolicMove.Ini();
			  }

			  // Without animation the icon is placed on its destination at once, its mover is
			  // removed and its sprite is shown.
			  if(!with_animation)
			  {
			    if(NewInstanceParabolicMove)
			    {
					NewInstance.transform.position = NewInstanceParabolicMove.DestinationPlace;
					Destroy(NewInstanceParabolicMove);
				}
				if(NewInstanceTributeIcon)
				{
					NewInstanceTributeIcon.WithAnimation = false;
				    NewInstanceTributeIcon.MySpriteRenderer.enabled = true;
				}
			  }
		  }
		 }
	}
  
  
  /// <summary>
  /// Collects each beer tribute icon whose collider contains the point, scanning the list
  /// backwards. An icon under a story map village credits the battle with the village's name while
  /// it still has beers to earn. The icon's count is added to the campaign beer count and the
  /// battle's earned total, and subtracted from what remains. FIRST_BEER is unlocked when the
  /// campaign had no beer before. Each collected icon is told to earn with a running index.
  /// </summary>
  public bool EarnTributeAt(Vector3 position)
  {
	  bool AnyEarn = false;
	  CYETributeIcon NowEarnTI = null;
	  int TotalCount = 0;
	  int EarnTotalCount = 0;
	  if(Get().AllTributeIcons.Count > 0)
	  {
		  for (int q=Get().AllTributeIcons.Count-1;q >= 0;q--)
		  {
			  CYETributeIcon TributeInfo = Get().AllTributeIcons[q];
			  
			  NowEarnTI = null;
			  
			  if(TributeInfo.GetComponent<Collider2D>().OverlapPoint(position))
			  {
				  if(TributeInfo.TributeType == "Beer")
					NowEarnTI = TributeInfo;
				  
				  if(NowEarnTI)
				  {
					   CYEStoryMapVillage VillageS = null;
					   if(NowEarnTI.transform.parent)
						 VillageS = NowEarnTI.transform.parent.GetComponent<CYEStoryMapVillage>();
					   
					   if(VillageS && CYEGameStateController.Get().CurrentCampaign.VisitedBattles != null)
					   {
						   foreach(CYEBattleState BattleS in CYEGameStateController.Get().CurrentCampaign.VisitedBattles)
						   if(VillageS.gameObject.name == BattleS.NameID)
						   {
							   if (BattleS.BeersToEarn > 0)
							   {
								   BattleS.TotalEarnedBeers += NowEarnTI.TributeCount;
								   
								   if (AchieveThat.Get() && CYEGameStateController.Get().CurrentCampaign.BeerCount <= 0)
								   {
									   ATAchievements.Achievement FirstBeerAchievement = AchieveThat.Get().Achievements.GetAchievementSavedState("FIRST_BEER");
									   if (FirstBeerAchievement == null || FirstBeerAchievement.ID == string.Empty || FirstBeerAchievement.State != ATAchievements.Achievement.STATE.UNLOCKED)
										   AchieveThat.Get().Achievements.Unlock("FIRST_BEER");
								   }
								   
								   CYEGameStateController.Get().CurrentCampaign.BeerCount += NowEarnTI.TributeCount;
								   EarnTotalCount+=NowEarnTI.TributeCount;

							       BattleS.BeersToEarn -= NowEarnTI.TributeCount;

						  		   VillageS.UpdateTexts(BattleS.BeersToEarn.ToString());
								   AnyEarn = true;
							   }
							   
							   // The village's tribute object is hidden once nothing remains to
							   // earn.
							   if(BattleS.BeersToEarn <= 0)
								   VillageS.BeerTributeObject.SetActive(false);
							   
							   break;
						   }
					    }
					
					  NowEarnTI.EarnThis(TotalCount);
					  TotalCount++;
				   }
			   }
		    }
      }
	  
	  // Any credit refreshes the story map statistics panel and asks for a state save.
	  if(AnyEarn)
	  {
         CYEStoryMapUI.Get().UpdateStatisticsPanel();
         CYEGameStateController.Get().NotifySaveState(3f);
      }
	  return AnyEarn;
  }
  
  /// <summary>
  /// For each won battle, the village with the same name spawns beer equal to its tribute quantity,
  /// and that amount is added to what remains to be earned. Icons animate when asked, or when the
  /// battle was just won.
  /// </summary>
  public void MakeNewBeerTributes(bool with_animation = false)
  {
       CYEStoryMapVillage[] Villages = GameObject.FindObjectsOfType<CYEStoryMapVillage>();
	   
	   if(CYEGameStateController.Get().CurrentCampaign.VisitedBattles != null)
	   foreach(CYEBattleState BattleS in CYEGameStateController.Get().CurrentCampaign.VisitedBattles)
	   if(BattleS.WasWon)
       {
		  foreach(CYEStoryMapVillage NowVillage in Villages)
		  {
			if(NowVillage.gameObject.name == BattleS.NameID)
			{
			    if(BattleS.WasWon)
			    {
				   CYEWorldController.Get().SpawnNewBeer(NowVillage.transform.position, NowVillage.BeerTributeQuantity,NowVillage.transform,with_animation || BattleS.IsJustWon);
				   BattleS.BeersToEarn += NowVillage.BeerTributeQuantity;
				   NowVillage.UpdateTexts(BattleS.BeersToEarn.ToString());
				}
				break;
			}
		  }
		}
  }

  /// <summary>
  /// Snaps position to the centre of its tile, then limits the offset from startPos to horizontal,
  /// vertical or an exact diagonal. The smaller axis is dropped when it is under half the larger
  /// one, or when the diagonal point would leave GlobalBounds; otherwise it is set equal to the
  /// larger axis. Example: start (0,0) and snapped (3,1) give (3,0); snapped (3,2) gives (3,3) if
  /// it lies inside the bounds. The result keeps position's z.
  /// </summary>
  public Vector3 SnapToTile(Vector3 startPos, Vector3 position)
  {
	  Vector3 ReturnPosition = position;
	  
	  ReturnPosition.x = Mathf.Clamp(ReturnPosition.x,GlobalBoundsMin.x,GlobalBoundsMax.x);
	  ReturnPosition.y = Mathf.Clamp(ReturnPosition.y,GlobalBoundsMin.y,GlobalBoundsMax.y);
	  
	  ReturnPosition -= GlobalBoundsMin;
	  // The Min with TileCount-1 keeps a point on the maximum edge in the last tile instead of one
	  // past it.
	  ReturnPosition.x = Mathf.Min(Mathf.FloorToInt(ReturnPosition.x), TileCountX-1);
	  ReturnPosition.y = Mathf.Min(Mathf.FloorToInt(ReturnPosition.y), TileCountY-1);
	  ReturnPosition += GlobalBoundsMin;

	  ReturnPosition += new Vector3(0.5f,0.5f,0.5f);

	  
	  Vector3 RelativeToStartPosition;
	  RelativeToStartPosition = ReturnPosition-startPos;

	  Vector3 Entered2Directions;
	  Entered2Directions = new Vector3(Mathf.Abs(RelativeToStartPosition.x), Mathf.Abs(RelativeToStartPosition.y),0);
	  if(Entered2Directions.x > Entered2Directions.y)
      {
          if (Entered2Directions.y < 0.5f * Entered2Directions.x || !GlobalBounds.Contains(startPos + new Vector3(0, Entered2Directions.x * (RelativeToStartPosition.y < 0 ? -1 : 1), 0)))
            Entered2Directions.y = 0;
          else
            Entered2Directions.y = Entered2Directions.x;
      }else
      {
          if (Entered2Directions.x < 0.5f * Entered2Directions.y || !GlobalBounds.Contains(startPos + new Vector3(Entered2Directions.y * (RelativeToStartPosition.x < 0 ? -1 : 1), 0, 0)))
            Entered2Directions.x = 0;
          else
            Entered2Directions.x = Entered2Directions.y;
      }

	  if(RelativeToStartPosition.x<0)
	    Entered2Directions.x*=-1;
	  
	  if(RelativeToStartPosition.y<0)
	    Entered2Directions.y*=-1;

	  ReturnPosition = Entered2Directions + startPos;
	  ReturnPosition.z = position.z;
	  
	  return ReturnPosition;
  }
  
  /// <summary>
  /// Clamps to the tile area and returns the centre of the tile that holds the point, with z 0.
  /// Example: min (-0.5,-0.5) and the point (2.3,1.9) give (2,2).
  /// </summary>
  public Vector3 SnapToEveryTile(Vector3 position)
  {
    Vector3 ReturnPosition = position;
    ReturnPosition.z = 0;
	  
	  ReturnPosition.x = Mathf.Clamp(ReturnPosition.x,GlobalBoundsMin.x,GlobalBoundsMax.x);
	  ReturnPosition.y = Mathf.Clamp(ReturnPosition.y,GlobalBoundsMin.y,GlobalBoundsMax.y);
	  
	  ReturnPosition -= GlobalBoundsMin;
	  ReturnPosition.x = Mathf.Min(Mathf.FloorToInt(ReturnPosition.x), TileCountX-1);
	  ReturnPosition.y = Mathf.Min(Mathf.FloorToInt(ReturnPosition.y), TileCountY-1);
	  ReturnPosition += GlobalBoundsMin;

	  ReturnPosition += new Vector3(0.5f,0.5f,0);
	  
	  return ReturnPosition;
  }
  
  /// <summary>
  /// Works like SnapToEveryTile but without clamping, so points outside the area map to cell
  /// centres beyond it.
  /// </summary>
  public Vector3 SnapToTileGrid(Vector3 position)
  {
	  Vector3 ReturnPosition = position;
	  
	  ReturnPosition -= GlobalBoundsMin;
	  ReturnPosition.x = Mathf.FloorToInt(ReturnPosition.x);
	  ReturnPosition.y = Mathf.FloorToInt(ReturnPosition.y);
	  ReturnPosition += GlobalBoundsMin;

	  ReturnPosition += new Vector3(0.5f,0.5f,0);
	  
	  ReturnPosition.z = 0;
	  return ReturnPosition;
  }

  /// <summary>
  /// Projects the offset from startPos onto whichever of the eight directions matches it best, the
  /// later index winning ties. Example: offset (2,1) matches the (1,1) diagonal best, with a dot
  /// product of about 0.95, and gives start + (1.5,1.5). Offsets shorter than 0.00001 return
  /// startPos.
  /// </summary>
  public Vector3 SnapToPossibleDir(Vector3 startPos, Vector3 position)
  {
	  Vector3 ReturnPosition = new Vector3();
	  
	  int BestI = -1;
	  float BestValue = -1;
	  Vector3 StartEndVector = position - startPos;
	  StartEndVector.z = 0;

      if (StartEndVector.magnitude <= 0.00001f)
      {
          ReturnPosition = startPos;
      }else
      {

      Vector3 StartEndNVector = StartEndVector.normalized;
	  for(int i=0;i<PossibleDirections.Length;i++)
	  {
		  float Value = Vector3.Dot(PossibleDirections[i].normalized,StartEndNVector);
		  
		  if(Value >= BestValue)
		  {
			  BestValue = Value;
			  BestI = i;
		  }
	  }

	    ReturnPosition = startPos + PossibleDirections[BestI].normalized * StartEndVector.magnitude * BestValue;
      }

	  return ReturnPosition;
  }
  

  /// <summary>
  /// Returns the squads list of the tile under position, or all squads including animals when
  /// asked; null when the point is off the grid.
  /// </summary>
  public List<CYESquadController> GetSquadAt(Vector3 position, bool AnimalsToo = false)
  {
      List<CYESquadController> squad = null;

      CYETileController MyTile = GetTileControllerAt(position);

      if (MyTile)
      {
	      if(!AnimalsToo)
	          squad = MyTile.SquadsList;
	      else
	          squad = MyTile.AllSquadsList;
      }

      return squad;
  }
  
  /// <summary>
  /// Tests each squad's ClickableMesh 2D collider against the point, in the order of AllSquads.
  /// </summary>
  public List<CYESquadController> GetClickableSquadAt(Vector3 position)
  {
	  List<CYESquadController> squad = new List<CYESquadController>();
	  LinkedListNode<CYESquadController> node = AllSquads.First;
      Collider2D lastCollider = null;
	  Vector2 pointToCheck = new Vector2(position.x,position.y);
	  while(node!=null)
	  {
        if (node.Value)
        {
          lastCollider = node.Value.ClickableMesh.GetComponent<Collider2D>();
          if (lastCollider && lastCollider.OverlapPoint(pointToCheck))
          {
		      squad.Add(node.Value);
		  }
        }
		  
		  node = node.Next;
	  }
	  return squad;
  }
  
  /// <summary>
  /// Scans the colliders at the point tagged SquadClickable, whose parent holds the squad. Each
  /// candidate's distance is measured to the current best squad's child collider, or to a far
  /// sentinel while none is chosen, and a shorter distance replaces the best. It returns the last
  /// squad chosen for each player. If neither player has one, it returns a single-element list
  /// holding the best squad, which is null when nothing was hit.
  /// </summary>
  public List<CYESquadController> GetClosestClickableSquadAt(Vector3 position)
  {
	  List<CYESquadController> squad = new List<CYESquadController>();
	  float MinimumDistance = 99999;
	  CYESquadController BestSquad = null;
	  CYESquadController ClosestPlayer1Squad = null;
	  CYESquadController ClosestPlayer2Squad = null;
      
	  Collider2D[] Overlaps = Physics2D.OverlapPointAll(new Vector2(position.x,position.y));
	  foreach(Collider2D Overlap in Overlaps)
	  if(Overlap.gameObject.tag.Equals("SquadClickable"))
	  {
		  CYESquadController  NowSquad = Overlap.gameObject.transform.parent.GetComponent<CYESquadController>();
		  if(NowSquad)
		  {
			  Vector2 Start = new Vector2(NowSquad.transform.position.x,NowSquad.transform.position.y);
			  Vector2 End = new Vector2(99999,99999);
			  if(BestSquad)
			  {
				  Vector3 BestPosition = BestSquad.GetComponentInChildren<Collider2D>().transform.position;
				  End = new Vector2(BestPosition.x,BestPosition.y);
			  }
			  float LengthFromBestSquadToPosition = (Start-End).SqrMagnitude();
			  if(LengthFromBestSquadToPosition < MinimumDistance)
			  {
				  BestSquad = NowSquad;

				  if(NowSquad.Player == CYE_PLAYER.PLAYER1)
					  ClosestPlayer1Squad = BestSquad;
				  if(NowSquad.Player == CYE_PLAYER.PLAYER2)
					  ClosestPlayer2Squad = BestSquad;

				  MinimumDistance = LengthFromBestSquadToPosition;
			  }
		  }
	  }

	  if(ClosestPlayer1Squad)
		  squad.Add(ClosestPlayer1Squad);
	  if(ClosestPlayer2Squad)
		  squad.Add(ClosestPlayer2Squad);

	  if(squad.Count <= 0)
		  squad.Add(BestSquad);

	  return squad;
  }

  /// <summary>
  /// Converts a grid index to the world centre of that tile before the lookup.
  /// </summary>
  public List<CYESquadController> GetSquadAtIndex(Vector3 position, bool AnimalsToo = false)
  {
      Vector3 MyPosition;
      MyPosition = new Vector3();
	  MyPosition.x = GlobalBoundsMin.x + position.x + 0.5f;
	  MyPosition.y = GlobalBoundsMin.y + position.y + 0.5f;

	  return GetSquadAt(MyPosition, AnimalsToo);
  }

  public CYETileController GetTileControllerAt(Vector3 position)
  {
      Vector3 Index = CalculateIndexOfPositon(position);
	  return GetTileAtIndex((int)Index.x, (int)Index.y);
  }

  public CYETileController GetTileAt(Vector3 position)
  {
      Vector3 Index = CalculateIndexOfPositon(position);
      return GetTileAtIndex((int)Index.x, (int)Index.y);
  }

  /// <summary>
  /// Indices out of range, or a grid not yet built, give null.
  /// </summary>
  public CYETileController GetTileAtIndex(int x, int y)
  {
	  if(Tiles==null || x < 0 || x >= Tiles.GetLength(0)||y<0||y>=Tiles.GetLength(1))
		  return null;

	  return Tiles[x,y];
  }

  /// <summary>
  /// Floors the offset from the grid minimum, so an index can be negative or past the end;
  /// GetTileAtIndex rejects both.
  /// </summary>
  public Vector3 CalculateIndexOfPositon(Vector3 pos)
  {
      IndexOfPositon2Return.x = Mathf.Floor(pos.x - GlobalBoundsMin.x);
      IndexOfPositon2Return.y = Mathf.Floor(pos.y - GlobalBoundsMin.y);

      return IndexOfPositon2Return;
  }
  
  public CYEBuildingController GetBuildingAt(Vector3 position)
  {
       CYETileController MyTile = GetTileControllerAt(position);
        
        if (MyTile)
            return MyTile.BuildingOnTile;

        return null;
  }

  public CYESetupSlotController GetSetupSlotAt(Vector3 position)
  {
       CYETileController MyTile = GetTileControllerAt(position);
        
       if (MyTile)
            return MyTile.SetupSlotOnTile;

        return null;
  }

  public CYEResourceController GetResourceAt(Vector3 position)
  {
      CYETileController MyTile = GetTileControllerAt(position);
        
    if (MyTile)
      return MyTile.ResourceOnTile;

    return null;
  }

  public List<CYEItem> GetItemsAt(Vector3 position)
  {
      CYETileController MyTile = GetTileControllerAt(position);
        
      if (MyTile)
            return MyTile.AllItemsList;

      return null;
  }

  /// <summary>
  /// Returns the first item whose MyItemType equals the given type exactly.
  /// </summary>
  public CYEItem GetItemByTypeAt(Vector3 position, System.Type item_type)
  {
      CYETileController MyTile = GetTileControllerAt(position);

      if(MyTile)
      {
          foreach(CYEItem s in MyTile.AllItemsList)
            if(s && s.MyItemType==item_type)
              return s;
      }

      return null;
  }
  
  #endregion

  public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Quaternion angle)
  {
	  return angle * (point-pivot)+pivot;
  }

  /// <summary>
  /// The angle is passed to Quaternion.EulerAngles, which takes radians.
  /// </summary>
  public static Vector3 Rotate2DPointAroundPivot(Vector3 point, Vector3 pivot, float angle)
  {
	  return Quaternion.EulerAngles(new Vector3(0, 0f, angle)) * (point - pivot) + pivot;
  }

    /**
	Distance combat support
	*/
	private void TickDistantCombat()
	{
		// Lets each enabled ranged squad tick, which can register new damage. Queued damage is
		// applied only once the counter exceeds one, that is on a tick with no new registration
		// since the previous one; all entries are then applied and the queue cleared. Example:
		// damage registered during tick 1 leaves the counter at 1 and waits. If nothing new comes
		// on tick 2, the counter reaches 2 and the damage lands.
		for(int i=0;i<AllDistantAttackSquads.Count;i++)
		{
		    if(AllDistantAttackSquads[i] && AllDistantAttackSquads[i].isActiveAndEnabled)
		      AllDistantAttackSquads[i].TickDistantAttacks();
		}

		TickSinceLastDistantDamagesAdd++;
		if(TickSinceLastDistantDamagesAdd<=1)
		  return;

		for(int i=0;i<DistantDamages.Count;i++)
		{
			if(DistantDamages[i] == null)
				continue;
			
			DamageSquad((DistantCombatDamage)DistantDamages[i]);
		}
		DistantDamages.Clear();
	}

    /// <summary>
    /// Tells the target which squad attacked it. Offline, it records kill statistics when the
    /// target belongs to a real player other than the killer, and every hit kills locally. Online,
    /// only the master client or a forced call acts. A target owned by the leading player, or a
    /// neutral target on the master, is killed locally and through KillPeopleComplex; other targets
    /// are sent to PleaseKillPeopleComplex.
    /// </summary>
    public void DamageSquad(DistantCombatDamage damage, bool forceNetKill = false)
    {
		if(damage.DamagerDistantAttacksSquad && damage.SquadToDamage)
		   damage.SquadToDamage.NotifyUnderDistantAttack(damage.DamagerDistantAttacksSquad);
		
		if(damage.SquadToDamage)
		{
		  if(!CYENetArmyController.Get() && damage.KillCount > 0 && damage.SquadToDamage.Player != damage.KillerPlayer 
			&& damage.SquadToDamage.Player!=CYE_PLAYER.NONE)
			CYEWorldController.Get().UpdateKillStatistics(damage.KillerPlayer, damage.KillerSquadType, damage.KillCount, damage.SquadToDamage.SquadTile, true);
		 
		  if(!CYENetArmyController.Get() || PhotonNetwork.isMasterClient || forceNetKill)
		  {
			  bool NowMultiKill = true;
		      if (CYENetArmyController.Get())
		      {
				  NowMultiKill = damage.SquadToDamage.Player == Get().GetLeadingPlayer() || damage.SquadToDamage.Player == CYE_PLAYER.NONE && PhotonNetwork.isMasterClient;

			      // A kill count at or above the squad's total HP is rounded up to a whole number;
			      // for example 3.4 against 3 HP becomes 4.
			      if(damage.KillCount >= damage.SquadToDamage.PeopleHPSumValue + damage.SquadToDamage.InactivePeopleHPSumValue)
				    damage.KillCount = Mathf.Ceil(damage.KillCount);

			      if(!NowMultiKill)
				  {
		            CYENetArmyController.Get().PleaseKillPeopleComplex(damage.SquadToDamageNetID, damage.KillCount, damage.KillForce, true, true, damage.AttackFromSide.x, damage.AttackFromSide.y, false);
				  }else
				     CYENetArmyController.Get().KillPeopleComplex(damage.SquadToDamageNetID, damage.KillCount, damage.KillForce, true, true, damage.AttackFromSide.x, damage.AttackFromSide.y, false);
		      }
			  
			  if(NowMultiKill)
		       damage.SquadToDamage.KillPeople(damage.KillCount, damage.KillForce, true, true, damage.AttackFromSide.x, damage.AttackFromSide.y, true, false);
		  }
		}
    }

	/// <summary>
	/// Resetting the counter holds back TickDistantCombat until a tick passes with no new damage.
	/// </summary>
	public void RegisterDistantCombatDamage(DistantCombatDamage damage)
	{
		DistantDamages.Add(damage);

		TickSinceLastDistantDamagesAdd = 0;
	}

  /// <summary>
  /// Registers every grid cell, empty ones as null, then adds an edge from each enterable tile to
  /// each enterable tile among its eight neighbours. The edge weight is the mean of the two tiles'
  /// movement multipliers, times 1.1 for diagonals; for example 1 and 0.5 give 0.75, or 0.825
  /// diagonally. Each pair of tiles is visited from both sides, so edges exist in both directions.
  /// </summary>
  private void BuildWalkingGraph(CYEWalkingGraph walkingGraph)
  {
      walkingGraph.Init(TileCountX, TileCountY);

	  for(int x=0;x<TileCountX;x++)
	  {
		   for(int y=0;y<TileCountY;y++)
           {
		     CYETileController MyTile = GetTileAtIndex(x, y);
		     walkingGraph.SetTile(new Vector2(x,y), MyTile);
		   }
	   }
		
		for(int x=0;x<TileCountX;x++)
		{
			for(int y=0;y<TileCountY;y++)
			{
				CYETileController NowTile = GetTileAtIndex(x, y); 
				if(!NowTile || !NowTile.Enterable)
				   continue;

			    for(int i=-1; i<=1; i++)
			    {
					for(int k=-1; k<=1; k++)
					{
					    if(i == 0 && k == 0)
						  continue;
						
						CYETileController NeighbourTile = GetTileAtIndex(x+i, y+k); 
						if(NeighbourTile)
					    {
							if(!NeighbourTile.Enterable)
							  continue;

							float Speed = NowTile.MovementSpeedMultiplier * 0.5f + NeighbourTile.MovementSpeedMultiplier * 0.5f;
							if(i*k != 0)
							    Speed *= 1.1f;
							walkingGraph.AddEdge(new Vector2(x,y), new Vector2(x+i,y+k), Speed);
						}
					}
				}
			}
        }
	}
}
