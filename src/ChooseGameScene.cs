using UnityEngine.UI;

/// <summary>
/// Scene script of a game chooser; GameSceneComponent updates its no-ads button.
/// </summary>
public class ChooseGameScene : BaseGameScene
{
	public Button btnNoAds;
}
