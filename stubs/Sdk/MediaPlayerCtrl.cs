// Stand-in for Easy Movie Texture's MediaPlayerCtrl: a video stand-in. Load raises OnReady on a later
// frame (and plays if m_bAutoPlay), Play shows the first frame on the next frame, the clip runs for
// HostClipSeconds of game time, then OnEnd fires (and it starts again if m_bLoop). Each Load is logged; nothing is drawn.
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY = 0, READY = 1, END = 2, PLAYING = 3, PAUSED = 4, STOPPED = 5, ERROR = 6 }

	public enum MEDIAPLAYER_ERROR
	{
		MEDIA_ERROR_IO = -1004,
		MEDIA_ERROR_UNKNOWN = 1,
	}

	public delegate void VideoEnd();
	public delegate void VideoReady();
	public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);
	public delegate void VideoFirstFrameReady();

	public static float HostClipSeconds = 1f;

	public string m_strFileName;
	public bool m_bAutoPlay = true;
	public bool m_bLoop = false;

	public VideoReady OnReady;
	public VideoEnd OnEnd;
	public VideoError OnVideoError;
	public VideoFirstFrameReady OnVideoFirstFrameReady;

	private MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
	private int loadFrame = -1;
	private bool firstFramePending;
	private float position;
	private float volume = 1f;

	void Start()
	{
		if (!string.IsNullOrEmpty(m_strFileName) && loadFrame < 0 && state == MEDIAPLAYER_STATE.NOT_READY) Load(m_strFileName);
	}

	public void Load(string strFileName)
	{
		m_strFileName = strFileName;
		Debug.Log("MediaPlayerCtrl: load " + strFileName);
		state = MEDIAPLAYER_STATE.NOT_READY;
		position = 0f;
		firstFramePending = false;
		loadFrame = Time.frameCount;
	}

	public void Play()
	{
		if (state == MEDIAPLAYER_STATE.READY || state == MEDIAPLAYER_STATE.STOPPED || state == MEDIAPLAYER_STATE.END)
		{
			position = 0f;
			firstFramePending = true;
			state = MEDIAPLAYER_STATE.PLAYING;
		}
		else if (state == MEDIAPLAYER_STATE.PAUSED)
		{
			state = MEDIAPLAYER_STATE.PLAYING;
		}
	}

	public void Pause()
	{
		if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED;
	}

	public void Stop()
	{
		if (state == MEDIAPLAYER_STATE.PLAYING || state == MEDIAPLAYER_STATE.PAUSED) state = MEDIAPLAYER_STATE.STOPPED;
		position = 0f;
	}


	public void SetVolume(float fVolume) { volume = Mathf.Clamp01(fVolume); }
	public float GetVolume() { return volume; }
	public MEDIAPLAYER_STATE GetCurrentState() { return state; }

	void Update()
	{
		if (loadFrame >= 0 && Time.frameCount > loadFrame)
		{
			loadFrame = -1;
			if (!ClipExists(m_strFileName))
			{
				state = MEDIAPLAYER_STATE.ERROR;
				Debug.LogError("MediaPlayerCtrl: cannot open " + m_strFileName);
				if (OnVideoError != null) OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_IO, MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
				return;
			}
			state = MEDIAPLAYER_STATE.READY;
			if (OnReady != null) OnReady();
			if (m_bAutoPlay && state == MEDIAPLAYER_STATE.READY) Play();
			return;
		}
		if (state != MEDIAPLAYER_STATE.PLAYING) return;
		if (firstFramePending)
		{
			firstFramePending = false;
			if (OnVideoFirstFrameReady != null) OnVideoFirstFrameReady();
			return;
		}
		// Position grows by Time.deltaTime, so a Time.timeScale of zero freezes the clip here,
		// while the native player keeps its own clock.
		position += Time.deltaTime;
		if (position >= HostClipSeconds)
		{
			state = MEDIAPLAYER_STATE.END;
			if (OnEnd != null) OnEnd();
			if (m_bLoop && state == MEDIAPLAYER_STATE.END) Play();
		}
	}

	private static bool ClipExists(string path)
	{
		if (string.IsNullOrEmpty(path)) return false;
		string root = EngineHost.ResourcesFolder;
		// A path containing "://", or an unset resources folder, counts as present without a
		// check, so such a load never raises OnVideoError here.
		if (string.IsNullOrEmpty(root) || path.Contains("://")) return true;
		return File.Exists(Path.Combine(root, path)) || File.Exists(Path.Combine(root, "StreamingAssets", path));
	}
}
