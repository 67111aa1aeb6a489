// Stand-in for the Photon networking library (not the library itself): the rooms of the relay as a client sees them.
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// A room as the lobby lists it: a copy taken when the relay sent the list, with only the custom
/// properties the room shows in the lobby.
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

	/// <summary>
	/// An entry of the relay's list: name, max players, open, player count, lobby properties.
	/// </summary>
	internal RoomInfo(object[] entry)
	{
		name = (string)entry[0];
		maxPlayers = (int)entry[1];
		open = (bool)entry[2];
		visible = true;
		ListedPlayerCount = (int)entry[3];
		customProperties = (Hashtable)entry[4];
	}
}

/// <summary>
/// The room this client is in, kept as the relay last sent it. Setting open or visible here
/// changes the room on the relay.
/// </summary>
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
	internal int MasterClientId;

	public new bool open
	{
		get { return base.open; }
		set
		{
			base.open = value;
			PhotonNetwork.RoomSettingsChanged(this);
		}
	}

	public new bool visible
	{
		get { return base.visible; }
		set
		{
			base.visible = value;
			PhotonNetwork.RoomSettingsChanged(this);
		}
	}

	public override int playerCount
	{
		get { return Players.Count; }
	}

	internal Room()
	{
	}

	/// <summary>
	/// The relay's state of the room: name, max players, open, visible, properties, lobby keys,
	/// master id, member ids and the id of the local player.
	/// </summary>
	internal void Apply(object[] state, PhotonPlayer local)
	{
		name = (string)state[0];
		maxPlayers = (int)state[1];
		base.open = (bool)state[2];
		base.visible = (bool)state[3];
		customProperties = (Hashtable)state[4];
		MasterClientId = (int)state[6];
		local.ID = (int)state[8];
		List<PhotonPlayer> players = new List<PhotonPlayer>();
		foreach (int id in (int[])state[7])
		{
			players.Add(id == local.ID ? local : Player(id));
		}
		Players.Clear();
		Players.AddRange(players);
	}

	/// <summary>
	/// The player of that id in the room (a new one when it is not known yet).
	/// </summary>
	internal PhotonPlayer Player(int id)
	{
		PhotonPlayer found = Players.Find(p => p.ID == id);
		return found ?? new PhotonPlayer(false) { ID = id };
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
