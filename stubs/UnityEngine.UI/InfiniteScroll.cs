// Stand-in for Unity UI Extensions' UnityEngine.UI.Extensions.UI_InfiniteScroll: on Start (unless InitByUser) it takes
// the ScrollRect on its object; nothing is moved or drawn.
namespace UnityEngine.UI.Extensions
{
	public class UI_InfiniteScroll : MonoBehaviour
	{
		public bool InitByUser = false;

		ScrollRect _scrollRect;
		bool _isHorizontal, _isVertical;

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
			_isHorizontal = _scrollRect.horizontal;
			_isVertical = _scrollRect.vertical;
			if (_isHorizontal && _isVertical) Debug.LogError("UI_InfiniteScroll doesn't support scrolling in both directions, please choose one direction (horizontal or vertical)");
		}
	}
}
