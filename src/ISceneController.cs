/// <summary>
/// Scene changes of the game (bound in the container; SceneController implements it).
/// </summary>
public interface ISceneController
{
	/// <summary>
	/// The scene script of the scene that is showing; null while a scene is being loaded.
	/// </summary>
	BaseGameScene CurrentGameScene { get; }

	void ChangeScene(string sceneName);
}
