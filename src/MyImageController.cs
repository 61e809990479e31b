/*
 * Scene-persistent singleton holding three controller sprite lists; in Awake it registers itself,
 * then a splash-marked MyImageLoader on the same object fills the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyImageController : MonoBehaviour {

	public List<Sprite> m_ListSpriteArcade;

	public List<Sprite> m_ListSpriteModern;

	public List<Sprite> m_ListSpriteJoy;

	// Have static instance
	private static MyImageController m_Instance;

    public static MyImageController Instance{
		get{
			return MyImageController.m_Instance;
		}
	}

	void Awake(){
		// Set before LoadSplash, which writes the lists through Instance.
		MyImageController.m_Instance 	= this;
		DontDestroyOnLoad (this);
		//load image splash screen
		this.GetComponent<MyImageLoader>().LoadSplash ();
	}
}
