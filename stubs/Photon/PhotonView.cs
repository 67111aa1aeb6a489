// Stand-in for the Photon networking library (not the library itself): networked objects and their RPCs.
using System;

/// <summary>
/// Who an RPC reaches: the other clients of the room; a buffered one also those who join later.
/// </summary>
public enum PhotonTargets
{
	Others,
	OthersBuffered,
}

/// <summary>
/// Marks a method that an RPC may call.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

/// <summary>
/// Identifies a networked GameObject by viewID: PhotonNetwork.Instantiate gives the copies on
/// every client of the room the same ids.
/// </summary>
public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID;

	/// <summary>
	/// Calls the [PunRPC] method methodName on the components of the view with this viewID on the
	/// other clients.
	/// </summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, target, parameters);
	}
}
