// Stand-in for the Photon networking library (not the library itself): lets the game connect, list, create and join rooms on this machine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full,
}

/// <summary>
/// The client of the relay (PhotonRelay) at the address of the setting CYE_PHOTON_SERVER; this
/// process is one client. Answers and news from the relay are handled on the frames, with
/// callbacks sent by name to the live MonoBehaviours, like the engine's SendMessage. Connecting
/// joins the lobby at once.
/// Instantiations and RPCs carry the number of scenes their sender has loaded since it entered
/// the room: a client handles them once it has loaded as many (so what a side sends in the
/// battle waits until the other side has loaded the battle too), and drops those of scenes it
/// has left. An RPC waits while its view is not there yet.
/// </summary>
public static class PhotonNetwork
{
	public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;

	// How many frames an RPC may wait for its view before it is dropped.
	const int MaxFramesWaitingForView = 600;

	private static readonly PhotonPlayer LocalPlayer = new PhotonPlayer(true);
	private static readonly List<KeyValuePair<int, Action>> Pending = new List<KeyValuePair<int, Action>>();
	private static readonly List<PhotonMessage> Held = new List<PhotonMessage>();
	private static readonly Stopwatch SinceWelcome = new Stopwatch();
	private static PhotonDriver Driver;
	private static PhotonLink Link;
	private static RoomInfo[] Listed = new RoomInfo[0];
	private static bool Online;
	private static bool Connecting;
	private static bool Offline;
	private static bool Busy;
	private static Room CurrentRoom;
	private static double ServerTimeAtWelcome;
	private static float OfflineTime;
	private static int LastViewNumber;
	// Scenes loaded since the room was entered.
	private static int Level;
	private static int FramesWaitingForView;
	// Changed by every disconnect: answers to older requests are dropped.
	private static int Session;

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
				OfflineTime = Time.realtimeSinceStartup;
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

	public static bool isMasterClient
	{
		get { return Offline || (CurrentRoom != null && CurrentRoom.MasterClientId == LocalPlayer.ID); }
	}

	/// <summary>
	/// Seconds on the relay's clock (the same for every client), 0 while not connected; offline,
	/// seconds since going offline.
	/// </summary>
	public static double time
	{
		get
		{
			if (Offline)
			{
				return Time.realtimeSinceStartup - OfflineTime;
			}
			return Online ? ServerTimeAtWelcome + SinceWelcome.Elapsed.TotalSeconds : 0d;
		}
	}

	/// <summary>
	/// Connects to the relay; answers OnConnectedToPhoton, OnJoinedLobby and the room list, or
	/// OnFailedToConnectToPhoton when no relay answers.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (Offline || Online || Connecting)
		{
			Debug.LogError("ConnectUsingSettings: already connected or connecting.");
			return false;
		}
		EnsureDriver();
		string address = PhotonRelay.ConfiguredAddress();
		try
		{
			Link = new PhotonLink(address);
			Connecting = true;
		}
		catch (Exception e)
		{
			Debug.LogWarning("No Photon relay at " + address + ": " + e.Message);
			Later(() => Send("OnFailedToConnectToPhoton"));
		}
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
		if (Link == null)
		{
			return;
		}
		bool wasInRoom = CurrentRoom != null;
		Forget();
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
	/// The rooms the lobby lists (visible ones), while connected and in no room.
	/// </summary>
	public static RoomInfo[] GetRoomList()
	{
		if (!Online || CurrentRoom != null)
		{
			return new RoomInfo[0];
		}
		return (RoomInfo[])Listed.Clone();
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
		Link.Send(new PhotonMessage(PhotonMessage.Code.CreateRoom, roomName, options.maxPlayers, options.isOpen, options.isVisible,
			options.customRoomProperties ?? new ExitGames.Client.Photon.Hashtable(), options.customRoomPropertiesForLobby ?? new string[0]));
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
		Link.Send(new PhotonMessage(PhotonMessage.Code.JoinRoom, roomName ?? string.Empty));
		return true;
	}

	/// <summary>
	/// Joins a listed, open room with a free place, or answers OnPhotonRandomJoinFailed.
	/// </summary>
	public static bool JoinRandomRoom()
	{
		if (!CanEnterRoom("JoinRandomRoom"))
		{
			return false;
		}
		Link.Send(new PhotonMessage(PhotonMessage.Code.JoinRandomRoom));
		return true;
	}

