// Stand-in for the CloudOnce sign-in and leaderboard service (not the service itself): no one ever signs in.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Trollpants.CloudOnce
{
	public static class Cloud
	{
		public static bool IsSignedIn
		{
			get { return false; }
		}

		/// <summary>
		/// The service is not there: the sign-in fails (callback with false).
		/// </summary>
		public static void SignIn(bool loadFromCloud = true, Action<bool> callback = null)
		{
			Debug.Log("Cloud sign-in is not available: signed out.");
			if (callback != null)
			{
				callback(false);
			}
		}

		public static class Leaderboards
		{
			public static void ShowOverlay(string leaderboardId)
			{
				Debug.Log("Leaderboard " + leaderboardId + ": no one is signed in.");
			}
		}
	}

	/// <summary>
	/// A leaderboard of the game's: signed out, it loads no scores.
	/// </summary>
	public class CloudLeaderboard
	{
		private readonly string Id;

		internal CloudLeaderboard(string id)
		{
			Id = id;
		}

		public void LoadScores(Action<IScore[]> callback)
		{
			Debug.Log("Leaderboard " + Id + ": no one is signed in, no scores.");
			callback(new IScore[0]);
		}
	}
}

namespace Trollpants.CloudOnce.QuickStart
{
	/// <summary>
	/// The game's leaderboards.
	/// </summary>
	public static class Leaderboards
	{
		public static readonly CloudLeaderboard MultiplayerScores = new CloudLeaderboard("MultiplayerScores");
	}

	/// <summary>
	/// Marks the GameObject whose scripts use the sign-in service; the game only checks that it is
	/// there and enabled.
	/// </summary>
	public class InitializeCloudOnce : MonoBehaviour
	{
	}
}
