/*
 * A sunshine pile whose count is stored in PlayerPrefs per sibling position. AddSunshine fills it
 * up to valueMAX, scales the icon and returns what did not fit, and the pile hides when empty. A
 * click either advances tutorial step 3 or requests collect info from the server and opens
 * CollectUI; a successful receive empties the pile and flies it to the accelerate-sun button
 * before refreshing the UI.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class BigSunshine : MonoBehaviour
{
    public Image icon;
    public float valueMAX;
    private float sunNum;

    public float SunNum
    {
        get
        {
            // Read from PlayerPrefs on every access under a key ending in the sibling index (the
            // third child uses sunNum2), so moving the object in the hierarchy switches to another
            // stored count.
            sunNum = PlayerPrefs.GetFloat("sunNum" + transform.GetSiblingIndex(), 0);
            return sunNum;
        }
        set
        {
            PlayerPrefs.SetFloat("sunNum" + transform.GetSiblingIndex(), value);
            this.sunNum = value;
        }
    }

    public Text numText;


    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            OnClickBigSunshine();
        });
    }


    private void OnClickBigSunshine()
    {
        // In tutorial step 3 the click only plays the fly animation, empties the pile and opens
        // step 4, with no request.
        if (HelpUI.StepNum == HelpUI.HelpState.HelpStep3)
        {
            HelpUI.GetInstance().CloseALL();
            HelpUI.GetInstance().OpenShieldBg();
            gameObject.SetActive(false);

            EffectsManager.GetInstance().MoveToAccelerateSunBtn(transform.localScale, transform.position, () =>
            {
                Clear();
                HelpUI.GetInstance().CloseShieldBg();
                HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep4);
            });

            return;
        }


        
        GameMain.GetInstance().sunLauncher.CloseSunBubbleTips();

        JSONObject m_jo = new JSONObject();
        m_jo.AddField("pos", "sun_collect_info");
        m_jo.AddField("count", SunNum);
        MySentManager.GetInstance().PostRequest("game/sun/collect/info", m_jo, (jo) =>
        {
            if (jo["code"].ToInt() == 0)
            {

                CollectUI.UIParams ui = new CollectUI.UIParams
                {
                    adRewardType = jo["data"]["ad"]["reward_type"].ToInt(),
                    collectType = CollectUI.CollectType.MultiSunlight,
                    collectNum = jo["data"]["count"].ToInt(),
                    maxTimes = jo["data"]["total_times"].ToInt(),
                    crtTimes =  jo["data"]["used_times"].ToInt(),
                    adRate = jo["data"]["rate"].ToInt(),
                    pos = "sun_collect",
                    uiType = "BigSunshine",
                    _closeHandler = (rt, treeJo) =>
                    {
                        // Only a successful receive empties the pile; other results keep the
                        // stored count.
                        if(rt == CollectUI.DoReceiveType.success)
                        {
                            gameObject.SetActive(false);
                            Clear();
                            EffectsManager.GetInstance().MoveToAccelerateSunBtn(transform.localScale, transform.position, ()=>
                            {
                                GameMain.GetInstance().RefreshAllUI(treeJo);
                            });
                        }
                    },
                };
                GameCtrl.GetInstance().OpenCollectUI(ui);
            }
        }, (error) => { Debug.LogError(error); });
        
    }

    public void Init(float m_valueMAX)
    {
        valueMAX = m_valueMAX;
    }


    public bool IsMax()
    {
        // A count above the cap is logged but still treated as full.
        if (SunNum == valueMAX)
        {
            return true;
        }
        else if (SunNum > valueMAX)
        {
            Debug.LogError("BigSunshine Error value  valueMAX ");
            return true;
        }

        return false;
    }

    public void Clear()
    {
        SunNum = 0;
    }

    public float AddSunshine(float m_value)
    {
        float oldValue = SunNum;
        // With valueMAX 10 and 8 stored, adding 5 stores 10, scales the icon to 1.0 and returns
        // the 3 that did not fit.
        SunNum = Mathf.Clamp(SunNum + m_value, 0, valueMAX);
        numText.text = "x" + SunNum;

        var targetScale = Vector3.one * Mathf.Lerp(0.5f, 1.0f, SunNum / valueMAX);
        icon.gameObject.LeanScale(targetScale, 0.2f);

        m_value -= SunNum - oldValue;
        
        
        if (SunNum == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        return m_value;
    }
}
