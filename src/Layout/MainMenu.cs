using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	static void BuildMainMenu()
	{
		GameObject canvas = SceneCanvas();
		MainMenuScene scene = canvas.AddComponent<MainMenuScene>();
		BuildMainMenuMedia(scene, canvas.transform);
		BuildAgeGatePrefab(scene);
		BuildControlPrefabs(scene);
		BuildPurchasePrefabs(scene);
	}
}
