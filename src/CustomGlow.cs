/*
 * Repeatedly fades the Image on this object to full opacity and back, starting at once and then
 * every GLOW_INTERVAL seconds while the object is active in the hierarchy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CustomGlow : MonoBehaviour {

	public const int GLOW_INTERVAL = 120;	// Glow once every 120 seconds (2 minutes)
	public const float GLOW_DURATION = 1.5f;
	public const float ALPHA_STEP = 0.01f;

	// Use this for initialization
	void Start ()
	{
		InvokeRepeating("GlowButton", 0.0f, GLOW_INTERVAL);
	}
	
	private void GlowButton()
	{
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(GlowButtonRoutine());
		}
	}
	
	/// <summary>
	/// Each step changes alpha by 0.01 and waits 0.015 s, so a phase from 0 to 1 takes about 100
	/// steps, roughly 1.5 s. A wait lasts at least one frame, so at lower frame rates a phase takes
	/// longer. If alpha already starts at 1, the fade-in loop is skipped.
	/// </summary>
	IEnumerator GlowButtonRoutine()
	{
		Color mColor = gameObject.GetComponent<Image>().color;
		
		while (mColor.a < 1.0f)
		{
			mColor.a += ALPHA_STEP;
			gameObject.GetComponent<Image>().color = mColor;
			yield return new WaitForSeconds(GLOW_DURATION / 100.0f);
		}
		while (mColor.a > 0.0f)
		{
			mColor.a -= ALPHA_STEP;
			gameObject.GetComponent<Image>().color = mColor;
			yield return new WaitForSeconds(GLOW_DURATION / 100.0f);
		}
	}
}
