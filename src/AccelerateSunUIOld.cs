/*
 * Drives a panel offering two speed-ups for every apple: ripen all now, or add growth time. Init
 * fills the sunlight and cost labels, forces an immediate layout of three sunlight groups, marks
 * which buttons need an ad video, and disables any button still on cooldown. Clicks check water
 * and sunlight locally, optionally play a video, then post. Only a code 0 reply raises the local
 * counter, applies the effect to apples, closes the panel and later refreshes the main UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AccelerateSunUIOld : MonoBehaviour
{
    /// <summary>
    /// Filled by the caller and stored by Init. Every field is a float; the duration, interval and
    /// left-time fields are seconds.
    /// </summary>
    public class AccelerateSunUIParams
    {
        public float sun_pool;
        public float fruit_mature_sun_count;
        public float fruit_accelerate_sun_count;
        public float fruit_mature_used_times;
        public float fruit_accelerate_used_times;
        public float fruit_mature_day_times;
        public float fruit_accelerate_day_times;
        public float fruit_mature_day_free_times;
        public float fruit_accelerate_day_free_times;
        public float fruit_accelerate_duration;
        public float fruit_mature_interval;
        public float fruit_accelerate_interval;
        public float fruit_mature_left_time;
        public float fruit_accelerate_left_time;
    }

    public Text sunNumText;
    public Text add4HBtnNumText;
    public Text subSunNum1Text;
    public Text subSunNum2Text;
    public Text btnInfo1Text;
    public Text btnInfo2Text;
    public GameObject objTotalSunlight;
    public GameObject objLeftSunlight;
    public GameObject objRightSunlight;

    public Button ripeNowBtn;
    public Button add4HBtn;
    public Button closeBtn;

    

    /// <summary>
    /// Static, so it is shared by every instance. Init replaces it, and the click handlers and
    /// success methods read whatever object it holds when they run.
    /// </summary>
    private static  AccelerateSunUIParams _params;

    public static AccelerateSunUIParams GetParamsInstance() {
        if (_params == null)
        {
            _params = new AccelerateSunUIParams();
        }
        return _params;
    }

    private float countDowntime1;
    private float countDowntime2;

    public void Init(AccelerateSunUIParams m_params)
    {
        _params = m_params;
        // Sunlight is printed with plain float formatting, with no unit abbreviation.
        sunNumText.text = m_params.sun_pool.ToString();
        subSunNum1Text.text = "-" + m_params.fruit_mature_sun_count;
        subSunNum2Text.text = "-" + m_params.fruit_accelerate_sun_count;
        // Whole hours print without decimals, e.g. 7200 s gives "2". Otherwise one decimal is
        // kept, e.g. 9000 s gives "2.5".
        if (m_params.fruit_accelerate_duration % 3600 == 0)
        {
            add4HBtnNumText.text = (m_params.fruit_accelerate_duration / 3600).ToString();
        }
        else
        {
            add4HBtnNumText.text = (m_params.fruit_accelerate_duration / 3600).ToString("0.#");
        }
     
        // Today's labels are always written here. If a cooldown is running, the countdown callback
        // overwrites the label with the formatted time as it ticks.
        btnInfo1Text.text = "今日："+(_params.fruit_mature_day_times - _params.fruit_mature_used_times)+"/" + m_params.fruit_mature_day_times + "次";
        btnInfo2Text.text = "今日："+(_params.fruit_accelerate_day_times - _params.fruit_accelerate_used_times)+"/" + m_params.fruit_accelerate_day_times + "次";

        // Rebuilds each group's layout immediately and reapplies its ContentSizeFitter width. This
        // lets the containers fit the new label text in this frame rather than on a later layout
        // pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(objTotalSunlight.GetComponent<RectTransform>());
        objTotalSunlight.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        LayoutRebuilder.ForceRebuildLayoutImmediate(objLeftSunlight.GetComponent<RectTransform>());
        objLeftSunlight.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        LayoutRebuilder.ForceRebuildLayoutImmediate(objRightSunlight.GetComponent<RectTransform>());
        objRightSunlight.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();



        InitButton(ripeNowBtn, m_params.fruit_mature_used_times, m_params.fruit_mature_day_free_times);
        InitButton(add4HBtn, m_params.fruit_accelerate_used_times, m_params.fruit_accelerate_day_free_times);
        CheckCountDownTimer(ripeNowBtn,btnInfo1Text,m_params.fruit_mature_left_time, m_params.fruit_mature_interval);
        CheckCountDownTimer(add4HBtn,btnInfo2Text, m_params.fruit_accelerate_left_time, m_params.fruit_accelerate_interval);
    }

    /// <summary>
    /// The ad icon stays hidden until used_times reaches the free count.
    /// </summary>
    private void InitButton(Button btn, float used_times, float day_free_times)
    {
        if (used_times < day_free_times)
        {
            btn.transform.Find("playImage").gameObject.SetActive(false);
        }
        else
        {
            btn.transform.Find("playImage").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only a cooldown strictly between 0 and interval disables the button and starts the
    /// countdown, e.g. 90 left of a 300 interval. Otherwise nothing changes, so the button keeps
    /// its current interactable state.
    /// </summary>
    private void CheckCountDownTimer(Button btn,Text btnText,float countDowntime,float interval)
    {
        if(countDowntime < interval && countDowntime > 0)
        {
            btn.interactable = false;
            Constant.CountDownTimer(btnText.gameObject,countDowntime,(float s)=>{
                btnText.text = Constant.FormatTime(s);
                // At exactly 0, LeanTween work on the label object is cancelled and the button is
                // re-enabled. The label keeps the formatted time rather than returning to the
                // today count.
                if(s == 0)
                {
                    LeanTween.cancel(btnText.gameObject);
                    btn.interactable = true;
                }
            },true);
        }
    }

    void Start()
    {
        ripeNowBtn.onClick.AddListener(OnClickRipeNowBtn);
        add4HBtn.onClick.AddListener(OnClickAdd4HBtn);
        closeBtn.onClick.AddListener(OnClickCloseBtn);
    }


    void OnClickRipeNowBtn() {
        // HasWaterAccelerate runs twice here, once for the log and once for the check.
        Debug.Log("----------------OnClickRipeNowBtn HasWaterAccelerate "+HasWaterAccelerate());
        if(!HasWaterAccelerate())
        {
            GameCtrl.GetInstance().OpenToastUI("水滴不足,不可进行阳光加速.","提示");
            return;
        }

        if(_params.fruit_mature_sun_count > _params.sun_pool)
        {
            GameCtrl.GetInstance().OpenToastUI("阳光不足,不可进行阳光加速.","提示");
            return;
        }

        JSONObject data = new JSONObject();
        data.AddField("pos", "fruit_mature");
        // The play icon set by InitButton decides whether a video must be watched first. The same
        // data object is passed on to the request.
        if (ripeNowBtn.transform.Find("playImage").gameObject.activeSelf == true)
        {
            MySentManager.GetInstance().ADVideo(data,()=>{
                PostRipeNow(data);
            },(string error)=>{
                // A failed video only shows a toast; nothing is posted and the panel stays open.
                GameCtrl.GetInstance().OpenToastUI("视频观看失败，请重试。","提示");
            });
        }
        else
        {
            PostRipeNow(data);
        }

    }

    void PostRipeNow(JSONObject data)
    {
        // Only code 0 acts; other codes are ignored silently. A request error shows its text as a
        // toast.
        MySentManager.GetInstance().PostRequest("game/fruit/accelerate", data, (JSONObject jo) =>
        {
           if(jo["code"].ToInt()==0){
                RipeNowSuccess(()=>{
                	GameMain.GetInstance().RefreshAllUI(jo);
                });          	
           }
        }, (string error) => {
            Debug.LogError("error : game/fruit/accelerate/info");
            GameCtrl.GetInstance().OpenToastUI(error, "提示");
        });
    }

    void OnClickAdd4HBtn() {
        if(!HasWaterAccelerate(_params.fruit_accelerate_duration))
        {
            GameCtrl.GetInstance().OpenToastUI("水滴不足,不可进行阳光加速.","提示");
            return;
        }

        if(_params.fruit_accelerate_sun_count > _params.sun_pool)
        {
            GameCtrl.GetInstance().OpenToastUI("阳光不足,不可进行阳光加速.","提示");
            return;
        }

        JSONObject data = new JSONObject();
        data.AddField("pos", "fruit_accelerate");
        if (add4HBtn.transform.Find("playImage").gameObject.activeSelf == true)
        {
            MySentManager.GetInstance().ADVideo(data,()=>{
                PostAdd4H(data);
            },(string error)=>{
                GameCtrl.GetInstance().OpenToastUI("视频观看失败，请重试。","提示");
            });
        }
        else
        {
            PostAdd4H(data);
        }
    }

    void PostAdd4H(JSONObject data)
    {
        MySentManager.GetInstance().PostRequest("game/fruit/accelerate", data, (JSONObject jo) =>
        {
           if(jo["code"].ToInt()==0){
                Add4HSuccess(()=>{
                	GameMain.GetInstance().RefreshAllUI(jo);
                });          	
           }
        }, (string error) => {
            Debug.LogError("error : game/fruit/accelerate/info");
            GameCtrl.GetInstance().OpenToastUI(error, "提示");
        });
    }


    /// <summary>
    /// The used count rises at once. Apples ripen only when the effect completes, followed by
    /// onComplete, while the panel closes immediately.
    /// </summary>
    void RipeNowSuccess(Action onComplete)
    {
        _params.fruit_mature_used_times ++;
        var apples = GameMain.GetInstance().appleArray;
        AudioCtrl.GetInstance().PlayWinAudio();
        EffectsManager.GetInstance().PlayFullSunshineEffect(delegate(){
            foreach(Apple ap in apples)
            {
                ap.RipeNow();
            }
            if(onComplete!=null)
            {
                onComplete();
            }
        });

        GameCtrl.GetInstance().CloseAccelerateSunUI();

    }

    /// <summary>
    /// Growth is added to every apple before the effect plays. onComplete runs as the effect's
    /// completion, and the panel closes immediately.
    /// </summary>
    void Add4HSuccess(Action onComplete)
    {
        _params.fruit_accelerate_used_times ++;
        var apples = GameMain.GetInstance().appleArray;
        foreach(Apple ap in apples)
        {
            ap.AddGrowTime(_params.fruit_accelerate_duration);
        }

        EffectsManager.GetInstance().PlayFullSunshineEffect(onComplete);

        GameCtrl.GetInstance().CloseAccelerateSunUI();

    }


    /// <summary>
    /// Sums each apple's water need for the duration (0 when ripening now) and returns whether
    /// waterHole.value covers it. Equality counts as enough.
    /// </summary>
    bool HasWaterAccelerate(float accelerate_duration = 0) {
        var apples = GameMain.GetInstance().appleArray;
        float sum = 0;
        for (int i = 0; i < apples.Length; i++) {
            sum += apples [i].GetNeedWaterAccelerate (accelerate_duration);
        }
        if(sum <= GameMain.GetInstance().waterHole.value)
        {
            return true;
        }
        return false;
    }

    void OnClickCloseBtn() {
        GameCtrl.GetInstance().CloseAccelerateSunUI();
    }

    public void RefreshUI(JSONObject jo)
    {
    }

}
