using UnityEngine;

public static partial class GameLayout
{
	static void BuildAgeGate()
	{
		SceneCanvas();
	}

	static void BuildMainMenu()
	{
		SceneCanvas();
	}

	static void BuildLoading()
	{
		SceneCanvas();
	}

	static void BuildGame()
	{
		SceneCanvas();
	}
}
