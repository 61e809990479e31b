// Stand-in for Unity's UI graphics (UnityEngine.UI.Graphic, MaskableGraphic, Text, Image, RawImage) and
// UnityEngine.CanvasRenderer: the state the code sets and reads (text, colour, sprite, alpha); nothing is drawn.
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
		[SerializeField] Color m_Color = Color.white;
		int m_FadeId;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		/// <summary>
		/// The setter ignores the value and there is no getter, whereas Unity's Graphic stores the
		/// material and returns it.
		/// </summary>
		public virtual Material material { set { } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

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
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Sprite overrideSprite { get { return m_Sprite; } }

		public override void SetNativeSize()
		{
			Sprite s = overrideSprite;
			RectTransform rt = rectTransform;
			if (s == null || rt == null) return;
			// The sprite rect size is used as it is; Unity divides it by the image's pixelsPerUnit
			// and first sets anchorMax to anchorMin.
			rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
		}
	}

	public class RawImage : MaskableGraphic { }
}
