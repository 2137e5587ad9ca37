/*
 * Fills a fixed set of pre-built sign-in rows from a JSON array and sets up a single sign-in
 * button. Init walks the child rows of objSignInList and hides each row that has no matching data
 * entry. Every other row gets a reward type and count from the first reward key that is not
 * "pay_sign", and a status mapped from the entry's integer. The button is then either shown in its
 * disabled signed-in look, or bound to the first entry whose status is 1. Clicking it asks
 * RequestUtils for that entry's reward config and opens the receive UI with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PadSignIn : MonoBehaviour
{
    public Button btnSignIn;

    public GameObject objSignInList;

    public Sprite spBgSignIn;
    public Sprite spBgSignedIn;

    public void Init(JSONObject signInData, bool signedIn)
    {
        // 签到项 UI 设置
        for (int i = 0; i < this.objSignInList.transform.childCount; i++)
        {
            Transform item = this.objSignInList.transform.GetChild(i);
            // Rows are built in advance, so the data only fills them: with 3 entries and 7 rows,
            // rows 3 to 6 are hidden, and entries beyond the row count are never shown.
            if (i >= signInData.Count)
            {
                item.gameObject.SetActive(false);
                continue;
            }

            JSONObject jo = signInData[i];
            string rewardName = this.GetRewardName(jo["reward"]);
            SignInItem.RewardType type = this.GetRewardType(rewardName);
            // The count is the reward's integer value cast to int, so {"water": 5} becomes type
            // Drip with count 5.
            int num = (int)jo["reward"][rewardName].i;

            // An unknown reward name or a status outside 0 to 2 throws here, which stops Init
            // partway: later rows and the button keep whatever they showed before.
            item.GetComponent<SignInItem>().Init(jo["name"].str, type, num, this.GetStatus((int)jo["status"].i));
        }

        if (signedIn)
        {
            // 签到按钮
            this.ShowSignedInBtn();
        }
        else
        {
            // 等待签到的那一项的信息
            JSONObject waitingSignInInfo = this.FindWaitingSignInInfo(signInData);
            // FindWaitingSignInInfo returns null when no entry has status 1, and ShowSignInBtn
            // then throws.
            this.ShowSignInBtn(waitingSignInInfo);
        }
    }

    private void OnDisable()
    {
        // Drops the click closure that holds the previous entry's data, so a stale entry can't be
        // claimed after the panel is re-enabled.
        this.btnSignIn.onClick.RemoveAllListeners();
    }

    private void ShowSignedInBtn()
    {
        // 设置按钮样式
        this.btnSignIn.GetComponent<Image>().sprite = this.spBgSignedIn;
        this.btnSignIn.GetComponent<Image>().SetNativeSize();
        // Turning off only the Button component keeps the image visible but stops clicks;
        // ShowSignInBtn turns it back on for the next unsigned Init.
        this.btnSignIn.enabled = false;
    }

    private void ShowSignInBtn(JSONObject signInInfo)
    {
        if (signInInfo == null || signInInfo.IsNull)
        {
            throw new Exception("sign in data error.");
        }

        this.btnSignIn.GetComponent<Image>().sprite = this.spBgSignIn;
        this.btnSignIn.GetComponent<Image>().SetNativeSize();
        this.btnSignIn.enabled = true;
        // The list refreshes while the tab is open, so the last Init's listener goes first.
        this.btnSignIn.onClick.RemoveAllListeners();
        // The closure keeps the whole entry, and its "pos" is read only when the button is
        // clicked.
        this.btnSignIn.onClick.AddListener(() => { this.ToSignIn(signInInfo); });
    }

    // 签到
    private void ToSignIn(JSONObject signInInfo)
    {
        // The entry's "pos" selects the reward; the returned config goes to the receive UI tagged
        // with the ui type "signIn".
        RequestUtils.GetRewardType(signInInfo["pos"].str,
            (conf)=>
            {
                GameCtrl.GetInstance().OpenReceiveUI(conf, "signIn");
            });
    }

    // 根据签到信息获取对应的奖励名称
    private string GetRewardName(JSONObject rewardJson)
    {
        if (rewardJson == null || rewardJson.IsNull)
        {
            throw new Exception("reward info error.");
        }

        if (rewardJson.keys.Count <= 0)
        {
            throw new Exception("reward info error.");
        }

        // Keys other than "pay_sign" are reward names. This throws when the object is empty or
        // holds only "pay_sign", and otherwise returns the first remaining key in the object's key
        // order.
        List<string> rewardKeys = rewardJson.keys.Where(s => !s.Equals("pay_sign")).ToList();
        if (rewardKeys.Count <= 0)
        {
            throw new Exception("reward info error.");
        }

        return rewardKeys[0];
    }

    // 根据类型名称获取类型,临时使用
    private SignInItem.RewardType GetRewardType(string rewardName)
    {
        // Uses the same name strings as ReceiveUI but maps them to SignInItem's enum; any other
        // name throws.
        switch (rewardName)
        {
            case "water":
                return SignInItem.RewardType.Drip;
            case "sun":
                return SignInItem.RewardType.Sunlight;
            case "gold":
                return SignInItem.RewardType.Coin;
            case "fruit":
                return SignInItem.RewardType.Fruit;
            case "bag":
                return SignInItem.RewardType.Barrel;
            default:
                throw new Exception("Unsupported reward type.");
        }
    }

    // 根据整型获取状态,临时使用
    private SignInItem.Status GetStatus(int status)
    {
        switch (status)
        {
            case 0:
                return SignInItem.Status.CantSignIn;
            case 1:
                return SignInItem.Status.WatingSignIn;
            case 2:
                return SignInItem.Status.SignedIn;
            default:
                throw new Exception("Unsupported sign in status.");
        }
    }

    /// <summary>
    /// 查找等待签到的那一项的信息
    /// </summary>
    /// <param name="signInData"></param>
    /// <returns></returns>
    private JSONObject FindWaitingSignInInfo(JSONObject signInData)
    {
        if (signInData == null || signInData.IsNull)
        {
            throw new Exception("sign in data error.");
        }

        for (int i = 0; i < signInData.Count; i++)
        {
            JSONObject jo = signInData[i];
            // The raw integer 1 is the waiting status, the same value GetStatus maps to
            // WatingSignIn; the first match wins.
            if (jo["status"].i == 1)
            {
                return jo;
            }
        }

        return null;
    }
}
