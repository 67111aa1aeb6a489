// Stand-in for the Photon networking library (not the library itself): the client's connection to the relay.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// A TCP connection to the relay. A thread of its own reads the messages into Inbox, which the
/// main thread empties on its frames; a null in Inbox means the connection was lost.
/// </summary>
internal sealed class PhotonLink
{
	const int ConnectTimeoutMs = 3000;

	public readonly ConcurrentQueue<PhotonMessage> Inbox = new ConcurrentQueue<PhotonMessage>();

	readonly TcpClient Tcp;
	readonly Stream Stream;
	volatile bool Closed;

	/// <summary>
	/// Connects to the relay at the address (host:port of this machine); throws when it can't.
	/// </summary>
	public PhotonLink(string address)
	{
		IPEndPoint endPoint = PhotonRelay.ResolveLoopback(address);
		Tcp = new TcpClient(endPoint.AddressFamily);
		Tcp.NoDelay = true;
		try
		{
			if (!Tcp.ConnectAsync(endPoint.Address, endPoint.Port).Wait(ConnectTimeoutMs))
			{
				Tcp.Close();
				throw new IOException("No answer from " + address + ".");
			}
		}
		catch (AggregateException e)
		{
			Tcp.Close();
			throw new IOException(e.InnerException.Message, e.InnerException);
		}
		Stream = Tcp.GetStream();
		new Thread(Receive) { IsBackground = true, Name = "PhotonLink" }.Start();
	}

	public void Send(PhotonMessage message)
	{
		if (Closed)
		{
			return;
		}
		try
		{
			message.Write(Stream);
		}
		catch (IOException)
		{
			// The reading thread reports the loss.
			Tcp.Close();
		}
		catch (ObjectDisposedException)
		{
		}
	}

	/// <summary>
	/// Ends the connection on purpose: no loss is reported.
	/// </summary>
	public void Close()
	{
		Closed = true;
		Tcp.Close();
	}

	void Receive()
	{
		try
		{
			PhotonMessage message;
			while ((message = PhotonMessage.Read(Stream)) != null)
			{
				Inbox.Enqueue(message);
			}
		}
		catch (IOException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
		if (!Closed)
		{
			Inbox.Enqueue(null);
		}
	}
}
