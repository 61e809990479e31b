/*
 * Builds components through EngineHost.Build and advances them with fixed EngineHost frames, then
 * checks the sprite, texture or colour they show. The components covered are MyImageLoader texture
 * sharing, MyImageController sprite lists, LoadingEffect stepping, CustomGlow fading and
 * EnumParser lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Image loading, the loading effect, the glow and the enum parser.</summary>
public class ComponentsTests : GameTest
{
	/// <summary>
	/// Every loader here points at the same path, so they all compete for one texture.
	/// </summary>
	const string LogoPath = "Textures/MainMenu/Logo.png";

	/// <summary>A loader as a scene holds it: its fields are set before its Awake.</summary>
	static MyImageLoader Loader(LoaderType type, bool needCall = false)
	{
		MyImageLoader loader = null;
		EngineHost.Build(() =>
		{
			GameObject go = new GameObject("Loader");
			// An IMAGE loader needs an Image; every other type gets a SpriteRenderer. Shown reads
			// them in the same way.
			if (type == LoaderType.IMAGE) go.AddComponent<Image>(); else go.AddComponent<SpriteRenderer>();
			loader = go.AddComponent<MyImageLoader>();
			loader.m_Type = type;
			loader.m_Path = LogoPath;
			loader.m_NeedCall = needCall;
		});
		return loader;
	}

	static Texture2D Shown(MyImageLoader loader)
	{
		Image image = loader.GetComponent<Image>();
		return image != null ? image.sprite.texture : loader.GetComponent<SpriteRenderer>().sprite.texture;
	}

	[Fact]
	public void GameCoreLoadsTheControllerSpritesInFileOrder()
	{
		Zenject.StubContainer.Clear();
		GameLayout.CreateGameCore();
		MyImageController images = MyImageController.Instance;
		Dictionary<string, List<Sprite>> lists = new Dictionary<string, List<Sprite>>
		{
			{ "Arcade", images.m_ListSpriteArcade }, { "Modern", images.m_ListSpriteModern }, { "Joy", images.m_ListSpriteJoy },
		};
		foreach (KeyValuePair<string, List<Sprite>> list in lists)
		{
			// Each PathString asset lists one texture name per line; trimming removes \r and blank
			// ends, so "a\r\nb" gives a, b.
			string[] lines = Resources.Load<TextAsset>("Textures/Controllers/PathString" + list.Key).text.Trim().Split('\n');
			Assert.Equal(Array.ConvertAll(lines, l => l.Trim()), list.Value.ConvertAll(s => s.texture.name).ToArray());
		}
	}

	[Fact]
	public void LoadersOfOnePathShareOneTextureUntilTheLastLetsGo()
	{
		MyImageLoader image = Loader(LoaderType.IMAGE);
		MyImageLoader sprite = Loader(LoaderType.SPRITE);
		EngineHost.Frame(0.1f);
		Texture2D shared = Shown(image);
		Assert.Equal("Logo.png", shared.name);
		// The Image and Sprite loaders show the very same Texture2D instance.
		Assert.Same(shared, Shown(sprite));
		UnityEngine.Object.Destroy(image.gameObject);
		EngineHost.Frame(0.1f);
		// Unity's == reports a destroyed object as null, so this checks that the texture survives
		// while the sprite loader still holds it.
		Assert.False(shared == null);

		// a later loader takes the texture still held, and one still waiting for its call lets nothing go
		MyImageLoader later = Loader(LoaderType.IMAGE);
		MyImageLoader waiting = Loader(LoaderType.IMAGE, true);
		EngineHost.Frame(0.1f);
		Assert.Same(shared, Shown(later));
		UnityEngine.Object.Destroy(waiting.gameObject);
		UnityEngine.Object.Destroy(sprite.gameObject);
		EngineHost.Frame(0.1f);
		// Destroying the waiting loader and the sprite loader still leaves the texture alive,
		// because later holds it.
		Assert.False(shared == null);
		UnityEngine.Object.Destroy(later.gameObject);
		EngineHost.Frame(0.1f);
		// Destroying the last holder also destroys the texture.
		Assert.True(shared == null);
	}

	[Fact]
	public void TheLoadingEffectStepsEveryFifthOfASecondWhileEnabled()
	{
		List<Sprite> sprites = new List<Sprite>();
		for (int i = 0; i < 3; i++)
		{
			sprites.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
		}
		LoadingEffect effect = null;
		EngineHost.Build(() =>
		{
			GameObject go = new GameObject("LoadingEffect");
			effect = go.AddComponent<LoadingEffect>();
			effect.image = go.AddComponent<Image>();
			effect.sprite = sprites;
		});
		List<Sprite> shown = new List<Sprite>();
		for (int i = 0; i < 4; i++)
		{
			// Each 0.2 s frame advances one sprite and wraps after the third: 0, 1, 2, then 0
			// again.
			EngineHost.Frame(0.2f);
			shown.Add(effect.image.sprite);
		}
		Assert.Equal(new[] { sprites[0], sprites[1], sprites[2], sprites[0] }, shown);

		effect.enabled = false;
		EngineHost.Run(1f);
		Assert.False(effect.image.enabled);
		// Disabling hides the image and resets it to the first sprite.
		Assert.Same(sprites[0], effect.image.sprite);
		effect.enabled = true;
		EngineHost.Frame(0.2f);
		Assert.True(effect.image.enabled);
		// Once enabled again, the next step shows the second sprite, since stepping restarts from
		// the first.
		Assert.Same(sprites[1], effect.image.sprite);
	}

	[Fact]
	public void TheGlowRisesAndFallsOnItsIntervalOnlyWhileActive()
	{
		Image image = null;
		EngineHost.Build(() =>
		{
			GameObject go = new GameObject("Glow");
			image = go.AddComponent<Image>();
			image.color = new Color(1, 1, 1, 0);
			go.AddComponent<CustomGlow>();
		});
		float peak = 0f;
		for (int i = 0; i < 250; i++)
		{
			// 250 steps of GLOW_DURATION/100 cover 2.5 glow durations: enough to reach full alpha
			// and to fade back to zero.
			EngineHost.Frame(CustomGlow.GLOW_DURATION / 100f);
			peak = Math.Max(peak, image.color.a);
		}
		Assert.True(peak >= 1f);
		Assert.True(image.color.a <= 0f);

		image.gameObject.SetActive(false);
		EngineHost.Run(CustomGlow.GLOW_INTERVAL, 1f);
		image.gameObject.SetActive(true);
		EngineHost.Run(1f);
		// While inactive through a whole interval the glow does not start, and one second after
		// reactivation alpha is still zero.
		Assert.True(image.color.a <= 0f);
	}

	[Fact]
	public void TheEnumParserCachesByLowerCaseNameAndRefusesUnknownNames()
	{
		Assert.Equal(LoaderType.IMAGE, EnumParser.ConvertToEnum(typeof(LoaderType), "IMAGE"));
		// Lookup ignores case: "image" resolves like "IMAGE".
		Assert.Equal(LoaderType.IMAGE, EnumParser.ConvertToEnum(typeof(LoaderType), "image"));
		Assert.Throws<ArgumentException>(() => EnumParser.ConvertToEnum(typeof(LoaderType), "VIDEO"));
		// A failed lookup leaves no cache entry under its lower-case key.
		Assert.False(EnumParser.EnumDB.ContainsKey("LoaderType.video"));
	}
}
