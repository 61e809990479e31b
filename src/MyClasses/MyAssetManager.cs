using UnityEngine;

namespace MyClasses
{
	/// <summary>
	/// Shared UI materials.
	/// </summary>
	public static class MyAssetManager
	{
		private static Material grayScale;

		/// <summary>
		/// The material that draws a UI image in grey, for disabled buttons.
		/// </summary>
		public static Material Get2DGrayScale()
		{
			if (grayScale == null)
			{
				grayScale = new Material(Shader.Find("UI/Grayscale"));
				grayScale.name = "2DGrayScale";
				grayScale.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			}
			return grayScale;
		}
	}
}
