// Stand-in for the Photon networking library (not the library itself): the rooms of the in-process server.
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// A room as the lobby lists it: a copy taken when the list was asked for, with only the custom
/// properties the room exposes to the lobby.
/// </summary>
public class RoomInfo
{
	public string name { get; protected set; }
	public int maxPlayers { get; protected set; }
	public bool open { get; protected set; }
	public bool visible { get; protected set; }
	public Hashtable customProperties { get; protected set; }

	private int ListedPlayerCount;

	public virtual int playerCount
	{
		get { return ListedPlayerCount; }
	}

	protected RoomInfo()
	{
	}

	internal RoomInfo(Room room)
	{
		name = room.name;
		maxPlayers = room.maxPlayers;
		open = room.open;
		visible = room.visible;
		ListedPlayerCount = room.playerCount;
		customProperties = new Hashtable();
		foreach (string key in room.PropertiesListedInLobby)
		{
			if (room.customProperties.ContainsKey(key))
			{
				customProperties[key] = room.customProperties[key];
			}
		}
	}
}

/// <summary>
/// A live room of the process-wide registry; every client in this process sees the same object.
/// </summary>
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
	internal readonly string[] PropertiesListedInLobby;
	internal int MasterClientId;
	internal int NextActorId = 1;

	public new bool open
	{
		get { return base.open; }
		set { base.open = value; }
	}

	public new bool visible
	{
		get { return base.visible; }
		set { base.visible = value; }
	}

	public override int playerCount
	{
		get { return Players.Count; }
	}

	internal Room(string roomName, RoomOptions options)
	{
		name = roomName;
		maxPlayers = options.maxPlayers;
		open = options.isOpen;
		visible = options.isVisible;
		customProperties = new Hashtable();
		if (options.customRoomProperties != null)
		{
			foreach (KeyValuePair<object, object> pair in options.customRoomProperties)
			{
				customProperties[pair.Key] = pair.Value;
			}
		}
		PropertiesListedInLobby = options.customRoomPropertiesForLobby ?? new string[0];
	}

	internal bool IsFull
	{
		get { return maxPlayers > 0 && Players.Count >= maxPlayers; }
	}

	/// <summary>
	/// Merges the given properties into the room's; a null value removes the key.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		foreach (KeyValuePair<object, object> pair in propertiesToSet)
		{
			if (pair.Value == null)
			{
				customProperties.Remove(pair.Key);
			}
			else
			{
				customProperties[pair.Key] = pair.Value;
			}
		}
	}
}

/// <summary>
/// How a new room is made. A room is open and listed unless told otherwise; 0 players means no limit.
/// </summary>
public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public int maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

/// <summary>
/// Named only as the lobby argument of CreateRoom: this server has a single lobby.
/// </summary>
public class TypedLobby
{
}
