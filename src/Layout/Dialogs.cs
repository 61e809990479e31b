using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The dialog prefabs that GameManager opens.</summary>
	static void BuildDialogPrefabs(GameManager gameManager)
	{
	}
}
