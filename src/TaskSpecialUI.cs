/*
 * Popup for a special app task. Init stores the task and writes the remaining daily count and the
 * reward lines. OnEnable wires the close and go buttons and listens for native task completion.
 * OnDisable undoes all of that and drops the task, so Init has to run again each time the popup is
 * shown. The go button repeats the tips and permission checks before calling TaskJump, and a
 * matching completion event closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TaskSpecialUI : MonoBehaviour
{
    public Text textTimes;
    public Text textReward;
    public Text textStep;
    public Button btnClose;
    public Button btnToRun;

    private static readonly string TIMES_FORMAT = "今日剩余{day}次";
    private JSONObject _taskInfo;

    public void Init(JSONObject taskInfo) {
        this._taskInfo = taskInfo;
        textTimes.text = TIMES_FORMAT.Replace("{day}", "" + taskInfo["cycle_count"].i);

        JSONObject rewardJson = taskInfo["reward"];
        // 可能包含 pay_sign 打卡天数奖励
        string rewardInfo = "";
        if (rewardJson.HasField("pay_sign")) {
            // ToString writes the pay_sign value's JSON text, so a number 1 appears as 1, and a
            // newline separates it from the main reward line.
            rewardInfo = "连续打卡天数：+" + rewardJson["pay_sign"].ToString() + "\n";
        }

        string rewardKey = this.GetRewardKey(rewardJson);
        // For example, a reward of {"pay_sign":1,"gold":50} gives the check-in line followed by
        // the gold name and +50.
        rewardInfo += this.GetRewardName(rewardKey) + "：+" + rewardJson[rewardKey].ToInt();
        this.textReward.text = rewardInfo;
    }

    private void OnEnable() {
        // Handlers are added on every enable and removed on every disable, so repeated show and
        // hide cycles don't stack duplicate handlers.
        this.btnClose.onClick.AddListener(() => {
            GameCtrl.GetInstance().CloseTaskSpecialUI();
        });
        this.btnToRun.onClick.AddListener(() => {
            if (this._taskInfo == null || !this._taskInfo) {
                return;
            }

            //任务在add功能添加失败时，任务数据中会添加tips字段显示错误信息
            if (_taskInfo["tips"].str != "") {
                GameCtrl.GetInstance().OpenToastUI(_taskInfo["tips"].str);
                return;
            }

            if(!MySentManager.GetInstance().IsActiveAppAdPermission()) {
                MySentManager.GetInstance().RequestActivePermission(_taskInfo["pos"].str);
                return;
            }
                
            string actionType = this._taskInfo["config"]["action_type"].str;
            string action = this._taskInfo["config"]["action"].str;
            string pos = this._taskInfo["pos"].str;
            MySentManager.GetInstance().TaskJump(actionType, action, pos);
        });

        EventBus.GetInstance().AddListener(EventDef.NATIVE_TASK_SUCCESS, this.OnNativeTaskSuccess);
    }

    private void OnDisable() {
        this.btnClose.onClick.RemoveAllListeners();
        this.btnToRun.onClick.RemoveAllListeners();
        EventBus.GetInstance().RemoveListener(EventDef.NATIVE_TASK_SUCCESS, this.OnNativeTaskSuccess);
        this._taskInfo = null;           
    }

    /// <summary>
    /// Same rule as the task row: a null or empty reward throws, and the first key other than
    /// pay_sign is the reward type.
    /// </summary>
    private string GetRewardKey(JSONObject rewardJson) {
        if (rewardJson == null || rewardJson.IsNull) {
            throw new Exception("reward info error.");
        }
        if (rewardJson.keys.Count <= 0) {
            throw new Exception("reward info error.");
        }

        // pay_sign 字段不是奖励类型，需排除
        List<string> keys = rewardJson.keys.Where(s => !s.Equals("pay_sign")).ToList();
        if (keys.Count <= 0) {
            throw new Exception("reward info error.");
        }
        return keys[0];
    }

    private string GetRewardName(string rewardKey) {
        switch (rewardKey) {
            case "sun":
                return "阳光";
            case "water":
                return "水滴";
            case "fruit":
                return "苹果";
            case "gold":
                return "金币";
            case "bag":
                return "木筐";
            default:
                // An unknown key throws, which aborts Init before the reward text is assigned.
                throw new Exception("Unsupported reward type.");
        }
    }

    private void OnNativeTaskSuccess(object param) {
        JSONObject json = (JSONObject) param;
        if (json == null || json.IsNull) {
            return;
        }

        string taskType = json["task_type"].str;
        string pos = json["pos"].str;

        // The popup closes only for a completion of type special whose pos equals this popup's
        // task pos; completions for other tasks are ignored.
        if (taskType == "special" && pos == this._taskInfo["pos"].str) {
            GameCtrl.GetInstance().CloseTaskSpecialUI();
        }
    }
}
