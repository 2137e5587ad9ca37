/*
 * Runs a persisted tutorial as a step machine. CheckHelp is the single entry point: it saves the
 * step, picks the object to point at, shows or hides the HUD counters, then opens the step's info
 * panel, hand pointer and guide mask. Steps advance in three ways: a tap on the info background
 * (Step1 and Step9), a game action reported back through CheckHelp with the next step, or a timed
 * or animation callback (Step5, Step8). Step10 posts a finish request and moves to HelpOver on
 * success. Init must run first, because it sets the static instance and takes the hand object from
 * GameMain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HelpUI : MonoBehaviour
{
    /// <summary>
    /// The step is stored in PlayerPrefs as an int (HelpStep1 = 0 … HelpStep10 = 9, HelpOver = 10),
    /// so reordering or inserting members changes what a saved value means.
    /// </summary>
    public enum HelpState //帮助步骤
    {
        HelpStep1,
        HelpStep2,
        HelpStep3,
        HelpStep4,
        HelpStep5,
        HelpStep6,
        HelpStep7,
        HelpStep8,
        HelpStep9,
        HelpStep10,
        HelpOver,
    }


    static HelpUI instance;
    public GameObject hand;
    static HelpState stepNum;
    /// <summary>
    /// Every read reloads the step from the PlayerPrefs key "helpStepNum", defaulting to HelpStep1,
    /// and every write saves it, so progress survives restarts; stepNum only mirrors the last value
    /// read or written.
    /// </summary>
    public static HelpState StepNum { 
        get {
            stepNum = (HelpState)PlayerPrefs.GetInt("helpStepNum",(int)HelpState.HelpStep1);
            return stepNum;
        } set {
            PlayerPrefs.SetInt("helpStepNum",(int)value);
            stepNum = value;
        } 
    }
    [HideInInspector]
    public TextAsset treeGuideData1;

    public GameObject helpInfoGroup;
    public HelpInfoPanel[] helpInfoPanelArray;
    HelpInfoPanel lastOpenHelpInfoPanel;
    public Button helpInfoGroupBgBtn;

    public GameObject shieldBg;

    private const string TITLE_TEXT_COLOR = "FD9927";
    private const string TITLE_FONT_SIZE = "40";
    private const string INFO_FONT_SIZE = "31";

    List<string> helpStrList = new List<string>();

    /// <summary>
    /// Returns null until Init has run on some HelpUI.
    /// </summary>
    public static HelpUI GetInstance() {
        return instance;
    }


    public void Init()
    {
        instance = this;
        hand = GameMain.GetInstance().hand;
        //手动关闭界面
        helpInfoGroupBgBtn.onClick.AddListener(OnClickHelpInfoPanelBg);
       
    }


    /// <summary>
    /// Panel i gets element i of jo["help_info"], so that array needs at least as many entries as
    /// helpInfoPanelArray.
    /// </summary>
    public void SetHelpData(JSONObject jo) {
        for (int i = 0; i < helpInfoPanelArray.Length; i++)
        {
            helpInfoPanelArray[i].SetData(jo["help_info"][i]);
        }
    }

    /// <summary>
    /// Only Step1 and Step9 advance from a background tap, and those are the steps that enable
    /// helpInfoGroupBgBtn. StepNum++ reads, increments and saves the step, so Step1 goes to Step2
    /// and Step9 goes to Step10, which sends the finish request.
    /// </summary>
    void OnClickHelpInfoPanelBg() {
        Debug.Log("------------------  OnClickHelpInfoPanelBg ");
        if (StepNum == HelpState.HelpStep1 || StepNum == HelpState.HelpStep9)
        {
            StepNum++;
            CheckHelp(StepNum);
        }
    }

    public void OpenShieldBg() {
        shieldBg.SetActive(true);
    }

    public void CloseShieldBg() {
        shieldBg.SetActive(false);
    }



    /// <summary>
    /// Cancels every tween on the hand, including the endlessly repeating pulse that the pointing
    /// steps start.
    /// </summary>
    public void CloseHand() {
        LeanTween.cancel(hand);
        hand.SetActive(false);
        GameCtrl.GetInstance().guideMask.SetActive(false);
    }



    public void CloseHelpInfoGroup() {
        
        helpInfoGroup.SetActive(false);
        
    }

    public void CloseGuideMask()
    {
        GameCtrl.GetInstance().guideMask.SetActive(false);
    }

    //关闭新手引导
    public void CloseALL() {

        CloseHand();
        CloseHelpInfoGroup();
        CloseGuideMask();

    }

    /// <summary>
    /// Hides the previously opened panel first so that only one panel is visible; CheckHelp passes
    /// ids 0 to 6.
    /// </summary>
    void OpenHelpInfoPanel(int id) {
        if(lastOpenHelpInfoPanel != null)
        {
            lastOpenHelpInfoPanel.gameObject.SetActive(false);
        }
        helpInfoPanelArray[id].gameObject.SetActive(true);
        lastOpenHelpInfoPanel = helpInfoPanelArray[id];
        
    }

    /// <summary>
    /// For steps 2, 3, 4, 6 and 7 the target is always looked up in the first switch, which
    /// replaces m_target1. The other steps never read target1.
    /// </summary>
    public void CheckHelp(HelpState step, GameObject m_target1 = null, GameObject m_target2 = null) {
        Debug.Log("------------------CheckHelp stap "+ step);
        var target1 = m_target1;
        StepNum = step;
        switch (StepNum) {
            case HelpState.HelpStep2:
                target1 = GameMain.GetInstance().waterDrop[0].gameObject;
                break;
            case HelpState.HelpStep3:
                target1 = GameMain.GetInstance().sunHeap[0].gameObject;
                break;
            case HelpState.HelpStep4:
                target1 = GameMain.GetInstance().accelerateSunBtn.gameObject;
                break;

            case HelpState.HelpStep6:
                target1 = GameMain.GetInstance().appleArray[4].gameObject;
                break;

            case HelpState.HelpStep7:
                target1 = GameCtrl.GetInstance().appleCollectUI.GetComponent<AppleCollectUI>().sellBtn.gameObject;
                break;
        }

        // numInfo and cutGrassBtn stay hidden up to Step7 and reappear from Step8 on, including
        // HelpOver.
        switch (StepNum)
        {
            case HelpState.HelpStep1:
            case HelpState.HelpStep2:
            case HelpState.HelpStep3:
            case HelpState.HelpStep4:
            case HelpState.HelpStep5:
            case HelpState.HelpStep6:
            case HelpState.HelpStep7:
                GameMain.GetInstance().numInfo.SetActive(false);
                GameMain.GetInstance().cutGrassBtn.gameObject.SetActive(false);
                break;
            case HelpState.HelpStep8:
            case HelpState.HelpStep9:
            case HelpState.HelpStep10:
            case HelpState.HelpOver:
                GameMain.GetInstance().numInfo.SetActive(true);
                GameMain.GetInstance().cutGrassBtn.gameObject.SetActive(true);
                break;
        }

        switch (StepNum)
        {
            //水滴
            case HelpState.HelpStep1:
                helpInfoGroup.SetActive(true);
                OpenHelpInfoPanel(0);
                // The background button is enabled only here and at Step9, because a background
                // tap is how these two steps advance.
                helpInfoGroupBgBtn.gameObject.SetActive(true);

                GameMain.GetInstance().waterHole.numText.text = "";
                break;

            //点击水坑
            case HelpState.HelpStep2:
                helpInfoGroup.SetActive(true);
                OpenHelpInfoPanel(1);
                helpInfoGroupBgBtn.gameObject.SetActive(false);

                hand.SetActive(true);

                // The hand is offset from the target's pivot in the target's own local space,
                // scaled from its RectTransform size. For a 100×80 target the local point is (110,
                // -88), and TransformPoint turns it into a world position.
                float t1W = target1.GetComponent<RectTransform>().sizeDelta.x;
                float t1H = target1.GetComponent<RectTransform>().sizeDelta.y;
                Vector3 v1 = target1.transform.TransformPoint(Vector3.right * t1W * 1.1f + Vector3.down * t1H * 1.1f);

                hand.transform.position = v1;

                // setRepeat(-1) loops the pulse with no end, so only CloseHand stops it.
                LeanTween.scale(hand, Vector3.one * 1.2f, 1.7f).setRepeat(-1);
                GameCtrl.GetInstance().guideMask.SetActive(true);
                // The guide mask receives the step number and the target's Image.
                GameCtrl.GetInstance().guideMask.GetComponent<Guide>().ShowHelp(2, target1.GetComponent<Image>());

                break;

            //点击太阳
            case HelpState.HelpStep3:

                helpInfoGroup.SetActive(true);
                OpenHelpInfoPanel(2);
                helpInfoGroupBgBtn.gameObject.SetActive(false);

                GameMain.GetInstance().waterHole.GetComponent<Image>().sprite = GameMain.GetInstance().waterHole.WaterHoleSArray[1];
                //HUD 操作引导
                hand.SetActive(true);
                float t11W = target1.GetComponent<RectTransform>().sizeDelta.x;
                float t11H = target1.GetComponent<RectTransform>().sizeDelta.y;
                // The offset is half the size here, so a 60×60 target gives the local point (30,
                // -30).
                Vector3 v11 = target1.transform.TransformPoint(Vector3.right * t11W * 0.5f + Vector3.down * t11H * 0.5f);

                hand.transform.position = v11;

                LeanTween.scale(hand, Vector3.one * 1.2f, 1.7f).setRepeat(-1);
                GameCtrl.GetInstance().guideMask.SetActive(true);
                GameCtrl.GetInstance().guideMask.GetComponent<Guide>().ShowHelp(3, target1.GetComponent<Image>());

                break;

            //点击小太阳
            case HelpState.HelpStep4:

                helpInfoGroup.SetActive(true);
                OpenHelpInfoPanel(3);
                helpInfoGroupBgBtn.gameObject.SetActive(false);

                //加速生长引导
                hand.SetActive(true);

                float t21W = target1.GetComponent<RectTransform>().sizeDelta.x;
                float t21H = target1.GetComponent<RectTransform>().sizeDelta.y;
                // The negative x offset puts the hand to the left of the pivot. The scale (-1, 1,
                // 1) on the next lines mirrors the hand, and the pulse multiplies that scale, so
                // the mirror holds at (-1.2, 1.2, 1.2).
                Vector3 v21 = target1.transform.TransformPoint(Vector3.right * t21W *-0.5f  + Vector3.down * t21H * 0.5f);

                hand.transform.position = v21;
                hand.transform.localScale = new Vector3(-1,1,1);
                LeanTween.scale(hand, hand.transform.localScale * 1.2f, 1.7f).setRepeat(-1);
                GameCtrl.GetInstance().guideMask.SetActive(true);
                GameCtrl.GetInstance().guideMask.GetComponent<Guide>().ShowHelp(4, target1.GetComponent<Image>());

                break;
            //框框时间到下一个状态正式苹果
            case HelpState.HelpStep5:
                // The shield stays up while the apples grow, so taps are blocked until Step6 takes
                // over.
                OpenShieldBg();
                // Every apple gets tickCount growth ticks, one second apart, at 0s, 1s, 2s and 3s.
                float tickInterval = 1f;
                int tickCount = 4;
                for (int i = 0; i < GameMain.GetInstance().appleArray.Length; i++)
                {
                    // n copies i on each pass. The lambdas run later, and capturing the shared
                    // loop variable would make every one of them read appleArray.Length and index
                    // past the end.
                    int n = i;
                    for (int y = 0; y < tickCount; y++)
                    {
                        LeanTween.delayedCall(tickInterval * y, () => {
                            GameMain.GetInstance().appleArray[n].GrowChangeState();
                        });
                    }
                }

                // Fires at 1 × 4 + 0.5 = 4.5 s, after the last growth tick at 3 s.
                LeanTween.delayedCall(tickInterval * tickCount + 0.5f, () => {
                    GetInstance().CloseShieldBg();
                    GetInstance().CheckHelp(HelpState.HelpStep6);
                });
                break;

            //点击苹果
            case HelpState.HelpStep6:

                helpInfoGroup.SetActive(true);
                OpenHelpInfoPanel(4);
                helpInfoGroupBgBtn.gameObject.SetActive(false);

                //HUD 操作引导
                hand.SetActive(true);
                float t31W = target1.GetComponent<RectTransform>().sizeDelta.x;
                float t31H = target1.GetComponent<RectTransform>().sizeDelta.y;
                Vector3 v31 = target1.transform.TransformPoint(Vector3.right * t31W * 0.5f + Vector3.down * t31H * 0.5f);

                hand.transform.position = v31;
                // Resets the mirrored scale left by Step4, so the hand points the normal way
                // again.
                hand.transform.localScale = Vector3.one;
                LeanTween.scale(hand, hand.transform.localScale * 1.2f, 1.7f).setRepeat(-1);
                GameCtrl.GetInstance().guideMask.SetActive(true);
                GameCtrl.GetInstance().guideMask.GetComponent<Guide>().ShowHelp(6, target1.GetComponent<Image>());

                break;

            //收获苹果UI
            case HelpState.HelpStep7:                

                helpInfoGroup.SetActive(true);
                OpenHelpInfoPanel(5);

                // The shield blocks input during the 1 s delay while appleCollectUI opens; the
                // hand and mask appear only when the delay ends.
                OpenShieldBg();
                GameCtrl.GetInstance().appleCollectUI.SetActive(true);
                helpInfoGroupBgBtn.gameObject.SetActive(false);
                //出背包界面
                float t41W = target1.GetComponent<RectTransform>().sizeDelta.x;
                float t41H = target1.GetComponent<RectTransform>().sizeDelta.y;

                LeanTween.delayedCall(1f, () => {
                    CloseShieldBg();
                    hand.SetActive(true);

                    v1 = target1.transform.TransformPoint(Vector3.right * t41W * 0.5f + Vector3.down * t41H * 0.5f);
                    hand.transform.position = v1;

                    hand.transform.localScale = Vector3.one;
                    LeanTween.scale(hand, hand.transform.localScale * 1.2f, 1.7f).setRepeat(-1);
                    GameCtrl.GetInstance().guideMask.GetComponent<Guide>().ShowHelp(7, target1.GetComponent<Image>());
                    GameCtrl.GetInstance().guideMask.SetActive(true);
                });
                break;

            //收获苹果动画
            case HelpState.HelpStep8:
                //出星星
                GameCtrl.GetInstance().appleCollectUI.SetActive(false);
                OpenShieldBg();

                // A fixed 100 feeds both the coin counter jump and the floating add-coin text.
                var price = 100f;

                // Apple 4 is the apple Step6 pointed at. It is hidden, its position starts the fly
                // effect, and the nested callbacks chain the counter jump, the add-coin text, then
                // Step9.
                var tempApple = GameMain.GetInstance().appleArray[4];
                tempApple.gameObject.SetActive(false);
                EffectsManager.GetInstance().PlayFlyAppleOrCoin( tempApple.transform.position, true, () =>
                {

                    GameMain.GetInstance().PlayCoinNumTextJumpAnimation((decimal)price);
                    EffectsManager.GetInstance().PlayAddCoinTextEffect(tempApple.transform, price, () =>
                    {
                        CloseShieldBg();
                        HelpUI.GetInstance().CheckHelp(HelpState.HelpStep9);
                    });

                });



                break;
            
            //收获店铺
            case HelpState.HelpStep9:

                helpInfoGroup.SetActive(true);
                OpenHelpInfoPanel(6);
                // The background tap here moves on to Step10.
                helpInfoGroupBgBtn.gameObject.SetActive(true);

                break;

            //完成教程
            case HelpState.HelpStep10:

                print("------------------------HelpOver ");
                // On error the flow returns to Step9, whose background tap sends this request
                // again.
                MySentManager.GetInstance().PostRequest("game/tutorial/finish", new JSONObject(), (jo) =>
                {
                    print("------------------------HelpOver TUTORIAL_FINISH jo " + jo);
                    EventBus.GetInstance().Emit(EventDef.HELP_OVER, jo);

                    // This call saves HelpOver and closes the guide. Its own trailing
                    // RefreshAllUI(null) runs before the RefreshAllUI(jo) below, so the server
                    // response is applied last.
                    CheckHelp(HelpState.HelpOver);

                    Debug.Log("---------------------TUTORIAL_FINISH---jo"+jo);
                    //务发和任务刷新
                    GameMain.GetInstance().RefreshAllUI(jo);

                }, (error) =>
                {
                    Debug.LogError("-------------------TUTORIAL_FINISH error " + error);
                    CheckHelp(HelpState.HelpStep9);
                });

                break;

            //引导结束
            case HelpState.HelpOver:
                // HelpOver stays saved, so later reads of StepNum keep returning it.
                CloseALL();
                break;
        }

        // This runs on every step; GameMain reloads the tree only once the tutorial is over.
        GameMain.GetInstance().RefreshAllUI(null);

    }

}
