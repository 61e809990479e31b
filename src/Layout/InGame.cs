using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	static void BuildLoading()
	{
		SceneCanvas();
	}

	static void BuildGame()
	{
		SceneCanvas();
	}

	/// <summary>The DialogLoadingAd prefab that AdsManager opens for a foreground load.</summary>
	static BaseGameDialog BuildDialogLoadingAdPrefab()
	{
		return null;
	}
}
