// Stand-in for the Photon networking library (not the library itself): lets the game connect, list, create and join rooms on this machine.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full,
}

/// <summary>
/// The client of an in-process server. Rooms live in a process-wide registry; this process is one
/// client (the local player). Operations answer on a later frame with callbacks sent by name to the
/// live MonoBehaviours, like the engine's SendMessage. Connecting joins the lobby at once.
/// </summary>
public static class PhotonNetwork
{
	public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;

	private static readonly List<Room> Rooms = new List<Room>();
	private static readonly PhotonPlayer LocalPlayer = new PhotonPlayer(true);
	private static readonly List<KeyValuePair<int, Action>> Pending = new List<KeyValuePair<int, Action>>();
	private static PhotonDriver Driver;
	private static bool Online;
	private static bool Connecting;
	private static bool Offline;
	private static bool Busy;
	private static Room CurrentRoom;
	private static float ConnectTime;
	private static int LastViewNumber;
	// Changed by every disconnect: answers to older requests are dropped.
	private static int Session;

	/// <summary>
	/// Test hook: sees every RPC that would leave this process for other clients.
	/// </summary>
	public static event Action<PhotonView, string, PhotonTargets, object[]> TestRpcSentToOthers;

	public static bool connected
	{
		get { return Online || Offline; }
	}

	/// <summary>
	/// Offline the client is alone and master, without a server. Going offline ends an online connection.
	/// </summary>
	public static bool offlineMode
	{
		get { return Offline; }
		set
		{
			if (value == Offline)
			{
				return;
			}
			if (value)
			{
				Disconnect();
				Offline = true;
				LocalPlayer.ID = 1;
				ConnectTime = Time.realtimeSinceStartup;
			}
			else
			{
				Offline = false;
				LocalPlayer.ID = -1;
			}
		}
	}

	public static Room room
	{
		get { return CurrentRoom; }
	}

	public static PhotonPlayer player
	{
		get { return LocalPlayer; }
	}

	public static bool isMasterClient
	{
		get { return Offline || (CurrentRoom != null && CurrentRoom.MasterClientId == LocalPlayer.ID); }
	}

	public static PhotonPlayer[] playerList
	{
		get
		{
			if (CurrentRoom != null)
			{
				return CurrentRoom.Players.ToArray();
			}
			return Offline ? new PhotonPlayer[] { LocalPlayer } : new PhotonPlayer[0];
		}
	}

	public static PhotonPlayer[] otherPlayers
	{
		get { return Array.FindAll(playerList, p => p != LocalPlayer); }
	}

	/// <summary>
	/// Seconds since the connection was made (0 while not connected): one clock for the whole process.
	/// </summary>
	public static double time
	{
		get { return connected ? (double)(Time.realtimeSinceStartup - ConnectTime) : 0d; }
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (Offline || Online || Connecting)
		{
			Debug.LogError("ConnectUsingSettings: already connected or connecting.");
			return false;
		}
		Connecting = true;
		Later(() =>
		{
			Connecting = false;
			Online = true;
			ConnectTime = Time.realtimeSinceStartup;
			Send("OnConnectedToPhoton");
			Send("OnJoinedLobby");
			Send("OnReceivedRoomListUpdate");
		});
		return true;
	}

	/// <summary>
	/// Leaves any room and ends the connection at once; the callbacks come on the next frame.
	/// </summary>
	public static void Disconnect()
	{
		if (Offline)
		{
			offlineMode = false;
			return;
		}
		if (!Online && !Connecting)
		{
			return;
		}
		bool wasInRoom = CurrentRoom != null;
		LeaveCurrentRoom();
		Online = Connecting = Busy = false;
		Session++;
		Later(() =>
		{
			if (wasInRoom)
			{
				Send("OnLeftRoom");
			}
			Send("OnDisconnectedFromPhoton");
		});
	}

	/// <summary>
	/// The rooms listed in the lobby (visible ones), while connected and in no room.
	/// </summary>
	public static RoomInfo[] GetRoomList()
	{
		if (!Online || CurrentRoom != null)
		{
			return new RoomInfo[0];
		}
		return Rooms.FindAll(r => r.visible).ConvertAll(r => new RoomInfo(r)).ToArray();
	}

	/// <summary>
	/// A null name makes a unique one. Answers OnCreatedRoom + OnJoinedRoom, or OnPhotonCreateRoomFailed.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanEnterRoom("CreateRoom"))
		{
			return false;
		}
		RoomOptions options = roomOptions ?? new RoomOptions();
		Later(() =>
		{
			Busy = false;
			string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
			if (Rooms.Exists(r => r.name == name))
			{
				Debug.Log("CreateRoom failed: a room named " + name + " exists.");
				Send("OnPhotonCreateRoomFailed");
				return;
			}
			Room created = new Room(name, options);
			Rooms.Add(created);
			EnterRoom(created);
			Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
		return true;
	}

	/// <summary>
	/// True when the request was sent. Answers OnJoinedRoom, or OnPhotonJoinRoomFailed when the room
	/// is missing, closed or full.
	/// </summary>
	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom"))
		{
			return false;
		}
		Later(() =>
		{
			Busy = false;
			Room found = Rooms.Find(r => r.name == roomName);
			if (found == null || !found.open || found.IsFull)
			{
				Debug.Log("JoinRoom failed: " + roomName + " is missing, closed or full.");
				Send("OnPhotonJoinRoomFailed");
				return;
			}
			EnterRoom(found);
			Send("OnJoinedRoom");
		});
		return true;
	}

