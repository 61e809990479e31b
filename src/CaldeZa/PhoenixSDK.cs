/*
 * Client for a game backend, run as a Unity MonoBehaviour: it logs players in, keeps their bearer
 * token and its expiry in PlayerPrefs, verifies store purchases, stores save files and controller
 * configs in the cloud, fetches config and legal files, and calls lobby routes. Awake builds the
 * URL roots and restores the token. Start and the login paths fetch server time, and the expiry
 * checks use that sample to judge the token against the server clock rather than the device clock.
 * Nearly every call sends its request through UniRx ObservableWWW, reads the reply with
 * JsonUtility into ResultMessage, and reports asynchronously through caller-supplied succeed and
 * failed delegates. Cloud uploads chain requests: the game data id must exist before a cell is
 * created, and a cell before its file is sent. IsAuthenticated must also be true, which only a
 * successful login in the current session sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;
using MyClasses;
using UniRx;
using UnityEngine;
using Zenject;

namespace CaldeZa
{
	/// <summary>
	/// Instance fields carry the session: the token, the clock samples, the game data id and the
	/// stored login callbacks. Each request reads them when it is built, so clearing the token
	/// after a call has started does not change that call's header.
	/// </summary>
	public class PhoenixSDK : MonoBehaviour
	{
		/// <summary>
		/// Path segments that Awake joins to a host to form the URL roots: BASE_AUTH for login and
		/// payment routes, BASE_CLOUD for the cloud API, BASE_CONFIG for static config files and
		/// BASE_LOBBY for room routes.
		/// </summary>
		public const string BASE_AUTH 			= "gosso";
		public const string BASE_CLOUD 			= "api";
		public const string BASE_ONLINE 		= "ceto";
		public const string BASE_CONFIG 		= "PhoenixStandalone";
		public const string BASE_LOBBY 			= "lobby";

		/// <summary>
		/// Host names per environment. Awake builds the auth, cloud and config roots from
		/// BASE_SERVER_PROD, while the lobby root takes BASE_CONFIG_PROD as its host.
		/// </summary>
		public const string BASE_SERVER_LOCAL	= "localhost";
		public const string BASE_SERVER_DEV		= "172.20.10.30";
		public const string BASE_SERVER_STAGING = "stg.cloud-service.example";
		public const string BASE_SERVER_PROD	= "prd.cloud-service.example";
		public const string BASE_CONFIG_PROD	= "cloudsave-prod.storage.example";
		public const string BASE_CONFIG_STAGING	= "cloudsave-staging.storage.example";
		public const string BASE_CONFIG_DEV		= "cloudsave-dev.storage.example";

		/// <summary>
		/// URL roots set once in Awake. Each ends in a slash, so callers append relative paths such
		/// as common/time with no leading slash. They stay null until Awake has run.
		/// </summary>
		private string BASE_AUTHEN_URL;
		private string BASE_CLOUD_URL;
		private string BASE_CONFIG_URL;
        private string BASE_LOBBY_URL;
        
        /// <summary>
        /// ERR_EXCEPTION is the code given to failed callbacks when a request throws. ERR_NONE is
        /// the only status the older cloud and lobby routes accept, while _CheckResult also takes
        /// 201 and 202.
        /// </summary>
        private const int ERR_EXCEPTION 		= 102;
        private const int ERR_NONE 				= 200;

		/// <summary>
		/// Set by Setup and sent as gameInfoId by CreateGameDataID and GetGameData, so Setup has to
		/// run before the first upload or cell listing in a session.
		/// </summary>
		private string gameInfoID;

        /// <summary>
        /// Result delegates shared by almost every request. OnFailed carries the server's code and
        /// message, or ERR_EXCEPTION or ERR_UNAUTHORIZE with the exception text when the transport
        /// fails.
        /// </summary>
        public delegate void OnSucceed<T>(T value);
        public delegate void OnFailed(int errorCode, string message);

		/// <summary>
		/// String-coded pair used only by sendSubcriberMail, whose failures carry a title and a
		/// detail from the mail service reply instead of a numeric code.
		/// </summary>
		public delegate void OnFailedSubMail(string errorCode, string message);
		public delegate void OnSucceedSubMail(string value);
		// -----------------------------------------------------------------
		// ACCESS - AUTHENTICATION
		// -----------------------------------------------------------------

		// Error Code
		public const int ERR_UNAUTHORIZE       				= 401;
		/// <summary>
		/// ERR_UNAUTHORIZE is returned both by the IsAuthenticated guards and for transport
		/// exceptions in login, payment and ad-tracking calls, so a 401 in a failed callback does
		/// not by itself show that the server refused the token.
		/// </summary>
		public const int ERR_AUTH_FAILED       				= 140;
		public const int ERR_TOKEN_INVALID     				= 141;
		public const int ERR_TOKEN_EXPIRED     				= 142;

		// Phoenix Token - Valid through entire session
		private const string TOKEN_STRING 					= "phoenix_access_token";
		/// <summary>
		/// PlayerPrefs keys for the login result. TOKEN_EXPIRE keeps the server's expireDate string
		/// exactly as received, so it must match DateTimeFormat to be read back.
		/// </summary>
		private const string TOKEN_EXPIRE 					= "phoenix_token_expire";
		private const string TOKEN_REFRESH 					= "phoenix_refresh_token";
		/// <summary>
		/// Day-first format for token expiry strings. It differs from DATE_TIME_FORMAT, which is
		/// month-first and used only for the cloud save timestamp.
		/// </summary>
		private const string DateTimeFormat 				= "dd/MM/yyyy HH:mm:ss";
		/// <summary>
		/// Restored from PlayerPrefs in Awake and sent as "Bearer " plus this value; when it is
		/// null the header is just "Bearer ".
		/// </summary>
		private string accessToken;

		// Authentication State
		private bool isAuthenticated 						= false;

		// Authenticate Phoenix data
		private string authCode								= null;
		/// <summary>
		/// Callbacks stored by AuthenticateGG and AuthenticateGameCenter for Authenticate to use. A
		/// second login started before the first answers replaces them, and both answers then go to
		/// the newer pair.
		/// </summary>
		private OnSucceed<TokenResult> succeed				= null;
		private OnFailed failed								= null;
		private string businessToken							= null;

		private OnSucceedSubMail succeedSubMail				= null;
		private OnFailedSubMail failedSubMail				= null;
		// -----------------------------------------------------------------
		// ACCESS - CLOUD SAVING
		// -----------------------------------------------------------------
		// Error Code
		private const int ERR_FILE_NOT_FOUND  				= 404;

		// Role
		private const string USER_ROLE						= "phoenix_user_role";
		/// <summary>
		/// Both the integer and the name of each member reach the server. The newer routes send
		/// (int)os (PC 1, iOS 2, Android 3), ProcessUploadSave sends the name, and the force-update
		/// URL embeds the integer, so inserting or renaming members changes what is sent.
		/// </summary>
		public enum PlatformOS
		{
			UNKNOWN 										= 0,
			PC,
			iOS,
			Android
		}

		/// <summary>
		/// PlayerPrefs key for the game data id. It is written whenever an id is created or
		/// fetched, and the GameDataID property reads it.
		/// </summary>
		private const string GAME_DATA_STRING				= "phoenix_game_data_id";
		
		/// <summary>
		/// Written by SaveCloudSaveTimestamp with local time, not UTC, in the month-first
		/// DATE_TIME_FORMAT.
		/// </summary>
		private const string CLOUD_SAVE_LAST_TIMESTAMP 		= "phoenix_cloud_save_last_timestamp";
		private const string DATE_TIME_FORMAT 				= "MM/dd/yyyy HH:mm:ss";
		private const int CLOUD_SAVE_INTERVAL 				= 30; // 30 minutes

		/// <summary>
		/// Cleared in Awake rather than loaded from GAME_DATA_STRING, so the first upload or cell
		/// listing of each session fetches or creates the id again before using it.
		/// </summary>
		private string gameDataID;
		/// <summary>
		/// Injected by Zenject. DownloadLegalReference and DownloadCountryRegulationIndex read
		/// their URLs from it, so injection must be done before those coroutines start.
		/// </summary>
		[Inject] protected WebviewManager _webviewManager;
		/// <summary>
		/// Status that ProcessUploadSaveData_New puts on a GameCellDTO when CheckCloudSaveInterval
		/// blocks an upload.
		/// </summary>
		public static string NOT_UPLOADED = "NOT_UPLOADED";
		//
		// General
		//
		public System.Action<string> onLegalReferenceDownloaded;
		public System.Action<string> onCountryRegulationIndexDownloaded;
		void Awake()
		{
			BASE_AUTHEN_URL 		= HTTPS + BASE_SERVER_PROD + "/" + BASE_AUTH + "/";
			BASE_CLOUD_URL 			= HTTPS + BASE_SERVER_PROD + "/" + BASE_CLOUD + "/";
			BASE_CONFIG_URL 		= HTTPS + BASE_SERVER_PROD + "/" + BASE_CONFIG + "/";
            BASE_LOBBY_URL          = HTTPS + BASE_CONFIG_PROD + "/"  + BASE_LOBBY + "/";

			// Resources.Load returns null for a missing asset, so cert_development must exist in
			// Resources; otherwise reading .text throws and the token restore below never runs.
			TextAsset cert 			= Resources.Load<TextAsset>("cert_development");
			AndroidHttpsHelper.AddCertificate(cert.text);
			
			// The token survives restarts through PlayerPrefs, but isAuthenticated stays false, so
			// UploadSave and the other IsAuthenticated guards refuse until a login succeeds again
			// in this session.
			accessToken 			= PlayerPrefs.GetString(TOKEN_STRING, null);
			gameDataID 				= string.Empty;
		}

		private string HTTPS = "https://";
		private string playerID = string.Empty;

		// Use this for initialization
		void Start ()
		{
			// Primes curservertime so that later expiry checks compare against server time.
			// Offline, the clock fields keep their UtcNow initial values.
			if (NetworkManager.Instance.IsConnect)
			{
				GetServerTime();
			}
		}

		/// <summary>
		/// Logs the exception and nothing else; callers still report the failure through their own
		/// failed delegate.
		/// </summary>
		void OnException(Exception ex)
		{
			Debug.LogException(ex);
		}

		/// <summary>
		/// Gives the same result as string.IsNullOrEmpty.
		/// </summary>
		bool IsStrEqualNull(string str)
		{
			return str == null || str == string.Empty;
		}

		/// <summary>
		/// Used when headers are logged: the bearer token under X-Authorization becomes "***", and
		/// every other header value, such as X-Game, is logged as is.
		/// </summary>
		string MaskHeaderValue(string key, string value)
		{
			return key == "X-Authorization" ? "***" : value;
		}

		//
		// Phoenix Custom Attributes
		//

		public void Setup(string gameInfoID)
		{
			this.gameInfoID 	= gameInfoID;
		}

		/// <summary>
		/// Reads PlayerPrefs, not the gameDataID field, so it can return an id saved in an earlier
		/// session while the field is still empty. It returns null when no id was ever saved.
		/// </summary>
		public string GameDataID
		{
			get
			{
				return PlayerPrefs.GetString(GAME_DATA_STRING, null);
			}
		}

		/// <summary>
		/// Persisted in PlayerPrefs with 0 as the default, and the setter saves at once.
		/// GetUserID_New and ClampUserRole can only raise it; ClearToken sets it back to 0.
		/// </summary>
		public int UserRole
		{
			get
			{
				return PlayerPrefs.GetInt( USER_ROLE, 0);
			}

			private set
			{
				PlayerPrefs.SetInt(USER_ROLE, value);
                PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Fixed id returned as is; it is not read from the server or from PlayerPrefs.
		/// </summary>
		public string ControllerConfigID
		{
			get
			{
				return "580749a2c962bc060ad14853";
			}
		}

		/// <summary>
		/// Clears the token in memory and in PlayerPrefs and resets the role. The refresh token and
		/// the expiry keys stay in PlayerPrefs.
		/// </summary>
		public void ClearToken()
		{
			this.UserRole 		= 0;
			this.accessToken 	= null;
			this.isAuthenticated= false;
			PlayerPrefs.DeleteKey(TOKEN_STRING);
		}
		
		/// <summary>
		/// Without a callback, the return value is the answer: the token must be non-empty and not
		/// past the estimated server time. With a callback, the method always returns true, which
		/// only means the answer will come through cbresult.
		/// </summary>
		public bool isAccessTokenValid(OnSucceed<bool> cbresult = null)
		{
			bool islocaltokenValid = !string.IsNullOrEmpty(accessToken);
			if (cbresult != null)
			{
					// An empty token answers false at once, with no network call.
					if (!islocaltokenValid)
					{
						cbresult(false);
						return true;
					}
					else
					{
						// Online the server-time request started inside answers the callback;
						// offline none starts, so the local result answers it.
						bool isNotExpired = isAccessTokenNotExpired(cbresult);
						if (!NetworkManager.Instance.IsConnect)
						{
							cbresult(isNotExpired);
						}
						return true;
					}
			}
			else
			{
				// The expiry test uses the cached server time and runs only when a token is
				// present.
				islocaltokenValid = islocaltokenValid && isAccessTokenNotExpired();
				PhoenixDebug.Log("ACCOUNT","ExpiredToken:: isAccessTokenValid = "+islocaltokenValid);
				return islocaltokenValid;

			}
		}

		/// <summary>
		/// Accepts 200, 201 and 202. Routes that test status != ERR_NONE instead treat 201 and 202
		/// as failures.
		/// </summary>
		private bool _CheckResult(int responseCode)
		{
			return responseCode == ERR_NONE || responseCode == 201 || responseCode == 202;
		}
		
		/// <summary>
		/// Reads the stored expiry, overwrites the expireDate field with it, and compares it with
		/// the estimated server time. With a callback and a connection, it also starts
		/// GetServerTime, which later answers cbresult with a fresh check.
		/// </summary>
		Boolean isAccessTokenNotExpired(OnSucceed<bool> cbresult = null)
        {
            // Default used when TOKEN_EXPIRE is missing. Any string that ParseExact rejects ends
            // in the catch, which uses the current UTC time.
            String expireDateStr = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
			expireDateStr 		= PlayerPrefs.GetString(TOKEN_EXPIRE, expireDateStr);
            try
            {
                expireDate 		= DateTime.ParseExact(expireDateStr, DateTimeFormat,CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                expireDate = DateTime.UtcNow;
            }
			PhoenixDebug.Log("ACCOUNT","ExpiredToken:"+expireDate);
			if (cbresult!=null && NetworkManager.Instance.IsConnect)
			{
				GetServerTime(cbresult);
				
			}

			// Estimates the server's current time by adding the local time elapsed since the last
			// server sample. Example: the server said 10:00:00 when the local clock read 09:58:00.
			// At local 09:59:00 the delta is 1 minute and the estimate is 10:01:00, so an expiry
			// of 10:00:30 returns false.
			TimeSpan deltatimelocal = DateTime.UtcNow - curlocaltime ;
			DateTime temptime = curservertime + deltatimelocal;
			// An expiry equal to the estimate still counts as valid; only a strictly earlier
			// expiry returns false.
			if (DateTime.Compare(expireDate,temptime)<0)
			{
				return false;
			}
            return true;
        }

		/// <summary>
		/// Requests server time every 15 seconds for as long as the coroutine runs, logging each
		/// outcome at error level.
		/// </summary>
		IEnumerator Getservertimedeltatime()
		{
			while (true)
			{
                GetServerTime((bool b)=>{
                    Debug.LogError(string.Format("Get time server is {0}, with time is {1}",b, curservertime.ToString()));
                });
				yield return new WaitForSeconds(15);
			}
		}
		
		/// <summary>
		/// Shared clock state. curservertime is the last server sample and curlocaltime is the
		/// local UTC time it was taken at. All three fields start at UtcNow, so before any reply
		/// the estimate in isAccessTokenNotExpired equals the local clock.
		/// </summary>
		DateTime expireDate = DateTime.UtcNow;
		DateTime curservertime = DateTime.UtcNow;
		DateTime curlocaltime = DateTime.UtcNow;

		/// <summary>
		/// Posts to common/time and updates curservertime and curlocaltime. The success,
		/// error-status and exception branches each call succeed with a fresh expiry check, so
		/// callers that chain on it continue whatever the outcome.
		/// </summary>
		public void GetServerTime(OnSucceed<bool> succeed = null)
		{
			var form 	= new WWWForm();
        	form.AddField("T", "PD");
			
			PhoenixDebug.Log("ACCOUNT", BASE_CLOUD_URL + "common/time");
			var obs 	= ObservableWWW.Post(BASE_CLOUD_URL+"common/time", form);
			obs.Subscribe(
				x =>
				{
					ResultMessage<TokenResult> resultMsg = JsonUtility.FromJson<ResultMessage<TokenResult>>(x);
					// Sampled when the reply arrives, before the status check, so the local and
					// server values mark the same moment for the next estimate.
					curlocaltime = DateTime.UtcNow;

					if (_CheckResult(resultMsg.status))
					{
                        long temps = 0;
                            // data.time is read as milliseconds since the Unix epoch. An
                            // unparsable value leaves 0, which sets curservertime to the epoch
                            // itself.
                            Int64.TryParse(resultMsg.data.time,out temps);
                        DateTime localepoc =  new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                        curservertime =  localepoc.AddMilliseconds(temps);
						PhoenixDebug.Log("ACCOUNT","Time server:"+curservertime +" ticks time:  "+temps + " Time local:"+ DateTime.UtcNow);
						if (succeed!=null)
						{
							// The check runs after the new sample is stored, so the answer
							// reflects this reply.
							succeed(isAccessTokenNotExpired());
						}
					}else
					{
						// A non-success status falls back to the device clock for the server
						// estimate.
						curservertime = DateTime.UtcNow;
						if (succeed != null )
						{
							succeed(isAccessTokenNotExpired());
						}
					}

				},
				ex =>
				{
					PhoenixDebug.Log("ACCOUNT","GetServerTime.Exception: " + ex.Message);
					OnException(ex);
					// Resetting both samples to the current time makes the estimate equal the
					// local clock.
					curlocaltime = DateTime.UtcNow;
					curservertime = DateTime.UtcNow;
					PhoenixDebug.Log("ACCOUNT","[False]Time server:"+curservertime +" Time local:"+ DateTime.UtcNow);
					if (succeed != null )
					{
						succeed(isAccessTokenNotExpired());
					}
				}
			);
		}
		
		/// <summary>
		/// Set true only by a successful reply to AuthenticateFB or Authenticate, and set false by
		/// ClearToken. It is not restored from PlayerPrefs.
		/// </summary>
		public bool IsAuthenticated
		{
			get
			{
				return isAuthenticated;
			}
		}

		/// <summary>
		/// Facebook login that reports through its own parameters rather than the stored callbacks,
		/// and unlike Authenticate it does not start ad-id tracking. A null businessToken is sent
		/// as an empty field.
		/// </summary>
		public void AuthenticateFB(string fbToken, string userId, 
			OnSucceed<TokenResult> succeed 	= null, 
			OnFailed failed 				= null,
			string businessToken			= null)
		{
			var form 	= new WWWForm();
        	form.AddField("facebookToken", 	fbToken);
        	form.AddField("userId", 		userId);
			form.AddField("businessToken", 	businessToken == null ? "" : businessToken);

			PhoenixDebug.Log("ACCOUNT", BASE_AUTHEN_URL + "api/auth/facebook");
			var obs 	= ObservableWWW.Post(BASE_AUTHEN_URL+"api/auth/facebook", form);
			obs.Subscribe(
				x =>
				{
					ResultMessage<TokenResult> resultMsg = JsonUtility.FromJson<ResultMessage<TokenResult>>(x);
					
					
					// A success status still has to pass a server-time test. GetServerTime runs
					// first, so the returned expiry is compared with a fresh server sample, and
					// only a future expiry is stored.
					if (_CheckResult(resultMsg.status))
					{
						// Save
						GetServerTime((bool b )=>{
							PhoenixDebug.Log("ACCOUNT","Token expire date:"+expireDate + "now Local: "+ DateTime.UtcNow+ " Server return expireDate:"+ resultMsg.data.expireDate + " curservertime: "+curservertime);
							// ParseExact uses the day-first DateTimeFormat, so the server's
							// expireDate must be in that form or this callback throws.
							expireDate = DateTime.ParseExact(resultMsg.data.expireDate, DateTimeFormat, CultureInfo.InvariantCulture);
							// The expiry must be strictly later than the server sample. An equal
							// or earlier expiry fails with the server's code and message even
							// though the status was a success.
							if (DateTime.Compare(expireDate,curservertime)>0)
							{
								isAuthenticated = true;

								// The token, refresh token and raw expiry string reach
								// PlayerPrefs, and accessToken is set, before succeed runs, so the
								// callback can already rely on isAccessTokenValid.
								PlayerPrefs.SetString(TOKEN_STRING, resultMsg.data.accessToken);
								PlayerPrefs.SetString(TOKEN_REFRESH, resultMsg.data.refreshToken);
								PlayerPrefs.SetString(TOKEN_EXPIRE, resultMsg.data.expireDate);
								accessToken = resultMsg.data.accessToken;
								
								if (succeed != null)
								{
									succeed(resultMsg.data);
								}
							}
							else
							{
								expireDate = DateTime.UtcNow;
								if (failed != null)
								{
									failed(resultMsg.code, resultMsg.message);
								}
							}
						});

						
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						// Transport failures are reported as ERR_UNAUTHORIZE with the exception
						// text.
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Stores the callbacks and the login data in fields, then hands off to Authenticate, which
		/// reads the callbacks from those fields. The form carries only gameKey and authCode.
		/// </summary>
		public void AuthenticateGG(string authCode, 
			OnSucceed<TokenResult> succeed 	= null, 
			OnFailed failed 				= null,
			string businessToken			= null)
		{
			
			this.authCode = authCode;
			this.succeed = succeed;
			this.failed = failed;
			this.businessToken = businessToken;

			WWWForm form = new WWWForm();
			form.AddField("gameKey", GameConfigs.gameKey);
        	form.AddField("authCode", authCode);

			string url 	= BASE_AUTHEN_URL + "api/auth/google";

			Authenticate(form, url);
		}

		/// <summary>
		/// Shared login request for Google and Game Center. It has no callback parameters and
		/// reports through the succeed and failed fields, so whichever login method stored them
		/// last receives the result.
		/// </summary>
		public void Authenticate(WWWForm form, string URL)
		{
			PhoenixDebug.Log(URL);
			var obs 	= ObservableWWW.Post(URL, form);
			obs.Subscribe(
				x =>
				{
					Debug.Log("Received: " + URL);
					ResultMessage<TokenResult> resultMsg = JsonUtility.FromJson<ResultMessage<TokenResult>>(x);
					
					// On success, the flow matches AuthenticateFB: a fresh server time, the expiry
					// test, persisting the token, then succeed.
					if (_CheckResult(resultMsg.status))
					{
						// Save
						GetServerTime((bool b )=>{
							PhoenixDebug.Log("ACCOUNT","Token expire date:"+expireDate + "now Local: "+ DateTime.UtcNow+ " Server return expireDate:"+ resultMsg.data.expireDate + " curservertime: "+curservertime);
							expireDate = DateTime.ParseExact(resultMsg.data.expireDate, DateTimeFormat,CultureInfo.InvariantCulture);
							if (DateTime.Compare(expireDate,curservertime)>0)
							{
								isAuthenticated = true;

								PlayerPrefs.SetString(TOKEN_STRING, resultMsg.data.accessToken);
								PlayerPrefs.SetString(TOKEN_REFRESH, resultMsg.data.refreshToken);
								PlayerPrefs.SetString(TOKEN_EXPIRE, resultMsg.data.expireDate);
								accessToken = resultMsg.data.accessToken;
								PhoenixDebug.Log("ACCOUNT","Authenticate accessToken received");
								// Ad-id tracking starts right after the token is set, so its
								// request carries the new bearer token. succeed does not wait for
								// the tracking result.
								GetAndTrackingAdsId();
								if (succeed != null)
								{
									succeed(resultMsg.data);
								}
							}
							else
							{
								expireDate = DateTime.UtcNow;
								if (failed != null)
								{
									failed(resultMsg.code, resultMsg.message);
								}
							}
							
						});
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log("ACCOUNT","Authenticate.Exception: " + ex.Message);
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
			);
		}

		/// <summary>
		/// Game Center login. It stores the callbacks, then forwards the signature fields plus
		/// gameKey to Authenticate; authCode keeps its previous value.
		/// </summary>
		public void AuthenticateGameCenter(string publicKeyURL, 
			string playerID, 
			string bundleID, 
			string timestamp, 
			string salt, 
			string signature, 
			string playerName,
			OnSucceed<TokenResult> succeed 	= null, 
			OnFailed failed 				= null,
			string businessToken			= null)
		{
			this.succeed = succeed;
			this.failed = failed;
			this.businessToken = businessToken;

			WWWForm form = new WWWForm();
			form.AddField("publicKeyURL", publicKeyURL);
        	form.AddField("playerID", playerID);
			form.AddField("bundleID", bundleID);
			form.AddField("timestamp", timestamp);
			form.AddField("salt", salt);
			form.AddField("signature", signature);
			form.AddField("playerName", playerName);
			form.AddField("gameKey", GameConfigs.gameKey);
			
			string url = BASE_AUTHEN_URL + "api/auth/apple";

			Authenticate(form, url);
		}

		/// <summary>
		/// Verifies an App Store receipt. isSupscription picks the subscription route, otherwise
		/// the product route. The request carries the bearer token and the X-Game header;
		/// businessToken is not sent.
		/// </summary>
		public void CheckPaymentApple(bool isSupscription,
			string receiptData, 
			string currencyCode,
			OnSucceed<string> succeed 	= null, 
			OnFailed failed 				= null,
			string businessToken			= null)
		{
			var form 			= new WWWForm();
        	form.AddField("receiptData", 		receiptData);
        	form.AddField("currencyCode", 		currencyCode);
			
			var header 			= new Dictionary<string, string>();
			header.Add("X-Authorization", 		"Bearer " + accessToken);
			header["X-Game"] 	= GameConfigs.gameKey;
			string url			= BASE_AUTHEN_URL + "api/payments/apple/";
			if (isSupscription == false)
			{
				url += "product";
			}
			else
			{
				url += "subscription";
			}
			PhoenixDebug.Log("IAP","CheckPaymentApple: " + url);
			var obs 			= ObservableWWW.Post(url, form, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					
					if (_CheckResult(resultMsg.status))
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
			);
			// Runs right after subscribing, before any reply arrives.
			PhoenixDebug.Log("IAP","CheckPaymentAppleProduct.EndFunction");
		}

		/// <summary>
		/// Sends the receipt to the restore route and passes on the list that JsonUtility builds
		/// from data.
		/// </summary>
		public void RestorePurchaseApple(string receiptData, 
			string currencyCode,
			OnSucceed<List<IOSRestorePurchaseItemData>> succeed 	= null, 
			OnFailed failed 				= null,
			string businessToken			= null)
		{
			var form 			= new WWWForm();
        	form.AddField("receiptData", 		receiptData);
        	form.AddField("currencyCode", 		currencyCode);
			
			var header 			= new Dictionary<string, string>();
			header.Add("X-Authorization", 		"Bearer " + accessToken);
			header["X-Game"] 	= GameConfigs.gameKey;
			string url			= BASE_AUTHEN_URL + "api/payments/apple/restore";
			
			PhoenixDebug.Log("IAP","RestorePurchaseApple: " + url);
			var obs 			= ObservableWWW.Post(url, form, header);
			obs.Subscribe(
				x =>
				{
					PhoenixDebug.Log("IAP","RestorePurchaseApple.JSON: " + x);
					ResultMessage<List<IOSRestorePurchaseItemData>> resultMsg = JsonUtility.FromJson<ResultMessage<List<IOSRestorePurchaseItemData>>>(x);
					
					if (_CheckResult(resultMsg.status))
					{
						PhoenixDebug.Log("IAP", "RestorePurchaseApple.JSON.data: " + resultMsg.data);
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
					else if (failed != null)
					{
						// Unlike the other calls, a failed status passes the status itself and an
						// empty message.
						failed(resultMsg.status, "");
					}
				},
				ex =>
				{
					PhoenixDebug.Log("IAP", "RestorePurchaseApple exception: " + ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
			);
			PhoenixDebug.Log("IAP","RestorePurchaseApple.EndFunction");
		}

		/// <summary>
		/// Verifies a Google Play purchase. As in CheckPaymentApple, the route suffix follows
		/// isSupscription, and the bearer token and X-Game header are attached.
		/// </summary>
		public void CheckPaymentGG(bool isSupscription,
			string packageName, 
			string sku,
			string purchaseToken, 
			string orderId,
			string currencyCode,
			OnSucceed<string> succeed 	= null, 
			OnFailed failed 				= null,
			string businessToken			= null)
		{
			var form 			= new WWWForm();
        	form.AddField("packageName", 		packageName);
        	form.AddField("sku", 				sku);
			form.AddField("purchaseToken",		purchaseToken);
			form.AddField("currencyCode",		currencyCode);
			//add for refund test
			if (String.IsNullOrEmpty(orderId)){
				string orderIdTemp = "TEST_";
                orderIdTemp +=  GetTimestamp(System.DateTime.UtcNow);
				form.AddField("orderId", orderIdTemp);
			}
        	
			form.AddField("orderId", orderId);
			var header 			= new Dictionary<string, string>();
			header.Add("X-Authorization", 		"Bearer " + accessToken);
			header["X-Game"] 	= GameConfigs.gameKey;
			string url			= BASE_AUTHEN_URL + "api/payments/google/";
			if (isSupscription == false)
			{
				url += "product";
			}
			else
			{
				url += "subscription";
			}
			PhoenixDebug.Log("IAP","CheckPaymentGG: " + url);
			var obs 			= ObservableWWW.Post(url, form, header);
			obs.Subscribe(
				x =>
				{
					PhoenixDebug.Log("IAP","CheckPaymentGG.JSON: " + x);
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					
					if (_CheckResult(resultMsg.status))
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log("IAP", "RestorePurchaseGoogle exception: " + ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
			);
		}
		/// <summary>
		/// GET of the payment item list with the bearer and X-Game headers; businessToken is not
		/// used.
		/// </summary>
		public void GetActivePaymentItems(OnSucceed<List<PaymentItemDTO>> succeed = null, OnFailed failed = null, string businessToken = null)
		{
			var header 			    = new Dictionary<string, string>();
			header.Add("X-Authorization", 		"Bearer " + accessToken);
			header ["X-Game"] 	= GameConfigs.gameKey;
			string url			= BASE_AUTHEN_URL + "api/payments/google/items";
			PhoenixDebug.Log(url);
			var obs 			= ObservableWWW.Get(url, header);
			
			obs.Subscribe(
				x =>
				{
					PhoenixDebug.Log("IAP","GetActivePaymentItems.JSON: " + x);
					ResultMessage<List<PaymentItemDTO>> resultMsg = JsonUtility.FromJson<ResultMessage<List<PaymentItemDTO>>>(x);
					
					if (_CheckResult(resultMsg.status))
					{
					PhoenixDebug.Log("IAP","GetActivePaymentItems success");
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
			);

		}
		/// <summary>
		/// Produces eighteen digits: year, month, day, hour, minute and second, then four fraction
		/// digits in ten-thousandths of a second, so the values sort in time order as plain
		/// strings.
		/// </summary>
		private String GetTimestamp(DateTime value)
        {
            return value.ToString("yyyyMMddHHmmssffff");
        }
		/// <summary>
		/// Asks Unity for the advertising id and forwards it to trackingAdsId whatever
		/// trackingEnabled or error report. No callbacks are passed, so the tracking result is only
		/// logged.
		/// </summary>
		void GetAndTrackingAdsId()
		{
			UnityEngine.Application.RequestAdvertisingIdentifierAsync(
				(string advertisingId, bool trackingEnabled, string error) =>
				{
					PhoenixDebug.Log("ACCOUNT","advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
					trackingAdsId(advertisingId);
				}
			);
		}

		/// <summary>
		/// Posts the id to games/players/advertising with the bearer token and the X-Game header.
		/// </summary>
		public void trackingAdsId(string adsId, OnSucceed<string> succeed = null, OnFailed failed = null)
		{
			var form 			= new WWWForm();
			
			form.AddField("advertisingId", 		adsId);
			
			var header 			= new Dictionary<string, string>();
			header.Add("X-Authorization", 		"Bearer " + accessToken);
			header["X-Game"] 	= GameConfigs.gameKey;
			string url			= BASE_CLOUD_URL +"games/players/advertising";
			PhoenixDebug.Log(url);
			PhoenixDebug.Log("ACCOUNT","trackingAdsId: " + adsId);
			var obs 			= ObservableWWW.Post(url, form, header);
			obs.Subscribe(
				x =>
				{
					PhoenixDebug.Log("ACCOUNT","result of trackingAdsId: " + x);
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					
					if (_CheckResult(resultMsg.status))
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log("ACCOUNT","trackingAdsId exception: " + ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
			);
		}

		/// <summary>
		/// Subscribes an address through common/mailchimp/subscribed/, appended to the path as
		/// given. Only the X-Game header is sent, with no bearer token.
		/// </summary>
		public void sendSubcriberMail(string mail, OnSucceedSubMail succeed = null, OnFailedSubMail failed = null)
		{
			var header 			    = new Dictionary<string, string>();
			header ["X-Game"] 	    = GameConfigs.gameKey;
			string url			    = BASE_CLOUD_URL +"common/mailchimp/subscribed/"+mail;
			PhoenixDebug.Log(url);
			var obs 			    = ObservableWWW.Get(url, header);
			
			obs.Subscribe(
				x =>
				{
					PhoenixDebug.Log("PHX","sendSubcriberMail.JSON: " + x);
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					
					// The reply has two layers: the outer envelope must succeed, and then data is
					// itself JSON from the mail service. A status of "subscribed" is success;
					// anything else is reread as an error object, whose title and detail become
					// the failure.
					if (_CheckResult(resultMsg.status))
					{
						PhoenixDebug.Log("PHX", "sendSubcriberMail success"+ resultMsg.data);
						
							MainMenuScene.MailChimpResultOK resultMsgDetail = JsonUtility.FromJson<MainMenuScene.MailChimpResultOK>(resultMsg.data);
							if (resultMsgDetail!=null && resultMsgDetail.status.Equals("subscribed") )
							{
								if (succeed != null)
								{
								succeed(resultMsgDetail.status);
								}
							}
							else
							{
							MainMenuScene.MailChimpResult resultMsgDetailFalse = JsonUtility.FromJson<MainMenuScene.MailChimpResult>(resultMsg.data);
							if (failed != null)
							{
							failed(resultMsgDetailFalse.title, resultMsgDetailFalse.detail);
							}
							}
					}
					else if (failed != null)
					{
						// Numeric codes are turned into strings to fit OnFailedSubMail, and
						// exceptions report "102".
						failed(resultMsg.code.ToString(), resultMsg.message);
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION.ToString(), ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Older delete route: a POST to deleteGameCell with the cell id in the form. The headers
		/// start from form.headers with auth added, and success needs a status of exactly 200.
		/// </summary>
		public void DeleteSave(string cellID, 
			OnSucceed<CloudGameDataResult> succeed 	= null, 
			OnFailed failed 						= null)
		{
			var form 			= new WWWForm();
			form.AddField("gameCellId", 		cellID);
			
			var header 			= form.headers;
			header["X-Authorization"] 	= "Bearer " + accessToken;
			header["X-Game"] 	= GameConfigs.gameKey;
			var obs 			= ObservableWWW.Post(BASE_CLOUD_URL+"deleteGameCell", form.data, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<CloudGameDataResult> resultMsg = JsonUtility.FromJson<ResultMessage<CloudGameDataResult>>(x);
					
					if (resultMsg.status != ERR_NONE)
					{
						if (failed != null)
						{
							failed(resultMsg.code, resultMsg.message);
						}
					}
					else
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
				},
				ex =>
				{
					// Transport errors are not logged here; they go straight to failed as
					// ERR_EXCEPTION.
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Uploads a save file in up to four steps: create the game data id if the field is empty,
		/// create a cell if cellID is empty, read the local file, then post it. Each step continues
		/// from the previous step's callback, and a failure at any step goes to failed.
		/// </summary>
		public void UploadSave(string localFilePath,
			string cellID,
			int hoursPlayed, 
			PlatformOS os, 
			OnSucceed<CloudCellUploadResult> succeed 	= null, 
			OnFailed failed 							= null)
		{
			// Checks the in-session flag, not the stored token, so after a restart the player must
			// log in again before uploading.
			if (!IsAuthenticated)
			{
				if (failed != null)
				{
					failed(ERR_UNAUTHORIZE, "Unauthorized");
				}
				
				return;
			}
			
			// The timestamp is written as soon as the guard passes, before any request, so it
			// marks the attempt even if the upload later fails.
			SaveCloudSaveTimestamp();
			
			if (!IsStrEqualNull(gameDataID))
			{
				if (IsStrEqualNull(cellID))
				{
					CreateGameCell((CloudCellDataResult gameCellId) =>
					{
						ProcessUploadSave(localFilePath, 
							gameCellId._id, 
							hoursPlayed, 
							os, 
							succeed, 
							failed);
					}, failed);
				}
				else
				{
					ProcessUploadSave(localFilePath, 
						cellID, 
						hoursPlayed, 
						os, 
						succeed, 
						failed);
				}
			}
			else
			{
				// The new id is saved to the field and to PlayerPrefs before the cell step,
				// because CreateGameCell reads gameDataID from the field.
				CreateGameDataID(gameInfoID,
					(CloudGameDataResult result) =>
					{
						PhoenixDebug.Log("SAVELOAD", "CreateGameDataID - Result: " + result._id);
						gameDataID = result._id;
						PlayerPrefs.SetString(GAME_DATA_STRING, gameDataID);
                        PlayerPrefs.Save();

						if (IsStrEqualNull(cellID))
						{
							CreateGameCell((CloudCellDataResult gameCellId) =>
							{
								ProcessUploadSave(localFilePath, 
									gameCellId._id, 
									hoursPlayed, 
									os, 
									succeed, 
									failed);
							}, failed);
						}
						else
						{
							ProcessUploadSave(localFilePath, 
								cellID, 
								hoursPlayed,
								os, 
								succeed, 
								failed);
						}
					},
					(int errorCode, string msg) =>
					{
						PhoenixDebug.Log("SAVELOAD", "CreateGameDataID - ErrorCode: " + errorCode + " Msg: " + msg);
						if (failed != null)
						{
							failed(errorCode, msg);
						}
					}
				);
				
				return;
			}
		}

		/// <summary>
		/// Gate that ProcessUploadSaveData_New checks before the metadata PUT. It returns true, so
		/// that call goes ahead.
		/// </summary>
		public bool CheckCloudSaveInterval()
		{
			return true;
		}

		/// <summary>
		/// Stores local time from DateTime.Now in the month-first DATE_TIME_FORMAT.
		/// PlayerPrefs.Save is not called here, so the value is persisted the next time prefs are
		/// saved.
		/// </summary>
		private void SaveCloudSaveTimestamp()
		{
			string now 						= System.DateTime.Now.ToString(DATE_TIME_FORMAT);
			PhoenixDebug.Log("SAVELOAD", "Cloud save interval: " + now);
			PlayerPrefs.SetString(CLOUD_SAVE_LAST_TIMESTAMP, now);
		}

		private void ProcessUploadSave(string localFilePath,
			string cellID,
			int hoursPlayed, 
			PlatformOS os, 
			OnSucceed<CloudCellUploadResult> succeed 	= null, 
			OnFailed failed 							= null)
		{
			// The file is read asynchronously through ObservableWWW rather than System.IO, so this
			// method returns before any bytes are loaded.
			ObservableWWW.GetAndGetBytes("file:///" + localFilePath, null, null)
				.Subscribe(
					(byte[] bytes) =>
					{
						PhoenixDebug.Log("SAVELOAD", "Loaded file successfully: " + bytes.Length);
						
						var form 			= new WWWForm();
						// The file goes under the form field "file" with the filename "save" and
						// the type text/plain, whatever its real content.
						form.AddBinaryData("file", bytes, "save", "text/plain");
						form.AddField("gameCellId", cellID);
						form.AddField("hoursNumber", hoursPlayed);
						// Sends the enum name, such as "Android", not its integer.
						form.AddField("platformOs", System.Enum.GetName(typeof(PlatformOS), os));
						
						// form.headers supplies the multipart Content-Type with its boundary. The
						// auth headers are added to that same dictionary, so the boundary is kept.
						var header 			= form.headers;
						header["X-Authorization"] 	= "Bearer " + accessToken;
						header["X-Game"] 			= GameConfigs.gameKey;
						var obs 			= ObservableWWW.Post(BASE_CLOUD_URL+"saveGameCell", form.data, header);
						obs.Subscribe(
							x =>
							{
								ResultMessage<CloudCellUploadResult> resultMsg = JsonUtility.FromJson<ResultMessage<CloudCellUploadResult>>(x);
								
								if (resultMsg.status != ERR_NONE)
								{
									if (failed != null)
									{
										failed(resultMsg.code, resultMsg.message);
									}
								}
								else
								{
									PhoenixDebug.Log("SAVELOAD", localFilePath + " uploaded to cloud");
									if (succeed != null)
									{
										succeed(resultMsg.data);
									}
								}
							},
							ex =>
							{
								OnException(ex);
								if (failed != null)
								{
									failed(ERR_EXCEPTION, ex.ToString());
								}
							}
						);
					},
					(Exception ex) =>
					{
						Debug.LogException(ex);
						if (failed != null)
						{
							failed(ERR_FILE_NOT_FOUND, "File not found");
						}
					}
				);
		}
		
		/// <summary>
		/// Creates the game data record for gameInfoID; success needs a status of exactly 200.
		/// </summary>
		private void CreateGameDataID(string gameInfoID, 
										OnSucceed<CloudGameDataResult> succeed = null, 
										OnFailed failed = null)
		{
			var form 			= new WWWForm();
			form.AddField("gameInfoId", 		gameInfoID);
			
			var header 			= form.headers;
			header["X-Authorization"] 	= "Bearer " + accessToken;
			header["X-Game"] 	= GameConfigs.gameKey;
			var obs 			= ObservableWWW.Post(BASE_CLOUD_URL+"createGameData", form.data, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<CloudGameDataResult> resultMsg = JsonUtility.FromJson<ResultMessage<CloudGameDataResult>>(x);
					
					if (resultMsg.status != ERR_NONE)
					{
						if (failed != null)
						{
							failed(resultMsg.code, resultMsg.message);
						}
					}
					else
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
				},
				ex =>
				{
					failed(ERR_EXCEPTION, ex.ToString());
				}
			);
		}
		
		/// <summary>
		/// Creates a cell under the current gameDataID field, so callers set that field first.
		/// </summary>
		private void CreateGameCell(OnSucceed<CloudCellDataResult> succeed = null, 
									OnFailed failed = null)
		{
			var form 			= new WWWForm();
			form.AddField("gameDataId", 		gameDataID);
			
			var header 			= form.headers;
			header["X-Authorization"] 	= "Bearer " + accessToken;
			header["X-Game"] 	= GameConfigs.gameKey;
			
			var obs 			= ObservableWWW.Post(BASE_CLOUD_URL+"createGameCell", form.data, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<CloudCellDataResult> resultMsg = JsonUtility.FromJson<ResultMessage<CloudCellDataResult>>(x);
					
					if (resultMsg.status != ERR_NONE)
					{
						if (failed != null)
						{
							failed(resultMsg.code, resultMsg.message);
						}
					}
					else
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Lists the cells for gameDataID and parses the array by cutting it out of the raw reply.
		/// </summary>
		private void GetListGameCell(OnSucceed<IList<CloudCellDataResult>> succeed = null, OnFailed failed = null)
		{
			var header 			= new Dictionary<string, string>();
			header.Add("X-Authorization", 		"Bearer " + accessToken);
			header ["X-Game"] 	= GameConfigs.gameKey;

			PhoenixDebug.Log("SAVELOAD", "Call: " + BASE_CLOUD_URL+"getGameCellByGameData?gameDataId=" + gameDataID);
			var obs 			= ObservableWWW.Get(BASE_CLOUD_URL+"getGameCellByGameData?gameDataId=" + gameDataID, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					
					if (resultMsg.status != ERR_NONE)
					{
						if (failed != null)
						{
							failed(resultMsg.code, resultMsg.message);
						}
					}
					else
					{
						string sub = "{";

						// Only status is read from the envelope. The array is cut from the quote
						// before the first "datas" to the last "]" and wrapped in braces, so
						// {"status":200,"datas":[{...}]} becomes {"datas":[{...}]}, which
						// CloudCellCollection can read.
						int beginIDX 	= x.IndexOf("datas") - 1;
						int endIDX		= x.LastIndexOf("]");
						sub 			+= x.Substring(beginIDX, endIDX - beginIDX + 1) + "}";

						CloudCellCollection resultArray = JsonUtility.FromJson<CloudCellCollection>(sub);
						
						if (succeed != null)
						{
							succeed(resultArray.datas);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Fetches the game data records for gameInfoID. The reply may hold one object or an array.
		/// </summary>
		private void GetGameData(OnSucceed<CloudGameDataResult[]> succeed = null, OnFailed failed = null)
		{
			var form 			= new WWWForm();
			form.AddField("gameInfoId", 		gameInfoID);
			
			var header 			= form.headers;
			header["X-Authorization"] 	= "Bearer " + accessToken;
			header["X-Game"] 	= GameConfigs.gameKey;
			
			var obs 			= ObservableWWW.Post(BASE_CLOUD_URL+"gameDataInfo", form.data, header);
			obs.Subscribe(
				x =>
				{
					// With no "]" anywhere in the reply, data is read as a single record and
					// wrapped in a one-element array. Otherwise the datas array is cut out as in
					// GetListGameCell, ending at this index.
					int idx = x.LastIndexOf("]");
					if (idx < 0)
					{
						ResultMessage<CloudGameDataResult> resultMsg = JsonUtility.FromJson<ResultMessage<CloudGameDataResult>>(x);
						
						if (resultMsg.status != ERR_NONE)
						{
							if (failed != null)
							{
								failed(resultMsg.code, resultMsg.message);
							}
						}
						else
						{
							CloudGameDataResult[] resultArray = new CloudGameDataResult[1];
							resultArray[0] = resultMsg.data;
							PhoenixDebug.Log("SAVELOAD", "RESULT.DATA = " + resultMsg.data);
							if (succeed != null)
							{
								succeed(resultArray);
							}
						}
					}
					else
					{
						ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
						
						if (resultMsg.status != ERR_NONE)
						{
							if (failed != null)
							{
								failed(resultMsg.code, resultMsg.message);
							}
						}
						else
						{
							string sub = "{";

							int beginIDX 	= x.IndexOf("datas") - 1;
							int endIDX		= idx;
							sub 			+= x.Substring(beginIDX, endIDX - beginIDX + 1) + "}";

							CloudGameDataCollection resultArray = JsonUtility.FromJson<CloudGameDataCollection>(sub);
							
							if (succeed != null)
							{
								succeed(resultArray.datas);
							}
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Lists cells, first filling gameDataID from the server when the field is empty: the first
		/// record's _id is taken and saved to PlayerPrefs. An empty record list fails with
		/// ERR_EXCEPTION and the message "Exception".
		/// </summary>
		public void GetGameCellList(OnSucceed<IList<CloudCellDataResult>> succeed = null, OnFailed failed = null)
		{
			if (IsStrEqualNull(gameDataID))
			{
				GetGameData((CloudGameDataResult[] gameDataResult) =>
				{
					if (gameDataResult != null && gameDataResult.Length > 0)
					{
						gameDataID = gameDataResult[0]._id;
						PlayerPrefs.SetString(GAME_DATA_STRING, gameDataID);
                        PlayerPrefs.Save();
						GetListGameCell(succeed, failed);
					}
					else if (failed != null)
					{
						failed(ERR_EXCEPTION, "Exception");
					}
				},
				(int errorCode, string errMessage) =>
				{
					if (failed != null)
					{
						failed(errorCode, errMessage);
					}
				});
			}
			else
			{
				GetListGameCell(succeed, failed);
			}
		}
		
		/// <summary>
		/// GET of one cell by its id, passed in the query string; success needs a status of exactly
		/// 200.
		/// </summary>
		public void GetGameCellInfo(string cellId, 
									OnSucceed<CloudCellDataResult> succeed = null, 
									OnFailed failed = null)
		{
			var header 			= new Dictionary<string, string>();
			header.Add("X-Authorization", 		"Bearer " + accessToken);
			header["X-Game"] 	= GameConfigs.gameKey;

			var obs 			= ObservableWWW.Get(BASE_CLOUD_URL+"getGameCell?gameCellId=" + cellId, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<CloudCellDataResult> resultMsg = JsonUtility.FromJson<ResultMessage<CloudCellDataResult>>(x);
					
					if (resultMsg.status != ERR_NONE)
					{
						if (failed != null)
						{
							failed(resultMsg.code, resultMsg.message);
						}
					}
					else
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// GET of one controller config by its id, passed in the query string; success needs a
		/// status of exactly 200.
		/// </summary>
		public void GetControllerCongifInfo(string controllerConfigID, 
											OnSucceed<CloudControllerConfigResult> succeed = null, 
											OnFailed failed = null)
		{
			var header 			= new Dictionary<string, string>();
			header.Add("X-Authorization", 		"Bearer " + accessToken);
			header["X-Game"] 	= GameConfigs.gameKey;
			var obs 			= ObservableWWW.Get(BASE_CLOUD_URL+"getControllerConfig?controllerConfigId=" + controllerConfigID, 
													header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<CloudControllerConfigResult> resultMsg = JsonUtility.FromJson<ResultMessage<CloudControllerConfigResult>>(x);
					
					if (resultMsg.status != ERR_NONE)
					{
						if (failed != null)
						{
							failed(resultMsg.code, resultMsg.message);
						}
					}
					else
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Uploads a controller config file through the same chain as UploadSave: the game data id,
		/// then a config record if controllerConfigID is empty, then the file. The config-creation
		/// step is given only a success callback.
		/// </summary>
		public void UploadControllerConfig(	string localFilePath,
											string controllerConfigID, 
											OnSucceed<CloudControllerConfigUploadResult> succeed = null, 
											OnFailed failed = null)
		{
			if (!IsAuthenticated)
			{
				if (failed != null)
				{
					failed(ERR_UNAUTHORIZE, "Unauthorized");
				}
				
				return;
			}
			
			if (!IsStrEqualNull(gameDataID))
			{
				if (IsStrEqualNull(controllerConfigID))
				{
					CreateControllerCfg((CloudControllerConfigResult controllerCfg) =>
					{
						ProcessUploadControllerCfg(	localFilePath, 
													controllerCfg._id, 
													succeed, 
													failed);
					});
				}
				else
				{
					ProcessUploadControllerCfg(localFilePath, 
												controllerConfigID, 
												succeed, 
												failed);
				}
			}
			else
			{
				CreateGameDataID(gameInfoID,
									(CloudGameDataResult result) =>
									{
										PhoenixDebug.Log("GameDataID: " + result._id);
										gameDataID = result._id;
										PlayerPrefs.SetString(GAME_DATA_STRING, gameDataID);
                        				PlayerPrefs.Save();

										if (IsStrEqualNull(controllerConfigID))
										{
											CreateControllerCfg((CloudControllerConfigResult controllerCfg) =>
											{
												ProcessUploadControllerCfg(	localFilePath, 
																			controllerCfg._id,
																			succeed, 
																			failed);
											});
										}
										else
										{
											ProcessUploadControllerCfg(localFilePath, 
																		controllerConfigID, 
																		succeed, 
																		failed);
										}
									},
									(int errorCode, string msg) =>
									{
										PhoenixDebug.Log("ErrorCode: " + errorCode + " Msg: " + msg);
										if (failed != null)
										{
											failed(errorCode, msg);
										}
									}
				);
				
				return;
			}
		}
			
		private void ProcessUploadControllerCfg(string localFilePath,
												string controllerConfigID, 
												OnSucceed<CloudControllerConfigUploadResult> succeed, 
												OnFailed failed)
		{
			ObservableWWW.GetAndGetBytes("file:///" + localFilePath, null, null)
				.Subscribe(
					(byte[] bytes) =>
					{
						PhoenixDebug.Log("Loaded file successfully: " + bytes.Length);
						
						var form 			= new WWWForm();
						form.AddBinaryData("file", bytes, "save", "text/plain");
						form.AddField("controllerConfigId", controllerConfigID);
						
						var header 			= form.headers;
						header["X-Authorization"] 	= "Bearer " + accessToken;
						header["X-Game"] 	= GameConfigs.gameKey;
						var obs 			= ObservableWWW.Post(BASE_CLOUD_URL+"updateControllerConfig", form.data, header);
						obs.Subscribe(
							x =>
							{
								ResultMessage<CloudControllerConfigUploadResult> resultMsg = JsonUtility.FromJson<ResultMessage<CloudControllerConfigUploadResult>>(x);
								
								if (resultMsg.status != ERR_NONE)
								{
									if (failed != null)
									{
										failed(resultMsg.code, resultMsg.message);
									}
								}
								else
								{
									PhoenixDebug.Log("Uploaded to cloud");
									if (succeed != null)
									{
										succeed(resultMsg.data);
									}
								}
							},
							ex =>
							{
								OnException(ex);
								if (failed != null)
								{
									failed(ERR_EXCEPTION, ex.ToString());
								}
							}
						);
					},
					(Exception ex) =>
					{
						Debug.LogException(ex);
						if (failed != null)
						{
							failed(ERR_FILE_NOT_FOUND, "File not found");
						}
					}
				);
		}
		
		/// <summary>
		/// Creates a controller config record under the current gameDataID.
		/// </summary>
		private void CreateControllerCfg(OnSucceed<CloudControllerConfigResult> succeed = null, OnFailed failed = null)
		{
			var form 			= new WWWForm();
			form.AddField("gameDataId", 		gameDataID);
			
			var header 			= form.headers;
			header["X-Authorization"] 	= "Bearer " + accessToken;
			header["X-Game"] 	= GameConfigs.gameKey;
			
			var obs 			= ObservableWWW.Post(BASE_CLOUD_URL+"createControllerConfig", form.data, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<CloudControllerConfigResult> resultMsg = JsonUtility.FromJson<ResultMessage<CloudControllerConfigResult>>(x);
					
					if (resultMsg.status != ERR_NONE)
					{
						if (failed != null)
						{
							failed(resultMsg.code, resultMsg.message);
						}
					}
					else
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Fetches the player's own record. The status comes from a JsonUtility pass, and playerId
		/// and role come from a MiniJSON pass over the same text, with data read as a dictionary.
		/// </summary>
		public void GetUserID_New(OnSucceed<string> succeed = null, OnFailed failed = null)
		{
			var header 			        = new Dictionary<string, string>();
			header.Add("X-Authorization", "Bearer " + accessToken);
			header ["X-Game"] 	        = GameConfigs.gameKey;

			PhoenixDebug.Log("ACCOUNT", "Call: " + BASE_CLOUD_URL +"games/players/me");
			var obs 			= ObservableWWW.Get(BASE_CLOUD_URL+"games/players/me", header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					if (_CheckResult(resultMsg.status))
					{

						Dictionary<string, object> dict 	= Json.Deserialize(x) as Dictionary<string, object>;
						dict 								= dict["data"] as Dictionary<string, object>;
						// Stored in the playerID field and then passed to succeed.
						playerID 							= dict["playerId"].ToString();
						// The role can only rise: with 2 stored and 1 returned, it stays 2. A role
						// that is not an integer makes Int32.Parse throw inside this callback.
						UserRole 							= Math.Max(UserRole, Int32.Parse(dict["role"].ToString()));
						
						if (succeed != null)
						{
							succeed(playerID);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log(ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Sends a PUT, carried as a POST with X-HTTP-Method-Override, to
		/// games/players/me/payment/google/ followed by paymentID. The form holds one fixed id
		/// field, and the reply updates playerID and the role as in GetUserID_New.
		/// </summary>
		public void ClampUserRole(string paymentID, 
								OnSucceed<string> succeed = null, 
								OnFailed failed = null)
		{
			var form 			= new WWWForm();
			form.AddField("id", "nhet dai vo");
			
			var header 					    = new Dictionary<string, string>();
			header.Add("X-Authorization", "Bearer " + accessToken);
			header.Add("X-Game", 			GameConfigs.gameKey);
			// OVERRIDE METHOD
			header.Add("X-HTTP-Method-Override",	"PUT");

			string url					    = BASE_CLOUD_URL + "games/players/me/payment/";
			url							+= "google/";
			url							+= paymentID;
			
			string print 				    = "GameConfigs.gameKey: " + GameConfigs.gameKey + "\n";
			print 						    += "Call: " + url;
			PhoenixDebug.Log("API", print);
			
			var obs 			            = ObservableWWW.Post(url, form, header);
			obs.Subscribe(
				x =>
				{
					
					PhoenixDebug.Log("API","ClampUserRole.JSON: " + x);
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					if (_CheckResult(resultMsg.status))
					{

						Dictionary<string, object> dict 	= Json.Deserialize(x) as Dictionary<string, object>;
						dict 								= dict["data"] as Dictionary<string, object>;
						playerID 							= dict["playerId"].ToString();
						UserRole 							= Math.Max(UserRole, Int32.Parse(dict["role"].ToString()));
						
						if (succeed != null)
						{
							succeed(playerID);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log("API", "ClampUserRole - Result: " + ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Reads the player's stored age, with data parsed as an int.
		/// </summary>
		public void GetUserAge(OnSucceed<int> succeed = null, OnFailed failed = null)
		{
			var header 			= new Dictionary<string, string>();
			header.Add("X-Authorization", "Bearer " + accessToken);
			header ["X-Game"] 	= GameConfigs.gameKey;
			
			PhoenixDebug.Log("AGEGATE", "Call: " + BASE_CLOUD_URL +"games/players/me/age");
			var obs 			= ObservableWWW.Get(BASE_CLOUD_URL+"games/players/me/age", header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<int> resultMsg = JsonUtility.FromJson<ResultMessage<int>>(x);
					if (_CheckResult(resultMsg.status))
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log("AGEGATE", "GetUserAge - Result: " + ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Writes the age with a PUT carried as a POST with the override header.
		/// </summary>
		public void UpdateUserAge(int userAge, OnSucceed<int> succeed = null, OnFailed failed = null)
		{
			var form 			= new WWWForm();
			form.AddField("age", userAge);
			
			var header 					    = new Dictionary<string, string>();
			header.Add("X-Authorization", "Bearer " + accessToken);
			header.Add("X-Game", 			GameConfigs.gameKey);
			// OVERRIDE METHOD
			header.Add("X-HTTP-Method-Override",	"PUT");

			var obs 			= ObservableWWW.Post(BASE_CLOUD_URL+"games/players/me/age", 
														form, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<int> resultMsg = JsonUtility.FromJson<ResultMessage<int>>(x);
					if (_CheckResult(resultMsg.status))
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log(ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}

		/// <summary>
		/// Country values from config.txt, filled in place by DownloadGameConfig. Callers receive
		/// this same list object, not a copy.
		/// </summary>
		List<string> adBlockedRegions 	= new List<string>();
		
		/// <summary>
		/// JSON shape of config.txt: RESPONSE lists the regions and configuration holds the title
		/// settings. The field names must match the JSON keys, because JsonUtility maps by name.
		/// </summary>
		[Serializable]
		public class RegionList
		{
			public List<Region> RESPONSE;
			public Config configuration;
		}
		
		/// <summary>
		/// One region entry; only country is read in this class.
		/// </summary>
		[Serializable]
		public class Region
		{
			public string country;
			public string age;
			public string upper;
			public string lower;
		}

		/// <summary>
		/// String flags: a uselocalname of "1" selects Application.productName as the title.
		/// </summary>
		[Serializable]
		public class Config
		{
			public string uselocalname;
			public string name;
			public string enableadvancedcontrolsetting;
		}
		
		/// <summary>
		/// When the list is empty, this starts a download and returns the list before the download
		/// finishes. Because the list is filled in place, a kept reference shows the regions once
		/// the download ends. A config with no regions starts a new download on every call.
		/// </summary>
		public List<string> GetUnderAgeAdBlockedRegions()
		{
			if (adBlockedRegions.Count == 0)
			{
				DownloadGameConfigFromServer();
			}
			return adBlockedRegions;
		}
		public string gameTitle = string.Empty;
		/// <summary>
		/// Follows the same pattern as the region list, but the string is returned by value, so a
		/// first call gets an empty string and must call again after the download.
		/// </summary>
		public string GetGameTitle()
		{
			if (gameTitle == string.Empty)
			{
				DownloadGameConfigFromServer();
			}
			return gameTitle;
		}
		
		/// <summary>
		/// Each Download...FromServer wrapper starts its coroutine on this MonoBehaviour, so the
		/// coroutine stops if the GameObject is deactivated or destroyed.
		/// </summary>
		public void DownloadGameConfigFromServer()
		{
			StartCoroutine(DownloadGameConfig());
		}
		
		public void DownloadControllerMappingFromServer()
		{
			StartCoroutine(DownloadControllerMapping());
		}
		
		public void DownloadLegalReferenceFromServer()
		{
			StartCoroutine(DownloadLegalReference());
		}
		
		public void DownloadCountryRegulationIndexFromServer()
		{
			StartCoroutine(DownloadCountryRegulationIndex());
		}
		
		/// <summary>
		/// Downloads controller_mapping.txt from the config root and writes it as
		/// updated_controller_mapping.txt under GameConfigs.SETTING_PATH, creating the folder when
		/// needed. On an error nothing is written.
		/// </summary>
		IEnumerator DownloadControllerMapping()
		{
			string url 					= BASE_CONFIG_URL + "controller_mapping.txt";
			
			PhoenixDebug.LogError("PHX", "DownloadControllerMapping() - Requesting: " + url);
			WWW www 					= new WWW(url);
			yield return www;
			
			if (www.error != null)
			{
				PhoenixDebug.Log("PHX", "DownloadControllerMapping() - Error:" + www.error);
			}
			else
			{
				PhoenixDebug.Log("PHX", "DownloadControllerMapping() - Write to:" + GameConfigs.SETTING_PATH + "/updated_controller_mapping.txt");
				
				if (!System.IO.Directory.Exists(GameConfigs.SETTING_PATH))
				{
					System.IO.Directory.CreateDirectory(GameConfigs.SETTING_PATH);
				}
				
				System.IO.File.WriteAllText(GameConfigs.SETTING_PATH + "/updated_controller_mapping.txt", www.text);
			}
		}

		/// <summary>
		/// Each of the three outcomes (error, empty body, or content) adds one to
		/// GameConfigs.countProcessInit and raises onLegalReferenceDownloaded once.
		/// </summary>
		IEnumerator DownloadLegalReference()
		{
			string url 					= _webviewManager.LinkLegalFeedIndex;

			PhoenixDebug.LogError("PHX", "DownloadLegalReference() - Requesting: " + url);
			WWW www 					= new WWW(url);
			yield return www;
			
			if (www.error != null)
			{
				PhoenixDebug.Log("PHX", "DownloadLegalReference() - Error:" + www.error);
				GameConfigs.countProcessInit++;
			}
			else
			{
				if (www.text == string.Empty)
				{
					// An empty file is a finished step as well, and its listeners still hear of it.
					GameConfigs.countProcessInit++;
					if (onLegalReferenceDownloaded!=null)
					{
						onLegalReferenceDownloaded(string.Empty);
					}
					yield break;
				}
				PhoenixDebug.Log("PHX", "DownloadLegalReference() - Write to:" + GameConfigs.SETTING_PATH + "/legal.txt");
				
				if (!System.IO.Directory.Exists(GameConfigs.SETTING_PATH))
				{
					System.IO.Directory.CreateDirectory(GameConfigs.SETTING_PATH);
				}
				
				// The file is written before it is parsed, so a parse failure still leaves the new
				// text on disk.
				System.IO.File.WriteAllText(GameConfigs.SETTING_PATH + "/legal.txt", www.text);
				// The file is JSON with integer fields L and C, compared against the stored
				// versions. Example: a stored LegalReferenceVersion of 3 and L = 4 sets the
				// version to 4, marks it updated and clears ConsentAccepted. C updates
				// CountryReferenceVersion the same way without touching consent.
				Dictionary<string, object> dict = Json.Deserialize(www.text) as Dictionary<string, object>;
				if (Int32.Parse(dict["L"].ToString()) !=GameConfigs.LegalReferenceVersion)
				{
					GameConfigs.LegalReferenceVersion = Int32.Parse(dict["L"].ToString());
					GameConfigs.LegalReferenceUpdated = true;
					GameConfigs.ConsentAccepted = false;
				}
				if (Int32.Parse(dict["C"].ToString()) !=GameConfigs.CountryReferenceVersion)
				{
					GameConfigs.CountryReferenceVersion=Int32.Parse(dict["C"].ToString());
					GameConfigs.CountryRefenrenceUpdated = true;
				}
				GameConfigs.countProcessInit ++;
			}
			if (onLegalReferenceDownloaded!=null)
			{
				onLegalReferenceDownloaded(string.Empty);
			}
		}

		/// <summary>
		/// Follows the same counting and callback rule as DownloadLegalReference, using the country
		/// index URL from _webviewManager.
		/// </summary>
		IEnumerator DownloadCountryRegulationIndex()
		{
			string url 					= _webviewManager.LinkCountryRegulationIndex;

			PhoenixDebug.LogError("PHX", "DownloadCountryRegulationIndex() - Requesting: " + url);
			WWW www 					= new WWW(url);
			yield return www;
			
			if (www.error != null)
			{
				PhoenixDebug.Log("PHX", "DownloadCountryRegulationIndex() - Error:" + www.error);
				GameConfigs.countProcessInit++;
			}
			else
			{
				if (www.text == string.Empty)
				{
					// An empty file is a finished step as well, and its listeners still hear of it.
					GameConfigs.countProcessInit++;
					if (onCountryRegulationIndexDownloaded!=null)
					{
						onCountryRegulationIndexDownloaded(string.Empty);
					}
					yield break;
				}
				PhoenixDebug.Log("PHX", "DownloadCountryRegulationIndex() - Write to:" + GameConfigs.SETTING_PATH + "/country_regulation.txt");
				
				if (!System.IO.Directory.Exists(GameConfigs.SETTING_PATH))
				{
					System.IO.Directory.CreateDirectory(GameConfigs.SETTING_PATH);
				}
				
				System.IO.File.WriteAllText(GameConfigs.SETTING_PATH + "/country_regulation.txt", www.text);

				// Called only after country_regulation.txt has been written.
				GameConfigs.UpdateGDPR();
				GameConfigs.countProcessInit ++;
			}
			if (onCountryRegulationIndexDownloaded!=null)
			{
				onCountryRegulationIndexDownloaded(string.Empty);
			}
		}
		
		/// <summary>
		/// Fetches config.txt. On success the region list is rebuilt from scratch and gameTitle is
		/// set; on an error both keep their values.
		/// </summary>
		IEnumerator DownloadGameConfig()
		{
			string url 					= BASE_CONFIG_URL + "config.txt";
			
			PhoenixDebug.LogError("PHX", "DownloadGameConfig() - Requesting: " + url);
			WWW www 					= new WWW(url);
			yield return www;
			
			if (www.error != null)
			{
				PhoenixDebug.Log("PHX", "DownloadGameConfig() - Error:" + www.error);
			}
			else
			{
				RegionList resultMsg = JsonUtility.FromJson<RegionList>(www.text);

				// Cleared before refilling, so regions dropped from the file are dropped here too.
				adBlockedRegions.Clear();
				for (int i =0; i < resultMsg.RESPONSE.Count; i ++)
				{

					adBlockedRegions.Add (resultMsg.RESPONSE [i].country);

				}
				if (resultMsg.configuration.uselocalname=="1")
				{
					gameTitle = UnityEngine.Application.productName;
				}
				else
				{
					gameTitle = resultMsg.configuration.name;
				}
			}
		}

		IEnumerator GetLegalReferenceConfig()
		{
			string url 					= BASE_CONFIG_URL + "legal.txt";
			
			PhoenixDebug.LogError("PHX", "DownloadGameConfig() - Requesting: " + url);
			WWW www 					= new WWW(url);
			yield return www;
			
			if (www.error != null)
			{
				PhoenixDebug.Log("PHX", "DownloadGameConfig() - Error:" + www.error);
			}
		}

		#region File "CloudSave1.2LivingDataController.cs"
		
		/// <summary>
		/// Newer listing route: the cell array sits under data and is cut out of the reply the way
		/// GetListGameCell cuts datas. Example: {"status":200,"data":[...]} becomes {"data":[...]}
		/// for GameCellDownloadDTOCollection.
		/// </summary>
		public void GetGameCellList_New(OnSucceed<IList<GameCellDownloadDTO>> succeed = null, 
			OnFailed failed = null)
		{
			var header 			= new Dictionary<string, string>();
			header.Add("X-Authorization", 		"Bearer " + accessToken);
			header ["X-Game"] 	= GameConfigs.gameKey;

			PhoenixDebug.Log("SAVELOAD", string.Format( "GetGameCellList_New()\n - GAMEKEY = {0}", GameConfigs.gameKey));
			PhoenixDebug.Log("SAVELOAD", string.Format( "GetGameCellList_New()\n - URL: {0}games/cloud/download/cells/data", BASE_CLOUD_URL));
			var obs 			= ObservableWWW.Get(BASE_CLOUD_URL + "games/cloud/download/cells/data", header);
			obs.Subscribe(
				x =>
				{
					PhoenixDebug.Log("SAVELOAD", "GetGameCellList_New - x = " + x);
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					
					if (_CheckResult(resultMsg.status))
					{
						string sub = "{";

						int beginIDX 	= x.IndexOf("data") - 1;
						int endIDX		= x.LastIndexOf("]");
						sub 			+= x.Substring(beginIDX, endIDX - beginIDX + 1) + "}";

						GameCellDownloadDTOCollection resultArray = JsonUtility.FromJson<GameCellDownloadDTOCollection>(sub);
						
						if (succeed != null)
						{
							succeed(resultArray.data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log("SAVELOAD", "GetGameCellList_New - Result: " + ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Newer upload path. With no cellID, a cell is created first and this method re-enters
		/// with the new id. With an id, it asks the upload-header route for an upload target, sends
		/// the file there, then PUTs the metadata. No game data id is needed on this path.
		/// </summary>
		public void UploadSave_New(string localFilePath,
			string cellID,
			string checksum,
			int hoursNumber,
			long dateUpdate,
			string language,
			bool cheat,
			PlatformOS os, 
			OnSucceed<GameCellDTO> succeed 	= null, 
			OnFailed failed 							= null)
		{
			if (!IsAuthenticated)
			{
				if (failed != null)
				{
					failed(ERR_UNAUTHORIZE, "Unauthorized");
				}
				
				return;
			}
			
			// ProcessCreateGameCell_New calls back into UploadSave_New with the server's
			// gameCellId, and that call takes the else branch when the id is set.
			if (string.IsNullOrEmpty(cellID))
			{
				ProcessCreateGameCell_New(localFilePath,
					cellID,
					checksum,
					hoursNumber,
					dateUpdate,
					language,
					cheat,
					os, 
					succeed, 
					failed);
			}
			else
			{
				var header 			= new Dictionary<string, string>();
				header.Add("X-Authorization", 		"Bearer " + accessToken);
				header["X-Game"] 	= GameConfigs.gameKey;

				string content = "UploadSave_New() - Header: \n";
				foreach (var pair in header)
				{
					content += string.Format("key = {0} | value = {1} \n", pair.Key, MaskHeaderValue(pair.Key, pair.Value));
				}

				content += "UploadSave_New() - Call: " + BASE_CLOUD_URL+"games/cloud/upload/header/cells/" + cellID;
				PhoenixDebug.Log("SAVELOAD", content);
				
				// This GET asks the cloud for the cell's upload parameters; data holds actionUrl
				// plus other entries that become upload fields.
				var obs 			= ObservableWWW.Get(BASE_CLOUD_URL+"games/cloud/upload/header/cells/" + cellID,
					header);
				obs.Subscribe(
					x =>
					{
						PhoenixDebug.LogError("SAVELOAD", "UploadSave_New() - Processing result");
						ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
						
						if (_CheckResult(resultMsg.status))
						{
							string actionUrl 	= string.Empty;

							Dictionary<string, object> dict 	= Json.Deserialize(x) as Dictionary<string, object>;
							dict 								= dict["data"] as Dictionary<string, object>;

							// actionUrl is the target of the file upload. It is removed so that
							// every remaining entry of data becomes a form field of that upload.
							if (dict.ContainsKey("actionUrl"))
							{
								actionUrl = dict["actionUrl"].ToString();
								PhoenixDebug.Log("SAVELOAD","UploadSave_New() - amazonData[\"actionUrl\"] = " + dict["actionUrl"].ToString());
								dict.Remove("actionUrl");
							}

							ProcessUploadSave_New(localFilePath, 
												actionUrl,
												dict,
												cellID, 
												checksum,
												hoursNumber,
												dateUpdate,
												language,
												os, 
												succeed, 
												failed);
						}
						else if (failed != null)
						{
							failed(resultMsg.code, resultMsg.message);
						}
					},
					ex =>
					{
						PhoenixDebug.Log("SAVELOAD","UploadSave_New error=" + ex.ToString());
						OnException(ex);
						if (failed != null)
						{
							failed(ERR_EXCEPTION, ex.ToString());
						}
					}
				);
			}
		}
		
		/// <summary>
		/// Creates a cell with the platform sent as its integer. lang and cheat come from
		/// GameSave.Instance, and category comes from GameConfigs.indexGame.
		/// </summary>
		private void ProcessCreateGameCell_New(string localFilePath,
			string cellID,
			string checksum,
			int hoursNumber,
			long dateUpdate,
			string language,
			bool cheat,
			PlatformOS os, 
			OnSucceed<GameCellDTO> succeed 	= null, 
			OnFailed failed 							= null)
		{
			var form 			= new WWWForm();
			form.AddField("platform", (int) os);
			form.AddField("lang", GameSave.Instance.CurrentSaveLanguage);
			form.AddField("cheat", GameSave.Instance.CheatEnabled.ToString());
			form.AddField("category", GameConfigs.indexGame.ToString());
			
			var header 			= form.headers;
			header["X-Authorization"] 	= "Bearer " + accessToken;
			header["X-Game"] 	= GameConfigs.gameKey;

			PhoenixDebug.Log("SAVELOAD", "ProcessCreateGameCell_New() - Call: " + BASE_CLOUD_URL+"games/cloud/cells");
			var obs 			= ObservableWWW.Post(BASE_CLOUD_URL+"games/cloud/cells", form, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					if (_CheckResult(resultMsg.status))
					{
						string content = "ProcessCreateGameCell_New() - content: \n";
						foreach (var pair in header)
						{
							content += string.Format("key = {0} | value = {1} \n", pair.Key, MaskHeaderValue(pair.Key, pair.Value));
						}
						PhoenixDebug.LogError("SAVELOAD", content);

						Dictionary<string, object> dict 	= Json.Deserialize(x) as Dictionary<string, object>;
						dict 								= dict["data"] as Dictionary<string, object>;

						content = "ProcessCreateGameCell_New() - content[\"data\"]: \n";
						foreach (var pair in header)
						{
							content += string.Format("key = {0} | value = {1} \n", pair.Key, MaskHeaderValue(pair.Key, pair.Value));
						}
						PhoenixDebug.LogError("SAVELOAD", content);

						// data is re-serialized with MiniJSON and read back with JsonUtility to
						// get a typed GameCellDTO.
						GameCellDTO data 					= JsonUtility.FromJson<GameCellDTO>(Json.Serialize(dict));
						PhoenixDebug.LogError("SAVELOAD", "ProcessCreateGameCell_New() - data.lang = " + data.lang);
						PhoenixDebug.LogError("SAVELOAD", "ProcessCreateGameCell_New() - data.cheat = " + data.cheat);

						UploadSave_New(localFilePath,
							data.gameCellId,
							checksum,
							hoursNumber,
							dateUpdate,
							language,
							cheat,
							os, 
							succeed, 
							failed);
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log("SAVELOAD","ProcessCreateGameCell_New error=" + ex.ToString());
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// Sends the file straight to actionUrl. The form holds the entries from the header reply,
		/// a Content-Type field of text/plain, and the file last, named after the cell id. Only the
		/// form's own headers are sent, with no bearer token.
		/// </summary>
		private void ProcessUploadSave_New(string localFilePath,
											string actionUrl,
											Dictionary<string, object> amazonData,
											string cellID, 
											string checksum,
											int hoursNumber,
											long dateUpdate,
											string language,
											PlatformOS os, 
											OnSucceed<GameCellDTO> succeed 	= null, 
											OnFailed failed 							= null)
		{
			ObservableWWW.GetAndGetBytes("file:///" + localFilePath, null, null)
				.Subscribe(
					(byte[] bytes) =>
					{
						var form 			= new WWWForm();
						foreach ( KeyValuePair<string, object> amazonInfo in amazonData )
						{
							form.AddField(amazonInfo.Key, amazonInfo.Value.ToString());
						}
						form.AddField("Content-Type", "text/plain");
						form.AddBinaryData("file", bytes, cellID);

						var obs 			= ObservableWWW.Post(actionUrl, form.data, form.headers);
						obs.Subscribe(
							x =>
							{
								// The upload reply body is not read; any response that is not an
								// error moves on to the metadata PUT.
								ProcessUploadSaveData_New(cellID,
									checksum,
									hoursNumber,
									dateUpdate,
									language,
									os, 
									succeed, 
									failed);
							},
							ex =>
							{
								OnException(ex);
								if (failed != null)
								{
									failed(ERR_EXCEPTION, ex.ToString());
								}
							}
						);
					},
					(Exception ex) =>
					{
						PhoenixDebug.Log("SAVELOAD", "ProcessUploadSave_New error=" + ex.ToString());
						if (failed != null)
						{
							failed(ERR_FILE_NOT_FOUND, "File not found");
						}
					}
				);
		}
		
		/// <summary>
		/// Final step of the newer upload: it PUTs the checksum, hours, update time, platform,
		/// language, cheat flag and category for the cell, using the method-override header.
		/// </summary>
		private void ProcessUploadSaveData_New(string cellID, 
			string checksum,
			int hoursNumber,
			long dateUpdate,
			string language,
			PlatformOS os, 
			OnSucceed<GameCellDTO> succeed 	= null, 
			OnFailed failed 							= null)
		{
			// When the gate is closed, the loading dialog is closed and, if succeed is set, a
			// GameCellDTO with status NOT_UPLOADED is returned.
			if (!CheckCloudSaveInterval())
			{
				if (GameManager.mLoadingDialog != null)
				{
					GameManager.mLoadingDialog.FinishedLoading();
					GameManager.mLoadingDialog = null;
				}
				if (succeed != null)
				{
					GameCellDTO data 					= new GameCellDTO();
					data.status 						= NOT_UPLOADED;
					succeed(data);
					return;
				}
			}
			var form 			= new WWWForm();
			form.AddField("id", cellID);
			form.AddField("checksum", checksum);
			form.AddField("hoursNumber", hoursNumber);
			// dateUpdate is sent as its decimal text.
			form.AddField("updateDate", dateUpdate.ToString());
			form.AddField("platform", (int) os);
			form.AddField("lang", GameSave.Instance.CurrentSaveLanguage);
			form.AddField("cheat", GameSave.Instance.CheatEnabled.ToString());
			form.AddField("category", GameConfigs.indexGame.ToString());
			
			var header 			= new Dictionary<string, string>();
			header.Add("X-Authorization", 		"Bearer " + accessToken);
			header["X-Game"] 	= GameConfigs.gameKey;
			// OVERRIDE METHOD
			header.Add("X-HTTP-Method-Override",	"PUT");

			string content = "ProcessUploadSaveData_New() - content: \n";
			foreach (var pair in header)
			{
				content += string.Format("key = {0} | value = {1} \n", pair.Key, MaskHeaderValue(pair.Key, pair.Value));
			}
			content += " - URL = " + BASE_CLOUD_URL+"games/cloud/cells/" + cellID;
			PhoenixDebug.LogError("SAVELOAD", content);
			
			var obs 			= ObservableWWW.Post(BASE_CLOUD_URL+"games/cloud/cells/" + cellID, form, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					
					if (_CheckResult(resultMsg.status))
					{
						string resultContent = "ProcessUploadSaveData_New() - content: \n";
						foreach (var pair in header)
						{
							resultContent += string.Format("key = {0} | value = {1} \n", pair.Key, MaskHeaderValue(pair.Key, pair.Value));
						}

						PhoenixDebug.LogError("SAVELOAD", resultContent);
						Dictionary<string, object> dict 	= Json.Deserialize(x) as Dictionary<string, object>;
						dict 								= dict["data"] as Dictionary<string, object>;
						resultContent = "ProcessUploadSaveData_New() - content[\"data\"]: \n";
						foreach (var pair in header)
						{
							resultContent += string.Format("key = {0} | value = {1} \n", pair.Key, MaskHeaderValue(pair.Key, pair.Value));
						}
						PhoenixDebug.Log("SAVELOAD", resultContent);
						GameCellDTO data 					= JsonUtility.FromJson<GameCellDTO>(Json.Serialize(dict));
						PhoenixDebug.Log("SAVELOAD", "ProcessUploadSaveData_New() - lang = " + data.lang);
						PhoenixDebug.Log("SAVELOAD", "ProcessUploadSaveData_New() - cheat = " + data.cheat);

						// The timestamp is refreshed here only when succeed is set, right before
						// succeed runs.
						if (succeed != null)
						{
							SaveCloudSaveTimestamp();
							succeed(data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log("SAVELOAD","ProcessUploadSaveData_New() error=" + ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}
		
		/// <summary>
		/// A DELETE carried as a POST with X-HTTP-Method-Override; the returned data is read as a
		/// GameCellDTO.
		/// </summary>
		public void DeleteSave_New(	string cellID, 
			OnSucceed<GameCellDTO> succeed 	= null, 
			OnFailed failed 						= null)
		{
			var form 			= new WWWForm();
			form.AddField("gameCellId", 		cellID);
			
			var header 			= form.headers;
			header["X-Authorization"] 	= "Bearer " + accessToken;
			header["X-Game"] 	= GameConfigs.gameKey;
			// OVERRIDE METHOD
			header["X-HTTP-Method-Override"] = "DELETE";
			
			PhoenixDebug.Log("SAVELOAD", "DeleteSave_New() - Call: " + BASE_CLOUD_URL+"games/cloud/cells/" + cellID);
			var obs 			= ObservableWWW.Post(BASE_CLOUD_URL + "games/cloud/cells/" + cellID, form, header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<string> resultMsg = JsonUtility.FromJson<ResultMessage<string>>(x);
					
					if (_CheckResult(resultMsg.status))
					{
						Dictionary<string, object> dict 	= Json.Deserialize(x) as Dictionary<string, object>;
						dict 								= dict["data"] as Dictionary<string, object>;
						GameCellDTO data 					= JsonUtility.FromJson<GameCellDTO>(Json.Serialize(dict));
                        
						if (succeed != null)
						{
							succeed(data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					failed(ERR_EXCEPTION, ex.ToString());
				}
			);
		}
		#endregion // File "CloudSave1.2LivingDataController.cs"
        /// <summary>
        /// Price lookup through the auth root with itemSku and the platform integer. No auth or
        /// game headers are sent.
        /// </summary>
        public void GetPremiumPrice(string itemSku, PlatformOS os, OnSucceed<PremiumPrice> succeed = null, OnFailed failed = null)
		{
			var form 			= new WWWForm();
			form.AddField("itemSku", itemSku);
			form.AddField("platform", (int)os);
			PhoenixDebug.Log("PHX", "Premium Price URL: " + BASE_AUTHEN_URL + "payment/price");
			var obs 			= ObservableWWW.Post(BASE_AUTHEN_URL+"payment/price", form.data);
			obs.Subscribe(
				x =>
				{
					ResultMessage<PremiumPrice> resultMsg = JsonUtility.FromJson<ResultMessage<PremiumPrice>>(x);
					if (_CheckResult(resultMsg.status))
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					PhoenixDebug.Log("PHX", "Premium Price - exception: " +ex.ToString());
					failed(ERR_EXCEPTION, ex.ToString());
				}
			);


		}
		/// <summary>
		/// Force-update check: the URL path carries the platform integer and the version, so
		/// Android with version 42 gives common/update/force/3/42. The X-Game header uses
		/// GameConfigs.gameKey.
		/// </summary>
		public void onCheckNewVersionAvaiable(string gameKey, int version, PlatformOS os , OnSucceed<ForceUpdateResponse> succeed = null, OnFailed failed = null)
		{
			var header 			= new Dictionary<string, string>();
			header["X-Game"] 	= GameConfigs.gameKey;
			int osValue = (int) os;
			PhoenixDebug.Log("Call: " + BASE_CLOUD_URL + "common/update/force/"+ osValue.ToString()+"/" + version.ToString());
			var obs 			= ObservableWWW.Get(BASE_CLOUD_URL+"common/update/force/"+ osValue.ToString()+"/" + version.ToString(),header);
			obs.Subscribe(
				x =>
				{
					ResultMessage<ForceUpdateResponse> resultMsg = JsonUtility.FromJson<ResultMessage<ForceUpdateResponse>>(x);
					if (_CheckResult(resultMsg.status))
					{
						if (succeed != null)
						{
							succeed(resultMsg.data);
						}
					}
					else if (failed != null)
					{
						failed(resultMsg.code, resultMsg.message);
					}
				},
				ex =>
				{
					Debug.Log(ex.ToString());
					failed(ERR_EXCEPTION, ex.ToString());
				}
			);
		}

		#region Lobby functions

        /// <summary>
        /// The lobby calls share one pattern: POST gameId and gameVersion to BASE_LOBBY_URL with
        /// the bearer and X-Game headers, and succeed only on a status of exactly 200.
        /// </summary>
        public void CreateMachineRequest(string gameId, string gameVersion, OnSucceed<LoobyDataResult> succeed = null, OnFailed failed = null)
        {
            var form = new WWWForm();
            form.AddField("gameId", gameId);
            form.AddField("gameVersion", gameVersion);

            var header = form.headers;
            header["X-Authorization"] = "Bearer " + accessToken;
            header["X-Game"] = GameConfigs.gameKey;

            var obs = ObservableWWW.Post(BASE_LOBBY_URL + "room/create", form.data, header);
            obs.Subscribe(
                x =>
                {
                    ResultMessage<LoobyDataResult> resultMsg = JsonUtility.FromJson<ResultMessage<LoobyDataResult>>(x);
                    if (resultMsg.status != ERR_NONE)
                    {
                        if (failed != null)
                        {
                            failed(resultMsg.code, resultMsg.message);
                        }
                    }
                    else
                    {
                        if (succeed != null)
                        {
                            succeed(resultMsg.data);
                        }
                    }
                },
                ex =>
                {
                    failed(ERR_EXCEPTION, ex.ToString());
                }
            );
        }

		/// <summary>
		/// Same as CreateMachineRequest plus a room field, posted to room/find.
		/// </summary>
		public void FindMachineRequest(string gameId, string gameVersion, string room, OnSucceed<LoobyDataResult> succeed = null, OnFailed failed = null)
        {
            var form = new WWWForm();
            form.AddField("gameId", gameId);
            form.AddField("gameVersion", gameVersion);
            form.AddField("room", room);

            var header = form.headers;
            header["X-Authorization"] = "Bearer " + accessToken;
            header["X-Game"] = GameConfigs.gameKey;

            var obs = ObservableWWW.Post(BASE_LOBBY_URL + "room/find", form.data, header);
            obs.Subscribe(
                x =>
                {
                    ResultMessage<LoobyDataResult> resultMsg = JsonUtility.FromJson<ResultMessage<LoobyDataResult>>(x);
                    if (resultMsg.status != ERR_NONE)
                    {
                        if (failed != null)
                        {
                            failed(resultMsg.code, resultMsg.message);
                        }
                    }
                    else
                    {
                        if (succeed != null)
                        {
                            succeed(resultMsg.data);
                        }
                    }
                },
                ex =>
                {
                    failed(ERR_EXCEPTION, ex.ToString());
                }
            );
        }

        /// <summary>
        /// Posted to room/quick_join, with no room field.
        /// </summary>
        public void QuickJoinMachineRequest(string gameId, string gameVersion, OnSucceed<LoobyDataResult> succeed = null, OnFailed failed = null)
        {
            var form = new WWWForm();
            form.AddField("gameId", gameId);
            form.AddField("gameVersion", gameVersion);

            var header = form.headers;
            header["X-Authorization"] = "Bearer " + accessToken;
            header["X-Game"] = GameConfigs.gameKey;
                    
            var obs = ObservableWWW.Post(BASE_LOBBY_URL + "room/quick_join", form.data, header);
            obs.Subscribe(
                x =>
                {
                    ResultMessage<LoobyDataResult> resultMsg = JsonUtility.FromJson<ResultMessage<LoobyDataResult>>(x);
                    if (resultMsg.status != ERR_NONE)
                    {
                        if (failed != null)
                        {
                            failed(resultMsg.code, resultMsg.message);
                        }
                    }
                    else
                    {
                        if (succeed != null)
                        {
                            succeed(resultMsg.data);
                        }
                    }
                },
                ex =>
                {
                    failed(ERR_EXCEPTION, ex.ToString());
                }
            );
        }

		/// <summary>
		/// Returns text followed by a link. The localized template gets gameAlias in its first
		/// placeholder, then the invite path is appended. Example: GameCode "ABC" and room "r1"
		/// give invite/abc?goto=multiplayer&amp;room=r1 after the cloud root.
		/// </summary>
		public string GenerateLinkInviteToJoinRoom(string roomid)
		{
			string basText = MyLocalizationManager.LoadKey("_MULTIPLAYER_INVITE_JOIN_ROOM");
			basText =string.Format(basText, GameConfigs.gameAlias);
			string defaultLink = BASE_CLOUD_URL + "invite/" + GameConfigs.GameCode.ToLower () + "?goto=multiplayer&room=" + roomid;
			return basText + defaultLink; 

		}
		/// <summary>
		/// Same as the room invite, but with goto=invite and no room.
		/// </summary>
		public string GenerateLinkInviteFriend()
		{

			string basText = MyLocalizationManager.LoadKey("_INVITE_FRIENDS");
			basText =string.Format(basText, GameConfigs.gameAlias);
			string defaultLink = BASE_CLOUD_URL + "invite/" + GameConfigs.GameCode.ToLower () + "?goto=invite";
			return basText + defaultLink; 
		}
        #endregion
    }
}
