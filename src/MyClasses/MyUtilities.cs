using System.Collections.Generic;
using UnityEngine;

namespace MyClasses
{
	/// <summary>
	/// Lookups of descendants by name; inactive objects are found too.
	/// </summary>
	public static class MyUtilities
	{
		/// <summary>
		/// The cached component, else the one beside self, else any in the scene.
		/// </summary>
		public static T FindBeside<T>(Component self, ref T cached) where T : Component
		{
			if (cached == null)
			{
				cached = self.GetComponent<T>();
			}
			if (cached == null)
			{
				cached = Object.FindObjectOfType<T>();
			}
			return cached;
		}

		/// <summary>
		/// The first descendant of root with that name, depth first; null when there is none.
		/// </summary>
		public static GameObject FindObject(GameObject root, string name)
		{
			if (root == null)
			{
				return null;
			}
			Transform parent = root.transform;
			for (int i = 0; i < parent.childCount; i++)
			{
				GameObject child = parent.GetChild(i).gameObject;
				if (child.name == name)
				{
					return child;
				}
				GameObject found = FindObject(child, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// The nearest descendant of root with that name (breadth first); null when there is none.
		/// </summary>
		public static GameObject FindChildObject(GameObject root, string name)
		{
			if (root == null)
			{
				return null;
			}
			Queue<Transform> queue = new Queue<Transform>();
			queue.Enqueue(root.transform);
			while (queue.Count > 0)
			{
				Transform parent = queue.Dequeue();
				for (int i = 0; i < parent.childCount; i++)
				{
					Transform child = parent.GetChild(i);
					if (child.gameObject.name == name)
					{
						return child.gameObject;
					}
					queue.Enqueue(child);
				}
			}
			return null;
		}
	}
}
