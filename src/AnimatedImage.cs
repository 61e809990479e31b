using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Zenject;

/// <summary>
/// One cross-promotion slot: first an empty placeholder of the promo's size, then its GIF frames
/// looped on the Image. A click opens the promo's store link.
/// </summary>
public class AnimatedImage : MonoBehaviour, IPointerClickHandler
{
	// Used for a frame that has no delay of its own.
	private const float DEFAULT_FRAME_DELAY = 0.1f;

	[Inject]
	protected AnalyticsManager analyticsManager;

	public Image image;

	private readonly List<Sprite> sprites = new List<Sprite>();
	private readonly List<float> delays = new List<float>();
	private int frameIndex;
	private float frameTime;
	private CrossPromoObject data;
	private bool hasReportedCompleted = false;

	void Awake()
	{
		if (image == null)
		{
			image = GetComponent<Image>();
		}
	}

	/// <summary>
	/// Sizes the slot to width x height and leaves it empty until Play.
	/// </summary>
	public void setEmptyItem(int width, int height)
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		if (rectTransform != null)
		{
			rectTransform.sizeDelta = new Vector2(width, height);
		}
		if (image != null)
		{
			image.sprite = null;
		}
	}

	/// <summary>
	/// Starts looping the frames of gif and keeps promo for the click; tells manager once that this
	/// slot is done, also when there are no frames or they cannot be shown.
	/// </summary>
	public void Play(Gif gif, CrossPromoObject promo, CrossPromoManager manager)
	{
		data = promo;
		sprites.Clear();
		delays.Clear();
		frameIndex = 0;
		frameTime = 0f;
		try
		{
			if (gif != null && gif.Frames != null)
			{
				foreach (GifFrame frame in gif.Frames)
				{
					if (frame == null || frame.Texture == null)
					{
						continue;
					}
					Texture2D texture = frame.Texture;
					sprites.Add(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
					delays.Add(frame.Delay > 0f ? frame.Delay : DEFAULT_FRAME_DELAY);
				}
			}
			if (sprites.Count > 0 && image != null)
			{
				image.sprite = sprites[0];
			}
		}
		catch (Exception e)
		{
			PhoenixDebug.LogError("CrossPromo", "AnimatedImage cannot show " + (promo != null ? promo.gifName : null) + ": " + e.Message);
		}
		finally
		{
			if (!hasReportedCompleted)
			{
				hasReportedCompleted = true;
				if (manager != null)
				{
					manager.completedCreatedGif();
				}
			}
		}
	}

	void Update()
	{
		if (sprites.Count < 2 || image == null)
		{
			return;
		}
		frameTime += Time.deltaTime;
		while (frameTime >= delays[frameIndex])
		{
			frameTime -= delays[frameIndex];
			frameIndex = (frameIndex + 1) % sprites.Count;
			image.sprite = sprites[frameIndex];
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (data == null || string.IsNullOrEmpty(data.storeLink))
		{
			return;
		}
		if (analyticsManager == null)
		{
			analyticsManager = FindObjectOfType<AnalyticsManager>();
		}
		if (analyticsManager != null)
		{
			analyticsManager.sendAppsFlyerAdClickEvent(data.ad_id);
		}
		Application.OpenURL(data.storeLink);
	}
}
