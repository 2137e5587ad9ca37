/*
 * Runs a reward-collection dialog. Init picks title and icon sprites by CollectType, then uses
 * adRewardType to pick one of three button layouts. Each layout stores a delayed-reveal action
 * that OnEnable runs, so Init is expected before the dialog is enabled. Layouts 1 and 2 claim
 * through a rewarded ad video, and layouts 2 and 3 also offer a free claim. Every claim ends in
 * DoReceive, which posts to a type-specific endpoint and, on success, hands the response to the
 * caller's close handler. OnDisable cancels pending reveals, drops the params and strips all
 * button listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CollectUI: MonoBehaviour
{
    /// <summary>
    /// Outcome passed to UIParams._closeHandler: success comes with the server response, close
    /// comes with null.
    /// </summary>
    public enum DoReceiveType
    {
        def = 0,
        success = 1,
        fail = 2,
        close = 3
    }

    /// <summary>
    /// Chooses the title sprite, icon sprite, pos field and request URL; both sunlight types share
    /// one icon.
    /// </summary>
    public enum CollectType
    {
        MultiSunlight = 0,
        SingleSunlight = 1,
        Drip = 2,
        Fruit = 3,
    }

    public Image imgTitle;
    public GameObject objCollectInfo;
    public Image imgCollectIcon;
    public Text textCollectNum;
    public Text textTimes;
    public Button btnRewardAd;
    public Image singleRate;
    public GameObject multiRate;
    public Image imgRate;
    public Button btnRewardFree;
    public Button btnClose;

    public Sprite[] spRates;
    public Sprite spTextMultiSunlight;
    public Sprite spTextSingleSunlight;
    public Sprite spTextDrip;
    public Sprite spTextFruit;
    public Sprite spIconSunlight;
    public Sprite spIconFruit;
    public Sprite spIconDrip;

    /// <summary>
    /// Set by the Set*Receive methods and run on each OnEnable; OnDisable leaves it in place, so it
    /// stays until the next Init replaces it.
    /// </summary>
    private Action _enableHandler;
    private UIParams _uiParams;

    /// <summary>
    /// adRewardType picks the layout (1, 2 or 3), maxTimes of -1 hides the daily counter, adRate is
    /// a 1-based index into spRates, and pos and uiType are sent only with the ad request.
    /// </summary>
    public class UIParams
    {
        public int adRewardType;
        public CollectType collectType;
        public long collectNum;
        public int maxTimes;
        public int crtTimes;
        public int adRate;
        public string pos;
        public string uiType;
        public Action<DoReceiveType, JSONObject> _closeHandler;
    }

    public void Init(UIParams param)
    {
        Debug.Log("----------------------------- collectUI--Init");
        if (param == null)
        {
            new Exception("params error.");
        }
        _uiParams = param;

        imgTitle.sprite = GetSpriteTitle(_uiParams.collectType);
        imgTitle.SetNativeSize();

        imgCollectIcon.sprite = GetSpriteRewardIcon(_uiParams.collectType);
        imgCollectIcon.SetNativeSize();

        if(_uiParams.collectType == CollectType.Drip)
        {
            textCollectNum.text = "x " + Constant.WaterNumFormat(_uiParams.collectNum);
        }
        else
        {
            textCollectNum.text = "x " + _uiParams.collectNum;
        }

        // Rebuilds the info row's layout now, so the new icon size and count text are measured in
        // this frame and not on the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(objCollectInfo.GetComponent<RectTransform>());
        objCollectInfo.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        // Any other adRewardType throws after the title, icon and count have already been set.
        switch (_uiParams.adRewardType)
        {
            case 1:
                SetBtnsAdReceive();
                break;
            case 2:
                SetBtnsRateReceive();
                break;
            case 3:
                SetBtnsDirectReceive();
                break;
            default:
                throw new Exception("ad reward_type error.");

        }
    }

    /// <summary>
    /// Layout 1: after the video, the ad button claims a single reward, and the rate image is fixed
    /// at spRates[0]; the close button appears 2 seconds after enable.
    /// </summary>
    private void SetBtnsAdReceive()
    {
        multiRate.SetActive(true);
        imgRate.sprite = GetSpriteRate(1);
        imgRate.SetNativeSize();

        singleRate.gameObject.SetActive(false);
        btnRewardFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        // Invoke finds the method by its name string, so renaming ShowCloseBtn or the other reveal
        // methods stops the reveal without a compile error.
        _enableHandler = () =>{ Invoke("ShowCloseBtn", 2 ); };
        textTimes.gameObject.SetActive(false);

        btnRewardAd.onClick.AddListener(OnClickedAdSingleReward);
    }

    /// <summary>
    /// Layout 2: the ad button claims the multiplied reward, and the free-claim and close buttons
    /// appear 3 seconds after enable.
    /// </summary>
    private void SetBtnsRateReceive()
    {
        multiRate.SetActive(true);
        imgRate.sprite = GetSpriteRate(_uiParams.adRate);
        imgRate.SetNativeSize();

        singleRate.gameObject.SetActive(false);
        btnRewardFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        _enableHandler = () => { Invoke("ShowReceiveFreeBtn", 3); Invoke("ShowCloseBtn", 3); };

        if (_uiParams.maxTimes == -1)
        {
            textTimes.gameObject.SetActive(false);
        }
        else
        {
            textTimes.gameObject.SetActive(true);
            // With crtTimes 2 and maxTimes 5, the counter ends in 2/5.
            textTimes.text = "今日 " + _uiParams.crtTimes + "/" + _uiParams.maxTimes;
        }

        btnRewardAd.onClick.AddListener(OnClickedAdMultiReward);
        btnRewardFree.onClick.AddListener(OnClickedFreeReward);
    }

    /// <summary>
    /// Layout 3 has no ad path: 3 seconds after enable, the ad button gets the free-claim listener
    /// and the close button appears, so until then this layout gives the ad button no listener.
    /// </summary>
    private void SetBtnsDirectReceive()
    {
        multiRate.SetActive(false);
        singleRate.gameObject.SetActive(true);
        btnRewardFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        _enableHandler = () => { Invoke("AddFreeRewardBtnHandler", 3); Invoke("ShowCloseBtn", 3); };
        textTimes.gameObject.SetActive(false);
    }

    void ShowCloseBtn()
    {
        btnClose.gameObject.SetActive(true);
    }

    void ShowReceiveFreeBtn()
    {
        btnRewardFree.gameObject.SetActive(true);
    }

    private void AddFreeRewardBtnHandler()
    {
        btnRewardAd.onClick.AddListener(OnClickedFreeReward);
    }

    private void OnEnable()
    {
        Debug.Log("----------------------------- collectUI--OnEnable");
        _enableHandler?.Invoke();
        // Added on every enable and removed in OnDisable, so the close listener is registered once
        // per showing.
        btnClose.onClick.AddListener(OnClickedClose);
    }

    private void OnDisable()
    {
        // Stops reveals still pending, so the next showing starts its timers from zero.
        CancelInvoke();
        _uiParams = null;
        Debug.Log("----------------------------- collectUI--OnDisable");
        btnClose.onClick.RemoveAllListeners();
        btnRewardAd.onClick.RemoveAllListeners();
        btnRewardFree.onClick.RemoveAllListeners();
    }

    private Sprite GetSpriteRewardIcon(CollectType collectType)
    {
        switch (collectType)
        {
            case CollectType.MultiSunlight:
                return spIconSunlight;
            case CollectType.SingleSunlight:
                return spIconSunlight;
            case CollectType.Fruit:
                return spIconFruit;
            case CollectType.Drip:
                return spIconDrip;
            default:
                throw new Exception("Unsupported receive type.");
        }
    }

    private Sprite GetSpriteTitle(CollectType collectType)
    {
        switch (collectType)
        {
            case CollectType.MultiSunlight:
                return spTextMultiSunlight;
            case CollectType.SingleSunlight:
                return spTextSingleSunlight;
            case CollectType.Fruit:
                return spTextFruit;
            case CollectType.Drip:
                return spTextDrip;
            default:
                throw new Exception("Unsupported receive type.");
        }
    }

    private string GetPosCollect(CollectType collectType)
    {
        switch (collectType)
        {
            case CollectType.MultiSunlight:
                return "sun_collect";
            case CollectType.SingleSunlight:
                return "sun_gain";
            case CollectType.Fruit:
                return "water_collect";
            case CollectType.Drip:
                return "water_collect";
            default:
                throw new Exception("Unsupported receive type.");
        }
    }

    private string GetURLCollect(CollectType collectType)
    {
        switch (collectType)
        {
            case CollectType.MultiSunlight:
                return "game/sun/collect";
            case CollectType.SingleSunlight:
                return "game/sun/gain";
            case CollectType.Fruit:
                return "game/water/collect";
            case CollectType.Drip:
                return "game/water/collect";
            default:
                throw new Exception("Unsupported receive type.");
        }
    }

    /// <summary>
    /// adRate is 1-based: rate 2 returns spRates[1], and 0 or anything past the array length
    /// throws.
    /// </summary>
    private Sprite GetSpriteRate(int adRate)
    {
        if (adRate < 1 || adRate > spRates.Length)
        {
            throw new Exception("Unsupported ad rate.");
        }

        return spRates[adRate - 1];
    }

    private void OnClickedClose()
    {
        // The caller's handler receives close and null before GameCtrl closes the dialog.
        _uiParams._closeHandler(DoReceiveType.close, null);
        GameCtrl.GetInstance().CloseCollectUI();
    }

    private void OnClickedAdMultiReward()
    {
        Debug.Log("看广告翻倍领取");
        JSONObject data = new JSONObject();
        data.AddField("pos", _uiParams.pos);
        data.AddField("ui_type", _uiParams.uiType);
        // A watched ad claims the multiplied reward; an ad error only shows a toast and leaves the
        // dialog open.
        MySentManager.GetInstance().ADVideo(data, ()=>
        {
            DoReceive(true);
        },error =>{
            GameCtrl.GetInstance().OpenToastUI(error);
        });
    }

    private void OnClickedAdSingleReward()
    {
        Debug.Log("看广告单倍领取");
        JSONObject data = new JSONObject();
        data.AddField("pos", _uiParams.pos);
        data.AddField("ui_type", _uiParams.uiType);
        // Differs from OnClickedAdMultiReward only in passing false, so the request's is_ad field
        // is false.
        MySentManager.GetInstance().ADVideo(data, () =>
        {
            DoReceive(false);
        }, error => {
            GameCtrl.GetInstance().OpenToastUI(error);
        });
    }

    private void OnClickedFreeReward()
    {
        Debug.Log("直接领取");
        DoReceive(false);
    }

    /// <summary>
    /// isRateReceive becomes the is_ad field, and pos and URL come from collectType, not from
    /// UIParams.pos. On failure a toast appears and the dialog stays open with its buttons still
    /// wired.
    /// </summary>
    private void DoReceive(bool isRateReceive)
    {
        Debug.Log("DoReceive:" + (isRateReceive? "翻倍领取" : "直接领取" ));
        JSONObject data = new JSONObject();
        data.AddField("pos", GetPosCollect(_uiParams.collectType));
        data.AddField("count", _uiParams.collectNum);
        data.AddField("is_ad", isRateReceive);

        Debug.Log("-----------DoReceive data " + data);
        // The handler is kept here, since OnDisable clears _uiParams if the dialog closes first.
        var closeHandler = _uiParams._closeHandler;
        RequestUtils.Request(GetURLCollect(_uiParams.collectType), data, res =>
        {
            Debug.Log("DoReceive 领取成功 res " + res);

            closeHandler(DoReceiveType.success, res);
            GameCtrl.GetInstance().CloseCollectUI();
        }, (errorCode, err) =>
        {
            Debug.Log("DoReceive 领取失败：" + err);
            GameCtrl.GetInstance().OpenToastUI("领取失败：" + err);
        });
    }
}
