/*
 * Passes the assigned sound clips to the main menu scene for playback, doing nothing when no scene
 * is set, and marks the logo as loaded before enabling the slide show.
 */
using UnityEngine;

public class MainMenuAnimator : MonoBehaviour
{
	public AudioClip flySfx;

	public AudioClip stMapSfx;

	public AudioClip hoodUpSfx;

	public AudioClip backgroundMusic;

	public MainMenuScene mainMenu;

	public SlideShowController slideShow;

	public void PlayFlySfx()
	{
		if (mainMenu != null)
		{
			mainMenu.PlaySfx(flySfx);
		}
	}

	public void PlayStMapSfx()
	{
		if (mainMenu != null)
		{
			mainMenu.PlaySfx(stMapSfx);
		}
	}

	public void PlayHoodUpSfx()
	{
		if (mainMenu != null)
		{
			mainMenu.PlaySfx(hoodUpSfx);
		}
	}

	public void PlayMusic()
	{
	}

	public void EnableSlideShow()
	{
		// The flag is set even when no slide show is assigned.
		GameConfigs.isLoadedLogo = true;
		if (slideShow != null)
		{
			slideShow.Enable = true;
		}
	}
}
