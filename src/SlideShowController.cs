using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using InControl;

public class SlideShowController : MonoBehaviour
{
	public Image foregroundImage;
	public Image backgroundImage;
	public Sprite[] allSprites;

	public float timePerPage = 5f;
	public float fadeTime = 0.5f;
	
	float currentTime;

	public Image blurImage;
	public VideoController videoController;

	private int currentTouchID = -1;

	public SlideShowItem[] slideShowItems;

	private int slideShowCount;
	private const int MAX_SLIDESHOW_COUNT = 2;

	public Animator mainMenu_fadeInAnimator;

	bool isEnable = false;

	private List<Sprite> remainSprites;

	// Use this for initialization
	void Start ()
	{
		if (videoController != null)
		{
			videoController.onMoviePlay += onMoviePlay;
			videoController.onMoviePlayEnd += onMoviePlayEnd;
			videoController.PlayMovie (VideoController.VideoMode.SlideShow);
		}

		foreach (SlideShowItem item in slideShowItems)
		{
			item.onDeepTouch = onDeepTouch;
			item.onDeepTouchReleased = onDeepTouchReleased;
		}
	}

	void Update ()
	{
		updateDeepTouch (Time.deltaTime);

		if (!Enable)
		{
			return;
		}

		currentTime += Time.deltaTime;
		if (currentTime >= timePerPage)
		{
			currentTime = 0f;
			StartCoroutine (ShowNextSlide ());
		}
	}

	void OnDestroy ()
	{
		if (videoController != null)
		{
			videoController.onMoviePlay -= onMoviePlay;
			videoController.onMoviePlayEnd -= onMoviePlayEnd;
		}
	}

	public bool Enable
	{
		get {
			return isEnable;
		}

		set {
			if (value)
			{
				isEnable = true;
				currentTime = 0f;
				mainMenu_fadeInAnimator.StopPlayback ();
			}
			else
			{
				isEnable = false;
			}
		}
	}

	void updateBlurEffect (float size, float vibrancy)
	{
	}

	void updateDeepTouch (float deltaTime)
	{
		if (currentTouchID >= 0)
		{
			if (TouchPressureHelper.Instance.touchPressureSupported)
			{
				if (TouchPressureHelper.Instance.isPressed(currentTouchID))
				{
					float pressure = TouchPressureHelper.Instance.getPressure(currentTouchID);
					float percent = pressure / TouchPressureHelper.Instance.getMaximumPossiblePressure(currentTouchID);
#if UNITY_EDITOR
					string txt = "setDeepTouch: ";

					txt += "pressure=" + pressure + 
						", maximumPossiblePressure=" + TouchPressureHelper.Instance.getMaximumPossiblePressure(currentTouchID) + 
						"percent=" + percent;
					Debug.Log (txt);
#endif

					if (percent > 0.6f)
					{
						if (!videoController.IsPlaying)
						{
							videoController.PlayMovie (VideoController.VideoMode.SlideShow);
						}
						if (videoController.Mode != VideoController.VideoMode.Highlight)
						{
							isEnable = false;
							videoController.Loop = true;
							videoController.ChangeMode(VideoController.VideoMode.Highlight);
						}

						float blurSize = percent*2f;
						updateBlurEffect (blurSize, 0f);
						TouchPressureHelper.touch3DVibrate(1001);
						videoController.mediaPlayer.SetVolume(1f);
					}
				}
				else
				{
					isEnable = true;
					videoController.Loop = false;
					videoController.ChangeMode(VideoController.VideoMode.SlideShow);
					currentTouchID = -1;
					updateBlurEffect (0f, 0f);
				}
			}
		}
	}

	void onDeepTouch (SlideShowItem sender, int pointerID, float ratio)
	{
		if (!Enable)
		{
			return;
		}

		currentTouchID = pointerID;
	}

	void onDeepTouchReleased (SlideShowItem sender, int pointerID)
	{
		
	}

	IEnumerator ShowNextSlide()
	{
		if (slideShowCount >= MAX_SLIDESHOW_COUNT)
		{
			videoController.PlayMovie (VideoController.VideoMode.SlideShow);
			slideShowCount = 0;
			yield break;
		}

		slideShowCount++;

		if (remainSprites == null || remainSprites.Count == 0)
		{
			remainSprites = new List<Sprite>(allSprites);
			remainSprites.Remove (foregroundImage.sprite);
		}
		
		int nextIndex = Random.Range (0, remainSprites.Count);
		Sprite nextSprite = remainSprites[nextIndex];
		PhoenixDebug.Log ("SlideShow", "ShowNextSlide " + nextSprite.name);

		backgroundImage.sprite = nextSprite;
		
		backgroundImage.CrossFadeAlpha (1f, fadeTime, true);
		foregroundImage.CrossFadeAlpha (0f, fadeTime, true);

		remainSprites.Remove (backgroundImage.sprite);

		yield return new WaitForSeconds (fadeTime + 0.01f);
		
		Image tmp = backgroundImage;
		backgroundImage = foregroundImage;
		foregroundImage = tmp;
	}

	void onMoviePlay ()
	{
	}
	
	void onMoviePlayEnd ()
	{
		videoController.StopMovie ();
		isEnable = true;
		videoController.PlayMovie (VideoController.VideoMode.SlideShow);
	}
}
