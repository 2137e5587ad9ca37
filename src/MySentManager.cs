/*
 * Connects the game to its Android host: outgoing calls are built as JSON strings and handed to a
 * static Java bridge class, and replies come back as JSON strings through OnMessageReceive. An
 * asynchronous call first registers a Handler under a generated key and sends that key as
 * "handler". The host echoes the key, so OnMessageReceive can find the callbacks, pick success or
 * failure, and drop one-shot handlers. Init must run before GetInstance returns non-null, and
 * before RequestInstallPermission or TaskJump, which reuse the persistent key Init registers.
 * Game-server requests also go through the host, via PostRequest.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;

/**
 * 游戏的接收器， 处理手机比发过来的事件
 */
public class MySentManager : MonoBehaviour {

    /// <summary>
    /// Assigned only in Init, not in Start, so GetInstance stays null until some caller runs Init.
    /// </summary>
    static MySentManager _instance = null;
    /// <summary>
    /// Static, so pending callbacks outlive any one instance. Keys from Constant.GetEventKey must
    /// be unique, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    static readonly Dictionary<string, Handler> _eventDictionary = new();
    /// <summary>
    /// Key of the persistent handler registered in Init; it is null before Init, and messages built
    /// from it would then carry no usable key.
    /// </summary>
    string _strNativeTaskSuccessHandlerKey;

    public static MySentManager GetInstance() {
        return _instance;
    }

    /// <summary>
    /// The handler registered here has autoRemove false, so it serves every reply carrying this
    /// key. Success replies become NATIVE_TASK_SUCCESS events with the reply data, and errors are
    /// only logged. Calling Init again registers a second handler and overwrites the stored key.
    /// </summary>
    public void Init() {
        _instance = this;
        // 完成原生任务的回调处理
        _strNativeTaskSuccessHandlerKey = AddMessageHandler(cbSuccess: (JSONObject res) => {
            EventBus.GetInstance().Emit(EventDef.NATIVE_TASK_SUCCESS, res);
        }, cbFail: (string err) => {
            Debug.Log("执行原生任务时发生错误:" + err);
        }, autoRemove: false);
    }

