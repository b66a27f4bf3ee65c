/*
 * Keeps one persistent Unity object that talks to a game backend through HTTP form posts and
 * caches what comes back: the access token, player info and stats, leaderboards, mail, QnA
 * entries, extra levels, pets and stage high scores. Static wrappers check that a game ID, and
 * usually an access token, is set, then start a coroutine on the singleton. Each coroutine posts
 * its fields plus an MD5 "hash" field, waits up to loginTimeOut seconds, and reports through a
 * callback as (error, text). The login paths (plain nick, Facebook, Google Play) all end in
 * loginWWW, which stores the token the other calls need, so setGame and then a login must come
 * first. Cloud saves are queued and sent from LateUpdate at most once per second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using GameSecurity;

namespace ElbeTix {
	/// <summary>
	/// Derives from MonoBehaviour so the singleton can run coroutines and receive LateUpdate. Most
	/// of the public API is static and forwards to the single hidden instance.
	/// </summary>
	public class PlayerProfile : MonoBehaviour {
		/// <summary>
		/// Created lazily by the instance getter. Many static members read _instance directly
		/// instead of instance, so they need the object to exist already, which setGame or any
		/// login call guarantees.
		/// </summary>
		static PlayerProfile _instance;
		/// <summary>
		/// Maps stage key to high score and is rebuilt by retreiveStageScoreWWW. It stays null
		/// until that call succeeds, and stageHiScore returns 0 meanwhile.
		/// </summary>
		JSONClass stageScoreJSON;
		/// <summary>
		/// Every leaderboard fetch appends a new board here. Nothing in this class removes entries,
		/// so positions stored in leaderboardCacheIndex stay valid for the life of the object.
		/// </summary>
		List<Ranking[]> leaderboardCache;
		/// <summary>
		/// For each score key, holds positions into leaderboardCache under "leaderboard",
		/// "leaderboardTop" and "leaderboardFriends", plus "myRank" and "myScore". Example:
		/// fetching key A, then top A, gives A = {leaderboard:0, leaderboardTop:1}. Fetching A
		/// again appends at position 2 and moves "leaderboard" to 2.
		/// </summary>
		JSONClass leaderboardCacheIndex;
		string gameID;
		/// <summary>
		/// Set only by a successful loginWWW. While it is null, the wrappers refuse to start
		/// requests, and the friend-update coroutines wait for it.
		/// </summary>
		string _accessToken;
		PlayerInfo _pinfo;
		/// <summary>
		/// Starts as an empty object so addXPWWW can write into it before any getPlayerStats call.
		/// A successful getPlayerStatsWWW replaces it entirely with the server reply.
		/// </summary>
		JSONClass _pStats = new JSONClass();
		/// <summary>
		/// Becomes true once profilePicLoader has produced a texture. ProfilePic then prefers
		/// _profilePic over the Google player image.
		/// </summary>
		bool profilePicReady;
		Texture2D _profilePic;
		GooglePlayerTemplate gUserInfo;
		/// <summary>
		/// The three caches start as empty arrays, so callers see length zero rather than null
		/// before the first fetch.
		/// </summary>
		Mail[] mailCache = new Mail[0];
		QnA[] QnACache = new QnA[0];
		ExtraLevel[] ExtraLvlCache = new ExtraLevel[0];
		Pet _lastPet;
		/// <summary>
		/// Stays null until a PetAction.list query succeeds.
		/// </summary>
		Pet[] _petList;

		static string serverUrl = "http://www.gamebackend.example/";
		/// <summary>
		/// Maximum age in days at which a cached profile picture file is still reused instead of
		/// downloaded again.
		/// </summary>
		static int pictureCacheDay = 14;
		/// <summary>
		/// Timeout in accumulated frame seconds. Almost every request coroutine uses it, not only
		/// login.
		/// </summary>
		static float loginTimeOut = 15f;
		/// <summary>
		/// One-shot gate. The login methods set it, and loginWWW clears it on its first run. Only
		/// the first loginWWW started after a login call sends anything; any later start exits at
		/// once until another login call sets the flag again.
		/// </summary>
		bool loginInitiated;
		/// <summary>
		/// Width and height requested from the Facebook picture endpoint, also used for the texture
		/// created when reading a cached file.
		/// </summary>
		static Vector2 profilePicSize = new Vector2(200, 200);
		/// <summary>
		/// Language code sent to the login and language endpoints. It is set by every login method
		/// and by SetLang.
		/// </summary>
		string lang;

		/// <summary>
		/// The first two flags record whether event handlers are subscribed, so loginFB and
		/// loginGoogle subscribe only once and Release unsubscribes only what was added. Release
		/// does not reset gameCenterConnected.
		/// </summary>
		static bool FBinit = false;
		static bool GoogleInit = false;
		static bool gameCenterConnected = false;
		/// <summary>
		/// Stored by loginFB and loginGoogle so the platform callbacks, which arrive later, can
		/// finish the login or report failure to the caller.
		/// </summary>
		ZallaDexProfileCallback loginCB;
		/// <summary>
		/// Set by AddGameCenterListener and invoked from OnAchievementsLoaded with the Game Center
		/// result.
		/// </summary>
		ZallaDexProfileCallback iosGameCenterCB;
		public static string debugText = "Debug Mode";

		/// <summary>
		/// The first access builds a new GameObject, adds this component and marks it
		/// DontDestroyOnLoad so caches and the token survive scene changes. After Release, the next
		/// access creates a fresh object with no game ID or token.
		/// </summary>
		public static PlayerProfile instance{
			get{
				if (_instance == null) {
					//Create a game object (empty node) to store the meomory in DontDestroyOnLoad
					GameObject go = new GameObject ();
					_instance = go.AddComponent<PlayerProfile>();
					go.name = "ZallaDex Login";

					//Prevent loss between scene change
					DontDestroyOnLoad (go);
				}
				return _instance;
			}
		}

		// ========== [ Player Statistics ] ==========
		public static int stageHiScore(string key){
			if (_instance.stageScoreJSON == null) {
				return 0;
			} else {
				return _instance.stageScoreJSON [key].AsInt;
			}
		}

		// ========== [ Misc ] ==========
		public static void SetProfilePicSize(Vector2 size){
			// Only affects pictures fetched or loaded after the call. Texture2D.LoadImage resizes
			// the texture to the decoded image anyway.
			profilePicSize = size;
		}

		// ========== [ Leaderboard ] ==========
		public static Ranking[] readLeaderboard(string key){
			// Indexing a missing key in SimpleJSON yields a placeholder node that compares equal
			// to null. That lets this check cover both an unknown key and a key whose leaderboard
			// kind was never fetched.
			if (_instance.leaderboardCacheIndex == null || _instance.leaderboardCacheIndex [key] ["leaderboard"] == null) {
				return null;
			} else {
				// The stored number is a position in leaderboardCache written by
				// retreiveLeaderboardWWW, so this returns the most recent board for that key.
				return _instance.leaderboardCache [_instance.leaderboardCacheIndex [key] ["leaderboard"].AsInt];
			}
		}
		public static Ranking[] readLeaderboardTop(string key){
			if (_instance.leaderboardCacheIndex == null || _instance.leaderboardCacheIndex[key]["leaderboardTop"] == null) {
				return null;
			} else {
				return _instance.leaderboardCache[_instance.leaderboardCacheIndex[key]["leaderboardTop"].AsInt];
			}
		}
		public static Ranking[] readLeaderboardFriends(string key){
			if (_instance.leaderboardCacheIndex == null || _instance.leaderboardCacheIndex[key]["leaderboardFriends"] == null) {
				return null;
			} else {
				return _instance.leaderboardCache[_instance.leaderboardCacheIndex[key]["leaderboardFriends"].AsInt];
			}
		}
		/// <summary>
		/// Only retreiveLeaderboardWWW writes myRank and myScore. They read 0 if the player had no
		/// isMe row or the key was never fetched with that call.
		/// </summary>
		public static int readMyRank(string key){
			if (_instance.leaderboardCacheIndex == null) {
				return 0;
			} else {
				return _instance.leaderboardCacheIndex[key]["myRank"].AsInt;
			}
		}
		public static int readMyScore(string key){
			if (_instance.leaderboardCacheIndex == null) {
				return 0;
			} else {
				return _instance.leaderboardCacheIndex[key]["myScore"].AsInt;
			}
		}

		// ========== [ Mail ] ==========
		public static Mail[] Mail{
			get{
				return _instance.mailCache;
			}
		}

		// ========== [ QNA ] ==========
		public static QnA[] QnA{
			get{
				return _instance.QnACache;
			}
		}

		// ========== [ Extra Level ] ==========
		public static ExtraLevel[] ExtraLevel{
			get{
				return _instance.ExtraLvlCache;
			}
		}

		// ========== [ Player Access Data ] ==========
		public static string AccessToken{
			get{
				return _instance._accessToken;
			}
		}
		public static PlayerInfo playerInfo{
			get{
				return _instance._pinfo;
			}
		}
		public static JSONClass playerStats{
			get{
				return _instance._pStats;
			}
		}
		public static GooglePlayerTemplate playerGoogleInfo {
			get{
				return _instance.gUserInfo;
			}
		}
		/// <summary>
		/// Picks, in order, the Facebook-derived picture once loaded, then the Google Play player
		/// image, then null.
		/// </summary>
		public static Texture2D ProfilePic {
			get {
				if (_instance.profilePicReady) {
					return _instance._profilePic;
				}
				if (_instance.gUserInfo != null) {
					return _instance.gUserInfo.image;
				}
				return null;
			}
		}
		/// <summary>
		/// Uses instance rather than _instance, so reading it before any other call creates the
		/// singleton instead of failing.
		/// </summary>
		public static Pet LastPet{
			get{
				return instance._lastPet;
			}
		}
		public static Pet[] PetList{
			get{
				return instance._petList;
			}
		}

		// ========== [ Login Methods ] ==========
		public static void setGame(string id){
			instance.gameID = id;
		}

		/// <summary>
		/// Plain nickname login. The device identifier sent by loginWWW is the account link here,
		/// with no Facebook or Google ID. The callback goes straight to the coroutine and is not
		/// stored in loginCB.
		/// </summary>
		public static bool login(string nick, string language, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				Debug.Log("ElbeTix.PlayerProfile.login : Game ID not set");
				return false;
			}
			_instance.lang = language;
			instance.loginInitiated = true;
			instance.StartCoroutine (instance.loginWWW (null, null, nick, language, callback));
			return true;
		}

		static void OnPlayerConnected(ISN_Result res){
		}

		/// <summary>
		/// Game Center result handler. Success sets gameCenterConnected and reports (null, null).
		/// Failure reports a fixed message together with the error description, provided a listener
		/// is set.
		/// </summary>
		static void OnAchievementsLoaded(ISN_Result res){
			if (res.IsSucceeded) {
				gameCenterConnected = true;
				_instance.iosGameCenterCB.Invoke(null, null);
			} else {
				if (_instance.iosGameCenterCB != null) {
					_instance.iosGameCenterCB.Invoke("failed to connect Game Center", res.error.description);
				}
			}
		}

		/// <summary>
		/// Unsubscribes the Facebook and Google handlers only if they were subscribed, so the SDK
		/// singletons drop references to this object. It then destroys the object and clears
		/// _instance. Static values such as playStoreUrl and gameCenterConnected persist.
		/// </summary>
		public static void Release(){
			if (_instance == null) {
				return;
			}
			if (FBinit) {
				FBinit = false;
				SA_Singleton<SPFacebook>.instance.OnInitCompleteAction -= instance.OnInit;
				SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction -= instance.OnAuth;
				SA_Singleton<SPFacebook>.instance.OnUserDataRequestCompleteAction -= instance.OnUserDataLoaded;
				SA_Singleton<SPFacebook>.instance.OnAppRequestCompleteAction -= instance.FbAppReqComplete;
				SA_Singleton<SPFacebook>.instance.OnFriendsDataRequestCompleteAction -= instance.OnFriendsDataLoaded;
			}
			if (GoogleInit) {
				GoogleInit = false;
				GooglePlayConnection.ActionConnectionResultReceived -= instance.OnGoogleConnectionComplete;
				GooglePlayManager.ActionFriendsListLoaded -= instance.OnFriendListLoaded;
				GooglePlayManager.ActionAchievementsLoaded -= instance.OnAchievmentsLoaded;
			}
			Destroy (_instance.gameObject);
			_instance = null;
		}

		public static bool GameCenterReady{
			get {
				return gameCenterConnected;
			}
		}

		/// <summary>
		/// Changes the language for later languageWWW calls and for logins finished from platform
		/// callbacks.
		/// </summary>
		public static void SetLang(string l){
			_instance.lang = l;
		}

		/// <summary>
		/// Holds only one listener; a second call replaces the first.
		/// </summary>
		public static void AddGameCenterListener(ZallaDexProfileCallback cb){
			_instance.iosGameCenterCB = cb;
		}

		/// <summary>
		/// Facebook login chain. Handlers are subscribed once, then OnInit runs directly if the SDK
		/// is already initialised, or runs after Init completes. OnInit leads to Login or
		/// LoadUserData, then OnAuth, then OnUserDataLoaded. That last step starts loginWWW, the
		/// profile picture load and the friend list request.
		/// </summary>
		public static bool loginFB(string language, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				Debug.Log("ElbeTix.PlayerProfile.login : Game ID not set");
				return false;
			}
			_instance.lang = language;
			_instance.loginCB = callback;
			instance.loginInitiated = true;
			if (!FBinit) {
				FBinit = true;
				SA_Singleton<SPFacebook>.instance.OnInitCompleteAction += instance.OnInit;
				SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction += instance.OnAuth;
				SA_Singleton<SPFacebook>.instance.OnUserDataRequestCompleteAction += instance.OnUserDataLoaded;
				SA_Singleton<SPFacebook>.instance.OnAppRequestCompleteAction += instance.FbAppReqComplete;
				SA_Singleton<SPFacebook>.instance.OnFriendsDataRequestCompleteAction += instance.OnFriendsDataLoaded;
			}
			// Calling OnInit here covers a second loginFB after the SDK has already initialised,
			// when no init-complete event would fire again.
			if (SA_Singleton<SPFacebook>.instance.IsInited) {
				instance.OnInit();
			} else {
				SA_Singleton<SPFacebook>.instance.Init();
			}
			return true;
		}

		/// <summary>
		/// Google Play login chain. If a player was already obtained from an earlier connection, it
		/// goes straight to loginWWW. Otherwise it subscribes once and connects.
		/// OnGoogleConnectionComplete then loads achievements and connected players, whose
		/// callbacks start loginWWW and the friend upload.
		/// </summary>
		public static bool loginGoogle(string language, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				Debug.Log("ElbeTix.PlayerProfile.login : Game ID not set");
				return false;
			}
			_instance.lang = language;
			_instance.loginCB = callback;
			instance.loginInitiated = true;
			if (instance.gUserInfo != null) {
				instance.StartCoroutine(instance.loginWWW(null, instance.gUserInfo.playerId, instance.gUserInfo.name, language, callback));
				return true;
			}
			if (!GoogleInit) {
				GoogleInit = true;
				GooglePlayConnection.ActionConnectionResultReceived += instance.OnGoogleConnectionComplete;
				GooglePlayManager.ActionFriendsListLoaded += instance.OnFriendListLoaded;
				GooglePlayManager.ActionAchievementsLoaded += instance.OnAchievmentsLoaded;
			}
			SA_Singleton<GooglePlayConnection>.instance.connect();
			return true;
		}

		/// <summary>
		/// On success, stores the Google player before requesting achievements, because
		/// OnAchievmentsLoaded reads gUserInfo for the login fields.
		/// </summary>
		void OnGoogleConnectionComplete(GooglePlayConnectionResult result) {
			if (result.IsSuccess) {
				gUserInfo = SA_Singleton<GooglePlayManager>.instance.player;
				SA_Singleton<GooglePlayManager>.instance.LoadAchievements();
				SA_Singleton<GooglePlayManager>.instance.LoadConnectedPlayers();
			} else {
				// A failed Google connection falls back to a plain login with nick "Player".
				// loginInitiated is still true, so this attempt is the one that runs.
				StartCoroutine(loginWWW(null, null, "Player", lang, loginCB));
			}
		}

		void OnFriendListLoaded(GooglePlayResult result){
			StartCoroutine (updateGFriendWWW (SA_Singleton<GooglePlayManager>.instance.friendsList.ToArray(), OnFriendUpdated));
		}

		/// <summary>
		/// Login is started only after achievements have loaded, not directly on connection.
		/// </summary>
		void OnAchievmentsLoaded(GooglePlayResult result){
			StartCoroutine(loginWWW(null, gUserInfo.playerId, gUserInfo.name, lang, loginCB));
		}

		// ========== [ Facebook ] ==========
		void OnInit() {
			// An existing session skips the login dialog and goes straight to loading user data.
			if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
				SA_Singleton<SPFacebook>.instance.LoadUserData();
			} else {
				SA_Singleton<SPFacebook>.instance.Login();
			}
		}

		/// <summary>
		/// Auth failure is reported through loginCB with a fixed message and no response text.
		/// </summary>
		void OnAuth(FBResult result) {
			if (SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
				SA_Singleton<SPFacebook>.instance.LoadUserData();
			} else {
				loginCB.Invoke ("ElbeTix.PlayerProfile.loginFB: Auth failed", null);
			}
		}

		void OnUserDataLoaded(FBResult result) {
			if (SA_Singleton<SPFacebook>.instance.userInfo != null) {
				// Sends the Facebook user id as the "fb" field and the Facebook name as the nick.
				instance.StartCoroutine (instance.loginWWW (SA_Singleton<SPFacebook>.instance.userInfo.id, null, SA_Singleton<SPFacebook>.instance.userInfo.name, lang, loginCB));
				StartCoroutine (profilePicLoader (SA_Singleton<SPFacebook>.instance.userInfo.id));
				SA_Singleton<SPFacebook>.instance.LoadFrientdsInfo (500);
			} else {
				loginCB.Invoke ("ElbeTix.PlayerProfile.loginFB: Unable to read user info", null);
			}
		}

		void OnFriendsDataLoaded(FBResult res) {
			// The array is sized before the empty check. With zero friends the method returns and
			// nothing is sent.
			string[] frds = new string[SA_Singleton<SPFacebook>.instance.friendsList.Count];
			if (SA_Singleton<SPFacebook>.instance.friendsList.Count < 1) {
				return;
			}
			for (int i=0; i<SA_Singleton<SPFacebook>.instance.friendsList.Count; i++) {
				frds [i] = SA_Singleton<SPFacebook>.instance.friendsList [i].id;
			}
			StartCoroutine(updateFriendWWW(frds, OnFriendUpdated));
		}

		void OnFriendUpdated(string err, string message) {
			//Not Necessary
		}

		/// <summary>
		/// Can start before login finishes: it yields once per frame for as long as _accessToken
		/// stays null, then sends. The friend ids go comma-joined in one field. The hash is the MD5
		/// of gameID plus token.
		/// </summary>
		public IEnumerator updateFriendWWW(string[] friendList, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			while (_accessToken == null) {
				yield return null;
			}

			form.AddField ("accessToken", _accessToken);
			form.AddField ("friendList", string.Join (",", friendList));
			form.AddField ("hash", EncryptionHash.Md5Sum (gameID + _accessToken));

			WWW wwwPost = new WWW (serverUrl + "updateFriend.php", form);
			yield return wwwPost;
			if (wwwPost.error != null) {
				callback.Invoke (wwwPost.error, null);
				yield break;
			}

			// A non-empty "error" field in the reply counts as failure and is passed with the raw
			// text. An absent or empty one counts as success.
			JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
			string err = json["error"];
			if (err != null && err.Length > 0) {
				callback.Invoke (err, wwwPost.text);
				yield break;
			}

			callback.Invoke (null, wwwPost.text);
		}

		/// <summary>
		/// Same flow as updateFriendWWW, including the wait for the token, but posts Google friend
		/// ids to a separate endpoint.
		/// </summary>
		public IEnumerator updateGFriendWWW(string[] friendList, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			while (_accessToken == null) {
				yield return null;
			}
			form.AddField ("accessToken", _accessToken);
			form.AddField ("friendList", string.Join (",", friendList));
			form.AddField ("hash", EncryptionHash.Md5Sum (gameID + _accessToken));

			WWW wwwPost = new WWW (serverUrl + "updateGFriend.php", form);
			yield return wwwPost;
			if (wwwPost.error != null) {
				callback.Invoke (wwwPost.error, null);
				yield break;
			}

			JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
			string err = json["error"];
			if (err != null && err.Length > 0) {
				callback.Invoke (err, wwwPost.text);
				yield break;
			}

			callback.Invoke (null, wwwPost.text);
		}

		/// <summary>
		/// Cache layout: a file named after the Facebook id under persistentDataPath, plus a
		/// PlayerPrefs entry keyed by that id holding the save time. Example: saved 10 days ago, so
		/// the file is reused; saved 15 days ago, so it is deleted and downloaded again. A failed
		/// download leaves profilePicReady false.
		/// </summary>
		IEnumerator profilePicLoader(string fbid) {
			System.IO.FileInfo finfo = new System.IO.FileInfo (Application.persistentDataPath+"/"+fbid+".png");
			if (finfo != null && finfo.Exists && PlayerPrefs.HasKey (fbid)) {
				// The stored time is written by DateTime.Now.ToString and read back with
				// DateTime.Parse, both in the device's current culture.
				System.DateTime lastTime = System.DateTime.Parse(PlayerPrefs.GetString(fbid));
				System.TimeSpan timePassed = System.DateTime.Now - lastTime;
				double dayPassed = timePassed.TotalDays;
				if (dayPassed <= pictureCacheDay) {
					byte[] picFile = System.IO.File.ReadAllBytes(Application.persistentDataPath+"/"+fbid+".png");
					// The requested size is only a starting size; LoadImage replaces it with the
					// image's own dimensions.
					_profilePic = new Texture2D((int)profilePicSize.x, (int)profilePicSize.y);
					_profilePic.LoadImage(picFile);
					profilePicReady = true;
					yield break;
				}
				System.IO.File.Delete(Application.persistentDataPath+"/"+fbid+".png");
			}

			// Requests the public picture of that id at profilePicSize, truncated to whole pixels.
			WWW imageRequest = new WWW ("http://graph.facebook.com/"+fbid+"/picture?width="+((int)profilePicSize.x).ToString()+"&height="+((int)profilePicSize.y).ToString());
			yield return imageRequest;
			if (imageRequest.error == null) {
				profilePicReady = true;
				_profilePic = imageRequest.texture;
				// The PNG is written first and then timestamped, so the cache check finds both a
				// file and a time.
				System.IO.File.WriteAllBytes(Application.persistentDataPath+"/"+fbid+".png", _profilePic.EncodeToPNG());
				PlayerPrefs.SetString(fbid, System.DateTime.Now.ToString());
			}
		}

		// ========== [ Login & Game Info ] ==========
		public IEnumerator loginWWW(string fb, string google, string nick, string lang, ZallaDexProfileCallback callback){
			// Works with loginInitiated so that only one login request goes out per login call,
			// even if several callbacks start this coroutine.
			if (!loginInitiated) {
				yield break;
			}
			loginInitiated = false;
			string device = SystemInfo.deviceUniqueIdentifier;
			string model = SystemInfo.deviceModel;

			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("nick", nick);
			form.AddField ("device", device);
			form.AddField ("lang", lang);
			form.AddField ("model", model);
			// The Facebook id takes precedence when both are given. The plain nick login passes
			// neither.
			if (fb != null) {
				form.AddField ("fb", fb);
			} else if (google != null) {
				form.AddField ("google", google);
			}
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+device));

			WWW wwwPost = new WWW (serverUrl + "login.php", form);
			float timer = 0;
			// The timer adds Time.deltaTime each frame, so the timeout follows Time.timeScale.
			// Example: at normal speed the request gives up after about 15 seconds of frames.
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			// Not done after the loop means a timeout: the request is disposed and the caller gets
			// "WWW timeout" with no text.
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					_accessToken = json ["accessToken"];
					// Any double quotes in the token value are removed before it is stored.
					_accessToken = _accessToken.Replace ("\"", string.Empty);
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		/// <summary>
		/// Unlike most wrappers, precondition failures are logged and reported as false instead of
		/// going through the callback.
		/// </summary>
		public static bool getPlayerInfo(ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				Debug.Log("ElbeTix.PlayerProfile.getPlayerInfo : Game ID not set");
				return false;
			}
			if (_instance._accessToken == null) {
				Debug.Log("ElbeTix.PlayerProfile.getPlayerInfo : No access token");
				return false;
			}
			instance.StartCoroutine (instance.getPlayerInfoWWW (callback));
			return true;
		}

		public IEnumerator getPlayerInfoWWW(ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));

			WWW wwwPost = new WWW (serverUrl + "playerInfo.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					// A new PlayerInfo replaces the old one on every successful call. checkInWWW
					// later updates this object in place.
					_pinfo = new PlayerInfo ();
					_pinfo.pid = ((string)json ["pid"]).Replace ("\"", string.Empty);
					// A nine-character id is grouped in threes. Example: "123456789" becomes
					// "123.456.789". Ids of any other length are kept as they are.
					if (_pinfo.pid.Length == 9) {
						_pinfo.pid = _pinfo.pid.Substring (0, 3) + '.' + _pinfo.pid.Substring (3, 3) + '.' + _pinfo.pid.Substring (6, 3);
					}
					_pinfo.nick = ((string)json ["nick"]).Replace ("\"", string.Empty);
					// A missing googleID or fbID becomes an empty string, never null, so Length
					// checks like the one below are valid.
					_pinfo.googleID = json ["googleID"] == null ? string.Empty : ((string)json ["googleID"]).Replace ("\"", string.Empty);
					_pinfo.fbID = json ["fbID"] == null ? string.Empty : ((string)json ["fbID"]).Replace ("\"", string.Empty);
					_pinfo.checkinRow = json ["checkinRow"].AsInt;
					_pinfo.checkinTotal = json ["checkinTotal"].AsInt;
					// With a streak of 0 the player can always check in. Otherwise canCollect must
					// be above zero.
					_pinfo.canCheckin = _pinfo.checkinRow == 0 ? true : json["canCollect"].AsFloat > 0;
					_pinfo.friendCount = json ["frdCount"].AsInt;
					// The next day cycles through 1 to 7. Example: checkinRow 6 gives 7, and
					// checkinRow 7 gives 8, which wraps to 1.
					_pinfo.nextCheckin = _pinfo.checkinRow + 1;
					if (_pinfo.nextCheckin > 7) {
						_pinfo.nextCheckin = 1;
					}
					// Loads the profile picture from the server-known Facebook id when no Facebook
					// session data is present, such as after a nick or Google login.
					if (SA_Singleton<SPFacebook>.instance.userInfo == null && _pinfo.fbID.Length > 0) {
						StartCoroutine(profilePicLoader(_pinfo.fbID));
					}
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		public static bool getPlayerStats(ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				Debug.Log("ElbeTix.PlayerProfile.getPlayerInfo : Game ID not set");
				return false;
			}
			if (_instance._accessToken == null) {
				Debug.Log("ElbeTix.PlayerProfile.getPlayerInfo : No access token");
				return false;
			}
			instance.StartCoroutine (instance.getPlayerStatsWWW (callback));
			return true;
		}

		/// <summary>
		/// The whole reply object becomes _pStats, so fields read through playerStats follow the
		/// server's key names.
		/// </summary>
		public IEnumerator getPlayerStatsWWW(ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));

			WWW wwwPost = new WWW (serverUrl + "playerStats.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					_pStats = json;
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		// ========== [ Extra Levels ] ==========
		public static bool getExtraLevel(int version, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				Debug.Log("ElbeTix.PlayerProfile.getExtraLevel : Game ID not set");
				return false;
			}
			if (_instance._accessToken == null) {
				Debug.Log("ElbeTix.PlayerProfile.getExtraLevel : No access token");
				return false;
			}
			instance.StartCoroutine (instance.getExtraLevelWWW (version, callback));
			return true;
		}

		/// <summary>
		/// Each top-level key of the reply becomes one ExtraLevel. The key is the level id, and the
		/// value supplies the level data, remaining seconds and taken count.
		/// </summary>
		public IEnumerator getExtraLevelWWW(int version, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("version", version);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));

			WWW wwwPost = new WWW (serverUrl + "extraLevel.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					// The cache is replaced, not merged, so levels absent from the reply
					// disappear.
					ExtraLvlCache = new ExtraLevel[json.Count];
					for (int i = 0; i < json.Count; i++) {

						ExtraLvlCache [i].levelID = json.getKeyAt (i);
						// ToString gives the JSON text of the node, so structured level data keeps
						// its nesting as a string.
						ExtraLvlCache [i].levelData = json [i] ["levelData"].ToString ();
						ExtraLvlCache [i].remainingSeconds = json [i] ["remainSec"].AsFloat;
						ExtraLvlCache [i].taken = json [i] ["taken"].AsInt;
					}
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		// ========== [ Check In ] ==========
		public static void checkIn(ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.checkIn : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.checkIn : No access token", null);
				return;
			}
			instance.StartCoroutine (instance.checkInWWW (callback));
		}

		public IEnumerator checkInWWW(ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));

			WWW wwwPost = new WWW (serverUrl + "checkin.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					// Updates the existing _pinfo in place, so getPlayerInfo must have succeeded
					// first. Parsing matches getPlayerInfoWWW and adds checkinReward. friendCount
					// is left unchanged.
					_pinfo.pid = ((string)json ["pid"]).Replace ("\"", string.Empty);
					if (_pinfo.pid.Length == 9) {
						_pinfo.pid = _pinfo.pid.Substring (0, 3) + '.' + _pinfo.pid.Substring (3, 3) + '.' + _pinfo.pid.Substring (6, 3);
					}
					_pinfo.nick = ((string)json ["nick"]).Replace ("\"", string.Empty);
					_pinfo.googleID = json ["googleID"] == null ? string.Empty : ((string)json ["googleID"]).Replace ("\"", string.Empty);
					_pinfo.fbID = json ["fbID"] == null ? string.Empty : ((string)json ["fbID"]).Replace ("\"", string.Empty);
					_pinfo.checkinRow = json ["checkinRow"].AsInt;
					_pinfo.checkinTotal = json ["checkinTotal"].AsInt;
					_pinfo.checkinReward = json ["checkinReward"].AsInt;
					_pinfo.canCheckin = _pinfo.checkinRow == 0 ? true : json["canCollect"].AsFloat > 0;
					_pinfo.nextCheckin = _pinfo.checkinRow + 1;
					if (_pinfo.nextCheckin > 7) {
						_pinfo.nextCheckin = 1;
					}
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		// ========== [ Mail System ] ==========
		public static void getMail(ZallaDexProfileCallback callback){
			if (instance.gameID == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.getMail : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.getMail : No access token", null);
				return;
			}
			instance.StartCoroutine (instance.getMailWWW (callback));
		}

		/// <summary>
		/// Rebuilds mailCache from the reply's "array" list. Each element is filled in place,
		/// including its reward.
		/// </summary>
		public IEnumerator getMailWWW(ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));

			WWW wwwPost = new WWW (serverUrl + "getMail.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					mailCache = new Mail[json ["array"].Count];
					for (int i = 0; i < mailCache.Length; i++) {
						mailCache [i].mid = json ["array"] [i] ["mid"].AsInt;
						mailCache [i].sender = json ["array"] [i] ["sender"];
						mailCache [i].senderID = json ["array"] [i] ["senderID"].AsInt;
						mailCache [i].subject = json ["array"] [i] ["subject"];
						mailCache [i].message = json ["array"] [i] ["message"];
						mailCache [i].isRead = json ["array"] [i] ["isRead"].AsInt > 0;
						mailCache [i].isCollected = json ["array"] [i] ["isCollected"].AsInt > 0;
						mailCache [i].date = json ["array"] [i] ["createTime"];

						// The reward is a comma list of type, enum and amount. Example: "2,5,100"
						// gives type 2, enum 5, amount 100. An empty value or fewer than three
						// parts sets rewardType to -1.
						string r = json ["array"] [i] ["reward"];
						string[] rs = null;
						if (r != null && r.Length > 0) {
							rs = r.Split (new char[]{ ',' });
						}

						if (rs != null && rs.Length > 2) {
							mailCache [i].reward.rewardType = int.Parse (rs [0]);
							mailCache [i].reward.rewardEnum = int.Parse (rs [1]);
							mailCache [i].reward.amount = int.Parse (rs [2]);
						} else {
							mailCache [i].reward.rewardType = -1;
						}
					}
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		/// <summary>
		/// Updates the local cache before the server answers. Read marks every mail with that id as
		/// read. Delete rebuilds the array without them. Example: mids [4,7,9], delete 7, gives
		/// temp [4,9,empty], resized to length 2. Other actions change nothing locally until the
		/// reply arrives.
		/// </summary>
		public static void updateMail(int MailID, MailAction action, ZallaDexProfileCallback callback){
			if (instance.gameID == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.updateMail : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.updateMail : No access token", null);
				return;
			}

			if (action == MailAction.Read) {
				for (int i = 0; i < _instance.mailCache.Length; i++) {
					if (_instance.mailCache [i].mid == MailID) {
						_instance.mailCache [i].isRead = true;
					}
				}
			}

			if (action == MailAction.Delete) {
				int count = 0;
				Mail[] mailCacheTemp = new Mail[_instance.mailCache.Length];
				for (int i = 0; i < _instance.mailCache.Length; i++) {
					if (_instance.mailCache [i].mid != MailID) {
						mailCacheTemp [count] = _instance.mailCache [i];
						count++;
					}
				}
				System.Array.Resize(ref mailCacheTemp, count);
				_instance.mailCache = mailCacheTemp;
			}

			instance.StartCoroutine (instance.updateMailWWW (MailID, action, callback));
		}

		public IEnumerator updateMailWWW(int MailID, MailAction action, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("mid", MailID.ToString());
			form.AddField ("action", action.ToString());
			// The hash covers the mail id and the action's enum name as well as gameID and token.
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken+MailID.ToString()+action.ToString()));

			WWW wwwPost = new WWW (serverUrl + "updateMail.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					// Only a reply with status "CollectAttachment" marks the first mail with that
					// id as collected.
					string status = json ["status"];
					if (status != null && status == "CollectAttachment") {
						for (int i = 0; i < _instance.mailCache.Length; i++) {
							if (_instance.mailCache [i].mid == MailID) {
								_instance.mailCache [i].isCollected = true;
								break;
							}
						}
					}
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		// ========== [ QNA ] ==========
		public static void getQnA(ZallaDexProfileCallback callback){
			if (instance.gameID == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.getQnA : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.getQnA : No access token", null);
				return;
			}
			instance.StartCoroutine (instance.getQnAWWW (callback));
		}

		/// <summary>
		/// Replaces QnACache from the reply's "array". An entry counts as a query when its "QnA"
		/// field is 0, and as an answer otherwise.
		/// </summary>
		public IEnumerator getQnAWWW(ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));

			WWW wwwPost = new WWW (serverUrl + "QnAquery.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					QnACache = new QnA[json ["array"].Count];
					for (int i = 0; i < QnACache.Length; i++) {
						Debug.Log(json ["array"][i]);
						QnACache [i].message = json ["array"] [i] ["message"];
						QnACache [i].isQuery = json ["array"] [i] ["QnA"].AsInt == 0;
						Debug.Log(QnACache[i].message);
						Debug.Log(QnACache[i].isQuery);
					}
					callback.Invoke (null, wwwPost.text);
				}
			}
		}
		
		public static void sendQnA(string message, ZallaDexProfileCallback callback){
			if (instance.gameID == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.sendQnA : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.sendQnA : No access token", null);
				return;
			}
			instance.StartCoroutine (instance.sendQnAWWW (message, callback));
		}
		
		/// <summary>
		/// Posts to the same endpoint as getQnAWWW with an extra message field. The reply is passed
		/// on without touching QnACache.
		/// </summary>
		public IEnumerator sendQnAWWW(string message, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));
			form.AddField ("message", message);
			
			WWW wwwPost = new WWW (serverUrl + "QnAquery.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		// ========== [ Game Log ] ==========
		public static void sendLog(string key, string log, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.sendLog : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.sendLog : No access token", null);
				return;
			}
			instance.StartCoroutine (instance.sendLogWWW (key, log, callback));
		}

		/// <summary>
		/// Sends a key and a log text. The hash covers only gameID and token, not the log contents.
		/// </summary>
		public IEnumerator sendLogWWW(string key, string log, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));
			form.AddField ("key", key);
			form.AddField ("log", log);

			WWW wwwPost = new WWW (serverUrl + "gamelog.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		// ========== [ Leaderboard Public ] ==========
		public static void submitScore(ZallaDexProfileCallback callback, params object[] args) {
			if (instance.gameID == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.submitScore : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.submitScore : No access token", null);
				return;
			}
			if (args.Length < 1) {
				callback.Invoke ("ElbeTix.PlayerProfile.submitScore : No score submitted", null);
				return;
			}
			instance.StartCoroutine(instance.submitScoreWWW(callback, args));
		}

		/// <summary>
		/// Each value becomes a field named arg0, arg1 and so on, and is also appended to the hash
		/// input. Example: args (150, 3) send arg0=150 and arg1=3, with the hash over gameID +
		/// token + "1503".
		/// </summary>
		public IEnumerator submitScoreWWW(ZallaDexProfileCallback callback, params object[] args) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			string hashBefore = gameID + _accessToken;
			for (int i=0; i<args.Length; i++) {
				int arg = (int)args [i];
				string varName = "arg" + i;
				form.AddField (varName, arg.ToString ());
				hashBefore += arg.ToString ();
			}
			form.AddField("hash", EncryptionHash.Md5Sum(hashBefore));

			WWW wwwPost = new WWW (serverUrl + "submitScore.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					callback.Invoke (null, wwwPost.text);
				}
			}
		}
		
		/// <summary>
		/// Uses the loot callback, which also receives a Reward. Every failure passes new Reward(0)
		/// so callers always get a value.
		/// </summary>
		public static void sumbitStageScore(string stageKey, int score, int version, ZallaDexLootCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.sumbitStageScore : Game ID not set", null, new Reward(0));
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.sumbitStageScore : No access token", null, new Reward(0));
				return;
			}
			instance.StartCoroutine(instance.sumbitStageScoreWWW(stageKey, score, version, callback));
		}
		public IEnumerator sumbitStageScoreWWW(string stageKey, int score, int version, ZallaDexLootCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("stage", stageKey);
			form.AddField ("score", score.ToString());
			form.AddField ("version", version);
			// This hash is the MD5 of token, stage key and score, without the game id.
			form.AddField("hash", EncryptionHash.Md5Sum(_accessToken+stageKey+score.ToString()));
			
			WWW wwwPost = new WWW (serverUrl + "submitStageScore.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null, new Reward(0));
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null, new Reward(0));
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text, new Reward(0));
				} else {
					// The loot node's text has its quotes stripped and is split on commas into
					// three integers. Example: "1,2,30" gives Reward(1, 2, 30).
					string[] l = json["loot"].ToString().Replace("\"", string.Empty).Split(new char[]{','});
					Reward reward = new Reward(int.Parse(l[0]), int.Parse(l[1]), int.Parse(l[2]));
					callback.Invoke (null, wwwPost.text, reward);
				}
			}
		}

		public static void retreiveStageScore(ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.retreiveStageScore : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.retreiveStageScore : No access token", null);
				return;
			}
			instance.StartCoroutine(instance.retreiveStageScoreWWW(callback));
		}

		/// <summary>
		/// Rebuilds stageScoreJSON from the reply's rows of stage and hiScore. If two rows name the
		/// same stage, the later one wins.
		/// </summary>
		public IEnumerator retreiveStageScoreWWW(ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));
			
			WWW wwwPost = new WWW (serverUrl + "retreiveStageScore.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {

					// A fresh object is used, so stages missing from this reply read as 0
					// afterwards.
					stageScoreJSON = new JSONClass ();

					for (int i = 0; i < json ["array"].Count; i++) {
						stageScoreJSON [json ["array"] [i] ["stage"]] = json ["array"] [i] ["hiScore"];
					}
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		public static void retreiveLeaderboard(string key, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.retreiveLeaderboard : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.retreiveLeaderboard : No access token", null);
				return;
			}
			instance.StartCoroutine(instance.retreiveLeaderboardWWW(key, callback));
		}

		/// <summary>
		/// Each row's score is read from the field named by the requested key. myRank and myScore
		/// come from the row flagged isMe == 1, and stay 0 if there is none.
		/// </summary>
		public IEnumerator retreiveLeaderboardWWW(string key, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("scoreKey", key);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken+key));
			
			WWW wwwPost = new WWW (serverUrl + "retreiveLeaderboard.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					int myRank = 0;
					int myScore = 0;
					Ranking[] board = new Ranking[json ["array"].Count];
					for (int i=0; i<board.Length; i++) {
						board[i].rank = json ["array"] [i] ["rank"].AsInt;
						board[i].nick = json ["array"] [i] ["nick"];
						board[i].score = json ["array"] [i] [key].AsInt;
						board[i].isMe = json ["array"] [i] ["isMe"].AsInt == 1;
						if (board[i].isMe) {
							myRank = board[i].rank;
							myScore = board[i].score;
						}
					}
					if (leaderboardCache == null) {
						leaderboardCache = new List<Ranking[]>();
					}
					leaderboardCache.Add (board);
					if (leaderboardCacheIndex == null) {
						leaderboardCacheIndex = new JSONClass();
					}
					// Assigning through missing keys makes SimpleJSON create the nested object for
					// this key on demand.
					leaderboardCacheIndex[key]["leaderboard"].AsInt = leaderboardCache.Count - 1;
					leaderboardCacheIndex[key]["myRank"].AsInt = myRank;
					leaderboardCacheIndex[key]["myScore"].AsInt = myScore;
					callback.Invoke (null, wwwPost.text);
				}
			}
		}
		public static void retreiveLeaderboardTop(string key, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.retreiveLeaderboardTop : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.retreiveLeaderboardTop : No access token", null);
				return;
			}
			instance.StartCoroutine(instance.retreiveLeaderboardTopWWW(key, callback));
		}
		
		/// <summary>
		/// Same parsing as retreiveLeaderboardWWW, but it records only the "leaderboardTop"
		/// position and leaves myRank and myScore alone. The raw reply is logged first.
		/// </summary>
		public IEnumerator retreiveLeaderboardTopWWW(string key, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("scoreKey", key);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken+key));
			
			WWW wwwPost = new WWW (serverUrl + "retreiveLeaderboardTop.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				Debug.Log("raw: " + wwwPost.text);
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					Ranking[] board = new Ranking[json ["array"].Count];
					for (int i=0; i<board.Length; i++) {
						board[i].rank = json ["array"] [i] ["rank"].AsInt;
						board[i].nick = json ["array"] [i] ["nick"];
						board[i].score = json ["array"] [i] [key].AsInt;
						board[i].isMe = json ["array"] [i] ["isMe"].AsInt == 1;
					}
					if (leaderboardCache == null) {
						leaderboardCache = new List<Ranking[]>();
					}
					leaderboardCache.Add (board);
					if (leaderboardCacheIndex == null) {
						leaderboardCacheIndex = new JSONClass();
					}
					leaderboardCacheIndex[key]["leaderboardTop"].AsInt = leaderboardCache.Count - 1;
					callback.Invoke (null, wwwPost.text);
				}
			}
		}

		public static void retreiveLeaderboardFriends(string key, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.retreiveLeaderboardFriends : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.retreiveLeaderboardFriends : No access token", null);
				return;
			}
			instance.StartCoroutine(instance.retreiveLeaderboardFriendsWWW(key, callback));
		}
		
		/// <summary>
		/// Friends variant: same parsing, stored under "leaderboardFriends", from its own endpoint.
		/// </summary>
		public IEnumerator retreiveLeaderboardFriendsWWW(string key, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("scoreKey", key);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken+key));
			
			WWW wwwPost = new WWW (serverUrl + "retreiveLeaderboardFrd.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					Ranking[] board = new Ranking[json ["array"].Count];
					for (int i=0; i<board.Length; i++) {
						board[i].rank = json ["array"] [i] ["rank"].AsInt;
						board[i].nick = json ["array"] [i] ["nick"];
						board[i].score = json ["array"] [i] [key].AsInt;
						board[i].isMe = json ["array"] [i] ["isMe"].AsInt == 1;
					}
					if (leaderboardCache == null) {
						leaderboardCache = new List<Ranking[]>();
					}
					leaderboardCache.Add (board);
					if (leaderboardCacheIndex == null) {
						leaderboardCacheIndex = new JSONClass();
					}
					leaderboardCacheIndex[key]["leaderboardFriends"].AsInt = leaderboardCache.Count - 1;
					callback.Invoke (null, wwwPost.text);
				}
			}
		}
		
		// ========== [ Social ] ==========
		public static void shareToFB(string _link, string _title, string _caption, string _description, string _pictureLink) {
			if (SA_Singleton<SPFacebook>.instance.userInfo == null) {
				loginFB(_instance.lang, instance.loginFbInGame);
			} else {
				SA_Singleton<SPFacebook>.instance.Post("", _link, _title, _caption, _description, _pictureLink, "", "", "");
			}
		}

		public static void shareToGoogle(string _title, string _description, string _pictureLink) {
			instance.StartCoroutine(instance.googleSharing(_title, _description, _pictureLink));
		}

		/// <summary>
		/// Downloads the picture, then starts an Android share intent aimed at the given package
		/// with the title, description and downloaded texture.
		/// </summary>
		IEnumerator googleSharing(string _title, string _description, string _pictureLink) {
			WWW imageRequest = new WWW (_pictureLink);
			yield return imageRequest;
			AndroidSocialGate.StartShareIntent(_title, _description, imageRequest.texture, "com.google.android.apps.plus");
		}

		/// <summary>
		/// The invite callback is kept until FbAppReqComplete consumes it. When a login is needed
		/// instead, no invite is sent and the callback is not stored.
		/// </summary>
		public static void inviteFB(string _title, ZallaDexFbInviteCallback callback) {
			if (SA_Singleton<SPFacebook>.instance.userInfo == null) {
				loginFB(_instance.lang, instance.loginFbInGame);
			} else {
				instance.fbInviteCB = callback;
				SA_Singleton<SPFacebook>.instance.AppRequest(_title);
			}
		}

		/// <summary>
		/// Shows an Android Yes/Later dialog. The store link is kept in a static field so the
		/// static close handler can open it.
		/// </summary>
		public static void PromptRating(string androidurl, string iosAppID, string _title, string _text) {
			playStoreUrl = androidurl;
			AndroidDialog d = AndroidDialog.Create (_title, _text, "Yes", "Later");
			d.addEventListener ("complete", onDiagClose);
		}
		static string playStoreUrl;
		/// <summary>
		/// Removes itself first so each dialog triggers it once. Only the YES result opens the
		/// stored link.
		/// </summary>
		static void onDiagClose(UnionAssets.FLE.CEvent e){
			(e.dispatcher as AndroidDialog).removeEventListener ("complete", onDiagClose);
			
			switch((AndroidDialogResult)((int)e.data)) {
			case AndroidDialogResult.YES:
				Application.OpenURL(playStoreUrl);
				break;
				
			case AndroidDialogResult.NO:
				break;
			}
		}

		// Receive FB invite callback
		ZallaDexFbInviteCallback fbInviteCB;
		void loginFbInGame(string error, string message) {
			//If login with FB in game failed, no reason to continue the invitation process
			return;
		}
		/// <summary>
		/// Acts only when inviteFB left a pending callback. On success, the recipients are also
		/// uploaded as friends before the callback gets their ids. The callback is cleared either
		/// way, so later requests are ignored.
		/// </summary>
		void FbAppReqComplete(FBAppRequestResult result) {
			if (fbInviteCB == null) {
				return;
			}
			if (result.IsSucceeded && result.Recipients.Count>0) {
				string[] rcps = result.Recipients.ToArray ();
				StartCoroutine (updateFriendWWW (rcps, OnFriendUpdated));
				fbInviteCB.Invoke (null, rcps);
			} else {
				fbInviteCB.Invoke ("Fail to send request", null);
			}
			fbInviteCB = null;
		}

		// ========== [ Static Profile Pic ] ==========
		public static void LoadFbProfilePic(string fbid, ZallaDexPictureCallback callback) {
			instance.StartCoroutine (instance.LoadFbProfilePicWWW (fbid, callback));
		}
		/// <summary>
		/// Uses the same cache files and PlayerPrefs keys as profilePicLoader, so either method can
		/// fill the cache for the other. It leaves _profilePic untouched and delivers the texture
		/// only through the callback.
		/// </summary>
		IEnumerator LoadFbProfilePicWWW(string fbid, ZallaDexPictureCallback callback) {
			System.IO.FileInfo finfo = new System.IO.FileInfo (Application.persistentDataPath+"/"+fbid+".png");
			if (finfo != null && finfo.Exists && PlayerPrefs.HasKey (fbid)) {
				System.DateTime lastTime = System.DateTime.Parse(PlayerPrefs.GetString(fbid));
				System.TimeSpan timePassed = System.DateTime.Now - lastTime;
				double dayPassed = timePassed.TotalDays;
				if (dayPassed <= pictureCacheDay) {
					byte[] picFile = System.IO.File.ReadAllBytes(Application.persistentDataPath+"/"+fbid+".png");
					Texture2D pic = new Texture2D((int)profilePicSize.x, (int)profilePicSize.y);
					pic.LoadImage(picFile);
					callback.Invoke(null, pic);
					yield break;
				}
				System.IO.File.Delete(Application.persistentDataPath+"/"+fbid+".png");
			}
			
			WWW imageRequest = new WWW ("http://graph.facebook.com/"+fbid+"/picture?width="+((int)profilePicSize.x).ToString()+"&height="+((int)profilePicSize.y).ToString());
			yield return imageRequest;
			if (imageRequest.error == null) {
				// The caller receives the texture before it is written to disk and timestamped.
				callback.Invoke(null, imageRequest.texture);
				System.IO.File.WriteAllBytes(Application.persistentDataPath+"/"+fbid+".png", imageRequest.texture.EncodeToPNG());
				PlayerPrefs.SetString(fbid, System.DateTime.Now.ToString());
			} else {
				callback.Invoke(imageRequest.error, null);
			}
		}
		
		// ========== [ Load-save from server ] ==========
		public static void uploadSave(string saveString, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.uploadSave : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.uploadSave : No access token", null);
				return;
			}
			instance._saveString = saveString;
			instance.cloudSaveCB = callback;
			instance._cloudsaving = true;

		}
		bool _cloudsaving;
		string _saveString;
		ZallaDexProfileCallback cloudSaveCB;
		/// <summary>
		/// Posts the save string to the cloud save endpoint. The hash covers only gameID and token.
		/// </summary>
		IEnumerator uploadSaveWWW(string message, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));
			form.AddField ("save", message);
			
			WWW wwwPost = new WWW (serverUrl + "cloudSave.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					callback.Invoke (null, wwwPost.text);
				}
			}
		}
		public static void downloadSave(ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.downloadSave : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.downloadSave : No access token", null);
				return;
			}
			instance.StartCoroutine(instance.downloadSaveWWW(callback));
		}
		/// <summary>
		/// Posts to the same endpoint as uploadSaveWWW but without a "save" field. On success, the
		/// callback's message is the reply's "save" value, not the raw text.
		/// </summary>
		public IEnumerator downloadSaveWWW(ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));
			
			WWW wwwPost = new WWW (serverUrl + "cloudSave.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					callback.Invoke (null, (string)json ["save"]);
				}
			}
		}

		// ========== [ Multi-lang ] ==========
		public static void getLanguage(ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.getLanguage : Game ID not set", null);
				return;
			}
			instance.StartCoroutine(instance.languageWWW(callback));
		}
		/// <summary>
		/// Needs only the game id and language, not a token or hash. A reply shorter than two
		/// characters is treated as no language file. The text is passed on without JSON parsing.
		/// </summary>
		public IEnumerator languageWWW(ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("lang", lang);
			Debug.Log("game id: " + gameID);
			
			WWW wwwPost = new WWW (serverUrl + "language.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else if (wwwPost.text.Length < 2) {
				callback.Invoke("No language file found", null);
			} else {
				callback.Invoke (null, wwwPost.text);
			}
		}

		// ========== [ Tamagotchi: Extra String ] ==========
		public static bool getExtraString(int version, string id, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				Debug.Log("ElbeTix.PlayerProfile.getExtraLevel : Game ID not set");
				return false;
			}
			if (_instance._accessToken == null) {
				Debug.Log("ElbeTix.PlayerProfile.getExtraLevel : No access token");
				return false;
			}
			instance.StartCoroutine (instance.getExtraStringWWW (version, id, callback));
			return true;
		}
		
		/// <summary>
		/// The reply is plain text, not JSON. A reply starting with 'e' is passed as the error
		/// argument, and a reply shorter than two characters gets a fixed error.
		/// </summary>
		public IEnumerator getExtraStringWWW(int version, string id, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("version", version);
			form.AddField ("name", id);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken));
			
			WWW wwwPost = new WWW (serverUrl + "extraString.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else if (wwwPost.text.Length < 2) {
				callback.Invoke("Failed to read extra string", null);
			} else if (wwwPost.text[0] == 'e'){
				callback.Invoke(wwwPost.text, null);
			} else {
				callback.Invoke (null, wwwPost.text);
			}
		}

		// ========== [ Tamagotchi: Pet ] ==========
		public static void drawPet(int version, string currency, int amount, int pool, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.drawPet : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.drawPet : No access token", null);
				return;
			}
			instance.StartCoroutine(instance.drawPetWWW(version, currency, amount, pool, callback));
		}

		/// <summary>
		/// The hash input order is gameID, token, currency, amount, pool, version. A success
		/// replaces _lastPet with the drawn pet and returns the reply re-serialised.
		/// </summary>
		public IEnumerator drawPetWWW(int version, string currency, int amount, int pool, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("version", version);
			form.AddField ("currency", currency);
			form.AddField ("amount", amount);
			form.AddField ("pool", pool);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken+currency+amount.ToString()+pool.ToString()+version.ToString()));
			
			WWW wwwPost = new WWW (serverUrl + "drawPet.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					_lastPet = new Pet();
					_lastPet.id = json["petID"].AsInt;
					_lastPet.type = json ["type"];
					_lastPet.rank = json["rank"].AsInt;
					_lastPet.gender = json["gender"].AsInt;
					_lastPet.status = json["status"].AsInt;
					_lastPet.name = json["name"];
					_lastPet.level = json["level"].AsInt;
					_lastPet.xp = json["xp"].AsInt;
					callback.Invoke(null, json.ToString());
				}
			}
		}

		public static void petQuery(PetQuery query, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.petQuery : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.petQuery : No access token", null);
				return;
			}
			instance.StartCoroutine(instance.petQueryWWW(query, callback));
		}
		
		/// <summary>
		/// The fields depend on the action: list sends only the action, while the update actions
		/// add the pet id and new value. Each hash covers gameID, token and the action name. Only a
		/// list reply rebuilds _petList; updates leave it unchanged.
		/// </summary>
		public IEnumerator petQueryWWW(PetQuery query, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			switch (query.action) {
			case PetAction.list:
				form.AddField("action", "list");
				form.AddField("hash", EncryptionHash.Md5Sum(gameID + _accessToken + "list"));
				break;
			case PetAction.updateType:
				form.AddField("action", "updateType");
				form.AddField ("petID", query.petID);
				form.AddField ("newValue", query.type);
				form.AddField("hash", EncryptionHash.Md5Sum(gameID + _accessToken + "updateType"));
				break;
			case PetAction.updateStatus:
				form.AddField("action", "updateStatus");
				form.AddField ("petID", query.petID);
				form.AddField ("newValue", query.status);
				form.AddField("hash", EncryptionHash.Md5Sum(gameID + _accessToken + "updateStatus"));
				break;
			}
			
			WWW wwwPost = new WWW (serverUrl + "pet.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					if (query.action == PetAction.list) {
						_petList = new Pet[json ["array"].Count];
						for (int i=0; i<_petList.Length; i++) {
							_petList[i].id = json["array"][i]["petID"].AsInt;
							_petList[i].type = json ["array"] [i] ["type"];
							_petList[i].rank = json["array"][i]["rank"].AsInt;
							_petList[i].gender = json["array"][i]["gender"].AsInt;
							_petList[i].status = json["array"][i]["status"].AsInt;
							_petList[i].name = json["array"][i]["name"];
							_petList[i].level = json["array"][i]["level"].AsInt;
							_petList[i].xp = json["array"][i]["xp"].AsInt;
						}
					}
					callback.Invoke(null, json.ToString());
				}
			}
		}

		public static void statsQuery(StatsQuery query, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.statsQuery : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.statsQuery : No access token", null);
				return;
			}
			instance.StartCoroutine(instance.statsWWW(query, callback));
		}
		
		/// <summary>
		/// The action name picks the hash suffix, while field and value are added for every action
		/// and are not part of the hash.
		/// </summary>
		public IEnumerator statsWWW(StatsQuery query, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			switch (query.action) {
			case StatsAction.spend:
				form.AddField ("action", "spend");
				form.AddField("hash", EncryptionHash.Md5Sum(gameID + _accessToken + "spend"));
				break;
			case StatsAction.set:
				form.AddField ("action", "set");
				form.AddField("hash", EncryptionHash.Md5Sum(gameID + _accessToken + "set"));
				break;
			case StatsAction.earn:
				form.AddField("action", "earn");
				form.AddField("hash", EncryptionHash.Md5Sum(gameID + _accessToken + "earn"));
				break;
			}
			form.AddField ("field", query.field);
			form.AddField ("value", query.value);
			
			WWW wwwPost = new WWW (serverUrl + "playerUpdate.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					callback.Invoke(null, json.ToString());
				}
			}
		}

		public static void currencyExchange(string from, string to, int pay, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.currencyExchange : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.currencyExchange : No access token", null);
				return;
			}
			instance.StartCoroutine(instance.currencyExchangeWWW(from, to, pay, callback));
		}
		
		/// <summary>
		/// The hash covers from, to and pay in that order. On success, the callback's message is
		/// the "receive" amount as an integer string.
		/// </summary>
		public IEnumerator currencyExchangeWWW(string from, string to, int pay, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("from", from);
			form.AddField ("to", to);
			form.AddField ("pay", pay);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID + _accessToken + from + to + pay.ToString()));
			
			WWW wwwPost = new WWW (serverUrl + "exchange.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					callback.Invoke(null, json ["receive"].AsInt.ToString());
				}
			}
		}

		public static void addXP(int xp, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.addXP : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.addXP : No access token", null);
				return;
			}
			instance.StartCoroutine(instance.addXPWWW(xp, callback));
		}

		/// <summary>
		/// Besides sending the amount, this updates _pStats locally. Level, xplow and xphi come
		/// from the reply's first array row. xp is increased by the amount sent. Example: local xp
		/// 120 and addXP(30) give 150.
		/// </summary>
		public IEnumerator addXPWWW(int xp, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("xp", xp);
			form.AddField ("hash", EncryptionHash.Md5Sum(gameID + _accessToken + xp.ToString()));

			WWW wwwPost = new WWW (serverUrl + "sheepXp.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					_pStats["playerLvl"].AsInt = json ["array"] [0] ["level"].AsInt;
					_pStats ["xp"].AsInt = _pStats ["xp"].AsInt + xp;
					_pStats ["xplow"].AsInt = json ["array"] [0] ["xplow"].AsInt;
					_pStats ["xphi"].AsInt = json ["array"] [0] ["xp"].AsInt;
					callback.Invoke(null, json.ToString());
				}
			}
		}

		// ========== [ IAP ] ==========
		public static void getTransactionID(string sku, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.getTransactionID : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.getTransactionID : No access token", null);
				return;
			}
			instance.StartCoroutine (instance.getTransactionIDWWW (sku, callback));
		}
		
		/// <summary>
		/// Asks the purchase endpoint for a transaction payload for the sku. The callback receives
		/// the JSON text of "payload".
		/// </summary>
		IEnumerator getTransactionIDWWW(string sku, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("sku", sku);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken+sku));
			
			WWW wwwPost = new WWW (serverUrl + "iap-gp.php", form);
			float timer = 0;
			while (timer < loginTimeOut && !wwwPost.isDone){
				yield return null;
				timer += Time.deltaTime;
			}
			if (!wwwPost.isDone) {
				wwwPost.Dispose ();
				callback.Invoke ("WWW timeout", null);
			} else if (wwwPost.error != null){
				callback.Invoke (wwwPost.error, null);
			} else {
				JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
				string err = json ["error"];
				if (err != null && err.Length > 0) {
					callback.Invoke (err, wwwPost.text);
				} else {
					callback.Invoke (null, json ["payload"].ToString());
				}
			}
		}
		
		public static void verifyTransaction(string transactionID, string sku, string receipt, string signature, ZallaDexProfileCallback callback) {
			if (instance.gameID == null) {
				callback.Invoke("ElbeTix.PlayerProfile.getTransactionID : Game ID not set", null);
				return;
			}
			if (_instance._accessToken == null) {
				callback.Invoke ("ElbeTix.PlayerProfile.getTransactionID : No access token", null);
				return;
			}
			instance.StartCoroutine (instance.verifyTransactionWWW (transactionID, sku, receipt, signature, callback));
		}
		
		/// <summary>
		/// Uses the same endpoint as getTransactionIDWWW, adding transaction id, receipt and
		/// signature. It waits with yield return rather than the timeout loop, so it has no time
		/// limit. On success, it passes the JSON text of "sku".
		/// </summary>
		IEnumerator verifyTransactionWWW(string transactionID, string sku, string receipt, string signature, ZallaDexProfileCallback callback) {
			WWWForm form = new WWWForm ();
			form.AddField ("game", gameID);
			form.AddField ("accessToken", _accessToken);
			form.AddField ("sku", sku);
			form.AddField("hash", EncryptionHash.Md5Sum(gameID+_accessToken+sku));
			form.AddField ("tid", transactionID);
			form.AddField ("receipt", receipt);
			form.AddField ("signature", signature);
			
			WWW wwwPost = new WWW (serverUrl + "iap-gp.php", form);
			yield return wwwPost;
			if (wwwPost.error != null) {
				callback.Invoke (wwwPost.error, null);
				yield break;
			}
			JSONClass json = (JSONClass)JSONNode.Parse(wwwPost.text);
			string err = json ["error"];
			if (err != null && err.Length > 0) {
				callback.Invoke (err, wwwPost.text);
			} else {
				callback.Invoke (null, json ["sku"].ToString());
			}
		}

		// ========== [ Server Time ] ==========
		public static void LoadServerTime(ZallaDexProfileCallback callback) {
			instance.StartCoroutine (instance.LoadServerTimeWWW(callback));
		}
		/// <summary>
		/// A plain request with no game ID or token. The reply must match "MM-dd-yyyy HH:mm:ss". If
		/// parsing fails, the stored time falls back to the device clock and the callback gets an
		/// error with the raw text.
		/// </summary>
		IEnumerator LoadServerTimeWWW(ZallaDexProfileCallback callback) {
			WWW wwwPost = new WWW (serverUrl + "serverTime.php");
			yield return wwwPost;
			if (wwwPost.error != null) {
				callback.Invoke (wwwPost.error, null);
				yield break;
			}
			// _secondsPassed is recreated on every load, before the parse. ServerTime adds its
			// seconds value to the stored time.
			_secondsPassed = new LogTime (1, 1);
			// TryParseExact writes directly into _serverTime when it succeeds.
			if (System.DateTime.TryParseExact (wwwPost.text, "MM-dd-yyyy HH:mm:ss", System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.None, out _instance._serverTime)) {
				callback.Invoke (null, wwwPost.text);
				yield break;
			}
			_serverTime = System.DateTime.Now;
			callback.Invoke ("Failed to parse server time", wwwPost.text);
		}
		System.DateTime _serverTime;
		LogTime _secondsPassed;
		/// <summary>
		/// Needs LoadServerTime to have run, since it reads _secondsPassed from that call.
		/// </summary>
		public static System.DateTime ServerTime{
			get{
				return _instance._serverTime.AddSeconds((double)_instance._secondsPassed);
			}
		}

		// ========== [ Auto Save Detection ] ==========
		float saveTimer = 0;
		/// <summary>
		/// Checks about once per second: the timer adds frame time and resets after reaching 1.
		/// Example: uploadSave called 0.3 seconds after the last reset is sent about 0.7 seconds
		/// later. The flag is cleared before the upload starts, so a save queued during the upload
		/// goes out on a later tick.
		/// </summary>
		void LateUpdate(){
			saveTimer += Time.deltaTime;
			if (saveTimer < 1)
				return;
			saveTimer = 0;
			if (_cloudsaving) {
				_cloudsaving = false;
				StartCoroutine(uploadSaveWWW(_saveString, cloudSaveCB));
			}
		}
	}
}
