// Stand-in for the engine's social platform (sign-in and achievements; not the service itself): the user stays signed out.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly ILocalUser SignedOutUser = new SignedOutLocalUser();

		public static ILocalUser localUser
		{
			get { return SignedOutUser; }
		}

		/// <summary>
		/// Signed out, nothing is reported: the callback gets false.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Achievement " + achievementID + " (" + progress + "%) not reported: signed out.");
			callback(false);
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("Achievements UI: no one is signed in.");
		}

		private sealed class SignedOutLocalUser : ILocalUser
		{
			public bool authenticated
			{
				get { return false; }
			}

			public string userName
			{
				get { return string.Empty; }
			}

			public string id
			{
				get { return string.Empty; }
			}

			public bool underage
			{
				get { return false; }
			}

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("Sign-in is not available: signed out.");
				callback(false);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
		bool underage { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IScore
	{
		string userID { get; }
		int rank { get; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public static class GameCenterPlatform
	{
		public static bool DefaultAchievementCompletionBanner;

		/// <summary>
		/// Only keeps the value: nothing is shown.
		/// </summary>
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
			DefaultAchievementCompletionBanner = value;
		}
	}
}
