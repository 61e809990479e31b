using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoadingEffect : MonoBehaviour {

	public Image image;
	public List<Sprite> sprite;

	private int index;

	void OnEnable(){
		// Starts at once and steps every 0.2s; index survives disable, so cycling resumes where it
		// stopped. The image that OnDisable hid shows again.
		image.enabled = true;
		InvokeRepeating ("changeImage", 0f, 0.2f);
	}

	private void changeImage(){
		image.sprite = sprite [index];
		if (index == sprite.Count - 1) {
			index = 0;
		} else {
			index++;
		}
	}

	void OnDisable(){
		if (IsInvoking ("changeImage")) {
			CancelInvoke ("changeImage");
		}
		image.enabled = false;
	}
}
