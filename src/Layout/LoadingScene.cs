using System.Collections;
using UnityEngine;

/// <summary>
/// Scene script of the "Loading" scene: the emulator and the ROM load while it shows, then it opens
/// the "Game" scene.
/// </summary>
public class LoadingScene : MonoBehaviour
{
	public SceneOpener sceneOpener;
	public float loadingSeconds = 1f;

	IEnumerator Start()
	{
		yield return new WaitForSeconds(loadingSeconds);
		sceneOpener.OpenScene("Game");
	}
}
