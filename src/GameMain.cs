/*
 * Drives the main screen of the tree game. Awake publishes the singleton. Start sets up the
 * managers, the tutorial data, the listeners and the buttons, then opens the home and loading
 * screens and requests "game/tree". Each "game/tree" reply replaces gameData and redraws coins,
 * apples, grass, water drops, sun heaps, the water pool, both launchers and the red dots, then
 * emits REFRESH_TASK_DATA. Only the first load goes on to OnFirstLoad, which shows the protocol
 * screen, resumes the tutorial or asks for a red packet. Other code queries the helpers below, and
 * those helpers read gameData, which stays null until the first reply arrives.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏入口：初始化各管理器，加载大树数据并刷新主界面的每个部分。
/// </summary>
public class GameMain : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so GetInstance returns null before that runs, and a second GameMain would
    /// replace the first.
    /// </summary>
    private static GameMain instance = null;

    [Serializable]
    public class RedPacketData
    {
        /// <summary>
        /// Filled by JsonUtility from the red packet reply; JSON fields other than type are
        /// ignored.
        /// </summary>
        public int type;//0无 1新手红包 2广告红包
    }

    public GameObject mainCanvas;
    public GameObject numInfo;
    public Text coinNumText;
    public Text appleNumText;
    public GameObject gameMenu;
    public GameObject hand;
    /// <summary>
    /// LoadTree reads root.fruits[i] for each index here, so the server's fruit list must be at
    /// least this long or the reply handler throws.
    /// </summary>
    public Apple[] appleArray;
    /// <summary>
    /// GetGrassCount counts the entries whose GameObject is active.
    /// </summary>
    public SkeletonAnimation[] grassArray;
    public WaterHole waterHole;
    /// <summary>
    /// Order matters: AddWaterDrop fills drops in array order, and the tutorial fills only
    /// waterDrop[0].
    /// </summary>
    public WaterDrop[] waterDrop;
    public BigSunshine[] sunHeap;
    public WaterLauncher waterLauncher;
    public SunLauncher sunLauncher;
    public GrassLauncher grassLauncher;
    public Button cutGrassBtn;
    public Button accelerateSunBtn;
    public Button caskBtn;

    public string Version = "1.0.0";
    public int LevelDataIndex;
    public static int Load_advance_level = 3;

    [HideInInspector]
    public bool isApprove;//审核模式
    [HideInInspector]
    public bool isDisagreeProtocolExit;//不同意协议时退出
    [HideInInspector]
    public RedPacketData redPacketData = new RedPacketData();

    /// <summary>
    /// Null until the first "game/tree" reply, and replaced whole by each later one.
    /// </summary>
    private GameData gameData;
    /// <summary>
    /// AddRipeAppleList keeps at most one entry per apple.
    /// </summary>
    private List<Apple> ripeAppleList = new List<Apple>();

    public static GameMain GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        // Unity runs Awake before any Start in the scene, so other scripts can call GetInstance
        // from their Start.
        instance = this;
    }

    void Start()
    {
        // The manager must exist before GetConfig is read below.
        new GameObject("MySentManager").AddComponent<MySentManager>().Init();
        GameCtrl.GetInstance().Init();
        HelpUI helpUI = GameCtrl.GetInstance().helpUI;
        helpUI.Init();
        helpUI.treeGuideData1 = Resources.Load<TextAsset>("Data/treeGuideData1");
        // Throws if Resources/Data/treeGuideData1 is absent, because .text is read on a null
        // asset.
        helpUI.SetHelpData(new JSONObject(helpUI.treeGuideData1.text));

        // Only the value 1 turns approve mode on; any other number leaves it off.
        isApprove = 1 == MySentManager.GetInstance().GetConfig()["is_approve"].i;
        if (isApprove)
        {
            GameCtrl.GetInstance().settingUI.GetComponent<SettingUI>().InitApproveUI();
        }

        // 数据管理类在第一次获取时才注册监听
        TaskDataManager.GetInstance();
        CashDataManager.GetInstance();
        TurntableDataManager.GetInstance();
        // The event's parameter is discarded.
        EventBus.GetInstance().AddListener(EventDef.REFRESH_ALL_UI, (param) => RefreshAllUI(null));

        accelerateSunBtn.onClick.AddListener(OnClickAccelerateSunBtn);
        cutGrassBtn.onClick.AddListener(OnClickCutGrassBtn);
        caskBtn.onClick.AddListener(OnClickCaskBtn);
        // The water hole needs a Button component on its own GameObject.
        waterHole.GetComponent<Button>().onClick.AddListener(waterHole.OpenTips);

        AudioCtrl.GetInstance().PlayBGMAudio();
        // 主页在加载前打开：第一次打开会先关再开主页
        GameCtrl.GetInstance().OpenHomeUI();
        GameCtrl.GetInstance().OpenLoadingUI();
        // Only this first load passes a callback; RefreshAllUI passes null, so later loads never
        // reach OnFirstLoad.
        LoadTree(OnFirstLoad);
    }

    void OnFirstLoad()
    {
        // Closed first so the popups below are not covered.
        GameCtrl.GetInstance().CloseLoadingUI();
        // 第一次启动：防沉迷（协议）界面，不同意则退出
        if (PlayerPrefs.GetInt("isProtocolOK", 0) != 1)
        {
            isDisagreeProtocolExit = true;
            GameCtrl.GetInstance().OpenProtectionGuidelinesUI();
        }

        // 新手引导未完成：从保存的步骤继续，第2、3步需要一个满的水滴和一堆阳光
        if (HelpUI.StepNum < HelpUI.HelpState.HelpOver)
        {
            // Relies on step order: at HelpStep2 or earlier both the drop and the sun heap are
            // filled, while at HelpStep3 only the sun heap is.
            if (HelpUI.StepNum <= HelpUI.HelpState.HelpStep2)
            {
                waterDrop[0].AddWater(waterDrop[0].waterDropMassNumMAX, false);
            }
            if (HelpUI.StepNum <= HelpUI.HelpState.HelpStep3)
            {
                sunHeap[0].AddSunshine(sunHeap[0].valueMAX);
            }
            HelpUI.GetInstance().CheckHelp(HelpUI.StepNum);
        }
        else
        {
            // The red packet is asked for only once the tutorial is over.
            RequestUtils.Request("user/redpacket/get", null, (JSONObject data) =>
            {
                redPacketData = JsonUtility.FromJson<RedPacketData>(data.ToString());
                // Type 0 leaves the popup closed, though redPacketData still holds the new reply.
                if (redPacketData.type != 0)
                {
                    GameCtrl.GetInstance().redEnvelopeUI.GetComponent<RedEnvelopeUI>().SetRedEnvelope(data);
                    GameCtrl.GetInstance().OpenRedEnvelopeUI();
                }
            });
        }
    }

    /// <summary>
    /// jo is not read: the tree is loaded again from the server, except while the tutorial runs, which
    /// sets the screen itself.
    /// </summary>
    public void RefreshAllUI(JSONObject jo)
    {
        if (HelpUI.StepNum < HelpUI.HelpState.HelpOver)
        {
            return;
        }
        LoadTree(null);
    }

    void LoadTree(Action onLoaded)
    {
        // Every call sends its own request; if two overlap, each reply redraws the screen when it
        // arrives.
        RequestUtils.Request("game/tree", null, (JSONObject data) =>
        {
            gameData = JsonUtility.FromJson<GameData>(data.ToString());
            GameData.Config config = gameData.config;
            GameData.Root root = gameData.root;

            // The shown balance is total minus used; for example, 1500 total and 300 used gives
            // ConvertToKMG(1200).
            coinNumText.text = Constant.ConvertToKMG(root.total_gold - root.used_gold);
            appleNumText.text = Constant.ConvertToKMG(root.fruit_count);
            for (int i = 0; i < appleArray.Length; i++)
            {
                appleArray[i].SetData(root.fruits[i]);
            }
            // 草要先刷新，水池的消耗按显示的草计算
            grassLauncher.Refresh(root.grasses);
            foreach (WaterDrop wd in waterDrop)
            {
                // Capacities come from the server config and are applied again on every load.
                wd.Init(config.water_drop_capacity);
                wd.AddWater(0, false);
            }
            foreach (BigSunshine bs in sunHeap)
            {
                bs.Init(config.sun_heap_capacity);
                bs.AddSunshine(0);
            }
            waterHole.Init(new WaterHole.WaterHoleParams
            {
                water_pool = root.water_pool,
                water_consume_interval = config.water_consume_interval,
                fruit_water_consume_speed = config.fruit_water_consume_speed,
                grass_water_consume_speed = config.grass_water_consume_speed,
            });
            // Both launchers restart on every load, refreshes included, from the server timestamp
            // root.ts with isFastLoad set.
            waterLauncher.StartContinuaCreateWater(new WaterLauncher.WaterLauncherParams
            {
                water_second = config.water_second,
                water_day_capacity = config.water_day_capacity,
                water_drop_max = config.water_drop_max,
                water_drop_capacity = config.water_drop_capacity,
                water_day_count = root.water_day_count,
                ts_server = root.ts,
                water_incr_time = root.water_incr_time,
                isFastLoad = true,
            });
            sunLauncher.StartContinuaCreateSunshine(new SunLauncher.SunLauncherParams
            {
                sunFallDuration = config.sun_fall_duration,
                sunFallDayMax = config.sun_fall_day_max,
                sunFallDayCount = root.sun_fall_day_count,
                sunGainBase = config.sun_gain_base,
                ts_server = root.ts,
                sun_incr_time = root.sun_incr_time,
                sun_second = config.sun_second,
                isFastLoad = true,
            });

            // 刚除掉的草在动画结束前还显示着，所以也要看数据里是否有长出的草
            if (GetGrassCount() > 0 && root.grasses.Exists(g => g.left_time <= 0))
            {
                // Needs both a visible grass and one with left_time of 0 or less; a ripe grass in
                // the data with no active grass object gives no dot.
                ShowRedDotCutGrass();
            }
            else
            {
                HideRedDotCutGrass();
            }
            // Either daily counter under its limit is enough; for example, mature used 3 of 3 with
            // accelerate used 1 of 2 still shows the dot.
            if (root.fruit_mature_used_times < config.fruit_mature_day_times || root.fruit_accelerate_used_times < config.fruit_accelerate_day_times)
            {
                ShowRedDotAccelerateSun();
            }
            else
            {
                HideRedDotAccelerateSun();
            }

            // Emitted after the screen is set and before the first-load callback.
            EventBus.GetInstance().Emit(EventDef.REFRESH_TASK_DATA);
            onLoaded?.Invoke();
        });
    }

    public GameData GetGameData()
    {
        return gameData;
    }

    /// <summary>
    /// 第一个没满的水滴，都满了返回null
    /// </summary>
    public WaterDrop GetWaterdropDefault()
    {
        // Array order decides; with drops [full, half, empty] the half one is returned.
        foreach (WaterDrop wd in waterDrop)
        {
            if (!wd.IsMax())
            {
                return wd;
            }
        }
        return null;
    }

    public BigSunshine GetBigSunshineDefault()
    {
        foreach (BigSunshine bs in sunHeap)
        {
            if (!bs.IsMax())
            {
                return bs;
            }
        }
        return null;
    }

    /// <summary>
    /// 依次装入水滴，装不下的留给下一个
    /// </summary>
    public void AddWaterDrop(float num)
    {
        // Each AddWater returns what it could not hold. For example, 5 units with 2 free in the
        // first drop leaves 3 for the next. Whatever is left after the last drop is dropped.
        foreach (WaterDrop wd in waterDrop)
        {
            num = wd.AddWater(num);
        }
    }

    /// <summary>
    /// Same carry-over as AddWaterDrop, through the sun heaps in array order.
    /// </summary>
    public void AddSunHeap(float num)
    {
        foreach (BigSunshine bs in sunHeap)
        {
            num = bs.AddSunshine(num);
        }
    }

    /// <summary>
    /// 水池里是否还有水滴
    /// </summary>
    public bool HasWaterDrop()
    {
        // Reads the pool's value, not the waterDrop array.
        return waterHole.value > 0;
    }

    public int GetImmatureAppleNum()
    {
        int num = 0;
        foreach (Apple ap in appleArray)
        {
            // Counts apples whose state is below RIPE.
            if (ap.GROW_STATE < Fruit.GrowState.RIPE)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// 显示中的杂草数量
    /// </summary>
    public int GetGrassCount()
    {
        int num = 0;
        foreach (SkeletonAnimation grass in grassArray)
        {
            // Uses activeSelf, so a grass whose parent is inactive still counts.
            if (grass.gameObject.activeSelf)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// 水池的水是否够所有苹果长到成熟
    /// </summary>
    public bool HasWaterForApplesGrow()
    {
        // Needs of 3, 4 and 0 sum to 7; a pool of exactly 7 returns true.
        float need = 0;
        foreach (Apple ap in appleArray)
        {
            need += ap.GetNeedWaterAccelerate();
        }
        return need <= waterHole.value;
    }

    public void StartGrowAllApples()
    {
        foreach (Apple ap in appleArray)
        {
            ap.StartGrow();
        }
    }

    public void StopGrowAllApples()
    {
        foreach (Apple ap in appleArray)
        {
            ap.StopGrow();
        }
    }

    public void AddRipeAppleList(Apple apple)
    {
        if (!ripeAppleList.Contains(apple))
        {
            ripeAppleList.Add(apple);
        }
    }

    public void RemoveRipeAppleList(Apple apple)
    {
        // Removing an apple that is not in the list changes nothing.
        ripeAppleList.Remove(apple);
    }

    #region 红点
    public void ShowRedDotCutGrass()
    {
        // Throws if the button has no direct child named "redDot"; the same holds for the other
        // three red-dot methods.
        cutGrassBtn.transform.Find("redDot").gameObject.SetActive(true);
    }

    public void HideRedDotCutGrass()
    {
        cutGrassBtn.transform.Find("redDot").gameObject.SetActive(false);
    }

    public void ShowRedDotAccelerateSun()
    {
        accelerateSunBtn.transform.Find("redDot").gameObject.SetActive(true);
    }

    public void HideRedDotAccelerateSun()
    {
        accelerateSunBtn.transform.Find("redDot").gameObject.SetActive(false);
    }
    #endregion

    #region 数字跳动
    /// <summary>
    /// Counts the text from from to from + add over one second.
    /// </summary>
    public void NumTextJumpAnimation(Text text, decimal from, decimal add, Action onComplete = null)
    {
        // The tween runs on floats, so large values may count in slightly wrong steps. The
        // completion handler writes the exact decimal. For example, from 1200 with add 50, the
        // text counts up to 1250 over one second and ends on ConvertToKMG(1250).
        LeanTween.value(text.gameObject, (float v) =>
        {
            text.text = Constant.ConvertToKMG(Math.Round((decimal)v));
        }, (float)from, (float)(from + add), 1f).setOnComplete(() =>
        {
            text.text = Constant.ConvertToKMG(from + add);
            onComplete?.Invoke();
        });
    }

    public void PlayCoinNumTextJumpAnimation(decimal add, Action onComplete = null)
    {
        // Starts from the value in gameData, which this method does not update, so two calls
        // before the next load both start from the same base.
        NumTextJumpAnimation(coinNumText, gameData.root.total_gold - gameData.root.used_gold, add, onComplete);
    }

    public void PlayAppleNumTextJumpAnimation(decimal add, Action onComplete = null)
    {
        NumTextJumpAnimation(appleNumText, gameData.root.fruit_count, add, onComplete);
    }
    #endregion

    #region 按钮
    void OnClickAccelerateSunBtn()
    {
        // 新手引导第4步：点击只进入下一步
        if (HelpUI.StepNum == HelpUI.HelpState.HelpStep4)
        {
            // At tutorial step 4 the tap only advances the tutorial; no request is sent.
            HelpUI.GetInstance().CloseALL();
            HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep5);
            return;
        }
        RequestUtils.Request("game/fruit/accelerate/info", null, (JSONObject data) =>
        {
            GameCtrl.GetInstance().accelerateSunUI.GetComponent<AccelerateSunUI>().Init(JsonUtility.FromJson<AccelerateSunUI.AccelerateSunUIParams>(data.ToString()));
            // The screen opens only after the reply arrives.
            GameCtrl.GetInstance().OpenAccelerateSunUI();
        });
    }

    void OnClickCutGrassBtn()
    {
        // Unlike the other buttons, the weeding screen opens at once and is filled when the reply
        // arrives.
        GameCtrl.GetInstance().OpenWeedingUI();
        RequestUtils.Request("game/grass/info", null, (JSONObject data) =>
        {
            JSONObject grasses = data["grasses"];
            // Reads exactly three grasses from the reply, and entries 0 to 2 must exist.
            GameCtrl.GetInstance().weedingUI.GetComponent<WeedingUI>().Init(ToGrassInfo(grasses[0]), ToGrassInfo(grasses[1]), ToGrassInfo(grasses[2]),
                data["consumption"].ToInt(), data["count"].ToInt());
        });
    }

    GrassItem.GrassInfo ToGrassInfo(JSONObject jo)
    {
        // The server's left_time becomes the item's countdown.
        return new GrassItem.GrassInfo { pos = jo["pos"].str, coutdown = jo["left_time"].ToInt() };
    }

    void OnClickCaskBtn()
    {
        RequestUtils.Request("game/bag/info", null, (JSONObject data) =>
        {
            GameCtrl.GetInstance().caskUI.GetComponent<CaskUI>().Init(JsonUtility.FromJson<CaskUI.CaskUIParams>(data.ToString()));
            // Opens only after the bag reply has been applied.
            GameCtrl.GetInstance().OpenCaskUI();
        });
    }
    #endregion
}
