/*
 * Turns pointer drags into squad movement orders on battle maps and on the story map, keeping one
 * DragEntry per active pointer in DragEntries. OnDragAttemptStart picks the nearest controllable
 * own squad and creates an entry whose path starts at that squad. UpdateDrag extends the path,
 * either tile by tile or by pathfinding toward CurrentMovedSquad's cursor when AutomaticPath is
 * on. OnDragAttemptEnd either opens the count buttons or smooth-count panel or calls
 * ReleaseSquadMove, which starts the squad's movement and removes the entry through RemoveDrag.
 * Update plays path sounds, cancels drags on combat, enemy items or pause, and scrolls the
 * story-map camera, while LateUpdate runs StartDragStoryMap against last frame's camera position.
 * The drag positions and the pathfinding cost evaluators are static and shared by every instance,
 * and CantDoUpdates keeps the drag handlers blocked for two frames after a pause.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Input mode that owns all drag state for one input controller. Of the drag handlers, this class
/// itself calls only OnDragAttemptEnd, from UpdateRadialMenu; the others are protected virtual
/// entry points. Most decisions read CYEMainConfig.InputSettings on every call, so config changes
/// take effect without rebuilding any state here.
/// </summary>
public class CYEInputModeGame : ELVONEXInputMode
{
    #region data

    /// <summary>
    /// State of one pointer drag, from press until the order is sent or cancelled. It holds the
    /// path, a pooled flag, an optional pooled line drawer and a UI parent for count buttons. The
    /// entry stays in DragEntries until RemoveDrag, CancelDrag, StartDragStoryMap, the radial-menu
    /// cancel in OnDragAttemptStart or the squad-lost cleanup in Update takes it out.
    /// </summary>
    public class DragEntry
    {
        /// <summary>
        /// Matched against the id argument of UpdateDrag, OnDragAttemptEnd, UpdateRadialMenu,
        /// CheckCanInput and GetDragEntry. It is -1 until an entry is created, and the first entry
        /// with a given id wins in every lookup.
        /// </summary>
        public int ID = -1;
        /// <summary>
        /// Pointer identifier kept for the event-system checks; UpdateRadialMenu passes it back
        /// into OnDragAttemptEnd.
        /// </summary>
        public int PointerID = -1;

        /// <summary>
        /// A z of -666 marks this as unset. The first UpdateDrag call for the entry copies the
        /// shared static StartPosition into it and never overwrites it afterwards.
        /// </summary>
        public Vector3 StartPosition = new Vector3(-666.0f, -666.0f, -666.0f);

        /// <summary>
        /// Squad receiving the order. When it becomes null while a flag still exists, Update clears
        /// the entry and drops it from the list.
        /// </summary>
        public CYESquadController DraggedSquad;
        /// <summary>
        /// Pulled from the pool only when path display is enabled for the current map. Clear
        /// empties its path and pushes it back to the pool.
        /// </summary>
        public CYELineDrawer DraggedSquadLineDrawer;

        /// <summary>
        /// Captured when the entry is built and nulled on cleanup. UpdateFlag does not use it; it
        /// looks up the Text components again each time.
        /// </summary>
        public Text[] TextElements;
        public GameObject LabelFlag;
        /// <summary>
        /// Advanced by unscaled time in UpdateFlag and wrapped into 0..1. For example, 0.98 plus a
        /// 0.05 step gives 1.03, which wraps to 0.03.
        /// </summary>
        public float FlagSwingDelta = 0.0f;

        /// <summary>
        /// Count passed to StartMovement. It starts at min(10, total HP), is changed by
        /// UpdateDrag's ramp and path steps, and is forced to 0 by ReleaseSquadMove when the order
        /// must not go out.
        /// </summary>
        public float PeopleToSend = 0;

        /// <summary>
        /// World positions. Index 0 is the squad's position when the entry is made or the path is
        /// rebuilt; the last element is the destination used for the flag, tile lookups and sounds.
        /// </summary>
        public System.Collections.Generic.List<Vector3> Path = new System.Collections.Generic.List<Vector3>();
        /// <summary>
        /// Starts high so that the first path change plays its sound at once instead of waiting for
        /// half a clip.
        /// </summary>
        public float TimeSinceLastSpawnSound = 9999;

        /// <summary>
        /// Grows while UpdateDrag runs without enough screen movement and is reset once the pointer
        /// moves far enough. It is compared against StartMoveDelay for the people ramp and for the
        /// radial-menu auto-release.
        /// </summary>
        public float DragTimer = 0;

        /// <summary>
        /// Accumulator for the per-person ramp. Each full CurrentPersonMovePeriod it holds adds one
        /// person in non-radial mode.
        /// </summary>
        public float SquadMoveTimer;
        /// <summary>
        /// Seconds per added person. It lengthens by PersonMoveAcceleration per second while the
        /// pointer is held still, never drops under MinPersonMovePeriod, and goes back to
        /// PersonMovePeriod when the path steps to a new tile.
        /// </summary>
        public float CurrentPersonMovePeriod;
        /// <summary>
        /// Path length seen in the previous Update. The difference tells Update whether to play the
        /// adding or the deleting sound.
        /// </summary>
        public int PrevPathCount = 0;

        /// <summary>
        /// Set once the pointer leaves the start tile or the squad's collider. Manual path building
        /// and flag handling in UpdateDrag wait for it, and ReleaseSquadMove clears it after
        /// sending.
        /// </summary>
        public bool wasSomeDrag = false;

        /// <summary>
        /// Recomputed on every UpdateDrag call: true when the world point under the last recorded
        /// screen position differs from the current pointer position.
        /// </summary>
        public bool wasSomeScreenDrag = false;

        /// <summary>
        /// Set in automatic-path mode when the pointer moves over the squad's own collider before
        /// the drag has ended. UpdateDrag then drops CurrentMovedSquad.
        /// </summary>
        public bool WasDragThroughSquad = false;

        /// <summary>
        /// Tile position of the last accepted path step, in world space. UpdateDrag reverts it when
        /// a step is refused.
        /// </summary>
        public Vector3 LastDragPos;
        /// <summary>
        /// Screen position, with z kept from earlier, last recorded when the pointer had moved far
        /// enough. It is used for the movement threshold and for the story-map drag start.
        /// </summary>
        public Vector3 ScreenLastDragPos;
        /// <summary>
        /// Set to a screen position on creation and to a world position when the automatic path is
        /// rebuilt after a screen drag. Nothing in this class reads it.
        /// </summary>
        public Vector3 LastDragWorldPosAfterDrag;

        /// <summary>
        /// Back reference so that SetNewSquad can move the owner's CurrentMovedSquad along with the
        /// dragged squad.
        /// </summary>
        public CYEInputModeGame MyInputModeGame;



        //Smooth Count Number
        public GameObject SquadCountButtonsParentObject = null;

        /// <summary>
        /// Last pointer world position handed to UpdateDrag or OnDragAttemptEnd for this entry.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Retargets the entry to another squad. The owner's CurrentMovedSquad is compared against
        /// the old DraggedSquad before that field changes, so the selection follows only when it
        /// pointed at this entry's squad.
        /// </summary>
        public void SetNewSquad(CYESquadController newSquad)
        {
            if(MyInputModeGame != null && MyInputModeGame.CurrentMovedSquad == DraggedSquad)
            {
                    MyInputModeGame.CurrentMovedSquad = newSquad;
            }

            DraggedSquad = newSquad;
        }

        /// <summary>
        /// Pulls a flag from the pool, keyed with CYE_PLAYER.MAX, activates it and turns off
        /// progress-bar mode. When DraggedSquad is set it also tints the flag through SetPlayer and
        /// copies the squad's symbol sprite. Returns null when no pool exists or the pool yields
        /// nothing.
        /// </summary>
        public GameObject SpawnMoveFlag()
        {
            GameObject pulledObject = null;
            if(CYEPoolManager.Get()){
                pulledObject = CYEPoolManager.Get().Pull(CYEPoolManager.ObjectType.SQUAD_FLAG, CYE_PLAYER.MAX);
                }
            if(pulledObject!=null){
                if(!pulledObject.GetActive())
                    pulledObject.SetActive(true);

                CYEFlagController controller=pulledObject.GetComponent<CYEFlagController>();
                if(controller)
                    {
                    controller.SetIsProgressBar(false);
                    }

                // Without a dragged squad the flag keeps whatever player and symbol it was pooled
                // with.
                if(DraggedSquad != null) {
                    pulledObject.BroadcastMessage("SetPlayer", DraggedSquad.Player);


                    GameObject symbol = pulledObject.transform.FindChild("VisualParts/Symbol").gameObject;
                    if(symbol)
                    {
                        symbol.GetComponent<SpriteRenderer>().sprite = DraggedSquad.SquadSymbol;
                    }
                }
            }
            return pulledObject;
        }

        /// <summary>
        /// Returns the line drawer and flag to the pool, or destroys them when no pool exists. The
        /// drawer's path is emptied first so that a reused drawer shows no stale line.
        /// </summary>
        public void Clear()
        {
            if (DraggedSquadLineDrawer)
            {
                System.Collections.ArrayList emptyPath = new System.Collections.ArrayList();
                DraggedSquadLineDrawer.SetPath(emptyPath);
                if(CYEPoolManager.Get()){
                    CYEPoolManager.Get().Push(DraggedSquadLineDrawer.gameObject,CYEPoolManager.ObjectType.SQUAD_LINE_DRAWER);
                    DraggedSquadLineDrawer=null;
                }
                else
                    GameObject.Destroy(DraggedSquadLineDrawer.gameObject);
            }

            // The flag's sorting layers are reset before pooling, because drag creation lifts them
            // to Over and Over3 and the next user of the pooled flag expects the normal layers.
            if (LabelFlag)
            {
                if(CYEPoolManager.Get()){
                    ResetFlagSortingLayerNames();

                    CYEPoolManager.Get().Push(LabelFlag, CYEPoolManager.ObjectType.SQUAD_FLAG);
                    LabelFlag=null;
                }
                else
                {
                    GameObject.Destroy(LabelFlag);
                }
            }
        }

        /// <summary>
        /// Reverses the layer lift done at entry creation, but only under the flag's first child:
        /// sprites go back to Default, and text meshes and canvases go back to Over.
        /// </summary>
        public void ResetFlagSortingLayerNames()
        {
            if(!LabelFlag)
                return;

            foreach (SpriteRenderer sprite in LabelFlag.transform.GetChild(0).GetComponentsInChildren<SpriteRenderer>())
            {
                sprite.sortingLayerName = "Default";
            }

            foreach (MeshRenderer text in LabelFlag.transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
            {
                text.sortingLayerName = "Over";
            }

            foreach (Canvas canvas in LabelFlag.transform.GetChild(0).GetComponentsInChildren<Canvas>())
            {
                canvas.sortingLayerName = "Over";
            }


        }

    }

    /// <summary>
    /// Squad selected for automatic pathing. When it is set and AutomaticPath is on, UpdateDrag
    /// rebuilds its path by pathfinding toward the cursor, and Update keeps it marked as selected
    /// and controlled every frame.
    /// </summary>
    public CYESquadController CurrentMovedSquad;

    public CYESquadController GetCurrentMovedSquad()
    {
        return CurrentMovedSquad;
    }

    public void SetCurrentMovedSquad(CYESquadController newSquad)
    {
        CurrentMovedSquad = newSquad;
    }

    /// <summary>
    /// A z of -666 means no squad has been seen yet. Update writes the dragged squad's position
    /// into one of the two fields, PLAYER2 into the second and every other player into the first.
    /// </summary>
    public Vector3 LastP1SquadPosition = new Vector3(-666.0f, -666.0f, -666.0f);
    public Vector3 LastP2SquadPosition = new Vector3(-666.0f, -666.0f, -666.0f);

    public Vector3 MyLastP1SquadPosition
    {
        get { return LastP1SquadPosition; }
    }

    public Vector3 MyLastP2SquadPosition
    {
        get { return LastP2SquadPosition; }
    }

    /// <summary>
    /// Last squad that was sent. Together with PreviousPath and TimeOfPreviousPath it lets a click
    /// within 0.5 s near the last destination re-issue that order.
    /// </summary>
    protected CYESquadController PreviousMovedSquad;

    /// <summary>
    /// Own copy of the last sent path, taken before entry.Path is cleared.
    /// </summary>
    protected System.Collections.Generic.List<Vector3> PreviousPath = new System.Collections.Generic.List<Vector3>();

    /// <summary>
    /// realtimeSinceStartup at the last send, compared in OnDragAttemptStart.
    /// </summary>
    protected float TimeOfPreviousPath;

    /// <summary>
    /// Static, so these positions are shared by every instance of this mode, both players included.
    /// StartDragStoryMap treats their distance, after camera compensation, as pointer movement.
    /// </summary>
    protected static Vector3 StartPosition;
    protected static Vector3 CurrentPosition;

    /// <summary>
    /// Set to 0.5 s when a tribute tap is earned and reduced by unscaled time in Update. While it
    /// is positive on the story map, ReleaseSquadMove sends nobody, and StartDragStoryMap may turn
    /// the press into a camera drag.
    /// </summary>
    private float TimeLeftAfterBeerTributeEarn = 0;
    /// <summary>
    /// Marker instantiated at the story-map destination. Update removes it once the squad's average
    /// position comes within 0.5 units of it, ignoring z.
    /// </summary>
    protected GameObject SquadTargetObject;

    /// <summary>
    /// Set when a press was used up by a tribute. It blocks drag start and UpdateDrag until
    /// OnDragAttemptEnd clears it and returns once.
    /// </summary>
    [HideInInspector]
    public bool IsClickOnSomething = false;

    /// <summary>
    /// Frames still blocked. Set to 2 while paused or after the game finished, and counted down on
    /// each later Update, so the drag handlers stay disabled for two frames after play resumes.
    /// </summary>
    protected int CantDoUpdates = 0;

    /// <summary>
    /// True while a story-map camera drag owns the pointer. Path handling in UpdateDrag and
    /// Update's edge scrolling both check it.
    /// </summary>
    [HideInInspector]
    public bool IsStoryMapDragging = false;
    /// <summary>
    /// True while the camera is actively following the pointer. Update then moves the camera from
    /// the drag delta, and OnDragAttemptEnd clears it on every release.
    /// </summary>
    [HideInInspector]
    public bool IsDuringStoryMapDragging = false;
    /// <summary>
    /// Screen position where the story-map camera drag began; it comes from the discarded entry's
    /// last screen position.
    /// </summary>
    protected static Vector3 StartScreenDragPosition;
    protected static Vector3 CurrentScreenDragPosition;
    /// <summary>
    /// Camera x written on the previous Update of a camera drag. It serves both as the previous
    /// sample for the momentum estimate and as the hold position when the drag is not active.
    /// </summary>
    protected static Vector3 CameraPositionAfterDrag;
    protected static Vector3 CameraPositionBeforeDrag;
    /// <summary>
    /// Set by ReleaseSquadMove and by OnDragAttemptEnd, and consumed by Update once no drags
    /// remain, where it triggers the unreachable-tile feedback.
    /// </summary>
    protected bool CheckIsSquadPathCorrect = false;

    /// <summary>
    /// Static evaluators shared by all calls. Their Squad field is assigned right before each
    /// pathfinding call, so the call must follow that assignment directly.
    /// </summary>
    protected static CYEFindPathCostEvaluatorForInput CostEvaluatorForInput = new CYEFindPathCostEvaluatorForInput();
    protected static CYEFindPathCostEvaluatorForStoryMap CostEvaluatorForStoryMap = new CYEFindPathCostEvaluatorForStoryMap();

    /// <summary>
    /// All active drags of this mode. Loops that remove entries either walk it backwards or null
    /// entries out and compact the list afterwards.
    /// </summary>
    protected System.Collections.Generic.List<DragEntry> DragEntries = new System.Collections.Generic.List<DragEntry>();

    /// <summary>
    /// False from drag start until a release or until an automatic entry is created. While it is
    /// false, UpdateDrag may mark WasDragThroughSquad.
    /// </summary>
    protected bool WasDragEnd = true;

    /// <summary>
    /// Tile under the most recent press. StartDragStoryMap uses it to tell whether a one-tap path
    /// still ends on the start tile.
    /// </summary>
    protected static CYETileController StartDragFromTile = null;

    /// <summary>
    /// A value of 666 on every axis marks this as uninitialised. LateUpdate stores the camera
    /// position here each frame so that StartDragStoryMap can subtract camera motion.
    /// </summary>
    protected static Vector3 LastCameraPositionForDrag = new Vector3(666.0f, 666.0f, 666.0f);

    /// <summary>
    /// UI root the count-button parents are placed under, picked once in the constructor.
    /// </summary>
    protected GameObject UIObject;

    /// <summary>
    /// Items controller of the owning player, present only on the ingame UI.
    /// </summary>
    protected CYEItemsController MyItemsController;
    #endregion

    #region methods
    /// <summary>
    /// Picks the first UI singleton present, in the order ingame, story map, main menu, and logs an
    /// error when none exists. The items controller is bound only when the ingame UI exists.
    /// </summary>
    public CYEInputModeGame(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
    {
        if (CYEIngameUI.Get())
        {
            UIObject = CYEIngameUI.Get().gameObject;
        }
        else if (CYEStoryMapUI.Get())
        {
            UIObject = CYEStoryMapUI.Get().gameObject;
        }
        else if (CYEMainMenuUI.Get())
        {
            UIObject = CYEMainMenuUI.Get().gameObject;
        }

        if (!UIObject)
        {
            Debug.LogError("UIObject not found!");
        }

        if (CYEIngameUI.Get())
        {
            MyItemsController = CYEIngameUI.Get().GetItemsControllerForPlayer(inputController.OwningPlayer);
        }
    }

    /// <summary>
    /// Rebinds the items controller after the owning player changes, so that item input follows the
    /// new player.
    /// </summary>
    public override void UpdatePlayer()
    {
        base.UpdatePlayer();

        if(CYEIngameUI.Get())
        {
            MyItemsController = CYEIngameUI.Get().GetItemsControllerForPlayer(OwnerController.OwningPlayer);
        }
    }

    /// <summary>
    /// Aborts every drag, dropping radial menus, paths, flags and count buttons. Entries are walked
    /// from the last and nulled during the loop and compacted afterwards, so an entry removed by
    /// ReleaseSquadMove shifts none of those still to come.
    /// </summary>
    public void CancelDrag()
    {
        for (int i = DragEntries.Count - 1; i >= 0; --i)
        {
            DragEntry entry = DragEntries[i];
            if (entry != null)
            {
                RemoveRadialMenuAndPath(entry);
                ReleaseSquadMove(0,entry);

                // Cleared on every pass, so no selection survives a cancel even when the loop
                // meets no matching squad.
                CurrentMovedSquad = null;

                entry.Clear();

                entry.TextElements = null;
                entry.DraggedSquad = null;
                Destroy(entry.SquadCountButtonsParentObject);

                // ReleaseSquadMove usually ends in RemoveDrag, which removes the entry from the
                // list. This check keeps the null write in range when the list has shrunk under i.
                if (i < DragEntries.Count)
                {
                    DragEntries[i] = null;
                }
            }
        }
        while (DragEntries.Remove(null)) { }
    }

    /// <summary>
    /// Per-frame work: config overrides for local versus games, the shift shortcut, per-entry
    /// upkeep, selection flags, story-map camera handling and the pause counter. Entries are nulled
    /// inside the loop and compacted after it, so indices stay valid while the loop runs.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if(!CYEWorldController.Get())
            return;

        if (CYEWorldController.Get() && !CYEWorldController.IsStoryMap)
        {
            // Overwrites the runtime AutomaticPath only when the prefab config enables it. It
            // becomes true unless this is a local versus-human game, and in such a game only when
            // either human player uses a pad controller.
            if (CYEMainConfig.Get().PrefabMainConfig.InputSettings.AutomaticPath)
            {
                CYEMainConfig.Get().InputSettings.AutomaticPath = CYEGameStateController.LocalMultiplayerState != CYEGameStateController.LocalMultiplayerStates.VersusHuman ||
                                                                CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER1) != null &&
                                                                CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER1).InputController != null &&
                                                                CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER1).InputController.GetType() == typeof(CYEPadController) ||
                                                                CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER2) != null &&
                                                                CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER2).InputController != null &&
                                                                CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER2).InputController.GetType() == typeof(CYEPadController);
            }

            // In a local versus-human game, tapping a squad is required to cancel only when both
            // human players exist and neither uses a pad.
            if (CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman)
            {
                CYEMainConfig.Get().InputSettings.CancelOnlyAfterTapOnSquad = CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman &&
                                                                              CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER1) != null &&
                                                                              CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER1).InputController != null &&
                                                                              CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER1).InputController.GetType() != typeof(CYEPadController) &&
                                                                              CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER2) != null &&
                                                                              CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER2).InputController != null &&
                                                                              CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER2).InputController.GetType() != typeof(CYEPadController);
            }
        }

        // The leading player's shift key presses the faster button, outside the story map and only
        // on desktop platforms while that button is active.
        if (CYEWorldController.Get() && !CYEWorldController.Get().StoryMapController && OwnerController && OwnerController.OwningPlayer == CYEWorldController.Get().GetLeadingPlayer())
        {
            if (UnityEngine.Input.GetKeyDown(KeyCode.LeftShift) || UnityEngine.Input.GetKeyDown(KeyCode.RightShift))
            {
                if (!Application.isMobilePlatform && !Application.isConsolePlatform && CYEIngameUI.Get() && CYEIngameUI.Get().FasterButton && CYEIngameUI.Get().FasterButton.GetActive())
                {
                    CYEIngameUI.Get().FasterButtonOnClick();
                }
            }
        }

        // Counts down in unscaled time, so the tribute window also ends in slow motion; it goes
        // below zero and is tested only for being positive.
        TimeLeftAfterBeerTributeEarn -= Time.unscaledDeltaTime;

        // Item targeting takes the input while an item is selected; this call is repeated every
        // frame.
        if (MyItemsController && MyItemsController.CurrentSelectedItem != null)
        {
            MyItemsController.EnableInputMode();
        }

        for (int i = 0; i < DragEntries.Count; ++i)
        {
            DragEntry entry = DragEntries[i];
            if (entry != null)
            {
                // Records the last dragged-squad position per player, for the My properties above.
                if (entry.DraggedSquad)
                {
                    if (entry.DraggedSquad.Player == CYE_PLAYER.PLAYER2)
                        LastP2SquadPosition = entry.DraggedSquad.transform.position;
                    else
                        LastP1SquadPosition = entry.DraggedSquad.transform.position;
                }

                // Adding sound: played when the path grew and has at least two points, and at most
                // once per half clip length. For example, a 0.4 s clip sounds at most every 0.2 s
                // at the new path end.
                entry.TimeSinceLastSpawnSound += Time.deltaTime;
                if (entry.Path.Count > entry.PrevPathCount)
                {
                    if (entry.Path.Count > 1)
                    {
                        if (entry.TimeSinceLastSpawnSound > CYEMainConfig.Get().InputSettings.AddingPathSound.length * 0.5F)
                        {
                            // Grouped as: not on the story map, or (story-map dragging disabled
                            // and squad paths shown there).
                            if (!CYEWorldController.IsStoryMap || !CYEMainConfig.Get().InputSettings.CanDragStoryMap && CYEMainConfig.Get().InputSettings.ShowSquadPathInStoryMap)
                            {
                                CYESoundManager.Get().SpawnSound(CYEMainConfig.Get().InputSettings.AddingPathSound, entry.Path[entry.Path.Count - 1]);
                            }
                            entry.TimeSinceLastSpawnSound = 0;
                        }
                    }
                }
                else if (entry.Path.Count < entry.PrevPathCount && entry.TimeSinceLastSpawnSound > CYEMainConfig.Get().InputSettings.DeletePathSound.length * 0.5F && entry.DraggedSquad)
                {
                    Vector3 soundPos = entry.DraggedSquad.transform.position;
                    if (entry.Path.Count > 0)
                    {
                        soundPos = entry.Path[entry.Path.Count - 1];
                    }
                    if (!CYEWorldController.IsStoryMap || !CYEMainConfig.Get().InputSettings.CanDragStoryMap)
                    {
                        CYESoundManager.Get().SpawnSound(CYEMainConfig.Get().InputSettings.DeletePathSound, soundPos);
                    }

                    entry.TimeSinceLastSpawnSound = 0;
                }

                // Stored after the comparison so that the next frame compares against this frame's
                // length.
                entry.PrevPathCount = entry.Path.Count;

                // An item under the dragged squad that belongs to another player and is not a
                // helper landmine cancels the drag.
                bool shouldClearDrag = false;
                if (entry.DraggedSquad)
                {
                    System.Collections.Generic.List<CYEItem> items = CYEWorldController.Get().GetItemsAt(entry.DraggedSquad.transform.position);
                    if (items != null)
                    {
                        foreach (CYEItem item in items)
                        {
                            if (item && item.OwnerPlayer != InputController.OwningPlayer && !item.HelperLandmine)
                            {
                                shouldClearDrag = true;
                            }
                        }
                    }
                }

                // Grouped as (paused and (game finished, a UI is missing, no dialogue panel open,
                // or the victory countdown is running)) or the squad is in a real combat. A pause
                // caused by an open dialogue, with no victory countdown running, leaves the drag
                // alive.
                if (Time.timeScale <= 0.0f && ((CYEWorldController.Get() && CYEWorldController.Get().FinishedGame)
                    || !CYEIngameUI.Get() || !CYEDialogueUI.Get() || !CYEDialogueUI.Get().IsDialoguePanelActive() ||
                    (CYEIngameUI.Get().CurrentTimeToShowVictoryScreen > 0.0f && CYEIngameUI.Get().CurrentTimeToShowVictoryScreen < CYEIngameUI.Get().TimeToShowVictoryScreen)) ||
                    entry.DraggedSquad && entry.DraggedSquad.IsDuringCombat && entry.DraggedSquad.IsThisRealCombat)
                {
                    shouldClearDrag = true;
                }

                // Cancelling takes down the radial menu first, then releases with zero people,
                // which normally ends in RemoveDrag.
                if (shouldClearDrag)
                {
                    RemoveRadialMenuAndPath(entry);
                    ReleaseSquadMove(0, entry);

                    CurrentMovedSquad = null;
                }

                // The flag is refreshed before the lost-squad check, so a flag whose squad has
                // gone is cleaned up here instead of being left behind.
                UpdateFlag(entry);
                // The squad may have been cleared elsewhere while the flag remains. The entry's
                // pooled objects go back and the slot is nulled for the compaction after the loop.
                if (entry.DraggedSquad == null && entry.LabelFlag)
                {
                    entry.Clear();
                    entry.TextElements = null;
                    entry.DraggedSquad = null;
                    Destroy(entry.SquadCountButtonsParentObject);

                    if (i < DragEntries.Count)
                    {
                        DragEntries[i] = null;
                    }
                }
            }
        }
        while (DragEntries.Remove(null)) { }

        // In automatic mode the current squad is re-marked every frame as controlled by this input
        // and selected, so other code resetting those flags does not drop the selection.
        if (CYEMainConfig.Get().InputSettings.AutomaticPath)
        {
            if (CurrentMovedSquad != null && CurrentMovedSquad.Player == InputController.OwningPlayer)
            {
                CurrentMovedSquad.IsDuringControll = true;
                CurrentMovedSquad.CurrentInput = this;
                CurrentMovedSquad.IsSelected = true;
                CurrentMovedSquad.NextIsSelected = true;
            }
        }

        // With no drags left the squad is no longer under control, but it stays CurrentMovedSquad.
        if (DragEntries.Count <= 0 && CurrentMovedSquad != null)
        {
            CurrentMovedSquad.IsDuringControll = false;
        }

        // Story-map only: removes the target marker when the squad arrives and drives camera and
        // drag flags.
        if (CYEWorldController.IsStoryMap && CYEWorldController.Get() && CYEWorldController.Get().StoryMapController)
        {
            if (CYEWorldController.Get().StoryMapController.CurrentSquad && SquadTargetObject)
            {
                Vector3 pos = SquadTargetObject.transform.position;
                pos.z = CYEWorldController.Get().StoryMapController.CurrentSquad.AvargePeoplePosition.z;
                // Arrival means within 0.5 world units after the marker's z is set to the squad's
                // z.
                if ((pos - CYEWorldController.Get().StoryMapController.CurrentSquad.AvargePeoplePosition).magnitude <= 0.5f)
                {
                    DestroySquadTargetObject();
                }
            }

            // The last screen drag position converted through the current camera.
            Vector3 currDragPos = Camera.main.ScreenToWorldPoint(CurrentScreenDragPosition);

            // Active camera drag: CameraPosX is the press's world x minus the current world x,
            // added to the camera x when the drag began. A press at x 10 now at x 7 with a start
            // camera x of 20 gives 23.
            if (CYEMainConfig.Get().InputSettings.CanDragStoryMap && IsStoryMapDragging)
            {
                Vector3 startDragStoryMap = Camera.main.ScreenToWorldPoint(StartScreenDragPosition);
                float move = startDragStoryMap.x - currDragPos.x;
                if (!IsDuringStoryMapDragging)
                {
                    CYEWorldController.Get().StoryMapController.CameraPosX = CameraPositionAfterDrag.x;
                }
                else
                {
                    CYEWorldController.Get().StoryMapController.CameraPosX = move + CameraPositionBeforeDrag.x;

                    // Momentum target: the current x plus 20 times its change since last frame.
                    // Moving from 22.9 to 23 gives 23 + 0.1 × 20 = 25.
                    float speedFactor = 20.0f;
                    float nextTarget = CYEWorldController.Get().StoryMapController.CameraPosX + (CYEWorldController.Get().StoryMapController.CameraPosX - CameraPositionAfterDrag.x) * speedFactor;

                    // A zero NextCameraPosX takes the target directly. If both values have the
                    // same sign they are blended by a third per frame, and if the signs differ the
                    // target is taken outright.
                    if (CYEWorldController.Get().StoryMapController.NextCameraPosX == 0)
                    {
                        CYEWorldController.Get().StoryMapController.NextCameraPosX = nextTarget;
                    }
                    else if ((CYEWorldController.Get().StoryMapController.NextCameraPosX < 0.0f && nextTarget < 0.0f) ||
                             (CYEWorldController.Get().StoryMapController.NextCameraPosX > 0.0f && nextTarget > 0.0f))
                    {
                        CYEWorldController.Get().StoryMapController.NextCameraPosX = Mathf.Lerp(CYEWorldController.Get().StoryMapController.NextCameraPosX, nextTarget, 0.333f);
                    }
                    else
                    {
                        CYEWorldController.Get().StoryMapController.NextCameraPosX = nextTarget;
                    }
                }
                // Stores this frame's camera x for the next momentum step and swaps the battle
                // panel for the game panel as soon as the map is dragged.
                if (IsDuringStoryMapDragging)
                {
                    CameraPositionAfterDrag = CYEWorldController.Get().StoryMapController.CurrentCameraPosition;
                    CameraPositionAfterDrag.x = CYEWorldController.Get().StoryMapController.CameraPosX;

                    if (CYEStoryMapUI.Get().IsBattlePanelActive())
                    {
                        CYEStoryMapUI.Get().SetGamePanelActive(true);
                        CYEStoryMapUI.Get().HideBattlePanel();
                    }
                }
            }
            else if (!CYEMainConfig.Get().InputSettings.CanDragStoryMap && !IsStoryMapDragging)
            {
                // Without camera dragging, the camera creeps toward the pointer's world x near the
                // screen edges. The factor is 0 within 40% of the width from the centre and rises
                // linearly to 1 at the edge.
                float cameraMoveDeadZone = Screen.width * 0.5f;
                float cameraMoveStart = cameraMoveDeadZone * 0.8f;

                // For width 1000 and a pointer at x 950: the distance 450 is clamped into
                // 400..500, and (450 − 400) / 100 gives 0.5, which is then scaled by deltaTime.
                float cameraSpeedContribution = Mathf.Clamp((Mathf.Clamp(Mathf.Abs(CurrentScreenDragPosition.x - (Screen.width * 0.5f)), cameraMoveStart, cameraMoveDeadZone) - cameraMoveStart) / (cameraMoveDeadZone - cameraMoveStart), 0.0f, 1.0f);
                CYEWorldController.Get().StoryMapController.CameraPosX = Mathf.Lerp(CYEWorldController.Get().StoryMapController.CameraPosX, Camera.main.ScreenToWorldPoint(CurrentScreenDragPosition).x, cameraSpeedContribution * Time.deltaTime);
            }

            // After a release, with no drag left, feedback is given when the tile under the
            // pointer is not where the squad is now heading.
            if (DragEntries.Count <= 0)
            {
                CYESquadController curSquad = CYEWorldController.Get().StoryMapController.CurrentSquad;
                CYETileController tileInDragPos = CYEWorldController.Get().GetTileControllerAt(CYEWorldController.Get().SnapToEveryTile(currDragPos));

                if (curSquad && CheckIsSquadPathCorrect && tileInDragPos)
                {
                    // Mismatch means the squad is idle (no inactive people, no path) and the
                    // pointer is off its tile, or the squad's path ends on another tile than the
                    // pointer's.
                    if ((curSquad.InactivePeople.Count <= 0 && curSquad.MovementPath.Count <= 0 && tileInDragPos != curSquad.SquadTile) ||
                        (curSquad.MovementPath.Count > 0 && CYEWorldController.Get().GetTileControllerAt(curSquad.MovementPath[curSquad.MovementPath.Count - 1]) != tileInDragPos))
                    {
                        if (CYEStoryMapUI.Get().IsBattlePanelActive() == false)
                        {
                            tileInDragPos.NotifyIsUnachievable();

                            if (tileInDragPos.Player != curSquad.Player)
                            {
                                tileInDragPos.NotifyIsClickedWhenUnachievable();
                            }
                        }
                    }
                }

                // Consumed even when no feedback was shown, so the check runs once per release.
                CheckIsSquadPathCorrect = false;
            }

            // Passes the drag state to the story-map controller each frame; without camera
            // dragging both of its flags stay false.
            if (CYEMainConfig.Get().InputSettings.CanDragStoryMap)
            {
                if (IsDuringStoryMapDragging || IsStoryMapDragging)
                {
                    CYEWorldController.Get().StoryMapController.KeepDrag = true;

                    CYEWorldController.Get().StoryMapController.DuringDrag = IsDuringStoryMapDragging;

                    if (IsDuringStoryMapDragging)
                    {
                        CYEWorldController.Get().StoryMapController.UpdateCameraPos();
                    }
                }
                else
                {
                    CYEWorldController.Get().StoryMapController.KeepDrag = CYEWorldController.Get().StoryMapController.DuringDrag = false;
                }
            }
            else
            {
                CYEWorldController.Get().StoryMapController.KeepDrag = CYEWorldController.Get().StoryMapController.DuringDrag = false;
            }
        }



        // Pausing or finishing sets the counter to two blocked frames, and each running frame
        // takes one off.
        if(Time.timeScale <= 0.0f || (CYEWorldController.Get() && CYEWorldController.Get().FinishedGame))
        {
            CantDoUpdates = 2;
        }
        else if(CantDoUpdates > 0)
        {
            CantDoUpdates--;
        }
    }

    /// <summary>
    /// Hides the story-map target marker when this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        DestroySquadTargetObject();
    }

    /// <summary>
    /// Deactivates the marker through CYEActivationAnimation and forgets it, so the next send
    /// instantiates a new marker.
    /// </summary>
    private void DestroySquadTargetObject()
    {
        if (SquadTargetObject)
        {
            CYEActivationAnimation.SetObjectActive(SquadTargetObject, false);
            SquadTargetObject = null;
        }
    }

    /// <summary>
    /// Decides whether a pending story-map press is really a camera drag. Camera motion since last
    /// frame is added to the shared StartPosition so that scrolling alone does not count as pointer
    /// movement. Returns true after it discards the entry and starts a camera drag.
    /// </summary>
    public bool StartDragStoryMap()
    {
        if (!CYEWorldController.Get())
        {
            return false;
        }

        for (int i = 0; i < DragEntries.Count; ++i)
        {
            DragEntry entry = DragEntries[i];

            // z is zeroed so the 0.1 threshold below compares only x and y.
            StartPosition.z = CurrentPosition.z = 0.0f;

            Vector3 prevMainCameraPos = Camera.main.transform.position;
            if (CYEWorldController.IsStoryMap && CYEWorldController.Get().StoryMapController)
            {
                prevMainCameraPos = CYEWorldController.Get().StoryMapController.CurrentCameraPosition;
            }
            // Camera change since the previous LateUpdate; LastCameraPositionForDrag is refreshed
            // right after this method returns.
            Vector3 mainCameraDeltaOffset = prevMainCameraPos - LastCameraPositionForDrag;
            mainCameraDeltaOffset.z = 0;

            StartPosition += mainCameraDeltaOffset;

            // More than 0.1 world units between press and pointer counts as a drag.
            bool isDragStart = (StartPosition - CurrentPosition).magnitude > 0.1f;
            if (CYEWorldController.IsStoryMap && CYEWorldController.Get().StoryMapController && CYEWorldController.Get().StoryMapController.CurrentSquad && CYEMainConfig.Get().InputSettings.CanDragStoryMap)
            {
                // A camera drag may begin on movement or right after a tribute tap, only for
                // non-pad input with the touch or left mouse button down, and only for an entry
                // that still has people and a path.
                if (isDragStart || TimeLeftAfterBeerTributeEarn > 0)
                {
                    if (InputController == null || InputController.GetType() != typeof(CYEPadController))
                    {
                        if (Input.mousePresent == false || Input.GetMouseButton(0))
                        {
                            if (entry.PeopleToSend > 0 && entry.Path.Count > 0)
                            {
                                // The entry is given up when nothing marks the start tile, when
                                // the pointer moved, when the path is just the start point, or
                                // when the path's last tile is not the pressed tile.
                                if (StartDragFromTile == null || isDragStart || entry.Path.Count <= 1 || (entry.Path.Count > 1 && StartDragFromTile != CYEWorldController.Get().GetTileControllerAt(entry.Path[entry.Path.Count - 1])))
                                {
                                    // Removing from the list inside the loop is followed by a
                                    // return, so no later index is reached.
                                    entry.Path.Clear();

                                    entry.Clear();
                                    entry.TextElements = null;
                                    entry.DraggedSquad = null;
                                    Destroy(entry.SquadCountButtonsParentObject);
                                    DragEntries.Remove(entry);

                                    CurrentMovedSquad = null;

                                    // The camera drag is anchored at the entry's last screen
                                    // position, and the starting camera x is shifted by the same
                                    // camera delta added to StartPosition.
                                    StartScreenDragPosition = entry.ScreenLastDragPos;
                                    CameraPositionBeforeDrag = CYEWorldController.Get().StoryMapController.LastCameraPosition;
                                    CameraPositionBeforeDrag += mainCameraDeltaOffset;

                                    IsStoryMapDragging = true;
                                    IsDuringStoryMapDragging = true;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Once the mouse is released while a blocking story-map panel or UI lock is shown, both
        // camera-drag flags are cleared.
        if (Input.mousePresent && !Input.GetMouseButton(0))
        {
            if (CYEStoryMapUI.Get() && (CYEStoryMapUI.Get().IsPausePanelActive() || CYEStoryMapUI.Get().IsShopPanelActive() || CYEStoryMapUI.Get().IsNewCampaignPanelActive() ||
                (CYEAlmanachUI.Get() && CYEAlmanachUI.Get().IsAlmanachPanelActive() || CYEStoryMapUI.Get().EpilogueScreen && CYEStoryMapUI.Get().EpilogueScreen.GetActive() ||
                CYEStoryMapUI.Get().CredtitsScreen && CYEStoryMapUI.Get().CredtitsScreen.GetActive() ||
                CYEStoryMapUI.Get().GetUILockingObject())))
            {
                IsStoryMapDragging = false;
                IsDuringStoryMapDragging = false;
            }
        }


        return false;
    }

    /// <summary>
    /// Order matters: the camera position is initialised on first use, StartDragStoryMap measures
    /// against it, and only then is it overwritten with this frame's position.
    /// </summary>
    public override void LateUpdate()
    {
        // Cleared every frame before base.LateUpdate, so the escape flag lasts at most one frame.
        CYEInputController.WasEscape = false;

        base.LateUpdate();

        if(!CYEWorldController.Get())
            return;

        // First frame only: seeds the sentinel so that the first camera delta is zero.
        if (LastCameraPositionForDrag == new Vector3(666, 666, 666))
        {
            LastCameraPositionForDrag = Camera.main.transform.position;
            if (CYEWorldController.IsStoryMap && CYEWorldController.Get().StoryMapController)
            {
                LastCameraPositionForDrag = CYEWorldController.Get().StoryMapController.CurrentCameraPosition;
            }
        }

        // The return value is ignored here; the method's effect is on DragEntries and the
        // camera-drag flags.
        StartDragStoryMap();
        
        // The story-map controller's camera position replaces the main camera's when a story map
        // is present.
        LastCameraPositionForDrag = Camera.main.transform.position;
        if (CYEWorldController.IsStoryMap && CYEWorldController.Get().StoryMapController)
        {
            LastCameraPositionForDrag = CYEWorldController.Get().StoryMapController.CurrentCameraPosition;
        }


        // While the battle panel is open and no camera drag is running, both drag flags are reset.
        if (CYEWorldController.Get().StoryMapController && CYEStoryMapUI.Get() && CYEStoryMapUI.Get().IsBattlePanelActive() && !IsDuringStoryMapDragging)
        {
            IsStoryMapDragging = false;
            IsDuringStoryMapDragging = false;
        }
    }

    

    /// <summary>
    /// Writes the squad's total HP (active plus inactive) to every Text and TextMesh on the flag,
    /// rounding up when the debug setting asks for it: 7.4 reads "8" with the setting and "7.4"
    /// without. Opacity is set to 0.75 whenever a flag and squad exist.
    /// </summary>
    public void UpdateFlag(DragEntry entry)
    {
        if (entry!=null && entry.DraggedSquad != null && entry.LabelFlag) {
            float peopleCount = entry.DraggedSquad.InactivePeopleHPSumValue + entry.DraggedSquad.PeopleHPSumValue;
            if (CYEMainConfig.Get().DebugSettings.CeilingDisplayedSquadCount)
            {
                peopleCount = Mathf.Ceil(entry.DraggedSquad.InactivePeopleHPSumValue + entry.DraggedSquad.PeopleHPSumValue);
            }

            Text[] texts = entry.LabelFlag.GetComponentsInChildren<Text>();
            foreach (Text text in texts) {
                text.text = peopleCount.ToString();
            }

            TextMesh[] textMeshes = entry.LabelFlag.GetComponentsInChildren<TextMesh>();
            foreach (TextMesh text in textMeshes) {
                text.text = peopleCount.ToString();
            }

            CYEFlagController flagController = entry.LabelFlag.GetComponent<CYEFlagController>();

            // Only a real path positions the flag, and only once battle dragging is allowed or the
            // pointer has left the squad.
            if (entry.DraggedSquad != null && entry.Path.Count > 0) {

                // Marks the squad as controlled by this input; the selection flags are forced only
                // when battle dragging is allowed.
                if (CYEWorldController.Get().CanDragSquadInBattle || entry.wasSomeDrag)
                {
                    entry.DraggedSquad.IsDuringControll = true;
                    entry.DraggedSquad.CurrentInput = this;
                    if (CYEWorldController.Get().CanDragSquadInBattle) {
                        entry.DraggedSquad.IsSelected = true;
                        entry.DraggedSquad.NextIsSelected = true;
                    }

                    entry.FlagSwingDelta += Time.unscaledDeltaTime;
                    if (entry.FlagSwingDelta > 1.0f) {
                        entry.FlagSwingDelta -= 1.0f;
                    }
                    // The flag sits at the path's end plus the configured order-flag offset.
                    entry.LabelFlag.transform.position = entry.Path[entry.Path.Count - 1] + CYEMainConfig.Get().GameplaySettings.SquadMoveOrderFlagOffset;

                    CYESquadSmoothCountController controllerDrawingOnSquad = null;
                    if (entry.DraggedSquad.Player == CYE_PLAYER.PLAYER1 && CYEWorldController.Get().SquadSmoothCountControllerForPlayer1)
                    {
                        controllerDrawingOnSquad = CYEWorldController.Get().SquadSmoothCountControllerForPlayer1;
                    }
                    else if (entry.DraggedSquad.Player == CYE_PLAYER.PLAYER2 && CYEWorldController.Get().SquadSmoothCountControllerForPlayer2)
                    {
                        controllerDrawingOnSquad = CYEWorldController.Get().SquadSmoothCountControllerForPlayer2;
                    }
                    // Bob height from the squad's blink phase: 1 at a BlinkingDelta of 0.5 and 0
                    // at 0 or 1.
                    float flagLiftFactor = Mathf.Cos((entry.DraggedSquad.BlinkingDelta - 0.5f) * Mathf.PI * 2.0f) * 0.5f + 0.5f;
                    // While the player's smooth-count controller exists and count buttons are
                    // shown, the flag does not bob.
                    if (controllerDrawingOnSquad && entry.SquadCountButtonsParentObject && entry.SquadCountButtonsParentObject.transform.childCount > 0)
                    {
                        flagLiftFactor = 0.0f;
                    }

                    if(flagController)
                    {
                        // Eases toward a y of 0.12 + lift × 0.2 at rate 5 per second, so the
                        // height moves smoothly between 0.12 and 0.32.
                        flagController.LocalPositionOffset = Vector3.Lerp(flagController.LocalPositionOffset, new Vector3(0, 0.12f + flagLiftFactor * 0.2f, 0), Time.deltaTime * 5.0f);
                    }

                }
            }

            if (flagController)
            {
                flagController.SetOpacity(0.75f, true);
            }
        }  
    }

    /// <summary>
    /// Moves every reference held here from one squad to another: previous and current selection,
    /// dragged squad, count buttons and smooth-count controllers. Calls with a null squad or the
    /// same squad twice change nothing.
    /// </summary>
    public void SwitchToSquad(CYESquadController fromSquad, CYESquadController destSquad)
    {
        if (fromSquad && destSquad && fromSquad != destSquad)
        {
            if (fromSquad == PreviousMovedSquad)
            {
                PreviousMovedSquad = destSquad;
            }

            if (fromSquad == CurrentMovedSquad)
            {
                CurrentMovedSquad = destSquad;
            }

            foreach (DragEntry entry in DragEntries)
            {
                if (fromSquad == entry.DraggedSquad)
                {
                    entry.DraggedSquad = destSquad;
                }

                if(!entry.SquadCountButtonsParentObject)
                {
                    continue;
                }

                // A child is treated as a count button when it has that component; otherwise it is
                // checked for a smooth-count controller.
                foreach (Transform child in entry.SquadCountButtonsParentObject.transform)
                {
                    CYESquadCountButtonController squadCountButton = child.GetComponent<CYESquadCountButtonController>();
                    if (squadCountButton)
                    {
                        if (fromSquad == squadCountButton.AttachedSquad)
                        {
                            squadCountButton.AttachedSquad = destSquad;
                        }
                    }
                    else
                    {
                        CYESquadSmoothCountController squadCountSmooth = child.GetComponent<CYESquadSmoothCountController>();
                        if (squadCountSmooth && fromSquad == squadCountSmooth.Squad)
                        {
                            squadCountSmooth.Squad = destSquad;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes down a radial menu that was opened for this entry. The first count-button child
    /// supplies the attached squad, whose movement is stopped. The entry itself stays in
    /// DragEntries.
    /// </summary>
    protected void RemoveRadialMenuAndPath(DragEntry entry)
    {
        if (CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend && entry.SquadCountButtonsParentObject)
        {
            CYESquadCountButtonController squadCountButton = null;
            foreach(Transform child in entry.SquadCountButtonsParentObject.transform)
            {
                CYESquadCountButtonController csq = child.GetComponent<CYESquadCountButtonController>();
                if(csq)
                {
                    squadCountButton = csq;
                    break;
                }
            }

            // Nothing happens unless a count button with an attached squad exists, so a parent
            // holding only a smooth panel is left as it is.
            if (entry.SquadCountButtonsParentObject.transform.childCount > 0 && squadCountButton && squadCountButton.AttachedSquad)
            {
                entry.Path.Clear();

                entry.Clear();

                squadCountButton.AttachedSquad.StopMovement();
                squadCountButton.DestroyAllSquadCountButtons();
                Destroy(entry.SquadCountButtonsParentObject);
            }
        }
    }

    /// <summary>
    /// Sends the entry's squad with people2send people along entry.Path, or cancels it when the
    /// count ends up 0. After a send the path is copied to PreviousPath and cleared, and the entry
    /// is removed unless a tap has just selected the squad for automatic pathing.
    /// </summary>
    public void ReleaseSquadMove(float people2send, DragEntry entry)
    {
        CYEStoryMapController storyMapController = CYEWorldController.Get().StoryMapController;
        // During the tribute window on the story map every release becomes a cancel.
        if (storyMapController && TimeLeftAfterBeerTributeEarn > 0)
        {
            people2send = 0;
        }

        entry.PeopleToSend = people2send;
        if (entry.DraggedSquad)
        {
            entry.DraggedSquad.IsDuringControll = false;
            entry.DraggedSquad.CurrentInput = null;

            CheckIsSquadPathCorrect = true;

            // A story squad standing on an active story battle cannot leave with a one-point path,
            // unless the pointer's tile belongs to the same battle.
            if (storyMapController && storyMapController.CurrentSquad && storyMapController.CurrentSquad.SquadTile && storyMapController.CurrentSquad.SquadTile.StoryBattleOnTile && storyMapController.CurrentSquad.SquadTile.StoryBattleOnTile.isActiveAndEnabled)
            {
                if (entry.Path.Count == 1 && CYEWorldController.Get().GetTileControllerAt(Camera.main.ScreenToWorldPoint(entry.ScreenLastDragPos)))
                {
                    if (CYEWorldController.Get().GetTileControllerAt(Camera.main.ScreenToWorldPoint(entry.ScreenLastDragPos)).StoryBattleOnTile == null ||
                        CYEWorldController.Get().GetTileControllerAt(Camera.main.ScreenToWorldPoint(entry.ScreenLastDragPos)).StoryBattleOnTile != storyMapController.CurrentSquad.SquadTile.StoryBattleOnTile)
                    {
                        entry.PeopleToSend = 0.0f;
                    }
                }
            }

            // Every enabled interrupt condition set sees the squad, path and count.
            bool isPathInterrupted = false;
            if (entry.PeopleToSend > 0 && entry.Path.Count > 1)
            {
                CYETileController destinationTile = CYEWorldController.Get().GetTileControllerAt(entry.Path[entry.Path.Count - 1]);
                if (destinationTile)
                {
                    destinationTile.NotifyIsSendingPeople();
                }

                foreach (CYEInterruptActionConditionSet conditionSet in CYEWorldController.Get().AllInterruptActionConditions)
                {
                    if (!conditionSet.isActiveAndEnabled)
                        continue;

                    // Once a set interrupts, the path and count are zeroed, so the send below is
                    // skipped even if a later set returns false.
                    isPathInterrupted = conditionSet.CheckConditions(entry.DraggedSquad, entry.Path, entry.PeopleToSend);
                    if (isPathInterrupted)
                    {
                        // With count buttons shown, only the buttons are destroyed and the method
                        // returns, leaving the entry and its path in place.
                        if (entry.SquadCountButtonsParentObject && entry.SquadCountButtonsParentObject.transform.childCount > 0)
                        {
                            foreach (Transform child in entry.SquadCountButtonsParentObject.transform)
                            {
                                Destroy(child.gameObject);
                            }
                            return;
                        }

                        entry.Path.Clear();
                        entry.PeopleToSend = 0.0f;
                    }
                }
            }

            // WasDragEnd becomes true only when an order may go out.
            if (!isPathInterrupted && entry.PeopleToSend > 0)
            {
                WasDragEnd = true;

                bool addLastCurrentControlSqaudVertex = false;

                Vector3 lastPositionToRemove = Vector3.zero;
                bool wasLastPositionToRemoveAdded = false;

                // If the squad has already reached the path's second point (within 1.5 units after
                // snapping), the start point is dropped so that it does not walk back.
                Vector3 currSquadPosition = CYEWorldController.Get().SnapToEveryTile(entry.DraggedSquad.AvargePeoplePosition);
                float distFromFirstVertex = 0.0f;
                if (entry.Path.Count > 1)
                {
                    distFromFirstVertex = (currSquadPosition - entry.Path[1]).magnitude;
                }

                // A one-point path leaves the distance at 0 and is emptied here, so a tap with no
                // drag ends in the automatic-path toggle below.
                if (entry.Path.Count > 0 && distFromFirstVertex <= 1.5f)
                {
                    lastPositionToRemove = entry.Path[0];
                    entry.Path.RemoveAt(0);
                    wasLastPositionToRemoveAdded = true;
                }

                // If the active HP sum is unchanged after StartMovement, the current selection is
                // dropped.
                float hpSumBeforeMove = entry.DraggedSquad.PeopleHPSumValue;
                if (entry.Path.Count > 0)
                {
                    // A friendly squad on the destination becomes DestinationSquad, the last one
                    // found winning. An enemy, or a player-less dragon boss, turns the order into
                    // an attack for the sound choice.
                    CYETileController dstTile = CYEWorldController.Get().GetTileControllerAt(entry.Path[entry.Path.Count - 1]);
                    bool isAttackOrder = false;
                    if (dstTile && dstTile.SquadsList != null)
                    {
                        foreach (CYESquadController squad in dstTile.SquadsList)
                        {
                            if (squad.Player == entry.DraggedSquad.Player)
                            {
                                entry.DraggedSquad.DestinationSquad = squad;
                            }
                            if (((squad.Player != entry.DraggedSquad.Player && squad.Player != CYE_PLAYER.NONE) || (squad.Player == CYE_PLAYER.NONE && squad.GetComponent<CYESquadDragonBoss>())))
                            {
                                isAttackOrder = true;
                            }
                        }
                    }

                    if (CYEWorldController.Get().StoryMapController && CYEMainConfig.Get().InputSettings.CanDragStoryMap && CYEMainConfig.Get().InputSettings.ShowSquadPathInStoryMap)
                    {
                        CYESoundManager.Get().SpawnSound(CYEMainConfig.Get().InputSettings.AddingPathSound, entry.Path[entry.Path.Count - 1]);
                    }

                    // A new marker is made when none exists or the destination moved, at the
                    // squad's z.
                    if (CYEWorldController.Get().StoryMapController && CYEMainConfig.Get().InputSettings.StoryMapSquadTargetPrefab && CYEWorldController.Get().StoryMapController.CurrentSquad)
                    {
                        Vector3 targetPos = entry.Path[entry.Path.Count - 1];
                        targetPos.z = CYEWorldController.Get().StoryMapController.CurrentSquad.transform.position.z;

                        if (SquadTargetObject && SquadTargetObject.transform.position != targetPos)
                        {
                            DestroySquadTargetObject();
                            SquadTargetObject = null;
                        }

                        if (SquadTargetObject == null)
                        {
                            SquadTargetObject = Instantiate(CYEMainConfig.Get().InputSettings.StoryMapSquadTargetPrefab, targetPos, Quaternion.identity) as GameObject;
                            if (SquadTargetObject)
                            {
                                CYETileController tileController = CYEWorldController.Get().GetTileControllerAt(targetPos);
                                // On tiles holding a story battle, the marker's sorters get −0.4
                                // added so it sorts differently against the battle.
                                if (tileController && tileController.StoryBattleOnTile)
                                {
                                    CYESpriteSorter[] spriteSorters = SquadTargetObject.GetComponentsInChildren<CYESpriteSorter>();
                                    foreach(CYESpriteSorter spriteSorter in spriteSorters)
                                    {
                                        if(spriteSorter)
                                        {
                                            spriteSorter.AddZToSorting += -0.4f;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    IsStoryMapDragging = false;
                    // Marks the order as a pathfinding order when this squad is the automatic-path
                    // selection.
                    entry.DraggedSquad.PathByPathFinding = CurrentMovedSquad == entry.DraggedSquad;

                    // The flag's layers are restored and ownership passes to the squad. Nulling
                    // LabelFlag keeps RemoveDrag's Clear from pushing the now squad-owned flag
                    // back into the pool.
                    entry.ResetFlagSortingLayerNames();


                    entry.DraggedSquad.SetNewMovementTargetSquadFlag(entry.LabelFlag);
                    entry.LabelFlag = null;
                    entry.DraggedSquad.StartMovement(entry.Path, entry.PeopleToSend);

                    if (isAttackOrder)
                    {
                        entry.DraggedSquad.PlayAttackOrderSound();
                    }
                    else
                    {
                        entry.DraggedSquad.PlayMoveOrderSound();
                    }

                    if (hpSumBeforeMove == entry.DraggedSquad.PeopleHPSumValue)
                    {
                        CurrentMovedSquad = null;
                    }

                    PreviousMovedSquad = entry.DraggedSquad;
                    // Own copy, because entry.Path is cleared right after.
                    PreviousPath = new System.Collections.Generic.List<Vector3>(entry.Path);

                    entry.Path.Clear();

                    entry.wasSomeDrag = false;
                    entry.wasSomeScreenDrag = false;

                    TimeOfPreviousPath = Time.realtimeSinceStartup;

                    if (CYEMainConfig.Get().InputSettings.CancelAfterSendingPeople)
                    {
                        CurrentMovedSquad = null;
                    }
                }
                else if (CYEMainConfig.Get().InputSettings.AutomaticPath)
                {
                    if (CurrentMovedSquad == null && entry.wasSomeDrag == false)
                    {
                        CurrentMovedSquad = entry.DraggedSquad;
                        addLastCurrentControlSqaudVertex = true;
                    }
                    else if (CurrentMovedSquad == entry.DraggedSquad)
                    {
                        CurrentMovedSquad = null;
                    }
                }

                if (entry.Path.Count > 0 && wasLastPositionToRemoveAdded)
                {
                    entry.Path.Add(lastPositionToRemove);
                    addLastCurrentControlSqaudVertex = true;
                }

                // After a tap selected the squad, the entry is kept alive as the automatic-path
                // entry instead of being removed, unless orders cancel the selection after
                // sending.
                if (addLastCurrentControlSqaudVertex && CYEMainConfig.Get().InputSettings.AutomaticPath &&
                    CYEMainConfig.Get().InputSettings.CancelAfterSendingPeople == false && CurrentMovedSquad)
                {
                    entry.wasSomeDrag = false;
                    entry.wasSomeScreenDrag = false;
                    return;
                }
            }
            // On the draggable story map, a release without a real path also ends any camera drag.
            if (CYEWorldController.Get().StoryMapController && CYEMainConfig.Get().InputSettings.CanDragStoryMap && entry.Path.Count <= 1)
            {
                IsStoryMapDragging = false;
                IsDuringStoryMapDragging = false;
            }

            
            // Reached on every path that did not return earlier, cancels included.
            RemoveDrag(entry);
        }
    }

    /// <summary>
    /// Full teardown: the path is emptied, pooled objects go back, the count-button parent is
    /// destroyed and the entry leaves DragEntries. A null entry is ignored.
    /// </summary>
    public void RemoveDrag(DragEntry entry)
    {
        if (entry != null)
        {
            entry.Path.Clear();

            entry.Clear();

            entry.TextElements = null;
            Destroy(entry.SquadCountButtonsParentObject);

            DragEntries.Remove(entry);
        }
    }

    /// <summary>
    /// Hides or shows the flag by toggling its renderers and canvases rather than its active state,
    /// so UpdateFlag keeps running on it. On the draggable story map the flag is deactivated
    /// whatever visible says.
    /// </summary>
    protected void SetLabelFlagVisible(bool visible, DragEntry entry)
    {
        if (!entry.LabelFlag)
            return;

        Renderer[] renderers = entry.LabelFlag.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            renderers[i].enabled = visible;
        }
        Canvas[] canvas = entry.LabelFlag.GetComponentsInChildren<Canvas>();
        for (int i = 0; i < canvas.Length; ++i)
        {
            canvas[i].enabled = visible;
        }

        if(CYEWorldController.Get().StoryMapController && CYEMainConfig.Get().InputSettings.CanDragStoryMap)
            entry.LabelFlag.SetActive(false);
    }

    /// <summary>
    /// Decides whether a pointer event may reach the map. It returns false while story-map panels,
    /// message boxes or UI lockers are up, or when the pointer hits the battle or game panel's
    /// graphics. squadsCount is not read.
    /// </summary>
    private bool CheckCanInput(Vector3 pointer_pos, int id, int pointerID, int squadsCount)
    {
        if(CYEStoryMapUI.Get())
        {
            // Any of these story-map overlays blocks map input.
            if (CYEStoryMapUI.Get().IsPausePanelActive() || CYEStoryMapUI.Get().IsShopPanelActive() || CYEStoryMapUI.Get().IsNewCampaignPanelActive() ||
                (CYEWorldController.IsStoryMap && CYEAlmanachUI.Get() && CYEAlmanachUI.Get().IsAlmanachPanelActive() || CYEStoryMapUI.Get().EpilogueScreen && CYEStoryMapUI.Get().EpilogueScreen.GetActive() ||
                CYEStoryMapUI.Get().CredtitsScreen && CYEStoryMapUI.Get().CredtitsScreen.GetActive() ||
                CYEStoryMapUI.Get().GetUILockingObject()))
            {
                return false;
            }

            if (CYEGenericMessageBox.GetCurrentMessageBox() || CYEGenericUILocker.GetCurrentUILocker(false))
            {
                return false;
            }

            // Pointer data for raycasting the story-map panels directly at the screen position.
            UnityEngine.EventSystems.PointerEventData pointerData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            pointerData.position = pointer_pos;
            if(CYEStoryMapUI.Get().IsBattlePanelActive())
            {
                GraphicRaycaster graphicRaycaster = CYEStoryMapUI.Get().BattlePanel_SimplePanel.GetComponentInChildren<GraphicRaycaster>();
                if(graphicRaycaster)
                {
                    List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
                    graphicRaycaster.Raycast(pointerData, results);
                    if(results.Count > 0)
                    {
                        return false;
                    }
                }
            }

            if (CYEStoryMapUI.Get().IsGamePanelActive())
            {
                GraphicRaycaster graphicRaycaster = CYEStoryMapUI.Get().GamePanel.GetComponentInChildren<GraphicRaycaster>();
                if (graphicRaycaster)
                {
                    List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
                    graphicRaycaster.Raycast(pointerData, results);
                    if (results.Count > 0)
                    {
                        return false;
                    }
                }
            }
        }

        // Over an event-system object: on the story map with the battle panel open and squad moves
        // forbidden, the event is only refused.
        if (OwnerController.GlobalEventSystem && OwnerController.GlobalEventSystem.IsPointerOverGameObject(pointerID))
        {
            if (CYEWorldController.Get().StoryMapController && Time.timeScale > 0.0f && CYEStoryMapUI.Get().IsBattlePanelActive() && !CYEStoryMapUI.Get().CanMoveSquad)
            {
                return false;
            }

            // In battle, or when the story UI forbids moving, a press on UI other than count
            // buttons or a smooth-count panel (the object's parent or grandparent) releases this
            // pointer's drags with zero people.
            if (CYEWorldController.Get().StoryMapController == null || !CYEStoryMapUI.Get().CanMoveSquad)
            {
                GameObject currentGameObject = OwnerController.GlobalEventSystem.currentSelectedGameObject;

                if (currentGameObject)
                {
                    if (!currentGameObject.GetComponent<CYESquadCountButtonController>())
                    {
                        if(currentGameObject.transform.parent && currentGameObject.transform.parent.GetComponent<CYESquadSmoothCountController>())
                        {
                        
                        }
                        else if(currentGameObject.transform.parent && currentGameObject.transform.parent.parent && currentGameObject.transform.parent.parent.GetComponent<CYESquadSmoothCountController>())
                        {
                            
                        }
                        else
                        {
                            // Walks backwards because ReleaseSquadMove can remove entries from the
                            // list.
                            for(int i = DragEntries.Count - 1; i >= 0; --i)
                            {
                                if(DragEntries[i] != null && DragEntries[i].ID == id)
                                {
                                    ReleaseSquadMove(0,DragEntries[i]);
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Handles a press. It marks own squads under the pointer, applies tribute taps, finds the
    /// closest controllable squad, applies radial-menu cancels and the automatic-path override,
    /// then creates an entry. Returns true only when a new entry was added.
    /// </summary>
    protected virtual bool OnDragAttemptStart(Vector3 dragPosition, int id, int pointerID)
    {
        if (!CYEWorldController.Get())
            return false;
        
        if (Time.timeScale <= 0.0f || CantDoUpdates > 0)
        {
            return false;
        }

        // Own squads under the pointer are flagged as just selected even when the press is refused
        // later.
        System.Collections.Generic.List<CYESquadController> squads = CYEWorldController.Get().GetClickableSquadAt(dragPosition);
        foreach(CYESquadController squad in squads)
        {
            if(squad.Player == InputController.OwningPlayer)
            {
                squad.IsDuringControll = true;
                squad.CurrentInput = this;
                squad.IsJustSelected = true;
            }
        }

        // Tapping the story squad's own tile while moves are allowed only shows a notice.
        CYETileController tileInDragPos = CYEWorldController.Get().GetTileControllerAt(dragPosition);

        if (CYEWorldController.Get().StoryMapController && CYEWorldController.Get().StoryMapController.CurrentSquad && CYEStoryMapUI.Get().CanMoveSquad && tileInDragPos &&
            tileInDragPos.gameObject == CYEWorldController.Get().StoryMapController.CurrentSquad.SquadTile.gameObject)
        {
            CYEStoryMapUI.Get().NotifyCantMoveSquad();
        }

        // Checked again after CheckCanInput, which may have released drags.
        if (!CheckCanInput(Camera.main.WorldToScreenPoint(dragPosition), id, pointerID, squads.Count))
        {
            return false;
        }

        if (Time.timeScale <= 0.0f || CantDoUpdates > 0)
        {
            return false;
        }

        if (IsClickOnSomething)
        {
            return false;
        }

        // A tap that earns a tribute is consumed: selection is cleared and the release is
        // swallowed through IsClickOnSomething.
        bool beerTributeWasEarned = CYEWorldController.Get().EarnTributeAt(dragPosition);
        if (beerTributeWasEarned)
        {
            TimeLeftAfterBeerTributeEarn = 0.5f;
        }

        if (beerTributeWasEarned)
        {
            CurrentMovedSquad = null;
            IsClickOnSomething = true;
            return false;
        }

        CYESquadController currentControlledSquad = null;
        if (CYEWorldController.Get().StoryMapController)
        {
            bool beerTributeWasEarnedInVillage = false;
            // Villages on a story-battle tile can pay tributes too, handled the same way.
            if (tileInDragPos && tileInDragPos.StoryBattleOnTile && tileInDragPos.StoryBattleOnTile.GetComponent<CYEStoryMapVillage>())
            {
                beerTributeWasEarnedInVillage = tileInDragPos.StoryBattleOnTile.GetComponent<CYEStoryMapVillage>().EarnBeerTributes();
            }
            if (beerTributeWasEarnedInVillage)
            {
                CurrentMovedSquad = null;
                IsClickOnSomething = true;
                return false;
            }

            if (CYEWorldController.Get().StoryMapController.CurrentSquad)
            {
                currentControlledSquad = CYEWorldController.Get().StoryMapController.CurrentSquad;
            }
        }

        bool ok = false;
        bool canCreateDragEntry = true;
        float closestDistance = 99999;
        CYESquadController closestActiveSquad = null;
        bool isCombat = false;


        // On a tile in combat, the first squad's real-combat flag decides, and then every squad is
        // skipped.
        if (tileInDragPos && tileInDragPos.DuringCombat)
        {
            for (int i = 0; i < squads.Count; ++i)
            {
                isCombat = squads[i].IsThisRealCombat;
                break;
            }
        }

        // Candidates exclude own squads on non-enterable tiles, player-less and neutral squads,
        // and uncontrollable squads; own blocked squads are stopped first. Enemy squads remain
        // candidates and are rejected only when the entry is created.
        foreach (CYESquadController sq in squads)
        {
            if (sq.IsUnderBlocking() && sq.Player == InputController.OwningPlayer)
            {
                if (sq.IsDuringMovement || sq.InactivePeopleHPSumValue > 0)
                {
                    sq.StopMovement();
                }
            }

            if (sq.Player == InputController.OwningPlayer && sq.SquadTile.Enterable == false)
            {
                continue;
            }

            if (sq.Player == CYE_PLAYER.NONE || sq.Player == CYE_PLAYER.NEUTRAL)
            {
                continue;
            }

            if (isCombat)
                continue;

            if (sq.CanBeControlled == false)
            {
                continue;
            }

            // ignore Z
            Vector2 a = new Vector2(sq.transform.position.x, sq.transform.position.y), b = new Vector2(dragPosition.x, dragPosition.y);
            // Squared xy distance; squads at 0.5 and 2 pick the first.
            float dist = (a - b).SqrMagnitude();

            if (dist < closestDistance || (InputController.OwningPlayer == sq.Player && dist < closestDistance))
            {
                closestActiveSquad = sq;
                closestDistance = dist;
            }
        }

        // A dragon boss owned by a player on the same tile takes priority over the squad found.
        if (closestActiveSquad)
        {
            if (closestActiveSquad.SquadTile != null)
            {
                foreach (CYESquadController squad in closestActiveSquad.SquadTile.SquadsList)
                {
                    if (squad.GetComponent<CYESquadDragonBoss>() != null)
                    {
                        if (squad.Player != CYE_PLAYER.NONE && squad.Player != CYE_PLAYER.NEUTRAL)
                        {
                            closestActiveSquad = squad;
                            break;
                        }
                    }
                }
            }
        }

        // On the story map the controlled squad is always the story squad.
        if (currentControlledSquad)
        {
            CurrentMovedSquad = currentControlledSquad;
        }

        // Shared start data for StartDragStoryMap and for a new entry's StartPosition.
        StartDragFromTile = tileInDragPos;
        StartPosition = CurrentPosition = dragPosition;

        // Pressing near the selected squad but outside its collider does not pick it.
        if (CurrentMovedSquad && closestActiveSquad == CurrentMovedSquad)
        {
            Collider2D squadCollider = CurrentMovedSquad.GetComponentInChildren<Collider2D>();
            if (squadCollider && !squadCollider.OverlapPoint(dragPosition))
            {
                closestActiveSquad = null;
            }
        }

        //Remove new squad drag by clicking on already dragged squad
        if (CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend)
        {
            // count and i are adjusted by hand after RemoveAt so that no entry is skipped.
            int count = DragEntries.Count;
            for (int i = 0; i < count; ++i)
            {
                DragEntry entry = DragEntries[i];
                CYESquadCountButtonController squadCountButton = null;
                foreach(Transform child in entry.SquadCountButtonsParentObject.transform)
                {
                    CYESquadCountButtonController csq = child.GetComponent<CYESquadCountButtonController>();
                    if (csq)
                    {
                        squadCountButton = csq;
                        break;
                    }
                }

                // Only entries that already show buttons or a panel are considered.
                if (entry.SquadCountButtonsParentObject && entry.SquadCountButtonsParentObject.transform.childCount > 0)
                {

                    bool isSquadCountButtonDown = false;
                    foreach (Transform child in entry.SquadCountButtonsParentObject.transform)
                    {
                        if (child.GetComponent<CYESquadCountButtonController>() && child.GetComponent<CYESquadCountButtonController>().isDown)
                        {
                            isSquadCountButtonDown = true;
                            break;
                        }
                    }

                    // Tapping the squad the menu belongs to reselects it when nothing is selected
                    // and it is still selected.
                    if (squadCountButton && closestActiveSquad == squadCountButton.AttachedSquad && !CurrentMovedSquad && closestActiveSquad && closestActiveSquad.IsSelected)
                    {
                        CurrentMovedSquad = closestActiveSquad;
                    }

                    // A parent without count buttons (a smooth panel only), or a button being
                    // held, blocks a new entry.
                    if (!squadCountButton || isSquadCountButtonDown)
                    {
                        canCreateDragEntry = false;
                    }
                    else if(!CYEWorldController.Get().StoryMapController && squadCountButton && squadCountButton.AttachedSquad)
                    {
                        // In battle, a tap cancels the open menu unless tap-tap mode requires
                        // cancelling by tapping the player's own squad and this tap missed it.
                        if(!CYEMainConfig.Get().InputSettings.RadialMenuTapTap || !CYEMainConfig.Get().InputSettings.CancelOnlyAfterTapOnSquad || (closestActiveSquad && closestActiveSquad.Player == InputController.OwningPlayer))
                        {
                            bool canRemovePath = true;
                            // A tap over a smooth panel in precise mode is left to the panel
                            // instead of cancelling.
                            if(!CYEMainConfig.Get().InputSettings.CancelOnlyAfterTapOnSquad && entry.SquadCountButtonsParentObject && entry.SquadCountButtonsParentObject.transform.GetChild(0) && entry.SquadCountButtonsParentObject.transform.GetChild(0).GetComponent<CYESquadSmoothCountController>())
                            {
                                CYESquadSmoothCountController ssc = entry.SquadCountButtonsParentObject.transform.GetChild(0).GetComponent<CYESquadSmoothCountController>();
                                if (ssc.GetIsPanelHover(Camera.main.WorldToScreenPoint(dragPosition)) && ssc.CanPrecise)
                                {
                                    canRemovePath = false;
                                }
                            }

                            if(canRemovePath)
                            {
                                entry.Path.Clear();
                                entry.Clear();
                                if(CurrentMovedSquad && CurrentMovedSquad != closestActiveSquad && CurrentMovedSquad.Player == InputController.OwningPlayer)
                                {
                                    CurrentMovedSquad = null;
                                }
                                squadCountButton.AttachedSquad.StopMovement();
                                squadCountButton.DestroyAllSquadCountButtons();
                                Destroy(entry.SquadCountButtonsParentObject);
                                // Removed in place with the loop bounds adjusted, so that the next
                                // entry lands at the same index.
                                DragEntries.RemoveAt(i);
                                i--;
                                count--;
                            }
                        }
                    }
                }
            }
        }

        // On the story map, while the darkening panel is shown, tapping the selected squad does
        // nothing.
        if (CYEWorldController.IsStoryMap && closestActiveSquad && CYEStoryMapUI.Get().GamePanelDarkeningPanel && CYEStoryMapUI.Get().GamePanelDarkeningPanel.GetActive() && closestActiveSquad == CurrentMovedSquad)
        {
            return false;
        }
        
        // Automatic mode redirects every press to the selected squad, and refuses it when that
        // squad is not this player's.
        if (CYEMainConfig.Get().InputSettings.AutomaticPath && CurrentMovedSquad != null && canCreateDragEntry)
        {
            if (CurrentMovedSquad.Player != InputController.OwningPlayer)
            {
                return false;
            }

            if (closestActiveSquad != CurrentMovedSquad)
            {
                closestActiveSquad = CurrentMovedSquad;
                canCreateDragEntry = true;
            }
        }
        
        // When the squad is already being dragged, only the screen positions are refreshed and no
        // second entry is made.
        for (int i = 0; i < DragEntries.Count; ++i)
        {
            if (DragEntries[i].DraggedSquad == closestActiveSquad)
            {
                DragEntry entry = DragEntries[i];
                Vector3 screenPosition = Camera.main.WorldToScreenPoint(dragPosition);
                entry.LastDragWorldPosAfterDrag = screenPosition;
                entry.ScreenLastDragPos = screenPosition;
                canCreateDragEntry = false;
                break;
            }
        }
        
        // Entries are created only for this player's squads.
        if (canCreateDragEntry && closestActiveSquad && closestActiveSquad.Player == InputController.OwningPlayer)
        {
            CYESquadController squad = closestActiveSquad;
            if (squad)
            {
                // In battle, a press over a smooth-count panel whose hover point covers this squad
                // cancels the selection instead.
                if (CYEWorldController.Get().StoryMapController == null)
                {
                    foreach (CYESquadSmoothCountController squadSmoothCountController in CYEWorldController.Get().AllSquadSmoothCountControllers)
                    {
                        if (squadSmoothCountController.GetIsPanelHover(Camera.main.WorldToScreenPoint(dragPosition)))
                        {
                            System.Collections.Generic.List<CYESquadController> squadsList = CYEWorldController.Get().GetClickableSquadAt(Camera.main.ScreenToWorldPoint(squadSmoothCountController.LastPositionForHoverPanel));
                            foreach(CYESquadController sq in squadsList)
                            {
                                if(sq == squad)
                                {
                                    CurrentMovedSquad = null;
                                    return false;
                                }
                            }
                        }
                    }
                }


                // In battle a new order replaces the current one, so movement stops first.
                if (CYEWorldController.Get().StoryMapController == null)
                {
                    if (squad.IsDuringMovement || squad.InactivePeopleHPSumValue > 0)
                    {
                        squad.StopMovement();
                    }
                }

                DragEntry entry = new DragEntry();

                entry.MyInputModeGame = this;

                entry.ID = id;
                entry.PointerID = pointerID;
                entry.DraggedSquad = squad;

                // Grouped as (battle and ShowDragPathInBattle) or (story-map dragging disabled and
                // ShowSquadPathInStoryMap).
                if (CYEWorldController.Get().StoryMapController == null && CYEWorldController.Get().ShowDragPathInBattle ||
                    !CYEMainConfig.Get().InputSettings.CanDragStoryMap && CYEMainConfig.Get().InputSettings.ShowSquadPathInStoryMap)
                {
                    GameObject dragObject = null;
                    if (CYEPoolManager.Get())
                    {
                        dragObject = CYEPoolManager.Get().Pull(CYEPoolManager.ObjectType.SQUAD_LINE_DRAWER, squad.Player);
                    }
                    if(dragObject!=null)
                        entry.DraggedSquadLineDrawer = dragObject.GetComponent<CYELineDrawer>();
                }

                // The path starts at the squad. The starting count is min(10, total HP): 25.5
                // gives 10, and 4 gives 4.
                entry.Path.Add(squad.transform.position);
                entry.wasSomeDrag = entry.WasDragThroughSquad = entry.wasSomeScreenDrag = false;
                entry.LastDragPos = squad.transform.position;
                entry.DragTimer = 0;
                entry.SquadMoveTimer = 0;

                entry.DraggedSquad.UpdateHPSum();
                entry.PeopleToSend = Mathf.Min(10, entry.DraggedSquad.PeopleHPSumValue + entry.DraggedSquad.InactivePeopleHPSumValue);
                entry.CurrentPersonMovePeriod = CYEMainConfig.Get().InputSettings.PersonMovePeriod;

                // Spawn flag
                if (!entry.LabelFlag)
                {
                    // The flag is placed on the squad. Later steps assume it exists.
                    entry.LabelFlag = entry.SpawnMoveFlag();
                    if (entry.LabelFlag)
                    {
                        entry.LabelFlag.transform.position = entry.DraggedSquad.transform.position;
                    }
                }

                CYESquadSmoothCountController controllerDrawingOnSquad = null;
                if (entry.DraggedSquad.Player == CYE_PLAYER.PLAYER1 && CYEWorldController.Get().SquadSmoothCountControllerForPlayer1)
                {
                    controllerDrawingOnSquad = CYEWorldController.Get().SquadSmoothCountControllerForPlayer1;
                }
                else if (entry.DraggedSquad.Player == CYE_PLAYER.PLAYER2 && CYEWorldController.Get().SquadSmoothCountControllerForPlayer2)
                {
                    controllerDrawingOnSquad = CYEWorldController.Get().SquadSmoothCountControllerForPlayer2;
                }

                // When the player's smooth-count controller is present, the flag is shifted by its
                // offset.
                if (controllerDrawingOnSquad)
                {
                    entry.LabelFlag.transform.position += controllerDrawingOnSquad.FlagPosOffset;
                }

                // Lifts the flag's first child above the map; ResetFlagSortingLayerNames undoes
                // this.
                foreach (SpriteRenderer sprite in entry.LabelFlag.transform.GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                {
                    sprite.sortingLayerName = "Over";
                }

                foreach (MeshRenderer text in entry.LabelFlag.transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
                {
                    text.sortingLayerName = "Over3";
                }

                foreach (Canvas canvas in entry.LabelFlag.transform.GetChild(0).GetComponentsInChildren<Canvas>())
                {
                    canvas.sortingLayerName = "Over3";
                }


                // The flag is parented under the input controller.
                entry.LabelFlag.transform.parent = InputController.transform;
                entry.TextElements = entry.LabelFlag.GetComponentsInChildren<Text>();

                // Hidden until the path has more than one point.
                SetLabelFlagVisible(false, entry);
                ok = true;

                Vector3 screenPosition = Camera.main.WorldToScreenPoint(dragPosition);
                entry.LastDragWorldPosAfterDrag = screenPosition;
                entry.ScreenLastDragPos = screenPosition;

                // Holder for count buttons or the smooth panel of this drag, with the player in
                // its name.
                entry.SquadCountButtonsParentObject = new GameObject("SquadCountButtonsParent" + InputController.OwningPlayer.ToString());
                entry.SquadCountButtonsParentObject.transform.SetParent(UIObject.transform, false);
                // First sibling, so in UGUI it draws behind the other UI children.
                entry.SquadCountButtonsParentObject.transform.SetAsFirstSibling();

                DragEntries.Add(entry);
            }
            else
            {
                Debug.Log("No closestActiveSquad !");
            }
        }

        // Quick resend: a click within 0.5 s of the last order and within 1 unit of its
        // destination sends the previous squad again at full strength along the same path.
        if (!CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend)
        {
            if (Time.realtimeSinceStartup - TimeOfPreviousPath <= 0.5f && PreviousPath.Count > 0 && PreviousMovedSquad)
            {
                Vector3 snapToEveryTile = CYEWorldController.Get().SnapToEveryTile(dragPosition);
                Vector3 clickDist = snapToEveryTile - PreviousPath[PreviousPath.Count - 1];
                if (clickDist.magnitude < 1)
                {
                    PreviousMovedSquad.StartMovement(PreviousPath, PreviousMovedSquad.PeopleHPSumValue + PreviousMovedSquad.InactivePeopleHPSumValue);
                }
            }
        }

        // Marks a drag as in progress, even when no entry was created.
        WasDragEnd = false;

        return ok;
    }

    /// <summary>
    /// Largest count the menu may offer for the path's destination: the squad's total HP rounded
    /// up. Below the cap, each friendly or player-less non-dragon squad there of the same type, or
    /// on a morph building, or with CanMeleeWithHis, limits it to the cap minus its size.
    /// </summary>
    private float RecalculatePeopleToSend(DragEntry entry)
    {
        Vector3 destPos = entry.Path[entry.Path.Count - 1];
        CYETileController destTile = CYEWorldController.Get().GetTileControllerAt(destPos);

        System.Collections.Generic.List<CYESquadController> destSquads = CYEWorldController.Get().GetSquadAt(destPos,false);

        float maxPeopleToSend = entry.DraggedSquad.InactivePeopleHPSumValue + entry.DraggedSquad.PeopleHPSumValue;

        // With a cap of 20 and an own total of 12.3, this gives 13; a same-type friend of 15 at
        // the destination lowers it to 5. A friend already at the cap sets no limit.
        maxPeopleToSend = Mathf.Ceil(maxPeopleToSend);

        // Oversize sends ignore every destination limit.
        if (CYEMainConfig.Get().InputSettings.CanSendOversizePeopleCount)
        {
            return maxPeopleToSend;
        }

        bool isMorphBuildingOnTile = false;

        // A morph building on the destination makes any friendly squad there count toward the
        // limit.
        CYEBuildingController buildingOnTile = destTile.BuildingOnTile;
        if(buildingOnTile && buildingOnTile.GetComponent<CYESquadMorphBuilding>())
        {
            isMorphBuildingOnTile = true;
        }

        if (destSquads != null)
        {
            foreach (CYESquadController aimedSquad in destSquads)
            {
                if (aimedSquad)
                {
                    if (aimedSquad.Player == entry.DraggedSquad.Player || (aimedSquad.Player == CYE_PLAYER.NONE && aimedSquad.GetComponent<CYESquadDragonBoss>() == null))
                    {
                        float aimedSquadPeoplePerSquad = 0;

                        aimedSquadPeoplePerSquad += aimedSquad.InactivePeopleHPSumValue + aimedSquad.PeopleHPSumValue;

                        if (aimedSquad.SquadType == entry.DraggedSquad.SquadType || isMorphBuildingOnTile || aimedSquad.CanMeleeWithHis)
                        {
                            if (aimedSquadPeoplePerSquad < CYEMainConfig.Get().GameplaySettings.PeopleCapPerSquad)
                            {
                                maxPeopleToSend = Mathf.Min(CYEMainConfig.Get().GameplaySettings.PeopleCapPerSquad - aimedSquadPeoplePerSquad, maxPeopleToSend);
                            }
                        }
                    }
                }
            }
        }

        return maxPeopleToSend;
    }

    /// <summary>
    /// Handles a release. It resolves the target tile, gives tile feedback, then opens a smooth
    /// panel, count buttons or an immediate release for the matching entry.
    /// </summary>
    protected virtual void OnDragAttemptEnd(Vector3 dragPosition, int id, int pointerID)
    {
        if (Time.timeScale <= 0.0f || CantDoUpdates > 0)
        {
            return;
        }

        // In battle, releases are ignored while the game panel is hidden.
        if (CYEIngameUI.Get() && !CYEIngameUI.Get().IsGamePanelActive())
        {
            return;
        }
        
        // A press used by a tribute ends here, clearing the flag.
        if (IsClickOnSomething)
        {
            IsClickOnSomething = false;
            return;
        }

        CYETileController tileInDragPos = null;

        // The tile comes from the first matching entry's path end, or from the pointer when there
        // is no path.
        for (int i = 0; i < DragEntries.Count; ++i)
        {
            DragEntry entry = DragEntries[i];
            if (entry.ID == id)
            {
                entry.Position = dragPosition;

                if (entry.Path != null && entry.Path.Count > 0)
                {
                    tileInDragPos = CYEWorldController.Get().GetTileControllerAt(entry.Path[entry.Path.Count - 1]);
                }
                break;
            }
        }

        if (!tileInDragPos)
        {
            tileInDragPos = CYEWorldController.Get().GetTileControllerAt(dragPosition);
        }

        if (tileInDragPos)
        {
            if (tileInDragPos.IsAchievable == false)
            {
                tileInDragPos.NotifyIsClickedWhenUnachievable();
            }

            if(tileInDragPos)
            {
                tileInDragPos.NotifyIsClicked();
            }


            foreach (DragEntry entry in DragEntries)
            {
                if (entry.DraggedSquad && entry.ID == id)
                {
                    // Moving onto an unreachable tile of an own squad of another type flashes both
                    // squads red.
                    if (tileInDragPos != entry.DraggedSquad.SquadTile)
                    {
                        foreach (CYESquadController squad in tileInDragPos.SquadsList)
                        {
                            if (squad && squad.Player == OwnerController.OwningPlayer)
                            {
                                // Red feedback only for squads of another type.
                                if (!tileInDragPos.IsAchievable && squad.SquadType != entry.DraggedSquad.SquadType)
                                {
                                    squad.SpawnMorphEffect(Color.red);
                                    entry.DraggedSquad.SpawnMorphEffect(Color.red);
                                }
                            }
                        }
                    }

                    // Radial mode with a real path and no menu yet builds the menu; otherwise the
                    // full squad is released below.
                    if (CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend && UIObject && entry.SquadCountButtonsParentObject && entry.Path.Count > 1)
                    {
                        if (entry.SquadCountButtonsParentObject.transform.childCount <= 0)
                        {
                            Vector3 destPos = entry.Path[entry.Path.Count - 1];
                            float maxPeopleToSend = RecalculatePeopleToSend(entry);

                            // In battle, with smooth setting on and more than one person
                            // available, a smooth-count panel is built at the destination.
                            if (maxPeopleToSend > 1 && CYEMainConfig.Get().InputSettings.RadialMenuSmoothNumberSetting && !CYEWorldController.Get().StoryMapController)
                            {
                                GameObject gameObj = null;
                                if(entry.DraggedSquad && entry.DraggedSquad.Player == CYE_PLAYER.PLAYER1)
                                {
                                    gameObj = Instantiate(CYEMainConfig.Get().InputSettings.SquadSmoothCountPanelPlayer1Prefab.gameObject, destPos, Quaternion.identity) as GameObject;
                                }
                                else
                                {
                                    gameObj = Instantiate(CYEMainConfig.Get().InputSettings.SquadSmoothCountPanelPlayer2Prefab.gameObject, destPos, Quaternion.identity) as GameObject;
                                }
                                if(gameObj)
                                {
                                    CYESquadSmoothCountController controller = gameObj.GetComponent<CYESquadSmoothCountController>();
                                    gameObj.transform.SetParent(entry.SquadCountButtonsParentObject.transform);

                                    // Cleared before Ini; UpdateDrag calls Ini again with its last
                                    // argument false when rebuilding.
                                    controller.WasIni = false;

                                    controller.Ini(this, entry, destPos, maxPeopleToSend, entry.SquadCountButtonsParentObject.transform, true);
                                }
                            }
                            else if (maxPeopleToSend > 10 || !CYEMainConfig.Get().InputSettings.RadialMenuTapTap)
                            {
                                // Fixed buttons are used for more than 10 people, or in any amount
                                // outside tap-tap mode; tap-tap with 10 or fewer releases at once
                                // below.
                                Vector3 currentButtonPosition = Camera.main.WorldToScreenPoint(dragPosition);

                                float peopleToSendLeft = maxPeopleToSend;
                                // Equals ceil(max / 10), for example 4 for 34; it bounds the loop
                                // below.
                                int tensCount = (int)(Mathf.Ceil(peopleToSendLeft * 0.1f) * 10.0f / 10.0f);

                                System.Collections.Generic.List<float> peopleListSorted = new System.Collections.Generic.List<float>();

                                // List of counts: the full amount, then descending tens, then the
                                // remainder. 34 gives 34, 30, 20, 10, 4. An exact 30 gives 30, 20,
                                // 10, because a first entry equal to its rounded value is not
                                // repeated. Amounts of 10 or less give just the full amount.
                                peopleListSorted.Add(peopleToSendLeft);
                                if (peopleToSendLeft > 10)
                                {
                                    for (int i = 0; peopleToSendLeft > 0 && i <= tensCount; ++i)
                                    {
                                        float peopleToSendLocal = peopleToSendLeft;

                                        if (peopleToSendLocal > 10)
                                        {
                                            peopleToSendLocal = Mathf.Floor(peopleToSendLocal * 0.1f) * 10;
                                        }
                                        if (peopleToSendLeft != maxPeopleToSend || Mathf.Floor(peopleToSendLeft * 0.1f) * 10 != peopleToSendLeft)
                                        {
                                            peopleListSorted.Add(peopleToSendLocal);
                                        }
                                        peopleToSendLeft -= Mathf.Min(10, peopleToSendLocal);
                                    }
                                }

                                // A prefab panel with predefined buttons is filled instead of
                                // creating new buttons.
                                CYESquadSmoothCountController ssc = entry.SquadCountButtonsParentObject.GetComponentInChildren<CYESquadSmoothCountController>();
                                if (ssc && ssc.PredefinedListOfButtons.Count > 0)
                                {
                                    for (int i = 0; i < ssc.PredefinedListOfButtons.Count; ++i)
                                    {
                                        CYESquadCountButtonController squadCountButton = ssc.PredefinedListOfButtons[i];

                                        // Button 0 takes the first count and button i takes count
                                        // i−1, clamped: counts 30, 20, 10 on four buttons read 30,
                                        // 30, 20, 10.
                                        int countIndex = Mathf.Clamp(i, 0, peopleListSorted.Count - 1);
                                        if (i == 0)
                                        {
                                            countIndex = 0;
                                        }
                                        else
                                        {
                                            countIndex = Mathf.Clamp(i - 1, 0, peopleListSorted.Count - 1);
                                        }

                                        Text btnText = squadCountButton.GetComponentInChildren<Text>();
                                        btnText.text = peopleListSorted[countIndex].ToString();

                                        squadCountButton.AttachedSquad = entry.DraggedSquad;
                                        squadCountButton.AttachedDragEntry = entry;
                                        squadCountButton.InputMode = this;
                                        squadCountButton.SquadCountToSent = peopleListSorted[countIndex];

                                        if (!CYEMainConfig.Get().InputSettings.RadialMenuTapTap)
                                        {
                                            UnityEngine.UI.Selectable selectable = squadCountButton.GetComponent<UnityEngine.UI.Selectable>();
                                            if (selectable)
                                            {
                                                // Outside tap-tap mode only the first button accepts
                                                // input at first; UpdateRadialMenu enables it again
                                                // if none does.
                                                selectable.interactable = i == 0;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Button size ends up as 7% of the camera's pixel height,
                                    // about 75.6 at 1080.
                                    float buttonSize = CYEMainConfig.Get().InputSettings.SquadCountButtonPrefab.GetComponent<RectTransform>().sizeDelta.x;

                                    buttonSize = Camera.main.pixelHeight * 0.07f;

                                    for (int i = 0; i < peopleListSorted.Count; ++i)
                                    {
                                        // Button 0 sits on the pointer; the others form a row one
                                        // size plus 2 pixels above it, centred on the pointer.
                                        Vector3 buttonPos = new Vector3(Mathf.Ceil(currentButtonPosition.x), Mathf.Ceil(currentButtonPosition.y), 0);

                                        if (i == 0)
                                        {
                                            buttonPos = new Vector3(currentButtonPosition.x, currentButtonPosition.y, 0);
                                        }
                                        else
                                        {
                                            // x = centre − ((n−1)/2 − i + 0.5) × size. With three
                                            // counts, size 100 and centre 500, buttons 1 and 2
                                            // land at 450 and 550.
                                            buttonPos = new Vector3(Mathf.Ceil(currentButtonPosition.x - ((peopleListSorted.Count - 1) * 0.5f - i + 0.5f) * buttonSize), Mathf.Ceil(currentButtonPosition.y + buttonSize + 2), 0);
                                        }

                                        // Buttons at least one size from the centre drop by size ×
                                        // offset / (3 × (size + 2)). With five counts, button 1 at
                                        // offset 150 and size 100 drops about 49, so the row bends
                                        // down toward its ends.
                                        if (Mathf.Abs(Mathf.Ceil(currentButtonPosition.x) - buttonPos.x) >= buttonSize)
                                        {
                                            buttonPos.y = Mathf.Ceil(buttonPos.y - buttonSize * Mathf.Abs(Mathf.Ceil(currentButtonPosition.x) - buttonPos.x) / (3 * (buttonSize + 2)));
                                        }

                                        GameObject newButton = Instantiate(CYEMainConfig.Get().InputSettings.SquadCountButtonPrefab, buttonPos, Quaternion.identity) as GameObject;
                                        newButton.transform.SetParent(entry.SquadCountButtonsParentObject.transform);

                                        newButton.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, buttonSize);
                                        newButton.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, buttonSize);
                                        Text newButtonTextChild = newButton.GetComponentInChildren<Text>();
                                        newButtonTextChild.text = peopleListSorted[i].ToString();
                                        // Label height is 60% of the button size.
                                        newButtonTextChild.fontSize = (int)(0.6f * buttonSize);

                                        CYESquadCountButtonController squadCountButton = newButton.GetComponent<CYESquadCountButtonController>();

                                        squadCountButton.AttachedSquad = entry.DraggedSquad;
                                        squadCountButton.AttachedDragEntry = entry;
                                        squadCountButton.InputMode = this;
                                        squadCountButton.SquadCountToSent = peopleListSorted[i];

                                        if (!CYEMainConfig.Get().InputSettings.RadialMenuTapTap)
                                        {
                                            UnityEngine.UI.Selectable selectable = squadCountButton.GetComponent<UnityEngine.UI.Selectable>();
                                            if (selectable)
                                            {
                                                selectable.interactable = i == 0;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Tap-tap mode with 10 or fewer people sends them all without a
                                // menu.
                                ReleaseSquadMove(maxPeopleToSend,entry);
                            }
                        }
                    }
                    else
                    {
                        // Without the radial menu the squad's whole total is sent.
                        entry.PeopleToSend = entry.DraggedSquad.InactivePeopleHPSumValue + entry.DraggedSquad.PeopleHPSumValue;

                        ReleaseSquadMove(entry.PeopleToSend,entry);
                    }

                    break;
                }
            }
        }

        // Set on every release that got past the early exits, whether or not an entry matched.
        WasDragEnd = true;


        if (OwnerController.GlobalEventSystem && OwnerController.GlobalEventSystem.IsPointerOverGameObject(pointerID))
        {
            // dont release squad when clicked on UI button
        }
        else
        {
            // The unreachable-tile check is armed only for releases off UI and outside a story-map
            // camera drag.
            if (IsDuringStoryMapDragging == false)
            {
                CheckIsSquadPathCorrect = true;
            }
        }

        // Any camera drag that was following the pointer ends with the release.
        IsDuringStoryMapDragging = false;
    }

    /// <summary>
    /// Per-move handling for a pointer. It may create the automatic-path entry, refreshes the
    /// smooth panel, ramps the count, tracks drag thresholds, marks unreachable tiles, then extends
    /// the path by pathfinding (automatic mode) or tile by tile.
    /// </summary>
    protected virtual void UpdateDrag(Vector3 dragPosition, int id, int pointerID, bool isPointerDown)
    {
        if (!CYEWorldController.Get())
        {
            return;
        }

        if (Time.timeScale <= 0.0f || CantDoUpdates > 0)
        {
            return;
        }

        // A dead or empty selected squad freezes all drag updates.
        if (CurrentMovedSquad && (CurrentMovedSquad.IsKilled || CurrentMovedSquad.People.Count + CurrentMovedSquad.InactivePeople.Count <= 0))
        {
            return;
        }

        if (IsClickOnSomething)
        {
            return;
        }

        // Evaluated early because a refused pointer still updates positions and the smooth panel
        // below.
        bool canInput = CheckCanInput(Camera.main.WorldToScreenPoint(dragPosition), id, pointerID, 0);

        
        if (canInput)
        {
            if (!CYEWorldController.Get().StoryMapController || !IsStoryMapDragging)
            {
                // Automatic mode with a selection and no drags: the first move creates the drag
                // entry for the selected squad, built as in OnDragAttemptStart.
                if (CYEMainConfig.Get().InputSettings.AutomaticPath && CurrentMovedSquad != null && DragEntries.Count <= 0 && InputController.OwningPlayer == CurrentMovedSquad.Player)
                {
                    DragEntry entry = new DragEntry();
                    entry.MyInputModeGame = this;
                    entry.ID = id;
                    entry.PointerID = pointerID;
                    entry.DraggedSquad = CurrentMovedSquad;

                    if (CYEWorldController.Get().StoryMapController == null && CYEWorldController.Get().ShowDragPathInBattle ||
                        !CYEMainConfig.Get().InputSettings.CanDragStoryMap && CYEMainConfig.Get().InputSettings.ShowSquadPathInStoryMap)
                    {
                        GameObject dragObject = null;
                        if (CYEPoolManager.Get())
                        {
                            dragObject = CYEPoolManager.Get().Pull(CYEPoolManager.ObjectType.SQUAD_LINE_DRAWER, CurrentMovedSquad.Player);
                        }
                        if(dragObject!=null)
                            entry.DraggedSquadLineDrawer = dragObject.GetComponent<CYELineDrawer>();
                    }

                    entry.Path.Add(CurrentMovedSquad.transform.position);
                    entry.wasSomeDrag = entry.WasDragThroughSquad = entry.wasSomeScreenDrag = false;
                    entry.LastDragPos = CurrentMovedSquad.transform.position;
                    entry.DragTimer = 0;
                    entry.SquadMoveTimer = 0;

                    entry.DraggedSquad.UpdateHPSum();
                    entry.PeopleToSend = Mathf.Min(10, entry.DraggedSquad.PeopleHPSumValue + entry.DraggedSquad.InactivePeopleHPSumValue);
                    entry.CurrentPersonMovePeriod = CYEMainConfig.Get().InputSettings.PersonMovePeriod;

                    // Spawn flag
                    if (!entry.LabelFlag)
                    {
                        entry.LabelFlag = entry.SpawnMoveFlag();
                        if (entry.LabelFlag)
                        {
                            entry.LabelFlag.transform.position = entry.DraggedSquad.transform.position;
                        }
                    }

                    CYESquadSmoothCountController controllerDrawingOnSquad = null;
                    if (entry.DraggedSquad.Player == CYE_PLAYER.PLAYER1 && CYEWorldController.Get().SquadSmoothCountControllerForPlayer1)
                    {
                        controllerDrawingOnSquad = CYEWorldController.Get().SquadSmoothCountControllerForPlayer1;
                    }
                    else if (entry.DraggedSquad.Player == CYE_PLAYER.PLAYER2 && CYEWorldController.Get().SquadSmoothCountControllerForPlayer2)
                    {
                        controllerDrawingOnSquad = CYEWorldController.Get().SquadSmoothCountControllerForPlayer2;
                    }

                    if (controllerDrawingOnSquad)
                    {
                        entry.LabelFlag.transform.position += controllerDrawingOnSquad.FlagPosOffset;
                    }

                    foreach (SpriteRenderer sprite in entry.LabelFlag.transform.GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                    {
                        sprite.sortingLayerName = "Over";
                    }

                    foreach (MeshRenderer text in entry.LabelFlag.transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
                    {
                        text.sortingLayerName = "Over3";
                    }

                    foreach (Canvas canvas in entry.LabelFlag.transform.GetChild(0).GetComponentsInChildren<Canvas>())
                    {
                        canvas.sortingLayerName = "Over3";
                    }


                    entry.LabelFlag.transform.parent = InputController.transform;
                    entry.TextElements = entry.LabelFlag.GetComponentsInChildren<Text>();

                    SetLabelFlagVisible(false, entry);

                    Vector3 screenPosition = Camera.main.WorldToScreenPoint(dragPosition);
                    entry.LastDragWorldPosAfterDrag = screenPosition;
                    entry.ScreenLastDragPos = screenPosition;

                    entry.SquadCountButtonsParentObject = new GameObject("SquadCountButtonsParent" + InputController.OwningPlayer.ToString());
                    entry.SquadCountButtonsParentObject.transform.SetParent(UIObject.transform, false);
                    entry.SquadCountButtonsParentObject.transform.SetAsFirstSibling();

                    DragEntries.Add(entry);

                    // WasDragEnd stays true for this entry, so UpdateDrag does not mark
                    // WasDragThroughSquad for it.
                    WasDragEnd = true;

                    StartPosition = dragPosition;
                }
            }
        }

        // Shared with StartDragStoryMap, so every move updates the drag distance.
        CurrentPosition = dragPosition;

        for (int j = 0; j < DragEntries.Count; ++j)
        {
            if (DragEntries[j].ID == id)
            {
                DragEntry entry = DragEntries[j];
                entry.Position = dragPosition;
                // Copied once, from the shared start of the latest press.
                if (entry.StartPosition.z == -666.0f)
                {
                    entry.StartPosition = StartPosition;
                }

                if (entry.DraggedSquad)
                {
                    // Publishes the dragged squad per player, indexed by the player's enum value.
                    CYEWorldController.Get().CurrentControlledSquadForPlayer[(int)entry.DraggedSquad.Player] = entry.DraggedSquad;
                }

                // With a smooth panel as first child, the panel is rebuilt whenever the
                // destination's allowed count differs from what it was made with.
                if (CYEMainConfig.Get().InputSettings.RadialMenuSmoothNumberSetting && entry.Path.Count > 0 && entry.SquadCountButtonsParentObject && entry.SquadCountButtonsParentObject.transform.childCount > 0 && entry.SquadCountButtonsParentObject.transform.GetChild(0).GetComponent<CYESquadSmoothCountController>())
                {
                    Vector3 destPos = entry.Path[entry.Path.Count - 1];

                    float maxPeopleToSend = RecalculatePeopleToSend(entry);


                    CYESquadSmoothCountController ssc = entry.SquadCountButtonsParentObject.transform.GetChild(0).GetComponent<CYESquadSmoothCountController>();
                    
                    if (ssc && maxPeopleToSend != ssc.OriginalPeopleToSend)
                    {
                        // The result of CreateNewListOfCounts is not used further here.
                        System.Collections.Generic.List<float> newListOfCounts = CYESquadSmoothCountController.CreateNewListOfCounts(maxPeopleToSend);
                        
                        // A held button is moved under the panel so that it survives the sibling
                        // cleanup; otherwise the last hovered button index is remembered.
                        CYESquadCountButtonController recalculateCurrentPressed = ssc.CurrentPressedButton;
                        int recalculateCurrentHover = -1;
                        if (recalculateCurrentPressed != null)
                        {
                            recalculateCurrentPressed.transform.SetParent(ssc.transform, true);
                        }
                        else
                        {
                            for (int li = ssc.listOfButtons.Count - 1; li >= 0; --li)
                            {
                                if (ssc.listOfButtons[li].isHover == true)
                                {
                                    recalculateCurrentHover = li;
                                    break;
                                }
                            }
                        }

                        // Snapshot of the panel's interaction state, since Ini rebuilds the panel.
                        float recalculateSmoothPeopleToSend = ssc.SmoothPeopleToSend;
                        float recalculateTimeFromLastSmooth = ssc.TimeFromLastSmooth;
                        Vector3 recalculateLastDragPostitionBeforeSmooth = ssc.LastDragPostitionBeforeSmooth;
                        int recalculateSmoothControllTouchFingerID = ssc.SmoothControllTouchFingerID;
                        bool recalculateIsPanelHover = ssc.IsPanelHover;

                        // Predefined buttons are parked, inactive, under the panel instead of
                        // being destroyed.
                        if (ssc.PredefinedListOfButtons.Count > 0)
                        {
                            foreach (CYESquadCountButtonController cs in ssc.PredefinedListOfButtons)
                            {
                                if(cs)
                                {
                                    cs.transform.SetParent(ssc.transform, true);
                                    cs.gameObject.SetActive(false);
                                }
                            }
                        }
                        
                        // Every other child of the holder is destroyed, leaving only the panel.
                        foreach (Transform child in entry.SquadCountButtonsParentObject.transform)
                        {
                            if (child.gameObject == ssc.gameObject)
                            {
                                continue;
                            }

                            GameObject.Destroy(child.gameObject);
                        }
                        
                        // The panel is kept when more than one person is allowed in battle;
                        // otherwise it is destroyed below.
                        if (maxPeopleToSend > 1 && CYEMainConfig.Get().InputSettings.RadialMenuSmoothNumberSetting && !CYEWorldController.Get().StoryMapController)
                        {
                            CYESquadSmoothCountController controller = ssc;

                            // The saved values are written both before and after Ini, so whatever
                            // Ini resets is restored.
                            controller.SmoothPeopleToSend = recalculateSmoothPeopleToSend;
                            controller.TimeFromLastSmooth = recalculateTimeFromLastSmooth;
                            controller.LastDragPostitionBeforeSmooth = recalculateLastDragPostitionBeforeSmooth;
                            controller.SmoothControllTouchFingerID = recalculateSmoothControllTouchFingerID;
                            ssc.IsPanelHover = recalculateIsPanelHover;

                            controller.Ini(this, entry, destPos, maxPeopleToSend, entry.SquadCountButtonsParentObject.transform, false);


                            controller.SmoothPeopleToSend = recalculateSmoothPeopleToSend;
                            controller.TimeFromLastSmooth = recalculateTimeFromLastSmooth;
                            controller.LastDragPostitionBeforeSmooth = recalculateLastDragPostitionBeforeSmooth;
                            controller.SmoothControllTouchFingerID = recalculateSmoothControllTouchFingerID;

                            ssc.IsPanelHover = recalculateIsPanelHover;

                            // The remembered hover survives only if that index still exists.
                            if (recalculateCurrentHover >= 0 && recalculateCurrentHover < ssc.listOfButtons.Count)
                            {
                                ssc.listOfButtons[recalculateCurrentHover].isHover = true;
                            }
                            // A held fixed button is put back into the rebuilt layout at the slot
                            // it occupied.
                            if (recalculateCurrentPressed && ssc.PredefinedListOfButtons.Count <= 0)
                            {
                                controller.CurrentPressedButton = recalculateCurrentPressed;

                                int newIndex = 1;
                                // Slot 0 when it sat exactly on the first button, otherwise the
                                // nearest of the other buttons.
                                if (recalculateCurrentPressed.transform.position == controller.listOfButtons[0].transform.position)
                                {
                                    newIndex = 0;
                                }
                                else
                                {
                                    float minDist = 99999;
                                    for (int li = 1; li < controller.listOfButtons.Count; ++li)
                                    {
                                        Vector3 dist = controller.listOfButtons[li].transform.position - recalculateCurrentPressed.transform.position;

                                        float distVal = dist.magnitude;

                                        if (distVal < minDist)
                                        {
                                            minDist = distVal;
                                            newIndex = li;
                                        }
                                    }
                                }

                                // A button in slot 0, or one that carried the smooth value, now
                                // carries the new maximum, rounded up on its label when the debug
                                // setting asks.
                                if (newIndex == 0 || recalculateCurrentPressed.SquadCountToSent == recalculateSmoothPeopleToSend)
                                {
                                    recalculateCurrentPressed.SquadCountToSent = maxPeopleToSend;
                                    if(CYEMainConfig.Get().DebugSettings.CeilingDisplayedSquadCount)
                                    {
                                        recalculateCurrentPressed.GetComponentInChildren<Text>().text = Mathf.Ceil(maxPeopleToSend).ToString();
                                    }
                                    else
                                    {
                                        recalculateCurrentPressed.GetComponentInChildren<Text>().text = maxPeopleToSend.ToString();
                                    }

                                }

                                // The held button takes the slot's place and the rebuilt button
                                // there is removed, or parked when buttons are predefined.
                                recalculateCurrentPressed.transform.position = controller.listOfButtons[newIndex].transform.position;

                                if (ssc.PredefinedListOfButtons.Count > 0)
                                {
                                    controller.listOfButtons[newIndex].transform.SetParent(ssc.transform, true);
                                    controller.listOfButtons[newIndex].gameObject.SetActive(false);
                                }
                                else
                                {
                                    GameObject.Destroy(controller.listOfButtons[newIndex].gameObject);
                                }

                                // The held button goes back into the list at the same index, with
                                // sibling index + 1 because the panel itself is the holder's first
                                // child.
                                controller.listOfButtons.RemoveAt(newIndex);
                                recalculateCurrentPressed.transform.parent = entry.SquadCountButtonsParentObject.transform;
                                recalculateCurrentPressed.transform.SetSiblingIndex(newIndex + 1);
                                controller.listOfButtons.Insert(newIndex, recalculateCurrentPressed);
                            }

                            // The needle is re-aimed at once so the rebuilt panel reflects the
                            // pointer.
                            controller.UpdateNeedleRotation(Camera.main.WorldToScreenPoint(dragPosition), entry.ID);
                        }
                        else
                        {
                            // Without a panel, any held button is destroyed with it.
                            if (recalculateCurrentPressed)
                            {
                                GameObject.Destroy(recalculateCurrentPressed);
                            }
                            GameObject.Destroy(ssc.gameObject);
                        }
                    }
                }
                break;
            }
        }

        // Refused input keeps the bookkeeping above but changes no path.
        if (canInput == false)
        {
            return;
        }

        foreach (DragEntry entry2 in DragEntries)
        {
            if (entry2.DraggedSquad && entry2.ID == id)
            {
                // In radial mode, once buttons or a panel are shown, or the holder is missing,
                // path editing stops and the method returns.
                if (CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend)
                {
                    if (!entry2.SquadCountButtonsParentObject || entry2.SquadCountButtonsParentObject.transform.childCount > 0)
                        return;
                }

                // Count ramp: it grows only while the pointer is held still, since larger moves
                // reset DragTimer below.
                entry2.DragTimer += Time.deltaTime;
                // Radial mode always offers the full total; the ramp below only affects non-radial
                // mode.
                entry2.PeopleToSend = Mathf.Min(entry2.PeopleToSend, entry2.DraggedSquad.PeopleHPSumValue + entry2.DraggedSquad.InactivePeopleHPSumValue);
                if (CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend)
                {
                    entry2.PeopleToSend = entry2.DraggedSquad.PeopleHPSumValue + entry2.DraggedSquad.InactivePeopleHPSumValue;
                }

                if (entry2.DragTimer > CYEMainConfig.Get().InputSettings.StartMoveDelay)
                {
                    // Adds one person per elapsed period. With a 0.2 s period and a 0.5 s frame it
                    // adds two and keeps 0.1 s, capped at the total.
                    for (entry2.SquadMoveTimer += Time.deltaTime; entry2.SquadMoveTimer >= entry2.CurrentPersonMovePeriod; entry2.SquadMoveTimer -= entry2.CurrentPersonMovePeriod)
                    {
                        if (!CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend)
                        {
                            entry2.PeopleToSend = Mathf.Min(entry2.PeopleToSend + 1, entry2.DraggedSquad.PeopleHPSumValue + entry2.DraggedSquad.InactivePeopleHPSumValue);
                        }
                    }

                    // The period lengthens over time but never drops under MinPersonMovePeriod.
                    entry2.CurrentPersonMovePeriod = entry2.CurrentPersonMovePeriod + Time.deltaTime * CYEMainConfig.Get().InputSettings.PersonMoveAcceleration;
                    entry2.CurrentPersonMovePeriod = Mathf.Max(entry2.CurrentPersonMovePeriod, CYEMainConfig.Get().InputSettings.MinPersonMovePeriod);
                }

                // The pointer is limited to one unit from the last step once it is √2 or more
                // away. From (0,0) to (3,0) the step lands on (1,0).
                Vector3 prevCursor = InputController.transform.position;
                Vector3 nextCursorRaw = dragPosition - entry2.LastDragPos;
                Vector3 nextCursor = dragPosition;
                nextCursorRaw.z = 0;

                if (entry2.Path.Count >= 1)
                {
                    prevCursor = entry2.LastDragPos;
                    // Compared as a squared distance, so 2 is a distance of √2.
                    if (nextCursorRaw.sqrMagnitude >= 2)
                    {
                        nextCursor = entry2.LastDragPos + nextCursorRaw.normalized;
                    }
                }

                // The step is snapped to an allowed direction from the previous point, then to a
                // tile.
                nextCursor = CYEWorldController.Get().SnapToPossibleDir(prevCursor, nextCursor);
                Vector3 lastDragPos = CYEWorldController.Get().SnapToEveryTile(nextCursor);

                
                // The screen threshold is 8 pixels per 1/30 s at 1024 width. At 60 fps and 2048
                // width that is 8 × 0.5 × 2 = 8 pixels.
                Vector3 screenPositionWoZ = Camera.main.WorldToScreenPoint(dragPosition);
                screenPositionWoZ.z = entry2.ScreenLastDragPos.z;
                bool isInputMovedEnoughFromLastTimeInScreenSpace = (entry2.ScreenLastDragPos - screenPositionWoZ).magnitude > (8.0f * (Time.unscaledDeltaTime / (1.0f/30.0f)) * (Screen.width / 1024.0f));
                // Without the left mouse button held (touch, or no button) the threshold doubles.
                if (!Input.GetMouseButton(0))
                {
                    isInputMovedEnoughFromLastTimeInScreenSpace = (entry2.ScreenLastDragPos - screenPositionWoZ).magnitude > (16.0f * (Time.unscaledDeltaTime / (1.0f / 30.0f)) * (Screen.width / 1024.0f));
                }


                // Leaving the start tile, or leaving the squad's collider for the first time,
                // marks a real drag.
                Collider2D squadCollider = entry2.DraggedSquad.GetComponentInChildren<Collider2D>();
                if (CYEWorldController.Get().SnapToEveryTile(Camera.main.ScreenToWorldPoint(entry2.ScreenLastDragPos)) != CYEWorldController.Get().SnapToEveryTile(dragPosition) 
                    || (entry2.wasSomeDrag == false && squadCollider && squadCollider.OverlapPoint(dragPosition) == false))
                {
                    // Without a selection and with battle dragging disabled, the first such move
                    // cancels the drag with zero people and stops.
                    if (CurrentMovedSquad == null && CYEWorldController.Get().CanDragSquadInBattle == false && entry2.wasSomeDrag == false)
                    {
                        ReleaseSquadMove(0,entry2);
                        return;
                    }
                    else
                    {
                        entry2.wasSomeDrag = true;
                    }
                }

                // Screen drag means the world point under the last recorded screen position
                // differs from the current pointer.
                entry2.wasSomeScreenDrag = false;
                Vector3 dragPosCheck = Camera.main.ScreenToWorldPoint(entry2.ScreenLastDragPos);
                dragPosCheck.z = dragPosition.z;
                if (dragPosCheck != dragPosition)
                {
                    entry2.wasSomeScreenDrag = true;
                }

                // The short-path case also resets timers, so a fresh press starts its delay from
                // zero.
                if (isInputMovedEnoughFromLastTimeInScreenSpace || entry2.Path.Count <= 1)
                {
                    entry2.DragTimer = 0;
                    entry2.SquadMoveTimer = 0;

                    // In automatic mode, moving over the squad's own tile and collider before
                    // release marks that the pointer came back through it.
                    if (CYEMainConfig.Get().InputSettings.AutomaticPath && CYEWorldController.Get().CanDragSquadInBattle && CurrentMovedSquad != null && CurrentMovedSquad.Player == InputController.OwningPlayer && isInputMovedEnoughFromLastTimeInScreenSpace && lastDragPos == entry2.DraggedSquad.transform.position)
                    {
                        if (!WasDragEnd)
                        {
                            Collider2D collider2 = entry2.DraggedSquad.GetComponentInChildren<Collider2D>();
                            if (collider2 && collider2.OverlapPoint(dragPosition))
                            {
                                entry2.WasDragThroughSquad = true;
                            }
                        }
                    }

                    entry2.ScreenLastDragPos = screenPositionWoZ;
                }

                // Dragging back through the selected squad drops the selection.
                if (entry2.WasDragThroughSquad && CurrentMovedSquad == entry2.DraggedSquad && CYEWorldController.Get().CanDragSquadInBattle)
                {
                    CurrentMovedSquad = null;
                }



                // Grid indices of the squad and of the snapped cursor, used by the pathfinding
                // below.
                Vector2 lastVertex = CYEWorldController.Get().CalculateIndexOfPositon(entry2.DraggedSquad.transform.position);

                Vector3 currentCursorPosition = CYEWorldController.Get().SnapToEveryTile(dragPosition);

                Vector2 currCursorIndex = CYEWorldController.Get().CalculateIndexOfPositon(currentCursorPosition);

                // In battle, every unreachable enterable tile is darkened and flagged while
                // dragging.
                if (!CYEWorldController.Get().StoryMapController)
                {
                    CYEWalkingVertex start = CYEWorldController.Get().WalkingGraph.GetVertexAt(lastVertex);
                    CYEWalkingVertex end = CYEWorldController.Get().WalkingGraph.GetVertexAt(lastVertex);

                    float[] dist = null;
                    int[] prev = null;

                    CostEvaluatorForInput.Squad = entry2.DraggedSquad;
                    // Runs from the squad's vertex to itself with this squad's evaluator; only
                    // prev is read afterwards, -1 meaning no predecessor.
                    CYEWorldController.Get().WalkingGraph.FindPathInternal(start, end, entry2.DraggedSquad.Player, out dist, out prev, 1, CostEvaluatorForInput, 0.0f);

                    Vector2 graphSize = CYEWorldController.Get().WalkingGraph.GetSize();
                    // Reached vertices are reachable. The squad's own tile and unreached empty
                    // tiles without buildings keep their starting value.
                    for (int al = 0; al < prev.Length; ++al)
                    {
                        CYEWalkingVertex vertex = CYEWorldController.Get().WalkingGraph.GetVertexByIndex(al);
                        bool correctMove = (prev[al] != -1);
                        // An unreached occupied or built tile counts as reachable when any of its
                        // eight in-bounds neighbours was reached.
                        if (prev[al] == -1 && vertex.Tile != entry2.DraggedSquad.SquadTile)
                        {
                            if (vertex.Tile.SquadsList.Count > 0 || vertex.Tile.BuildingOnTile)
                            {
                                correctMove = false;

                                // Setting k and m to 2 ends both loops after the break.
                                for (int k = -1; k < 2; ++k)
                                {
                                    for (int m = -1; m < 2; ++m)
                                    {
                                        if (k == 0 && m == 0)
                                        {
                                            continue;
                                        }
                                        Vector2 neighbourCoord = new Vector2(vertex.Index2D.x + k, vertex.Index2D.y + m);
                                        if (neighbourCoord.x < 0 || neighbourCoord.x >= graphSize.x)
                                        {
                                            continue;
                                        }
                                        if (neighbourCoord.y < 0 || neighbourCoord.y >= graphSize.y)
                                        {
                                            continue;
                                        }

                                        CYEWalkingVertex vert = CYEWorldController.Get().WalkingGraph.GetVertexAt(neighbourCoord);

                                        if (prev[vert.Index] != -1)
                                        {
                                            correctMove = true;
                                            k = 2;
                                            m = 2;
                                            break;
                                        }
                                    }
                                }

                                // Any squad there that the dragged squad cannot stand with makes
                                // it unreachable.
                                foreach(CYESquadController squadController in vertex.Tile.SquadsList)
                                {
                                    if(entry2.DraggedSquad.CanStandWithOtherSquad(squadController) == false)
                                    {
                                        correctMove = false;
                                        break;
                                    }
                                }

                                // Two or more squads already holding the per-tile cap make the
                                // tile unreachable, unless an enemy or dragon is there or oversize
                                // sends are allowed.
                                if (correctMove && vertex.Tile.SquadsList.Count >= 2)
                                {
                                    float sumAllPeople = 0;
                                    bool dragonOnTile = false;
                                    foreach (CYESquadController squad in vertex.Tile.SquadsList)
                                    {
                                        if (entry2.DraggedSquad.CanStandWithOtherSquad(squad))
                                        {
                                            sumAllPeople += squad.InactivePeopleHPSumValue + squad.PeopleHPSumValue;
                                        }
                                        if (squad.Player != entry2.DraggedSquad.Player && squad.Player != CYE_PLAYER.NONE || squad.Player == CYE_PLAYER.NONE && squad.ThisIsDragon)
                                        {
                                            dragonOnTile = true;
                                        }
                                    }
                                    if (!dragonOnTile && sumAllPeople >= CYEMainConfig.Get().GameplaySettings.PeopleCapPerSquad && !CYEMainConfig.Get().InputSettings.CanSendOversizePeopleCount)
                                    {
                                        correctMove = false;
                                    }
                                }
                            }
                        }

                        // Only enterable tiles get the darkening and notice.
                        if (!correctMove)
                        {
                            if (vertex.Tile.Enterable)
                            {
                                vertex.Tile.DestTileBlackout = CYETileSubsidenceController.Get().UnachievableTileDarkening;
                                vertex.Tile.NotifyIsUnachievable();
                            }
                        }
                    }
                }

                // A selected squad that has not been dragged yet keeps its flag hidden and builds
                // no path.
                if (CurrentMovedSquad && !entry2.wasSomeDrag)
                {
                    SetLabelFlagVisible(false, entry2);
                    return;
                }

                // Automatic mode: the path is rebuilt from scratch by pathfinding each time the
                // cursor changes tile, or every half second.
                if (CYEMainConfig.Get().InputSettings.AutomaticPath && CurrentMovedSquad && CurrentMovedSquad.Player == InputController.OwningPlayer)
                {
                    bool createPath = true;

                    // No path is started while the cursor is on the squad's tile or on a
                    // non-enterable tile.
                    if (entry2.Path.Count <= 1)
                    {
                        if (lastVertex == currCursorIndex || !CYEWorldController.Get().GetTileAtIndex((int)currCursorIndex.x, (int)currCursorIndex.y).Enterable)
                        {
                            createPath = false;
                        }
                    }

                    if (createPath)
                    {
                        // True near each half-second mark of DragTimer. At DragTimer 0.49 and
                        // deltaTime 0.016, |1 − 0.98| = 0.02 ≤ 0.032, so an unmoved cursor still
                        // re-paths.
                        float modulo = Mathf.Abs(Mathf.Ceil(entry2.DragTimer * 2.0f) - entry2.DragTimer * 2.0f);
                        bool borderMove = modulo <= Time.deltaTime * 1.01f * 2.0f;

                        if (currentCursorPosition == entry2.LastDragPos && borderMove == false)
                        {
                            createPath = false;
                        }
                    }

                    // On the story map, no new path while the cursor stays on the current path end
                    // and a flag exists.
                    if (createPath && CYEWorldController.Get().StoryMapController && entry2.Path.Count > 0 && entry2.LabelFlag && CYEWorldController.Get().SnapToEveryTile(entry2.Path[entry2.Path.Count - 1]) == CYEWorldController.Get().SnapToEveryTile(currentCursorPosition))
                    {
                        createPath = false;
                    }

                    if (createPath)
                    {
                        // The old length is kept so the flag is only toggled when the path crosses
                        // two points.
                        int prePathCount = entry2.Path.Count;

                        entry2.Path.Clear();
                        entry2.Path.Add(entry2.DraggedSquad.transform.position);

                        entry2.LastDragPos = currentCursorPosition;
                        if (entry2.wasSomeScreenDrag)
                        {
                            entry2.LastDragWorldPosAfterDrag = dragPosition;
                        }

                        // The story map and battles use different cost evaluators for the same
                        // graph.
                        System.Collections.Generic.List<CYEPathVertex> vertexesPath = null;
                        if (CYEWorldController.Get().StoryMapController)
                        {
                            CostEvaluatorForStoryMap.Squad = entry2.DraggedSquad;
                            vertexesPath = CYEWorldController.Get().WalkingGraph.FindPath(lastVertex, currCursorIndex, entry2.DraggedSquad.Player, 1, CostEvaluatorForStoryMap, 0.0f);
                        }
                        else
                        {
                            CostEvaluatorForInput.Squad = entry2.DraggedSquad;
                            vertexesPath = CYEWorldController.Get().WalkingGraph.FindPath(lastVertex, currCursorIndex, entry2.DraggedSquad.Player, 1, CostEvaluatorForInput, 0.0f);
                        }

                        if (vertexesPath != null)
                        {
                            // Each vertex's z is set to the squad's z so that Contains and the
                            // line drawer compare on one plane.
                            for (int p = 0; p < vertexesPath.Count; ++p)
                            {
                                CYEPathVertex vertex = vertexesPath[p];
                                vertex.Vertex.Position.z = entry2.DraggedSquad.transform.position.z;
                                // Vertices already in the path are skipped.
                                if (!entry2.Path.Contains(vertex.Vertex.Position))
                                {
                                    bool wasValidMove = true;
                                    if (vertex.Vertex.Tile.SquadsList != null && vertex.Vertex.Tile.SquadsList.Count > 0)
                                    {
                                        // A stationary squad the dragged squad cannot stand with
                                        // ends the path before its tile.
                                        foreach (CYESquadController squad in vertex.Vertex.Tile.SquadsList)
                                        {
                                            if (!squad.IsDuringMovement && !entry2.DraggedSquad.CanStandWithOtherSquad(squad))
                                            {
                                                wasValidMove = false;
                                                break;
                                            }
                                        }
                                    }

                                    // The story map's CanEnterTile is asked from the previous path
                                    // tile to this one.
                                    if (CYEWorldController.Get().StoryMapController)
                                    {
                                        CYETileController controller = entry2.DraggedSquad.SquadTile;
                                        if (entry2.Path.Count > 0)
                                        {
                                            controller = CYEWorldController.Get().GetTileControllerAt(entry2.Path[entry2.Path.Count - 1]);
                                        }

                                        if (CYEWorldController.Get().StoryMapController.CanEnterTile(controller, vertex.Vertex.Tile, entry2.DraggedSquad) == false)
                                        {
                                            wasValidMove = false;
                                        }
                                    }

                                    if (wasValidMove)
                                    {
                                        entry2.Path.Add(vertex.Vertex.Position);
                                    }
                                    else
                                    {
                                        break;
                                    }

                                    // The path also stops after a tile with squads, or at an
                                    // active story battle that unlocks an area and is not owned by
                                    // this player.
                                    if ((vertex.Vertex.Tile.SquadsList != null && vertex.Vertex.Tile.SquadsList.Count > 0) || (vertex.Vertex.Tile.StoryBattleOnTile && vertex.Vertex.Tile.StoryBattleOnTile.isActiveAndEnabled && vertex.Vertex.Tile.StoryBattleOnTile.StoryAreaToUnlock && vertex.Vertex.Tile.Player != entry2.DraggedSquad.Player))
                                    {
                                        bool shouldPathBreak = true;
                                        if (!vertex.Vertex.Tile.StoryBattleOnTile || !vertex.Vertex.Tile.StoryBattleOnTile.isActiveAndEnabled)
                                        {
                                            if (vertex.Vertex.Tile.SquadsList != null)
                                            {
                                                shouldPathBreak = false;
                                                foreach (CYESquadController squad in vertex.Vertex.Tile.SquadsList)
                                                {
                                                    if (squad.People.Count > 0)
                                                    {
                                                        // Squads with no people never stop the path. A
                                                        // player-less squad moving along a path outside
                                                        // combat, or one of the same player and type outside
                                                        // combat, lets it continue.
                                                        if (squad.Player != CYE_PLAYER.NONE || !squad.IsDuringMovement || squad.MovementPath.Count <= 0 || squad.IsDuringCombat)
                                                        {
                                                            if (squad.IsDuringCombat || squad.Player != entry2.DraggedSquad.Player || squad.SquadType != entry2.DraggedSquad.SquadType)
                                                            {
                                                                shouldPathBreak = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (shouldPathBreak)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // The line drawer gets the whole rebuilt path with every vertex marked
                        // correct.
                        if (entry2.DraggedSquadLineDrawer)
                        {
                            System.Collections.ArrayList toSend = new System.Collections.ArrayList();
                            for (int d = 0; d < entry2.Path.Count; ++d)
                            {
                                CYELineDrawer.PathVertex pv = new CYELineDrawer.PathVertex();
                                pv.Position = entry2.Path[d];
                                pv.Correct = true;
                                toSend.Add(pv);
                            }
                            entry2.DraggedSquadLineDrawer.SetPath(toSend);
                        }

                        // The flag shows only while the path has more than one point.
                        if ((prePathCount > 1) != (entry2.Path.Count > 1))
                        {
                            SetLabelFlagVisible((entry2.Path.Count > 1), entry2);
                        }

                        // With battle dragging, a real path made while the pointer is down clears
                        // the selection.
                        if (entry2.Path.Count > 1 && entry2.wasSomeDrag == true && isPointerDown && CYEWorldController.Get().CanDragSquadInBattle == true)
                        {
                            CurrentMovedSquad = null;
                        }
                    }
                    else
                    {
                        // Nothing was rebuilt, but the flag still follows the current path length.
                        SetLabelFlagVisible((entry2.Path.Count > 1), entry2);
                    }

                    // Returns from the whole method, so UpdateFlag below is skipped for this call.
                    if (!createPath)
                    {
                        return;
                    }
                }
                else if (entry2.wasSomeDrag && entry2.LastDragPos != lastDragPos)
                {
                    // Manual mode: a step is taken only once the stepped cursor lies within 0.45
                    // of its tile's snapped position.
                    Vector3 dirVector = (lastDragPos - nextCursor);
                    if (dirVector.magnitude < 0.45f)
                    {
                        Vector3 prevDragPos = entry2.LastDragPos;

                        entry2.LastDragPos = lastDragPos;

                        // A step to a new tile resets the count (min(10, total) without the radial
                        // menu, at least 1 with it) and the ramp period.
                        if (!CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend)
                        {
                            entry2.PeopleToSend = Mathf.Min(10, entry2.DraggedSquad.PeopleHPSumValue + entry2.DraggedSquad.InactivePeopleHPSumValue);
                        }
                        else
                        {
                            entry2.PeopleToSend = Mathf.Max(1, entry2.DraggedSquad.PeopleHPSumValue + entry2.DraggedSquad.InactivePeopleHPSumValue);
                        }
                        entry2.CurrentPersonMovePeriod = CYEMainConfig.Get().InputSettings.PersonMovePeriod;

                        int prePathCount = entry2.Path.Count;

                        // Backtracking: moving onto the second-to-last point removes the last one,
                        // so A, B, C back to B leaves A, B.
                        if (entry2.Path.Count >= 2 && entry2.Path[entry2.Path.Count - 2].Equals(lastDragPos))
                        {
                            entry2.Path.RemoveAt(entry2.Path.Count - 1);
                        }
                        else
                        {
                            // Only tiles not already in the path can be added; others revert
                            // LastDragPos.
                            if (!entry2.Path.Contains(lastDragPos))
                            {
                                CYETileController destinationTile = CYEWorldController.Get().GetTileControllerAt(lastDragPos);

                                System.Collections.Generic.List<CYESquadController> tilesSquadList = destinationTile.SquadsList;

                                bool pathIsInterrupted = false;
                                bool canDragOverSquads = true;
                                bool isMovingOnDiffrentEnemySquad = false;

                                // Except for dragon bosses, the existing path is scanned from its
                                // second point for blockers.
                                if (entry2.Path.Count > 1 && entry2.DraggedSquad.GetComponent<CYESquadDragonBoss>() == null)
                                {
                                    for (int j = 1; j < entry2.Path.Count; ++j)
                                    {
                                        Vector3 pos = entry2.Path[j];
                                        if (CYEWorldController.Get().StoryMapController && pos != entry2.DraggedSquad.transform.position)
                                        {
                                            CYETileController tileContrl = CYEWorldController.Get().GetTileControllerAt(pos);
                                            if (tileContrl.StoryBattleOnTile && tileContrl.StoryBattleOnTile.isActiveAndEnabled && tileContrl.Player != entry2.DraggedSquad.Player)
                                            {
                                                isMovingOnDiffrentEnemySquad = true;
                                                break;
                                            }
                                        }

                                        System.Collections.Generic.List<CYESquadController> squadInPath = CYEWorldController.Get().GetSquadAt(pos, false);
                                        if (squadInPath != null)
                                        {
                                            // Several squads with the first one fighting mark the
                                            // path as interrupted.
                                            if (squadInPath.Count > 1 && squadInPath[0] && squadInPath[0].IsDuringCombat)
                                            {
                                                pathIsInterrupted = true;
                                            }

                                            // A single foreign squad on the path stops further
                                            // steps, as does an active foreign story battle.
                                            if (squadInPath.Count == 1 && squadInPath[0] && squadInPath[0].Player != entry2.DraggedSquad.Player)
                                            {
                                                isMovingOnDiffrentEnemySquad = true;
                                            }

                                            // When moving through same-type squads is off, any
                                            // other squad on the path blocks.
                                            if (CYEMainConfig.Get().InputSettings.CanMoveTroughSameType == false)
                                            {
                                                foreach (CYESquadController squad1 in squadInPath)
                                                {
                                                    if (squad1 != entry2.DraggedSquad)
                                                    {
                                                        isMovingOnDiffrentEnemySquad = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        if (isMovingOnDiffrentEnemySquad)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // Every squad on the new tile must be one the dragged squad can
                                // stand with.
                                if (!isMovingOnDiffrentEnemySquad && canDragOverSquads)
                                {
                                    foreach (CYESquadController squad in tilesSquadList)
                                    {
                                        if (!entry2.DraggedSquad.CanStandWithOtherSquad(squad))
                                        {
                                            canDragOverSquads = false;
                                            break;
                                        }
                                    }
                                }

                                // Story-map tiles also need CanEnterTile from the current path
                                // end.
                                if (CYEWorldController.Get().StoryMapController)
                                {
                                    CYETileController lastTile = entry2.DraggedSquad.SquadTile;
                                    if (entry2.Path.Count > 0)
                                    {
                                        lastTile = CYEWorldController.Get().GetTileControllerAt(entry2.Path[entry2.Path.Count - 1]);
                                    }

                                    if (!CYEWorldController.Get().StoryMapController.CanEnterTile(lastTile, destinationTile, entry2.DraggedSquad))
                                    {
                                        canDragOverSquads = false;
                                    }
                                }

                                // Battle paths are limited to MaxPathLenght points; story-map
                                // paths have no length limit here.
                                if ((CYEWorldController.Get().StoryMapController || entry2.Path.Count < CYEMainConfig.Get().InputSettings.MaxPathLenght) &&
                                    destinationTile.Enterable && !isMovingOnDiffrentEnemySquad && !pathIsInterrupted && canDragOverSquads)
                                {
                                    entry2.Path.Add(lastDragPos);
                                }
                                else
                                {
                                    // A refused step reverts LastDragPos, so the same tile is
                                    // tried again on the next move.
                                    entry2.LastDragPos = prevDragPos;
                                }
                            }
                            else
                            {
                                // The tile is already in the path but is not the previous point,
                                // so it is refused.
                                entry2.LastDragPos = prevDragPos;
                            }
                        }

                        if (entry2.DraggedSquadLineDrawer)
                        {
                            System.Collections.ArrayList toSend = new System.Collections.ArrayList();
                            for (int d = 0; d < entry2.Path.Count; ++d)
                            {
                                CYELineDrawer.PathVertex pv = new CYELineDrawer.PathVertex();
                                pv.Position = entry2.Path[d];
                                pv.Correct = true;
                                toSend.Add(pv);
                            }
                            entry2.DraggedSquadLineDrawer.SetPath(toSend);
                        }

                        if ((prePathCount > 1) != (entry2.Path.Count > 1))
                        {
                            SetLabelFlagVisible((entry2.Path.Count > 1), entry2);
                        }
                    }
                }

                // Moves the flag to the new path end and refreshes its count.
                if (entry2.LabelFlag)
                {
                    UpdateFlag(entry2);
                }
            }
        }
    }

    /// <summary>
    /// Aims the smooth-count needles at the pointer and, outside tap-tap mode, keeps the radial
    /// menu bound to the pointer: leaving the buttons removes them, and holding still past
    /// StartMoveDelay ends the drag through OnDragAttemptEnd.
    /// </summary>
    protected virtual void UpdateRadialMenu(Vector3 screenPosition, int id, bool isPad = false)
    {
        if (!CYEWorldController.Get())
        {
            return;
        }

        if (Time.timeScale <= 0.0f || CantDoUpdates > 0)
        {
            return;
        }

        // Pad-ness of this input decides which panels it may steer.
        bool isMyPad = false;
        if(InputController && InputController.GetType() == typeof(CYEPadController))
        {
            isMyPad = true;
        }


        // Runs only when both smooth-panel prefabs are configured; the loop walks backwards over
        // every panel in the world.
        if (CYEMainConfig.Get().InputSettings.SquadSmoothCountPanelPlayer1Prefab && CYEMainConfig.Get().InputSettings.SquadSmoothCountPanelPlayer2Prefab)
        {
            for (int li = CYEWorldController.Get().AllSquadSmoothCountControllers.Count - 1; li >= 0; --li)
            {
                CYESquadSmoothCountController sc = CYEWorldController.Get().AllSquadSmoothCountControllers[li];
                if (sc)
                {
                    // A panel is steered when it has no owner input, or when its owner's pad-ness
                    // matches this input's.
                    if(sc.InputModeGame == null || sc.InputModeGame.InputController == null || 
                       (sc.InputModeGame.InputController.GetType() != typeof(CYEPadController) && isMyPad == false) ||
                       (sc.InputModeGame.InputController.GetType() == typeof(CYEPadController) && isMyPad == true))
                    {
                        sc.UpdateNeedleRotation(screenPosition, id, isPad);
                    }
                }
            }
        } 

        // Only the radial-menu mode has more to do here.
        if (CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend)
        {
            for (int i = DragEntries.Count - 1; i >= 0; --i)
            {
                DragEntry entry = DragEntries[i];
                if (entry.DraggedSquad && entry.ID == id)
                {
                    // Only outside tap-tap mode and only for entries that have a path.
                    if (!CYEMainConfig.Get().InputSettings.RadialMenuTapTap && entry.Path.Count > 0)
                    {
                        bool wasANewOptionChoosen = false;
                        // After the delay, the pointer counts as on a button when it is within the
                        // button's width of its centre.
                        if (entry.DragTimer >= CYEMainConfig.Get().InputSettings.StartMoveDelay)
                        {
                            if (entry.SquadCountButtonsParentObject.transform.childCount > 0)
                            {
                                foreach (Transform child in entry.SquadCountButtonsParentObject.transform)
                                {
                                    // The full width, not half of it, serves as the radius.
                                    float radiusOfButton = child.GetComponent<RectTransform>().sizeDelta.x;

                                    float distToButton = (child.transform.position - screenPosition).magnitude;

                                    if (distToButton <= radiusOfButton)
                                    {
                                        wasANewOptionChoosen = true;
                                        break;
                                    }
                                }
                            }
                        }
                        
                        CYESquadCountButtonController squadCountButton = null;
                        foreach(Transform child in entry.SquadCountButtonsParentObject.transform)
                        {
                            CYESquadCountButtonController csq = child.GetComponent<CYESquadCountButtonController>();
                            if(csq)
                            {
                                squadCountButton = csq;
                                break;
                            }
                        }

                        // Off every button while buttons are shown: they are destroyed and the
                        // timers restart, so holding still rebuilds them through the auto-release
                        // below.
                        if (!wasANewOptionChoosen && entry.SquadCountButtonsParentObject.transform.childCount > 0 && squadCountButton)
                        {
                            squadCountButton.DestroyAllSquadCountButtons();

                            entry.SquadMoveTimer = entry.DragTimer = 0;

                            WasDragEnd = false;
                        }
                        else
                        {
                            // True when no buttons exist or any of them accepts input.
                            bool hasUnpressedButtons = entry.SquadCountButtonsParentObject.transform.childCount <= 0;
                            if (!hasUnpressedButtons)
                            {
                                foreach (Transform child in entry.SquadCountButtonsParentObject.transform)
                                {
                                    UnityEngine.UI.Selectable sel = child.GetComponent<UnityEngine.UI.Selectable>();
                                    if (sel && sel.interactable)
                                    {
                                        hasUnpressedButtons = true;
                                        break;
                                    }
                                }
                            }

                            // If every button is disabled, the first one is enabled again.
                            if (!hasUnpressedButtons && entry.SquadCountButtonsParentObject.transform.childCount > 0)
                            {
                                UnityEngine.UI.Selectable sel = entry.SquadCountButtonsParentObject.transform.GetChild(0).GetComponent<UnityEngine.UI.Selectable>();
                                if (sel)
                                {
                                    sel.interactable = true;
                                }
                            }

                            // Holding still past the delay ends the drag at the pointer, which
                            // builds the buttons when none exist. Only the first matching entry is
                            // handled.
                            if (entry.DragTimer > CYEMainConfig.Get().InputSettings.StartMoveDelay)
                            {
                                OnDragAttemptEnd(Camera.main.ScreenToWorldPoint(screenPosition), id, entry.PointerID);
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Number of active drags, nulls included while a cleanup loop is running.
    /// </summary>
    public int GetDragEntriesCount()
    {
        return DragEntries.Count;
    }

    /// <summary>
    /// First entry with this id, or null.
    /// </summary>
    public DragEntry GetDragEntry(int id)
    {
        foreach (DragEntry entry in DragEntries)
        {
            if (entry.ID == id)
            {
                return entry;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the live list itself, so callers see and affect the same entries this class changes.
    /// </summary>
    public System.Collections.Generic.List<DragEntry> GetDragEntries()
    {
        return DragEntries;
    }
    
    #endregion
}
