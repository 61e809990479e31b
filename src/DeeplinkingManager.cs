/*
 * Turns incoming link strings into a pending request and a room id, then acts on that request. A
 * universal link needs "goto=" after its first character. A scheme link must start with the app's
 * own scheme prefix. Only a "multiplayer" target that also carries a room value becomes
 * JOIN_MULTIPLAYER. When the active scene is MainMenu, the join starts at once; otherwise it waits
 * for the "StartJoinOnlineMultiplayer" event. The join asks the SDK for a machine for the room and
 * then registers OnMultiEvent. OnMultiEvent logs in after connecting and shows a dialog on each
 * failure. On an idle machine status it starts an online multiplayer game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using UnityEngine.Events;

using proto.msg_system;
using CaldeZa;
using MyClasses;

public class DeeplinkingManager : MonoBehaviour
{
	public enum Deeplink
	{
		NONE,
		INVITE,
		JOIN_MULTIPLAYER,

	}

	[Inject]
	private ISceneController sceneController;
	/// <summary>
	/// Written by both link callbacks and read by ProcessDeeplinkRequest; it is NONE unless the
	/// last parsed link named both multiplayer and a room.
	/// </summary>
	private Deeplink DeepLinkRequest;
	private GameManager gamemanager;
	[SerializeField]
	private GameObject ObLoading;

	[Inject]
	GameManager gameManager ;

	[Inject] CaldeZa.PhoenixSDK Sdk = null;



	void Awake()
	{
		DontDestroyOnLoad (this.gameObject);
	}

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Kept between calls and read later by StartJoinOnlineMultiplayerRequest, which may run only
	/// after a scene change.
	/// </summary>
	private string roomId = string.Empty;

	/// <summary>
	/// Expects "goto=" after the start of the message, e.g.
	/// "...?goto=multiplayer&amp;room=42&amp;src=a" gives strGoto "multiplayer" and roomId "42".
	/// </summary>
	public void OnUniversalLinkCallBack (string message)
	{
		PhoenixDebug.Log ("MultiPlay", "*** OnDeepLinkCallBack : " + message);

		string universalLink = message;
		DeepLinkRequest = Deeplink.NONE; // a link that is not a room link must not repeat the previous one
		PhoenixDebug.Log ("MultiPlay", "*** universalLink : " + universalLink);
		string strGoto = string.Empty;

		int nPos = universalLink.IndexOf ("goto=");

		if (nPos > 0) { 
			universalLink = universalLink.Substring (nPos + "goto=".Length, universalLink.Length - (nPos + "goto=".Length));

			nPos = universalLink.IndexOf ("&");
			if (nPos > 0) {
				strGoto = universalLink.Substring (0, nPos);
			} else {
				strGoto = universalLink;
			}

			// The length test needs text after the target. A bare "goto=multiplayer" leaves the
			// request at NONE.
			if (strGoto == "multiplayer" && universalLink.Length > strGoto.Length) {
				DeepLinkRequest = Deeplink.JOIN_MULTIPLAYER;

				// Skips the target plus the one separator character after it, so the remainder
				// starts at the next parameter.
				universalLink = universalLink.Substring (strGoto.Length + 1, universalLink.Length - (strGoto.Length + 1));
				if (universalLink.StartsWith ("room")) {
					universalLink = universalLink.Substring ("room=".Length, universalLink.Length - "room=".Length);
					nPos = universalLink.IndexOf ("&");
					if (nPos > 0) {
						roomId = universalLink.Substring (0, nPos);
					} else {
						roomId = universalLink;
					}
					PhoenixDebug.Log ("MultiPlay", "*** Room ID : " + roomId);


				} else {
					DeepLinkRequest = Deeplink.NONE;
				}

			}
		}else {
			DeepLinkRequest = Deeplink.NONE;
		}

		ProcessDeeplinkRequest ();


	}

	/// <summary>
	/// Expects the scheme prefix, then one separator character, then "goto=". For example, prefix +
	/// "/goto=multiplayer&amp;room=7" gives strGoto "multiplayer" and roomId "7". A target other
	/// than "multiplayer" leaves the request at NONE, as set above.
	/// </summary>
	public void OnDeepLinkCallBack(string message)
	{
		PhoenixDebug.Log ("MultiPlay", "OnDeepLinkCallBack : " + message);
		string message_android = message;
		DeepLinkRequest = Deeplink.NONE; // a link that is not a room link must not repeat the previous one
		string strGoto = string.Empty;
		string schemePrefix = "dorbetor://"+Application.identifier;
		if (message_android.StartsWith (schemePrefix)) {
			// The +1 drops the single character between the prefix and "goto".
			message_android = message_android.Substring (schemePrefix.Length + 1, message_android.Length - (schemePrefix.Length + 1));
			if (message_android.StartsWith ("goto")) {
				message_android = message_android.Substring ("goto=".Length, message_android.Length- "goto=".Length);
				int nPos = message_android.IndexOf ("&");
				if (nPos > 0) {
					strGoto = message_android.Substring (0, nPos);
				} else {
					strGoto = message_android;
				}
				if (strGoto == "multiplayer" && message_android.Length > strGoto.Length) {
					DeepLinkRequest = Deeplink.JOIN_MULTIPLAYER;

					PhoenixDebug.Log ("MultiPlay", "*** strGoto : " + strGoto);
					message_android = message_android.Substring (strGoto.Length + 1, message_android.Length - (strGoto.Length + 1));
					if (message_android.StartsWith ("room")) {
						message_android = message_android.Substring ("room=".Length, message_android.Length - "room=".Length);
						nPos = message_android.IndexOf ("&");
						if (nPos > 0) {
							roomId = message_android.Substring (0, nPos);
						} else {
							roomId = message_android;
						}
						PhoenixDebug.Log ("MultiPlay", "*** Room ID : " + roomId);


					} else {
						DeepLinkRequest = Deeplink.NONE;
					}

				}
			}
		} else {
			DeepLinkRequest = Deeplink.NONE;
		}

		ProcessDeeplinkRequest ();


	}

	void ProcessDeeplinkRequest()
	{
		string ActiveScene = SceneManager.GetActiveScene ().name;

		// Only JOIN_MULTIPLAYER is acted on; NONE does nothing.
		switch (DeepLinkRequest) {
		case Deeplink.JOIN_MULTIPLAYER:
			if (ActiveScene == "MainMenu") {
				StartJoinOnlineMultiplayerRequest ();
			} else {
				// Outside MainMenu the join is deferred to the event. Only the Loading and Game
				// scenes also switch to MainMenu here. In any other scene, the listener alone is
				// registered.
				EventManager.StartListening ("StartJoinOnlineMultiplayer", StartJoinOnlineMultiplayerRequest);
				if (ActiveScene == "Loading" || ActiveScene == "Game") {
					sceneController.ChangeScene ("MainMenu");
				}
			}
			break;
		}				
	}

	/// <summary>
	/// The success callback registers OnMultiEvent for the six connection events before handing the
	/// lobby result to MultiplayerManager. This order means the handler is already listening when
	/// connection events arrive.
	/// </summary>
	private void StartJoinOnlineMultiplayerRequest()
	{
		Sdk.FindMachineRequest (GameConfigs.GameCode, GameConfigs.GameClientVersion.ToString (), roomId,
			delegate(LoobyDataResult result) {
				MultiplayerManager.Instance.addListeners (OnMultiEvent, 
					MultiEvent.CONNECTING,
					MultiEvent.CONNECTION_SUCCESS, 
					MultiEvent.CONNECTION_FAILED, 
					MultiEvent.CONNECTION_LOST, 
					MultiEvent.LOGIN_FAILED, 
					MultiEvent.STATUS_CHANGED);
				MultiplayerManager.Instance.onLoobyResult (result);
			},
			delegate(int code, string errmsg) {
				// When the server gives an error message, it is used as the localization key in
				// place of the default key.
				string strMsg = "_MESSAGE_MULTI_SERVER_ERROR";
				if (errmsg != null) {
					strMsg = errmsg;
				}
				gameManager.CreateConfirmationDialog(string.Empty, "Connection", MyLocalizationManager.LoadKey(strMsg), null);
			});



		// Removed right after the request is issued, so a later firing of the event does not start
		// a second join from this registration.
		EventManager.StopListening ("StartJoinOnlineMultiplayer", StartJoinOnlineMultiplayerRequest);
	}

	public void OnMultiEvent(MultiEvent e, object data)
	{
		// CONNECTION_SUCCESS only sends the login and keeps the handler. Failure cases show a
		// dialog and unregister. STATUS_CHANGED unregisters only when the machine is idle.
		switch (e) {
		case MultiEvent.CONNECTING:
			{
				break;
			}

		case MultiEvent.CONNECTION_SUCCESS:
			MultiplayerManager.Instance.sendLogin(GameConfigs.GameCode, GameConfigs.GameClientVersion);
			break;

		case MultiEvent.CONNECTION_FAILED:
			gameManager.CreateConfirmationDialog(string.Empty, "Connection", MyLocalizationManager.LoadKey("_MESSAGE_CONNECTION_FAILED"), null);
			MultiplayerManager.Instance.removeListener(OnMultiEvent);
			break;

		case MultiEvent.CONNECTION_LOST:
			gameManager.CreateConfirmationDialog(string.Empty, "Connection", MyLocalizationManager.LoadKey("_MESSAGE_CONNECTION_LOST"), null);
			MultiplayerManager.Instance.removeListener(OnMultiEvent);
			break;

		case MultiEvent.LOGIN_FAILED:
			{
				string strMesg = "_MESSAGE_MULTI_SERVER_ERROR";
				if (data != null) {
					strMesg = data.ToString ();
				}
				gameManager.CreateConfirmationDialog(string.Empty, "Connection", MyLocalizationManager.LoadKey(strMesg), null);
				MultiplayerManager.Instance.removeListener(OnMultiEvent);
				break;
			}

		case MultiEvent.STATUS_CHANGED:
			// data is cast to MachineStatus here. Any non-idle status is ignored, and the handler
			// stays registered for the next change.
			if (((MachineStatus)data).status == MachineStatusCode.MACHINE_IDLE) {
				gameManager.ModePlay = GameManager.PlayingMode.Multiplayer_Online;
				MultiplayerManager.Instance.removeListener(OnMultiEvent);
				gameManager.MainMenuScene.StartPhoenix (null);
			}
			break;
		}
				
	}

}
