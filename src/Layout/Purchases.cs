using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The menu's purchase dialog prefabs (remove ads, the premium offer).</summary>
	static void BuildPurchasePrefabs(MainMenuScene scene)
	{
	}
}
