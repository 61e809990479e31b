// Stand-in for Unity's UnityEngine.Resources and TextAsset: Load reads files under
// EngineHost.ResourcesFolder (a path may omit the extension); images load as Texture2D or Sprite,
// other files as TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;
		string m_Text;
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text
		{
			get
			{
				if (m_Text == null)
				{
					int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
					m_Text = Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
				}
				return m_Text;
			}
		}
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg" };

		internal static void ClearCache() { s_Cache.Clear(); }
		static string Norm(string path) { return path.Replace('\\', '/').Trim('/'); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			string key = Norm(path);
			string file = FindFile(key);
			if (file == null) return null;
			bool image = Array.IndexOf(ImageExt, Path.GetExtension(file).ToLowerInvariant()) >= 0;
			Type kind = systemTypeInstance == typeof(Object) ? (image ? typeof(Texture2D) : typeof(TextAsset)) : systemTypeInstance;
			string cacheKey = file + "|" + kind.FullName;
			Object o;
			if (s_Cache.TryGetValue(cacheKey, out o) && o) return o;
			o = null;
			byte[] data = File.ReadAllBytes(file);
			string name = Path.GetFileNameWithoutExtension(file);
			if (kind.IsAssignableFrom(typeof(TextAsset)) && !image) o = new TextAsset(data);
			else if (image && (kind.IsAssignableFrom(typeof(Texture2D)) || kind == typeof(Sprite)))
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.name = name;
				if (!tex.LoadImage(data)) return null;
				o = kind == typeof(Sprite) ? (Object)Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
			}
			if (o == null) return null;
			o.name = name;
			s_Cache[cacheKey] = o;
			return o;
		}

		static string FindFile(string path)
		{
			string root = EngineHost.ResourcesFolder;
			string full = Path.Combine(root, path);
			string dir = Path.GetDirectoryName(full);
			string stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			// Unity requires the extension to be left out of the path and returns null when it is
			// given. This stub also finds the file by its full name.
			if (File.Exists(full)) return full;
			string best = null;
			foreach (string f in Directory.GetFiles(dir))
			{
				string n = Path.GetFileNameWithoutExtension(f);
				if (n == stem) return f;
				if (best == null && string.Equals(n, stem, StringComparison.OrdinalIgnoreCase)) best = f;
			}
			return best;
		}

		/// <summary>
		/// Unity finishes this operation asynchronously. Here it only empties the load cache and
		/// returns an operation that is already complete.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			s_Cache.Clear();
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
