// Stand-in for the Photon networking library (not the library itself): a player in a room.

/// <summary>
/// A client in a room. ID is its number in the room (-1 while in none); only the local player runs
/// code in this process, remote ones are added by tests.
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
