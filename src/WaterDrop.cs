/*
 * Keeps one collectable water drop whose amount is saved in PlayerPrefs. AddWater fills it up to a
 * cap and then resizes and shows or hides it. A click either plays the tutorial step or asks the
 * server for collect info. A click then opens the collect dialog, and on success empties the drop
 * and flies it into the water hole. Both click paths call Clear before the fly animation starts,
 * so the saved amount is already zero when the drop reaches the hole.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaterDrop : MonoBehaviour
{
    public Image icon;
    /// <summary>
    /// Upper bound for the stored amount, set through Init and used as the clamp limit and scale
    /// ratio in AddWater.
    /// </summary>
    public float waterDropMassNumMAX;
    /// <summary>
    /// Cache only; the property overwrites it from PlayerPrefs on every read.
    /// </summary>
    float waterDropMassNum;

    public Text numText;

    /// <summary>
    /// The storage key is built from the sibling index, so the value belongs to the drop's position
    /// under its parent. A drop moved to another index reads that slot's value, and an unsaved slot
    /// reads 0.
    /// </summary>
    public float WaterDropMassNum
    {
        get
        {
            waterDropMassNum = PlayerPrefs.GetFloat("waterDropMassNum" + transform.GetSiblingIndex(), 0);
            return waterDropMassNum;
        }
        set
        {
            PlayerPrefs.SetFloat("waterDropMassNum" + transform.GetSiblingIndex(), value);
            waterDropMassNum = value;
        }
    }

    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            OnClickWaterDrop();
        });
    }

    void OnClickWaterDrop()
    {
        // During tutorial step 2 no request is sent. The drop is emptied and flown to the hole,
        // and the tutorial moves to step 3 when the animation ends.
        if (HelpUI.StepNum == HelpUI.HelpState.HelpStep2)
        {
            HelpUI.GetInstance().CloseALL();
            // The shield stays up until the fly animation ends, when its callback closes it.
            HelpUI.GetInstance().OpenShieldBg();
            transform.gameObject.SetActive(false);
            // Both positions are captured before Clear and the animation, which uses them as start
            // and end points.
            Vector3 oldPos = this.transform.position;
            Vector3 holePos = GameMain.GetInstance().waterHole.transform.position;
            Clear();
            EffectsManager.GetInstance().DropJumpToHole(transform.localScale, oldPos, holePos, () =>
            {
                HelpUI.GetInstance().CloseShieldBg();
                HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep3, null, null);
            });
        }
        else
        {
            GameMain.GetInstance().waterLauncher.CloseWaterBubbleTips();
            JSONObject data = new JSONObject();
            data.AddField("pos", "water_collect_info");
            Debug.Log("------------------WaterDropMassNum  GetSiblingIndex "+transform.GetSiblingIndex());
            Debug.Log("------------------WaterDropMassNum " + WaterDropMassNum);
            // The count sent is the saved amount for this sibling slot.
            data.AddField("count", WaterDropMassNum);
            Debug.Log("----------------COLLECT_WATER_INFO- data " + data);
            MySentManager.GetInstance().PostRequest("game/water/collect/info", data, (JSONObject jo) =>
            {
                Debug.Log("--------------------- COLLECT_WATER_INFO jo  " + jo);
                // Any non-zero code leaves the drop untouched and opens no dialog.
                if (jo["code"].ToInt() == 0)
                {

                    CollectUI.UIParams ui = new CollectUI.UIParams();
                    ui.adRewardType = jo["data"]["ad"]["reward_type"].ToInt();
                    ui.collectType = CollectUI.CollectType.Drip;
                    ui.collectNum = jo["data"]["count"].ToInt();
                    ui.maxTimes = jo["data"]["total_times"].ToInt();
                    ui.crtTimes = jo["data"]["used_times"].ToInt();
                    ui.adRate = jo["data"]["rate"].ToInt();
                    ui.pos = "water_collect_info";
                    ui.uiType = "Drip1";

                    Vector3 oldPos = this.transform.position;
                    Vector3 holePos = GameMain.GetInstance().waterHole.transform.position;

                    // Only a successful receive empties the drop. The main UI is refreshed with
                    // the returned data after the flight finishes.
                    ui._closeHandler = (type, treeJo) =>
                    {
                        if (type == CollectUI.DoReceiveType.success)
                        {
                            gameObject.SetActive(false);
                            Clear();
                            EffectsManager.GetInstance().DropJumpToHole(transform.localScale, oldPos, holePos, () =>
                            {
                                GameMain.GetInstance().RefreshAllUI(treeJo);
                            });

                        }
                    };
                    GameCtrl.GetInstance().OpenCollectUI(ui);
                }
            }, (string error) =>
            {
                Debug.LogError(error);
            });
        }
    }

    public void Init(float m_WaterDropMassNumMAX)
    {
        waterDropMassNumMAX = m_WaterDropMassNumMAX;
    }

    public bool IsMax()
    {
        // Amounts above the cap count as full but are logged as errors. AddWater clamps, so only
        // values saved in another way can exceed it.
        if (WaterDropMassNum == waterDropMassNumMAX)
        {
            return true;
        }
        else if (WaterDropMassNum > waterDropMassNumMAX)
        {
            Debug.LogError("BigSunshine Error WaterDropMassNum  WaterDropMassNumMAX ");
            return true;
        }
        return false;
    }

    public void Clear()
    {
        WaterDropMassNum = 0;
    }

    public float AddWater(float m_waterDropMassNum, bool showEffect = true)
    {
        float massBefore = WaterDropMassNum;
        // Example with max 10: mass 8 plus 5 is clamped to 10, so realAddWater is 2 and the method
        // returns the 3 that did not fit. Negative input is clamped at 0 the same way.
        WaterDropMassNum = Mathf.Clamp(WaterDropMassNum + m_waterDropMassNum, 0, waterDropMassNumMAX);
        if (WaterDropMassNum == 0)
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (!gameObject.activeSelf)
            {
                // On reappearing, the icon starts at zero scale so the later tween grows it from
                // nothing.
                gameObject.SetActive(true);
                LeanTween.cancel(icon.gameObject);
                icon.gameObject.transform.localScale = Vector3.zero;
            }
        }
        numText.text = Constant.WaterNumFormat((decimal)WaterDropMassNum);
        // Icon scale goes from 0.5 when nearly empty to 1 when full; half full gives 0.75.
        Vector3 targetScale = Vector3.one * Mathf.Lerp(.5f, 1f, WaterDropMassNum / waterDropMassNumMAX);
        float realAddWater = WaterDropMassNum - massBefore;
        m_waterDropMassNum -= realAddWater;
        // The icon scale is set only when the amount rose, so a drop that shrank keeps its old
        // scale.
        if (realAddWater > 0)
        {
            if (showEffect)
            {
                EffectsManager.GetInstance().PlayAddWaterDropEffect(transform, realAddWater, () =>
                {
                    // A new tween cancels any running scale tween so that two fills do not fight.
                    LeanTween.cancel(icon.gameObject);
                    icon.gameObject.LeanScale(targetScale, 1.5f).setEaseInOutBounce();
                });
            }
            else
            {
                LeanTween.cancel(icon.gameObject);
                icon.transform.localScale = targetScale;
            }
        }
        return m_waterDropMassNum;
    }

}
