/*
 * Mirrors local game actions to the other client in a two-player Photon match by sending named
 * RPCs through the PhotonView on a shared NetController object, and stands in as the remote
 * opponent's army. Start gives squads on each tile net IDs, subscribes to tile ownership changes,
 * finds or creates the NetController, and assigns sides: the master client's human army plays
 * PLAYER1. Update runs a small state machine that keeps Time.timeScale at zero while waiting for
 * the opponent and through a countdown to a start time both clients agree on, then restores normal
 * game speed. Most other methods only pack their arguments, addressing squads by NetID and tiles
 * by grid index, and send them to the other client.
 */
using UnityEngine;

public class CYENetArmyController : CYEArmyController {
    /// <summary>
    /// Cached instance, set in Awake or found lazily by Get.
    /// </summary>
    private static CYENetArmyController m_Instance;
    private GameObject NetController;
    private PhotonView NetControllerPhotonView;
    private CYENetViewController NetViewController;
    /// <summary>
    /// Counters shared by all players; GetNextSquadNetId and GetNextItemNetId add a per-player
    /// offset to keep the ranges apart.
    /// </summary>
    private int SquadNetIdPool;
    private int ItemNetIdPool;
    /// <summary>
    /// Retry state for the setup-ready RPC: while the first flag is set and the second is not,
    /// Update calls OnSetupPhaseOpponentIsReady again every 1.5 unscaled seconds.
    /// </summary>
    private bool WasOnSetupPhaseOpponentIsReady;
    private bool WasOnSetupPhaseOpponentIsReadySuccess;
    private float WasOnSetupPhaseOpponentIsReadyTryTimer;
    /// <summary>
    /// Set once OnOpponentLoaded has been sent, so that RPC goes out a single time.
    /// </summary>
    private bool NotifyOpponent;
    [HideInInspector]
    public CYEGenericMessageBox MultiWaitingBox;
    /// <summary>
    /// Cleared each frame in the waiting state, so the countdown fade starts once the countdown
    /// begins.
    /// </summary>
    private bool WasSetAlphaForMultiWaitingBox;
    [HideInInspector]
    public bool WasOpponentDescription;
    /// <summary>
    /// Starts at WAITINGFOROPPONENT, the enum's first value.
    /// </summary>
    private STATE CurrentState;
    /// <summary>
    /// Photon network time at which play begins; Update first sets it to the local send time plus 5
    /// seconds, then raises it to the opponent's value if that is later.
    /// </summary>
    private double TimeOfGameStart;
    [HideInInspector]
    public bool CanDisconnect = true;

    /// <summary>
    /// When false, Get returns the cached instance without searching the scene.
    /// </summary>
    public static bool CanFindInstance = true;

    /// <summary>
    /// Returns null in offline mode. If the instance it finds is inactive or disabled, it switches
    /// the session to offline mode and returns null, so every later call also returns null through
    /// the first check.
    /// </summary>
    public static CYENetArmyController Get() {
        if (PhotonNetwork.offlineMode) {
            return null;
        }
        if (CanFindInstance) {
            if (m_Instance == null) {
                m_Instance = (CYENetArmyController)FindObjectOfType(typeof(CYENetArmyController));
            }
            if (m_Instance && !m_Instance.isActiveAndEnabled) {
                PhotonNetwork.offlineMode = true;
                m_Instance = null;
            }
        }
        return m_Instance;
    }

    public static void ResetInstance() {
        m_Instance = null;
        CanFindInstance = true;
    }

    /// <summary>
    /// Leaving the scene re-enables instance lookup and, unless a rematch cleared CanDisconnect,
    /// drops the Photon connection.
    /// </summary>
    private void OnDestroy() {
        CanFindInstance = true;
        if (CanDisconnect && PhotonNetwork.connected) {
            PhotonNetwork.Disconnect();
        }
    }

    private void OnApplicationQuit() {
        CanFindInstance = true;
    }

    private void Awake() {
        m_Instance = this;
        CanFindInstance = true;
        WasOpponentDescription = false;
    }

