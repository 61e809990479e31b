/*
 * Builds the main menu's media under the menu canvas. It makes a menu rect that leaves a 120-unit
 * strip at the top, and a horizontally scrolling cross-promotion bar with its item prefab. It also
 * builds a menu video with slideshow and highlight roots, and an animator that holds four blank
 * clips. A slideshow with three blank sprites is cross-linked to the video and the animator. Timed
 * Invoke calls then drive the animator's intro steps.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class GameLayout
{
	/// <summary>The menu's cross-promotion bar, video, slideshow and animator, under the menu canvas.</summary>
	static void BuildMainMenuMedia(MainMenuScene scene, Transform canvas)
	{
		// The menu's own rect, which the bar leaves room for at the top.
		RectTransform menuRect = Node("MainMenuDorbetor", canvas).GetComponent<RectTransform>();
		// The anchors stretch the rect over the whole canvas, and offsetMax pulls its top edge 120
		// units down; on a canvas 1920 units tall, the rect is 1800 units tall.
		menuRect.anchorMin = Vector2.zero;
		menuRect.anchorMax = Vector2.one;
		menuRect.offsetMax = new Vector2(0f, -120f);

		CrossPromoManager crossPromo = Node<CrossPromoManager>("CrossPromoManager", canvas);
		crossPromo.mainMenuDorbetor = menuRect;
		CrossPromoPane pane = Node<CrossPromoPane>("CrossPromoBar", canvas);
		// The bar scrolls only horizontally.
		pane.scrollrect = pane.gameObject.AddComponent<ScrollRect>();
		pane.scrollrect.horizontal = true;
		pane.scrollrect.vertical = false;
		pane.content = Node("Content", pane.transform).transform;
		// The cast works because Node gives every node a RectTransform.
		pane.scrollrect.content = (RectTransform)pane.content;
		pane.prefabCrossPromoItem = EngineHost.BuildPrefab("CrossPromoItem", item =>
		{
			// Each promo item's AnimatedImage draws into the Image on the same object.
			item.AddComponent<AnimatedImage>().image = item.AddComponent<Image>();
		});
		crossPromo.pane = pane;

		VideoController video = Node<VideoController>("MenuVideo", canvas);
		video.mediaPlayer = video.gameObject.AddComponent<MediaPlayerCtrl>();
		// Autoplay is off, so the menu video waits for VideoController to start it.
		video.mediaPlayer.m_bAutoPlay = false;
		video.movieOnMainMenu = true;
		video.movieName = "Video/StartMenuVideo1.mp4";
		video.scene = scene;
		video.slideShowMovieRoot = Node("SlideShowMovieRoot", video.transform);
		video.hilightMovieRoot = Node("HighlightMovieRoot", video.transform);
		// The movie's RawImage sits under the slideshow root, not under the highlight root.
		video.movieTexture = Node<RawImage>("MovieTexture", video.slideShowMovieRoot.transform);

		MainMenuAnimator animator = Node<MainMenuAnimator>("MainMenuAnimator", canvas);
		animator.flySfx = BlankClip("Fly");
		animator.stMapSfx = BlankClip("StMap");
		animator.hoodUpSfx = BlankClip("HoodUp");
		animator.backgroundMusic = BlankClip("MainMenuMusic");
		animator.mainMenu = scene;

		SlideShowController slideShow = Node<SlideShowController>("SlideShow", canvas);
		slideShow.allSprites = new Sprite[3];
		for (int i = 0; i < slideShow.allSprites.Length; i++)
		{
			Texture2D texture = new Texture2D(4, 4);
			slideShow.allSprites[i] = Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			// Sprites are named Slide1 to Slide3, one more than the array index.
			slideShow.allSprites[i].name = "Slide" + (i + 1);
		}
		slideShow.backgroundImage = Node<Image>("Background", slideShow.transform);
		slideShow.foregroundImage = Node<Image>("Foreground", slideShow.transform);
		// The foreground starts on the first slide.
		slideShow.foregroundImage.sprite = slideShow.allSprites[0];
		slideShow.blurImage = Node<Image>("Blur", slideShow.transform);
		slideShow.slideShowItems = new[] { Node<SlideShowItem>("SlideShowItem", slideShow.transform) };
		slideShow.slideShowItems[0].gameObject.AddComponent<Image>();
		slideShow.videoController = video;
		// The Animator sits on the MainMenuAnimator's object; the next line links the animator
		// back to the slideshow, so each holds the other.
		slideShow.mainMenu_fadeInAnimator = animator.gameObject.AddComponent<Animator>();
		animator.slideShow = slideShow;

		// The intro clip's animation events, at their times (the Animator stand-in plays nothing).
		animator.Invoke("PlayFlySfx", 0.5f);
		// Invoke finds these by method name on MainMenuAnimator, so each string must match a
		// method there exactly; the delays are 0.5, 1, 1.5 and 2 seconds.
		animator.Invoke("PlayStMapSfx", 1f);
		animator.Invoke("PlayHoodUpSfx", 1.5f);
		animator.Invoke("EnableSlideShow", 2f);
	}
}
