/*
 * Fills the cross-promotion pane once the downloads finish. Start launches getCrossPromoList,
 * which waits for the download manager's flag, then adds an empty item for each enabled entry. It
 * then waits for the logo effect and builds animated items one at a time, waiting for
 * completedCreatedGif to count each one before starting the next. When the count reaches the list
 * size, the cross promo is flagged as loaded, two view analytics events are sent and unused memory
 * is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class CrossPromoManager : MonoBehaviour {
	private static string pathRouterMeta = "/CrossPromo/";

	private static string urlRouterMeta = "http://promo-storage.example/Standalone/Image/cpp/RouterMeta.json";

	public CrossPromoPane pane;
	public RectTransform mainMenuDorbetor;

	DownloadPromoManager downloadManager;
	private List<CrossPromoObject> listObj = new List<CrossPromoObject>();
	private AnalyticsManager analytics;
	private DateTime start;
	private bool tmpClosePanelCrossPromo;

	void Awake(){
        downloadManager = FindObjectOfType<DownloadPromoManager>();
        analytics = FindObjectOfType<AnalyticsManager>();
    }

	void Start () {
		start = DateTime.Now;
		StartCoroutine (getCrossPromoList());

		// && binds tighter than ||, so this reads as (not connected and CompletedCreateGif is 0)
		// or isNotCompletedCrossPromo.
		if ( !NetworkManager.Instance.IsConnect && PlayerPrefs.GetInt("CompletedCreateGif") == 0
			 || GameConfigs.isNotCompletedCrossPromo)
		{
			Debug.Log ("Hide bar Cross Promo");
			tmpClosePanelCrossPromo = true;
			pane.gameObject.SetActive (false);
			// Zeroing offsetMax places the menu rect's top-right edge on its anchors.
			mainMenuDorbetor.offsetMax = Vector2.zero;
		}
	}

	void OnDestroy(){
		StopAllCoroutines();
	}

	public IEnumerator getCrossPromoList(){
		while(!downloadManager.blnCompleteDownloadGif)
		{
			yield return null;	
		}
		
		Debug.Log("Start getCrossPromoList...");
		
		// This takes the download manager's list itself, not a copy, and its Count is the target
		// that completedCreatedGif counts toward.
		listObj = downloadManager.listObj;

		foreach (var data in listObj)
        {
            if (data.enabled)
                pane.createEmptyItem (data);
        }

		while(!GameConfigs.isLoadedLogo){
			//wait for complete effect logo
			yield return null;
		}
		
		pane.addInfiniteScroll ();
		
		Debug.Log ("Effect LOGO completed");
		//load gif
		for (int i = 0; i < listObj.Count; i++) {
			loadGif (listObj [i]);

			// Each GIF waits for the previous completions. The third entry (i = 2) starts once the
			// count reaches 2, and the loop then waits for 3. Disabled entries are loaded and
			// counted too.
			while (iCompleteCreatedGif < i + 1) {
				yield return null;
			}
		}
	}

	//wait until completed	
	private int iCompleteCreatedGif = 0;
	public void completedCreatedGif(){
		iCompleteCreatedGif++;
		// With an empty list this method is never called, so OnCompletedCreatedGif never runs.
		if (iCompleteCreatedGif == listObj.Count)
			OnCompletedCreatedGif ();
	}

	private void OnCompletedCreatedGif(){
		PhoenixDebug.Log ("CrossPromo", "CompletedCreateGif");

		GameConfigs.isLoadedCrossPromo = true;

		analytics.sendAppsFlyerAdViewEvent ("successful_view", "launch_game", string.Empty,
			AnalyticsManager.EAdType.banner.ToString (),
			AnalyticsManager.AdLocation.mainMenu.ToString ());
		analytics.sendAppsFlyerContentViewEndEvent (
			AnalyticsManager.EAdType.banner.ToString (),
			AnalyticsManager.AdLocation.mainMenu.ToString ());

		GC.Collect ();
		Resources.UnloadUnusedAssets ();

		if (GameConfigs.isNotCompletedCrossPromo) {
			pane.gameObject.SetActive (false);
			mainMenuDorbetor.offsetMax = Vector2.zero;
		}
    }

	private void loadGif(CrossPromoObject data){
		List<GifFrame> frames=SpriteFrames.ins().getGifFrame(data.index);
		Gif gif=new Gif(frames);
		PhoenixDebug.Log("CrossPromo","Start Load Gif..."+data.index+"::frame.count = "+frames.Count);
		pane.createCrossPromoItem (gif, data,data.index,this);
	}
}
