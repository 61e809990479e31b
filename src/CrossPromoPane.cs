/*
 * Builds a scrolling list of cross-promo items in two passes. First, createEmptyItem adds a
 * placeholder sized from each data object. Then createCrossPromoItem starts the animation in the
 * placeholder at the same index. addInfiniteScroll puts a looping scroll on the ScrollRect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using System.Collections.Generic;

public class CrossPromoPane : MonoBehaviour {

	public GameObject prefabCrossPromoItem;
	public Transform content;
	public ScrollRect scrollrect;

	private int height;
	private List<AnimatedImage> listAnimatedImage = new List<AnimatedImage>();

	public void createCrossPromoItem(Gif gif, CrossPromoObject data,  int index, CrossPromoManager manager){
		// The index must already have a placeholder from createEmptyItem; an index past the list
		// makes the List indexer throw ArgumentOutOfRangeException.
		if (listAnimatedImage[index] != null) {
			listAnimatedImage [index].Play (gif, data, manager);
			height += data.height;
		}
	}

	public void createEmptyItem(CrossPromoObject data){
		GameObject item = Instantiate(prefabCrossPromoItem, content);
		AnimatedImage animatedImage = item.GetComponent<AnimatedImage>();
		animatedImage.setEmptyItem (data.width, data.height);
		// Placeholders are kept in creation order, so the list index is the index that
		// createCrossPromoItem takes.
		listAnimatedImage.Add (animatedImage);
	}

	public void addInfiniteScroll(){
		scrollrect.gameObject.AddComponent<UI_InfiniteScroll> ();
	}
}
