// Stand-in for Unity's UnityEngine.Canvas and UnityEngine.Camera: settings the code reads and writes
// (render mode, camera, sorting, scale factor; Camera.main, aspect); nothing is rendered.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Canvas : Behaviour
	{
		float m_ScaleFactor = 1f;

		public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public bool overrideSorting { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool pixelPerfect { get; set; }
		public float referencePixelsPerUnit { get; set; } = 100f;
		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value > 0f ? value : m_ScaleFactor; } }

		public bool isRootCanvas
		{
			get
			{
				for (Transform t = transform.parent; t != null; t = t.parent)
					if (t.GetComponent<Canvas>() != null) return false;
				return true;
			}
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null) root = c;
				}
				return root;
			}
		}

		public static void ForceUpdateCanvases() { }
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
		public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; } set { m_Aspect = value; } }
		public void ResetAspect() { m_Aspect = -1f; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
	}
}
