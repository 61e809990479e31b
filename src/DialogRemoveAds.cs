using System;
using UnityEngine;

/// <summary>
/// Offers removing the ads in this game or in all games.
/// </summary>
public class DialogRemoveAds : BaseGameDialog
{
	/// <summary>
	/// The "this game" button; hidden when this game is already ad-free.
	/// </summary>
	public GameObject goButtonThisGame;

	public Action RemoveAdsAllGames;

	private Action<int> removeAdsThisGame;

	public void setRemoveAdsAction(Action<int> action)
	{
		removeAdsThisGame = action;
	}

	public override void OnOpen(string data)
	{
		base.OnOpen(data);
		if (goButtonThisGame != null && AccountManager.Instance != null)
		{
			goButtonThisGame.SetActive(!AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame));
		}
	}

	public void OnRemoveAdsThisGameClicked()
	{
		if (removeAdsThisGame != null)
		{
			removeAdsThisGame(GameConfigs.indexGame);
		}
	}

	public void OnRemoveAdsAllGamesClicked()
	{
		if (RemoveAdsAllGames != null)
		{
			RemoveAdsAllGames();
		}
	}
}