    /// <summary>
    /// DontDestroyOnLoad keeps this object across scene loads, together with the callbacks it
    /// dispatches.
    /// </summary>
    void Start() {
        name = "MySentManager";
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Expects ags[0] to be a JSON string with a "handler" key. For example,
    /// {"handler":"k","data":{...}} calls k's success callback with the data object, while
    /// {"handler":"k","error":"timeout"} calls its failure callback with "timeout". An unknown key
    /// throws. Because one-shot handlers are removed after their first reply, a second reply with
    /// the same key also throws.
    /// </summary>
    public void OnMessageReceive(params object[] ags) {
        Debug.Log("------------------OnMessageReceive: " + (string)ags[0]);
        JSONObject json = new((string)ags[0]);
        string handler = json["handler"].str;
        if (_eventDictionary.TryGetValue(handler, out Handler hd)) {
            // 没有error字段时，认为是正常的返回；有error字段时，认为是错误的返回
            if (!json.HasField("error")) {
                hd.Invoke(json["data"]);
            } else {
                hd.ErrorInvoke(json["error"].str);
            }
            // Removal comes after the callback, so if a callback throws, its handler stays
            // registered.
            if (hd.autoRemove)
                _eventDictionary.Remove(handler);
        } else {
            throw new Exception("msg has no corresponding handler.");
        }
    }

    /**
     * 添加回调函数
     * @param cbSuccess 成功回调函数
     * @param cbFail 失败回调函数
     * @param autoRemove 使用后是否自动销毁
     */
    public string AddMessageHandler(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null, bool autoRemove = true) {
        // The returned key is the only link between a request and its reply, so callers must send
        // it to the host unchanged.
        string handler = Constant.GetEventKey();
        Handler hd = new Handler(cbSuccess, cbFail, autoRemove);
        _eventDictionary.Add(handler, hd);
        return handler;
    }

    /**
     * 调用原生异步接口
     * @param actionName 原生接口名称
     * @param cbSuccess 成功回调函数
     * @param cbFail 失败回调函数
     * @param data 传递给原生的数据
     */
    public void CallAndroidNativeAsyncFunc(string actionName, Action<JSONObject> cbSuccess = null, Action<string> cbFail = null, JSONObject data = null) {
        // Registers a one-shot handler, then sends {action_name, handler, params_data?} through
        // the bridge's postMessage. The reply reaches the callbacks through OnMessageReceive. A
        // new AndroidJavaClass is created on each call, as in every bridge method here.
        string handler = AddMessageHandler(cbSuccess, cbFail);
        JSONObject d = new JSONObject();
        d.AddField("action_name", actionName);
        d.AddField("handler", handler);
        if (data != null)
            d.AddField("params_data", data);
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("postMessage", d.ToString());
    }

    /**
     * 调用原生视频广告接口
     * @param data - pos 所处的位置
     * @param cbComplete 当用户看完广告时的回调函数
     * @param cbFail 当用户未看完广告或调用失败时的回调函数
     */
    public void ADVideo(JSONObject data, Action cbComplete = null, Action<string> cbFail = null) {
        // A native success only means the host replied, and completion is decided by is_complete.
        // When the ad was watched, a fire-and-forget "condition/update" request with type "ad" and
        // pos (default "pos_unknown") is sent before cbComplete. A native failure goes straight to
        // cbFail. The same data object supplies pos and is also sent as params_data.
        CallAndroidNativeAsyncFunc("showReward", cbSuccess: (JSONObject res) => {
            if (res["is_complete"].b) {
                // 【成功】看完视频
                Debug.Log("视频广告已看完");
                JSONObject d = new JSONObject();
                d.AddField("type", "ad");
                d.AddField("pos", data.HasField("pos") ? data["pos"].str : "pos_unknown");    // pos 位置标识
                PostRequest("condition/update", d);
                cbComplete?.Invoke();
            }
            else {
                // 【失败】视频没有看完
                Debug.Log("视频广告未看完");
                cbFail?.Invoke("视频未看完");
            }
        }, cbFail, data);
    }

    /// <summary>
    /// Follows the same success/failure split as ADVideo, but sends no condition update when the ad
    /// is watched.
    /// </summary>
    public void ShowFullVideoAd(JSONObject data, Action cbComplete = null, Action<string> cbFail = null) {
        CallAndroidNativeAsyncFunc("showFullVideoAd", cbSuccess: (JSONObject res) => {
            if (res["is_complete"].b) {
                // 【成功】看完视频
                Debug.Log("全屏视频广告已看完(不是激励视频)");
                cbComplete?.Invoke();
            }
            else {
                // 【失败】视频没有看完
                Debug.Log("全屏视频广告未看完");
                cbFail?.Invoke("全屏视频广告未看完");
            }
        }, cbFail, data);
    }

    /** 请求安装权限 */
    public void RequestInstallPermission(string pos) {
        // Builds the message by hand instead of using CallAndroidNativeAsyncFunc, so that the
        // reply is routed to Init's persistent handler and raises NATIVE_TASK_SUCCESS.
        JSONObject param = new JSONObject();
        param.AddField("pos", pos);
        JSONObject d = new JSONObject();
        d.AddField("action_name", "requestInstallPersmission");
        d.AddField("handler", _strNativeTaskSuccessHandlerKey);
        d.AddField("params_data", param);
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("postMessage", d.ToString());
    }

    public void TaskJump(string action_type, string action, string pos)
    {
        // Uses the bridge's taskJump entry point, with the fields flat in one object rather than
        // nested under params_data. The handler is Init's persistent key.
        Debug.Log("TaskJump, action_type: " + action_type + ", action: " + action + ", pos: " + pos);
        JSONObject data = new JSONObject();
        data.AddField("action_type", action_type);
        data.AddField("action", action);
        data.AddField("pos", pos);
        data.AddField("handler", _strNativeTaskSuccessHandlerKey);
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("taskJump", data.ToString());
    }

    public void ShowToastMsg(string data) {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("showToastMsg", data);
    }
    
    /// <summary>
    /// Synchronous bridge call: the value comes straight back from the Java method, with no handler
    /// or reply message.
    /// </summary>
    public string GetUID() {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        return UnityBridge.CallStatic<string>("getUID");
    }

    public JSONObject GetConfig() {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        // Parses the string returned by the host into a JSONObject; GetUserInfo does the same.
        return new JSONObject(UnityBridge.CallStatic<string>("getConfig"));
    }
    
    public JSONObject GetUserInfo() {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        return new JSONObject(UnityBridge.CallStatic<string>("getUserInfo"));
    }

    public string GetUserToken() {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        return UnityBridge.CallStatic<string>("getUserToken");
    }

    public bool IsAdPermission() {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        // Boolean query answered synchronously by the host; IsActiveAppAdPermission and IsLogin
        // work the same way.
        return UnityBridge.CallStatic<bool>("isAdPermission");
    }

    public bool IsActiveAppAdPermission() {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        return UnityBridge.CallStatic<bool>("isActiveAppAdPermission");
    }

    public void RequestActivePermission(string pos) {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("requestActivePersmission", pos);
    }

    public bool IsLogin() {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        return UnityBridge.CallStatic<bool>("isLogin");
    }

    /**
     * 设置最大闯关数 上传服务器使用
     */
    public void SetMaxLevel(int level) {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        // The level is sent as a decimal string, so 12 goes to the host as "12".
        UnityBridge.CallStatic("setMaxLevel", level.ToString());
    }

    /**
     * 退出游戏
     */
    public void AppExit() {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("appExit");
    }

    /**
     * 销毁账号
    */
    public void RemoveAccount(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null) {
        CallAndroidNativeAsyncFunc("removeAccount", cbSuccess, cbFail);
    }


    /** 注销账户 */
    public void LogOut(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null)
    {
        CallAndroidNativeAsyncFunc("logOut", cbSuccess, cbFail);
    }
    

    /**
     * 观看插屏广告
     * @param data 可选参数
     */
    public void ShowInsterAd(string data = "") {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("showInsterAd", data);
    }

    /**
     * 调用原生信息流广告接口  信息流广告
     * @param data 可选参数
     */
    public void ShowFlowAd(string data = "") {
        // The flow ad is skipped while GameMain reports isApprove. HideFlowAd has no such check,
        // so a hide request is still sent.
        if (GameMain.GetInstance().isApprove)
        {
            //已经认证了不再展示广告
            return;
        }
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("showFlowAd", data);
    }

    /**
     * 调用原生信息流广告接口 关闭
     * @param data 可选参数
     */
    public void HideFlowAd(string data = "") {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("hideFlowAd", data);
    }

    /**
     * 调用原生横幅广告接口 banner广告
     */
    public void ShowBannerAd(string data = "") {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("showBannerAd", data);
    }

    /**
     * 调用原生横幅广告接口 banner广告 关闭
     */
    public void HideBannerAd(string data = "") {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("hideBannerAd", data);
    }

    /**
     * 观看开屏广告
     * @param data 可选参数
     */
    public void ShowSplashAd(string data = "") {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("showSplashAd", data);
    }

    public void HideSplash() {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("hideSplash");
    }

    /**
     * 上报埋点数据
     */
    public void ReportAppLog(string eventName, string data = null) {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        // data defaults to null and is passed to the Java method as is.
        UnityBridge.CallStatic("reportAppLog", eventName, data);
    }

    /**
     * 是否开启配置
     * @param data 配置字段
     * 返回0/1标识关闭/打开
     */
    public string IsRedConfig(string data) {
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        return UnityBridge.CallStatic<string>("isRedConfig", data);
    }

    /**
     * 微信登录
     */
    public void LoginWX() {
        // The reply data is discarded; both outcomes only emit a login event with a null payload.
        CallAndroidNativeAsyncFunc("loginWx", cbSuccess: (JSONObject res) => {
            // 登陆成功通知
            EventBus.GetInstance().Emit(EventDef.WX_LOGIN_SUCCESS, null);
        }, cbFail: (string err) => {
            // 登陆失败通知
            EventBus.GetInstance().Emit(EventDef.WX_LOGIN_FAIL, null);
        });
    }

    /**
     * 请求游戏服务器
     * @param url - 路由路径
     * @param data - 请求数据
     * @param cbSuccess - 成功回调（正常的返回）
     * @param cbFail - 失败回调（网络请求失败、服务器返回错误）
     */
    public void PostRequest(string url, JSONObject data, Action<JSONObject> cbSuccess = null, Action<string> cbFail = null)
    {
        // Requests are logged, then sent through the host rather than from Unity.
        Debug.Log("PostRequest, url: " + url + ", data: " + (data == null ? "null" : data.ToString()));
        AndroidPostRequest(url, data, cbSuccess, cbFail);   // 【从Android中发起的网络请求】
    }

    // 已弃用
    private IEnumerator SendPost(string url, JSONObject data, Action<JSONObject> cbSuccess, Action<string> cbFail)
    {
        JSONObject requestData = (data == null ? new JSONObject() : new JSONObject(data.ToString()));
        Debug.Log("SendPost, url: " + url + ", data: " + requestData.ToString());
        UnityWebRequest unityWeb = new UnityWebRequest(url, "POST")
        {
            uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(requestData.ToString())),
            downloadHandler = new DownloadHandlerBuffer()
        };
        unityWeb.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
        yield return unityWeb.SendWebRequest();
        string handler = AddMessageHandler(cbSuccess, cbFail, true);
        if (unityWeb.isDone)
        {
            if (unityWeb.error == null)
            {
                if (unityWeb.responseCode == 200)
                {
                    string result = unityWeb.downloadHandler.text;
                    Debug.Log("SendPost success, URL: " + url + ", response: " + result);
                    JSONObject d = new JSONObject();
                    d.AddField("handler", handler);
                    d.AddField("data", new JSONObject(result));
                    OnMessageReceive(d.ToString());
                }
                else
                {
                    Debug.Log("SendPost fail, URL: " + url + ", responseCode: [" + unityWeb.responseCode + "]");
                    JSONObject dd = new JSONObject();
                    dd.AddField("handler", handler);
                    dd.AddField("error", "[" + unityWeb.responseCode + "]");
                    OnMessageReceive(dd.ToString());
                }
            }
            else
            {
                Debug.Log("SendPost fail, URL: " + url + ", error: " + unityWeb.error);
                JSONObject d = new JSONObject();
                d.AddField("handler", handler);
                d.AddField("error", unityWeb.error);
                OnMessageReceive(d.ToString());
            }
        }
    }

