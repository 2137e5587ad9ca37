/*
 * Shows the player's WeChat login state, nickname, avatar, money and coin exchange rate on a
 * panel. On enable it fills the panel from MySentManager's stored login state, then subscribes to
 * EventBus events and the login button. On disable it removes the same handlers, so each enable is
 * paired with a matching disable. Login success refills the panel from MySentManager, while
 * user-info events pass their JSON straight to SetUserInfo. The avatar arrives later through a
 * URL-loading callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PadUserInfo : MonoBehaviour
{
    [SerializeField] public Text textLoginTitle;
    [SerializeField] public Text textUserName;
    [SerializeField] public Text textMoney;
    [SerializeField] public Text textMoneyDesc;
    [SerializeField] public Image imgAvatar;
    [SerializeField] public Button btnLoginWx;
    [SerializeField] public Sprite spDefaultAvatar;

    private void OnEnable()
    {
        // The panel is filled before subscribing, so it shows the current state even if events
        // fired while it was disabled.
        ResetUserInfo();
        EventBus.GetInstance().AddListener(EventDef.UPDATE_USER_WX_INFO, OnUpdateUserWxInfo);
        EventBus.GetInstance().AddListener(EventDef.UPDATE_USER_MONEY, OnUpdateMoney);
        EventBus.GetInstance().AddListener(EventDef.UPDATE_MONEY_EXCHANGE_RATE, OnUpdateMoneyExchangeRate);
        EventBus.GetInstance().AddListener(EventDef.WX_LOGIN_SUCCESS, OnLoginSuccess);
        EventBus.GetInstance().AddListener(EventDef.WX_LOGIN_FAIL, OnLoginFail);

        btnLoginWx.onClick.AddListener(() =>
        {
            Debug.Log("OnClickedLoginWX");
            MySentManager.GetInstance().LoginWX();
        });
    }

    private void OnDisable()
    {
        EventBus.GetInstance().RemoveListener(EventDef.UPDATE_USER_WX_INFO, OnUpdateUserWxInfo);
        EventBus.GetInstance().RemoveListener(EventDef.UPDATE_USER_MONEY, OnUpdateMoney);
        EventBus.GetInstance().RemoveListener(EventDef.UPDATE_MONEY_EXCHANGE_RATE, OnUpdateMoneyExchangeRate);
        EventBus.GetInstance().RemoveListener(EventDef.WX_LOGIN_SUCCESS, OnLoginSuccess);
        EventBus.GetInstance().RemoveListener(EventDef.WX_LOGIN_FAIL, OnLoginFail);
        // The click lambda is not kept in a field, so it can only be removed by clearing every
        // listener on the button.
        btnLoginWx.onClick.RemoveAllListeners();
    }

    /** 微信返回用户数据 */
    private void OnUpdateUserWxInfo(object param)
    {
        JSONObject jo = (JSONObject)param;
        SetUserInfo(jo);
    }

    /** 更新玩家金额 */
    private void OnUpdateMoney(object param)
    {
        // This unboxing cast needs a boxed float; a boxed int or double throws
        // InvalidCastException.
        float money = (float)param;
        textMoney.text = Constant.ToFixedFloor(money, 2) + "元";
    }

    private void OnUpdateMoneyExchangeRate(object param)
    {
        // Convert.ToInt32 accepts any convertible value, so a rate of 10000 displays as
        // "10000金币=1元".
        int rate = Convert.ToInt32(param);
        textMoneyDesc.text = $"{rate}金币=1元";
    }

    /** 微信授权登录成功事件 */
    private void OnLoginSuccess(object param)
    {
        ResetUserInfo();
    }

    /** 微信授权登录失败事件 */
    private void OnLoginFail(object param)
    {
        GameCtrl.GetInstance().OpenToastUI("登录失败", "");
    }

    /** 重置用户信息（微信） */
    private void ResetUserInfo()
    {
        if (MySentManager.GetInstance().IsLogin())
        {
            JSONObject userInfo = MySentManager.GetInstance().GetUserInfo();
            SetUserInfo(userInfo);
            // When logged in, the login button and prompt are hidden and the name is shown; the
            // avatar comes from SetUserInfo.
            btnLoginWx.gameObject.SetActive(false);
            textLoginTitle.gameObject.SetActive(false);
            textUserName.gameObject.SetActive(true);
        }
        else
        {
            btnLoginWx.gameObject.SetActive(true);
            textLoginTitle.text = "登录微信获取头像";
            textLoginTitle.gameObject.SetActive(true);
            textUserName.gameObject.SetActive(false);
            // When logged out, the avatar falls back to the default sprite so a previous user's
            // picture does not stay.
            imgAvatar.sprite = spDefaultAvatar;
        }
    }

    /** 设置玩家信息（微信） */
    private void SetUserInfo(JSONObject jo)
    {
        // 昵称显示
        if (!Constant.IsNullStr(jo["nickname"].str))
        {
            // An empty nickname leaves whatever text the label already had.
            textUserName.text = jo["nickname"].str;
        }
        if (!Constant.IsNullStr(jo["avatar"].str))
        {
            MySentManager.GetInstance().LoadImageByURL(jo["avatar"].str, s =>
            {
                // A null sprite from a failed load keeps the current avatar instead of blanking
                // it.
                if (s != null)
                {
                    imgAvatar.sprite = s;
                }
            });
        }
        else
        {
            imgAvatar.sprite = spDefaultAvatar;
        }
    }
}
