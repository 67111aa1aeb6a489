// Stand-in for the Photon networking library (not the library itself): a message between a client and the relay.
using System;
using System.Collections.Generic;
using System.IO;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// One message between a client and the relay: an operation and its values, sent as a frame of a
/// length and the bytes. Values are null, bool, int, float, double, string, Vector3, Quaternion,
/// string[], int[], object[] and Hashtable; an enum goes as its number.
/// </summary>
internal sealed class PhotonMessage
{
	public enum Code : byte
	{
		// Client to relay.
		CreateRoom,
		JoinRoom,
		JoinRandomRoom,
		SetRoom,
		Rpc,
		Instantiate,
		// Relay to client.
		Welcome,
		RoomList,
		Joined,
		Failed,
		RoomState,
		PlayerEntered,
		PlayerLeft,
	}

	// A frame longer than this is taken for a broken stream.
	const int MaxFrame = 1 << 20;

	public readonly Code Op;
	public readonly object[] Values;

	public PhotonMessage(Code op, params object[] values)
	{
		Op = op;
		Values = values;
	}

	public object this[int index]
	{
		get { return Values[index]; }
	}

	public void Write(Stream stream)
	{
		MemoryStream body = new MemoryStream();
		using (BinaryWriter w = new BinaryWriter(body))
		{
			w.Write((byte)Op);
			WriteValue(w, Values);
		}
		byte[] bytes = body.ToArray();
		byte[] length = BitConverter.GetBytes(bytes.Length);
		stream.Write(length, 0, 4);
		stream.Write(bytes, 0, bytes.Length);
		stream.Flush();
	}

	/// <summary>
	/// The next message, or null at the end of the stream.
	/// </summary>
	public static PhotonMessage Read(Stream stream)
	{
		byte[] length = ReadExactly(stream, 4);
		if (length == null)
		{
			return null;
		}
		int size = BitConverter.ToInt32(length, 0);
		if (size <= 0 || size > MaxFrame)
		{
			throw new IOException("Bad frame length " + size);
		}
		byte[] bytes = ReadExactly(stream, size);
		if (bytes == null)
		{
			throw new IOException("The stream ended inside a frame.");
		}
		using (BinaryReader r = new BinaryReader(new MemoryStream(bytes)))
		{
			Code op = (Code)r.ReadByte();
			return new PhotonMessage(op, (object[])ReadValue(r));
		}
	}

	static byte[] ReadExactly(Stream stream, int count)
	{
		byte[] buffer = new byte[count];
		int done = 0;
		while (done < count)
		{
			int n = stream.Read(buffer, done, count - done);
			if (n <= 0)
			{
				return null;
			}
			done += n;
		}
		return buffer;
	}

	static void WriteValue(BinaryWriter w, object value)
	{
		if (value != null && value.GetType().IsEnum)
		{
			value = Convert.ToInt32(value);
		}
		switch (value)
		{
			case null: w.Write('n'); break;
			case bool b: w.Write('b'); w.Write(b); break;
			case int i: w.Write('i'); w.Write(i); break;
			case float f: w.Write('f'); w.Write(f); break;
			case double d: w.Write('d'); w.Write(d); break;
			case string s: w.Write('s'); w.Write(s); break;
			case Vector3 v: w.Write('v'); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
			case Quaternion q: w.Write('q'); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
			case string[] strings:
				w.Write('S');
				w.Write(strings.Length);
				foreach (string s in strings)
				{
					w.Write(s);
				}
				break;
			case int[] ints:
				w.Write('I');
				w.Write(ints.Length);
				foreach (int i in ints)
				{
					w.Write(i);
				}
				break;
			case object[] values:
				w.Write('a');
				w.Write(values.Length);
				foreach (object item in values)
				{
					WriteValue(w, item);
				}
				break;
			case Hashtable table:
				w.Write('h');
				w.Write(table.Count);
				foreach (KeyValuePair<object, object> pair in table)
				{
					WriteValue(w, pair.Key);
					WriteValue(w, pair.Value);
				}
				break;
			default:
				throw new ArgumentException("A " + value.GetType().Name + " can't be sent.");
		}
	}

	static object ReadValue(BinaryReader r)
	{
		char tag = r.ReadChar();
		switch (tag)
		{
			case 'n': return null;
			case 'b': return r.ReadBoolean();
			case 'i': return r.ReadInt32();
			case 'f': return r.ReadSingle();
			case 'd': return r.ReadDouble();
			case 's': return r.ReadString();
			case 'v': return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			case 'q': return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			case 'S':
			{
				string[] strings = new string[r.ReadInt32()];
				for (int i = 0; i < strings.Length; i++)
				{
					strings[i] = r.ReadString();
				}
				return strings;
			}
			case 'I':
			{
				int[] ints = new int[r.ReadInt32()];
				for (int i = 0; i < ints.Length; i++)
				{
					ints[i] = r.ReadInt32();
				}
				return ints;
			}
			case 'a':
			{
				object[] values = new object[r.ReadInt32()];
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = ReadValue(r);
				}
				return values;
			}
			case 'h':
			{
				Hashtable table = new Hashtable();
				int count = r.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					object key = ReadValue(r);
					table[key] = ReadValue(r);
				}
				return table;
			}
			default:
				throw new IOException("Unknown value tag " + (int)tag);
		}
	}
}
