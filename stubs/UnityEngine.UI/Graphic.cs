// Stand-in for Unity's UI graphics (UnityEngine.UI.Graphic, MaskableGraphic, Text, Image, RawImage) and
// UnityEngine.CanvasRenderer: the state the code sets and reads (text, colour, sprite, material, alpha); nothing is drawn.
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		Color m_Color = Color.white;
		public float GetAlpha() { return m_Color.a; }
		public Color GetColor() { return m_Color; }
		public void SetColor(Color color) { m_Color = color; }
	}

}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultUI;
		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultUI == null) s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
				return s_DefaultUI;
			}
		}

		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		int m_FadeId;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
		public virtual Texture mainTexture { get { return null; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer cr = GetComponent<CanvasRenderer>();
				if (cr == null) cr = gameObject.AddComponent<CanvasRenderer>();
				return cr;
			}
		}

		public virtual void SetNativeSize() { }

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CanvasRenderer cr = canvasRenderer;
			Color target = cr.GetColor();
			target.a = alpha;
			Fade(cr, target, duration, ignoreTimeScale);
		}


		void Fade(CanvasRenderer cr, Color target, float duration, bool ignoreTimeScale)
		{
			int id = ++m_FadeId;
			Color from = cr.GetColor();
			if (duration <= 0f || !gameObject.activeInHierarchy || from == target) { cr.SetColor(target); return; }
			StartCoroutine(FadeRoutine(id, cr, from, target, duration, ignoreTimeScale));
		}

		IEnumerator FadeRoutine(int id, CanvasRenderer cr, Color from, Color to, float duration, bool ignoreTimeScale)
		{
			float elapsed = 0f;
			while (elapsed < duration && id == m_FadeId)
			{
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				cr.SetColor(Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
				yield return null;
			}
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField] bool m_Maskable = true;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = String.Empty;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? String.Empty; }
		}
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		Sprite m_OverrideSprite;

		public Type type = Type.Simple;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
		public override Texture mainTexture { get { Sprite s = overrideSprite; return s != null ? s.texture : null; } }

		public override void SetNativeSize()
		{
			Sprite s = overrideSprite;
			RectTransform rt = rectTransform;
			if (s == null || rt == null) return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public override Texture mainTexture { get { return m_Texture; } }

		public override void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (m_Texture == null || rt == null) return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
		}
	}
}
