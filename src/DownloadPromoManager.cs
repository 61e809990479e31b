/*
 * Loads cross-promo GIF animations into SpriteFrames, either from the network or from a local
 * cache. downloadRouterMeta fetches the router JSON and reads the slot named by
 * GameConfigs.xpromo_router. From it, it builds listObj from the enabled ads. If the slot version
 * matches the stored one, each ad is loaded from cache when its delay file exists and downloaded
 * otherwise. If the version differs, the cache folder is rebuilt and every ad is downloaded.
 * downloadGif and loadGif share a completion counter. When the counter reaches listObj.Count,
 * "CompletedCreateGif" is set to 1, and Start then uses loadGifFromCache when offline.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using System.Text.RegularExpressions;
using System.IO;
using PTXPMiniJSON;
using SimpleGif.Enums;

/// <summary>
/// Writes one decoded frame as PNG on a new background thread started by the constructor. The
/// caller does not wait, and the folder for index must already exist.
/// </summary>
public class SaveFileFrameJob
{
	public int index;
	public int indexFrame;
	public byte[] framebyte;
	string path;

	public SaveFileFrameJob(int index, int indexFrame, byte[] framebyte){
		this.index = index;
		this.indexFrame = indexFrame;
		this.framebyte = framebyte;
		path = Application.persistentDataPath + "/CrossPromo/" + index + "/CrossPromo_" + indexFrame + ".png";

		System.Threading.Thread t = new System.Threading.Thread (save);
		t.Start ();
	}

	void save(){
		File.WriteAllBytes (path, framebyte);
	}
}
public class DownloadPromoManager : MonoBehaviour
{
	/// <summary>
	/// Incremented once for each ad that finishes in downloadGif or loadGif. It is compared with
	/// listObj.Count to detect completion.
	/// </summary>
	public int iCompleteDownloadCrossPromoGif = 0;
	public bool blnCompleteDownloadGif = false;
	public bool isNewVersion = false;
	[SerializeField]
	public List<CrossPromoObject> listObj = new List<CrossPromoObject> ();

	private static string pathRouterMeta = "/CrossPromo/";
	private static string urlRouterMeta = "http://promo-assets.example/crosspromo/RouterMeta.json";

	void Awake(){
		DontDestroyOnLoad (gameObject);
	}

	void Start ()
	{
		if (NetworkManager.Instance.IsConnect)
		{
			SpriteFrames.ins ().init ();
			StartCoroutine (downloadRouterMeta ());
		}else{
			if (PlayerPrefs.GetInt ("CompletedCreateGif") == 1) {
				SpriteFrames.ins ().init ();
				StartCoroutine (loadGifFromCache ());
			}else{
				StartCoroutine(waitNetworkConnect());
			}
		}
	}

	public IEnumerator waitNetworkConnect(){
		Debug.Log ("waiting internet...");

		while (!NetworkManager.Instance.IsConnect) {
			yield return null;
		}

		//download and load data from server
		SpriteFrames.ins ().init ();
		StartCoroutine (downloadRouterMeta ());
	}

	public IEnumerator downloadRouterMeta(){
		PhoenixDebug.Log ("CrossPromo", "Start download Router Meta , path =" + urlRouterMeta);
		// Cleared before any work, so an interrupted run is not treated as a complete cache when
		// Start runs offline.
		PlayerPrefs.SetInt ("CompletedCreateGif", 0);
		blnCompleteDownloadGif = false;
		string data = string.Empty;
		// A value without a scheme is read as a local file path instead of being fetched.
		if(urlRouterMeta.Contains("://"))
		{
			WWW www = new WWW (urlRouterMeta);
			while (!www.isDone)	yield return null;
			if (www.error != null) {
				GameConfigs.isNotCompletedCrossPromo = true;
				// Throwing ends this coroutine, so nothing below runs after a failed fetch.
				throw new Exception (www.error);
			}
			data = www.text;
			www.Dispose();
			www = null;
		}
		else
		{
			data = File.ReadAllText(urlRouterMeta);
		}

		PhoenixDebug.Log ("CrossPromo", "data" + data);
		Dictionary<string, object> dataRoot = PTXPMiniJSON.Json.Deserialize (data) as Dictionary<string, object>;
		if (dataRoot == null)
		{
			Debug.LogError("Format file Router error!!!");
			GameConfigs.isNotCompletedCrossPromo = true;
			yield break;
		}
		foreach(KeyValuePair<string, object> keyvalue in dataRoot){
			if (GameConfigs.xpromo_router.Equals (keyvalue.Key)) {
				Dictionary<string, object> dataslot = PTXPromoDataParser.GetPropertyAsDic(dataRoot, keyvalue.Key);
				// The body runs at most once, and only if the slot has an entry: both branches
				// break after the first pass.
				foreach (KeyValuePair<string, object> keyslot in dataslot) {
					List<object> listAd = PTXPromoDataParser.GetPropertyAsObjList (dataslot, "ads");
					string version = PTXPromoDataParser.GetPropertyAsString (dataslot, "version");

					listObj = new List<CrossPromoObject> ();


					//with newest version --> loaf from local cache, no download
					if (PlayerPrefs.GetString ("version_cross_promo").Equals (version)) {
						for (int i = 0; i < listAd.Count; i++) {
							// Each ad's settings are looked up at the top level of the JSON by the
							// ad's name, not inside the slot.
							Dictionary<string, object> dataAds = PTXPromoDataParser.GetPropertyAsDic(dataRoot, listAd[i].ToString());

							// listObj.Count is the position the object will take if enabled. That
							// position is also the cache folder index used below.
							CrossPromoObject objJson = new CrossPromoObject(listAd[i].ToString(), listObj.Count, dataAds);
							if (objJson.enabled) {
								listObj.Add (objJson);
							}
						}

						//start download
						for (int j = 0; j < listObj.Count; j++) {
							// The delay file is written only after all of an ad's frames are
							// queued, so its presence is treated as a complete cache for that
							// folder.
							if (System.IO.File.Exists (Application.persistentDataPath + "/CrossPromo/" + j + "/CrossPromo_delay.txt")) {
								StartCoroutine (loadGif (listObj[j], j));
							} else {
								PhoenixDebug.Log ("CrossPromo", "Not found file CrossPromo_delay. Must download again!");
								StartCoroutine (downloadGif(listObj[j], j));
							}
						}
						break;
					}

					//clear local cache
					isNewVersion = true;
					// Folders are keyed by position in the filtered list. For that reason a new
					// version wipes the whole cache before the raw JSON is saved for
					// loadGifFromCache.
					if (System.IO.Directory.Exists (Application.persistentDataPath + pathRouterMeta)) {
						Directory.Delete (Application.persistentDataPath + pathRouterMeta, true);
					}
					System.IO.Directory.CreateDirectory (Application.persistentDataPath + "/CrossPromo");
					File.WriteAllText (Application.persistentDataPath + "/CrossPromo/RouterMeta.json", data);
					// The version is stored before downloads finish. The "CompletedCreateGif" flag
					// stays 0 until every ad completes.
					PlayerPrefs.SetString ("version_cross_promo", version);


					//start download pictures and save to local
					for (int i = 0; i < listAd.Count; i++) 
					{
						Dictionary<string, object> dataAds = PTXPromoDataParser.GetPropertyAsDic(dataRoot, listAd[i].ToString());

						CrossPromoObject objJson = new CrossPromoObject(listAd[i].ToString(), listObj.Count, dataAds);
						if (objJson.enabled) {
							listObj.Add (objJson);
						}
					}

					//start download
					for (int j = 0; j < listObj.Count; j++) {
						
						StartCoroutine (downloadGif(listObj[j], j));
					}
					break;
				}
				break;
			}
		}
	}

	public IEnumerator downloadGif(CrossPromoObject data, int index){
		PhoenixDebug.Log ("CrossPromo", "Start downloadGif index =" + index);

		// The URL must match an http or https pattern; otherwise ArgumentException ends the
		// coroutine.
		if (!Regex.IsMatch(data.url, @"^http(s)?://([\w-]+.)+[\w-]+(/[\w- ./?%&=])?$"))
		{
			throw new ArgumentException("Wrong URL!");
		}

		WWW www = new WWW (data.url);
		while (!www.isDone)	yield return null;
		if (www.error != null) {
			GameConfigs.isNotCompletedCrossPromo = true;
			throw new Exception (www.error);
		}
		System.IO.Directory.CreateDirectory (Application.persistentDataPath + "/CrossPromo/" + index);
		File.WriteAllBytes (Application.persistentDataPath + "/CrossPromo/" + index + "/CrossPromo.bytes", www.bytes);
		IEnumerable<GifFrame> iterator = null;
		bool blnDecodeOK = true;
		// A decode failure sets the incomplete flag and stops this ad, and the completion counter
		// is not incremented. The request is disposed either way.
		try {
			iterator = Gif.DecodeIterator (www.bytes, FilterMode.Point);
		} catch (Exception ex){
			Debug.LogError ("exception = " + ex.Message);
			GameConfigs.isNotCompletedCrossPromo = true;
			blnDecodeOK = false;
		}finally{
			www.Dispose();
			www = null;
		}

		if (!blnDecodeOK) {
			yield break;
		}
		List<GifFrame> frames = new List<GifFrame>();
		int indexFrame = 0;
		string delay = string.Empty;
 		// Each frame's PNG goes to a background write and its sprite is registered. Yielding once
 		// per frame spreads the encoding across frames.
 		foreach (GifFrame frame in iterator){
			frames.Add(frame);
			new SaveFileFrameJob (index, indexFrame, frame.Texture.EncodeToPNG ());
			SpriteFrames.ins ().addSprite (new SpriteFrame (frame, indexFrame, index));
			// The invariant culture keeps the decimal point a "." so the comma stays a separator.
			// For example, delays 0.1 and 0.05 are saved as "0.1,0.05" once the trailing comma is
			// removed.
			delay += frame.Delay.ToString (System.Globalization.CultureInfo.InvariantCulture) + ",";
			indexFrame++;
			yield return null;
		}
		File.WriteAllText (Application.persistentDataPath + "/CrossPromo/" + index + "/CrossPromo_delay.txt", delay.Remove (delay.Length - 1));

		//complete download all promo cross
		++iCompleteDownloadCrossPromoGif;
		if (iCompleteDownloadCrossPromoGif == listObj.Count) {
			blnCompleteDownloadGif = true;
			PlayerPrefs.SetInt ("CompletedCreateGif", 1);
		}
	}


	/// <summary>
	/// The number of delay entries sets how many PNGs are read, named 0 to n-1. The width and
	/// height from data only size the texture until LoadImage replaces it with the image's own
	/// size.
	/// </summary>
	public IEnumerator loadGif(CrossPromoObject data, int index){
		PhoenixDebug.Log ("CrossPromo", "Start loadGif index =" + index);
		string delay = File.ReadAllText (Application.persistentDataPath + "/CrossPromo/" + index + "/CrossPromo_delay.txt");

		int iFrame = 0;
		foreach (string strDelay in delay.Split(','))
		{
			byte[] byteFrame = File.ReadAllBytes (Application.persistentDataPath + "/CrossPromo/" + index + "/CrossPromo_" + iFrame + ".png");
			Texture2D texture = new Texture2D(data.width, data.height);
			texture.LoadImage (byteFrame);
			texture.Apply ();

			// Every cached frame gets RestoreToBackgroundColor, whatever the source GIF specified.
			GifFrame frame = new GifFrame(texture, float.Parse(strDelay, System.Globalization.CultureInfo.InvariantCulture), DisposalMethod.RestoreToBackgroundColor);
			SpriteFrames.ins ().addSprite (new SpriteFrame (frame, iFrame, index));
			iFrame++;
			yield return null;
		}

		//complete download all promo cross
		++iCompleteDownloadCrossPromoGif;
		if (iCompleteDownloadCrossPromoGif == listObj.Count) {
			blnCompleteDownloadGif = true;
			PlayerPrefs.SetInt ("CompletedCreateGif", 1);
		}
	}


	/// <summary>
	/// Uses the saved JSON with no version check and no network. If the file is missing, it falls
	/// back to waiting for a connection and downloading.
	/// </summary>
	public IEnumerator loadGifFromCache(){
		PhoenixDebug.Log ("CrossPromo", "Start loadGifFromCache Meta..");
		if (!System.IO.File.Exists (Application.persistentDataPath + "/CrossPromo/RouterMeta.json")) {
			PhoenixDebug.Log ("CrossPromo", "Not found file RouterMeta. Must download again!");
			StartCoroutine(waitNetworkConnect());
			yield break;
		}

		string data = File.ReadAllText (Application.persistentDataPath + "/CrossPromo/RouterMeta.json");

		Dictionary<string, object> dataRoot = PTXPMiniJSON.Json.Deserialize (data) as Dictionary<string, object>;
		foreach(KeyValuePair<string, object> keyvalue in dataRoot)
		{
			if (GameConfigs.xpromo_router.Equals (keyvalue.Key)) {
				Dictionary<string, object> dataslot = PTXPromoDataParser.GetPropertyAsDic(dataRoot, keyvalue.Key);
				foreach (KeyValuePair<string, object> keyslot in dataslot) {

					List<object> listAd = PTXPromoDataParser.GetPropertyAsObjList (dataslot, "ads");

					listObj = new List<CrossPromoObject> ();
					for (int i = 0; i < listAd.Count; i++) 
					{
						Dictionary<string, object> dataAds = PTXPromoDataParser.GetPropertyAsDic(dataRoot, listAd[i].ToString());

						CrossPromoObject objJson = new CrossPromoObject(listAd[i].ToString(), listObj.Count, dataAds);
						if (objJson.enabled) {
							listObj.Add (objJson);
						}
					}

					for (int j = 0; j < listObj.Count; j++) {
						StartCoroutine(loadGif (listObj [j], j));
					}
					break;
				}
				break;
			}
		}
	}
}
