// Stand-in for the Photon networking library (not the library itself): a player in a room.

/// <summary>
/// A client in a room. ID is its number in the room (-1 while in none), given by the relay.
/// </summary>
public class PhotonPlayer
{
	public int ID { get; internal set; }
	public readonly bool isLocal;

	internal PhotonPlayer(bool local)
	{
		ID = -1;
		isLocal = local;
	}
}
