using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One row of DialogSelectGameVersion's ROM language list; a click selects its index in the dialog
/// it is in. The template row (no language set) ignores clicks.
/// </summary>
public class LanguageButton : MonoBehaviour, IPointerClickHandler
{
	public int index;
	public string languageCode;
	public string languageName;
	public GameObject tick;

	void Start()
	{
		// Rows are clones of one template; the language makes each name unique.
		if (!string.IsNullOrEmpty(languageCode))
		{
			gameObject.name = "Language_" + languageCode;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		OnClick();
	}

	public void OnClick()
	{
		if (string.IsNullOrEmpty(languageCode))
		{
			return;
		}
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			DialogSelectGameVersion dialog = t.GetComponent<DialogSelectGameVersion>();
			if (dialog != null)
			{
				dialog.OnLanguageSelected(index);
				return;
			}
		}
	}
}
