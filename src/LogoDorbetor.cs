/*
 * Runs the loading screen. It starts the logo video and waits for the video handler to report its
 * end, then swaps the logo for a background and a progress slider. The slider target is
 * GameConfigs.countProcessInit times a step of 1/fullValue, where fullValue is 5 when online and 2
 * when offline. lerp eases toward that target for about one second and re-schedules process until
 * the target reaches 1 or 40 seconds have passed, then sets GameConfigs.isInitGameCompleted.
 * Separately, music clips can be swapped with a mixer-snapshot fade down and up.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;
using UnityEngine.UI;
public class LogoDorbetor : MonoBehaviour {
    public VideoPlayerHandler videoPlayerHandler;
   public GameObject go_LogoDorbetor;
    public GameObject go_BG;

	public AudioSource audioSource;
    
    public AudioMixerSnapshot volumeDown;

    public AudioMixerSnapshot volumeUp;
    bool isTransition = false;

	public Slider slider;
	[SerializeField] int fullValue;
	[SerializeField] float currentValue = 0;
	float step = 0;
	public GameObject go_Slider;
	System.DateTime start;
    public float fadeTime = 0.3f;
	// Use this for initialization
	void Start () 
	{
		start =	System.DateTime.Now;
        this.videoPlayerHandler.PlayVideo();

		if(Application.internetReachability != NetworkReachability.NotReachable)
			fullValue = 5;
		else fullValue =2;
		
		// With 5 steps, each counted init process adds 0.2, so five fill the bar; offline, two
		// processes fill it.
		step = 1.0f/fullValue;

		StartCoroutine(processSlider());
    }
    void OnDestroy()
    {
        StopAllCoroutines();
        CancelInvoke();
    }

    IEnumerator processSlider()
	{
        yield return new WaitUntil (() => 
		    {
                return videoPlayerHandler.isvideoplayEnd == true;
		    }
		);
        go_LogoDorbetor.SetActive (false);
		go_BG.SetActive(true);
		go_Slider.SetActive(true);
		Invoke("process", 0);
	}

	void process ()
	{
		currentValue = GameConfigs.countProcessInit*step;
		StartCoroutine(lerp());
	}

	IEnumerator lerp ()
	{
        float timeElapsed = 0;

        while (timeElapsed < 1)
        {
            timeElapsed += Time.deltaTime;

            slider.value = Mathf.Lerp (slider.value, currentValue, timeElapsed);
            yield return null;
        }
    	// The whole time since the start, so that past 40 s the init counts as complete.
    	if((System.DateTime.Now - start).TotalSeconds > 40)
    	{
    		GameConfigs.isInitGameCompleted = true;
            yield break;
        }
    	else if(currentValue < 1)
        {
        if(slider.value >= 0.8f)
        {
            // Near the end of the bar, hold until the stored CompletedCreateGif flag is nonzero or
            // GameConfigs.isNotCompletedCrossPromo becomes true.
            while (PlayerPrefs.GetInt("CompletedCreateGif",0) == 0 && GameConfigs.isNotCompletedCrossPromo == false)
            {
                yield return null;
            }
        }
        Invoke("process",0);
        }
        else
        {
            GameConfigs.isInitGameCompleted = true;
        }
	}
    public void PlayMusic(AudioClip sound) {
        if(isTransition) {
            // A fade that is still running is stopped by name before the new one starts, which
            // works only because the coroutine is started with its string name.
            StopCoroutine("Coroutine_PlaySoundBackground");
        }
        StartCoroutine("Coroutine_PlaySoundBackground", sound);
    }

    protected IEnumerator Coroutine_PlaySoundBackground(AudioClip sound) {
        WaitForSeconds s = new WaitForSeconds(fadeTime);
        isTransition = true;

        FadeDown(fadeTime);
        yield return s;
        audioSource.Stop();
        audioSource.clip = sound;
        audioSource.Play();
        FadeUp(fadeTime);
        yield return s;

        isTransition = false;
    }

    public void FadeUp(float fadeTime) {
        volumeUp.TransitionTo(fadeTime);
    }

    public void FadeDown(float fadeTime) {
        volumeDown.TransitionTo(fadeTime);
    }

    public void SetMusicValue (float value)
	{
        int sound = PlayerPrefs.GetInt("SoundSetting", 1);
        if (sound == 1)
        {
            audioSource.volume = value;
        }
        else
        {
            audioSource.volume = 0;
        }
    }
}
