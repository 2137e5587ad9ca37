/*
 * Moves one apple through growth stages whose lengths come from the config's fruit_config list.
 * SetData, also reached through AddGrowTime and RipeNow, maps the accumulated grow time to a
 * stage. ChangeState then sets the sprite and effects, and RefreshTimeBar counts down to the end
 * of that stage, advancing one stage at zero and restarting itself. Clicking a ripe apple fetches
 * harvest info from the server and opens the collect dialog, whose result plays coin or apple
 * effects before the UI refresh. StopGrow halts the countdown until SetData runs again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Apple:Fruit
{
    public Image imageApple;//苹果图片
    public float growTime;//成长时间
    /// <summary>
    /// Cumulative grow time at which the current stage ends; -1 once ripe, which makes
    /// RefreshTimeBar start no countdown.
    /// </summary>
    public float nextGrowSumTime;//下次成长时间节点
    public AppleTimeBar timeBar;
    public GrowState GROW_STATE = GrowState.GROW1;
    public Sprite[] appleSArray;
    
    private GameData.FruitsItem fItem;
    private bool isStopGrow = false;//是否停止生长

    public GameObject light1;
    GameObject light2;

    void Start()
    {
        transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            OnClickApple();
        });
    }

    public void OnClickApple()
    {
        // While the tutorial waits on step 6, a click only moves it to step 7.
        if (HelpUI.StepNum == HelpUI.HelpState.HelpStep6)
        {
            HelpUI.GetInstance().CloseALL();
            HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep7);
            return;
        }
        // A ripe apple is harvested even when growth is stopped; a stopped unripe apple shows the
        // toast instead of the time bar.
        if (GROW_STATE == GrowState.RIPE)
        {
            Harvest();
        }
        else if (isStopGrow)
        {
            GameCtrl.GetInstance().OpenToastUI("水量不足，苹果已停止生长！", "提示");
        }
        else if (GROW_STATE < GrowState.RIPE)
        {
            ShowTimeBar();
        }
    }
    
    public void Harvest()
    {
        JSONObject m_jo = new JSONObject();
        m_jo.AddField("pos", fItem.pos);
        // Only code 0 opens the dialog; other codes leave the apple unchanged, and request errors
        // are only logged.
        MySentManager.GetInstance().PostRequest("game/fruit/gain/info", m_jo, (jo) =>
        {
            if (jo["code"].ToInt() == 0)
            {
                    AppleCollectUI.UIParams ui = AppleCollectUI.GetParamsInstance();
                    ui.fruitPrice = jo["data"]["fruit_price"].ToFloat();
                    ui.caskNum = jo["data"]["bag_count"].ToInt();
                    ui.pos = fItem.pos;

                    ui._closeHandler = (rt, treeJo) =>
                    {
                        Debug.Log($"---------------------OpenAppleCollectUI succ " + rt + " treeJo  " + treeJo);
                        switch (rt)
                        {
                            // Price is copied before hiding; once the coin lands, the counter
                            // animates by the price and then the whole UI refreshes with the
                            // returned tree data.
                            case AppleCollectUI.AppleCollectUICloseType.sellSuccess:
                                float price = ui.fruitPrice;
                                gameObject.SetActive(false);
                                EffectsManager.GetInstance().PlayFlyAppleOrCoin(transform.position, true,
                                    () =>
                                    {
                                        GameMain.GetInstance().PlayCoinNumTextJumpAnimation(
                                            (decimal)price,
                                            () => { GameMain.GetInstance().RefreshAllUI(treeJo); });
                                        EffectsManager.GetInstance().PlayAddCoinTextEffect(transform, price,
                                            null);
                                    });

                                break;
                            case AppleCollectUI.AppleCollectUICloseType.saveCaskSuccess:
                                int appleNum = 1;
                                gameObject.SetActive(false);
                                EffectsManager.GetInstance().PlayFlyAppleOrCoin(transform.position, false,
                                    () =>
                                    {
                                        GameMain.GetInstance().PlayAppleNumTextJumpAnimation(
                                            appleNum,
                                            () => { GameMain.GetInstance().RefreshAllUI(treeJo); });
                                        EffectsManager.GetInstance().PlayAddAppleTextEffect(transform, appleNum,
                                            null);
                                    });

                                break;
                        }
                    };

                    GameCtrl.GetInstance().OpenAppleCollectUI(ui);
            }
        }, (error) =>
        {
            Debug.LogError("FRUIT_GAIN_INFO error：" + error);
        });
    }
    
    public void SetData(GameData.FruitsItem fi)
    {
        fItem = fi;
        growTime = fi.grow_time;
        
        GrowState oldState = GROW_STATE;
        GrowState newState = GrowTimeToGrowState(fi.grow_time);
        GROW_STATE = newState;
        // The change effect plays only when the stage differs, but ChangeState runs either way so
        // sprite, lights and nextGrowSumTime are re-applied.
        if (newState != oldState)
        {
            EffectsManager.GetInstance().PlayAppleChangeEffect(gameObject.transform.position, () => { });
            ChangeState(GROW_STATE);
        }
        else
        {
            ChangeState(GROW_STATE);
        }

        RefreshTimeBar(fi.grow_time);
    }

    public void StartGrow()
    {
        isStopGrow = false;
    }
    /// <summary>
    /// StartGrow only clears the flag, so the countdown resumes only when SetData runs again.
    /// </summary>
    public void StopGrow()
    {
        LeanTween.cancel(gameObject);
        LeanTween.cancel(timeBar.gameObject);
        CloseTimeBar();
        isStopGrow = true;
    }
    void RefreshTimeBar(float m_growTime = -1.0f)
    {
        LeanTween.cancel(gameObject);
        if (m_growTime == -1.0f)
        {
            m_growTime = growTime;
        }
        
        // Uses the growTime field. With stage times 10,20,30,40, at stage index 1 and growTime 15,
        // nextGrowSumTime is 30, so 15 remains; ripe gives -1 minus growTime, so nothing starts.
        float timeDelta = nextGrowSumTime - growTime;
        if (timeDelta <= 0)
        {
            return;
        }
        
        float maxTime = GetGrowTime((int) GROW_STATE);
        Constant.CountDownTimer(gameObject, timeDelta, (s) =>
        {
            timeBar.timeText.text = Constant.FormatTime(s);
            
            
            growTime++;
            
            // Share of this stage already elapsed: with maxTime 20 and 15 left it is 0.25.
            float v = (maxTime - s) / maxTime;
            timeBar.progressBar.value = v;
            // At zero a growing apple advances exactly one stage and a new countdown starts from
            // the new stage end.
            if (s == 0.0f && GROW_STATE < GrowState.RIPE)
            {
                GrowChangeState();
                RefreshTimeBar();
            }
        }, true);
    }

    /// <summary>
    /// Returns the first stage whose cumulative end exceeds time: with times 10,20,30,40, time 25
    /// passes 10 and stops at 30, giving index 1; 100 or more gives RIPE. Index i is cast straight
    /// to GrowState, so config order follows the enum.
    /// </summary>
    public GrowState GrowTimeToGrowState(float time)
    {
        List<GameData.Fruit_configItem> cs = GameMain.GetInstance().GetGameData().config.fruit_config;
        float totalTime = 0;
        for (int i = 0; i < cs.Count; i++)
        {
            totalTime += cs[i].time;
            if (time < totalTime)
            {
                return (GrowState)i;
            }
        }

        return GrowState.RIPE;
    }

    void ShowTimeBar()
    {
        // A new click cancels the pending hide, so the bar stays up 2 seconds after the latest
        // click.
        if (GROW_STATE < GrowState.RIPE)
        {
            LeanTween.cancel(timeBar.gameObject);
            OpenTimeBar();
            LeanTween.delayedCall(timeBar.gameObject, 2.0f, () =>
            {
                CloseTimeBar();
            });
        }
    }

    void OpenTimeBar()
    {
        timeBar.gameObject.SetActive(true);
    }
    void CloseTimeBar()
    {
        timeBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Water scales with time: all of fruit_grow_time costs fruit_grow_water_count. With 100, water
    /// 50 and growTime 60, no duration gives 40/100*50 = 20, a duration of 10 gives 5, and 60 is
    /// capped to the 40 left.
    /// </summary>
    public float GetNeedWaterAccelerate(float accelerate_duration = 0)
    {
        if (accelerate_duration > 0)
        {
            float remainingGrowTime = GameMain.GetInstance().GetGameData().config.fruit_grow_time - growTime;
            if (remainingGrowTime < accelerate_duration)
            {
                accelerate_duration = remainingGrowTime;
            }

            return accelerate_duration / GameMain.GetInstance().GetGameData().config.fruit_grow_time *
                      GameMain.GetInstance().GetGameData().config.fruit_grow_water_count;
        }
        else
        {
            return (GameMain.GetInstance().GetGameData().config.fruit_grow_time - growTime) / GameMain.GetInstance().GetGameData().config.fruit_grow_time *
                GameMain.GetInstance().GetGameData().config.fruit_grow_water_count;
        }
    }

    public void RipeNow()
    {
        // Distance to the start of RIPE: with times 10,20,30,40 before it that start is 100, so at
        // growTime 25 this adds 75.
        float dtime = (GetBeforeSumTime((int) GrowState.RIPE) - growTime);
        AddGrowTime(dtime);
    }
    
    public void AddGrowTime(float s)
    {
        growTime+=s;
        // A fresh item with the same pos goes through SetData, so the stage may jump several steps
        // with a single change effect.
        GameData.FruitsItem it = new GameData.FruitsItem();
        it.pos = fItem.pos;
        it.grow_time = growTime;
        SetData(it);
        
    }

    public void GrowChangeState()
    {
        if (GROW_STATE < GrowState.RIPE)
        {
            EffectsManager.GetInstance().PlayAppleChangeEffect(this.gameObject.transform.position, () => { });
            if (GROW_STATE < GrowState.RIPE)
            {
                GROW_STATE++;
            }

            ChangeState(GROW_STATE);
        }
    }

    public void ChangeState(GrowState gs)
    {
            gameObject.SetActive(true);
        
        if (gs < GrowState.RIPE)
        {
            // Stage end is the sum of earlier stages plus this stage's length.
            nextGrowSumTime = GetBeforeSumTime((int)gs) + GetGrowTime((int)gs);
        }
        else
        {
            nextGrowSumTime = -1;
        }
        
        // appleSArray holds one sprite per state, RIPE included, indexed by the state's number.
        imageApple.GetComponent<Image>().sprite = appleSArray[(int)gs];
        imageApple.GetComponent<Image>().SetNativeSize();
        switch (gs)
        {
            case GrowState.GROW1:
                imageApple.gameObject.transform.localScale = Vector3.one;
                imageApple.GetComponent<Image>().color = Color.white;
                ClearLight();
                break;
            case GrowState.GROW2:
                imageApple.gameObject.transform.localScale = Vector3.one * 0.8f;
                imageApple.GetComponent<Image>().color = Color.white;
                ClearLight();
                break;
            case GrowState.GROW3:
                imageApple.gameObject.transform.localScale = Vector3.one;
                imageApple.GetComponent<Image>().color = Color.white;
                ClearLight();
                break;
            case GrowState.GROW4:
                imageApple.gameObject.transform.localScale = Vector3.one;
                imageApple.GetComponent<Image>().color = Color.white;
                ClearLight();
                break;
            // Lights spawn only while light1 is unset; the apple image goes transparent so the
            // lights show instead. The apple is added to GameMain's ripe list on each entry.
            case GrowState.RIPE:
                if (light1 == null)
                {
                    imageApple.gameObject.transform.localScale = Vector3.one;
                    CloseTimeBar();
                    light1 = EffectsManager.GetInstance().PlayBigAppleLight1Effect(transform, () => { });
                    light2 = EffectsManager.GetInstance().PlayBigAppleLight2Effect(transform, () => { });
                    imageApple.GetComponent<Image>().color = Color.clear;
                }

                GameMain.GetInstance().AddRipeAppleList(this);
                    break;
        }
    }
    
    void ClearLight()
    {
        // Every growing stage removes the apple from the ripe list and destroys any ripe lights.
        GameMain.GetInstance().RemoveRipeAppleList(this);
        if (light1 != null)
        {
            Destroy(light1);
        }

        if (light2 != null)
        {
            Destroy(light2);
        }
    }


    public float GetGrowTime(int gs)
    {
        // Stages past the end of fruit_config have length 0.
        if(gs>GameMain.GetInstance().GetGameData().config.fruit_config.Count-1)
            return 0;
        return GameMain.GetInstance().GetGameData().config.fruit_config[gs].time;
    }

    /// <summary>
    /// Sums lengths of stages before gs; a gs at or past the list end gives the total.
    /// </summary>
    float GetBeforeSumTime(int gs)
    {
        List<GameData.Fruit_configItem> cs = GameMain.GetInstance().GetGameData().config.fruit_config;
        float totalTime = 0;
        for(int i=0;i<cs.Count;i++)
        {
            if (i < gs)
            {
                totalTime += cs[i].time;
            }
            else
            {
                return totalTime;
            }
        }
        return totalTime;
    }
}
