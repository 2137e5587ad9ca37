/*
 * A falling sunshine the player can tap to claim. Start wires the button and, while daily claims
 * remain, shows a pulsing hand hint during part of the fall. A tap asks the server for claim info
 * and opens the collect UI. A successful collect flies a sunshine to the accelerate button and
 * refreshes the main UI from the returned data. If the sunshine is never tapped, SunLauncher calls
 * ToBigSunshine when the fall ends, which merges it into a free big sunshine.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sunshine : MonoBehaviour
{
    /// <summary>
    /// Set by SetData and sent as count in the claim request.
    /// </summary>
    [HideInInspector] public float value;
    public Image hand;

    // Use this for initialization
    void Start()
    {
        transform.GetComponent<Button>().onClick.AddListener(OnClickSunshine);
        // Uses the same daily-claims test as the tap handler, so the hint appears only when a tap
        // can still claim.
        if (GameMain.GetInstance().GetGameData().root.sun_gain_used_times < GameMain.GetInstance().GetGameData().config.sun_gain_day_times)
        {
            hand.gameObject.LeanScale(Vector3.one * .9f, 1).setRepeat(-1);
            hand.gameObject.SetActive(false);
            float fallDuration = GameMain.GetInstance().GetGameData().config.sun_fall_duration;
            // The hint window is a share of the fall. With sun_fall_duration 5, the hand appears
            // at 1.5 seconds and starts fading at 4.5 seconds, and the fade lasts 0.2 seconds.
            float handShowDelay = fallDuration * .3f;
            float handShowDuration = fallDuration * .6f;
            LeanTween.delayedCall(hand.gameObject, handShowDelay, () =>
            {
                hand.gameObject.SetActive(true);
                LeanTween.delayedCall(hand.gameObject, handShowDuration, () =>
                {
                    // Cancelling first stops the endless pulse. FadeOut starts afterwards, so that
                    // cancel does not remove it.
                    LeanTween.cancel(hand.gameObject);
                    Constant.FadeOut(hand.gameObject, .2f);
                });
            });
        }
        else
        {
            hand.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Drops the pulse and any pending delayed calls on the hand, so none of them fires after
        // the sunshine is gone.
        LeanTween.cancel(hand.gameObject);
    }

    void OnClickSunshine()
    {
        if (GameMain.GetInstance().GetGameData().root.sun_gain_used_times < GameMain.GetInstance().GetGameData().config.sun_gain_day_times)
        {
            Intercept();
        }
        else
        {
            GameCtrl.GetInstance().OpenToastUI("拦截已达上限，请明日再试。", "");
        }
    }

    void Intercept()
    {
        JSONObject data = new JSONObject();
        data.AddField("pos", "sun_gain_info");
        data.AddField("count", value);
        Debug.Log("----------------OnClickSunshine- data " + data);
        MySentManager.GetInstance().PostRequest("game/sun/gain/info",
                                                data,
                                                (jo) =>
                                                {
                                                    // Only code 0 goes on; any other code leaves the
                                                    // sunshine as it is and shows nothing.
                                                    if (jo["code"].ToInt() == 0)
                                                    {

                                                        // Position and scale are copied as values when the
                                                        // response arrives. The later flight therefore
                                                        // starts from where the sunshine was at that moment,
                                                        // whatever happens to the sunshine before the
                                                        // collect UI closes.
                                                        var v1 = transform.position;
                                                        var sca = transform.localScale;
                                                        CollectUI.UIParams collectParams = new CollectUI.UIParams();
                                                        collectParams.adRewardType = jo["data"]["ad"]["reward_type"].ToInt();
                                                        collectParams.collectType = CollectUI.CollectType.SingleSunlight;

                                                        collectParams.collectNum = jo["data"]["count"].ToInt();
                                                        collectParams.maxTimes = jo["data"]["total_times"].ToInt();
                                                        collectParams.crtTimes = jo["data"]["used_times"].ToInt();

                                                        collectParams.adRate = jo["data"]["rate"].ToInt();
                                                        collectParams.pos = "sun_gain";
                                                        collectParams.uiType = "Sunshine1";
                                                        // Only a success result starts the flight.
                                                        // RefreshAllUI gets the data passed to the close
                                                        // handler, and it runs after the flight lands.
                                                        collectParams._closeHandler = (rt, treeJo) =>
                                                        {
                                                            Debug.Log("----------------OpenCollectUI- rt " + rt);
                                                            if (rt == CollectUI.DoReceiveType.success)
                                                            {
                                                                EffectsManager.GetInstance().MoveToAccelerateSunBtn(sca, v1, () =>
                                                                {
                                                                    GameMain.GetInstance().RefreshAllUI(treeJo);
                                                                });
                                                            }
                                                        };
                                                        GameCtrl.GetInstance().OpenCollectUI(collectParams);
                                                    }
                                                },
                                                (error) =>
                                                {
                                                    Debug.LogError(error);
                                                    GameCtrl.GetInstance().OpenToastUI("拦截已达上限，请明日再试。", "");
                                                });
    }

    public void SetData(float _value)
    {
        value = _value;
    }
    /// <summary>
    /// 转化为大阳光状态
    /// </summary>
    public void ToBigSunshine()
    {
        // If a free big sunshine exists, the fade and the move run together for 0.8 seconds, and
        // the heap gains 1 only when the move ends, just before destruction. Otherwise a toast
        // shows and the sunshine fades out over 1 second before it is destroyed.
        var bSunshine = GameMain.GetInstance().GetBigSunshineDefault();
        if (bSunshine != null)
        {
            var time = 0.8f;
            Constant.FadeOut(gameObject, time, () => { });
            transform.LeanMove(bSunshine.transform.position, time).setOnComplete(() =>
            {
                GameMain.GetInstance().AddSunHeap(1);
                Destroy(gameObject);
            });
        }
        else
        {
            GameCtrl.GetInstance().OpenToastUI("请使用！", "阳光满了");
            Constant.FadeOut(gameObject, 1, () =>
            {
                Destroy(gameObject);
            });
        }
    }
}
