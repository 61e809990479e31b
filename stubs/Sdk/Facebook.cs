// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): initialises and shares the invite
// link, each answering on a later frame.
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
	}

	public interface IShareResult : IResult { string PostId { get; } }

	internal class Result : IShareResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string PostId { get; set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static readonly List<string> HostShared = new List<string>();

		public static void HostReset()
		{
			IsInitialized = false; HostShared.Clear();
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
				// No dialog is shown, so Cancelled stays false and every share after Init
				// succeeds, whereas the SDK's share dialog lets the user cancel.
				Result r = new Result();
				if (!IsInitialized) r.Error = "FB not initialized";
				else
				{
					HostShared.Add(contentURL != null ? contentURL.ToString() : "");
					r.PostId = HostShared.Count.ToString();
				}
				Debug.Log("Facebook: share " + contentURL + " " + (r.Error ?? (r.Cancelled ? "cancelled" : "ok")));
				if (callback != null) callback(r);
			});
		}
	}
}
