// Stand-in for the Photon networking library (not the library itself): its property table.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>
	/// Room and player properties. Reading a key that is not there gives null.
	/// </summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}
	}
}