    private void Start() {
        Debug.Log("Start NetArmyController");
        base.Start();
        if (CYEWorldController.Get()) {
            if (CYEIngameUI.Get()) {
                CYEIngameUI.Get().FasterButton.SetActive(false);
            }
            // The game stays frozen until the countdown in Update reaches PLAY.
            Time.timeScale = 0f;
            for (int x = 0; x < CYEWorldController.Get().SizeX; x++) {
                for (int y = 0; y < CYEWorldController.Get().SizeY; y++) {
                    CYETileController tile = CYEWorldController.Get().GetTileAtIndex(x, y);
                    if (tile && tile.AllSquadsList.Count > 0) {
                        // One slot per player value. A squad later in the list overwrites an
                        // earlier one of the same player, so each player gets at most one ID per
                        // tile. IDs depend on this scan order: x outer, y inner, then player
                        // index.
                        CYESquadController[] squadsByPlayer = new CYESquadController[(int)CYE_PLAYER.MAX];
                        foreach (CYESquadController squad in tile.AllSquadsList) {
                            squadsByPlayer[(int)squad.Player] = squad;
                        }
                        foreach (CYESquadController squad in squadsByPlayer) {
                            if (squad != null) {
                                squad.NetID = GetNextSquadNetId(squad.Player);
                            }
                        }
                    }
                    if (tile) {
                        // Every tile is hooked, including empty ones, so later ownership changes
                        // are forwarded.
                        tile.PlayerChangeEvent += HandleTilePlayerChange;
                    }
                }
            }
        }
        // The master reuses a CYENetViewController already in the scene, or creates the
        // "NetController" prefab through PhotonNetwork.Instantiate so it exists on both clients.
        // Other clients only look theirs up; if none exists yet, SetNetViewController ignores the
        // null and Update keeps the game frozen.
        if (PhotonNetwork.isMasterClient) {
            if (!NetController) {
                CYENetViewController existingController = FindObjectOfType<CYENetViewController>();
                if (existingController) {
                    NetController = existingController.gameObject;
                }
            }
            if (!NetController) {
                NetController = PhotonNetwork.Instantiate("NetController", Vector3.zero, Quaternion.identity, 0);
                Debug.Log("2 PhotonNetwork.Instantiate(NetController)");
            }
            NetControllerPhotonView = NetController.GetComponent<PhotonView>();
            SetNetViewController(NetController.GetComponent<CYENetViewController>());
        } else {
            SetNetViewController(CYENetViewController.Get());
        }
        CYEHumanArmyController humanArmy = FindObjectOfType<CYEHumanArmyController>();
        // Sides are mirrored: on the master, the human is PLAYER1 and this army is PLAYER2. On the
        // other client it is the reverse, and PLAYER2 is also made the leading player there.
        if (PhotonNetwork.isMasterClient) {
            humanArmy.ChangePlayer(CYE_PLAYER.PLAYER1);
            ChangePlayer(CYE_PLAYER.PLAYER2);
        } else {
            humanArmy.ChangePlayer(CYE_PLAYER.PLAYER2);
            ChangePlayer(CYE_PLAYER.PLAYER1);
            CYEWorldController.Get().SetLeadingPlayer(CYE_PLAYER.PLAYER2);
        }
        // The waiting box's content text is later reused by Update for the countdown digits.
        MultiWaitingBox = CYEGenericMessageBox.Show(string.Empty, I2.Loc.ScriptLocalization.Get("GUI/multi_waiting", false), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, I2.Loc.ScriptLocalization.Get("GUI/cancel", false), OnCancelWaitingForOpponent, null, null, false, false, false);
    }

    /// <summary>
    /// Unless the game has already finished, this pauses play and closes and hides the room so
    /// nobody else can join. Its dialog's OK button leads to the main menu.
    /// </summary>
    private void OnPhotonPlayerDisconnected() {
        if (!CYEWorldController.Get().FinishedGame) {
            Time.timeScale = 0f;
            if (PhotonNetwork.room != null) {
                PhotonNetwork.room.open = false;
                PhotonNetwork.room.visible = false;
            }
            CYEGenericMessageBox.Show(string.Empty, I2.Loc.ScriptLocalization.Get("GUI/multi_opponentdisconnected", false), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, I2.Loc.ScriptLocalization.Get("GUI/ok", false), OnMultiPanelCloseAfterPlayerDisconnected, null, null, true, false, true);
        }
    }