	/// <summary>
	/// Joins the first listed, open room with a free place, or answers OnPhotonRandomJoinFailed.
	/// </summary>
	public static bool JoinRandomRoom()
	{
		if (!CanEnterRoom("JoinRandomRoom"))
		{
			return false;
		}
		Later(() =>
		{
			Busy = false;
			Room found = Rooms.Find(r => r.visible && r.open && !r.IsFull);
			if (found == null)
			{
				Debug.Log("JoinRandomRoom failed: no open room.");
				Send("OnPhotonRandomJoinFailed");
				return;
			}
			EnterRoom(found);
			Send("OnJoinedRoom");
		});
		return true;
	}

	/// <summary>
	/// Copies a prefab from Resources with new view ids owned by the local player. Other clients
	/// would get their copy too: there are none in this process.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		if (!Offline && CurrentRoom == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate " + prefabName + ": not in a room.");
			return null;
		}
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate: no prefab " + prefabName + " in Resources.");
			return null;
		}
		GameObject copy = UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView view in copy.GetComponentsInChildren<PhotonView>(true))
		{
			view.viewID = LocalPlayer.ID * 1000 + ++LastViewNumber;
			view.OwnerId = LocalPlayer.ID;
		}
		return copy;
	}

	public static void LoadLevel(string levelName)
	{
		SceneManager.LoadScene(levelName);
	}

	public static void LoadLevel(int levelNumber)
	{
		SceneManager.LoadScene(levelNumber);
	}

	internal static PhotonPlayer FindPlayer(int id)
	{
		PhotonPlayer[] players = playerList;
		if (id == 0)
		{
			return Array.Find(players, p => CurrentRoom == null || p.ID == CurrentRoom.MasterClientId);
		}
		return Array.Find(players, p => p.ID == id);
	}

	internal static void SendRpc(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		if (!Offline && CurrentRoom == null)
		{
			Debug.LogError("RPC " + methodName + " not sent: not in a room.");
			return;
		}
		if (!Offline && TestRpcSentToOthers != null)
		{
			TestRpcSentToOthers(view, methodName, target, parameters);
		}
		int viewId = view.viewID;
		PhotonMessageInfo info = new PhotonMessageInfo(LocalPlayer, time, view);
		switch (target)
		{
			case PhotonTargets.All:
			case PhotonTargets.AllBuffered:
				ExecuteRpc(viewId, methodName, parameters ?? new object[0], info);
				break;
			case PhotonTargets.AllViaServer:
				Later(() => ExecuteRpc(viewId, methodName, parameters ?? new object[0], info));
				break;
		}
	}

	// Test hooks: the registry as other clients would change it.

	/// <summary>
	/// Test hook: a room made by a remote player, who is its master.
	/// </summary>
	public static Room TestAddRoom(string roomName, RoomOptions roomOptions)
	{
		Room added = new Room(roomName, roomOptions ?? new RoomOptions());
		Rooms.Add(added);
		TestAddRemotePlayer(added);
		return added;
	}

	/// <summary>
	/// Test hook: a remote player enters the room (the local client gets OnPhotonPlayerConnected).
	/// </summary>
	public static PhotonPlayer TestAddRemotePlayer(Room target)
	{
		PhotonPlayer remote = new PhotonPlayer(false);
		AddPlayer(target, remote);
		if (target == CurrentRoom)
		{
			Later(() => Send("OnPhotonPlayerConnected", remote));
		}
		ListChanged();
		return remote;
	}

	/// <summary>
	/// Test hook: a remote player leaves its room (the local client gets OnPhotonPlayerDisconnected).
	/// </summary>
	public static void TestRemoveRemotePlayer(PhotonPlayer remote)
	{
		Room left = Rooms.Find(r => r.Players.Contains(remote));
		if (left == null)
		{
			return;
		}
		RemovePlayer(left, remote);
		if (left == CurrentRoom)
		{
			Later(() => Send("OnPhotonPlayerDisconnected", remote));
		}
		ListChanged();
	}

	/// <summary>
	/// Test hook: forgets every room, request and connection without callbacks.
	/// </summary>
	public static void TestReset()
	{
		Rooms.Clear();
		Pending.Clear();
		CurrentRoom = null;
		Online = Connecting = Offline = Busy = false;
		LocalPlayer.ID = -1;
		Session++;
	}

	private static bool CanEnterRoom(string operation)
	{
		if (!Online || CurrentRoom != null || Busy)
		{
			Debug.LogError(operation + ": needs a connection, no room and no other room request.");
			return false;
		}
		Busy = true;
		return true;
	}

	private static void EnterRoom(Room entered)
	{
		AddPlayer(entered, LocalPlayer);
		CurrentRoom = entered;
	}

	private static void LeaveCurrentRoom()
	{
		if (CurrentRoom != null)
		{
			RemovePlayer(CurrentRoom, LocalPlayer);
			CurrentRoom = null;
		}
	}

	private static void AddPlayer(Room target, PhotonPlayer added)
	{
		added.ID = target.NextActorId++;
		target.Players.Add(added);
		if (target.Players.Count == 1)
		{
			target.MasterClientId = added.ID;
		}
	}

	/// <summary>
	/// An empty room is closed down; when the master leaves, the player who came first takes over.
	/// </summary>
	private static void RemovePlayer(Room target, PhotonPlayer removed)
	{
		target.Players.Remove(removed);
		removed.ID = -1;
		if (target.Players.Count == 0)
		{
			Rooms.Remove(target);
		}
		else if (!target.Players.Exists(p => p.ID == target.MasterClientId))
		{
			target.MasterClientId = target.Players[0].ID;
		}
	}

	private static void ListChanged()
	{
		if (Online && CurrentRoom == null)
		{
			Later(() => Send("OnReceivedRoomListUpdate"));
		}
	}

	/// <summary>
	/// Runs the action on a later frame, unless the connection has ended since.
	/// </summary>
	private static void Later(Action action)
	{
		if (Driver == null)
		{
			GameObject driverObject = new GameObject("PhotonDriver");
			UnityEngine.Object.DontDestroyOnLoad(driverObject);
			Driver = driverObject.AddComponent<PhotonDriver>();
		}
		int session = Session;
		Pending.Add(new KeyValuePair<int, Action>(Time.frameCount, () =>
		{
			if (session == Session)
			{
				action();
			}
		}));
	}

	internal static void RunPending()
	{
		while (Pending.Count > 0 && Pending[0].Key < Time.frameCount)
		{
			Action action = Pending[0].Value;
			Pending.RemoveAt(0);
			action();
		}
	}

	/// <summary>
	/// Calls methodName on every live MonoBehaviour that has it, with the arguments or with none.
	/// </summary>
	private static void Send(string methodName, params object[] args)
	{
		foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour)))
		{
			UnityEngine.MonoBehaviour behaviour = found as UnityEngine.MonoBehaviour;
			if (behaviour)
			{
				Call(behaviour, methodName, args, false);
			}
		}
	}

	private static void ExecuteRpc(int viewId, string methodName, object[] args, PhotonMessageInfo info)
	{
		bool called = false;
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			if (view && view.viewID == viewId)
			{
				foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
				{
					called |= Call(behaviour, methodName, args, true, info);
				}
			}
		}
		if (!called)
		{
			Debug.LogError("RPC " + methodName + ": no [PunRPC] method for view " + viewId + ".");
		}
	}

	/// <summary>
	/// Finds the most derived method of that name taking these arguments (an RPC may also take the
	/// message info last, other messages may take none) and calls it. Arguments are converted as
	/// the wire would (enum and number to each other).
	/// </summary>
	private static bool Call(UnityEngine.MonoBehaviour target, string methodName, object[] args, bool rpc, PhotonMessageInfo info = default(PhotonMessageInfo))
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = target.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(flags))
			{
				if (method.Name != methodName || (rpc && !method.IsDefined(typeof(PunRPC), true)))
				{
					continue;
				}
				ParameterInfo[] parameters = method.GetParameters();
				object[] values = null;
				if (parameters.Length == args.Length)
				{
					values = Convert(parameters, args);
				}
				else if (rpc && parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo))
				{
					values = Convert(parameters, args);
					if (values != null)
					{
						Array.Resize(ref values, args.Length + 1);
						values[args.Length] = info;
					}
				}
				else if (!rpc && parameters.Length == 0)
				{
					values = new object[0];
				}
				if (values == null)
				{
					continue;
				}
				try
				{
					method.Invoke(target, values);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return true;
			}
		}
		return false;
	}

	private static object[] Convert(ParameterInfo[] parameters, object[] args)
	{
		object[] values = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			Type wanted = parameters[i].ParameterType;
			object arg = args[i];
			if (arg == null || wanted.IsInstanceOfType(arg))
			{
				values[i] = arg;
			}
			else if (wanted.IsEnum && arg.GetType().IsPrimitive)
			{
				values[i] = Enum.ToObject(wanted, arg);
			}
			else if (wanted.IsPrimitive && (arg.GetType().IsEnum || arg.GetType().IsPrimitive))
			{
				values[i] = System.Convert.ChangeType(arg, wanted);
			}
			else
			{
				return null;
			}
		}
		return values;
	}
}

/// <summary>
/// Lives on a hidden GameObject kept across scenes and answers the pending requests each frame.
/// </summary>
internal sealed class PhotonDriver : UnityEngine.MonoBehaviour
{
	private void Update()
	{
		PhotonNetwork.RunPending();
	}
}
