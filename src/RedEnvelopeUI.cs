/*
 * Runs a red-envelope popup with two states, intact and opened, chosen by the packet type stored
 * on GameMain. Awake stores a static instance for GetInstance. Init resets to the intact state and
 * configures it by type. Type 1 puts GameMain's shared hand object on the open button and pulses
 * it, type 2 shows the figure and the close button, and type 0 only logs. Opening hides the intact
 * view, stops the hand and shows the opened view, whose buttons also depend on the type.
 * SetRedEnvelope fills the two amount texts and is separate from Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class RedEnvelopeUI : MonoBehaviour
{
    private static RedEnvelopeUI instance;
    public GameObject intactUI;//完好之前UI
    public GameObject disassembledUI;//被拆开后的UI
    public GameObject playerImage;//小人图

    public Text rewardCoinNumText;//奖励红包数量
    public Text hadCoinNumText;//拥有红包数量（已经提现的总数量）

    public Button continueBtn;//继续按钮
    public Button withdrawalsNowBtn;//现在提现按钮
    public Button openREBtn;//拆开红包
    public Button closeREBtn;//关闭红包界面

    // Start is called before the first frame update
    void Start()
    {
        continueBtn.onClick.AddListener(() =>
        {
            OnClickContinueBtn();
        });
        withdrawalsNowBtn.onClick.AddListener(() =>
        {
            OnClickWithdrawalsNowBtn();
        });
        openREBtn.onClick.AddListener(() =>
        {
            OnClickOpenREBtn();
        });
        closeREBtn.onClick.AddListener(() =>
        {
            OnClickCloseREBtn();
        });

    }

    void Awake()
    {
        // The most recent Awake wins; GetInstance returns null until an instance has woken.
        instance = this;

    }

    public static RedEnvelopeUI GetInstance()
    {
        return instance;
    }

    #region 功能
    //继续按钮
    void OnClickContinueBtn()
    {
        transform.gameObject.SetActive(false);

    }

    //测试界面现在提现按钮
    void OnClickWithdrawalsNowBtn()
    {
        transform.gameObject.SetActive(false);
        GameCtrl.GetInstance().OpenMyInfoUI();//进入个人界面可以提现
    }

    //拆开红包按钮
    void OnClickOpenREBtn()
    {
        DoOpenRE();
    }

    /// <summary>
    /// 拆开红包
    /// </summary>
    public void DoOpenRE()
    {
        CloseIntactUI();
        OpenDisassembledUI();
    }

    //关闭红包界面按钮
    void OnClickCloseREBtn()
    {
        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置红包
    /// </summary>
    public void SetRedEnvelope(JSONObject jo)
    {
        Debug.Log("--------------------- SetRedEnvelope  jo " + jo);
        // Invariant culture makes "12.5" parse the same on every device locale, and "F2" shows it
        // as "12.50" before the unit.
        hadCoinNumText.text = float.Parse(jo["my"]["amount"].ToString(), System.Globalization.CultureInfo.InvariantCulture).ToString("F2") + "(元)";
        // The reward count is the raw text of the "diamond" field with an "x" prefix.
        rewardCoinNumText.text = "x" + jo["reward"]["diamond"].ToString();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        OpenIntactUI();//完好之前UI
        // This call also stops and hides the shared hand, so it has to run before the switch; if
        // it ran after, type 1 would lose its pointer.
        CloseDisassembledUI();//被拆开后的UI

        // Types other than 0, 1 and 2 match no case and leave the figure and close button as they
        // were.
        int type = GameMain.GetInstance().redPacketData.type;
        switch (type)
        {
            case 0://无
                Debug.Log(" 无红包" + GameMain.GetInstance().redPacketData.type);
                break;
            case 1://newPlayerHr 新手红包
                Debug.Log(" 新手红包" + GameMain.GetInstance().redPacketData.type);
                GameObject hand = GameMain.GetInstance().hand;
                Vector2 handSize = hand.GetComponent<RectTransform>().sizeDelta;
                hand.SetActive(true);
                // Reparenting draws the hand inside this popup; it is first placed on the button
                // in world space, then shifted.
                hand.transform.parent = transform;
                hand.transform.position = openREBtn.transform.position;
                // The shift is one hand width right and one hand height down in local units: a 100
                // by 80 hand moves by (+100, -80).
                hand.transform.localPosition += new Vector3(handSize.x, -handSize.y);
                playerImage.SetActive(false);
                // The pulse repeats until the packet is opened; CloseIntactUI cancels it and hides the hand.
                LeanTween.scale(GameMain.GetInstance().hand, Vector3.one * 1.3f, 0.5f).setRepeat(-1).setOnComplete(() => {

                });
                // A type 1 packet has no close in its intact state, so it can only be opened.
                closeREBtn.gameObject.SetActive(false);
                break;
            case 2://ad 广告红包
                Debug.Log(" 广告红包" + GameMain.GetInstance().redPacketData.type);
                playerImage.SetActive(true);
                closeREBtn.gameObject.SetActive(true);
                break;
        }
    }


    /// <summary>
    /// 打开完好红包UI
    /// </summary>
    private void OpenIntactUI()
    {
        Debug.Log("---------OpenIntactUI");
        intactUI.SetActive(true);
    }

    /// <summary>
    /// 关闭完好红包UI
    /// </summary>
    private void CloseIntactUI()
    {
        Debug.Log("---------CloseIntactUI");
        intactUI.SetActive(false);
        // The hand is stopped and hidden for every type, because the shared object may still be
        // pulsing from type 1.
        LeanTween.cancel(GameMain.GetInstance().hand);
        GameMain.GetInstance().hand.SetActive(false);
    }

    /// <summary>
    /// 打开拆开红包UI
    /// </summary>
    private void OpenDisassembledUI()
    {
        Debug.Log("---------OpenDisassembledUI");

        //根据红包类型设置按钮状况
        if (GameMain.GetInstance().redPacketData.type == 1)
        {
            withdrawalsNowBtn.gameObject.SetActive(true);
            continueBtn.gameObject.SetActive(false);
        }
        else
        {
            withdrawalsNowBtn.gameObject.SetActive(false);
            continueBtn.gameObject.SetActive(true);
        }

        disassembledUI.SetActive(true);
    }

    /// <summary>
    /// 关闭拆开红包UI
    /// </summary>
    private void CloseDisassembledUI()
    {
        Debug.Log("---------CloseDisassembledUI");
        disassembledUI.SetActive(false);
        LeanTween.cancel(GameMain.GetInstance().hand);
        GameMain.GetInstance().hand.SetActive(false);
    }



    #endregion

    // Update is called once per frame
    void Update()
    {

    }
}
