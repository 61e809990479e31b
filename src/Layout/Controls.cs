using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The navigation highlight of ControlNavigationHandler on GameCore.</summary>
	static void BuildNavigation(ControlNavigationHandler handler)
	{
	}

	/// <summary>The menu's control dialog prefabs (prefabDialogControl, prefabDialogControllerMapping).</summary>
	static void BuildControlPrefabs(MainMenuScene scene)
	{
	}
}
