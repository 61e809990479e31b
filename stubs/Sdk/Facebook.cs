// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): initialises, logs in a local user
// and shares the invite link, each answering on a later frame. HostCancel makes the user cancel.
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface IShareResult : IResult { string PostId { get; } }
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }

	public class AccessToken
	{
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public static AccessToken CurrentAccessToken { get; internal set; }
		internal AccessToken(string token, string userId) { TokenString = token; UserId = userId; }
	}

	internal class Result : IShareResult, ILoginResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }
		public string PostId { get; set; }
		public AccessToken AccessToken { get; set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool HostCancel;
		public static string HostUserId = "local-fb-user-1";
		public static readonly List<string> HostShared = new List<string>();

		public static void HostReset()
		{
			IsInitialized = false; HostCancel = false; HostUserId = "local-fb-user-1"; HostShared.Clear();
			AccessToken.CurrentAccessToken = null;
		}

		public static void Init(InitDelegate onInitComplete = null)
		{
			MainThreadDispatcher.Post(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null) onInitComplete();
			});
		}



		public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			MainThreadDispatcher.Post(() =>
			{
				Result r = new Result();
				if (!IsInitialized) r.Error = "FB not initialized";
				else if (HostCancel) { r.Cancelled = true; r.RawResult = "{\"cancelled\":true}"; }
				else
				{
					HostShared.Add(contentURL != null ? contentURL.ToString() : "");
					r.PostId = HostShared.Count.ToString();
					r.RawResult = "{\"postId\":\"" + r.PostId + "\"}";
				}
				Debug.Log("Facebook: share " + contentURL + " " + (r.Error ?? (r.Cancelled ? "cancelled" : "ok")));
				if (callback != null) callback(r);
			});
		}
	}
}
