/*
 * Drives one daily-task row. Init fills the title, progress bar, reward icon and count, the
 * optional counters and the action button from a task JSON object, and keeps that object and a
 * click handler. The button's sprite and listener depend on the task's status, and a click hands
 * the stored task back to the handler's ToRun or ToReceive. Malformed reward data, an unknown
 * reward type or an unknown status throws instead of rendering. OnDisable drops the stored task
 * and handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TaskItem : MonoBehaviour
{
    public Text textTitle;
    public Text textNum;
    public Text textSaveTimes;
    public Text textAddTimes;
    public Text textProgress;
    public Slider barProgress;
    public Image imgIcon;
    public Button btnReceive;
    public Sprite spBgBtnReceive;
    public Sprite spBgBtnToRun;
    public Sprite spBgBtnReceived;
    public Sprite spBgBtnWatchAd;
    public Sprite spIconSunlight;
    public Sprite spIconFruit;
    public Sprite spIconDrip;
    public Sprite spIconCoin;
    public Sprite spIconBarrel;

    private JSONObject _itemData;
    private IOnClickTaskItemBtn _clickHandler;
    private static readonly string SAVE_TIMES_FORMAT = "今日剩余次数：<size=34>{n}</size> 次";
    private static readonly string ADD_TIMES_FORMAT = "| 打卡天数+<size=42>{n}</size>";
    public void Init(JSONObject itemData, IOnClickTaskItemBtn clickHandler) {
        Debug.Log("---------------" + itemData);
        this._itemData = itemData;
        this._clickHandler = clickHandler;

        textTitle.text = itemData["name"].str;

        int count = (int)itemData["count"].i;
        int total = (int)itemData["config"]["count"].i;

        // Progress is count over the configured total, so 3 of 5 gives 0.6; a total of 0 or less
        // yields an empty bar instead of dividing by zero.
        this.barProgress.value = total > 0 ? (float)count / total : 0;
        this.textProgress.text = count + "/" + total;

        this.SetRewardInfo(itemData["reward"]);
        this.SetOtherInfo(itemData);

        // Each Show method adds a listener, so a reused row would also fire the previous task's
        // callback if the old listeners were not cleared first.
        btnReceive.onClick.RemoveAllListeners();
        int status = (int)itemData["status"].i; // status=0 未完成（显示跳转按钮）；1=已完成未领取；2=已领取
        switch (status) {
            case 0:
                this.ShowToRun();
                break;
            case 1:
                this.ShowReceive();
                break;
            case 2:
                this.ShowReceived();
                break;
            default:
                // Only statuses 0, 1 and 2 are handled; any other value aborts Init after the text
                // fields have already been filled.
                throw new Exception("Unsupported sign in status.");
        }
    }

    /// <summary>
    /// After clearing, any late click callback reaches no handler, because both click methods use a
    /// null-conditional call.
    /// </summary>
    private void OnDisable() {
        this._itemData = null;
        this._clickHandler = null;
    }

    /// <summary>
    /// The reward object must be non-null and have at least one key. For example,
    /// {"pay_sign":1,"water":20} shows the add-days label with 1, sets the drip icon and shows the
    /// count x20.
    /// </summary>
    private void SetRewardInfo(JSONObject rewardJson) {
        if (rewardJson == null || rewardJson.IsNull) {
            throw new Exception("reward info error.");
        }
        if (rewardJson.keys.Count <= 0) {
            throw new Exception("reward info error.");
        }

        if (rewardJson.HasField("pay_sign")) {
            textAddTimes.gameObject.SetActive(true);
            textAddTimes.text = ADD_TIMES_FORMAT.Replace("{n}", rewardJson["pay_sign"].i + "");
        }
        else {
            textAddTimes.gameObject.SetActive(false);
        }

        string rewardName = this.GetRewardName(rewardJson);
        this.imgIcon.sprite = this.GetRewardIcon(rewardName);
        this.imgIcon.SetNativeSize();
        textNum.text = "x" + rewardJson[rewardName].i;
    }
    private string GetRewardName(JSONObject rewardJson) {
        // pay_sign 字段不是奖励类型，需排除
        List<string> keys = rewardJson.keys.Where(s => !s.Equals("pay_sign")).ToList();
        if (keys.Count <= 0) {
            throw new Exception("reward info error.");
        }
        // The first key that is not pay_sign, in the object's key order, is taken as the reward
        // type; any further reward keys are ignored.
        return keys[0];
    }
    private Sprite GetRewardIcon(string rewardName) {
        switch (rewardName) {
            case "sun":
                return spIconSunlight;
            case "water":
                return spIconDrip;
            case "fruit":
                return spIconFruit;
            case "gold":
                return spIconCoin;
            case "bag":
                return spIconBarrel;
            default:
                throw new Exception("Unsupported reward type.");
        }
    }
    private void SetOtherInfo(JSONObject itemData) {
        // 如果配置中show_cycle_count=1则显示任务剩余完成次数
        if (itemData["show_cycle_count"].i == 1) {
            // The remaining-times label is shown only when show_cycle_count is exactly 1; every
            // other value hides it.
            textSaveTimes.text = SAVE_TIMES_FORMAT.Replace("{n}", "" + itemData["cycle_count"].i);
            textSaveTimes.gameObject.SetActive(true);
        }
        else {
            textSaveTimes.gameObject.SetActive(false);
        }
    }
    private void ShowToRun() {
        // Unfinished tasks whose action is watch_ad get the ad-button sprite; all other unfinished
        // tasks get the generic go sprite.
        if (this._itemData["config"]["action"].str == "watch_ad") {
            this.btnReceive.GetComponent<Image>().sprite = this.spBgBtnWatchAd;
        } else {
            this.btnReceive.GetComponent<Image>().sprite = this.spBgBtnToRun;
        }
        this.btnReceive.GetComponent<Image>().SetNativeSize();
        this.btnReceive.onClick.AddListener(this.OnClickedToRun);
        this.btnReceive.enabled = true;
    }
    private void ShowReceive() {
        this.btnReceive.GetComponent<Image>().sprite = this.spBgBtnReceive;
        this.btnReceive.GetComponent<Image>().SetNativeSize();
        this.btnReceive.onClick.AddListener(this.OnClickedReceive);
        this.btnReceive.enabled = true;
    }
    private void ShowReceived() {
        this.btnReceive.GetComponent<Image>().sprite = this.spBgBtnReceived;
        this.btnReceive.GetComponent<Image>().SetNativeSize();
        // Claimed tasks get no listener and a disabled button, so the row is display-only.
        this.btnReceive.enabled = false;
    }
    private void OnClickedToRun() {
        this._clickHandler?.ToRun(this._itemData);
    }
    private void OnClickedReceive() {
        this._clickHandler?.ToReceive(this._itemData);
    }
}
