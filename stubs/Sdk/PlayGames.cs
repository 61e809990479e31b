// Stand-in for Google Play Games / Google sign-in (GooglePlayGames.PlayGamesPlatform): signs in a
// local player on a later frame and gives a server auth code for the maker's cloud sign-in.
using System;
using UniRx;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform instance;
		private static int signIns;

		public static bool HostSignInFails;
		public static string HostPlayerId = "local-player-1";

		private bool authenticated;
		private string authCode;

		public static PlayGamesPlatform Instance
		{
			get { if (instance == null) instance = new PlayGamesPlatform(); return instance; }
		}

		public static PlayGamesPlatform Activate() { return Instance; }

		public void Authenticate(Action<bool> callback, bool silent = false)
		{
			Debug.Log("PlayGames: Authenticate" + (silent ? " (silent)" : ""));
			MainThreadDispatcher.Post(() =>
			{
				if (HostSignInFails)
				{
					authenticated = false;
					authCode = null;
				}
				else
				{
					authenticated = true;
					signIns++;
					authCode = "local:" + HostPlayerId + ":" + signIns;
				}
				if (callback != null) callback(authenticated);
			});
		}

		public string GetServerAuthCode() { return authenticated ? authCode : null; }


		public static void HostReset()
		{
			instance = null;
			signIns = 0;
			HostSignInFails = false;
			HostPlayerId = "local-player-1";
		}
	}
}
