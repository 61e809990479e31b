// Stand-in for Unity's UnityEngine.Canvas and UnityEngine.Camera: settings the code reads and writes
// (camera, scale factor; Camera.main, aspect); nothing is rendered.
namespace UnityEngine
{

	public sealed class Canvas : Behaviour
	{
		float m_ScaleFactor = 1f;

		public Camera worldCamera { get; set; }
		public float scaleFactor { get { return m_ScaleFactor; } }
	}

	public sealed class Camera : Behaviour
	{
		float m_Aspect = -1f;

		public static Camera main
		{
			get
			{
				GameObject tagged = GameObject.FindGameObjectWithTag("MainCamera");
				if (tagged != null)
				{
					Camera c = tagged.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				Camera any = Object.FindObjectOfType<Camera>();
				return any != null && any.enabled ? any : null;
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; } }
	}
}
