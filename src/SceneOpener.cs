using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scene switch that scenes call: goes through the SceneController when there is one, so that
/// it knows a load is under way, else straight to SceneManager.
/// </summary>
public class SceneOpener : MonoBehaviour
{
	public void OpenScene(string sceneName)
	{
		SceneController controller = FindObjectOfType<SceneController>();
		if (controller != null)
		{
			controller.OpenScene(sceneName);
		}
		else
		{
			SceneManager.LoadScene(sceneName);
		}
	}
}
