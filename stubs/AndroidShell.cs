// Stands in for the Android host app (Java class com.meltadex.game.pgdd.UnityBridge) that wraps the game
// on a phone: ads, WeChat sign-in, config, permissions and every request to the game server. The game
// reaches it through UnityEngine.AndroidJavaClass.CallStatic; asynchronous answers go back a frame later
// the way UnitySendMessage does, to the object "MySentManager", method OnMessageReceive.
// Settings (environment variables, read at each call): STUB_APPROVE=1 approve (review) mode,
// STUB_SIGNED_IN=1 signed in at start, STUB_AD_SKIP=1 ad videos are skipped, STUB_LOGIN_FAIL=1 WeChat
// sign-in fails, STUB_NO_AD_PERMISSION=1 the phone's ad permission is off (the active-app one until requested).
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Server;
using Debug = UnityEngine.Debug;

namespace com.meltadex.game.pgdd
{
    public static class UnityBridge
    {
        public const string Nickname = "WxPlayer";
        public const string SignedInUid = "10001";

        /// <summary>What the player program does when the game asks to quit; a caller may replace it.</summary>
        public static Action onAppExit = () => Environment.Exit(0);

        static bool _started;
        static bool _signedIn;
        static bool _activeAppAdPermission;
        static string _avatarUrl;

        /// <summary>Back to the start state: signed in as STUB_SIGNED_IN says, active-app permission unless STUB_NO_AD_PERMISSION.</summary>
        public static void Reset()
        {
            _started = false;
        }

        static bool Setting(string name) => Environment.GetEnvironmentVariable(name) == "1";

        static void EnsureStarted()
        {
            if (_started) return;
            _started = true;
            _signedIn = Setting("STUB_SIGNED_IN");
            _activeAppAdPermission = !Setting("STUB_NO_AD_PERMISSION");
        }

        static bool SignedIn { get { EnsureStarted(); return _signedIn; } }

        static void Log(string what) => Debug.Log("[shell] " + what);

        // ---- replies ----

        static void Send(JObject reply)
        {
            UnityEngine.EngineLoop.QueueMessage("MySentManager", "OnMessageReceive", reply.ToString(Formatting.None));
        }

        static void ReplyData(JToken handler, JToken data)
        {
            if (handler == null) { Log("no handler to reply to"); return; }
            Send(new JObject { ["handler"] = handler, ["data"] = data });
        }

        static void ReplyError(JToken handler, string error)
        {
            if (handler == null) { Log("no handler to reply to: " + error); return; }
            Send(new JObject { ["handler"] = handler, ["error"] = error });
        }

        static JObject Ok() => new JObject { ["ok"] = true };

        // ---- asynchronous calls ----

        public static void postMessage(string json)
        {
            JObject msg = JObject.Parse(json);
            string action = (string)msg["action_name"];
            JToken handler = msg["handler"];
            JToken param = msg["params_data"];
            switch (action)
            {
                case "requestNet":
                    RequestNet(handler, (string)msg["route_path"], param);
                    break;
                case "showReward":
                case "showFullVideoAd":
                    bool complete = !Setting("STUB_AD_SKIP");
                    Log(action + ": video " + (complete ? "watched to the end" : "skipped"));
                    ReplyData(handler, new JObject { ["is_complete"] = complete });
                    break;
                case "loginWx":
                    EnsureStarted();
                    if (Setting("STUB_LOGIN_FAIL"))
                    {
                        Log("loginWx: WeChat sign-in failed");
                        ReplyError(handler, "wechat login failed");
                        break;
                    }
                    _signedIn = true;
                    Log("loginWx: signed in as " + Nickname);
                    ReplyData(handler, UserInfo());
                    break;
                case "logOut":
                    EnsureStarted();
                    _signedIn = false;
                    Log("logOut: signed out");
                    ReplyData(handler, Ok());
                    break;
                case "removeAccount":
                    EnsureStarted();
                    if (!_signedIn)
                    {
                        Log("removeAccount: refused, not signed in");
                        ReplyError(handler, "not signed in");
                        break;
                    }
                    _signedIn = false;
                    Log("removeAccount: account removed, signed out");
                    ReplyData(handler, Ok());
                    break;
                case "requestInstallPersmission":
                    // Reported through the shared native-task handler, so the data carries the
                    // task_type and pos that NATIVE_TASK_SUCCESS listeners read.
                    Log("requestInstallPersmission: granted");
                    ReplyData(handler, new JObject
                    {
                        ["task_type"] = action,
                        ["pos"] = param?["pos"] ?? ""
                    });
                    break;
                default:
                    Log("postMessage: unknown action " + action);
                    ReplyError(handler, "unknown action: " + action);
                    break;
            }
        }

