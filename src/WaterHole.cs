/*
 * Shows the shared water pool and drains it on a repeating timer by the water the immature apples
 * and the grass need. Each change goes through SetData, which updates the text and sprite and
 * starts or stops apple growth. The info text shows a shortage warning or a countdown to when
 * water runs out. Init must run first because the other methods read its params.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaterHole : MonoBehaviour
{
    public Text numText;

    public GameObject waterHoleTips;
    public Text infoText;
    public float value;
    public Sprite[] WaterHoleSArray;


    public class WaterHoleParams
    {
        public float water_pool;
        public float water_consume_interval;
        public float fruit_water_consume_speed;
        public float grass_water_consume_speed;
    }

    WaterHoleParams _params;

    public  void  Init(WaterHoleParams m_params)
    {
        // During the tutorial Init returns early and leaves _params unset, so SetData and the
        // timers must not run until the tutorial ends.
        if (HelpUI.StepNum < HelpUI.HelpState.HelpOver)
        {
            //新手引导阶段，水池不需要更新
            return;
        }
        _params = m_params;
        // Cancelling first stops an earlier repeating drain from stacking with the new one.
        LeanTween.cancel(gameObject);
        SetData(_params.water_pool);
        CheckConsumeWater();
    }

    void CheckConsumeWater()
    {
        // The timer is only started when the pool covers at least one tick.
        if(_params.water_pool >= GetConsumeWater())
        {
            LeanTween.delayedCall(gameObject, _params.water_consume_interval, () =>
            {
                // The cost is recomputed on every tick, so apples or grass added later change the
                // drain rate.
                float consumption = GetConsumeWater();
                if (_params.water_pool >= consumption)
                {
                    _params.water_pool = _params.water_pool - consumption;
                }
                else
                {
                    // When the pool cannot pay a full tick, the repeat is cancelled and the pool
                    // keeps its remainder.
                    LeanTween.cancel(gameObject);
                }
                SetData(_params.water_pool);
            }).setRepeat(-1);
        }
    }

    float GetConsumeWater()
    {
        // Water used per interval, for example 3 immature apples at 2 plus 4 grass at 0.5 gives 8.
        return (GameMain.GetInstance().GetImmatureAppleNum() * _params.fruit_water_consume_speed + GameMain.GetInstance().GetGrassCount()*_params.grass_water_consume_speed);
       
    }

    public void OpenTips()
    {
        // Reopening restarts the two-second hide timer instead of adding a second one.
        LeanTween.cancel(waterHoleTips);
        waterHoleTips.SetActive(true);
        LeanTween.delayedCall(waterHoleTips,2f, delegate ()
        {
            waterHoleTips.SetActive(false);
        });
    }

    public void SetData(float waterNum)
    {
        numText.text = Constant.WaterNumFormat((decimal)waterNum);
        value = waterNum;
        if (GetConsumeWater() > waterNum)
        {
            GameMain.GetInstance().StopGrowAllApples();
        }
        else
        {
            GameMain.GetInstance().StartGrowAllApples();
        }

        if (GetConsumeWater() > waterNum)
        {
            ShowNoWaterTips();
        }
        else if (!GameMain.GetInstance().HasWaterForApplesGrow()&&waterNum!=0)
        {
            Constant.CountDownTimer(infoText.gameObject, GetWaterRemainingUseTime(), (float s) => {
                infoText.text = "水滴不足！\n" + Constant.FormatTime(s) + "后停止生长";
                if (s <= 0) {
                    ShowNoWaterTips();
                }
            }, true);
        } else if (GameMain.GetInstance().HasWaterDrop() && waterNum != 0)
        {
            Constant.CountDownTimer(infoText.gameObject, GetWaterRemainingUseTime(), (float s) => {
                infoText.text = "水滴剩余：" + Constant.WaterNumFormat((decimal)waterNum)  + "\n剩余可用：" + Constant.FormatTime(s);
                if (s <= 0)
                {
                    ShowNoWaterTips();
                }
            } ,true);
        }
        if (GameMain.GetInstance().HasWaterForApplesGrow())
        {
           // WaterHoleSArray needs at least three sprites: index 2 when the apples have enough
           // water, index 0 when empty, index 1 otherwise.
           gameObject.GetComponent<Image>().sprite = WaterHoleSArray[2];
        }
        else if (waterNum <= 0)
        {
            gameObject.GetComponent<Image>().sprite = WaterHoleSArray[0];
        }
        else
        {
            gameObject.GetComponent<Image>().sprite = WaterHoleSArray[1];
        }


    }


    public void ShowNoWaterTips()
    {
        infoText.text = "水滴不足！\n请收集水滴！";
    }


    float GetWaterRemainingUseTime()
    {
        // The remaining time is the number of ticks the pool covers times the interval. With a
        // pool of 40, an interval of 60 and a cost of 8, that gives 300. It reads the stored pool,
        // not the value passed to SetData.
        return _params.water_pool * (_params.water_consume_interval / GetConsumeWater());
    }

    public void RefreshUI(JSONObject jo)
    {

    }
}
