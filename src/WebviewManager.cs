using System;
using System.Collections;
using UnityEngine;
using CaldeZa;

/// <summary>
/// The maker's web pages: the links of the news, contact, legal and country regulation pages on
/// the config host, and the in-app page, which opens the URL and shows the loading icon until the
/// page is up. The page stays open until Hide, or until the player returns to the app.
/// </summary>
public class WebviewManager : MonoBehaviour
{
	/// <summary>
	/// Called with true when a page starts loading and with false when it has loaded or closed.
	/// </summary>
	public Action<bool> onEnableIconLoading;

	private bool isShowing = false;
	private bool isIconLoadingShown = false;
	private Action onPageClosed;

	private static string ConfigUrl
	{
		get
		{
			return "https://" + PhoenixSDK.BASE_SERVER_PROD + "/" + PhoenixSDK.BASE_CONFIG + "/";
		}
	}

	public string LinkNews
	{
		get { return ConfigUrl + "news.html"; }
	}

	public string LinkContact
	{
		get { return ConfigUrl + "contact.html"; }
	}

	public string LinkLegalFeedIndex
	{
		get { return ConfigUrl + "legal.txt"; }
	}

	public string LinkCountryRegulationIndex
	{
		get { return ConfigUrl + "country_regulation.txt"; }
	}

	/// <summary>
	/// Opens url as the in-app page over area. The page brings its own close button and
	/// background, so showCloseButton and transparent only go to the log. onClosed runs once when
	/// the page closes; onLoaded gets the url once the page is up.
	/// </summary>
	public void Show(string url, RectTransform area, bool showLoadingIcon, bool showCloseButton, bool transparent,
		Action onClosed, Action<string> onLoaded)
	{
		if (string.IsNullOrEmpty(url))
		{
			PhoenixDebug.LogError("WEBVIEW", "Show - no url");
			if (onClosed != null)
			{
				onClosed();
			}
			return;
		}
		// A page that is still open is closed first, so each onClosed runs once.
		if (isShowing)
		{
			Hide();
		}

		PhoenixDebug.Log("WEBVIEW", "Show " + url + " (area " + (area != null ? area.name : "none")
			+ ", close button " + showCloseButton + ", transparent " + transparent + ")");
		isShowing = true;
		onPageClosed = onClosed;
		if (showLoadingIcon)
		{
			SetIconLoading(true);
		}
		Application.OpenURL(url);
		StartCoroutine(PageLoaded(url, onLoaded));
	}

	/// <summary>
	/// The page is up one frame after it was opened.
	/// </summary>
	private IEnumerator PageLoaded(string url, Action<string> onLoaded)
	{
		yield return null;
		if (!isShowing)
		{
			yield break;
		}
		SetIconLoading(false);
		if (onLoaded != null)
		{
			onLoaded(url);
		}
	}

	public void Hide()
	{
		if (!isShowing)
		{
			return;
		}
		PhoenixDebug.Log("WEBVIEW", "Hide");
		isShowing = false;
		StopAllCoroutines();
		SetIconLoading(false);

		Action closed = onPageClosed;
		onPageClosed = null;
		if (closed != null)
		{
			closed();
		}
	}

	/// <summary>
	/// The page is shown outside the app: coming back to the app closes it.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (!pause && isShowing)
		{
			Hide();
		}
	}

	private void SetIconLoading(bool status)
	{
		if (status == isIconLoadingShown)
		{
			return;
		}
		isIconLoadingShown = status;
		if (onEnableIconLoading != null)
		{
			onEnableIconLoading(status);
		}
	}
}
