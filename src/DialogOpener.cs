using UnityEngine;

/// <summary>
/// Opens dialog prefabs on top of the current scene (GameManager.DIALOG_OPENER).
/// </summary>
public class DialogOpener
{
	private GameManager gameManager;

	public DialogOpener(GameManager manager)
	{
		gameManager = manager;
	}

	/// <summary>
	/// Instantiates the prefab under the current scene's canvas (the container fills its [Inject]
	/// fields before Awake), pushes it on the scene's stack, calls OnLoaded(data) and OnOpen(data)
	/// and makes it the navigation state. Returns the new dialog, or null without a scene.
	/// </summary>
	public BaseGameDialog OpenDialog(BaseGameDialog prefab, string data = null)
	{
		if (prefab == null)
		{
			Debug.LogError("DialogOpener: no dialog prefab given");
			return null;
		}
		BaseGameScene scene = gameManager.CurrentScene;
		if (scene == null)
		{
			Debug.LogError("DialogOpener: no scene to open " + prefab.name + " on");
			return null;
		}

		scene.BeforeDialogOpen();

		Transform parent = scene.canvas != null ? scene.canvas.transform : scene.transform;
		GameObject go = Object.Instantiate(prefab.gameObject, parent);
		// Named as its prefab, which is the state name the navigation file knows it by.
		go.name = prefab.name;
		PhoenixDebug.Log("DIALOG", "open " + go.name + " on " + scene.name);
		go.SetActive(true);
		BaseGameDialog dialog = go.GetComponent<BaseGameDialog>();
		dialog.SetGameManager(gameManager);

		// A dialog may close itself while it wakes up (or in OnLoaded/OnOpen).
		if (!dialog.isClosed)
		{
			scene.PushDialog(dialog);
			dialog.OnLoaded(data);
		}
		if (!dialog.isClosed)
		{
			dialog.OnOpen(data);
		}
		scene.AfterDialogOpen(dialog);
		return dialog;
	}
}
