/*
 * Checks the menu's video and slideshow through VideoController, SlideShowController and
 * MainMenuScene, all found after the menu loads. Loads counts the log lines of the menu clip being
 * loaded, which the tests use to see each start of the clip. MediaPlayerCtrl.HostClipSeconds sets
 * the clip length, and InputHost supplies touches with pressure.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The menu video, the slideshow and the menu animator's events.</summary>
public class MenuVideoTests : GameTest
{
	VideoController video;
	SlideShowController slideShow;
	MainMenuScene scene;

	void StartMenu()
	{
		Start("MainMenu");
		video = Object.FindObjectOfType<VideoController>();
		slideShow = Object.FindObjectOfType<SlideShowController>();
		scene = Object.FindObjectOfType<MainMenuScene>();
	}

	int Loads()
	{
		// Counts exact log matches, so every load of this clip adds one.
		return EngineHost.Log.FindAll(l => l == "MediaPlayerCtrl: load Video/StartMenuVideo1.mp4").Count;
	}

	[Fact]
	public void MenuClipPlaysInSlideshowModeAndAgainAtItsEnd()
	{
		StartMenu();
		EngineHost.Run(1f, 0.25f);
		Assert.Equal(1, Loads());
		Assert.True(video.slideShowMovieRoot.activeSelf);
		Assert.False(video.hilightMovieRoot.activeSelf);
		Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, video.mediaPlayer.GetCurrentState());
		// In slideshow mode the clip is muted while the menu music plays at full volume.
		Assert.Equal(0f, video.mediaPlayer.GetVolume());
		Assert.Equal(1f, scene.musicSource.volume);
		Assert.False(GameConfigs.isLoadedLogo);

		// The clip ends after a second and loads again; the intro clip's events play their
		// sounds through the scene, then enable the slideshow and set the logo flag.
		EngineHost.Run(1.5f, 0.25f);
		Assert.Equal(2, Loads());
		Assert.Equal("HoodUp", scene.sfxSource.clip.name);
		Assert.True(GameConfigs.isLoadedLogo);
		Assert.True(slideShow.Enable);
	}

	[Fact]
	public void SlidesCrossFadeEveryPageWithoutRepeatAndEveryThirdChangePlaysTheClip()
	{
		// A 1000 s clip keeps its end, and the reload at that end, outside the test.
		MediaPlayerCtrl.HostClipSeconds = 1000f;
		StartMenu();
		// Enabled at 2 s by the intro event: changes at 7, 12, 17 ... s, each fade done 0.75 s later.
		EngineHost.Run(2.75f, 0.25f);
		Assert.True(slideShow.Enable);
		int loads = Loads();
		Sprite shown = slideShow.foregroundImage.sprite;
		for (int change = 1; change <= 6; change++)
		{
			// From 2.75 s, 4 s later is 6.75 s, just before the change at 7 s; one more second
			// reaches 7.75 s, when the 0.75 s fade is done.
			EngineHost.Run(4f, 0.25f);
			Sprite behind = slideShow.backgroundImage.sprite;
			Assert.Same(shown, slideShow.foregroundImage.sprite);
			EngineHost.Run(1f, 0.25f);
			// Every third change keeps both images and loads the clip instead.
			if (change % 3 == 0)
			{
				Assert.Same(shown, slideShow.foregroundImage.sprite);
				Assert.Same(behind, slideShow.backgroundImage.sprite);
				Assert.Equal(++loads, Loads());
				continue;
			}
			// On other changes, a different sprite is in front at full alpha, the old one sits
			// behind at zero, and the clip is not loaded.
			Assert.NotSame(shown, slideShow.foregroundImage.sprite);
			Assert.Same(shown, slideShow.backgroundImage.sprite);
			Assert.Equal(1f, slideShow.foregroundImage.canvasRenderer.GetAlpha());
			Assert.Equal(0f, slideShow.backgroundImage.canvasRenderer.GetAlpha());
			Assert.Equal(loads, Loads());
			shown = slideShow.foregroundImage.sprite;
		}
	}

	void Touch(float pressure)
	{
		InputHost.SetTouches(new Touch { fingerId = 3, phase = TouchPhase.Began, pressure = pressure, maximumPossiblePressure = 2f });
	}

	[Fact]
	public void HardPressHighlightsTheClipAndReleaseReturnsToTheSlideshow()
	{
		MediaPlayerCtrl.HostClipSeconds = 1000f;
		InputHost.TouchPressureSupported = true;
		StartMenu();
		EngineHost.Run(2f, 0.25f);
		GameObject item = slideShow.slideShowItems[0].gameObject;
		PointerEventData pointer = new PointerEventData(EventSystem.current) { pointerId = 3 };

		// A light press (0.5 of the maximum) keeps the slideshow.
		Touch(1f);
		ExecuteEvents.Execute(item, pointer, ExecuteEvents.pointerDownHandler);
		EngineHost.Run(0.5f, 0.25f);
		Assert.Equal(VideoController.VideoMode.SlideShow, video.Mode);

		// 1.4 of a maximum of 2 is 0.7, enough to switch to highlight mode: the clip loops at full
		// volume, the music is silenced, the slideshow is off and a vibration of 1001 is recorded.
		Touch(1.4f);
		EngineHost.Run(0.5f, 0.25f);
		Assert.Equal(VideoController.VideoMode.Highlight, video.Mode);
		Assert.True(video.hilightMovieRoot.activeSelf);
		Assert.False(video.slideShowMovieRoot.activeSelf);
		Assert.True(video.Loop);
		Assert.Equal(1f, video.mediaPlayer.GetVolume());
		Assert.Equal(0f, scene.musicSource.volume);
		Assert.False(slideShow.Enable);
		Assert.Contains(1001, TouchPressureHelper.HostVibrations);

		InputHost.ClearTouches();
		// Clearing the touches and sending pointer up returns to the slideshow, with the clip
		// muted and no longer looping.
		ExecuteEvents.Execute(item, pointer, ExecuteEvents.pointerUpHandler);
		EngineHost.Run(1f, 0.25f);
		Assert.Equal(VideoController.VideoMode.SlideShow, video.Mode);
		Assert.False(video.Loop);
		Assert.Equal(0f, video.mediaPlayer.GetVolume());
		Assert.Equal(1f, scene.musicSource.volume);
		Assert.True(slideShow.Enable);
	}

	[Fact]
	public void SoundSettingOffSilencesTheMusicAndTheClipStaysMuted()
	{
		// With the sound setting at 0, the music is silent and the clip stays muted while it
		// plays.
		PlayerPrefs.SetInt("SoundSetting", 0);
		StartMenu();
		EngineHost.Run(1f, 0.25f);
		Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, video.mediaPlayer.GetCurrentState());
		Assert.Equal(0f, scene.musicSource.volume);
		Assert.Equal(0f, video.mediaPlayer.GetVolume());
	}
}
