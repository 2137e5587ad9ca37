/*
 * Shows a turntable prize and its claim buttons. Init parses the reward JSON into UIParams, sets
 * the icon and count, and configures the buttons by ad reward_type. Buttons that must appear late
 * are stored in _enableHandler, which OnEnable runs to schedule them 3 s later, so Init has to run
 * before the object is enabled. Every claim goes through DoReceive, and OnDisable clears the state
 * and the script-added listeners, so Init is needed again before each showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TurntableCompleteUI : MonoBehaviour
{
    // 奖品类型
    public enum ReceiveType
    {
        Coin,
        Drip,
        Sunlight,
        TelephoneCharge5,
        TelephoneCharge100,
    }

    public class UIParams
    {
        public int adRewardType; //0:直接领取；1:翻倍领取
        public ReceiveType receiveType;
        public long receiveNum;
        public int adRate;
        public string pos; //位置
        public string uiType; //弹窗类型
    }

    // 领取图标/数量
    public Image imgReceiveIcon;
    public Text textReceiveNum;
    // 广告领取:倍数图片/按钮
    public Button btnReceiveAd;
    // 广告领取完成后，显示的上下两个按钮
    public Image singleRate; // 一倍的图片
    public GameObject multiRate; // 倍数的按钮，可单倍领取的看广告按钮
    public Image imgRate; // 倍数的按钮
    public Button btnReceiveFree; //直接领取按钮
    public Button btnClose; //关闭
    // 倍数按钮图片
    public Sprite[] spRates;

    public Sprite spIconCoin; //金币
    public Sprite spIconDrip; //水滴
    public Sprite spIconSunlight; //阳光
    public Sprite spIconTelephoneCharge5; //5元话费
    public Sprite spIconTelephoneCharge100; //100元话费


    /// <summary>
    /// Set by the SetBtns methods and run by OnEnable to start the delayed reveals.
    /// </summary>
    private System.Action _enableHandler;
    private UIParams _uiParams;
    private JSONObject _uiParamsJson;

    /// <summary>
    /// Throws if reward or reward_type is missing or unsupported. For {"gold":50} the result is
    /// Coin with the text "x 50".
    /// </summary>
    public void Init(JSONObject rewardInfo, JSONObject plateItem)
    {
        _uiParamsJson = rewardInfo;

        _uiParams = new UIParams();

        // 奖励信息初始化
        string rewardName = GetRewardName(rewardInfo["reward"]);
        _uiParams.adRewardType = rewardInfo["ad"]["reward_type"].ToInt();
        _uiParams.receiveType = GetRewardType(rewardName);
        _uiParams.receiveNum = rewardInfo["reward"][rewardName].ToInt();
        _uiParams.adRate = rewardInfo["rate"].ToInt();
        _uiParams.pos = rewardInfo["pos"].str;
        _uiParams.uiType = "turntableComplete";

        imgReceiveIcon.sprite = GetSpriteRewardIcon(_uiParams.receiveType);
        imgReceiveIcon.SetNativeSize();
        textReceiveNum.text = "x " + _uiParams.receiveNum;

        // 按钮逻辑 (the ad, if any, was watched before the spin, so SetBtnsAdReceive is not used here)
        switch (_uiParams.adRewardType)
        {
            // 直接领取
            case 0:
                SetBtnsDirectReceive();
                break;
            // 看广告获取倍数
            case 1:
                SetBtnsRateReceive();
                break;
            default:
                throw new Exception("ad reward_type error.");
        }
    }

    private void SetBtnsAdReceive()
    {
        multiRate.SetActive(true);
        imgRate.sprite = GetSpriteRate(1);
        imgRate.SetNativeSize();

        singleRate.gameObject.SetActive(false);
        btnReceiveFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        // 延时 3 秒后显示关闭按钮
        _enableHandler = () =>
        {
            Invoke(nameof(ShowCloseBtn), 3f);
        };

        // 添加按钮点击回调
        btnReceiveAd.onClick.AddListener(OnClickedAdSingleReceive);
    }

    /// <summary>
    /// For example, adRate 2 shows spRates[1]. The ad button works at once, while the free claim
    /// and close buttons appear 3 s after enable.
    /// </summary>
    private void SetBtnsRateReceive()
    {
        multiRate.SetActive(true);
        imgRate.sprite = GetSpriteRate(_uiParams.adRate);
        imgRate.SetNativeSize();

        singleRate.gameObject.SetActive(false);
        btnReceiveFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        // 延时 3 秒后显示领取/关闭按钮
        _enableHandler = () =>
        {
            Invoke(nameof(ShowReceiveFreeBtn), 3f); //领取按钮
            Invoke(nameof(ShowCloseBtn), 3f); //关闭按钮
        };

        // 添加按钮点击回调
        btnReceiveAd.onClick.AddListener(OnClickedAdMultiReceive);
        btnReceiveFree.onClick.AddListener(OnClickedFreeReceive);
    }

    /// <summary>
    /// btnReceiveAd gets no listener until BindFreeReceiveToAdReceiveBtn runs 3 s after enable, so
    /// it only claims from then on.
    /// </summary>
    private void SetBtnsDirectReceive()
    {
        multiRate.SetActive(false);
        singleRate.gameObject.SetActive(true);
        btnReceiveFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        // 延时 3 秒后显示关闭按钮
        _enableHandler = () =>
        {
            Invoke(nameof(BindFreeReceiveToAdReceiveBtn), 3f);
            Invoke(nameof(ShowCloseBtn), 3f);
        };
    }

    private void ShowCloseBtn()
    {
        btnClose.gameObject.SetActive(true);
    }

    private void ShowReceiveFreeBtn()
    {
        btnReceiveFree.gameObject.SetActive(true);
    }

    private void BindFreeReceiveToAdReceiveBtn()
    {
        btnReceiveAd.onClick.AddListener(OnClickedFreeReceive);
    }

    private void OnEnable()
    {
        _enableHandler?.Invoke();
        btnClose.onClick.AddListener(OnClickedClose);
    }

    /// <summary>
    /// RemoveAllListeners drops only listeners added from script, not those set in the inspector.
    /// </summary>
    private void OnDisable()
    {
        CancelInvoke();
        _uiParams = null;
        _uiParamsJson = null;
        btnClose.onClick.RemoveAllListeners();
        btnReceiveAd.onClick.RemoveAllListeners();
        btnReceiveFree.onClick.RemoveAllListeners();
    }

    // 领取图标
    private Sprite GetSpriteRewardIcon(ReceiveType receiveType)
    {
        switch (receiveType)
        {
            case ReceiveType.Coin: //金币
                return spIconCoin;
            case ReceiveType.Drip: //水滴
                return spIconDrip;
            case ReceiveType.Sunlight: //阳光
                return spIconSunlight;
            case ReceiveType.TelephoneCharge5: //5元话费
                return spIconTelephoneCharge5;
            case ReceiveType.TelephoneCharge100: //100元话费
                return spIconTelephoneCharge100;
            default:
                throw new Exception("Unsupported receive type.");
        }
    }

    // 倍数图片
    private Sprite GetSpriteRate(int adRate)
    {
        // The rate is 1-based: with 4 sprites, rate 3 gives spRates[2], and rates 0 or 5 throw.
        if (adRate < 1 || adRate > spRates.Length)
        {
            throw new Exception("Unsupported ad rate.");
        }

        return spRates[adRate - 1];
    }

    // 关闭
    private void OnClickedClose()
    {
        GameCtrl.GetInstance().CloseTurntableCompleteUI();
    }
    // 翻倍领取按钮回调
    private void OnClickedAdMultiReceive()
    {
        Debug.Log($"看广告翻倍领取: {_uiParams}");
        var adVideoParams = new JSONObject();
        adVideoParams.AddField("pos", _uiParams.pos);
        adVideoParams.AddField("ui_type", _uiParams.uiType);
        // The ad result comes back through callbacks: success claims the doubled reward, and an
        // error message is shown as a toast.
        MySentManager.GetInstance().ADVideo(adVideoParams, () => {
            DoReceive(true);
        }, (err) => {
            GameCtrl.GetInstance().OpenToastUI(err);
        });
    }

    // 单倍领取按钮回调
    private void OnClickedAdSingleReceive()
    {
        Debug.Log($"看广告单倍领取: {_uiParams}");
        var adVideoParams = new JSONObject();
        adVideoParams.AddField("pos", _uiParams.pos);
        adVideoParams.AddField("ui_type", _uiParams.uiType);

        MySentManager.GetInstance().ADVideo(adVideoParams, () => {
            DoReceive(false);
        }, (err) => {
            GameCtrl.GetInstance().OpenToastUI(err);
        });
    }

    // 直接领取按钮回调
    private void OnClickedFreeReceive()
    {
        Debug.Log($"直接领取: {_uiParams}");
        DoReceive(false);
    }
    // 执行领取操作
    private void DoReceive(bool isRateReceive)
    {
        Debug.Log($"DoReceive:{(isRateReceive ? "翻倍领取" : "直接领取")}");
        var receiveParams = new JSONObject
        {
            {"pos", _uiParams.pos}
        };
        // true requests "reward" and false requests "rewardad". Only pos is sent.
        RequestUtils.Request(isRateReceive ? "reward" : "rewardad", receiveParams, (res) =>
        {
            // _uiParamsJson is read before CloseTurntableCompleteUI runs, and OnDisable sets it to
            // null.
            Debug.Log("DoReceive 领取成功");
            // 打开领取完成界面
            GameCtrl.GetInstance().OpenReceiveCompleteUI(_uiParamsJson);
            EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI);
            GameCtrl.GetInstance().CloseTurntableCompleteUI();
        }, (errorCode, err) =>
        {
            Debug.Log("DoReceive 领取失败：" + err);
            GameCtrl.GetInstance().OpenToastUI("领取失败：" + err);
        });
    }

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

        // The first key other than "pay_sign" names the reward, and any further reward keys are
        // ignored.
        List<string> allKeys = rewardJson.keys.Where((s) => !s.Equals("pay_sign")).ToList();

        if (allKeys.Count <= 0)
        {
            throw new Exception("reward info error.");
        }

        return allKeys[0];
    }

    /// <summary>
    /// Any key outside these five throws, and Init passes the error on.
    /// </summary>
    private ReceiveType GetRewardType(string rewardName)
    {
        switch (rewardName)
        {
            case "gold": //金币
                return ReceiveType.Coin;
            case "water": //水滴
                return ReceiveType.Drip;
            case "sun": //阳光
                return ReceiveType.Sunlight;
            case "fruit": //5元话费
                return ReceiveType.TelephoneCharge5;
            case "bag": //100元话费
                return ReceiveType.TelephoneCharge100;
            default:
                throw new Exception("Unsupported reward type.");
        }
    }
}
