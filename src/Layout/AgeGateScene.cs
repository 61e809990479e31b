using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	static void BuildAgeGate()
	{
		SceneCanvas();
	}

	/// <summary>The keypad age gate dialog prefab of the main menu (MainMenuScene.prefabAgeGate).</summary>
	static void BuildAgeGatePrefab(MainMenuScene scene)
	{
	}
}
