/*
 * Drives a reward-claim popup from a JSON config. Init reads the reward, the ad "reward_type", the
 * rate and "pos" into a UIParams object, shows the icon and count, and chooses one of three button
 * layouts. Each layout stores an _enableHandler that OnEnable runs, so Init must come before the
 * object is enabled for its delayed buttons to appear. A claim either plays an ad through
 * MySentManager and then calls DoReceive, or calls DoReceive directly. DoReceive posts to the
 * server and records the outcome. OnDisable reports that outcome to the caller's handler, resets
 * state, removes every button listener and stops the background tween.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ReceiveUI : MonoBehaviour
{
    public Image imgBgLight;

    public GameObject objReceiveInfo;

    public Image imgReceiveIcon;
    public Text textReceiveNum;

    public Text textTimes;

    public Button btnReceiveAd;

    public Image singleRate;
    public GameObject multiRate;
    public Image imgRate;
    public Sprite[] spRates;

    public Button btnReceiveFree;

    public Button btnClose;

    public Sprite spIconSunlight;
    public Sprite spIconDrip;
    public Sprite spIconFruit;
    public Sprite spIconCoin;
    public Sprite spIconBarrel;

    /// <summary>
    /// Set by the layout chosen in Init and run on each OnEnable; it schedules the 3-second delayed
    /// buttons.
    /// </summary>
    private Action _enableHandler;
    private Action<DoReceiveType> _disableHandler;

    /// <summary>
    /// The claim outcome reported to _disableHandler; it goes back to def after each disable.
    /// </summary>
    private DoReceiveType _doReceiveType;

    private UIParams _uiParams;
    /// <summary>
    /// The raw config, kept so a successful claim can pass it on to the completion UI.
    /// </summary>
    private JSONObject _uiParamsJson;

    public void Init(JSONObject jo, string uiType, Action<DoReceiveType> disableHandler = null)
    {
        _uiParamsJson = jo;

        _uiParams = new UIParams();

        // 奖励信息初始化
        string rewardName = this.GetRewardName(jo["reward"]);
        // Values 1, 2 and 3 choose the button layout below; anything else throws after the icon
        // and count have already been set.
        _uiParams.adRewardType = jo["ad"]["reward_type"].ToInt();
        _uiParams.receiveType = GetRewardType(rewardName);
        _uiParams.receiveNum = jo["reward"][rewardName].ToInt();
        _uiParams.adRate = jo["rate"].ToInt();
        _uiParams.pos = jo["pos"].str;
        _uiParams.uiType = uiType;

        _disableHandler = disableHandler;

        this.imgReceiveIcon.sprite = this.GetSpriteRewardIcon(this._uiParams.receiveType);
        this.imgReceiveIcon.SetNativeSize();
        this.textReceiveNum.text = "x " + this._uiParams.receiveNum;

        // The layout is rebuilt right away so the fitter sizes the icon and text group to the new
        // count in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.objReceiveInfo.GetComponent<RectTransform>());
        this.objReceiveInfo.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        // 按钮逻辑
        switch (this._uiParams.adRewardType)
        {
            // 看广告获取奖励
            case 1:
                this.SetBtnsAdReceive();
                break;
            // 看广告获取倍数
            case 2:
                this.SetBtnsRateReceive();
                break;
            // 直接领取
            case 3:
                this.SetBtnsDirectReceive();
                break;
            default:
                throw new Exception("ad reward_type error.");
        }
    }

    private void SetBtnsAdReceive()
    {
        this.multiRate.SetActive(true);
        // A single ad claim always shows the first rate sprite, spRates[0].
        this.imgRate.sprite = this.GetSpriteRate(1);
        this.imgRate.SetNativeSize();

        this.singleRate.gameObject.SetActive(false);
        this.btnReceiveFree.gameObject.SetActive(false);
        // At first the ad button is the only way forward; close appears 3 seconds after enable.
        this.btnClose.gameObject.SetActive(false);

        this._enableHandler = () =>
        {
            this.Invoke(nameof(ShowCloseBtn), 3);
        };

        this.textTimes.gameObject.SetActive(false);
        // These listeners are added, not set; OnDisable removes them.
        this.btnReceiveAd.onClick.AddListener(this.OnClickedAdSingleReceive);
    }

    private void SetBtnsRateReceive()
    {
        this.multiRate.SetActive(true);
        // adRate must be in 1..spRates.Length, or GetSpriteRate throws; a rate of 2 shows
        // spRates[1].
        this.imgRate.sprite = this.GetSpriteRate(this._uiParams.adRate);
        this.imgRate.SetNativeSize();

        this.singleRate.gameObject.SetActive(false);
        this.btnReceiveFree.gameObject.SetActive(false);
        this.btnClose.gameObject.SetActive(false);

        this._enableHandler = () =>
        {
            // The free button and close both appear 3 seconds after enable, next to the doubled ad
            // claim.
            this.Invoke(nameof(ShowReceiveFreeBtn), 3);
            this.Invoke(nameof(ShowCloseBtn), 3);
        };

        this.btnReceiveAd.onClick.AddListener(this.OnClickedAdMultiReceive);
        this.btnReceiveFree.onClick.AddListener(this.OnClickedFreeReceive);
    }

    private void SetBtnsDirectReceive()
    {
        this.multiRate.SetActive(false);
        this.singleRate.gameObject.SetActive(true);
        this.btnReceiveFree.gameObject.SetActive(false);
        this.btnClose.gameObject.SetActive(false);

        this._enableHandler = () =>
        {
            // The ad button has no listener in this layout until 3 seconds after enable, when it
            // starts to claim for free.
            this.Invoke(nameof(BindFreeReceiveToAdReceiveBtn), 3);
            this.Invoke(nameof(ShowCloseBtn), 3);
        };

        // Layouts 1 and 3 hide the times text, while layout 2 leaves it as it was.
        this.textTimes.gameObject.SetActive(false);
    }

    private void ShowCloseBtn()
    {
        this.btnClose.gameObject.SetActive(true);
    }

    private void ShowReceiveFreeBtn()
    {
        this.btnReceiveFree.gameObject.SetActive(true);
    }

    private void BindFreeReceiveToAdReceiveBtn()
    {
        this.btnReceiveAd.onClick.AddListener(this.OnClickedFreeReceive);
    }

    private void OnEnable()
    {
        // This is null before the first Init, so enabling then schedules nothing.
        this._enableHandler?.Invoke();

        this.btnClose.onClick.AddListener(this.OnClickedClose);

        this.imgBgLight.transform.rotation = Quaternion.identity;
        // Rotation is reset first so each opening starts level; the light turns 180 degrees over
        // 10 seconds, then restarts from the start.
        LeanTween.rotateZ(this.imgBgLight.gameObject, 180f, 10f).setLoopClamp();
    }

    private void OnDisable()
    {
        // Stops pending delayed buttons so they can't appear after the popup is hidden or set up
        // again.
        this.CancelInvoke();
        // The handler gets the outcome before it is reset: close, success, fail, or def if nothing
        // was recorded.
        this._disableHandler?.Invoke(this._doReceiveType);

        this._doReceiveType = DoReceiveType.def;

        this._disableHandler = null;
        this._uiParams = null;
        this._uiParamsJson = null;

        this.btnClose.onClick.RemoveAllListeners();
        this.btnReceiveAd.onClick.RemoveAllListeners();
        this.btnReceiveFree.onClick.RemoveAllListeners();
        
        LeanTween.cancel(this.imgBgLight.gameObject);
    }

    private Sprite GetSpriteRewardIcon(ReceiveType receiveType)
    {
        switch (receiveType)
        {
            case ReceiveType.Sunlight:
                return this.spIconSunlight;
            case ReceiveType.Fruit:
                return this.spIconFruit;
            case ReceiveType.Drip:
                return this.spIconDrip;
            case ReceiveType.Coin:
                return this.spIconCoin;
            case ReceiveType.Barrel:
                return this.spIconBarrel;
            default:
                throw new Exception("Unsupported receive type.");
        }
    }

    private Sprite GetSpriteRate(int adRate)
    {
        // Rates are 1-based, so 0, a negative value or anything past the sprite count is rejected.
        if (adRate < 1 || adRate > this.spRates.Length)
        {
            throw new Exception("Unsupported ad rate.");
        }

        return this.spRates[adRate - 1];
    }

    private void OnClickedClose()
    {
        // Set before closing so that OnDisable reports it if closing disables this object.
        this._doReceiveType = DoReceiveType.close;
        GameCtrl.GetInstance().CloseReceiveUI();
    }

    private void OnClickedAdMultiReceive()
    {
        Debug.Log("看广告翻倍领取: " + this._uiParams);

        JSONObject args = new JSONObject();
        args.AddField("pos", this._uiParams.pos);
        args.AddField("ui_type", this._uiParams.uiType);

        // The ad request carries "pos" and "ui_type". After the ad, the doubled claim is made; on
        // error only a toast is shown and nothing is claimed.
        MySentManager.GetInstance().ADVideo(
            args,
            () => { this.DoReceive(true); },
            err =>
            {
                GameCtrl.GetInstance().OpenToastUI(err);
            });
    }

    private void OnClickedAdSingleReceive()
    {
        Debug.Log("看广告单倍领取: " + this._uiParams);

        JSONObject args = new JSONObject();
        args.AddField("pos", this._uiParams.pos);
        args.AddField("ui_type", this._uiParams.uiType);

        MySentManager.GetInstance().ADVideo(
            args,
            () =>
            {
                // After a single ad claim, DoReceive runs with the flag false.
                this.DoReceive(false);
            },
            err =>
            {
                GameCtrl.GetInstance().OpenToastUI(err);
            });
    }

    private void OnClickedFreeReceive()
    {
        Debug.Log("直接领取: " + this._uiParams);

        this.DoReceive(false);
    }

    private void DoReceive(bool isRateReceive)
    {
        Debug.Log("DoReceive:" + (isRateReceive ? "翻倍领取" : "直接领取"));

        JSONObject args = new JSONObject();
        args.AddField("pos", this._uiParams.pos);

        // The flag picks the endpoint: true sends to "reward", false to "rewardad". Only "pos"
        // goes in the body.
        RequestUtils.Request(
            isRateReceive ? "reward" : "rewardad",
            args,
            res =>
            {
                this._doReceiveType = DoReceiveType.success;
                Debug.Log("DoReceive 领取成功");
                // The completion UI gets the original config, not the server response.
                GameCtrl.GetInstance().OpenReceiveCompleteUI(this._uiParamsJson);
                EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI);
                // The refresh event goes out before closing, so other screens update while the
                // popup shuts.
                GameCtrl.GetInstance().CloseReceiveUI();
            },
            (errorCode, err) =>
            {
                // On failure the popup stays open, so the user can try again; a later success or
                // close replaces this outcome.
                this._doReceiveType = DoReceiveType.fail;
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

        // Same rule as PadSignIn: the first key other than "pay_sign" is the reward name, and this
        // throws if there is none.
        List<string> rewardKeys = rewardJson.keys.Where(s => !s.Equals("pay_sign")).ToList();
        if (rewardKeys.Count <= 0)
        {
            throw new Exception("reward info error.");
        }

        return rewardKeys[0];
    }

    private ReceiveType GetRewardType(string rewardName)
    {
        switch (rewardName)
        {
            case "sun":
                return ReceiveType.Sunlight;
            case "water":
                return ReceiveType.Drip;
            case "fruit":
                return ReceiveType.Fruit;
            case "gold":
                return ReceiveType.Coin;
            case "bag":
                return ReceiveType.Barrel;
            default:
                throw new Exception("Unsupported reward type.");
        }
    }

    /// <summary>
    /// The claim outcome passed to the disable handler; def means no claim or close was recorded.
    /// </summary>
    public enum DoReceiveType
    {
        def,
        success,
        fail,
        close
    }
    
    /// <summary>
    /// The five reward icons; GetRewardType maps server names to them.
    /// </summary>
    public enum ReceiveType
    {
        Sunlight,
        Drip,
        Fruit,
        Coin,
        Barrel
    }

    /// <summary>
    /// Filled by Init and set to null in OnDisable, so a click handler that runs after disable has
    /// no params to read.
    /// </summary>
    public class UIParams
    {
        public int adRewardType;

        public ReceiveType receiveType;
        public long receiveNum;

        public int maxTimes;
        public int crtTimes;

        public int adRate;

        public string pos;

        public string uiType;
    }
}
