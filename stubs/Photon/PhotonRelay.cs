// Stand-in for the Photon game server (not the server itself): a small relay on this machine that keeps the rooms of its clients.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

/// <summary>
/// Keeps the rooms, their properties and players, and passes instantiations and RPCs between the
/// clients of a room. Clients talk to it over TCP on this machine; its address is the setting
/// CYE_PHOTON_SERVER (host:port of this machine), by default localhost:5055. Every client gets
/// the room list while it is in no room; a room's members get its state on every change. Buffered
/// messages are kept in the room for players who join later, until their sender leaves.
/// </summary>
public sealed class PhotonRelay : IDisposable
{
	public const string AddressSetting = "CYE_PHOTON_SERVER";
	const string DefaultAddress = "localhost:5055";

	sealed class Client
	{
		public TcpClient Tcp;
		public Stream Stream;
		public RelayRoom Room;
		public int ActorId = -1;
	}

	sealed class RelayRoom
	{
		public string Name;
		public int MaxPlayers;
		public bool Open;
		public bool Visible;
		public Hashtable Properties;
		public string[] LobbyKeys;
		public int MasterId;
		public int NextActorId = 1;
		public readonly List<Client> Members = new List<Client>();
		public readonly List<KeyValuePair<Client, PhotonMessage>> Buffered = new List<KeyValuePair<Client, PhotonMessage>>();
	}

	readonly TcpListener Listener;
	readonly Thread AcceptThread;
	readonly object Gate = new object();
	readonly List<Client> Clients = new List<Client>();
	readonly List<RelayRoom> Rooms = new List<RelayRoom>();
	readonly Stopwatch Clock = Stopwatch.StartNew();
	volatile bool Stopped;

	/// <summary>
	/// The port it listens on (the one of the address, or a free one for port 0).
	/// </summary>
	public int Port
	{
		get { return ((IPEndPoint)Listener.LocalEndpoint).Port; }
	}

	/// <summary>
	/// Starts listening at the address (host:port of this machine) on a thread of its own.
	/// </summary>
	public PhotonRelay(string address)
	{
		Listener = new TcpListener(ResolveLoopback(address));
		Listener.Start();
		AcceptThread = new Thread(Accept) { IsBackground = true, Name = "PhotonRelay" };
		AcceptThread.Start();
	}

	/// <summary>
	/// The address of the setting, or the default one.
	/// </summary>
	public static string ConfiguredAddress()
	{
		string address = Environment.GetEnvironmentVariable(AddressSetting);
		return string.IsNullOrEmpty(address) ? DefaultAddress : address;
	}

	/// <summary>
	/// host:port as an end point of this machine; any other machine is refused.
	/// </summary>
	internal static IPEndPoint ResolveLoopback(string address)
	{
		int colon = address.LastIndexOf(':');
		int port;
		if (colon <= 0 || !int.TryParse(address.Substring(colon + 1), out port))
		{
			throw new ArgumentException(AddressSetting + " must be host:port, not '" + address + "'.");
		}
		foreach (IPAddress ip in Dns.GetHostAddresses(address.Substring(0, colon)))
		{
			if (IPAddress.IsLoopback(ip) && ip.AddressFamily == AddressFamily.InterNetwork)
			{
				return new IPEndPoint(ip, port);
			}
		}
		throw new ArgumentException(AddressSetting + " must name this machine (loopback), not '" + address + "'.");
	}

	/// <summary>
	/// Stops listening and drops every client.
	/// </summary>
	public void Dispose()
	{
		Stopped = true;
		Listener.Stop();
		lock (Gate)
		{
			foreach (Client client in Clients)
			{
				client.Tcp.Close();
			}
			Clients.Clear();
			Rooms.Clear();
		}
		AcceptThread.Join(2000);
	}

