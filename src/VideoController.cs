/*
 * Plays a video through MediaPlayerCtrl in one of two layouts. SlideShow puts it under the
 * slideshow root with the video muted and the music up; Highlight puts it under the highlight root
 * with the video sound on and the scene music off. PlayMovie sets the layout, then a coroutine
 * fades the texture out, loads the file and hooks the player callbacks. OnVideoReady shows and
 * starts the video, and OnVideoEnd clears IsPlaying, raises onMoviePlayEnd and unhooks the
 * callbacks, so each play needs a fresh PlayMovie.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class VideoController : MonoBehaviour
{
    public MediaPlayerCtrl mediaPlayer;
    
    public bool movieOnMainMenu;
    public string movieName;
    public RawImage movieTexture;
    public GameObject slideShowMovieRoot;
    public GameObject hilightMovieRoot;

    public BaseGameScene scene;
    public LogoDorbetor sceneLogo;
    public bool isLogoDorbetor;

    public enum VideoMode
    {
        SlideShow,
        Highlight
    }

    public delegate void OnMoviePlay();
    public delegate void OnMoviePlayEnd();

    public event OnMoviePlay onMoviePlay;
    public event OnMoviePlayEnd onMoviePlayEnd;

    public VideoMode Mode
    {
        get;
        internal set;
    }
    
    public bool IsPlaying
    {
        get;
        internal set;
    }

    public bool Loop
    {
        get{ return mediaPlayer.m_bLoop; }
        set{ mediaPlayer.m_bLoop = value; }
    }

    void OnVideoReady()
    {
        if (slideShowMovieRoot != null)
        {
            slideShowMovieRoot.SetActive(true);
        }
        PhoenixDebug.Log("Video","OnVideoReady");
        mediaPlayer.Play();

        movieTexture.CrossFadeAlpha (1f, 1f, true);

        if (onMoviePlay != null)
        {
            onMoviePlay ();
        }

		// The clip is only heard in highlight mode and only when the stored sound setting is 1, which
		// is also the default; the slideshow keeps it muted under the scene music.
		if (Mode == VideoMode.Highlight && PlayerPrefs.GetInt("SoundSetting", 1) == 1)
		{
			mediaPlayer.SetVolume (1f);
		}
		else
		{
			mediaPlayer.SetVolume (0f);
		}
    }

    void OnVideoEnd()
    {
        PhoenixDebug.Log("Video", "OnVideoEnd");
        IsPlaying = false;
        if (onMoviePlayEnd != null)
        {
            onMoviePlayEnd();
        }
        // These are cleared after onMoviePlayEnd runs, yet a handler that calls PlayMovie still
        // gets callbacks, because routine_movie_play sets them one frame later.
        mediaPlayer.OnReady = null;
        mediaPlayer.OnEnd = null;
        mediaPlayer.OnVideoError = null;
        mediaPlayer.OnVideoFirstFrameReady = null;
    }

    void OnVideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
    {
        IsPlaying = false;
        PhoenixDebug.Log("Video", "OnVideoError");
    }

    void Awake()
    {
        IsPlaying = false;
    }
    private void loadVideoName()
    {
        // indexGame is zero-based here, so index 0 gives Video/StartMenuVideo1.mp4.
        movieName = string.Format("Video/StartMenuVideo{0}.mp4", GameConfigs.indexGame +1);
    }

    // Use this for initialization
    void Start ()
    {
    	if (slideShowMovieRoot != null)
    	{
    		slideShowMovieRoot.SetActive(false);
    	}
    	
    	if (hilightMovieRoot != null)
    	{
    		hilightMovieRoot.SetActive(false);
    	}
    }

    public void ChangeMode (VideoMode mode)
    {
    	switch (mode)
    	{
    		case VideoMode.SlideShow:
    		{
    			slideShowMovieRoot.SetActive(true);

    			hilightMovieRoot.SetActive(false);
    			movieTexture.transform.SetParent(slideShowMovieRoot.transform);
			    mediaPlayer.SetVolume(0f);
			    // The logo scene uses LogoDorbetor's music control instead of the scene's, and
			    // SetMusicValue still mutes when the stored sound setting is off.
			    if(isLogoDorbetor)
			    {
                    sceneLogo.SetMusicValue(1f);
			    }
			    else
			    {
				    scene.SetMusicVolume(1f);
			    }

    		}
    		break;

    		case VideoMode.Highlight:
    		{
    			slideShowMovieRoot.SetActive(false);
    			hilightMovieRoot.SetActive(true);
    			movieTexture.transform.SetParent(hilightMovieRoot.transform);
    		    mediaPlayer.SetVolume(1f);
			    scene.SetMusicVolume(0f);

    		}
    		break;
    	}
    	
    	Mode = mode;
    }

    public void PlayMovie(VideoMode mode = VideoMode.SlideShow)
    {
    	// With no movie name nothing changes, not even the layout or IsPlaying.
    	if (string.IsNullOrEmpty(movieName))
    	{
    		return;
    	}

    	ChangeMode (mode);

        StartCoroutine(routine_movie_play(movieName));
    }

    public void StopMovie()
    {
        // Stopping all coroutines also cancels a load that is still waiting for its frame.
        StopAllCoroutines();
        mediaPlayer.Stop();
        IsPlaying = false;
        slideShowMovieRoot.SetActive(false);
        hilightMovieRoot.SetActive(false);
    }

    IEnumerator routine_movie_play(string in_filename)
    {
    	IsPlaying = true;
    	
    	if (slideShowMovieRoot != null)
    	{
    		slideShowMovieRoot.SetActive(false);
    	}

        // The texture stays hidden while loading, and OnVideoReady fades it back in over one
        // second.
        movieTexture.CrossFadeAlpha(0f, 0.1f, true);
        yield return null;

        mediaPlayer.Load(in_filename);

        mediaPlayer.OnReady = OnVideoReady;
        mediaPlayer.OnVideoFirstFrameReady =() => { movieTexture.color = Color.white; };
        mediaPlayer.OnEnd = OnVideoEnd;
        mediaPlayer.OnVideoError = OnVideoError;

        yield return null;
    }
}