	/// <summary>
	/// Copies a prefab from Resources with new view ids owned by the local player; the other
	/// clients of the room make their copy with the same ids (and players who join later too).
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
		PhotonView[] views = copy.GetComponentsInChildren<PhotonView>(true);
		int[] viewIds = new int[views.Length];
		for (int i = 0; i < views.Length; i++)
		{
			viewIds[i] = views[i].viewID = LocalPlayer.ID * 1000 + ++LastViewNumber;
		}
		if (CurrentRoom != null)
		{
			Link.Send(new PhotonMessage(PhotonMessage.Code.Instantiate, Level, prefabName, position, rotation, viewIds));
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

	/// <summary>
	/// Sends the RPC to the other clients of the room; a buffered one also reaches players who
	/// join later.
	/// </summary>
	internal static void SendRpc(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		if (CurrentRoom == null)
		{
			if (!Offline)
			{
				Debug.LogError("RPC " + methodName + " not sent: not in a room.");
			}
			return;
		}
		Link.Send(new PhotonMessage(PhotonMessage.Code.Rpc, Level, view.viewID, methodName, target == PhotonTargets.OthersBuffered, parameters ?? new object[0]));
	}

	/// <summary>
	/// A change of the room's open or visible flag made here goes to the relay.
	/// </summary>
	internal static void RoomSettingsChanged(Room changed)
	{
		if (changed == CurrentRoom && Link != null)
		{
			Link.Send(new PhotonMessage(PhotonMessage.Code.SetRoom, changed.open, changed.visible));
		}
	}

	/// <summary>
	/// Test hook: ends any connection and forgets every request, without callbacks.
	/// </summary>
	public static void TestReset()
	{
		Forget();
		Pending.Clear();
		Offline = false;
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

	private static void Forget()
	{
		if (Link != null)
		{
			Link.Close();
			Link = null;
		}
		Online = Connecting = Busy = false;
		CurrentRoom = null;
		Listed = new RoomInfo[0];
		Held.Clear();
		LocalPlayer.ID = -1;
		Session++;
	}

	/// <summary>
	/// Runs the action on a later frame, unless the connection has ended since.
	/// </summary>
	private static void Later(Action action)
	{
		EnsureDriver();
		int session = Session;
		Pending.Add(new KeyValuePair<int, Action>(Time.frameCount, () =>
		{
			if (session == Session)
			{
				action();
			}
		}));
	}

	private static void EnsureDriver()
	{
		if (Driver == null)
		{
			GameObject driverObject = new GameObject("PhotonDriver");
			UnityEngine.Object.DontDestroyOnLoad(driverObject);
			Driver = driverObject.AddComponent<PhotonDriver>();
		}
	}

	/// <summary>
	/// Each frame: the answers due, then what the relay sent, then the held messages that are due.
	/// </summary>
	internal static void RunPending()
	{
		while (Pending.Count > 0 && Pending[0].Key < Time.frameCount)
		{
			Action action = Pending[0].Value;
			Pending.RemoveAt(0);
			action();
		}
		PhotonMessage message;
		while (Link != null && Link.Inbox.TryDequeue(out message))
		{
			Receive(message);
		}
		DeliverHeld(false);
	}

	/// <summary>
	/// A scene was loaded: in a room, the instantiations sent in that scene are made before its
	/// scripts start.
	/// </summary>
	internal static void LevelLoaded()
	{
		if (CurrentRoom != null)
		{
			Level++;
			FramesWaitingForView = 0;
			DeliverHeld(true);
		}
	}

	private static void Receive(PhotonMessage message)
	{
		if (message == null)
		{
			LinkLost();
			return;
		}
		switch (message.Op)
		{
			case PhotonMessage.Code.Welcome:
				ServerTimeAtWelcome = (double)message[0];
				SinceWelcome.Restart();
				Connecting = false;
				Online = true;
				Send("OnConnectedToPhoton");
				Send("OnJoinedLobby");
				break;
			case PhotonMessage.Code.RoomList:
				Listed = Array.ConvertAll((object[])message[0], entry => new RoomInfo((object[])entry));
				if (CurrentRoom == null)
				{
					Send("OnReceivedRoomListUpdate");
				}
				break;
			case PhotonMessage.Code.Joined:
				Busy = false;
				Level = 0;
				LastViewNumber = 0;
				FramesWaitingForView = 0;
				Held.Clear();
				CurrentRoom = new Room();
				CurrentRoom.Apply((object[])message[1], LocalPlayer);
				if ((bool)message[0])
				{
					Send("OnCreatedRoom");
				}
				Send("OnJoinedRoom");
				break;
			case PhotonMessage.Code.Failed:
				Busy = false;
				switch ((PhotonMessage.Code)(int)message[0])
				{
					case PhotonMessage.Code.CreateRoom:
						Debug.Log("CreateRoom failed: a room of that name exists.");
						Send("OnPhotonCreateRoomFailed");
						break;
					case PhotonMessage.Code.JoinRoom:
						Debug.Log("JoinRoom failed: the room is missing, closed or full.");
						Send("OnPhotonJoinRoomFailed");
						break;
					default:
						Debug.Log("JoinRandomRoom failed: no open room.");
						Send("OnPhotonRandomJoinFailed");
						break;
				}
				break;
			case PhotonMessage.Code.RoomState:
				if (CurrentRoom != null)
				{
					CurrentRoom.Apply(message.Values, LocalPlayer);
				}
				break;
			case PhotonMessage.Code.PlayerEntered:
				if (CurrentRoom != null)
				{
					Send("OnPhotonPlayerConnected", CurrentRoom.Player((int)message[0]));
				}
				break;
			case PhotonMessage.Code.PlayerLeft:
				if (CurrentRoom != null)
				{
					Send("OnPhotonPlayerDisconnected", new PhotonPlayer(false) { ID = (int)message[0] });
				}
				break;
			default:
				Held.Add(message);
				break;
		}
	}

	/// <summary>
	/// The relay went away: like a dropped connection, OnConnectionFail and OnDisconnectedFromPhoton
	/// (or OnFailedToConnectToPhoton while connecting).
	/// </summary>
	private static void LinkLost()
	{
		bool wasConnecting = Connecting;
		Forget();
		Debug.LogWarning("The connection to the Photon relay was lost.");
		if (wasConnecting)
		{
			Send("OnFailedToConnectToPhoton");
			return;
		}
		Send("OnConnectionFail");
		Send("OnDisconnectedFromPhoton");
	}

	/// <summary>
	/// Handles the held instantiations and RPCs in their order, as far as they are due.
	/// Instantiate: sender, level, prefab, position, rotation, view ids. Rpc: sender, level,
	/// view id, method, buffered, arguments.
	/// </summary>
	private static void DeliverHeld(bool instantiationsOnly)
	{
		while (Held.Count > 0 && CurrentRoom != null)
		{
			PhotonMessage message = Held[0];
			int level = (int)message[1];
			if (level > Level)
			{
				return;
			}
			if (level < Level)
			{
				Held.RemoveAt(0);
				Debug.Log("Photon: dropped a message of a scene left before (" + message.Op + ").");
				continue;
			}
			if (message.Op == PhotonMessage.Code.Instantiate)
			{
				Held.RemoveAt(0);
				InstantiateRemote((string)message[2], (Vector3)message[3], (Quaternion)message[4], (int[])message[5]);
				continue;
			}
			if (instantiationsOnly)
			{
				return;
			}
			PhotonView view = FindView((int)message[2]);
			if (!view)
			{
				if (++FramesWaitingForView > MaxFramesWaitingForView)
				{
					Held.RemoveAt(0);
					FramesWaitingForView = 0;
					Debug.LogError("RPC " + message[3] + ": no view " + message[2] + " came; dropped.");
					continue;
				}
				return;
			}
			Held.RemoveAt(0);
			FramesWaitingForView = 0;
			ExecuteRpc(view, (string)message[3], (object[])message[5]);
		}
	}

	private static void InstantiateRemote(string prefabName, Vector3 position, Quaternion rotation, int[] viewIds)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Photon: no prefab " + prefabName + " in Resources for a remote instantiation.");
			return;
		}
		GameObject copy = UnityEngine.Object.Instantiate(prefab, position, rotation);
		PhotonView[] views = copy.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < views.Length && i < viewIds.Length; i++)
		{
			views[i].viewID = viewIds[i];
		}
	}

	private static PhotonView FindView(int viewId)
	{
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			if (view && view.viewID == viewId)
			{
				return view;
			}
		}
		return null;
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

	private static void ExecuteRpc(PhotonView view, string methodName, object[] args)
	{
		bool called = false;
		foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
		{
			called |= Call(behaviour, methodName, args, true);
		}
		if (!called)
		{
			Debug.LogError("RPC " + methodName + ": no [PunRPC] method for view " + view.viewID + ".");
		}
	}

	/// <summary>
	/// Finds the most derived method of that name taking these arguments (other messages than
	/// RPCs may take none) and calls it. Arguments are converted as the wire would (enum and number
	/// to each other).
	/// </summary>
	private static bool Call(UnityEngine.MonoBehaviour target, string methodName, object[] args, bool rpc)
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
/// Lives on a hidden GameObject kept across scenes: handles the pending answers and the relay's
/// messages each frame, and counts the scenes loaded.
/// </summary>
internal sealed class PhotonDriver : UnityEngine.MonoBehaviour
{
	private void Update()
	{
		PhotonNetwork.RunPending();
	}

	private void OnLevelWasLoaded(int level)
	{
		PhotonNetwork.LevelLoaded();
	}
}
