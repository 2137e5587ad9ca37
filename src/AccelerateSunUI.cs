/*
 * Drives a panel offering two speed-ups for every apple on the field: ripen all now, or add a
 * fixed span of growth time. Init takes the shared params object, fills the cost and count labels,
 * decides per button whether an ad video is needed and whether a cooldown countdown is running,
 * and settles the red dot. A click checks water and sunlight locally, optionally plays a video,
 * then posts to the server. Only a code 0 reply raises the local use counter, applies the effect
 * to the apples, closes the panel and refreshes the main UI with the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AccelerateSunUI : MonoBehaviour
{
    /// <summary>
    /// Data bag filled by the caller and read by Init, the click handlers and ShowBtnWhite. Every
    /// field is a float, counts included. Durations, intervals and left times are seconds; the hour
    /// labels divide them by 3600.
    /// </summary>
    public class AccelerateSunUIParams
    {
        public float sun_pool;
        public float water_pool;
        public float fruit_mature_sun_count;
        public float fruit_accelerate_sun_count;
        /// <summary>
        /// Uses so far today. Compared with the matching day_free_times to decide whether a video
        /// is required, and subtracted from the matching day_times for the remaining-count label.
        /// </summary>
        public float fruit_mature_used_times;
        public float fruit_accelerate_used_times;
        public float fruit_mature_day_times;
        public float fruit_accelerate_day_times;
        public float fruit_mature_day_free_times;
        public float fruit_accelerate_day_free_times;
        /// <summary>
        /// Seconds of growth each apple gets from one accelerate. Also passed to HasWaterAccelerate
        /// to price the water for that span.
        /// </summary>
        public float fruit_accelerate_duration;
        public float fruit_mature_interval;
        public float fruit_accelerate_interval;
        /// <summary>
        /// Remaining cooldown seconds. A countdown runs only while this is above 0 and below the
        /// matching interval.
        /// </summary>
        public float fruit_mature_left_time;
        public float fruit_accelerate_left_time;
        public float fruit_grow_time;
        public float fruit_grow_water_count;
    }

    public Text sunNumText;
    public Text waterNumText;
    public Text add4HBtnNumText;
    public Text subSunNum1Text;
    public Text subSunNum2Text;
    public Text subWaterNum1Text;
    public Text subWaterNum2Text;
    public Text btnInfo1Text;
    public Text btnInfo2Text;
    public Text bottomInfoBarText;
    public GameObject objTopNumInfo;
    public GameObject objTotalSunlight;
    public GameObject objTotalWaterlight;

    public Sprite btnWhiteBGS;
    public Sprite btnGreyBGS;
    public Sprite ripeNowBtnTextS;
    public Sprite add4HBtnTextS;
    public Sprite acceleratingBtnTextS;

    public Button ripeNowBtn;
    public Button add4HBtn;
    public Button closeBtn;

    

    /// <summary>
    /// Static, so every instance shares it and it outlives the panel. Init replaces it, and the
    /// click handlers, ShowBtnWhite and the success methods read whatever object it holds at the
    /// moment they run.
    /// </summary>
    private static  AccelerateSunUIParams _params;

    /// <summary>
    /// Lazily creates an empty params object on the first call and returns that same object
    /// afterwards, until Init stores a different one.
    /// </summary>
    public static AccelerateSunUIParams GetParamsInstance() {
        if (_params == null)
        {
            _params = new AccelerateSunUIParams();
        }
        return _params;
    }

    public void Init(AccelerateSunUIParams m_params)
    {
        // Cleared first so that the dot ends up shown only if a later ShowBtnWhite, reached
        // through CheckCountDownTimer, finds a ready button with uses left.
        GameMain.GetInstance().HideRedDotAccelerateSun();
        _params = m_params;
        sunNumText.text = Constant.ConvertToKMG((decimal)m_params.sun_pool,2);
        waterNumText.text = Constant.WaterNumFormat((decimal)m_params.water_pool);
        subSunNum1Text.text = "-" + m_params.fruit_mature_sun_count;
        subSunNum2Text.text = "-" + m_params.fruit_accelerate_sun_count;
        // Ripening now is priced with duration 0, the default of HasWaterAccelerate. Its bool
        // result is ignored here because the label shows the cost even when water is short.
        float ripeWater = 0;
        HasWaterAccelerate(out ripeWater);
        subWaterNum1Text.text = "-" + Constant.WaterNumFormat((decimal)ripeWater);
        float add4HWater = 0;
        HasWaterAccelerate(out add4HWater,m_params.fruit_accelerate_duration);
        subWaterNum2Text.text = "-" + Constant.WaterNumFormat((decimal)add4HWater);
        // Whole hours print without decimals, e.g. 14400 s gives "4". Otherwise one decimal is
        // kept, e.g. 5400 s gives "1.5" and 5000 s rounds to "1.4".
        if (m_params.fruit_accelerate_duration % 3600 == 0)
        {
            add4HBtnNumText.text = (m_params.fruit_accelerate_duration / 3600).ToString();
        }
        else
        {
            add4HBtnNumText.text = (m_params.fruit_accelerate_duration / 3600).ToString("0.#");
        }
        // Natural grow time is shown in hours rounded to two places, e.g. 9000 s gives 2.5.
        bottomInfoBarText.text = "每个苹果需消耗"+ Constant.WaterNumFormat((decimal)m_params.fruit_grow_water_count)+"水滴，苹果自然成熟需要" +System.Math.Round(m_params.fruit_grow_time / 3600f,2) + "小时";

        InitButton(ripeNowBtn, m_params.fruit_mature_used_times, m_params.fruit_mature_day_free_times);
        InitButton(add4HBtn, m_params.fruit_accelerate_used_times, m_params.fruit_accelerate_day_free_times);
        // True means a countdown now writes the info label. In that case the today-count text
        // below is not written for that button.
        bool need_cd1 = CheckCountDownTimer(ripeNowBtn,btnInfo1Text,m_params.fruit_mature_left_time, m_params.fruit_mature_interval);
        bool need_cd2 = CheckCountDownTimer(add4HBtn,btnInfo2Text, m_params.fruit_accelerate_left_time, m_params.fruit_accelerate_interval);
        if (need_cd1 == false)
        {
            // Shows remaining over daily total, e.g. day_times 5 and used_times 2 gives 3/5.
            btnInfo1Text.text = "今日：" + (_params.fruit_mature_day_times - _params.fruit_mature_used_times) + "/" + m_params.fruit_mature_day_times + "次";
        }

        if (need_cd2 == false)
        {
            btnInfo2Text.text = "今日：" + (_params.fruit_accelerate_day_times - _params.fruit_accelerate_used_times) + "/" + m_params.fruit_accelerate_day_times + "次";
        }
    }

    /// <summary>
    /// The ad icon stays hidden while used_times is below the free count; once the free uses are
    /// spent, each later use needs a video.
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
    /// Starts a countdown only when 0 &lt; countDowntime &lt; interval, e.g. 120 left of a 600
    /// interval. A value of 0, a negative value, or one equal to or above the interval leaves the
    /// button white and ready, and the method returns false.
    /// </summary>
    private bool CheckCountDownTimer(Button btn,Text btnText,float countDowntime,float interval)
    {
        if(countDowntime < interval && countDowntime > 0)
        {
            ShowBtnGrey(btn);
            // The callback receives the remaining seconds. When it reaches exactly 0, it stops
            // LeanTween work on the label object and restores the button, which also re-evaluates
            // the red dot.
            Constant.CountDownTimer(btnText.gameObject,countDowntime,(float s)=>{
                btnText.text = Constant.FormatTime(s);
                if(s == 0)
                {
                    LeanTween.cancel(btnText.gameObject);
                    ShowBtnWhite(btn);
                }
            },true);
            return true;
        }
        else{
            ShowBtnWhite(btn);
            return false;
        }
    }

    /// <summary>
    /// Turns off both the ButtonClickInterval component and interactable. It then swaps in the grey
    /// background and the accelerating caption, resizing each image to its sprite.
    /// </summary>
    private void ShowBtnGrey(Button btn){
        btn.GetComponent<ButtonClickInterval>().enabled = false;
        btn.interactable = false;
        btn.GetComponent<Image>().sprite = btnGreyBGS;
        btn.GetComponent<Image>().SetNativeSize();
        btn.transform.Find("textImage").GetComponent<Image>().sprite = acceleratingBtnTextS;
        btn.transform.Find("textImage").GetComponent<Image>().SetNativeSize();
    }
    private void ShowBtnWhite(Button btn){
        btn.GetComponent<ButtonClickInterval>().enabled = true;
        btn.interactable = true;
        btn.GetComponent<Image>().sprite = btnWhiteBGS;
        btn.GetComponent<Image>().SetNativeSize();
        // Remaining uses are read from the static params at call time, including when this runs
        // from the countdown callback. A button that is neither panel button keeps 0 and keeps its
        // caption.
        int remainingUses = 0;
        if(btn == add4HBtn)
        {
            remainingUses = (int)(_params.fruit_accelerate_day_times - _params.fruit_accelerate_used_times);
            btn.transform.Find("textImage").GetComponent<Image>().sprite = add4HBtnTextS;
        }
        else if(btn == ripeNowBtn)
        {
            remainingUses = (int)(_params.fruit_mature_day_times - _params.fruit_mature_used_times);
            btn.transform.Find("textImage").GetComponent<Image>().sprite = ripeNowBtnTextS;
        }
        btn.transform.Find("textImage").GetComponent<Image>().SetNativeSize();
        // This method never hides the dot; Init does that before any button is evaluated.
        if(remainingUses > 0)
        {
            GameMain.GetInstance().ShowRedDotAccelerateSun();
        }
    }

    /// <summary>
    /// Listeners are added here rather than in Init, so repeated Init calls do not stack handlers.
    /// </summary>
    void Start()
    {
        ripeNowBtn.onClick.AddListener(OnClickRipeNowBtn);
        add4HBtn.onClick.AddListener(OnClickAdd4HBtn);
        closeBtn.onClick.AddListener(OnClickCloseBtn);
    }


    void OnClickRipeNowBtn() {
        Debug.Log("----------------OnClickRipeNowBtn HasWaterAccelerate ");
        float need_water = 0;
        // Water is checked before sunlight. Either shortfall shows a toast and returns before any
        // video or request.
        if(!HasWaterAccelerate(out need_water))
        {
            GameCtrl.GetInstance().OpenToastUI("水滴不足,不可进行阳光加速.","提示");
            return;
        }

        // A cost equal to the pool passes.
        if(_params.fruit_mature_sun_count > _params.sun_pool)
        {
            GameCtrl.GetInstance().OpenToastUI("阳光不足,不可进行阳光加速.","提示");
            return;
        }

        JSONObject data = new JSONObject();
        data.AddField("pos", "fruit_mature");
        // The play icon, turned on by InitButton once the free uses are spent, decides whether a
        // video must be watched before posting. The same data object goes to the video call and
        // then to the request.
        if (ripeNowBtn.transform.Find("playImage").gameObject.activeSelf == true)
        {
            MySentManager.GetInstance().ADVideo(data,()=>{
                PostRipeNow(data);
            },(string error)=>{
                GameCtrl.GetInstance().OpenToastUI("视频观看失败，请重试。","提示");
                return;
            });
        }
        else
        {
            PostRipeNow(data);
        }

    }

    void PostRipeNow(JSONObject data)
    {
        // On code 0 the effect is applied locally, and the main UI is refreshed with the reply
        // only after the effect finishes. Any other code shows the server msg when present and
        // non-empty; otherwise nothing is shown.
        MySentManager.GetInstance().PostRequest("game/fruit/accelerate", data, (JSONObject jo) =>
        {
            Debug.Log("--------------------ACCELERATE_FRUIT-----  jo "+jo);
           if(jo["code"].ToInt()==0){
                RipeNowSuccess(()=>{
                	GameMain.GetInstance().RefreshAllUI(jo);
                });          	
           }
           else if(jo.HasField("msg"))
           {
               Debug.Log("--------------------ACCELERATE_FRUIT-----  jo 111111"+jo["msg"].str);
               Debug.Log("--------------------ACCELERATE_FRUIT-----IsNullStr"+Constant.IsNullStr(jo["msg"].str));
               if(!Constant.IsNullStr(jo["msg"].str))
               {
                    Debug.Log("--------------------ACCELERATE_FRUIT--msg"+jo["msg"].str);
                    GameCtrl.GetInstance().OpenToastUI(jo["msg"].str,"提示");
               }
           }
        }, (string error) => {
            Debug.LogError("error : game/fruit/accelerate/info");
            GameCtrl.GetInstance().OpenToastUI(error, "提示");
            // On a request error the error text is shown and the main UI is refreshed with null.
            GameMain.GetInstance().RefreshAllUI(null);
        });
    }

    void OnClickAdd4HBtn() {
        float need_water = 0;
        if(!HasWaterAccelerate(out need_water, _params.fruit_accelerate_duration))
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
                // A failed video here also refreshes the main UI with null, which the ripen-now
                // path does not do.
                GameMain.GetInstance().RefreshAllUI(null);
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
           else if(jo.HasField("msg") && !Constant.IsNullStr(jo["msg"].str))
           {
                GameCtrl.GetInstance().OpenToastUI(jo["msg"].str,"提示");
           }
        }, (string error) => {
            Debug.LogError("error : game/fruit/accelerate/info");
            GameCtrl.GetInstance().OpenToastUI(error, "提示");
            GameMain.GetInstance().RefreshAllUI(null);
        });
    }


    /// <summary>
    /// The local used count rises at once. The apples ripen only in the effect's completion
    /// callback, followed by onComplete. The panel closes immediately, without waiting for the
    /// effect.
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
    /// Unlike ripening, growth is added to every apple right away, before the effect plays.
    /// onComplete is handed straight to the effect as its completion, and the panel closes
    /// immediately.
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
    /// Sums each apple's water need for the given duration and reports the total through water even
    /// when returning false. The check passes when the total is at most waterHole.value, so an
    /// empty apple array costs 0 and passes whenever that value is not negative.
    /// </summary>
    bool HasWaterAccelerate(out float water , float accelerate_duration = 0) {
        var apples = GameMain.GetInstance().appleArray;
        float water_out = 0;
        for (int i = 0; i < apples.Length; i++) {
            water_out += apples [i].GetNeedWaterAccelerate (accelerate_duration);
        }
        water = water_out;
        if(water_out <= GameMain.GetInstance().waterHole.value)
        {
            return true;
        }
        return false;
    }

    void OnClickCloseBtn() {
        GameCtrl.GetInstance().CloseAccelerateSunUI();
    }

}
