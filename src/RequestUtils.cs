/*
 * Sends game-server requests through MySentManager.PostRequest and unwraps the {code, data, msg}
 * response envelope. Callers get data when code is 0, and otherwise a numeric code with a message.
 */
using System;

/**
 * 向服务器发送请求
 */
public class RequestUtils
{
    private RequestUtils() {}  

    public static void Request(string url, JSONObject d, Action<JSONObject> cbSuccess = null, Action<int, string> cbFail = null) {
        MySentManager.GetInstance().PostRequest(url, d, cbSuccess: (JSONObject res) => {
            // A null or JSON-null response is reported as code -1. For example,
            // {"code":3,"msg":"expired"} calls cbFail(3, "expired"), and a transport error string
            // also arrives as code -1.
            if(res == null || res.IsNull)
            {
                cbFail?.Invoke(-1, "服务器错误");
            }
            else
            {
                // 请求成功，response格式为 - {code, data, msg}
                if (res["code"].i == 0)
                    cbSuccess?.Invoke(res["data"]);
                else
                    cbFail?.Invoke((int)res["code"].i, res["msg"].str);
            }
        }, cbFail: (string err) => {
            cbFail?.Invoke(-1, err);
        });
    }

    /**
     * 更新任务条件计数
     * @param type - reward、ad、main 奖励视频广告、看完广告、领取转盘
     */
    public static void UpdateTaskCondition(string type, string pos) {
        JSONObject data = new JSONObject();
        data.AddField("type", type);
        data.AddField("pos", pos);
        // Fire-and-forget: no callbacks are passed, so the result and any failure are ignored.
        RequestUtils.Request("condition/update", data);
    }

    public static void GetRewardType(string pos, Action<JSONObject> cbSuccess)
    {
        JSONObject d = new JSONObject();
        d.AddField("pos", pos);
        // A failure shows a toast with the server message, and the caller's cbSuccess gets only
        // the data part.
        RequestUtils.Request("reward/ad", d, cbSuccess, cbFail: (int errorCode, string err) => {
            GameCtrl.GetInstance().OpenToastUI("请求奖励配置失败: " + err, "");
        });
    }
}
