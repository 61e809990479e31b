/*
 * Plays the intro movie full screen and then asks SplashScene to leave for the next scene.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour {
	
	public SplashScene SplashScene;
	int count = 0;

	bool finishplayvideo = false;

	// Use this for initialization
	void Start () 
	{
	}
	
	public void GoToNextScene () 
	{
		PhoenixDebug.LogError ("PHX - INTRO VIDEO FINISHED");
		SplashScene.ContinueToMainMenu();
	}

	public void PlayIntroVideo()
	{
		Handheld.PlayFullScreenMovie("Dorbetor_720.mp4", Color.black, FullScreenMovieControlMode.Hidden);
		count = 0;
		finishplayvideo = true;
	}
	
	void Update()
	{
		if(finishplayvideo)
		{
			// count++ compares before it increments, so after PlayIntroVideo resets it to 0, the
			// test fails at 0 and 1 and passes at 2, which moves on in the third Update.
			if(count++ >= 2)
			{
				finishplayvideo = false;
				GoToNextScene();
			}
		}
	}
	
	IEnumerator StartVideo()
	{
        Handheld.PlayFullScreenMovie("Dorbetor_720.mp4", Color.black, FullScreenMovieControlMode.Hidden);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		GoToNextScene();
	}
}
