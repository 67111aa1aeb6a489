// Stand-in for the Photon networking library (not the library itself): base classes for the game's networked scripts.

namespace Photon
{
	/// <summary>
	/// A MonoBehaviour that reaches the PhotonView of its GameObject.
	/// </summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}

	/// <summary>
	/// The callbacks this stand-in sends by name, as overridable methods. By default a callback does
	/// nothing: a script overrides the ones it needs.
	/// </summary>
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToPhoton() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnReceivedRoomListUpdate() { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPhotonCreateRoomFailed() { }
		public virtual void OnPhotonJoinRoomFailed() { }
		public virtual void OnPhotonRandomJoinFailed() { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnDisconnectedFromPhoton() { }
	}
}
