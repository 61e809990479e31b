using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes by name over SceneManager and keeps the scene script of the scene that is showing.
/// Sits on GameCore, which survives scene loads, and is bound in the container as ISceneController.
/// </summary>
public class SceneController : MonoBehaviour, ISceneController
{
	private BaseGameScene currentGameScene;
	private bool isLoading = false;

	public BaseGameScene CurrentGameScene
	{
		get
		{
			if (isLoading)
			{
				return null;
			}
			if (currentGameScene == null)
			{
				currentGameScene = FindObjectOfType<BaseGameScene>();
			}
			return currentGameScene;
		}
	}

	void OnEnable()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDisable()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		isLoading = false;
		currentGameScene = null;
	}

	/// <summary>
	/// Opens the scene in place of the one that is showing.
	/// </summary>
	public void OpenScene(string sceneName)
	{
		PhoenixDebug.Log("SCENE", "OpenScene " + sceneName);
		isLoading = true;
		currentGameScene = null;
		SceneManager.LoadScene(sceneName);
	}

	public void ChangeScene(string sceneName)
	{
		OpenScene(sceneName);
	}
}
