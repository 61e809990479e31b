// Stand-in for Unity UI Extensions' UnityEngine.UI.Extensions.UI_InfiniteScroll: on Start (unless InitByUser) it takes
// the ScrollRect on its object and the content's children, and keeps the scroll state; nothing is moved or drawn.
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
	public class UI_InfiniteScroll : MonoBehaviour
	{
		public bool InitByUser = false;

		ScrollRect _scrollRect;
		readonly List<RectTransform> items = new List<RectTransform>();
		bool _isHorizontal, _isVertical;

		public List<RectTransform> Items { get { return items; } }
		public Vector2 ScrollPosition { get; private set; }
		public bool IsInitialized { get { return _scrollRect != null; } }

		void Start()
		{
			if (!InitByUser) Init();
		}

		public void Init()
		{
			_scrollRect = GetComponent<ScrollRect>();
			if (_scrollRect == null)
			{
				Debug.LogError("UI_InfiniteScroll => No ScrollRect component found");
				return;
			}
			_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
			_isHorizontal = _scrollRect.horizontal;
			_isVertical = _scrollRect.vertical;
			if (_isHorizontal && _isVertical) Debug.LogError("UI_InfiniteScroll doesn't support scrolling in both directions, please choose one direction (horizontal or vertical)");
			items.Clear();
			if (_scrollRect.content != null)
				for (int i = 0; i < _scrollRect.content.childCount; i++)
					items.Add(_scrollRect.content.GetChild(i) as RectTransform);
			ScrollPosition = _scrollRect.normalizedPosition;
			_scrollRect.onValueChanged.AddListener(OnScroll);
		}

		public void OnScroll(Vector2 pos)
		{
			ScrollPosition = pos;
		}
	}
}
