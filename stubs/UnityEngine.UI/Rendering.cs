// Stand-in for Unity's rendering objects (UnityEngine.Mesh, MeshFilter, Renderer, MeshRenderer, SpriteRenderer,
// Material, Shader): the data and settings the code sets and reads; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];

		public Mesh() { name = ""; }

		public Vector3[] vertices { set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public int vertexCount { get { return m_Vertices.Length; } }

		public int[] triangles
		{
			// The indices are checked but never stored, unlike Unity's Mesh, which keeps them.
			set
			{
				int[] t = value ?? new int[0];
				if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
				foreach (int i in t)
					if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
			}
		}


		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
		}

	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
	}

	public class Renderer : Component
	{
		public int sortingOrder;

		/// <summary>
		/// The value is ignored; Unity's Renderer stores it and stops drawing when it is false.
		/// </summary>
		public bool enabled { set { } }
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader() { }

		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null)
			{
				s = new Shader { name = name };
				s_Shaders[name] = s;
			}
			return s;
		}

	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
			name = "";
		}

		public Color color { set { } }
	}
}
