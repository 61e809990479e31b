/*
 * Shares the game's invite on Facebook. OnInvite checks the age policy and connectivity, starts
 * the SDK when it is not yet initialised, and then ShareInvite splits the SDK's invite string into
 * a title and a link and posts it. The isInviting flag blocks overlapping invites from the moment
 * the checks pass until the share result arrives or a step fails.
 */
using System;
using UnityEngine;
using Zenject;
using CaldeZa;
using Facebook.Unity;

/// <summary>
/// Invites friends through Facebook: shares the game's invite link (PhoenixSDK) with the invite
/// text, starting the Facebook SDK first when needed.
/// </summary>
public class FacebookManager : MonoBehaviour
{
	[Inject]
	protected PhoenixSDK _phoenixSDK;

	[Inject]
	protected GameManager _gameManager;

	private bool isInviting = false;

	public void OnInvite()
	{
		if (!AgeGatePolicy.IsSocialNetworksAvailable)
		{
			PhoenixDebug.Log("FACEBOOK", "OnInvite - social networks are not available for this player");
			return;
		}
		// When NetworkManager is absent, the connectivity check is skipped. When offline, the
		// no-internet dialog's retry calls OnInvite again from the start.
		if (NetworkManager.Instance != null && !NetworkManager.Instance.IsConnect)
		{
			GameManager gm = GetGameManager();
			if (gm != null)
			{
				gm.CreateNoInternetDialog(string.Empty, OnInviteRetry);
			}
			return;
		}
		if (isInviting)
		{
			return;
		}
		// Every failure path and OnShareResult clear this flag; if it stayed set, no later invite
		// could start.
		isInviting = true;

		if (!FB.IsInitialized)
		{
			FB.Init(OnInitComplete);
		}
		else
		{
			ShareInvite();
		}
	}

	private void OnInviteRetry(string data)
	{
		OnInvite();
	}

	private void OnInitComplete()
	{
		if (!FB.IsInitialized)
		{
			PhoenixDebug.LogError("FACEBOOK", "OnInvite - Facebook did not start");
			isInviting = false;
			return;
		}
		ShareInvite();
	}

	private void ShareInvite()
	{
		if (_phoenixSDK == null)
		{
			_phoenixSDK = FindObjectOfType<PhoenixSDK>();
		}
		if (_phoenixSDK == null)
		{
			PhoenixDebug.LogError("FACEBOOK", "OnInvite - no PhoenixSDK");
			isInviting = false;
			return;
		}

		// The SDK gives the invite text followed by the link: the link is shared, the text is its
		// title.
		string invite = _phoenixSDK.GenerateLinkInviteFriend();
		int linkStart = invite.IndexOf("https://", StringComparison.Ordinal);
		if (linkStart < 0)
		{
			linkStart = invite.IndexOf("http://", StringComparison.Ordinal);
		}
		if (linkStart < 0)
		{
			PhoenixDebug.LogError("FACEBOOK", "OnInvite - no link in: " + invite);
			isInviting = false;
			return;
		}
		string title = invite.Substring(0, linkStart).Trim();
		string link = invite.Substring(linkStart).Trim();

		// A missing or non-absolute image URL leaves photo null, so the link is shared without an
		// image.
		Uri photo = null;
		if (!string.IsNullOrEmpty(GameConfigs.FacebookAppImageURL))
		{
			Uri.TryCreate(GameConfigs.FacebookAppImageURL, UriKind.Absolute, out photo);
		}

		PhoenixDebug.Log("FACEBOOK", "OnInvite - sharing " + link);
		FB.ShareLink(new Uri(link), title, string.Empty, photo, OnShareResult);
	}

	private void OnShareResult(IShareResult result)
	{
		isInviting = false;
		if (result == null)
		{
			PhoenixDebug.LogError("FACEBOOK", "OnInvite - no result");
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			PhoenixDebug.LogError("FACEBOOK", "OnInvite - error: " + result.Error);
		}
		else if (result.Cancelled)
		{
			PhoenixDebug.Log("FACEBOOK", "OnInvite - cancelled");
		}
		else
		{
			PhoenixDebug.Log("FACEBOOK", "OnInvite - shared, post " + result.PostId);
		}
	}

	private GameManager GetGameManager()
	{
		return MyClasses.MyUtilities.FindBeside(this, ref _gameManager);
	}
}
