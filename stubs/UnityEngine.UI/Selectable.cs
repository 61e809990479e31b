// Stand-in for Unity's UI controls (UnityEngine.UI.Selectable, Button, Toggle, InputField, Dropdown, Slider,
// ScrollRect): their values and events as in Unity (Toggle.isOn raises onValueChanged; a click through ExecuteEvents or
// onClick.Invoke()); nothing is drawn and nothing is laid out.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				m_Interactable = value;
				if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}

		/// <summary>
		/// Only the flag is read; Unity also requires every parent CanvasGroup to allow
		/// interaction.
		/// </summary>
		public virtual bool IsInteractable() { return m_Interactable; }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } }

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition { None, Fade }
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleTransition toggleTransition = ToggleTransition.Fade;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		protected override void OnEnable()
		{
			base.OnEnable();
			PlayEffect(true);
		}

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			PlayEffect(toggleTransition == ToggleTransition.None);
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		void PlayEffect(bool instant)
		{
			if (graphic == null) return;
			graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
		}

		void InternalToggle()
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	public class InputField : Selectable, ISubmitHandler
	{
		public enum ContentType { Standard, Password = 7, Pin }
		public enum CharacterValidation { None, Integer, Decimal, Alphanumeric }
		public enum LineType { SingleLine }
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] ContentType m_ContentType = ContentType.Standard;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		public CharacterValidation characterValidation = CharacterValidation.None;
		public LineType lineType = LineType.SingleLine;
		public bool readOnly;
		public OnValidateInput onValidateInput;
		public bool isFocused { get; private set; }

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }

		public string text { get { return m_Text; } set { SetText(value, true); } }

		void SetText(string value, bool sendCallback)
		{
			if (m_Text == value) return;
			value = (value ?? string.Empty).Replace("\0", string.Empty);
			if (lineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
			if (onValidateInput != null || characterValidation != CharacterValidation.None)
			{
				OnValidateInput validate = onValidateInput ?? Validate;
				m_Text = string.Empty;
				int count = characterLimit > 0 ? Math.Min(characterLimit, value.Length) : value.Length;
				for (int i = 0; i < count; i++)
				{
					char c = validate(m_Text, m_Text.Length, value[i]);
					if (c != 0) m_Text += c;
				}
			}
			else m_Text = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
			UpdateLabel();
		}

		char Validate(string text, int pos, char ch)
		{
			switch (characterValidation)
			{
				case CharacterValidation.Integer:
					if (char.IsDigit(ch) || (ch == '-' && pos == 0 && !text.Contains("-"))) return ch;
					return '\0';
				case CharacterValidation.Decimal:
					if (char.IsDigit(ch) || (ch == '-' && pos == 0 && !text.Contains("-")) || (ch == '.' && !text.Contains("."))) return ch;
					return '\0';
				case CharacterValidation.Alphanumeric:
					return char.IsLetterOrDigit(ch) ? ch : '\0';
				default:
					return ch;
			}
		}

		void UpdateLabel()
		{
			if (textComponent != null)
				textComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
			if (placeholder != null) placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		/// <summary>
		/// Focus is set at once here; Unity only marks the field and focuses it in a later update.
		/// </summary>
		public void ActivateInputField() { if (!readOnly && IsActive() && IsInteractable()) isFocused = true; }

		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
		public virtual void OnSubmit(BaseEventData eventData) { ActivateInputField(); }

		protected override void OnDisable() { isFocused = false; base.OnDisable(); }
	}

	public class Dropdown : Selectable { }

	public class Slider : Selectable
	{
		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] protected float m_Value;

		public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }

		/// <summary>
		/// sendCallback is ignored and no onValueChanged event is raised, while Unity's Slider
		/// invokes onValueChanged whenever the value changes and sendCallback is true.
		/// </summary>
		protected virtual void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;

		/// <summary>
		/// The value is ignored and the content does not move, unlike Unity's ScrollRect.
		/// </summary>
		public float verticalNormalizedPosition { set { } }
	}
}
