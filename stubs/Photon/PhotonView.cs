// Stand-in for the Photon networking library (not the library itself): networked objects and their RPCs.
using System;

/// <summary>
/// Who an RPC reaches. All* run on this client too; Others only reach other clients, and there are
/// none in this process.
/// </summary>
public enum PhotonTargets
{
	All,
	Others,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
}

/// <summary>
/// Marks a method that an RPC may call.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

/// <summary>
/// Handed as the last argument to an RPC method that declares it.
/// </summary>
public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView photonView)
	{
		this.sender = sender;
		this.timestamp = timestamp;
		this.photonView = photonView;
	}
}

/// <summary>
/// Identifies a networked GameObject by viewID. Views placed in a scene have owner id 0 and belong
/// to the master client; PhotonNetwork.Instantiate gives the copies the local player as owner.
/// </summary>
public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID;
	internal int OwnerId;

	public PhotonPlayer owner
	{
		get { return PhotonNetwork.FindPlayer(OwnerId); }
	}

	public bool isMine
	{
		get { return OwnerId == 0 ? PhotonNetwork.isMasterClient : OwnerId == PhotonNetwork.player.ID; }
	}

	/// <summary>
	/// Calls the [PunRPC] method methodName on the components of every view with this viewID.
	/// </summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, target, parameters);
	}
}
