/*
 * Bridges Unity game code and an Android Java bridge class, which receives JSON strings through
 * static calls. Each asynchronous request registers success and failure callbacks in a static
 * dictionary under a key from Constant.GetEventKay, and sends that key with the action name and
 * parameters. OnMessageReceive takes a JSON reply, looks up the key and calls the matching
 * callback. Init must run first: it sets the instance that GetInstance returns and registers a
 * persistent handler, whose key task calls reuse and whose results are re-emitted on the EventBus.
 * Synchronous queries such as UID, config and ad readiness call the Java class directly and return
 * its value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class MySentManager : MonoBehaviour {
	/// <summary>
	/// Set only in Init, so GetInstance returns null until Init has run.
	/// </summary>
	private static MySentManager _instance = null;
	/// <summary>
	/// Key of the persistent handler from Init. TaskJump and RequestInstallPersmission send it, so
	/// their replies reach that handler instead of creating a one-off entry.
	/// </summary>
	private string _strNativeTaskSuccessHandlerKey;
	/// <summary>
	/// Static and shared by every instance, mapping handler keys to callbacks. Entries created with
	/// autoRemove are dropped after their first reply.
	/// </summary>
	private static readonly Dictionary<string, Handler> _eventDictionary = new Dictionary<string, Handler>();
	/// <summary>
	/// Either callback may be null, in which case the matching Invoke does nothing.
	/// </summary>
	private class Handler
	{
		/// <summary>
		/// When true, OnMessageReceive removes the entry after one dispatch. When false, the entry
		/// serves any number of replies.
		/// </summary>
		public readonly bool autoRemove;
		private readonly Action<JSONObject> _cbSuccess;
		private readonly Action<string> _cbFail;

		public Handler(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null, bool autoRemove = true)
		{
			_cbSuccess = cbSuccess;
			_cbFail = cbFail;
			this.autoRemove = autoRemove;
		}

		public void Invoke(JSONObject data = null)
		{
			_cbSuccess?.Invoke(data);
		}

		public void ErrorInvoke(string error)
		{
			_cbFail?.Invoke(error);
		}
	}

	
	public static MySentManager GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// Registered with autoRemove false, so this one entry handles every native task reply.
	/// TaskJump and RequestInstallPersmission send its key, so they need Init to have run first.
	/// </summary>
	public void Init() {
		_instance = this;

		// 原生任务回调 Handler
		_strNativeTaskSuccessHandlerKey = AddMessageHandler(cbSuccess: delegate (JSONObject res) {
			Debug.Log("MySentManager-------原生任务回调: " + res);
			EventBus.GetInstance().Emit(EventDef.NATIVE_TASK_SUCCESS, res);
		}, cbFail: delegate (string err) {
			Debug.Log("MySentManager-------执行原生任务时发生错误:" + err);
			EventBus.GetInstance().Emit(EventDef.NATIVE_TASK_FAIL, err);
		}, autoRemove: false);
		Debug.Log("MySentManager-------原生任务handler: " + _strNativeTaskSuccessHandlerKey);
	}

	/// <summary>
	/// Renames the host GameObject, so anything that finds this object by name depends on this
	/// exact string.
	/// </summary>
	void Start () {
		name = "MySentManager";
	}

	
	#region CORE，数据传递 SendManager 唯一响应方法
	/// <summary>
	/// Expects ags[0] to be a JSON string with "handler" and either "error" or "data". The presence
	/// of an "error" field alone selects the failure path. For example,
	/// {"handler":"k1","data":{...}} calls k1's success callback with the data object, then removes
	/// k1 if it auto-removes. An unknown key throws, so a second reply to an already removed key
	/// throws.
	/// </summary>
	public void OnMessageReceive(params object[] ags) {
		// Throws if ags is empty or its first element is not a string.
		string msg = (string)ags[0];
		Debug.Log("MySentManager-------OnMessageReceive: " + msg);

		var response = new JSONObject(msg);
		string handler = response["handler"].str;
		Handler handlerData;
		if (_eventDictionary.TryGetValue(handler, out handlerData))
		{
			if (!response.HasField("error")) {
				handlerData.Invoke(response["data"]);
			} else {
				handlerData.ErrorInvoke(response["error"].str);
			}
			// Removal happens after the callback, so the entry is still present while the callback
			// runs.
			if (handlerData.autoRemove) {
				_eventDictionary.Remove(handler);
			}
		}
		else
		{
			throw new Exception("MySentManager-------msg has no corresponding handler.");
		}
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException on an existing key, so every key from
	/// Constant.GetEventKay must be unique among live entries.
	/// </summary>
	public string AddMessageHandler(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null, bool autoRemove = true) {
		string key = Constant.GetEventKay();
		_eventDictionary.Add(key, new Handler(cbSuccess, cbFail, autoRemove));
		return key;
	}
	#endregion

	#region Core，向原生端发起生命周期API调用，如：打开关闭视频、分享、请求图片链接数据
	/// <summary>
	/// Builds {"action_name","handler","params_data"} and omits params_data when data is null. The
	/// handler is registered before the message is sent, so even an immediate reply finds its
	/// entry. It uses the default autoRemove, so the entry serves exactly one reply.
	/// </summary>
	public void CallAndroidNativeAsyncFunc(string actionName, JSONObject data = null, Action<JSONObject> cbSuccess = null, Action<string> cbFail = null) {
		string handler = AddMessageHandler(cbSuccess, cbFail);
        JSONObject j = new JSONObject();
        j.AddField("action_name", actionName);
        j.AddField("handler", handler);

        if (data != null)
        {
			j.AddField("params_data", data);
        }

		// A new AndroidJavaClass is created for each call; the message travels as one serialized
		// string through the static postMessage.
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("postMessage", j.ToString());
	}
	#endregion

	#region 原生通用
	// 视频
    public void ADVideo(JSONObject data, Action cbComplete = null, Action<string> cbFail = null)
    {
		// The reply's is_complete flag decides the outcome. On completion the ad view is reported
		// to condition/update with type "ad" and data's pos, or "pos_unknown", before cbComplete
		// runs. data must not be null by then, since its pos is read. Native errors go straight to
		// cbFail.
		CallAndroidNativeAsyncFunc("showReward", data, delegate (JSONObject res1) {
			if (res1["is_complete"].b)
			{
				Debug.Log("视频广告已看完");
                var d = new JSONObject();
                d.AddField("type", "ad");
                d.AddField("pos", data.HasField("pos") ? data["pos"].str : "pos_unknown");
				// No callbacks are passed, so the reply only clears the entry registered for this
				// request.
				PostRequest("condition/update", d);
                cbComplete?.Invoke();
			}
			else
			{
				Debug.Log("视频广告未看完");
				// An unfinished video reports a fixed message rather than any native error text.
				cbFail?.Invoke("视频未看完");
			}
        }, cbFail);
    }

	public void ShowFullVideoAd(JSONObject data, Action cbComplete = null, Action<string> cbFail = null)
	{
		// Same flow as ADVideo, except that nothing is reported to the server on completion.
		CallAndroidNativeAsyncFunc("showFullVideoAd", data, delegate (JSONObject res1) {
            if (res1["is_complete"].b)
            {
                Debug.Log("全屏视频广告已看完(不是激励视频)");
                cbComplete?.Invoke();
            }
            else
            {
                Debug.Log("全屏视频广告未看完");
                cbFail?.Invoke("全屏视频广告未看完");
            }
        }, cbFail);
	}

    // 安装权限
    public void RequestInstallPersmission(string pos)
    {
        // Builds the message by hand with the persistent key, so no new entry is added and the
        // result is emitted as NATIVE_TASK_SUCCESS or NATIVE_TASK_FAIL through the Init handler.
        JSONObject data = new JSONObject();
        data.AddField("pos", pos);
        
        JSONObject j = new JSONObject();
        j.AddField("action_name", "requestInstallPersmission");
        j.AddField("handler", _strNativeTaskSuccessHandlerKey);
        j.AddField("params_data", data);

        AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        unityBridge.CallStatic("postMessage", j.ToString());
    }

    // 检查系统 DownloadManager
    public void CheckDownloadTaskFromLocal(Action<JSONObject> cbSuccess)
    {
        // Only a success callback is passed, so a native error reaches no caller.
        CallAndroidNativeAsyncFunc("checkDownloadTaskFromLocal", null, cbSuccess);
    }

    // 分享
    public void ShareApp(int type, string imagePath)
    {
        // content_type is always 2 here. No callbacks are passed, so the reply only removes the
        // entry.
        JSONObject data = new JSONObject();
        data.AddField("icon", imagePath);
        data.AddField("type", type);
        data.AddField("content_type", 2);

        CallAndroidNativeAsyncFunc("shareApp", data);
    }

    // 复制文字
    public void CopyText(string text)
    {
        // Fire-and-forget: the reply only clears the registered entry.
        JSONObject data = new JSONObject();
        data.AddField("text", text);

        CallAndroidNativeAsyncFunc("copyText", data);
    }

    // 保存图片
    public void SaveImageToAlbum(string imagePath)
    {
        // Fire-and-forget, like CopyText.
        JSONObject data = new JSONObject();
        data.AddField("pic_path", imagePath);

        CallAndroidNativeAsyncFunc("saveImageToAlbum", data);
    }
    #endregion

    #region 原生任务
    // 执行任务跳转
    public void TaskJump(string action_type, string action, string pos)
	{
		// Unlike postMessage calls, the persistent handler key goes inside the data object itself,
		// and the message goes to the static taskJump method.
		Debug.Log("TaskJump, action_type: " + action_type + ", action: " + action + ", pos: " + pos);
        JSONObject data = new JSONObject();
		data.AddField("action_type", action_type);
		data.AddField("action", action);
		data.AddField("pos", pos);
        data.AddField("handler", _strNativeTaskSuccessHandlerKey);

		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("taskJump", data.ToString());
	}

	public void ShowMgxq()
	{
		Debug.Log("----------------------showMgxq");
		// Registers a listener that refreshes all UI when the refresh event is emitted, then opens
		// the native list.
		EventBus.GetInstance().AddListener(EventDef.H5_CALLBACK_REFRESHALLUI, delegate (object obj) {
			GameMain.GetInstance().RefreshAllUI(null, 0);
		});
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("showRewardTaskList");
	}

    public void ShowRewardTaskAd()
    {
        Debug.Log("----------------------ShowRewardTaskAd");
        // Same pattern as ShowMgxq, opening a different native list.
        EventBus.GetInstance().AddListener(EventDef.H5_CALLBACK_REFRESHALLUI, delegate (object obj) {
            GameMain.GetInstance().RefreshAllUI(null, 0);
        });
        AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        unityBridge.CallStatic("showCbdTaskList");
    }

    //调起现玩界面
    public void ShowXianWan()
	{
		Debug.Log("----------------------ShowXianWan");
		// Same listener pattern as ShowMgxq before opening this native screen.
		EventBus.GetInstance().AddListener(EventDef.H5_CALLBACK_REFRESHALLUI, delegate (object obj) {
			GameMain.GetInstance().RefreshAllUI(null, 0);
		});
        AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        unityBridge.CallStatic("showXianWan");
	}
	#endregion

	#region 原生独立API
	public void ShowToastMsg(string data)
	{
		// Passes the text straight through with no JSON wrapping and no reply handler.
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("showToastMsg", data);
	}

	public string GetUID()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		// Blocks until the Java static method returns, then hands back its string directly.
		return unityBridge.CallStatic<string>("getUID");
	}

	public JSONObject GetConfig()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		// Parses the returned string into a JSONObject; the Java side must return JSON text.
		return new JSONObject(unityBridge.CallStatic<string>("getConfig"));
	}

	public JSONObject GetUserInfo()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		return new JSONObject(unityBridge.CallStatic<string>("getUserInfo"));
	}

	public string GetUserToken()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		return unityBridge.CallStatic<string>("getUserToken");
	}

	public bool IsAdPermission()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		// Synchronous boolean query with no handler entry.
		return unityBridge.CallStatic<bool>("isAdPermission");
	}

	public bool IsActiveAppAdPermission()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		return unityBridge.CallStatic<bool>("isActiveAppAdPermission");
	}

	public void RequestActivePersmission(string pos)
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("requestActivePersmission", pos);
	}

	public bool IsLogin()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		return unityBridge.CallStatic<bool>("isLogin");
	}

	// 最大关卡
	public void SetMaxLevel(int level)
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		// The level is sent as its decimal string, for example 12 becomes "12".
		unityBridge.CallStatic("setMaxLevel", level.ToString());
	}

	// 退出app
	public void AppExit()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("appExit");
	}

	// 注销账号
	public void RemoveAccount(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null)
	{
		CallAndroidNativeAsyncFunc("removeAccount", null, cbSuccess, cbFail);
	}

	// 退出登录
	public void LogOut(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null)
	{
		CallAndroidNativeAsyncFunc("logOut", null, cbSuccess, cbFail);
	}


	public bool IsInstlAdReady()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		// The Java method name starts with a capital letter, unlike its neighbours; each name must
		// match the Java method exactly.
		return unityBridge.CallStatic<bool>("IsInstlAdReady");
	}

	public bool IsFlowAdReady()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		return unityBridge.CallStatic<bool>("isFlowAdReady");
	}

	public void ShowInsterAd(string pos = "")
	{
		Debug.Log("----------------ShowInsterAd--pos " + pos);
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("showInsterAd", pos);
	}

	// 显示信息流
	public void ShowFlowAd(string data = "")
	{
		// Returns without calling native code when GameMain reports isApprove.
		if(GameMain.GetInstance().isApprove)
        {
			return;
        }
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("showFlowAd", data);
	}

	// 隐藏信息流
	public void HideFlowAd(string data = "")
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("hideFlowAd", data);
	}

	public void ShowBannerAd(string data = "")
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("showBannerAd", data);
	}

	public void HideBannerAd(string data = "")
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("hideBannerAd", data);
	}

	public void ShowSplashAd(string data = "") {
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("showSplashAd", data);
	}

	public void HideSplash()
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("hideSplash");
	}

	public void ReportAppLog(string eventName, string data = null)
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		// data may be null and is passed through unchanged as the second argument.
		unityBridge.CallStatic("reportAppLog", eventName, data);
	}

	public string IsRedConfig(string data)
	{
		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		return unityBridge.CallStatic<string>("isRedConfig", data);
	}

	// 授权登录
	public void LoginWX()
	{
		// The reply payload is discarded; both outcomes are emitted as events with a null
		// argument.
		CallAndroidNativeAsyncFunc("loginWx", null, delegate (JSONObject res) {
			EventBus.GetInstance().Emit(EventDef.WX_LOGIN_SUCCESS, null);
        }, delegate (string err) {
			EventBus.GetInstance().Emit(EventDef.WX_LOGIN_FAIL, null);
		});
	}
    #endregion

    #region 监测
    // SendRequest
    public void PostRequest(string uri, JSONObject data, Action<JSONObject> cbSuccess = null, Action<string> cbFail = null) {
		// Every request goes through AndroidPostRequest, so the native side performs the network
		// call and replies by handler key.
		AndroidPostRequest(uri, data, cbSuccess, cbFail);
    }

	/// <summary>
	/// Coroutine for a direct HTTP POST whose outcome goes through OnMessageReceive, so callbacks
	/// use the same dispatch as native replies. A 200 response becomes "data" parsed from the body,
	/// any other status becomes error "[code]", and a transport failure becomes the error text. For
	/// example, a 404 calls cbFail("[404]").
	/// </summary>
	IEnumerator SendPost(string url, JSONObject data, Action<JSONObject> cbSuccess, Action<string> cbFail)
	{
		// A reparsed copy of data, or a new empty object when data is null.
		var realData = data == null ? new JSONObject() : new JSONObject(data.ToString());

		Debug.Log("SendPost, url: " + url + ", data: " + realData.ToString());

		UnityWebRequest unityWeb = new UnityWebRequest(url, "POST");

		unityWeb.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(realData.ToString()));
		unityWeb.downloadHandler = new DownloadHandlerBuffer();

        unityWeb.SetRequestHeader("Content-Type", "application/json;charset=utf-8");

        yield return unityWeb.SendWebRequest();

		// Registered after the request finishes and dispatched just below, so the auto-removing
		// entry is cleared in the same step.
		string handler = AddMessageHandler(cbSuccess, cbFail);

		if (unityWeb.isDone)
        {
            if (unityWeb.error == null) 
			{
                if (unityWeb.responseCode == (long)HttpStatusCode.OK)
                {
					string result = unityWeb.downloadHandler.text;
					Debug.Log("SendPost success, URL: " + url + ", response: " + result);

					var jsonObject = new JSONObject();
					jsonObject.AddField("handler", handler);
					jsonObject.AddField("data", new JSONObject(result));
                    OnMessageReceive(jsonObject.ToString());
                }
                else
                {
					Debug.Log("SendPost fail, URL: " + url + ", responseCode: [" + unityWeb.responseCode.ToString() + "]");

					var jsonObject = new JSONObject();
                    jsonObject.AddField("handler", handler);
                    jsonObject.AddField("error", "[" + unityWeb.responseCode.ToString() + "]");
                    OnMessageReceive(jsonObject.ToString());
                }
            }
            else
            {
				Debug.Log("SendPost fail, URL: " + url + ", error: " + unityWeb.error);

				var jsonObject = new JSONObject();
				jsonObject.AddField("handler", handler);
				jsonObject.AddField("error", unityWeb.error);
                OnMessageReceive(jsonObject.ToString());
            }
        }
		// Releases the request's native resources after the response has been handled.
		unityWeb.Dispose();
	}

	void AndroidPostRequest(string uri, JSONObject data, Action<JSONObject> cbSuccess, Action<string> cbFail)
	{
        // Wraps the route in a "requestNet" action; the entry auto-removes after the native side's
        // single reply.
        string handler = AddMessageHandler(cbSuccess, cbFail);
        JSONObject j = new JSONObject();
		j.AddField("action_name", "requestNet");
        j.AddField("route_path", uri);
        j.AddField("handler", handler);
        if (data != null)
		{
            j.AddField("params_data", data);
        }

		AndroidJavaClass unityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
		unityBridge.CallStatic("postMessage", j.ToString());
	}

	public void LoadImageByURL(string url, Action<Sprite> onComplete)
	{
		// Runs on this MonoBehaviour, so the load stops if the object is destroyed or deactivated.
		// onComplete is called only on success; failures are only logged.
		StartCoroutine(LoadImage(url, onComplete));
	}

	IEnumerator LoadImage(string url, Action<Sprite> onComplete)
	{
		// Used for the elapsed-time log. Time.time is in seconds, so 0.1234 s logs as ceil(123.4)
		// = 124 ms.
		float startTime = Time.time;

		UnityWebRequest unityWeb = new UnityWebRequest(url, "GET");

		unityWeb.downloadHandler = new DownloadHandlerTexture();
        yield return unityWeb.SendWebRequest();

        if (unityWeb.isDone)
        {
            if (unityWeb.error == null) 
			{
                if (unityWeb.responseCode == (long)HttpStatusCode.OK)
                {
					Debug.Log("LoadImage success, URL: " + url + ", used time: " + Math.Ceiling((Time.time - startTime) * 1000) + "ms");
					var texture = ((DownloadHandlerTexture)unityWeb.downloadHandler).texture;
					// The sprite covers the whole downloaded texture with a centred pivot.
					var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					onComplete?.Invoke(sprite);
                }
                else
                {
					Debug.Log("LoadImage fail，URL: " + url + ", responseCode: [" + unityWeb.responseCode.ToString() + "]");
                }
            }
            else
            {
				Debug.Log("LoadImage fail，URL: " + url + ", error: " + unityWeb.error);
            }
        }
		unityWeb.Dispose();
	}
	#endregion
}