	void Accept()
	{
		while (!Stopped)
		{
			TcpClient tcp;
			try
			{
				tcp = Listener.AcceptTcpClient();
			}
			catch (SocketException)
			{
				return;
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			tcp.NoDelay = true;
			Client client = new Client { Tcp = tcp, Stream = tcp.GetStream() };
			lock (Gate)
			{
				Clients.Add(client);
				Send(client, new PhotonMessage(PhotonMessage.Code.Welcome, Clock.Elapsed.TotalSeconds));
				Send(client, RoomList());
			}
			new Thread(() => Serve(client)) { IsBackground = true, Name = "PhotonRelayClient" }.Start();
		}
	}

	void Serve(Client client)
	{
		try
		{
			PhotonMessage message;
			while ((message = PhotonMessage.Read(client.Stream)) != null)
			{
				lock (Gate)
				{
					Handle(client, message);
				}
			}
		}
		catch (IOException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
		finally
		{
			lock (Gate)
			{
				Drop(client);
			}
		}
	}

	void Handle(Client client, PhotonMessage message)
	{
		switch (message.Op)
		{
			case PhotonMessage.Code.CreateRoom:
			{
				string name = (string)message[0];
				if (string.IsNullOrEmpty(name))
				{
					name = Guid.NewGuid().ToString();
				}
				if (client.Room != null || Rooms.Exists(r => r.Name == name))
				{
					Send(client, new PhotonMessage(PhotonMessage.Code.Failed, (int)message.Op));
					return;
				}
				RelayRoom room = new RelayRoom
				{
					Name = name,
					MaxPlayers = (int)message[1],
					Open = (bool)message[2],
					Visible = (bool)message[3],
					Properties = (Hashtable)message[4],
					LobbyKeys = (string[])message[5],
				};
				Rooms.Add(room);
				Enter(client, room, true);
				return;
			}
			case PhotonMessage.Code.JoinRoom:
			{
				string name = (string)message[0];
				RelayRoom room = Rooms.Find(r => r.Name == name);
				if (client.Room != null || room == null || !CanEnter(room))
				{
					Send(client, new PhotonMessage(PhotonMessage.Code.Failed, (int)message.Op));
					return;
				}
				Enter(client, room, false);
				return;
			}
			case PhotonMessage.Code.JoinRandomRoom:
			{
				RelayRoom room = Rooms.Find(r => r.Visible && CanEnter(r));
				if (client.Room != null || room == null)
				{
					Send(client, new PhotonMessage(PhotonMessage.Code.Failed, (int)message.Op));
					return;
				}
				Enter(client, room, false);
				return;
			}
			case PhotonMessage.Code.SetRoom:
				if (client.Room != null)
				{
					client.Room.Open = (bool)message[0];
					client.Room.Visible = (bool)message[1];
					RoomChanged(client.Room);
				}
				return;
			case PhotonMessage.Code.Rpc:
			case PhotonMessage.Code.Instantiate:
				if (client.Room != null)
				{
					// The sender's actor id goes first; the client's values follow.
					object[] values = new object[message.Values.Length + 1];
					values[0] = client.ActorId;
					Array.Copy(message.Values, 0, values, 1, message.Values.Length);
					PhotonMessage passed = new PhotonMessage(message.Op, values);
					bool buffered = message.Op == PhotonMessage.Code.Instantiate || (bool)message[3];
					if (buffered)
					{
						client.Room.Buffered.Add(new KeyValuePair<Client, PhotonMessage>(client, passed));
					}
					foreach (Client member in client.Room.Members)
					{
						if (member != client)
						{
							Send(member, passed);
						}
					}
				}
				return;
		}
	}

	static bool CanEnter(RelayRoom room)
	{
		return room.Open && (room.MaxPlayers <= 0 || room.Members.Count < room.MaxPlayers);
	}

	/// <summary>
	/// The first player of a room is its master. The newcomer gets the room, everyone in it the new
	/// state, the others then hear of the newcomer, and the newcomer gets the buffered messages.
	/// </summary>
	void Enter(Client client, RelayRoom room, bool created)
	{
		client.Room = room;
		client.ActorId = room.NextActorId++;
		room.Members.Add(client);
		if (room.Members.Count == 1)
		{
			room.MasterId = client.ActorId;
		}
		Send(client, new PhotonMessage(PhotonMessage.Code.Joined, created, State(room, client)));
		RoomChanged(room);
		foreach (Client member in room.Members)
		{
			if (member != client)
			{
				Send(member, new PhotonMessage(PhotonMessage.Code.PlayerEntered, client.ActorId));
			}
		}
		foreach (KeyValuePair<Client, PhotonMessage> buffered in room.Buffered)
		{
			Send(client, buffered.Value);
		}
	}

	/// <summary>
	/// A client that went: its room forgets it and its buffered messages; an empty room is closed
	/// down, and when the master went the player who came first takes over. The others in the
	/// room get its new state, then hear who left.
	/// </summary>
	void Drop(Client client)
	{
		if (!Clients.Remove(client))
		{
			return;
		}
		client.Tcp.Close();
		RelayRoom room = client.Room;
		if (room == null)
		{
			return;
		}
		room.Members.Remove(client);
		room.Buffered.RemoveAll(b => b.Key == client);
		if (room.Members.Count == 0)
		{
			Rooms.Remove(room);
		}
		else if (room.MasterId == client.ActorId)
		{
			room.MasterId = room.Members[0].ActorId;
		}
		RoomChanged(room);
		foreach (Client member in room.Members)
		{
			Send(member, new PhotonMessage(PhotonMessage.Code.PlayerLeft, client.ActorId));
		}
	}

	/// <summary>
	/// The members get the room's new state, the clients in no room the new list.
	/// </summary>
	void RoomChanged(RelayRoom room)
	{
		foreach (Client member in room.Members)
		{
			Send(member, new PhotonMessage(PhotonMessage.Code.RoomState, State(room, member)));
		}
		PhotonMessage list = RoomList();
		foreach (Client client in Clients)
		{
			if (client.Room == null)
			{
				Send(client, list);
			}
		}
	}

	/// <summary>
	/// name, max players, open, visible, properties, lobby keys, master id, member ids, your id.
	/// </summary>
	static object[] State(RelayRoom room, Client to)
	{
		return new object[]
		{
			room.Name, room.MaxPlayers, room.Open, room.Visible, room.Properties, room.LobbyKeys,
			room.MasterId, room.Members.ConvertAll(m => m.ActorId).ToArray(), to.ActorId,
		};
	}

	/// <summary>
	/// The listed rooms: name, max players, open, player count and the properties shown in the lobby.
	/// </summary>
	PhotonMessage RoomList()
	{
		List<object> listed = new List<object>();
		foreach (RelayRoom room in Rooms)
		{
			if (!room.Visible)
			{
				continue;
			}
			Hashtable shown = new Hashtable();
			foreach (string key in room.LobbyKeys)
			{
				if (room.Properties.ContainsKey(key))
				{
					shown[key] = room.Properties[key];
				}
			}
			listed.Add(new object[] { room.Name, room.MaxPlayers, room.Open, room.Members.Count, shown });
		}
		return new PhotonMessage(PhotonMessage.Code.RoomList, new object[] { listed.ToArray() });
	}

	/// <summary>
	/// A client whose stream fails is dropped by its own reading thread.
	/// </summary>
	static void Send(Client client, PhotonMessage message)
	{
		try
		{
			message.Write(client.Stream);
		}
		catch (IOException)
		{
			client.Tcp.Close();
		}
		catch (ObjectDisposedException)
		{
		}
	}
}
