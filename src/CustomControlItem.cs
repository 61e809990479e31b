using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One on-screen touch control in the layout editor: the player drags it; its position is read
/// and set as a ratio of the screen size. Its default is where it was when created.
/// </summary>
public class CustomControlItem : MonoBehaviour, IDragHandler
{
	private RectTransform rectTransform;
	private Vector2 defaultRatio;

	private RectTransform RectTransform
	{
		get
		{
			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}
			return rectTransform;
		}
	}

	void Awake()
	{
		defaultRatio = CalculateRatio();
	}

	/// <summary>
	/// The position on the screen divided by the screen size.
	/// </summary>
	public Vector2 CalculateRatio()
	{
		Vector3 position = RectTransform.position;
		float width = Mathf.Max(1, Screen.width);
		float height = Mathf.Max(1, Screen.height);
		return new Vector2(position.x / width, position.y / height);
	}

	/// <summary>
	/// Places the item at ratio times the screen size; a negative ratio (nothing saved) places it at
	/// its default.
	/// </summary>
	public void InitPosition(Vector2 ratio)
	{
		if (ratio.x < 0f || ratio.y < 0f)
		{
			ratio = defaultRatio;
		}
		Vector3 position = RectTransform.position;
		RectTransform.position = new Vector3(ratio.x * Screen.width, ratio.y * Screen.height, position.z);
	}

	public Vector2 GetDefaultRatio()
	{
		return defaultRatio;
	}

	public void OnDrag(PointerEventData eventData)
	{
		Vector3 position = RectTransform.position;
		float x = Mathf.Clamp(position.x + eventData.delta.x, 0f, Screen.width);
		float y = Mathf.Clamp(position.y + eventData.delta.y, 0f, Screen.height);
		RectTransform.position = new Vector3(x, y, position.z);
	}
}