    private void AndroidPostRequest(string url, JSONObject data, Action<JSONObject> cbSuccess, Action<string> cbFail)
    {
        // One-shot handler: the host's reply under this key fires exactly one of the callbacks and
        // is then removed. The host decides whether a reply carries "data" or "error".
        string handler = AddMessageHandler(cbSuccess, cbFail, true);
        JSONObject d = new JSONObject();
        // The message reuses postMessage with the action "requestNet", and the server route goes
        // in route_path.
        d.AddField("action_name", "requestNet");
        d.AddField("route_path", url);
        d.AddField("handler", handler);
        if (data != null)
            d.AddField("params_data", data);
        AndroidJavaClass UnityBridge = new AndroidJavaClass("com.meltadex.game.pgdd.UnityBridge");
        UnityBridge.CallStatic("postMessage", d.ToString());
    }

    /**
     * 获取图片
     */
    public void LoadImageByURL(string url, Action<Sprite> onComplete)
    {
        // Runs as a coroutine on this component, so it continues only while this object is active.
        this.StartCoroutine(LoadImage(url, onComplete));
    }

    private IEnumerator LoadImage(string url, Action<Sprite> onComplete)
    {
        // Time.time advances per frame, so the logged duration is frame-granular; 0.2503 s is
        // logged as 251 ms after Math.Ceiling.
        float startTime = Time.time;
        UnityWebRequest unityWeb = new UnityWebRequest(url, "GET")
        {
            downloadHandler = new DownloadHandlerTexture()
        };
        yield return unityWeb.SendWebRequest();
        if (unityWeb.isDone)
        {
            if (unityWeb.error == null)
            {
                // onComplete fires only on HTTP 200 with no error; every other outcome is only
                // logged, and the caller is never notified.
                if (unityWeb.responseCode == 200)
                {
                    Debug.Log("LoadImage success, URL: " + url + ", used time: " + Math.Ceiling((Time.time - startTime) * 1000) + "ms");
                    Texture2D texture = ((DownloadHandlerTexture)unityWeb.downloadHandler).texture;
                    // Uses the whole texture with a centred pivot.
                    Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    onComplete?.Invoke(sprite);
                }
                else
                {
                    Debug.Log("LoadImage fail，URL: " + url + ", responseCode: [" + unityWeb.responseCode + "]");
                }
            }
            else
            {
                Debug.Log("LoadImage fail，URL: " + url + ", error: " + unityWeb.error);
            }
        }
        // Reached after every outcome of the request, so the request is always disposed once the
        // coroutine finishes.
        unityWeb.Dispose();
    }

    // 回调
    private class Handler {
        /// <summary>
        /// Public so OnMessageReceive can decide whether to drop the handler after dispatching a
        /// reply.
        /// </summary>
        public readonly bool autoRemove;
        readonly Action<JSONObject> _cbSuccess;
        readonly Action<string> _cbFail;
        public Handler(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null, bool autoRemove = true) {
            this._cbSuccess = cbSuccess;
            this._cbFail = cbFail;
            this.autoRemove = autoRemove;
        }
        public void Invoke(JSONObject data = null) {
            // A missing callback makes this a no-op; ErrorInvoke behaves the same for a missing
            // failure callback.
            _cbSuccess?.Invoke(data);
        }
        public void ErrorInvoke(string error) {
            _cbFail?.Invoke(error);
        }
    }
}