    public void OnCancelWaitingForOpponent() {
        if (CYEIngameUI.Get()) {
            // The exit question is shown only when an opponent is already in the room; OnContinue
            // to the campaign map is called in either case.
            if (PhotonNetwork.room != null && PhotonNetwork.room.playerCount >= 2) {
                CYEIngameUI.Get().ShowOnContinueQuestionBoxWithText("GUI/menu_exit_question");
            }
            CYEIngameUI.Get().OnContinue("campaign_map");
        } else {
            // Without the in-game UI, for example outside a battle, cancelling returns to the main
            // menu.
            CYELoadingScreenUI.Get().FateToScene(CYEMainConfig.Get().MainMenuSceneName, false);
        }
    }

    public void OnMultiPanelCloseAfterPlayerDisconnected() {
        CYELoadingScreenUI.Get().FateToScene(CYEMainConfig.Get().MainMenuSceneName, false);
    }

    private void OnDisconnectedFromPhoton() {
        Time.timeScale = 0f;
        // The abandoned flag is consumed here, so a later disconnect shows the generic message
        // instead.
        if (CYENetController.OpponentAbandoned) {
            CYENetController.OpponentAbandoned = false;
            CYEGenericMessageBox.Show(string.Empty, I2.Loc.ScriptLocalization.Get("GUI/multi_opponentdisconnected", false), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, I2.Loc.ScriptLocalization.Get("GUI/ok", false), OnMultiPanelCloseAfterPlayerDisconnected, null, null, true, false, true);
        } else {
            CYEGenericMessageBox.Show(string.Empty, I2.Loc.ScriptLocalization.Get("GUI/multi_disconnected", false), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, I2.Loc.ScriptLocalization.Get("GUI/ok", false), OnMultiPanelCloseAfterPlayerDisconnected, null, null, true, false, true);
        }
    }

    private void Update() {
        base.Update();
        // The opponent's description is sent only once both the view and a second player are
        // present.
        if (!WasOpponentDescription && NetController && NetControllerPhotonView && PhotonNetwork.room != null && PhotonNetwork.room.playerCount == 2) {
            OnOpponentDescription();
            WasOpponentDescription = true;
        }
        // Retries only after the setup phase has started the game and an opponent is in the room.
        if (WasOnSetupPhaseOpponentIsReady && !WasOnSetupPhaseOpponentIsReadySuccess && PhotonNetwork.room != null && PhotonNetwork.room.playerCount >= 2 && CYEMainSetupPhaseController.Get().IsGameStarted) {
            WasOnSetupPhaseOpponentIsReadyTryTimer += Time.unscaledDeltaTime;
            if (WasOnSetupPhaseOpponentIsReadyTryTimer > 1.5f) {
                WasOnSetupPhaseOpponentIsReadyTryTimer = 0f;
                OnSetupPhaseOpponentIsReady();
            }
        }
        // Without a net view nothing can be sent or received, so the game is held frozen and the
        // state machine is skipped.
        if (!NetViewController) {
            Time.timeScale = 0f;
            return;
        }
        if (!NotifyOpponent) {
            // The box is missing or still showing.
            if (!MultiWaitingBox || MultiWaitingBox.gameObject.GetActive()) {
                NotifyOpponent = true;
                TimeOfGameStart = PhotonNetwork.time + 5d;
                // OthersBuffered keeps the RPC on the server, so an opponent who joins later still
                // receives this proposed start time.
                NetControllerPhotonView.RPC("OnOpponentLoaded", PhotonTargets.OthersBuffered, new object[] { TimeOfGameStart });
            }
        }
        switch (CurrentState) {
        case STATE.WAITINGFOROPPONENT:
            Time.timeScale = 0f;
            if (NetViewController.GetOpponentAlreadyLoaded()) {
                CurrentState = STATE.COUNTDOWN;
                // Each side keeps the later of the two proposals, so both converge on the same
                // value. Example: A proposes 105 and B proposes 108. A sees 108 > 105 and adopts
                // it; B sees 105, keeps 108, and both start at 108.
                if (NetViewController.GetTimeOfGameStart() > TimeOfGameStart) {
                    TimeOfGameStart = NetViewController.GetTimeOfGameStart();
                }
            }
            WasSetAlphaForMultiWaitingBox = false;
            break;
        case STATE.COUNTDOWN:
            Time.timeScale = 0f;
            if (!MultiWaitingBox || MultiWaitingBox.gameObject.GetActive()) {
                // Shown rounded up: 2.3 seconds left displays "3...", and 0.1 displays "1...".
                double remaining = TimeOfGameStart - PhotonNetwork.time;
                if (remaining <= 0d) {
                    CurrentState = STATE.PLAY;
                    if (MultiWaitingBox) {
                        MultiWaitingBox.DestroyBox();
                        MultiWaitingBox = null;
                    }
                    // The state is set to PLAY and never changes again, so this speed restore runs
                    // once.
                    Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
                } else if (MultiWaitingBox) {
                    MultiWaitingBox.ContentText.text = Mathf.Ceil((float)remaining).ToString() + "...";
                }
                if (MultiWaitingBox) {
                    // The fade to 0.65 starts once per countdown and is applied again if the box's
                    // alpha climbs back to 1.
                    if (!WasSetAlphaForMultiWaitingBox || MultiWaitingBox.GetBoxAlpha() >= 1f) {
                        MultiWaitingBox.SetBoxAlpha(0.65f, 2f);
                        WasSetAlphaForMultiWaitingBox = true;
                    }
                }
            }
            break;
        case STATE.PLAY:
            break;
        }
    }

