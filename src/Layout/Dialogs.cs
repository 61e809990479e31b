using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The dialog prefabs that GameManager opens.</summary>
	static void BuildDialogPrefabs(GameManager gameManager)
	{
	}

	/// <summary>The menu's own dialog prefabs (settings, email, start game, save/load, sign-in, ...).</summary>
	static void BuildMenuDialogPrefabs(MainMenuScene scene)
	{
	}
}
