using UnityEngine;

/// <summary>
/// "A new version is available": its button opens the store page. It cannot be closed; the back key
/// on the main menu quits while it is up.
/// </summary>
public class DialogForceUpdate : BaseGameDialog
{
	/// <summary>
	/// PlayerPrefs key set to 1 when the server reports a newer version.
	/// </summary>
	public const string KEY_IS_NEW_VERSION_AVAILABLE = "KEY_IS_NEW_VERSION_AVAILABLE";

	public override void OnOpen(string data)
	{
		base.OnOpen(data);
		CanBeClosedByPhysicalBackBtn = false;
		CanBeClosedIndirectly = false;
	}

	public void OnUpdateClicked()
	{
		Application.OpenURL(GameManager.StorePageUrl);
	}
}