    public void OnChatButton() {
        // Sends a fixed text rather than user input.
        NetControllerPhotonView.RPC("OnNetChatButton", PhotonTargets.Others, new object[] { "TEST" });
    }

    public void OnOpponentDescription() {
        if (CYEMainConfig.Get().DebugSettings.EnableMultiplayerDebugMode) {
            Debug.Log("OnOpponentDescription");
        }
        // Sends this player's name and multiplayer wins, losses and escapes, in that order.
        NetControllerPhotonView.RPC("OnOpponentDescription", PhotonTargets.Others, new object[] { CYEGameStateController.Get().GameState.PlayerName, CYEGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Wins, CYEGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Loses, CYEGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Escapes });
    }

    public void OnOpponentAbandoned() {
        if (CYEMainConfig.Get().DebugSettings.EnableMultiplayerDebugMode) {
            Debug.Log("OnOpponentAbandoned");
        }
        NetControllerPhotonView.RPC("OnOpponentAbandoned", PhotonTargets.Others, new object[0]);
    }

    public void OnRequestRematch(bool onRandomScene, string battleName) {
        NetControllerPhotonView.RPC("OnRequestRematch", PhotonTargets.Others, new object[] { onRandomScene, battleName });
        // An ad is shown right after the rematch request is sent.
        CYEPlatformController.ShowAd();
    }

    public void OnAcceptRematch(bool onRandomScene, string battleName) {
        // Must be cleared before the scene load, or OnDestroy on the way out would drop the
        // connection the rematch needs.
        CanDisconnect = false;
        NetControllerPhotonView.RPC("OnAcceptRematch", PhotonTargets.Others, new object[] { onRandomScene, battleName });
        CYEPlatformController.ShowAd();
        if (CYELoadingScreenUI.Get()) {
            CYELoadingScreenUI.Get().FateToScene(battleName, false);
        } else {
            // Falls back to a direct scene load when no loading screen exists.
            Application.LoadLevel(battleName);
        }
    }

    public void OnSetupPhaseOpponentIsReady() {
        // Tries to recover a missing view; if that fails, both flags stay as set below, so Update
        // keeps retrying.
        if (!NetControllerPhotonView) {
            SetNetViewController(CYENetViewController.Get());
            Debug.LogError("No NetControllerPhotonView!");
        }
        WasOnSetupPhaseOpponentIsReady = true;
        WasOnSetupPhaseOpponentIsReadySuccess = false;
        if (NetControllerPhotonView) {
            // Buffered, so the ready signal also reaches an opponent who has not finished loading.
            NetControllerPhotonView.RPC("OnSetupPhaseOpponentIsReady", PhotonTargets.OthersBuffered, new object[0]);
            WasOnSetupPhaseOpponentIsReadySuccess = true;
            WasOnSetupPhaseOpponentIsReady = false;
        }
    }

