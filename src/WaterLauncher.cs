/*
 * Produces water drops on a timer synced with the server. Each tick fills a free drop until the
 * daily limit is reached. When no free drop is left, generation stops and a one-time "full" bubble
 * tip appears. StartContinuaCreateWater must be called with params before any tick runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaterLauncher : MonoBehaviour
{
    [HideInInspector]
    WaterLauncherParams _params;
    BubbleTips waterBubbleTips;

    

    public class WaterLauncherParams
    {
        public  float water_second;
        public  float water_day_capacity;
        public  float water_drop_max;
        public  float water_drop_capacity;
        public  float water_day_count;
        public  float waterGainBase=1;
        public  long ts_server;
        public  long water_incr_time;
        public  bool isFastLoad;

    }

    public void StartContinuaCreateWater(WaterLauncherParams m_Params)
    {
        if (HelpUI.StepNum < HelpUI.HelpState.HelpOver)
        {
            //新手引导阶段，水滴产生器不需要更新
            return;
        }
        _params = m_Params;
        StopContinuaCreateWater();
        // The first drop comes after the part of the period not yet used up. For example,
        // water_second 60, server time 1000 and last increment 970 give a first call after 30,
        // then every 60.
        LeanTween.delayedCall(gameObject, _params.water_second - (_params.ts_server - _params.water_incr_time), () =>
        {
            CreateWater();
            LeanTween.delayedCall(gameObject, _params.water_second, () =>
            {
                CreateWater();

            }).setRepeat(-1);
        });
        
    }
    WaterDrop lastFreeDrop;

    public void CloseWaterBubbleTips()
    {
        if(waterBubbleTips!= null)
        {
            LeanTween.cancel(waterBubbleTips.gameObject);
            waterBubbleTips.CloseBubbleTips();
        }
    }

    void CreateWater()
    {
        WaterDrop freeDrop = GameMain.GetInstance().GetWaterdropDefault();
        // The tip is shown only when the previous tick found a free drop or on fast load. A tip
        // already created is not created again.
        if (lastFreeDrop != null || _params.isFastLoad)
        {
            if (freeDrop == null )
            {
                // Needs at least two entries in the main drop list.
                Vector3 pos = GameMain.GetInstance().waterDrop[1].transform.localPosition + new Vector3(0, 100, 0); ;
                if (waterBubbleTips == null)
                {
                    waterBubbleTips = EffectsManager.GetInstance().ShowBubbleTips (pos, "水滴已满", "请及时领取");
                }
            }
        }
        lastFreeDrop = freeDrop;

        if (freeDrop == null)
        {
            // With no free drop left, all timers on this object stop until
            // StartContinuaCreateWater is called again.
            StopContinuaCreateWater();
        } else if (_params.water_day_capacity - _params.water_day_count >= _params.waterGainBase && freeDrop != null)
        {
            _params.water_day_count += _params.waterGainBase;
            GameMain.GetInstance().AddWaterDrop(_params.waterGainBase);
        }
    }

    public void StopContinuaCreateWater()
    {
        // Cancels both the first delayed call and the repeating call, since both are tied to this
        // object.
        LeanTween.cancel(gameObject);
    }

    
}
