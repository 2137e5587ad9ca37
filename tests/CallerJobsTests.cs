/*
 * Runs game code in the test process. PlayerScene builds the player's scene once in a fresh
 * temporary folder and steps the engine until game data is loaded. InProcessCollection shares that
 * one instance with every class in the "in-process" collection, whose tests xUnit runs one at a
 * time. Each test calls GameCtrl, MySentManager, AudioCtrl and the other singletons directly, then
 * uses Play to capture console output while the command runner taps, shows and waits on the same
 * scene. Because the scene, the singletons and the process environment persist between tests,
 * tests put back what they change in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using com.meltadex.game.pgdd;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The player's scene, built once per process in a fresh folder, stepped until the tree is in.</summary>
public class PlayerScene
{
    public PlayerScene()
    {
        // A new GUID in "N" form (32 hex digits, no hyphens) gives a folder no earlier run has
        // written to, so the scene starts without saved data.
        string dir = Path.Combine(Path.GetTempPath(), "orchard-scene-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // This changes the whole process's current directory, so every relative path used
        // afterwards, by the game or by other tests, resolves inside the new folder.
        Environment.CurrentDirectory = dir;
        SceneBuilder.Build();
        // At least 10 steps run even if the data is already there, and at most 300; at 1/30 s a
        // step that is 10 s of game time. If the data is still null after that, the constructor
        // returns anyway.
        for (int i = 0; i < 300 && (GameMain.GetInstance().GetGameData() == null || i < 10); i++) EngineLoop.Step(1f / 30);
    }
}

/// <summary>
/// The name must match the [Collection("in-process")] attributes, here and on LaunchJobsTests, for
/// those classes to share this one PlayerScene.
/// </summary>
[CollectionDefinition("in-process")]
public class InProcessCollection : ICollectionFixture<PlayerScene> { }

// Jobs that are public calls, each called on the player's scene as its caller would.
[Collection("in-process")]
public class CallerJobsTests
{
    /// <summary>
    /// Taking the fixture makes xUnit build PlayerScene before this class's tests; the tests then
    /// reach the scene through the singletons.
    /// </summary>
    public CallerJobsTests(PlayerScene scene) { }

    static GameCtrl Ctrl => GameCtrl.GetInstance();

    /// <summary>Runs act, then the player's commands; returns all that was printed.</summary>
    static string Play(Action act, string script = "")
    {
        // Both streams go to one writer, so error output such as exception text lands in the
        // returned log alongside normal lines.
        var sw = new StringWriter();
        TextWriter oldOut = Console.Out, oldErr = Console.Error;
        Console.SetOut(sw);
        Console.SetError(sw);
        try
        {
            // act may be null when only commands are run; it is called before the script, so the
            // commands see what it opened.
            act?.Invoke();
            new CommandRunner(SceneBuilder.Root).Run(new StringReader(script), sw);
        }
        finally { Console.SetOut(oldOut); Console.SetError(oldErr); }
        return sw.ToString();
    }

    /// <summary>
    /// Invariant formatting keeps "wait 0.7" from becoming "wait 0,7" when the process runs under a
    /// comma-decimal culture.
    /// </summary>
    static void Wait(float seconds) => Play(null, FormattableString.Invariant($"wait {seconds}"));

    [Fact]
    public void Ad_authority_popup_shows_the_reward_and_closes_but_stays_shut_in_approve_mode()
    {
        var ui = Ctrl.taskADAuthorityUI.GetComponent<TaskADAuthorityUI>();
        string log = Play(() =>
        {
            Ctrl.OpenTaskADAuthorityUI();
            ui.SetData(new JSONObject("{\"reward\":{\"diamond\":5}}"));
        }, "show MainCanvas/TaskADAuthorityUI");
        Assert.Contains("TaskADAuthorityUI/diamondText = x5", log);
        Assert.Same(ui.diamondS, ui.rewardIcon.sprite);

        // A pay_ticket reward switches the icon to coinS while the number still goes to
        // diamondText; the settings tap echoes the whole reward JSON.
        log = Play(() => ui.SetData(new JSONObject("{\"reward\":{\"pay_ticket\":30}}")),
            "wait 0.1\nshow MainCanvas/TaskADAuthorityUI\ntap MainCanvas/TaskADAuthorityUI/settingBtn");
        Assert.Contains("diamondText = x30", log);
        Assert.Same(ui.coinS, ui.rewardIcon.sprite);
        Assert.Contains("StartSetting---{\"reward\":{\"pay_ticket\":30}}", log);

        Play(null, "tap MainCanvas/TaskADAuthorityUI/closeBtn");
        Assert.False(Ctrl.taskADAuthorityUI.activeSelf);

        // isApprove is process-wide, so it is reset in finally for the tests that follow; in
        // approve mode opening leaves the popup inactive.
        GameMain.GetInstance().isApprove = true;
        try { Ctrl.OpenTaskADAuthorityUI(); }
        finally { GameMain.GetInstance().isApprove = false; }
        Assert.False(Ctrl.taskADAuthorityUI.activeSelf);
    }

    [Fact]
    public void WeChat_loading_screen_logs_in_and_opens_agreement_and_privacy()
    {
        // Resetting the bridge before and after keeps this login from leaking into other tests,
        // which expect a guest after a reset.
        UnityBridge.Reset();
        try
        {
            string log = Play(Ctrl.OpenWXLoadingUI, "wait 0.1\ntap MainCanvas/WXLoadingUI/wxBtn\n"
                + "tap MainCanvas/WXLoadingUI/userAgreementBtn\ntap MainCanvas/WXLoadingUI/privacyPolicyBtn");
            Assert.Contains("[shell] loginWx: signed in as WxPlayer", log);
            var m = MySentManager.GetInstance();
            Assert.True(m.IsLogin());
            Assert.Equal("10001", m.GetUID());
            Assert.Equal("token-10001", m.GetUserToken());
            Assert.True(Ctrl.userAgreementUI.activeSelf);
            Assert.True(Ctrl.privacyPolicyUI.activeSelf);
        }
        finally
        {
            Ctrl.CloseUserAgreementUI();
            Ctrl.ClosePrivacyPolicyUI();
            Ctrl.CloseWXLoadingUI();
            UnityBridge.Reset();
        }
    }

    /// <summary>
    /// Only direct children of the root whose name is the prefab name with Unity's "(Clone)" suffix
    /// are counted as flying rewards.
    /// </summary>
    static GameObject[] Coins() => Enumerable.Range(0, SceneBuilder.Root.transform.childCount)
        .Select(i => SceneBuilder.Root.transform.GetChild(i).gameObject)
        .Where(g => g.name == Ctrl.rewardPrf.name + "(Clone)").ToArray();

    [Fact]
    public void Reward_fly_animations_call_back_once_when_the_last_coin_lands()
    {
        int done = 0;
        Ctrl.PlayRewardAnimation(Constant.RewardType.coin, Vector3.zero, () => done++);
        Assert.Equal(5, Coins().Length);
        Assert.All(Coins(), c => Assert.Same(Ctrl.rewardIconCoin, c.GetComponent<Image>().sprite));
        Wait(1f);   // each coin waits 0.1 to 0.5 s, then flies for 1 s
        // The earliest coin lands at 0.1 + 1 = 1.1 s, so none has landed at 1 s. By 1.7 s the
        // latest (0.5 + 1 = 1.5 s) has, and five coins give one callback, not five.
        Assert.Equal(0, done);
        Wait(0.7f);
        Assert.Equal(1, done);
        Assert.Empty(Coins());

        // The turntable variant spawns two coins and adds one more callback, taking done from 1 to
        // 2.
        Ctrl.PlayTurntableRewardAnimation(Constant.RewardType.diamond, Vector3.zero, new Vector3(200, 800, 0), 250, () => done++);
        Assert.Equal(2, Coins().Length);
        Wait(1.7f);
        Assert.Equal(2, done);
        Assert.Empty(Coins());
    }

    [Fact]
    public void Effects_called_without_a_callback_end_and_leave_the_grass_free()
    {
        var fx = EffectsManager.GetInstance();
        string pos = GameMain.GetInstance().GetGameData().root.grasses[0].pos;
        GameObject grass = GameMain.GetInstance().grassArray[0].gameObject;
        // The effects take no callback; the checks below show they still finish, leave the grass
        // toggled as asked and destroy the sunshine clone.
        fx.PlayCutGrassEffect(pos);   // as the weeding screen cuts
        Wait(1.5f);
        fx.PlayShowGrass(pos);
        Assert.True(grass.activeSelf);
        fx.PlayShowGrassEffect(pos);
        Wait(1f);
        fx.PlayHideGrass(pos);
        Assert.False(grass.activeSelf);

        fx.PlayFullSunshineEffect();
        Wait(1.5f);
        Assert.Null(GameMain.GetInstance().gameMenu.transform.Find(fx.fullSunshineEffect.name + "(Clone)"));
    }

    [Fact]
    public void Reward_dialog_closed_before_the_claim_answers_still_hands_on_the_claim()
    {
        CollectUI.DoReceiveType? got = null;
        Ctrl.OpenCollectUI(new CollectUI.UIParams
        {
            adRewardType = 2, collectType = CollectUI.CollectType.Drip, collectNum = 1, maxTimes = -1, adRate = 2,
            pos = "water_collect_info", uiType = "Drip1", _closeHandler = (type, res) => got ??= type,
        });
        string log = Play(() =>
        {
            // The free claim is started and the dialog closed in the same frame, before the
            // claim's answer arrives during the 0.2 s wait.
            Ctrl.collectUI.GetComponent<CollectUI>().btnRewardFree.onClick.Invoke();
            Ctrl.CloseCollectUI();
        }, "wait 0.2");
        Assert.Equal(CollectUI.DoReceiveType.success, got);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void Wheel_fills_its_plate_and_exchange_slot_when_data_comes_after_an_empty_load()
    {
        Ctrl.OpenLuckyTurntableUI();
        try
        {
            Wait(0.2f);
            var ui = Ctrl.luckyTurntableUI.GetComponent<TurntableUI>();
            // A null payload first stands for an empty load; the real data that follows must still
            // fill every plate and the exchange slot.
            EventBus.GetInstance().Emit(EventDef.LOAD_TURNTABLE_DATA_SUCCESS, null);
            EventBus.GetInstance().Emit(EventDef.LOAD_TURNTABLE_DATA_SUCCESS, TurntableDataManager.GetInstance().GetTurntableData());
            Assert.All(ui.objTurntablePlate.GetComponentsInChildren<PlateItem>(true), p => Assert.True(p.gameObject.activeSelf));
            Assert.True(ui.objExchangePad.GetComponentInChildren<ExchangeItem>(true).gameObject.activeSelf);
        }
        finally { Ctrl.CloseLuckyTurntableUI(); }
    }

    [Fact]
    public void Shell_calls_reach_the_shell_and_bring_back_its_answers()
    {
        var m = MySentManager.GetInstance();
        UnityBridge.Reset();
        object granted = null;
        Action<object> onNative = d => granted = d;
        // The listener is removed in finally so it does not hold this test's local after the test
        // ends.
        EventBus.GetInstance().AddListener(EventDef.NATIVE_TASK_SUCCESS, onNative);
        string log;
        try
        {
            log = Play(() =>
            {
                m.ShowFullVideoAd(new JSONObject("{\"pos\":\"p\"}"), () => Debug.Log("full video done"), e => Debug.Log("full video failed"));
                m.ShowBannerAd("b1"); m.HideBannerAd("b1");
                m.ShowFlowAd("f1"); m.HideFlowAd("f1");
                m.ShowSplashAd("s1"); m.HideSplash();
                m.ShowInsterAd("i1");
                m.ReportAppLog("level_end", "{\"n\":1}");
                m.SetMaxLevel(12);
                m.RequestInstallPermission("install_pos");
            }, "wait 0.1");
        }
        finally { EventBus.GetInstance().RemoveListener(EventDef.NATIVE_TASK_SUCCESS, onNative); }
        foreach (string line in new[] { "showFullVideoAd: video watched to the end", "full video done", "showBannerAd b1",
            "hideBannerAd b1", "showFlowAd f1", "hideFlowAd f1", "showSplashAd s1", "hideSplash", "showInsterAd i1",
            "reportAppLog level_end {\"n\":1}", "setMaxLevel 12" })
            Assert.Contains(line, log);
        // The install request comes back as a NATIVE_TASK_SUCCESS event carrying the position it
        // was asked for.
        Assert.Equal("install_pos", ((JSONObject)granted)["pos"].str);

        // After a reset the bridge answers as a guest: red config "1", not logged in, uid "guest",
        // empty token.
        Assert.Equal("1", m.IsRedConfig("red_packet"));
        Assert.False(m.IsLogin());
        Assert.Equal("guest", m.GetUID());
        Assert.Equal("", m.GetUserToken());
    }

    [Fact]
    public void Skipped_full_video_fails_and_approve_mode_shows_no_flow_ad()
    {
        var m = MySentManager.GetInstance();
        // The variable is read during the call, so setting it in process is enough; setting it to
        // null in finally removes it again.
        Environment.SetEnvironmentVariable("STUB_AD_SKIP", "1");
        GameMain.GetInstance().isApprove = true;
        string log;
        try { log = Play(() => { m.ShowFullVideoAd(new JSONObject(), null, e => Debug.Log("failed: " + e)); m.ShowFlowAd("f2"); }, "wait 0.1"); }
        finally
        {
            Environment.SetEnvironmentVariable("STUB_AD_SKIP", null);
            GameMain.GetInstance().isApprove = false;
        }
        Assert.Contains("failed: 全屏视频广告未看完", log);
        Assert.DoesNotContain("showFlowAd", log);
    }

    [Fact]
    public void Prompt_button_shows_its_count_or_the_ad_tips_and_shakes_until_stopped()
    {
        var pb = GameMain.GetInstance().gameMenu.transform.Find("promptBtn").GetComponent<PromptButton>();
        // The reward count set here is the +2 that appears in the tips text once the prompt count
        // reaches zero.
        pb.SetRewardHelpNum(2);
        pb.SetNumText(3);
        Assert.Contains("promptBtn/numText = x3", Play(null, "show MainCanvas/GameMenu/promptBtn"));
        Assert.False(pb.playerImg.activeSelf);

        pb.SetNumText(0);
        string shown = Play(null, "show MainCanvas/GameMenu/promptBtn");
        Assert.Contains("tipsText = 看完1次广告:提示+2", shown);
        Assert.DoesNotContain("numText", shown);
        Assert.True(pb.playerImg.activeSelf);
        // The tips hide by themselves within 3.1 s, while playerImg stays as set.
        Wait(3.1f);
        Assert.False(pb.tipsObj.activeSelf);

        pb.StartShakingAnimation();
        Wait(0.1f);
        Assert.NotEqual(0f, pb.btnImage.transform.localEulerAngles.z);
        pb.StopShakingAnimation();
        // After stopping, the button is given up to 6 s to settle back to zero rotation.
        Wait(6f);
        Assert.Equal(0f, pb.btnImage.transform.localEulerAngles.z);
    }

    [Fact]
    public void Turntable_button_spins_and_pulses_its_red_dot_until_stopped()
    {
        var tb = GameMain.GetInstance().gameMenu.transform.Find("turntableBtn").GetComponent<TurntableButton>();
        Transform wheel = tb.turntable.transform.Find("turntableIn");
        tb.PlayTurntableBtnAllAnimation();
        tb.PlayRadDotAnimation();
        Wait(0.05f);
        Assert.True(tb.radDot.transform.localScale.x > 1.1f);
        Wait(0.45f);
        // Unity reports euler angles in 0 to 360, so a clockwise quarter turn from 0 (-90) reads
        // as 270; precision 0 compares after rounding.
        Assert.Equal(270f, wheel.eulerAngles.z, 0);   // a quarter turn clockwise
        tb.StopTurntableBtnAllAnimation();
        tb.StopRadDotAnimation();
        float stoppedAt = wheel.eulerAngles.z;
        Wait(3f);
        // Once stopped, the wheel keeps its angle and the red dot returns to unit scale and is
        // hidden.
        Assert.Equal(stoppedAt, wheel.eulerAngles.z);
        Assert.Equal(Vector3.one, tb.radDot.transform.localScale);
        Assert.False(tb.radDot.activeSelf);
    }

    [Fact]
    public void Dialogs_pop_in_from_nothing_and_the_cube_moves_to_its_place()
    {
        Ctrl.OpenSettingUI();
        try
        {
            // Opening sets the scale to zero at once; the pop-in brings it to one within 0.5 s.
            Assert.Equal(Vector3.zero, Ctrl.settingUI.transform.localScale);
            Wait(0.5f);
            Assert.Equal(Vector3.one, Ctrl.settingUI.transform.localScale);
        }
        finally { Ctrl.CloseSettingUI(); }
        Wait(2f);
        Assert.Equal(new Vector3(1, 1, 0), SceneBuilder.Root.transform.Find("cube").position);
    }

    [Fact]
    public void Button_click_interval_plays_the_click_and_lets_one_click_through_per_second()
    {
        var go = new GameObject("intervalBtn");
        go.transform.SetParent(SceneBuilder.Root.transform, false);
        int clicks = 0;
        go.AddComponent<Button>().onClick.AddListener(() => clicks++);
        go.AddComponent<ButtonClickInterval>();
        try
        {
            // Two taps in the same moment give one click; the interval also logs the click and
            // plays AudioCtrl's click clip.
            string log = Play(null, "wait 0.1\ntap MainCanvas/intervalBtn\ntap MainCanvas/intervalBtn");
            Assert.Equal(1, clicks);
            Assert.Contains("is click intervalBtn", log);
            AudioSource click = AudioCtrl.GetInstance().onClickAS;
            Assert.True(click.isPlaying);
            Assert.Same(AudioCtrl.GetInstance().click, click.clip);
            // A second later the interval has passed and the next tap gets through.
            Play(null, "wait 1\ntap MainCanvas/intervalBtn");
            Assert.Equal(2, clicks);
        }
        finally { UnityEngine.Object.DestroyImmediate(go); }
    }

    [Fact]
    public void Audio_effects_play_their_clip_and_are_removed_when_it_ends()
    {
        var audio = AudioCtrl.GetInstance();
        audio.PlayWinAudio();
        AudioSource win = audio.GetComponentsInChildren<AudioSource>().Single(s => s.clip == audio.win);
        Assert.True(win.isPlaying);
        Wait(audio.win.length + 0.1f);
        // The win sound's AudioSource child is gone once its clip length plus 0.1 s has passed.
        Assert.DoesNotContain(audio.GetComponentsInChildren<AudioSource>(), s => s.clip == audio.win);
    }

    [Fact]
    public void Guide_mask_passes_a_tap_on_the_target_through_and_no_other()
    {
        GameObject mask = Ctrl.guideMask;
        var permeate = mask.GetComponent<EventPermeate>();
        bool wasActive = mask.activeSelf;
        GameObject oldTarget = permeate.target1;
        var target = new GameObject("guideTarget");
        target.transform.SetParent(SceneBuilder.Root.transform, false);
        target.transform.position = new Vector3(300, 500, 0);
        int clicks = 0;
        target.AddComponent<Button>().onClick.AddListener(() => clicks++);
        try
        {
            mask.SetActive(true);
            // ShowHelp is given the new target's Image; the mask then sees one click at the
            // target's position and one at the opposite point.
            mask.GetComponent<Guide>().ShowHelp(2, target.AddComponent<Image>());
            foreach (var at in new[] { new Vector2(300, 500), new Vector2(-300, -500) })
                ExecuteEvents.Execute(mask, new PointerEventData(EventSystem.current) { position = at }, ExecuteEvents.pointerClickHandler);
            Assert.Equal(1, clicks);
        }
        finally
        {
            // The mask is shared with other tests, so its old target1 and active state are put
            // back along with removing the target.
            permeate.target1 = oldTarget;
            mask.SetActive(wasActive);
            UnityEngine.Object.DestroyImmediate(target);
        }
    }
}