    public void OnReadyToSummary() {
        NetControllerPhotonView.RPC("OnReadyToSummary", PhotonTargets.Others, new object[0]);
    }

    /// <summary>
    /// Squads are addressed only by NetID, which must mean the same squad on both clients for these
    /// RPCs to act on the right one.
    /// </summary>
    public void MoveSquad(int sourceNetID, int destNetID, Vector3 to, float amount) {
        NetControllerPhotonView.RPC("MoveSquad", PhotonTargets.Others, new object[] { sourceNetID, destNetID, to, amount });
    }

    public void TryMoveSquad(int sourceNetID, Vector3 to, float amount) {
        NetControllerPhotonView.RPC("TryMoveSquad", PhotonTargets.Others, new object[] { sourceNetID, to, amount });
    }

    public void KillPeople(int sourceSquadNetID, float amount, float killForce, bool fromCombat) {
        NetControllerPhotonView.RPC("KillPeople", PhotonTargets.Others, new object[] { sourceSquadNetID, amount, killForce, fromCombat });
    }

    /// <summary>
    /// Same payload as KillPeople, sent under a separate RPC name.
    /// </summary>
    public void PleaseKillPeople(int sourceSquadNetID, float amount, float killForce, bool fromCombat) {
        NetControllerPhotonView.RPC("PleaseKillPeople", PhotonTargets.Others, new object[] { sourceSquadNetID, amount, killForce, fromCombat });
    }

    /// <summary>
    /// Extended form of KillPeople that also carries the movement flag, the hit direction as
    /// separate x and y floats, and a boss-hit flag.
    /// </summary>
    public void KillPeopleComplex(int sourceSquadNetID, float amount, float killForce, bool fromCombat, bool canKillDuringMove, float fromSideX, float fromSideY, bool byBossHit) {
        NetControllerPhotonView.RPC("KillPeopleComplex", PhotonTargets.Others, new object[] { sourceSquadNetID, amount, killForce, fromCombat, canKillDuringMove, fromSideX, fromSideY, byBossHit });
    }

    public void PleaseKillPeopleComplex(int sourceSquadNetID, float amount, float killForce, bool fromCombat, bool canKillDuringMove, float fromSideX, float fromSideY, bool byBossHit) {
        NetControllerPhotonView.RPC("PleaseKillPeopleComplex", PhotonTargets.Others, new object[] { sourceSquadNetID, amount, killForce, fromCombat, canKillDuringMove, fromSideX, fromSideY, byBossHit });
    }

    /// <summary>
    /// The counter advances on every call, whatever the player. Example: with the pool at 7,
    /// PLAYER1 gets 7, PLAYER2 gets 10000007 and NONE gets 50000007. The ranges stay apart while
    /// the pool is below 10,000,000.
    /// </summary>
    public int GetNextSquadNetId(CYE_PLAYER player) {
        int netId = SquadNetIdPool++;
        if (player == CYE_PLAYER.PLAYER2) {
            netId += 10000000;
        } else if (player == CYE_PLAYER.NONE) {
            netId += 50000000;
        }
        return netId;
    }

    /// <summary>
    /// Same scheme as squad IDs, but with its own counter, so item and squad IDs can coincide
    /// numerically.
    /// </summary>
    public int GetNextItemNetId(CYE_PLAYER player) {
        int netId = ItemNetIdPool++;
        if (player == CYE_PLAYER.PLAYER2) {
            netId += 10000000;
        } else if (player == CYE_PLAYER.NONE) {
            netId += 50000000;
        }
        return netId;
    }

