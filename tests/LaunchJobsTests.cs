using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The jobs from launch to the water pool, driven through the player; the error table is a public
// call, so it runs in process (hence the collection).
[Collection("in-process")]
public class LaunchJobsTests
{
    const string Drop = "MainCanvas/GameMenu/waterDrop/waterDrop", Sun = "MainCanvas/GameMenu/sunLauncher/sunshinePrf(Clone)";
    const string Apple = "tap MainCanvas/GameMenu/appleArray/appleArray", Hole = "tap MainCanvas/GameMenu/waterHole\nshow MainCanvas/GameMenu/waterHole\n";

    static string Repeat(int n, string s) => string.Concat(Enumerable.Repeat(s, n));

    [Fact]
    public void Launch_shows_the_home_tab_with_counters_apple_stages_pool_and_stored_drops_and_the_tabs_switch()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        string o = PlayerRun.Run(dir, $"show MainCanvas/LoadingUI\nshow MainCanvas/GameMenu\n{Apple}1\n{Apple}2\n{Apple}3\n{Apple}4\n" +
            $"show MainCanvas/GameMenu/appleArray\n{Apple}0\nshow MainCanvas/AppleCollectUI\ntap MainCanvas/lowBar/taskButton\n" +
            "show MainCanvas/GameMenu\nshow MainCanvas/TaskUI/objCoinInfo\ntap MainCanvas/lowBar/myButton\nshow MainCanvas/TaskUI\n" +
            "show MainCanvas/WithdrawUI\ntap MainCanvas/lowBar/homeButton\nshow MainCanvas/WithdrawUI\nwait 40\nshow MainCanvas/GameMenu/waterDrop\n");
        // The loading panel is up only until the tree arrives, before the first command.
        PlayerRun.InOrder(o, "not active: MainCanvas/LoadingUI", "numInfo/coinNumText = 0", "numInfo/appleNumText = 2", "waterHole/numText = 2g",
            // Stage ends from grow times 12000, 5370, 1000, 3000 s with stages of 1800, 3600, 5400, 7200 s; the first is ripe.
            "appleArray1/timeBar/timeText = 01:40:00", "appleArray2/timeBar/timeText = 00:30", "appleArray3/timeBar/timeText = 13:20",
            "appleArray4/timeBar/timeText = 40:00", "AppleCollectUI/appleNumText = x 1",
            "not active: MainCanvas/GameMenu", "TaskUI/objCoinInfo/textNum = 0",
            "not active: MainCanvas/TaskUI", "WithdrawUI/textMoneyDesc =", "not active: MainCanvas/WithdrawUI");
        string stored = Regex.Matches(o, Regex.Escape(Drop) + @"0/numText = \d+mg").Last().Value;
        Assert.Contains(stored, PlayerRun.Run(dir, "show MainCanvas/GameMenu/waterDrop\n"));
    }

    [Fact]
    public void Guidelines_links_show_the_texts_agree_keeps_them_away_and_disagree_exits_the_app()
    {
        string dir = PlayerRun.NewPhone(), G = "tap MainCanvas/ProtectionGuidelinesUI/";
        string o = PlayerRun.Run(dir, $"list MainCanvas\n{G}userAgreementBtn\nshow MainCanvas/UserAgreementUI\ntap MainCanvas/UserAgreementUI/closeBtns\n" +
            $"{G}privacyPolicyBtn\nshow MainCanvas/PrivacyPolicyUI\ntap MainCanvas/PrivacyPolicyUI/closeBtns\n{G}okBtn\nlist MainCanvas\n");
        string Page(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", name + ".txt"))
            .Replace("{gamename}", "多多果园").Replace("\r", "").Replace("\n", "\\n");
        PlayerRun.InOrder(o, "MainCanvas/ProtectionGuidelinesUI /", "UserAgreementUI/content/infoText = " + Page("userAgreement"),
            "PrivacyPolicyUI/content/infoText = " + Page("privacyPolicy"));
        Assert.Single(Regex.Matches(o, "MainCanvas/ProtectionGuidelinesUI /"));
        Assert.DoesNotContain("ProtectionGuidelinesUI", PlayerRun.Run(dir, "list MainCanvas\n"));

        string exit = PlayerRun.Run(PlayerRun.NewPhone(), $"{G}exitBtn\nshow MainCanvas\n");
        Assert.Contains("[shell] appExit", exit);
        Assert.DoesNotContain("MainCanvas/", exit.Substring(exit.IndexOf("[shell] appExit", StringComparison.Ordinal)));
    }

    [Fact]
    public void Tutorial_runs_each_step_to_the_finish_then_drops_fill_and_the_pool_drains()
    {
        // Step 6 lists apple 4 (ripened by step 5, so it glows) before its tap; step 9 shows the gold counter.
        string script = PlayerRun.TutorialScript.Replace("wait 2\ntap MainCanvas/GuideMask\nwait 3\ntap MainCanvas/GuideMask\nwait 5\n",
            "wait 2\nlist MainCanvas/GameMenu/appleArray/appleArray4\ntap MainCanvas/GuideMask\nwait 3\ntap MainCanvas/GuideMask\nwait 5\nshow MainCanvas/GameMenu/numInfo\n");
        string o = PlayerRun.Run(PlayerRun.NewPhone(), script + "show MainCanvas/HelpUI\nwait 62\nshow MainCanvas/GameMenu\n");
        PlayerRun.InOrder(o, "CheckHelp stap HelpStep1", "HelpStep2", "DropJumpToHole", "HelpStep3", "MoveToAccelerateSunBtn", "HelpStep4",
            "HelpStep5", "HelpStep6", "appleArray4/bigAppleLight1EffectFrame", "HelpStep7", "HelpStep8", "HelpStep9",
            "numInfo/coinNumText = 100\n", "HelpStep10", "requestNet game/tutorial/finish",
            "CheckHelp stap HelpOver", "waterHole/numText = 2.0g", Drop + "0/numText = ");
        Assert.DoesNotContain("helpInfoPanelArray", o.Substring(o.LastIndexOf("HelpOver", StringComparison.Ordinal)));
    }

    [Fact]
    public void Drops_fill_show_the_full_bubble_and_are_claimed_free_doubled_or_kept_when_the_ad_is_skipped()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial(), Task = "tap MainCanvas/lowBar/taskButton\nshow MainCanvas/TaskUI/objDripInfo\ntap MainCanvas/lowBar/homeButton\n";
        string o = PlayerRun.Run(dir, $"wait 900\nshow MainCanvas/GameMenu\ntap {Drop}0\nshow MainCanvas/CollectUI\nwait 3.5\n" +
            $"tap MainCanvas/CollectUI/btnRewardFree\nwait 3\n{Task}tap {Drop}1\ntap MainCanvas/CollectUI/btnRewardAd\nwait 3\n{Task}");
        // Pool 2000 less 15 intervals of 10 (4 growing apples, 2 weeds), then +30 free and +30 x 2 after the ad.
        PlayerRun.InOrder(o, Drop + "2/numText = 30mg", "bubbleTipsPrf(Clone)/infoText = 水滴已满\\n请及时领取",
            "CollectUI/objCollectInfo/textCollectNum = x 30mg", "objDripInfo/textNum = 1.88K", "[shell] showReward: video watched to the end",
            "objDripInfo/textNum = 1.94K");

        // Full again, generation restarted by the wheel's refresh; after the skipped ad it goes on, so the water-full bubble returns.
        string skipped = PlayerRun.Run(dir, "wait 900\ntap MainCanvas/GameMenu/turntableBtn\ntap MainCanvas/LuckyTurntableUI/btnBack\n" +
            $"tap {Drop}2\ntap MainCanvas/CollectUI/btnRewardAd\nshow MainCanvas/toastUIPrf(Clone)\nshow MainCanvas/GameMenu/waterDrop\n" +
            "wait 11\nshow MainCanvas/GameMenu\n", "STUB_AD_SKIP=1");
        PlayerRun.InOrder(skipped, "showReward: video skipped", "toastUIPrf(Clone)/textContent = 视频未看完", Drop + "2/numText = 30mg",
            "bubbleTipsPrf(Clone)/infoText = 水滴已满\\n请及时领取");
    }

    [Fact]
    public void Falling_sun_is_intercepted_to_the_daily_limit_lands_on_heaps_and_full_heaps_are_collected()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // One short of the day's 300, the first fall (2) is skipped and the next (1) still falls and lands.
        PlayerRun.EditServer(dir, p => p["SunFallDayCount"] = 299);
        string last = PlayerRun.Run(dir, "wait 75\nshow MainCanvas/GameMenu/sunHeap\n");
        Assert.Matches(@"sunHeap\d/numText = x1\n", last);
        PlayerRun.EditServer(dir, p => p["SunFallDayCount"] = 0);
        // A run with no later request leaves the server clock where it started, so the next start falls at the same point of
        // the 30 s sun period.
        Match m = Regex.Match(last, @"""ts"":(\d+),""water_incr_time"":\d+,""sun_incr_time"":(\d+)");
        int firstSun = 30 - (int)(long.Parse(m.Groups[1].Value) - long.Parse(m.Groups[2].Value));
        string claim = $"tap {Sun}\nwait 3.5\ntap MainCanvas/CollectUI/btnRewardAd\nwait 26.1667\n";
        string o = PlayerRun.Run(dir, $"wait {firstSun + 2}\ntap {Sun}\nshow MainCanvas/CollectUI\nwait 3.5\ntap MainCanvas/CollectUI/btnRewardAd\n" +
            $"wait 26.1667\nshow MainCanvas/GameMenu/sunHeap\n{Repeat(9, claim)}tap {Sun}\nshow MainCanvas\nwait 600\nshow MainCanvas/GameMenu\n" +
            "tap MainCanvas/GameMenu/sunHeap/sunHeap0\nshow MainCanvas/CollectUI\nwait 3.5\ntap MainCanvas/CollectUI/btnRewardFree\nwait 3\n" +
            "tap MainCanvas/GameMenu/accelerateSunBtn\nshow MainCanvas/AccelerateSunUI/sunNumText\n");
        Assert.Equal(10, Regex.Matches(o, "requestNet game/sun/gain\n").Count);
        // Pool 20, + 3 direct claims of 2, + 7 doubled claims of 2, + a heap of 10.
        PlayerRun.InOrder(o, "CollectUI/objCollectInfo/textCollectNum = x 2", "sunHeap0/numText = x1", "toastUIPrf(Clone)/textContent = 拦截已达上限，请明日再试。",
            "sunHeap2/numText = x10", "infoText = 阳光已满\\n请及时领取", "CollectUI/objCollectInfo/textCollectNum = x 10", "sunNumText = 64");
    }

    [Fact]
    public void Pool_drains_each_interval_its_tips_follow_and_apples_stop_growing_when_it_runs_dry()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // 2000 used at 10 an interval (4 growing apples at 2, 2 weeds at 1) lasts 200 minutes.
        PlayerRun.InOrder(PlayerRun.Run(dir, Hole + "wait 60\n" + Hole), "waterHole/numText = 2g", "infoText = 水滴剩余：2g\\n剩余可用：03:20:00",
            "waterHole/numText = 2.0g", "infoText = 水滴剩余：2.0g\\n剩余可用：03:19:00");

        // The server's player has a pool too small for one interval.
        PlayerRun.EditServer(dir, p => p["Water"] = 5.0);
        string o = PlayerRun.Run(dir, $"{Hole}{Apple}2\nshow MainCanvas\nwait 60\ntap {Drop}0\nwait 3.5\ntap MainCanvas/CollectUI/btnRewardFree\n" +
            $"wait 3\n{Apple}2\nshow MainCanvas/GameMenu/appleArray\n{Hole}");
        PlayerRun.InOrder(o, "waterHole/numText = 5mg", "infoText = 水滴不足！\\n请收集水滴！", "textContent = 水量不足，苹果已停止生长！",
            // a minute dry left the apple 30 s from its next stage; it grows again once the pool covers an interval
            "requestNet game/water/collect\n", "appleArray2/timeBar/timeText = 00:2", "后停止生长");
    }

    [Fact]
    public void Error_table_answers_each_code_with_its_message()
    {
        DataManager.GetInstance();
        Assert.Equal("服务器错误", DataManager.GetErrorData("-1"));
        Assert.Equal("请求失败，请稍后再试", DataManager.GetErrorData("1"));
        Assert.Equal("未知的请求", DataManager.GetErrorData("404"));
    }
}
