/*
 * Keeps decoded GIF frames in one shared list of sprite frames, each tagged with its frame index
 * and the cross-promo item it belongs to. ins returns the lazily created singleton. init creates
 * the list, so it must run before addSprite or any lookup. The lookups scan the whole list in
 * order, matching on the cross-promo index and, in getSprite, also on the frame index. getGifFrame
 * rebuilds an item's frames as GifFrame objects in the order they were added, which is what the
 * cross-promo loader animates.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleGif.Enums;

public class SpriteFrames{
	
	static SpriteFrames instance;
	[SerializeField] public List<SpriteFrame> sprites;
	
	public static SpriteFrames ins(){
		
		if(instance == null) {
			instance = new SpriteFrames();
		}
		return instance;
	}
	
	public void init(){
		sprites=new List<SpriteFrame>();
	}
	
	public void addSprite(SpriteFrame spriteFrame){
		
		// Contains compares references here, so a different SpriteFrame with the same indexes is
		// still added.
		if(sprites.Contains(spriteFrame))
		{
			return;
		}
		
		sprites.Add(spriteFrame);
	}
	
	public SpriteFrame getSprite(int indexFrame,int indexCrossPromo){
		
		for (int i=0;i<sprites.Count;i++) {
			
			if(sprites[i].indexCrossPromo==indexCrossPromo && sprites[i].indexFrame==indexFrame)
				return sprites[i];
		}
		return null;
	}
	
	public List<SpriteFrame> getSpriteFrame(int indexCrossPromo)
    {
        List<SpriteFrame> listResult=new List<SpriteFrame>();
		for (int i=0;i<sprites.Count;i++) {
			
			if(sprites[i].indexCrossPromo==indexCrossPromo)
				listResult.Add(sprites[i]);
		}
		
		return listResult;
	}
	
	public List<GifFrame> getGifFrame(int indexCrossPromo){
		
		List<GifFrame> listResult=new List<GifFrame>();
		for (int i=0;i<sprites.Count;i++) {
			
			if(sprites[i].indexCrossPromo==indexCrossPromo)
				listResult.Add(new GifFrame(sprites[i].texture,sprites[i].delay,DisposalMethod.RestoreToBackgroundColor));
		}
		
		return listResult;
	}

	public void updateSprite(SpriteFrame spriteFrame,Sprite sprite){
		spriteFrame.updateSprite (sprite);
	}
}


[System.Serializable]
public class SpriteFrame{
	
	public Texture2D texture;
	public Sprite sprite;
	public float delay;
	public int indexFrame;
	public int indexCrossPromo;
	
	public SpriteFrame(GifFrame gifFrame,int indexFrame,int indexCrossPromo){
		
		this.texture = gifFrame.Texture;
		this.delay = gifFrame.Delay;
		this.indexFrame = indexFrame;
		this.indexCrossPromo=indexCrossPromo;
		// Builds a sprite over the full texture with a centred pivot at 100 pixels per unit.
		this.sprite = Sprite.Create(gifFrame.Texture, new Rect (0, 0, gifFrame.Texture.width,
			gifFrame.Texture.height), new Vector2 (0.5f, 0.5f), 100);
	}

	public void updateSprite(Sprite sprite){
		// Replaces only the sprite; texture and delay keep their values, so getGifFrame still
		// returns the original frames.
		this.sprite = sprite;
	}
	
}