    /// <summary>
    /// Changes to this army's own side are not sent. A change to NONE is sent only by the master
    /// client, so the two clients do not both report it.
    /// </summary>
    private void HandleTilePlayerChange(object sender, CYETileController.TilePlayerChangeEvent data) {
        if (data.NewPlayer != Player) {
            if (data.NewPlayer != CYE_PLAYER.NONE || PhotonNetwork.isMasterClient) {
                CYETileController tile = (CYETileController)sender;
                // The tile is sent as a grid index computed from its world position and truncated
                // to int.
                Vector3 index = CYEWorldController.Get().CalculateIndexOfPositon(tile.transform.position);
                NetControllerPhotonView.RPC("ChangeTilePlayer", PhotonTargets.Others, new object[] { (int)index.x, (int)index.y, data.NewPlayer });
            }
        }
    }

    /// <summary>
    /// The building is identified by its tile's grid index, and the squad by its NetID.
    /// </summary>
    public void MorphSquad(CYEBuildingController building, CYESquadController squad) {
        Vector3 index = CYEWorldController.Get().CalculateIndexOfPositon(building.Tile.transform.position);
        NetControllerPhotonView.RPC("MorphSquad", PhotonTargets.Others, new object[] { squad.NetID, (int)index.x, (int)index.y });
    }

    public void SpawnPeople(CYEBuildingController building, CYESquadController squad, float peopleCount) {
        Vector3 index = CYEWorldController.Get().CalculateIndexOfPositon(building.Tile.transform.position);
        NetControllerPhotonView.RPC("SpawnPeople", PhotonTargets.Others, new object[] { squad.NetID, (int)index.x, (int)index.y, peopleCount });
    }

    public void FinishBuilding(CYEBuildingController building, CYESquadController squad) {
        Vector3 index = CYEWorldController.Get().CalculateIndexOfPositon(building.Tile.transform.position);
        NetControllerPhotonView.RPC("FinishBuilding", PhotonTargets.Others, new object[] { squad.NetID, (int)index.x, (int)index.y });
    }

    public void JoinSquad(CYESquadController sourceSquad, CYESquadController destSquad) {
        NetControllerPhotonView.RPC("JoinSquad", PhotonTargets.Others, new object[] { sourceSquad.NetID, destSquad.NetID });
    }

    public void DistantAttackStart(CYESquadController attackerSquad, CYESquadController targetSquad) {
        NetControllerPhotonView.RPC("OnDistantAttackStart", PhotonTargets.Others, new object[] { attackerSquad.NetID, targetSquad.NetID });
    }

    public void DistantAttackStop(CYESquadController attackerSquad) {
        NetControllerPhotonView.RPC("OnDistantAttackStop", PhotonTargets.Others, new object[] { attackerSquad.NetID });
    }

    public void OnDistantAttackBounceStart(CYESquadController shootingSquad, CYESquadController sourceSquad, CYESquadController targetSquad) {
        NetControllerPhotonView.RPC("OnDistantAttackBounceStart", PhotonTargets.Others, new object[] { shootingSquad.NetID, sourceSquad.NetID, targetSquad.NetID });
    }

    public void OnDistantAttackBounceStop(CYESquadController attackerSquad) {
        NetControllerPhotonView.RPC("OnDistantAttackBounceStop", PhotonTargets.Others, new object[] { attackerSquad.NetID });
    }

    public void StartBuilding(CYESquadController squad) {
        NetControllerPhotonView.RPC("StartBuilding", PhotonTargets.Others, new object[] { squad.NetID });
    }

    public void StopBuilding(CYESquadController squad) {
        NetControllerPhotonView.RPC("StopBuilding", PhotonTargets.Others, new object[] { squad.NetID });
    }

    /// <summary>
    /// Ignores null or the current controller. It derives the PhotonView and its GameObject from
    /// the new controller, so the three fields always refer to the same object.
    /// </summary>
    public void SetNetViewController(CYENetViewController ctrl) {
        Debug.Log("SetNetViewController: " + ctrl);
        if (!ctrl || ctrl == NetViewController) {
            return;
        }
        NetViewController = ctrl;
        NetControllerPhotonView = NetViewController.GetComponent<PhotonView>();
        NetController = NetControllerPhotonView.gameObject;
    }

    public void RoundSquadHP(CYESquadController squad) {
        NetControllerPhotonView.RPC("RoundSquadHP", PhotonTargets.Others, new object[] { squad.NetID });
    }

