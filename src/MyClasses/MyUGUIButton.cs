using UnityEngine;
using UnityEngine.UI;

namespace MyClasses
{
	/// <summary>
	/// A button with its label and image: text, a grey look, and whether it can be clicked.
	/// </summary>
	public class MyUGUIButton : MonoBehaviour
	{
		public Button button;
		public Text text;
		public Image image;

		public void SetText(string value)
		{
			if (text != null)
			{
				text.text = value;
			}
		}

		public void SetGray(bool gray)
		{
			if (image != null)
			{
				image.material = gray ? MyAssetManager.Get2DGrayScale() : null;
			}
		}

		public void SetEnable(bool enable)
		{
			if (button != null)
			{
				button.interactable = enable;
			}
		}
	}
}
