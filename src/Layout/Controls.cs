using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The navigation highlight of ControlNavigationHandler on GameCore.</summary>
	static void BuildNavigation(ControlNavigationHandler handler)
	{
	}
}
