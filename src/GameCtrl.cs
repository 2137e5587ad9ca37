/*
 * Manages the game's UI from one scene object: it finds its panels, shows and hides them, animates
 * reward icons flying to the counters, and keeps a static table of named callbacks. Init must run
 * before any other member is used, because it resolves every panel and tab button by name under
 * GameMain's main canvas. The three bottom-bar pages (home, task, my info) behave as tabs: opening
 * one closes the one recorded in currentMenuStatus and swaps the button sprites. Other panels open
 * and close on their own, and most are registered in a list so HasOpenSomeUI can tell whether any
 * of them is showing. The nested Handlers class stores callbacks in a static dictionary keyed by
 * string, so other code can later fire them by key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCtrl : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, set both in Awake and in Init; GetInstance returns null until one of
    /// them has run.
    /// </summary>
    private static GameCtrl instance = null;
    /// <summary>
    /// Static, so it is shared by every GameCtrl instance. Keys are added by
    /// Handlers.AddStaticListener and removed by RemoveListener or InvokeKeyAndRemove.
    /// </summary>
    public static Dictionary<string, Handlers> eventDictionary = new Dictionary<string, Handlers>();
    /// <summary>
    /// Panels that count as an open popup for HasOpenSomeUI. The three tab pages, helpUI and
    /// guideMask are not added.
    /// </summary>
    private List<GameObject> someUIList = new List<GameObject>();

    private GameObject gameMenuUI;
    public GameObject GameMenuUI
    {
        get { return gameMenuUI; }
        set { gameMenuUI = value; }
    }
    private GameObject myInfoUI;
    public GameObject redEnvelopeUI;
    private GameObject taskUI;
    private GameObject withdrawalsRecordUI;

    public GameObject loadingUI;
    public GameObject taskADAuthorityUI;
    public GameObject taskSpecialUI;
    public GameObject settingUI;
    public GameObject userAgreementUI;
    public GameObject privacyPolicyUI;
    public GameObject accountCancellationUI;
    public GameObject protectionGuidelinesUI;
    public GameObject wXLoadingUI;
    public GameObject luckyTurntableUI;
    public GameObject turntableCompleteUI;
    public GameObject turntableRecordUI;
    public GameObject turntableHelpUI;
    public GameObject turntableResetUI;

    public GameObject caskUI;
    public GameObject accelerateSunUI;
    public GameObject fruitMarketUI;
    public GameObject collectUI;
    public GameObject appleCollectUI;
    public GameObject weedingUI;
    public GameObject howToPlayUI;
    public GameObject receiveUI;
    public GameObject receiveCompleteUI;
    public GameObject toastUIPrf;

    public HelpUI helpUI;
    public GameObject guideMask;

    //menu btn version 2
    GameObject homeBtn;
    GameObject taskBtn;
    GameObject myInfoBtn;
    public GameObject rewardPrf;
    public GameObject diamondPrf;
    public Sprite homeBtnImgH;
    public Sprite taskBtnImgH;
    public Sprite myInfoBtnImgH;
    public Sprite homeBtnImgL;
    public Sprite taskBtnImgL;
    public Sprite myInfoBtnImgL;


    public Sprite rewardIconDiamond;
    public Sprite rewardIconCoin;
    public Sprite rewardIconIpad;
    public Sprite rewardIconIphone;
    public Sprite rewardIconHelp;
    public Sprite rewardIconTelephoneCharge5;
    public Sprite rewardIconTelephoneCharge100;
    private enum MenuStatus
    {
        HOME,
        TASK,
        MYINFO,    
    }
    /// <summary>
    /// Holds a MenuStatus value as an int. It starts at 0, which is HOME, so the first tab switch
    /// closes the home page even if nothing opened it.
    /// </summary>
    private int currentMenuStatus;

    public static GameCtrl GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        // Setting the instance here lets other scripts reach this object before Init has run, but
        // its panel fields are still unset at that point.
        instance = this;
    }

    public void Init()
    {
        // Public panel fields may already hold Inspector assignments, but the lookups below
        // overwrite them.
        instance = this;
        // Transform.Find returns null when no child has that name, and reading .gameObject from
        // null throws, so a renamed panel stops Init at that line.
        gameMenuUI = GameMain.GetInstance().mainCanvas.transform.Find("GameMenu").gameObject;
        taskUI = GameMain.GetInstance().mainCanvas.transform.Find("TaskUI").gameObject;
        myInfoUI = GameMain.GetInstance().mainCanvas.transform.Find("WithdrawUI").gameObject;
        redEnvelopeUI = GameMain.GetInstance().mainCanvas.transform.Find("RedEnvelopeUI").gameObject;
        // Each popup is added right after its lookup. A panel left out of this list is ignored by
        // HasOpenSomeUI.
        someUIList.Add(redEnvelopeUI);
        withdrawalsRecordUI = GameMain.GetInstance().mainCanvas.transform.Find("WithdrawalsRecordUI").gameObject;
        someUIList.Add(withdrawalsRecordUI);
        taskADAuthorityUI = GameMain.GetInstance().mainCanvas.transform.Find("TaskADAuthorityUI").gameObject;
        someUIList.Add(taskADAuthorityUI);
        taskSpecialUI = GameMain.GetInstance().mainCanvas.transform.Find("TaskSpecialUI").gameObject;
        someUIList.Add(taskSpecialUI);
        loadingUI = GameMain.GetInstance().mainCanvas.transform.Find("LoadingUI").gameObject;
        someUIList.Add(loadingUI);
        settingUI = GameMain.GetInstance().mainCanvas.transform.Find("SettingUI").gameObject;
        someUIList.Add(settingUI);
        userAgreementUI = GameMain.GetInstance().mainCanvas.transform.Find("UserAgreementUI").gameObject;
        someUIList.Add(userAgreementUI);
        privacyPolicyUI = GameMain.GetInstance().mainCanvas.transform.Find("PrivacyPolicyUI").gameObject;
        someUIList.Add(privacyPolicyUI);
        accountCancellationUI = GameMain.GetInstance().mainCanvas.transform.Find("AccountCancellationUI").gameObject;
        someUIList.Add(accountCancellationUI);
        protectionGuidelinesUI = GameMain.GetInstance().mainCanvas.transform.Find("ProtectionGuidelinesUI").gameObject;
        someUIList.Add(protectionGuidelinesUI);

        wXLoadingUI = GameMain.GetInstance().mainCanvas.transform.Find("WXLoadingUI").gameObject;
        someUIList.Add(wXLoadingUI);

        luckyTurntableUI = GameMain.GetInstance().mainCanvas.transform.Find("LuckyTurntableUI").gameObject;
        someUIList.Add(luckyTurntableUI);
        turntableCompleteUI = GameMain.GetInstance().mainCanvas.transform.Find("TurntableCompleteUI").gameObject;
        someUIList.Add(turntableCompleteUI);
        turntableRecordUI = GameMain.GetInstance().mainCanvas.transform.Find("TurntableRecordUI").gameObject;
        someUIList.Add(turntableRecordUI);
        turntableHelpUI = GameMain.GetInstance().mainCanvas.transform.Find("TurntableHelpUI").gameObject;
        someUIList.Add(turntableHelpUI);
        turntableResetUI = GameMain.GetInstance().mainCanvas.transform.Find("TurntableResetUI").gameObject;
        someUIList.Add(turntableResetUI);

        caskUI = GameMain.GetInstance().mainCanvas.transform.Find("CaskUI").gameObject;
        someUIList.Add(caskUI);

        accelerateSunUI = GameMain.GetInstance().mainCanvas.transform.Find("AccelerateSunUI").gameObject;
        someUIList.Add(accelerateSunUI);

        fruitMarketUI = GameMain.GetInstance().mainCanvas.transform.Find("FruitMarketUI").gameObject;
        someUIList.Add(fruitMarketUI);

        collectUI = GameMain.GetInstance().mainCanvas.transform.Find("CollectUI").gameObject;
        someUIList.Add(collectUI);

        appleCollectUI = GameMain.GetInstance().mainCanvas.transform.Find("AppleCollectUI").gameObject;
        someUIList.Add(appleCollectUI);

        weedingUI = GameMain.GetInstance().mainCanvas.transform.Find("WeedingUI").gameObject;
        someUIList.Add(weedingUI);

        howToPlayUI = GameMain.GetInstance().mainCanvas.transform.Find("HowToPlayUI").gameObject;
        someUIList.Add(howToPlayUI);

        receiveUI = GameMain.GetInstance().mainCanvas.transform.Find("ReceiveUI").gameObject;
        someUIList.Add(receiveUI);

        receiveCompleteUI = GameMain.GetInstance().mainCanvas.transform.Find("ReceiveCompleteUI").gameObject;
        someUIList.Add(receiveCompleteUI);

        // HelpUI is stored as its component rather than as a GameObject and is not added to
        // someUIList.
        helpUI = GameMain.GetInstance().mainCanvas.transform.Find("HelpUI").GetComponent<HelpUI>();

        guideMask = GameMain.GetInstance().mainCanvas.transform.Find("GuideMask").gameObject;

        // version 2
        homeBtn = GameMain.GetInstance().mainCanvas.transform.Find("lowBar/homeButton").gameObject;
        taskBtn = GameMain.GetInstance().mainCanvas.transform.Find("lowBar/taskButton").gameObject;
        myInfoBtn = GameMain.GetInstance().mainCanvas.transform.Find("lowBar/myButton").gameObject;
    }

    /// <summary>
    /// Checks activeSelf, the panel's own flag, so a panel switched on under an inactive parent
    /// still counts as open. It returns true at the first active panel.
    /// </summary>
    public bool HasOpenSomeUI()
    {
        foreach (var go in someUIList)
        {
            if (go.activeSelf)
            {
                return true;
            }
        }
        return false;
    }







    /// <summary>
    /// 获取奖励图片
    /// </summary>
    /// <param name="rt"></param>

    public Sprite GetRewardSprite(Constant.RewardType rt)
    {
        // Any RewardType not listed in the switch, such as ipad's neighbours added later, falls
        // back to the diamond icon.
        Sprite rewardSprite = rewardIconDiamond;
        switch (rt)
        {
            case Constant.RewardType.diamond:
                rewardSprite = rewardIconDiamond;
                break;
            case Constant.RewardType.coin:
                rewardSprite = rewardIconCoin;
                break;
            case Constant.RewardType.ipad:
                rewardSprite = rewardIconIpad;
                break;
            case Constant.RewardType.iphone:
                rewardSprite = rewardIconIphone;
                break;
            case Constant.RewardType.help:
                rewardSprite = rewardIconHelp;
                break;
            case Constant.RewardType.telephone_charge5:
                rewardSprite = rewardIconTelephoneCharge5;
                break;
            case Constant.RewardType.telephone_charge100:
                rewardSprite = rewardIconTelephoneCharge100;
                break;
        }
        return rewardSprite;
    }


    /// <summary>
    /// play turntable reward animation
    /// </summary>
    /// <param name="targetPosition"></param>
    /// <param name="onComplete"></param>
    public void PlayTurntableRewardAnimation(Constant.RewardType rt, Vector3 startPosition, Vector3 targetPosition, int amount, Action onComplete)
    {

        AudioCtrl.GetInstance().PlayRewardAudio();
        // Sets how many icons to spawn. Below 10 it is the amount itself, so 3 gives 3 icons and 0
        // or less gives none, and then onComplete is never called. From 10 to 100 it is always 5.
        // Above 100 it is amount / 100 capped at 10: 250 gives 2, 101 gives 1, 1500 gives 10.
        int total;
        if (amount < 10)
        {
            total = amount;
        }
        else if (amount > 100)
        {
            total = amount / 100;
            if (total > 10)
            {
                total = 10;
            }
        }
        else
        {
            total = 5;
        }
        // The sprite and native size are set on the prefab itself before cloning, so every clone
        // made below copies them.
        rewardPrf.GetComponent<Image>().sprite = GetRewardSprite(rt);
        rewardPrf.GetComponent<Image>().SetNativeSize();


        for (int i = 0; i < total; i++)
        {
            // Clones go under the main canvas and start within ±0.5 world units of startPosition
            // on x and y.
            var coin = Instantiate(rewardPrf, GameMain.GetInstance().mainCanvas.transform);

            coin.transform.position = startPosition + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0f);

            // Each icon waits a random 0.1–0.5 s before moving, so the icons leave one by one
            // instead of all together.
            LeanTween.delayedCall(UnityEngine.Random.Range(0.1f, 0.5f), () =>
            {
                coin.LeanMove(targetPosition, 1.0f).setEaseInBack().setOnComplete(() =>
                {
                    GameObject.DestroyImmediate(coin);
                    // All the closures capture the same total, which now counts icons still in
                    // flight. The icon that lands last brings it to 0 and fires onComplete once.
                    total -= 1;
                    if (total <= 0)
                    {
                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    }
                });
            });

        }
    }


    public Vector3 GetRewardTargetP(Constant.RewardType rt)
    {
        // Diamond is the default target. Only coin has its own target, and every other type flies
        // to the diamond counter.
        Vector3 result = GameMain.GetInstance().numInfo.transform.Find("diamondImage").position;
        switch (rt)
        {
            case Constant.RewardType.diamond:
                result = GameMain.GetInstance().numInfo.transform.Find("diamondImage").position;
                break;
            case Constant.RewardType.coin:
                result = GameMain.GetInstance().numInfo.transform.Find("coinImage").position;
                break;
            default:
                break;
        }
        return result;
    }

    public void PlayRewardAnimation(Constant.RewardType rt, Vector3 startPosition, Action onComplete)
    {
        AudioCtrl.GetInstance().PlayRewardAudio();
        // Same flow as PlayTurntableRewardAnimation but always with 5 icons, and the target comes
        // from GetRewardTargetP. total counts down as each icon lands, and onComplete runs after
        // the fifth.
        int total = 5;
        rewardPrf.GetComponent<Image>().sprite = GetRewardSprite(rt);
        rewardPrf.GetComponent<Image>().SetNativeSize();
        Vector3 target = GetRewardTargetP(rt);
        for (int i = 0; i < 5; i++)
        {
            var coin = Instantiate(rewardPrf, GameMain.GetInstance().mainCanvas.transform);

            coin.transform.position = startPosition + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0f);

            LeanTween.delayedCall(UnityEngine.Random.Range(0.1f, 0.5f), () =>
            {
                coin.LeanMove(target, 1.0f).setEaseInBack().setOnComplete(() =>
                {
                    GameObject.DestroyImmediate(coin);
                    total -= 1;
                    if (total <= 0)
                    {
                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    }
                });
            });
        }
    }



    public void OpenLuckyTurntableUI()
    {
        luckyTurntableUI.gameObject.SetActive(true);
    }


    public void CloseLuckyTurntableUI()
    {
        luckyTurntableUI.gameObject.SetActive(false);
    }



    /// <summary>
    /// Init runs before the panel is shown, as for the other reward popups.
    /// </summary>
    public void OpenTurntableCompleteUI(JSONObject rewardInfo, JSONObject plateItem)
    {
        turntableCompleteUI.GetComponent<TurntableCompleteUI>().Init(rewardInfo, plateItem);
        turntableCompleteUI.gameObject.SetActive(true);
    }


    public void CloseTurntableCompleteUI()
    {
        turntableCompleteUI.gameObject.SetActive(false);
        // The draw is over (claimed or not): the wheel reloads its counters and draws left.
        EventBus.GetInstance().Emit(EventDef.REFRESH_TURNTABLE_DATA, null);
    }

    public void OpenTurntableRecordUI()
    {
        turntableRecordUI.gameObject.SetActive(true);
    }


    public void CloseTurntableRecordUI()
    {
        turntableRecordUI.gameObject.SetActive(false);
    }


    public void OpenTurntableHelpUI()
    {
        turntableHelpUI.gameObject.SetActive(true);
    }


    public void CloseTurntableHelp()
    {
        turntableHelpUI.gameObject.SetActive(false);
    }


    public void OpenTurntableResetUI(bool canReset)
    {
        turntableResetUI.GetComponent<TurntableResetUI>().Init(canReset);
        turntableResetUI.gameObject.SetActive(true);
    }


    public void CloseTurntableResetUI()
    {
        turntableResetUI.gameObject.SetActive(false);
    }


    /// <summary>
    /// 设置
    /// </summary>
    public void OpenSettingUI()
    {
        settingUI.gameObject.SetActive(true);
    }
    public void CloseSettingUI()
    {
        settingUI.gameObject.SetActive(false);
    }


    /// <summary>
    /// 用户协议
    /// </summary>
    public void OpenUserAgreementUI()
    {
        userAgreementUI.gameObject.SetActive(true);
    }
    public void CloseUserAgreementUI()
    {
        userAgreementUI.gameObject.SetActive(false);
    }


    /// <summary>
    /// 隐私政策PrivacyPolicyUI
    /// </summary>
    public void OpenPrivacyPolicyUI()
    {
        privacyPolicyUI.gameObject.SetActive(true);
    }

    public void ClosePrivacyPolicyUI()
    {
        privacyPolicyUI.gameObject.SetActive(false);
    }


    /// <summary>
    /// 账号清除AccountCancellationUI
    /// </summary>
    public void OpenAccountCancellationUI()
    {
        accountCancellationUI.gameObject.SetActive(true);
    }

    public void CloseAccountCancellationUI()
    {
        accountCancellationUI.gameObject.SetActive(false);
    }


    /// <summary>
    /// 防沉迷
    /// </summary>
    public void OpenProtectionGuidelinesUI()
    {
        // Stores 1 under this PlayerPrefs key each time the panel is opened, before it is shown.
        PlayerPrefs.SetInt("showdProtocol", 1);
        protectionGuidelinesUI.gameObject.SetActive(true);
    }
    public void CloseProtectionGuidelinesUI()
    {
        protectionGuidelinesUI.gameObject.SetActive(false);
    }


    /// <summary>
    /// Ad授权
    /// </summary>
    public void OpenTaskADAuthorityUI()
    {
        // When GameMain.isApprove is true this panel is never shown. The task-special, my-info and
        // red-envelope openers use the same check.
        if (GameMain.GetInstance().isApprove)
        {
            return;
        }
        taskADAuthorityUI.SetActive(true);
    }
    public void CloseTaskADAuthorityUI()
    {
        taskADAuthorityUI.SetActive(false);
    }


    /// <summary>
    /// 微信LoadingUI
    /// </summary>
    public void OpenWXLoadingUI()
    {
        wXLoadingUI.SetActive(true);
    }
    public void CloseWXLoadingUI()
    {
        wXLoadingUI.SetActive(false);
    }



    /// <summary>
    /// 任务减法UI
    /// </summary>
    public void OpenTaskSpecialUI(JSONObject taskInfo)
    {
        if (GameMain.GetInstance().isApprove)
        {
            return;
        }
        // Init gets the task data before the panel is activated, so its content is ready on the
        // first visible frame.
        taskSpecialUI.GetComponent<TaskSpecialUI>().Init(taskInfo);
        taskSpecialUI.SetActive(true);
    }
    public void CloseTaskSpecialUI()
    {
        taskSpecialUI.SetActive(false);
    }

    /// <summary>
    /// 加载界面
    /// </summary>
    public void OpenLoadingUI()
    {
        loadingUI.SetActive(true);
    }
    public void CloseLoadingUI()
    {
        loadingUI.SetActive(false);
    }

    public void SetLoadingProgress(float p)
    {
        // GetComponentInChildren searches the loading panel and its active children and takes the
        // first Slider it finds.
        loadingUI.transform.GetComponentInChildren<Slider>().value = p;
    }






    /// <summary>
    /// 打开关闭 菜单控制
    /// </summary>
    private void CloseCurrentMenu()
    {
        // Dispatches on the stored tab and clears that page and its button sprite. A value that
        // matches no tab closes nothing.
        switch (currentMenuStatus)
        {
            case (int)MenuStatus.HOME:
                CloseHomeUI();
                break;
            case (int)MenuStatus.TASK:
                CloseTaskUI();
                break;
            case (int)MenuStatus.MYINFO:
                CloseMyInfoUI();
                break;
            default:
                return;
        }
    }


    public void OpenTaskUI()
    {
        // The current tab is closed first. Opening the tab that is already open therefore hides it
        // and shows it again, and its button ends in the highlighted sprite.
        CloseCurrentMenu();
        taskUI.SetActive(true);
        currentMenuStatus = (int)MenuStatus.TASK;
        taskBtn.GetComponent<Image>().sprite = taskBtnImgH;
    }
    public void CloseTaskUI()
    {
        taskUI.SetActive(false);
        taskBtn.GetComponent<Image>().sprite = taskBtnImgL;
    }
    public void OpenHomeUI()
    {
        CloseCurrentMenu();
        gameMenuUI.SetActive(true);
        currentMenuStatus = (int)MenuStatus.HOME;
        homeBtn.GetComponent<Image>().sprite = homeBtnImgH;
    }

    public void CloseHomeUI()
    {
        gameMenuUI.SetActive(false);
        homeBtn.GetComponent<Image>().sprite = homeBtnImgL;
    }

    public void OpenMyInfoUI()
    {
        // The isApprove check comes before CloseCurrentMenu, so when it is true the current tab
        // stays open and currentMenuStatus does not change.
        if (GameMain.GetInstance().isApprove)
        {
            return;
        }
        CloseCurrentMenu();
        myInfoUI.SetActive(true);
        // The event is raised after the page is activated, so listeners on the page react while it
        // is active.
        EventBus.GetInstance().Emit(EventDef.REFRESH_CASH_DATA);
        currentMenuStatus = (int)MenuStatus.MYINFO;
        myInfoBtn.GetComponent<Image>().sprite = myInfoBtnImgH;
    }

    public void CloseMyInfoUI()
    {
        myInfoUI.SetActive(false);
        myInfoBtn.GetComponent<Image>().sprite = myInfoBtnImgL;
    }

    public void OpenWithdrawalsRecordUI()
    {
        withdrawalsRecordUI.gameObject.SetActive(true);
    }
    public void CloseWithdrawalsRecordUI()
    {
        withdrawalsRecordUI.SetActive(false);
    }

    public void OpenRedEnvelopeUI()
    {
        if (GameMain.GetInstance().isApprove)
        {
            return;
        }
        redEnvelopeUI.GetComponent<RedEnvelopeUI>().Init();
        redEnvelopeUI.SetActive(true);
    }
    public void CloseRedEnvelopeUI()
    {
        redEnvelopeUI.SetActive(false);
    }



    public void OpenCaskUI()
    {
        caskUI.SetActive(true);
    }

    public void CloseCaskUI()
    {
        caskUI.SetActive(false);
    }

    public void OpenAccelerateSunUI()
    {
        accelerateSunUI.SetActive(true);
    }
    public void CloseAccelerateSunUI()
    {
        accelerateSunUI.SetActive(false);
    }

    public void OpenFruitMarketUI()
    {
        JSONObject requestJo = new JSONObject();
        // The panel opens only after the server replies. On failure a toast tells why.
        MySentManager.GetInstance().PostRequest("game/market/info", requestJo,
          delegate (JSONObject jo)
          {
              // Only the "data" field of the reply is used.
              jo = jo["data"];


              var fruitMarketUIParams = FruitMarketUI.GetParamsInstance();
              // JsonUtility matches the JSON field names against the FruitMarketUIParams fields,
              // so fields with no match are skipped. The value from GetParamsInstance is replaced
              // here.
              fruitMarketUIParams = JsonUtility.FromJson<FruitMarketUI.FruitMarketUIParams>(jo.ToString());
              fruitMarketUI.GetComponent<FruitMarketUI>().Init(fruitMarketUIParams);
              fruitMarketUI.SetActive(true);
          },
          delegate (string error)
          {
              OpenToastUI(error);
          }
        );

    }


    /// <summary>
    /// collect
    /// </summary>
    /// <param name="_p"></param>
    public void OpenCollectUI(CollectUI.UIParams _p)
    {
        Debug.Log("--------------OpenCollectUI collectNum " + _p.collectNum);
        collectUI.GetComponent<CollectUI>().Init(_p);
        collectUI.SetActive(true);
    }

    public void CloseCollectUI()
    {
        collectUI.SetActive(false);
    }


    public void CloseFruitMarketUI()
    {
        fruitMarketUI.SetActive(false);
    }


    /// <summary>
    /// AppleCollectUI
    /// </summary>
    /// <param name="_p"></param>
    public void OpenAppleCollectUI(AppleCollectUI.UIParams _p)
    {
        Debug.Log("--------------OpenAppleCollectUI collectNum ");
        appleCollectUI.GetComponent<AppleCollectUI>().Init(_p);
        appleCollectUI.SetActive(true);
    }

    public void CloseAppleCollectUI()
    {
        appleCollectUI.SetActive(false);
    }




    /// <summary>
    /// receiveUI
    /// </summary>

    public void OpenReceiveUI(JSONObject jo, string uiType, Action<ReceiveUI.DoReceiveType> m_disableHandler = null)
    {
        // The optional handler is passed to ReceiveUI.Init unchanged, and it may be null.
        receiveUI.GetComponent<ReceiveUI>().Init(jo, uiType, m_disableHandler);
        receiveUI.SetActive(true);

    }

    public void CloseReceiveUI()
    {
        receiveUI.SetActive(false);
    }


    public void OpenReceiveCompleteUI(JSONObject jo)
    {
        receiveCompleteUI.GetComponent<ReceiveCompleteUI>().Init(jo);

        receiveCompleteUI.SetActive(true);

    }

    public void CloseReceiveCompleteUI()
    {
        receiveCompleteUI.SetActive(false);
    }


    /// <summary>
    /// 除草
    /// </summary>
    public void OpenWeedingUI()
    {
        weedingUI.SetActive(true);
    }


    public void CloseWeedingUI()
    {
        weedingUI.SetActive(false);
    }

    /// <summary>
    /// 玩法UI
    /// </summary>
    public void OpenHowToPlayUI()
    {
        howToPlayUI.SetActive(true);
    }

    public void CloseHowToPlayUI()
    {
        howToPlayUI.SetActive(false);
    }






    /// <summary>
    /// toast UI
    /// </summary>
    public void OpenToastUI(string msg, string title = "")
    {
        // Each call creates a new toast under the main canvas, so toasts can stack. CloseToastUI
        // destroys the one passed to it.
        var ui = Instantiate(toastUIPrf, GameMain.GetInstance().mainCanvas.transform);
        ui.GetComponent<ToastUI>().Init(msg, title);
    }
    public void CloseToastUI(GameObject obj)
    {
        Destroy(obj);
    }


    /// <summary>
    /// events handlers
    /// </summary>
    public class Handlers
    {
        /// <summary>
        /// Set by AddStaticListener and never read inside this class.
        /// </summary>
        private string key;
        public JSONObject data;
        public string type;
        public System.Action<string> successCallback;
        public System.Action<string> failCallback;

        /// <summary>
        /// A null successCallback makes this a no-op. ErrorInvoke treats failCallback the same way.
        /// </summary>
        public void Invoke(string data)
        {
            if (successCallback != null)
            {
                successCallback(data);
            }              
        }

        public void ErrorInvoke(string error)
        {
            if (failCallback != null)
            {
                failCallback(error);
            }
        }

        public static void InvokeKeyAndRemove(string key, string data = null)
        {
            Handlers handlers;
            // An unknown key is ignored. The entry is removed before its callback runs, so the
            // callback may register the same key again.
            if (eventDictionary.TryGetValue(key, out handlers))
            {
                // Removing the entry before calling it makes this a one-shot listener: a second
                // call with the same key finds nothing.
                eventDictionary.Remove(key);
                handlers.Invoke(data);
            }
        }

        /// <summary>
        /// Unlike InvokeKeyAndRemove, this leaves the entry in place, so the callback can fire
        /// again on later calls with the same key.
        /// </summary>
        public static void InvokeKey(string key, string data = null)
        {
            Handlers handlers;
            if (eventDictionary.TryGetValue(key, out handlers))
            {
                handlers.Invoke(data);
            }
        }

        /// <summary>
        /// Dictionary.Remove returns false for an unknown key and does not throw, so calling this
        /// twice is harmless.
        /// </summary>
        public static void RemoveListener(string key)
        {        
            eventDictionary.Remove(key);
        }

        /// <summary>
        /// data is optional. When given, it is kept on the entry and its "type" field, if present,
        /// is copied into type as a string.
        /// </summary>
        public static void AddStaticListener(string tempKey, System.Action<string> successCb, System.Action<string> failCb, JSONObject data = null)
        {
            Debug.Log("-----------------  AddStaticListener  " + tempKey);
            Handlers handlers = new Handlers();
            if (data != null)
            {
                handlers.data = data;
                if (data.HasField("type"))
                {
                    handlers.type = data["type"].str;
                }               
            }
            handlers.key = tempKey;
            handlers.successCallback = successCb;
            handlers.failCallback = failCb;

            // Dictionary.Add throws ArgumentException if the key is already present, so a key must
            // be removed or fired with InvokeKeyAndRemove before it is registered again.
            eventDictionary.Add(tempKey, handlers);

        }

    }

}
