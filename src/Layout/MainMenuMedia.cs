using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The menu's cross-promotion bar, video, slideshow and animator, under the menu canvas.</summary>
	static void BuildMainMenuMedia(MainMenuScene scene, Transform canvas)
	{
	}
}
