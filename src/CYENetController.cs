/*
 * Runs two-player online matchmaking on Photon and then sends both players into the chosen battle
 * scene. A public entry method records a mode, battle name or password and starts a connection.
 * Photon callbacks such as OnJoinedLobby, OnReceivedRoomListUpdate, OnJoinedRoom and the
 * join/create failure handlers then read CurrentMode to decide whether to join a room, scan the
 * room list or create a two-seat room. While the main menu is up and the room holds two players,
 * Update finds or spawns the shared NetController object and sends this side's ready message
 * through its PhotonView. Once both sides are ready, it counts down TwoPlayersTimer and loads
 * BattleName. Disconnect clears the per-match state, and the single instance is reached through
 * Get.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Kept as one instance on the persistent CYEMAINNET object; the match fields below are reset
/// together by Disconnect.
/// </summary>
public class CYENetController : MonoBehaviour
{
	/// <summary>
	/// CurrentMode holds one of these and each Photon callback branches on it; NONE, set by
	/// Disconnect, matches no branch in OnJoinedLobby, OnReceivedRoomListUpdate or OnJoinedRoom.
	/// </summary>
	private enum NETMODE
	{
		JOINRANDOMROOM = 0,
		JOINPRIVATEROOM = 1,
		CREATEPRIVATEROOM = 2,
		CREATEPUBLICROOM = 3,
		JOINORCREATERANDOMPUBLICROOM = 4,
		JOINORCREATECUSTOMPUBLICROOM = 5,
		NONE = 6,
	}

	/// <summary>
	/// Name and win, loss and abandon counts of the other player, filled by SetOpponentDescription
	/// and emptied by Clear at the start of a match.
	/// </summary>
	public class OpponentDescription
	{
		public string PlayerName;

		public int WonCount;

		public int LoseCount;

		public int AbandonedCount;

		public OpponentDescription()
		{
		}

		public void Clear()
		{
			PlayerName = string.Empty;
			WonCount = 0;
			LoseCount = 0;
			AbandonedCount = 0;
		}
	}

	private GameObject NetController;

	private PhotonView NetControllerPhotonView;

	public string SecretWord;

	/// <summary>
	/// Set by Update once this side's ready message has gone out, so it is sent once per stay in a
	/// full room; Update clears it whenever the menu is gone or the room is not full.
	/// </summary>
	public bool ReadyToBattle;

	/// <summary>
	/// Set by SetOpponentReadyForBattle; together with ReadyToBattle it lets TwoPlayersTimer count
	/// down.
	/// </summary>
	private bool OpponentReadyToBattle;

	/// <summary>
	/// Used as the room name of a private room, so creator and joiner must pass the same string.
	/// </summary>
	private string PrivatePassword;

	/// <summary>
	/// Scene loaded when the match starts; an empty value means the battle is not decided yet,
	/// which OnReadyToBattle and SetOpponentReadyForBattle test for.
	/// </summary>
	private string BattleName;

	/// <summary>
	/// Battle asked for in JoinOrCreateRandomPublicRoom; a non-master joiner of a RANDOM room uses
	/// it unless the free-account pick in OnReadyToBattle applies.
	/// </summary>
	private string RandomBattleName;

	private CYENetController.NETMODE CurrentMode = CYENetController.NETMODE.NONE;

	private bool WaitForOpponent;

	private CYENetController.NETMODE LastJoinMode = CYENetController.NETMODE.NONE;

	public static bool OpponentAbandoned;

	public CYENetController.OpponentDescription OpponentDesc = new CYENetController.OpponentDescription();

	private float TimeSinceLastJoinRandomOrCustomRoom = -1f;

	/// <summary>
	/// Seconds left before a full, mutually ready room loads its battle; it counts down in unscaled
	/// time, so Time.timeScale does not slow it, and Disconnect refills it from TwoPlayersTime.
	/// </summary>
	private float TwoPlayersTimer = 2f;

	private float TwoPlayersTime = 2f;

	private float WaitingTimer;

	/// <summary>
	/// Set by OnJoinedRoom for the side that took the second seat; Update then loads BattleName
	/// once the countdown ends.
	/// </summary>
	private bool CanLoadScene;

	/// <summary>
	/// Makes OnReceivedRoomListUpdate act on only the first room-list update after OnJoinedLobby
	/// asks for one.
	/// </summary>
	private bool WaitForRoomList;

	/// <summary>
	/// Disconnect sets this to true, so it reads true until SetOpponentReadyForBattle reports the
	/// opponent's real status.
	/// </summary>
	private bool IsOpponentPremium;

	private CYENetController()
	{
		Debug.Log("Create CYENetController");
	}

	/// <summary>
	/// Cached by Get on first use.
	/// </summary>
	private static CYENetController Instance = null;

	private void Start()
	{
	}

	private void Update()
	{
		// OpponentAbandoned is static; it is cleared every frame the main menu exists, and again
		// while waiting for an opponent.
		bool isInMainMenu = CYEMainMenuUI.Get() != null;
		if (isInMainMenu)
		{
			OpponentAbandoned = false;
		}
		if (isInMainMenu && PhotonNetwork.room != null && PhotonNetwork.room.playerCount == 2)
		{
			// The countdown starts only after both ready messages. With TwoPlayersTime at 2 and
			// frames of about 0.0167 s at 60 fps, it ends after about 120 frames.
			if (this.TwoPlayersTimer > 0f && this.ReadyToBattle && this.OpponentReadyToBattle)
			{
				this.TwoPlayersTimer -= Time.unscaledDeltaTime;
			}
			else if (!this.ReadyToBattle)
			{
				// Both players share one NetController. An existing one is found first, and only
				// the master client spawns it over the network, so the other side retries each
				// frame until the spawned copy arrives.
				if (!this.NetController)
				{
					CYENetViewController netViewController = (CYENetViewController)UnityEngine.Object.FindObjectOfType(typeof(CYENetViewController));
					if (netViewController)
					{
						NetController = netViewController.gameObject;
					}
					if (!this.NetController && PhotonNetwork.isMasterClient)
					{
						NetController = PhotonNetwork.Instantiate("NetController", Vector3.zero, Quaternion.identity, 0);
						Debug.Log("1 PhotonNetwork.Instantiate(NetController)");
					}
				}
				if (this.NetController)
				{
					NetControllerPhotonView = this.NetController.GetComponent<PhotonView>();
					if (NetControllerPhotonView)
					{
						// OnReadyToBattle sends through NetControllerPhotonView, so it must run
						// after the view is fetched; setting ReadyToBattle afterwards keeps it
						// from being sent again.
						OnReadyToBattle();
						this.ReadyToBattle = true;
					}
				}
			}
			// Load path for the second player, flagged by CanLoadScene; clearing the flag stops
			// the next frame from starting the load again.
			if (this.CanLoadScene && this.TwoPlayersTimer <= 0f)
			{
				if (CYELoadingScreenUI.Get())
				{
					CYELoadingScreenUI.Get().FateToScene(this.BattleName);
				}
				else
				{
					Application.LoadLevel(this.BattleName);
				}
				this.CanLoadScene = false;
				return;
			}
		}
		else
		{
			// Leaving the menu or dropping below two players voids both ready flags, so the
			// handshake repeats when the room is full again.
			this.ReadyToBattle = false;
			this.OpponentReadyToBattle = false;
		}
		// Load path for a room's creator, flagged by WaitForOpponent in OnJoinedRoom; it needs the
		// same two players and an ended countdown, and the four waiting modes share the same test.
		if (this.WaitForOpponent)
		{
			OpponentAbandoned = false;
			switch (this.CurrentMode)
			{
				case NETMODE.CREATEPUBLICROOM:
					if (PhotonNetwork.room.playerCount == 2 && this.TwoPlayersTimer <= 0f)
					{
						WaitForOpponent = false;
						TimeSinceLastJoinRandomOrCustomRoom = -1f;
						if (CYELoadingScreenUI.Get())
						{
							CYELoadingScreenUI.Get().FateToScene(this.BattleName);
						}
						else
						{
							Application.LoadLevel(this.BattleName);
						}
					}
					break;
				case NETMODE.CREATEPRIVATEROOM:
					if (PhotonNetwork.room.playerCount == 2 && this.TwoPlayersTimer <= 0f)
					{
						WaitForOpponent = false;
						TimeSinceLastJoinRandomOrCustomRoom = -1f;
						if (CYELoadingScreenUI.Get())
						{
							CYELoadingScreenUI.Get().FateToScene(this.BattleName);
						}
						else
						{
							Application.LoadLevel(this.BattleName);
						}
					}
					break;
				case NETMODE.JOINORCREATERANDOMPUBLICROOM:
					if (PhotonNetwork.room.playerCount == 2 && this.TwoPlayersTimer <= 0f)
					{
						WaitForOpponent = false;
						TimeSinceLastJoinRandomOrCustomRoom = -1f;
						if (CYELoadingScreenUI.Get())
						{
							CYELoadingScreenUI.Get().FateToScene(this.BattleName);
						}
						else
						{
							Application.LoadLevel(this.BattleName);
						}
					}
					break;
				case NETMODE.JOINORCREATECUSTOMPUBLICROOM:
					if (PhotonNetwork.room.playerCount == 2 && this.TwoPlayersTimer <= 0f)
					{
						WaitForOpponent = false;
						TimeSinceLastJoinRandomOrCustomRoom = -1f;
						if (CYELoadingScreenUI.Get())
						{
							CYELoadingScreenUI.Get().FateToScene(this.BattleName);
						}
						else
						{
							Application.LoadLevel(this.BattleName);
						}
					}
					break;
			}
			this.TimeSinceLastJoinRandomOrCustomRoom = -1f;
		}
	}

	/// <summary>
	/// Only a non-master in a RANDOM room with no battle yet picks one here. It then sends its
	/// battle and premium status to the other player through the NetController view.
	/// </summary>
	public void OnReadyToBattle()
	{
		if (!PhotonNetwork.isMasterClient && (string)PhotonNetwork.room.customProperties["BattleName"] == "RANDOM" && this.BattleName == string.Empty)
		{
			// Demo rooms, free accounts and a plain random join (no battle chosen) draw uniformly
			// from the free-account battles. For example, with 3 such battles Random.Range(0, 3)
			// yields index 0, 1 or 2. With none, BattleName stays empty.
			if ((bool)PhotonNetwork.room.customProperties["IsDemo"] || CYEGameStateController.Get().IsFreeAccount() || RandomBattleName == string.Empty)
			{
				List<CYEBattleDescription> list = new List<CYEBattleDescription>();
				List<CYEBattleDescription> onlineMultiBattles = CYEGameStateController.Get().CampaignsList.OnlineMultiBattles;
				using (List<CYEBattleDescription>.Enumerator enumerator = onlineMultiBattles.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CYEBattleDescription current = enumerator.Current;
						if (current.AvailableOnFreeAccountStatus)
						{
							list.Add(current);
						}
					}
				}
				if (list.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, list.Count);
					BattleName = list[index].name;
				}
			}
			else
			{
				// A paying joiner in a non-demo room uses the battle it asked for in
				// JoinOrCreateRandomPublicRoom.
				BattleName = RandomBattleName;
			}
		}
		// Sent to Others only. For the master of a RANDOM room, BattleName may still be empty
		// here, since it learns the battle from the joiner.
		NetControllerPhotonView.RPC("OnReadyToBattle", PhotonTargets.Others, BattleName, CYEGameStateController.Get().IsPremiumAccount());
	}

	public void JoinRandomRoom()
	{
		// As for the other modes, a new match starts without the last one's battle and timer: a
		// "RANDOM" room takes its battle from the joiner.
		Disconnect();
		Debug.Log("JoinRandomRoom");
		OpponentDesc.Clear();
		CurrentMode = NETMODE.JOINRANDOMROOM;
		LastJoinMode = CurrentMode;
		ConnectToPhoton();
	}

	public void JoinOrCreateRandomPublicRoom(string battleName)
	{
		// Disconnect comes first because it empties BattleName and RandomBattleName; calling it
		// after the assignments would wipe them.
		Disconnect();
		Debug.Log("JoinOrCreateRandomPublicRoom: " + battleName);
		this.RandomBattleName = battleName;
		// The battle is settled later, either by the joined room's BattleName or by
		// OnReadyToBattle.
		this.BattleName = string.Empty;
		CurrentMode = NETMODE.JOINORCREATERANDOMPUBLICROOM;
		LastJoinMode = CurrentMode;
		ConnectToPhoton();
	}

	public void JoinOrCreateCustomPublicRoom(string battleName)
	{
		Disconnect();
		Debug.Log("JoinOrCreateCustomPublicRoom: " + battleName);
		BattleName = battleName;
		CurrentMode = NETMODE.JOINORCREATECUSTOMPUBLICROOM;
		LastJoinMode = CurrentMode;
		ConnectToPhoton();
	}

	/// <summary>
	/// The password doubles as the room name; LastJoinMode records the mode alongside CurrentMode.
	/// </summary>
	public void JoinPrivateRoom(string password)
	{
		Disconnect();
		this.PrivatePassword = password;
		this.CurrentMode = NETMODE.JOINPRIVATEROOM;
		LastJoinMode = CurrentMode;
		ConnectToPhoton();
	}

	/// <summary>
	/// Like JoinPrivateRoom, but the creator also fixes the battle stored in the hidden room.
	/// </summary>
	public void CreatePrivateRoom(string battleName, string password)
	{
		Disconnect();
		BattleName = battleName;
		this.PrivatePassword = password;
		this.CurrentMode = NETMODE.CREATEPRIVATEROOM;
		ConnectToPhoton();
	}

	/// <summary>
	/// Unlike the other entry points it skips Disconnect; only OpponentDesc, BattleName and
	/// CurrentMode are set here.
	/// </summary>
	public void CreatePublicRoom(string battleName)
	{
		OpponentDesc.Clear();
		BattleName = battleName;
		CurrentMode = NETMODE.CREATEPUBLICROOM;
		ConnectToPhoton();
	}

	/// <summary>
	/// A connection is started only when offline or in offline mode, and only then is the
	/// connecting box shown, whose cancel runs Disconnect. PUN matches only clients that pass the
	/// same version string.
	/// </summary>
	private void ConnectToPhoton()
	{
		if (!PhotonNetwork.connected || PhotonNetwork.offlineMode)
		{
			PhotonNetwork.offlineMode = false;
			PhotonNetwork.ConnectUsingSettings("v1.09");
			CYEGenericMessageBox.Show(string.Empty, ScriptLocalization.Get("GUI/multi_connecting"), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, ScriptLocalization.Get("GUI/cancel"), OnMultiMessageCancel);
		}
	}

	/// <summary>
	/// Cancel handler for every matchmaking message box; it leaves Photon and resets the match
	/// state.
	/// </summary>
	public void OnMultiMessageCancel()
	{
		Disconnect();
	}

	/// <summary>
	/// First step after connecting: each mode either acts at once or sets WaitForRoomList, so that
	/// OnReceivedRoomListUpdate chooses a room from the list.
	/// </summary>
	private void OnJoinedLobby()
	{
		OpponentAbandoned = false;
		Debug.Log("OnJoinedLobby with CurrentMode: " + CurrentMode);
		switch (CurrentMode)
		{
		case NETMODE.CREATEPUBLICROOM:
		{
			RoomOptions roomOptions3 = new RoomOptions();
			roomOptions3.isVisible = true;
			roomOptions3.isOpen = true;
			roomOptions3.maxPlayers = 2;
			roomOptions3.customRoomProperties = new Hashtable();
			roomOptions3.customRoomProperties["BattleName"] = BattleName;
			// Only BattleName is exposed to the lobby, and this room has no IsDemo property.
			roomOptions3.customRoomPropertiesForLobby = new string[] { "BattleName" };
			PhotonNetwork.CreateRoom(null, roomOptions3, null);
			break;
		}
		case NETMODE.JOINRANDOMROOM:
			PhotonNetwork.JoinRandomRoom();
			break;
		case NETMODE.JOINORCREATERANDOMPUBLICROOM:
			Debug.Log("TimeSinceLastJoinRandomOrCustomRoom " + TimeSinceLastJoinRandomOrCustomRoom);
			// Free accounts must filter rooms by battle, so they wait for the list; others join
			// any open room and, if none is found, fall to OnPhotonRandomJoinFailed.
			if (CYEGameStateController.Get().IsFreeAccount())
			{
				WaitForRoomList = true;
			}
			else
			{
				PhotonNetwork.JoinRandomRoom();
			}
			break;
		case NETMODE.JOINORCREATECUSTOMPUBLICROOM:
			Debug.Log("JOINORCREATECUSTOMPUBLICROOM JoinRandomRoom: " + BattleName);
			WaitForRoomList = true;
			break;
		case NETMODE.CREATEPRIVATEROOM:
		{
			RoomOptions roomOptions4 = new RoomOptions();
			// Hidden from the lobby and named by the password, so it can be reached only with
			// JoinRoom(password).
			roomOptions4.isVisible = false;
			roomOptions4.isOpen = true;
			roomOptions4.maxPlayers = 2;
			roomOptions4.customRoomProperties = new Hashtable();
			roomOptions4.customRoomProperties["BattleName"] = BattleName;
			PhotonNetwork.CreateRoom(PrivatePassword, roomOptions4, null);
			break;
		}
		case NETMODE.JOINPRIVATEROOM:
			PhotonNetwork.JoinRoom(PrivatePassword);
			break;
		}
	}

	/// <summary>
	/// Chooses a room from the lobby list for the two join-or-create modes, and creates its own
	/// room when no join request could be sent.
	/// </summary>
	private void OnReceivedRoomListUpdate()
	{
		switch (CurrentMode)
		{
		case NETMODE.JOINORCREATECUSTOMPUBLICROOM:
		{
			if (!WaitForRoomList)
			{
				break;
			}
			WaitForRoomList = false;
			RoomInfo[] roomList2 = PhotonNetwork.GetRoomList();
			// flag3 becomes true once JoinRoom accepts a request, and the check at the top of the
			// next pass then stops the scan, also after the inner battle loop breaks.
			bool flag3 = false;
			if (roomList2 != null && roomList2.Length > 0)
			{
				RoomInfo[] array3 = roomList2;
				foreach (RoomInfo roomInfo3 in array3)
				{
					if (flag3)
					{
						break;
					}
					Debug.Log(string.Empty);
					Debug.Log("Available room: " + roomInfo3.name);
					Debug.Log("room.playerCount: " + roomInfo3.playerCount);
					Debug.Log("room.open: " + roomInfo3.open);
					// Only rooms with a free seat that are still open qualify.
					if (roomInfo3.playerCount < 2 && roomInfo3.open)
					{
						// A room for the same battle is joined directly. A RANDOM room made by a
						// free account (IsDemo) is joined only when this battle is free to play;
						// any other RANDOM room is always joined. For example, a battle without
						// AvailableOnFreeAccountStatus skips demo RANDOM rooms but still joins a
						// non-demo one.
						if ((string)roomInfo3.customProperties["BattleName"] == BattleName)
						{
							Debug.Log("Try JoinRoom " + roomInfo3.name);
							if (PhotonNetwork.JoinRoom(roomInfo3.name))
							{
								flag3 = true;
								break;
							}
						}
						else if ((string)roomInfo3.customProperties["BattleName"] == "RANDOM")
						{
							if ((bool)roomInfo3.customProperties["IsDemo"])
							{
								List<CYEBattleDescription> onlineMultiBattles2 = CYEGameStateController.Get().CampaignsList.OnlineMultiBattles;
								foreach (CYEBattleDescription item2 in onlineMultiBattles2)
								{
									if (item2.name == this.BattleName)
									{
										if (item2.AvailableOnFreeAccountStatus)
										{
											Debug.Log("Try JoinRoom " + roomInfo3.name);
											if (PhotonNetwork.JoinRoom(roomInfo3.name))
											{
												flag3 = true;
											}
										}
										break;
									}
								}
							}
							else
							{
								Debug.Log("Try JoinRoom " + roomInfo3.name);
								if (PhotonNetwork.JoinRoom(roomInfo3.name))
								{
									flag3 = true;
								}
							}
						}
					}
				}
			}
			if (!flag3)
			{
				RoomOptions roomOptions2 = new RoomOptions();
				roomOptions2.isVisible = true;
				roomOptions2.isOpen = true;
				roomOptions2.maxPlayers = 2;
				roomOptions2.customRoomProperties = new Hashtable();
				roomOptions2.customRoomProperties["BattleName"] = BattleName;
				// IsDemo records whether the maker is a free account, so random joiners can filter
				// on it.
				roomOptions2.customRoomProperties["IsDemo"] = CYEGameStateController.Get().IsFreeAccount();
				roomOptions2.customRoomPropertiesForLobby = new string[2] { "BattleName", "IsDemo" };
				PhotonNetwork.CreateRoom(null, roomOptions2, null);
			}
			break;
		}
		case NETMODE.JOINORCREATERANDOMPUBLICROOM:
		{
			if (!WaitForRoomList)
			{
				break;
			}
			WaitForRoomList = false;
			RoomInfo[] roomList = PhotonNetwork.GetRoomList();
			bool flag = false;
			if (roomList != null && roomList.Length > 0)
			{
				RoomInfo[] array = roomList;
				foreach (RoomInfo roomInfo in array)
				{
					if (flag)
					{
						break;
					}
					Debug.Log(string.Empty);
					Debug.Log("Available room: " + roomInfo.name);
					Debug.Log("room.playerCount: " + roomInfo.playerCount);
					Debug.Log("room.open: " + roomInfo.open);
					if (roomInfo.playerCount < 2 && roomInfo.open)
					{
						// A RANDOM room is always joinable and a premium account takes any room. A
						// free account only takes a room whose battle is listed in
						// OnlineMultiBattles with AvailableOnFreeAccountStatus, so a battle name
						// missing from that list never qualifies.
						if ((string)roomInfo.customProperties["BattleName"] == "RANDOM" || CYEGameStateController.Get().IsPremiumAccount())
						{
							Debug.Log("Try JoinRoom " + roomInfo.name);
							if (PhotonNetwork.JoinRoom(roomInfo.name))
							{
								flag = true;
								break;
							}
						}
						else
						{
							string text = (string)roomInfo.customProperties["BattleName"];
							List<CYEBattleDescription> onlineMultiBattles = CYEGameStateController.Get().CampaignsList.OnlineMultiBattles;
							foreach (CYEBattleDescription item in onlineMultiBattles)
							{
								if (item.name == text)
								{
									if (item.AvailableOnFreeAccountStatus)
									{
										Debug.Log("Try JoinRoom " + roomInfo.name);
										if (PhotonNetwork.JoinRoom(roomInfo.name))
										{
											flag = true;
										}
									}
									break;
								}
							}
						}
					}
				}
			}
			if (!flag)
			{
				RoomOptions roomOptions = new RoomOptions();
				roomOptions.isVisible = true;
				roomOptions.isOpen = true;
				roomOptions.maxPlayers = 2;
				roomOptions.customRoomProperties = new Hashtable();
				// Hosting under RANDOM leaves the battle to be filled in through the ready
				// handshake.
				roomOptions.customRoomProperties["BattleName"] = "RANDOM";
				roomOptions.customRoomProperties["IsDemo"] = CYEGameStateController.Get().IsFreeAccount();
				roomOptions.customRoomPropertiesForLobby = new string[2] { "BattleName", "IsDemo" };
				PhotonNetwork.CreateRoom(null, roomOptions, null);
			}
			break;
		}
		}
	}

	/// <summary>
	/// When a random join finds nothing, a "RANDOM" room is hosted, exposing BattleName and IsDemo
	/// to the lobby. Its maker waits there for the opponent as in the random public mode, also
	/// after a plain random join.
	/// </summary>
	private void OnPhotonRandomJoinFailed()
	{
		CurrentMode = NETMODE.JOINORCREATERANDOMPUBLICROOM;
		RoomOptions roomOptions = new RoomOptions();
		roomOptions.isVisible = true;
		roomOptions.isOpen = true;
		roomOptions.maxPlayers = 2;
		roomOptions.customRoomProperties = new Hashtable();
		roomOptions.customRoomProperties["BattleName"] = "RANDOM";
		roomOptions.customRoomProperties["IsDemo"] = CYEGameStateController.Get().IsFreeAccount();
		roomOptions.customRoomPropertiesForLobby = new string[2] { "BattleName", "IsDemo" };
		PhotonNetwork.CreateRoom(null, roomOptions, null);
	}

	/// <summary>
	/// In custom mode a failed join rescans the list and retries. Unlike OnReceivedRoomListUpdate,
	/// it accepts any RANDOM room without the IsDemo check, then creates its own room if no request
	/// was sent. In every other mode, NONE included, the failure is shown in a cancel box.
	/// </summary>
	private void OnPhotonJoinRoomFailed()
	{
		switch (CurrentMode)
		{
		case NETMODE.JOINORCREATECUSTOMPUBLICROOM:
		{
			RoomInfo[] roomList = PhotonNetwork.GetRoomList();
			bool joined = false;
			if (roomList != null && roomList.Length > 0)
			{
				foreach (RoomInfo roomInfo in roomList)
				{
					Debug.Log(string.Empty);
					Debug.Log("Available room: " + roomInfo.name);
					Debug.Log("room.playerCount: " + roomInfo.playerCount);
					Debug.Log("room.open: " + roomInfo.open);
					if (roomInfo.playerCount < 2 && roomInfo.open && ((string)roomInfo.customProperties["BattleName"] == BattleName || (string)roomInfo.customProperties["BattleName"] == "RANDOM"))
					{
						Debug.Log("Try JoinRoom " + roomInfo.name);
						if (PhotonNetwork.JoinRoom(roomInfo.name))
						{
							joined = true;
							break;
						}
					}
				}
			}
			if (!joined)
			{
				RoomOptions roomOptions3 = new RoomOptions();
				roomOptions3.isVisible = true;
				roomOptions3.isOpen = true;
				roomOptions3.maxPlayers = 2;
				roomOptions3.customRoomProperties = new Hashtable();
				roomOptions3.customRoomProperties["BattleName"] = BattleName;
				roomOptions3.customRoomProperties["IsDemo"] = CYEGameStateController.Get().IsFreeAccount();
				roomOptions3.customRoomPropertiesForLobby = new string[2] { "BattleName", "IsDemo" };
				PhotonNetwork.CreateRoom(null, roomOptions3, null);
			}
			break;
		}
			default:
			{
				Debug.LogError("CANT FIND GAME");
				CYEGenericMessageBox.Show(string.Empty, ScriptLocalization.Get("GUI/multi_cantfind"), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, ScriptLocalization.Get("GUI/cancel"), OnMultiMessageCancel, null, null, false, false);
				break;
			}
		}
	}

	/// <summary>
	/// Mode and flags stay as they are until the box is cancelled, which runs Disconnect.
	/// </summary>
	private void OnPhotonCreateRoomFailed()
	{
		Debug.LogError("CANT CREATE GAME");
		CYEGenericMessageBox.Show(string.Empty, ScriptLocalization.Get("GUI/multi_cantcreate"), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, ScriptLocalization.Get("GUI/cancel"), OnMultiMessageCancel, null, null, false, false);
	}

	private void OnConnectionFail()
	{
		// The room is gone, so Update no longer waits in it for the opponent.
		WaitForOpponent = false;
		// The box appears only on the main menu; elsewhere nothing is shown.
		if (CYEMainMenuUI.Get())
		{
			CYEGenericMessageBox.Show(string.Empty, ScriptLocalization.Get("GUI/multi_connectionfailed"), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, ScriptLocalization.Get("GUI/cancel"), OnMultiMessageCancel);
		}
	}

	private void OnFailedToConnectToPhoton()
	{
		if (CYEMainMenuUI.Get())
		{
			CYEGenericMessageBox.Show(string.Empty, ScriptLocalization.Get("GUI/multi_connectionfailed"), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, ScriptLocalization.Get("GUI/cancel"), OnMultiMessageCancel);
		}
	}

	private void OnConnectedToPhoton()
	{
		Debug.Log("OnConnectedToPhoton");
	}

	private void OnDisconnectedFromPhoton()
	{
		Debug.Log("OnDisconnectedFromPhoton");
	}

	/// <summary>
	/// Decides who loads the battle: a creator waits with WaitForOpponent, and the player who fills
	/// a room sets CanLoadScene. Update loads in both cases after the ready countdown.
	/// </summary>
	private void OnJoinedRoom()
	{
		Debug.Log("OnJoinedRoom with CurrentMode: " + CurrentMode);
		switch (CurrentMode)
		{
		case NETMODE.CREATEPUBLICROOM:
			CYEGenericMessageBox.Show(string.Empty, ScriptLocalization.Get("GUI/multi_waiting"), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, ScriptLocalization.Get("GUI/cancel"), OnMultiMessageCancel);
			WaitForOpponent = true;
			break;
		case NETMODE.JOINRANDOMROOM:
			// The joiner closes and hides the room so no third player can enter or list it, then
			// takes the battle from the room; in a "RANDOM" room OnReadyToBattle picks it.
			PhotonNetwork.room.open = false;
			PhotonNetwork.room.visible = false;
			if ((string)PhotonNetwork.room.customProperties["BattleName"] != "RANDOM")
			{
				BattleName = (string)PhotonNetwork.room.customProperties["BattleName"];
			}
			CanLoadScene = true;
			break;
		case NETMODE.CREATEPRIVATEROOM:
			CYEGenericMessageBox.Show(string.Empty, ScriptLocalization.Get("GUI/multi_waiting"), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, ScriptLocalization.Get("GUI/cancel"), OnMultiMessageCancel, null, null, false, false);
			WaitForOpponent = true;
			break;
		case NETMODE.JOINPRIVATEROOM:
			PhotonNetwork.room.open = false;
			PhotonNetwork.room.visible = false;
			// A private room always carries its creator's battle, so no RANDOM check is made.
			BattleName = (string)PhotonNetwork.room.customProperties["BattleName"];
			CanLoadScene = true;
			break;
		case NETMODE.JOINORCREATERANDOMPUBLICROOM:
		case NETMODE.JOINORCREATECUSTOMPUBLICROOM:
			Debug.Log("PhotonNetwork.room.playerCount " + PhotonNetwork.room.playerCount);
			// A count of 2 means this side took the last seat of an existing room; 1 means it has
			// just created the room and must wait.
			if (PhotonNetwork.room.playerCount == 2)
			{
				PhotonNetwork.room.open = false;
				PhotonNetwork.room.visible = false;
				string roomBattleName = (string)PhotonNetwork.room.customProperties["BattleName"];
				if (roomBattleName != "RANDOM")
				{
					BattleName = roomBattleName;
				}
				CanLoadScene = true;
			}
			else
			{
				CYEGenericMessageBox.Show(string.Empty, ScriptLocalization.Get("GUI/multi_waiting"), CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, ScriptLocalization.Get("GUI/cancel"), OnMultiMessageCancel);
				WaitForOpponent = true;
			}
			break;
		}
		TimeSinceLastJoinRandomOrCustomRoom = -1f;
	}

	/// <summary>
	/// Resets every per-match field whether or not a connection existed, so it also serves as the
	/// common reset before a new mode starts.
	/// </summary>
	public void Disconnect()
	{
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
		this.CurrentMode = NETMODE.NONE;
		this.WaitForOpponent = false;
		this.TimeSinceLastJoinRandomOrCustomRoom = -1f;
		this.TwoPlayersTimer = this.TwoPlayersTime;
		this.CanLoadScene = false;
		this.ReadyToBattle = false;
		this.BattleName = (this.RandomBattleName = string.Empty);
		this.WaitingTimer = 0f;
		this.OpponentReadyToBattle = false;
		this.WaitForRoomList = false;
		this.IsOpponentPremium = true;
		OpponentDesc.Clear();
	}

	/// <summary>
	/// Finds the CYEMAINNET object, or loads and spawns it from Resources. The object is kept
	/// across scene loads and its component is cached.
	/// </summary>
	public static CYENetController Get()
	{
		if (Instance == null)
		{
			GameObject gameObject = GameObject.Find("CYEMAINNET");
			if (!gameObject)
			{
				gameObject = UnityEngine.Object.Instantiate(Resources.Load("CYEMAINNET"), Vector3.zero, Quaternion.identity) as GameObject;
				gameObject.name = "CYEMAINNET";
				UnityEngine.Object.DontDestroyOnLoad(gameObject);
			}
			if (gameObject)
			{
				Instance = gameObject.GetComponent<CYENetController>();
			}
			UnityEngine.Object.DontDestroyOnLoad(Instance);
		}
		return Instance;
	}

	/// <summary>
	/// Only the master with no battle of its own adopts the opponent's choice, which is how a
	/// RANDOM room's creator takes the battle the joiner picked in OnReadyToBattle.
	/// </summary>
	public void SetOpponentReadyForBattle(string battleName, bool isOponnentPremium)
	{
		OpponentReadyToBattle = true;
		IsOpponentPremium = isOponnentPremium;
		if (BattleName == string.Empty && PhotonNetwork.isMasterClient)
		{
			BattleName = battleName;
		}
	}

	/// <summary>
	/// An empty name is replaced with a localized default chosen by role. playerName must not be
	/// null, since its Length is read.
	/// </summary>
	public void SetOpponentDescription(string playerName, int wonCount, int loseCount, int abandonedCount)
	{
		if (playerName.Length > 0)
		{
			OpponentDesc.PlayerName = playerName;
		}
		else if (PhotonNetwork.isMasterClient)
		{
			OpponentDesc.PlayerName = ScriptLocalization.Get("GUI/generia");
		}
		else
		{
			OpponentDesc.PlayerName = ScriptLocalization.Get("GUI/barbarians");
		}
		OpponentDesc.WonCount = wonCount;
		OpponentDesc.LoseCount = loseCount;
		OpponentDesc.AbandonedCount = abandonedCount;
	}

	/// <summary>
	/// Reads true after Disconnect until the opponent's ready message says otherwise.
	/// </summary>
	public bool GetIsIsOpponentPremium()
	{
		return IsOpponentPremium;
	}
}