        static void RequestNet(JToken handler, string route, JToken param)
        {
            Log("requestNet " + route);
            string reply;
            try
            {
                reply = GameServer.Request(route, param == null ? "{}" : param.ToString(Formatting.None));
            }
            catch (Exception e)
            {
                Log("requestNet " + route + " failed: " + e.Message);
                ReplyError(handler, e.Message);
                return;
            }
            if (string.IsNullOrEmpty(reply))
            {
                ReplyError(handler, "no reply from server");
                return;
            }
            ReplyData(handler, JToken.Parse(reply));
        }

        /// <summary>
        /// A task done in the host app (browse a page, try an app, ...). The stand-in finishes it at once:
        /// the server counts it (condition/update with type = action_type and the task's pos) and the
        /// shared handler gets {task_type: action, pos}.
        /// </summary>
        public static void taskJump(string json)
        {
            JObject msg = JObject.Parse(json);
            string actionType = (string)msg["action_type"];
            string action = (string)msg["action"];
            JToken pos = msg["pos"] ?? "";
            Log("taskJump " + actionType + "/" + action + " pos " + pos + ": done");
            try
            {
                var count = new JObject { ["type"] = actionType, ["pos"] = pos };
                GameServer.Request("condition/update", count.ToString(Formatting.None));
            }
            catch (Exception e)
            {
                Log("taskJump: condition/update failed: " + e.Message);
            }
            ReplyData(msg["handler"], new JObject { ["task_type"] = action, ["pos"] = pos });
        }

        // ---- synchronous calls ----

        public static string getConfig()
        {
            bool approve = Setting("STUB_APPROVE");
            Log("getConfig: is_approve " + (approve ? 1 : 0));
            return new JObject { ["is_approve"] = approve ? 1 : 0 }.ToString(Formatting.None);
        }

        static JObject UserInfo()
        {
            if (!SignedIn) return new JObject { ["uid"] = "", ["nickname"] = "", ["avatar"] = "" };
            return new JObject { ["uid"] = SignedInUid, ["nickname"] = Nickname, ["avatar"] = AvatarUrl() };
        }

        public static string getUserInfo()
        {
            Log("getUserInfo: " + (SignedIn ? Nickname : "guest"));
            return UserInfo().ToString(Formatting.None);
        }

        public static bool isLogin()
        {
            Log("isLogin: " + (SignedIn ? "yes" : "no"));
            return SignedIn;
        }

        public static string getUID()
        {
            Log("getUID");
            return SignedIn ? SignedInUid : "guest";
        }

        public static string getUserToken()
        {
            Log("getUserToken");
            return SignedIn ? "token-" + SignedInUid : "";
        }

        public static bool isAdPermission()
        {
            bool on = !Setting("STUB_NO_AD_PERMISSION");
            Log("isAdPermission: " + (on ? "yes" : "no"));
            return on;
        }

        public static bool isActiveAppAdPermission()
        {
            EnsureStarted();
            Log("isActiveAppAdPermission: " + (_activeAppAdPermission ? "yes" : "no"));
            return _activeAppAdPermission;
        }

        /// <summary>The user grants it in the system dialog; no reply (the task is tapped again).</summary>
        public static void requestActivePersmission(string pos)
        {
            EnsureStarted();
            _activeAppAdPermission = true;
            Log("requestActivePersmission pos " + pos + ": granted");
        }

        /// <summary>"1" when the named feature is on; everything is off in approve mode.</summary>
        public static string isRedConfig(string data)
        {
            string on = Setting("STUB_APPROVE") ? "0" : "1";
            Log("isRedConfig " + data + ": " + on);
            return on;
        }

        public static void setMaxLevel(string level) => Log("setMaxLevel " + level);
        public static void showToastMsg(string msg) => Log("toast: " + msg);
        public static void showInsterAd(string data) => Log("showInsterAd " + data);
        public static void showFlowAd(string data) => Log("showFlowAd " + data);
        public static void hideFlowAd(string data) => Log("hideFlowAd " + data);
        public static void showBannerAd(string data) => Log("showBannerAd " + data);
        public static void hideBannerAd(string data) => Log("hideBannerAd " + data);
        public static void showSplashAd(string data) => Log("showSplashAd " + data);
        public static void hideSplash() => Log("hideSplash");
        public static void reportAppLog(string eventName, string data) => Log("reportAppLog " + eventName + " " + data);

        public static void appExit()
        {
            Log("appExit");
            onAppExit?.Invoke();
        }

        // ---- avatar: a 16x16 grey PNG written once to the temp folder, handed out as a file:// URL ----

        const string AvatarPng =
            "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAIAAACQkWg2AAAAFElEQVR42mO4SyJgGNUwqmH4agAAdomXHx+VErsAAAAASUVORK5CYII=";

        static string AvatarUrl()
        {
            if (_avatarUrl != null) return _avatarUrl;
            string path = Path.Combine(Path.GetTempPath(), "stub_shell_avatar.png");
            if (!File.Exists(path)) File.WriteAllBytes(path, Convert.FromBase64String(AvatarPng));
            _avatarUrl = new Uri(path).AbsoluteUri;
            return _avatarUrl;
        }
    }
}
