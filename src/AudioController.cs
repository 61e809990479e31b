using UnityEngine;

/// <summary>
/// Plays the UI sound effects (one clip per SFX_ID) on its audio source. Sits on GameCore.
/// </summary>
public class AudioController : MonoBehaviour
{
	public AudioSource sfxSource;

	/// <summary>
	/// Clips indexed by SFX_ID.
	/// </summary>
	public AudioClip[] sfxClips;

	private static AudioController instance;

	void Awake()
	{
		instance = this;
		if (sfxSource == null)
		{
			sfxSource = GetComponent<AudioSource>();
		}
	}

	public static void PlaySfx(SFX_ID id)
	{
		if (instance == null || instance.sfxSource == null || instance.sfxClips == null)
		{
			return;
		}
		int index = (int)id;
		if (index >= instance.sfxClips.Length || instance.sfxClips[index] == null)
		{
			return;
		}
		instance.sfxSource.clip = instance.sfxClips[index];
		instance.sfxSource.Play();
		Debug.Log("[Audio] " + id);
	}
}
