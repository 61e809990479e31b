using UnityEngine;

/// <summary>
/// The game side of the emulator core in the "Game" scene: runs the loaded ROM's clock while not
/// paused, pauses and resumes it, and rewinds it by GameConfigs.rewindDuration seconds.
/// </summary>
public class PhoenixManager : MonoBehaviour
{
	private bool isPaused = false;
	private float playTime = 0f;

	void Start()
	{
		GameManager gameManager = FindObjectOfType<GameManager>();
		PhoenixDebug.Log("PHX", "Emulator start: mode=" + (gameManager != null ? gameManager.ModePlay.ToString() : null) + " rom=" + GameConfigs.selectedRomName + " save=" + (GameSave.Instance != null ? GameSave.Instance.CurFilePath : null));
	}

	void Update()
	{
		if (!isPaused)
		{
			playTime += Time.deltaTime;
		}
	}

	public bool IsPauseGame()
	{
		return isPaused;
	}

	public void PauseGame()
	{
		isPaused = true;
	}

	public void ResumeGame()
	{
		isPaused = false;
	}

	/// <summary>
	/// Rewinds the emulation by the rewind duration (not before its start).
	/// </summary>
	public void PlayReWindVideo()
	{
		playTime = Mathf.Max(0f, playTime - GameConfigs.rewindDuration);
		PhoenixDebug.Log("PHX", "Rewind to " + playTime + " s");
	}
}
