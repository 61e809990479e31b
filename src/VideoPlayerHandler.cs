using UnityEngine;

/// <summary>
/// Plays the logo clip through the media player; isvideoplayEnd turns true at its end (or at once
/// when there is no clip, or on an error).
/// </summary>
public class VideoPlayerHandler : MonoBehaviour
{
	public MediaPlayerCtrl mediaPlayer;
	public string videoName;

	public bool isvideoplayEnd { get; private set; }

	public void PlayVideo()
	{
		isvideoplayEnd = false;
		if (mediaPlayer == null || string.IsNullOrEmpty(videoName))
		{
			isvideoplayEnd = true;
			return;
		}
		mediaPlayer.OnReady = OnVideoReady;
		mediaPlayer.OnEnd = OnVideoEnd;
		mediaPlayer.OnVideoError = OnVideoError;
		mediaPlayer.Load(videoName);
	}

	void OnVideoReady()
	{
		mediaPlayer.Play();
	}

	void OnVideoEnd()
	{
		isvideoplayEnd = true;
	}

	void OnVideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
	{
		PhoenixDebug.Log("Video", "Logo video error " + errorCode + " " + errorCodeExtra);
		isvideoplayEnd = true;
	}
}