    /// <summary>
    /// Resources are identified by their tile's grid index, like buildings.
    /// </summary>
    public void ExtractResource(CYEResourceController res, float quantity) {
        Vector3 index = CYEWorldController.Get().CalculateIndexOfPositon(res.Tile.transform.position);
        NetControllerPhotonView.RPC("ExtractResource", PhotonTargets.Others, new object[] { (int)index.x, (int)index.y, quantity });
    }

    public void UpdateResourceQuantity(CYEResourceController res, float quantity) {
        Vector3 index = CYEWorldController.Get().CalculateIndexOfPositon(res.Tile.transform.position);
        NetControllerPhotonView.RPC("UpdateResourceQuantity", PhotonTargets.Others, new object[] { (int)index.x, (int)index.y, quantity });
    }

    /// <summary>
    /// Carries two IDs chosen by the caller, so the receiver can register the new item and its
    /// dummy squad under the same IDs.
    /// </summary>
    public void UseItem(string itemName, CYETileController destTile, CYE_PLAYER destPlayer, Vector3 startPos, int newNetID, int dummySquadNetId) {
        Vector3 index = CYEWorldController.Get().CalculateIndexOfPositon(destTile.transform.position);
        NetControllerPhotonView.RPC("UseItem", PhotonTargets.Others, new object[] { itemName, (int)index.x, (int)index.y, destPlayer, startPos, newNetID, dummySquadNetId });
    }

    public void DestroyItem(int itemId) {
        NetControllerPhotonView.RPC("DestroyItem", PhotonTargets.Others, new object[] { itemId });
    }

    public void DestroyDummyItem(int itemId) {
        NetControllerPhotonView.RPC("DestroyDummyItem", PhotonTargets.Others, new object[] { itemId });
    }

    public void TakeLifeInDummyItem(float amount, int itemId) {
        NetControllerPhotonView.RPC("TakeLifeInDummyItem", PhotonTargets.Others, new object[] { amount, itemId });
    }

    /// <summary>
    /// Four state values followed by the item ID.
    /// </summary>
    public void UpdateDummyItemState(float operatingCounter, float hp_qunatity, float morphingSpeedPerSingleItem, float enemyDefenseDivider, int itemId) {
        NetControllerPhotonView.RPC("UpdateDummyItemState", PhotonTargets.Others, new object[] { operatingCounter, hp_qunatity, morphingSpeedPerSingleItem, enemyDefenseDivider, itemId });
    }

    public void BeginDetonateLandmineItem(float timeOffset, int itemId) {
        NetControllerPhotonView.RPC("BeginDetonateLandmineItem", PhotonTargets.Others, new object[] { timeOffset, itemId });
    }

    public void DetonateLandmineItem(int itemId) {
        NetControllerPhotonView.RPC("DetonateLandmineItem", PhotonTargets.Others, new object[] { itemId });
    }

    public void DestroySmokescreenItem(int itemId) {
        NetControllerPhotonView.RPC("DestroySmokescreenItem", PhotonTargets.Others, new object[] { itemId });
    }

    public void TakeOverBoss(CYESquadController boss, CYE_PLAYER destPlayer) {
        // The player is sent as an int here, while ChangeTilePlayer and UseItem send the enum
        // value itself.
        NetControllerPhotonView.RPC("TakeOverBoss", PhotonTargets.Others, new object[] { boss.NetID, (int)destPlayer });
    }

    public void SetBossExhausted(CYESquadController boss, bool exhausted, bool withSFX) {
        NetControllerPhotonView.RPC("SetBossExhausted", PhotonTargets.Others, new object[] { boss.NetID, exhausted, withSFX });
    }

    public GameObject GetNetController() {
        return NetController;
    }

    public PhotonView GetNetControllerPhotonView() {
        return NetControllerPhotonView;
    }

    public CYENetViewController GetNetViewController() {
        return NetViewController;
    }

    /// <summary>
    /// Update only ever moves forward through these: WAITINGFOROPPONENT, then COUNTDOWN, then PLAY.
    /// </summary>
    private enum STATE {
        WAITINGFOROPPONENT,
        COUNTDOWN,
        PLAY,
    }
}
