using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	static void BuildMainMenu()
	{
		SceneCanvas();
	}
}
