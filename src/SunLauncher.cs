/*
 * Drops sunshine on a timer and hands each piece to the sun heap. StartContinuaCreateSunshine
 * waits out the rest of the current cycle, drops a double amount, and then drops the base amount
 * every sun_second. All of these are LeanTween calls tied to this object, so a single cancel stops
 * them. CreateSunshine checks for a free big-sunshine slot and the daily cap, then spawns a
 * Sunshine that falls to a random heap height and converts.
 */
using UnityEngine;

public class SunLauncher : MonoBehaviour
{

    /// <summary>
    /// Held by reference in _params. CreateSunshine adds to sunFallDayCount, so the caller's object
    /// sees the daily count rise.
    /// </summary>
    public class SunLauncherParams
    {
        public float sunFallDuration;
        public float sunFallDayMax;
        public float sunFallDayCount;
        public float sunGainBase=1;
        public long ts_server;
        public long sun_incr_time;
        public float sun_second;
        public bool isFastLoad;
    }

    public Sunshine sunshinePrf;

    [HideInInspector]
    SunLauncherParams _params;

    private BubbleTips sunBubbleTips;
    private BigSunshine lastFreeSunshine;

    /// <summary>
    /// 开始周期性阳光生成
    /// </summary>
    /// <param name="m_Params"></param>
    public void StartContinuaCreateSunshine(SunLauncherParams m_Params)
    {
        if (HelpUI.StepNum < HelpUI.HelpState.HelpOver) return;
        _params = m_Params;
        // Cancels any earlier schedule, so a restart never leaves two running.
        StopContinuaCreateSunshine();
        // The first delay is what is left of the current cycle: sun_second 60, ts_server 1000 and
        // sun_incr_time 970 give 60 - 30 = 30 seconds. The repeating call is created inside the
        // first one, so its period starts after the first drop.
        LeanTween.delayedCall(gameObject, _params.sun_second - (_params.ts_server - _params.sun_incr_time), () =>
        {
            CreateSunshine(_params.sunGainBase * 2);
            LeanTween.delayedCall(gameObject, _params.sun_second, () =>
             {
                 CreateSunshine(_params.sunGainBase);
             }).setRepeat(-1);

        });
    }

    /// <summary>
    /// 停止周期性阳光生成
    /// </summary>
    public void StopContinuaCreateSunshine()
    {
        // Cancels every tween tied to this launcher's object, including both delayed calls.
        // Falling sunshines are tweened on their own objects, so they keep falling.
        LeanTween.cancel(gameObject);
    }
    /// <summary>
    /// CloseSunBubbleTips
    /// </summary>
    public void CloseSunBubbleTips()
    {
        if(sunBubbleTips != null)
        {
            // Only the bubble's own tweens are cancelled; the sun timers keep running.
            LeanTween.cancel(sunBubbleTips.gameObject);
            sunBubbleTips.CloseBubbleTips();
        }
    }
    /// <summary>
    /// 创建阳光
    /// </summary>
    public void CreateSunshine(float num)
    {
        BigSunshine bSunshine = GameMain.GetInstance().GetBigSunshineDefault();
        // The full-heap bubble appears only if the previous call found a free slot or this is a
        // fast load, no slot is free now, and no bubble is already held. It sits 100 local units
        // above the second heap, so sunHeap needs at least two entries.
        if (lastFreeSunshine != null || _params.isFastLoad)
        {
            if (bSunshine == null)
            {
                Vector3 sunBubV = GameMain.GetInstance().sunHeap[1].transform.localPosition + Vector3.up * 100;
                if (sunBubbleTips == null)
                {
                    sunBubbleTips = EffectsManager.GetInstance().ShowBubbleTips(sunBubV, "阳光已满", "请及时领取");
                }
            }
        }
        lastFreeSunshine = bSunshine;
        // With no free slot the whole schedule stops; a later StartContinuaCreateSunshine call
        // restarts it.
        if (bSunshine == null)
        {
            StopContinuaCreateSunshine();
            return;
        }
        // A drop that would exactly fill the daily cap still falls: with max 10, count 8, num 2,
        // it falls; with count 9, it does not.
        if (_params.sunFallDayMax - _params.sunFallDayCount >= num)
        {
            _params.sunFallDayCount = _params.sunFallDayCount + num;
            var tempSunshine = Instantiate(sunshinePrf, transform);
            tempSunshine.SetData(num);
            // Random.Range with ints excludes the upper bound, so any heap index can be picked.
            // The sunshine falls to 1 unit above that heap's world y over sunFallDuration, and
            // then ToBigSunshine runs.
            LeanTween.moveY(tempSunshine.gameObject, GameMain.GetInstance().sunHeap[Random.Range(0, GameMain.GetInstance().sunHeap.Length)].transform.position.y + 1, _params.sunFallDuration)
                     .setOnComplete(() =>
                     {
                         tempSunshine.ToBigSunshine();
                     });
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
