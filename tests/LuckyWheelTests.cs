/*
 * Runs the player process on a fresh folder copied from one tutorial run, opens the wheel from the
 * home menu, feeds a script of taps, waits and dumps, and checks the printed lines. Each test
 * passes optional environment settings, such as the draw seed, and asserts on the combined output,
 * often by position. Text after the last dump of MainCanvas/GameMain shows what is still open at
 * the end of a run. The tutorial folder is made once, and its JSON files are copied per test so no
 * test sees another's saved state.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The lucky wheel, played from the home screen's wheel button.
public class LuckyWheelTests
{
    const string Ui = "MainCanvas/LuckyTurntableUI/";
    const string Done = "MainCanvas/TurntableCompleteUI/";

    /// <summary>
    /// Lazy runs the tutorial only on first use; after that the same folder is only read from, as
    /// the template for every test in the class.
    /// </summary>
    static readonly Lazy<string> Tutorial = new Lazy<string>(PlayerRun.NewPhoneAfterTutorial);

    /// <summary>A phone that has done the tutorial (a copy, so each test has its own player), on the wheel.</summary>
    static string Wheel(string script, params string[] env)
    {
        string dir = PlayerRun.NewPhone();
        // Only the top-level *.json files are copied, which carries over the tutorial player's
        // saved state into the new folder.
        foreach (string f in Directory.GetFiles(Tutorial.Value, "*.json"))
            File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        // The wheel button tap and a one-second wait are put in front of every script, so each
        // script starts with the wheel already open.
        return PlayerRun.Run(dir, "tap MainCanvas/GameMenu/turntableBtn\nwait 1\n" + script, env);
    }

    /// <summary>
    /// Counts whole lines equal to line: the text is escaped and anchored with ^ and $ in Multiline
    /// mode, so a line that only contains it is not counted. For example, "a\nab\na" with line "a"
    /// gives 2.
    /// </summary>
    static int Count(string output, string line) => Regex.Matches(output, "^" + Regex.Escape(line) + "$", RegexOptions.Multiline).Count;

    [Fact]
    public void Wheel_shows_its_data_and_rules_exchange_address_and_back_work()
    {
        // Opens the rules and lists MainCanvas while they are up, closes them, taps exchange and
        // address with no fragments, dumps everything, then leaves the wheel and lists again.
        string o = Wheel($"show {Ui}\ntap {Ui}btnRule\nlist MainCanvas\ntap MainCanvas/TurntableHelpUI/btnClose\n" +
            $"tap {Ui}objExchangePad/ExchangeItem0/btnExchange\ntap {Ui}btnAddress\nshow\ntap {Ui}btnBack\nlist MainCanvas\n");
        Assert.Contains(Ui + "textCoinNum = 0", o);
        Assert.Contains(Ui + "textSunlightNum = 20", o);
        Assert.Contains(Ui + "textLotteryTimes = 0/10", o);
        Assert.Contains(Ui + "textLuckyValue = 0", o);
        Assert.Contains(Ui + "textResetTime = 每日 <color=#ffffff>00:00</color> 重置", o);
        Assert.Contains(Ui + "textActiveTime = 活动时间：2024.5.1 - 2024.5.7", o);
        // Expected plate amounts for PlateItem0 to PlateItem7, in plate order.
        string[] counts = { "2000", "20", "50", "1", "200", "200", "10", "1" };
        for (int i = 0; i < 8; i++)
            Assert.Contains($"{Ui}objTurntablePlate/PlateItem{i}/textNum = {counts[i]}", o);
        Assert.Contains(Ui + "objExchangePad/ExchangeItem0/textName = 5元话费", o);
        Assert.Contains(Ui + "objExchangePad/ExchangeItem0/progressValue = 0/10", o);
        // The trailing " /" matches only the help panel's own list line; one match means it
        // appears in the list taken while open and not in the one after leaving.
        Assert.Equal(1, Count(o, "MainCanvas/TurntableHelpUI /"));
        Assert.Contains("textContent = 碎片未集满，尚不能兑换！", o);
        Assert.Contains("textContent = 碎片未集满，暂时不需要填写收货地址", o);
        // Rules closed, then the wheel itself: neither is listed at the end.
        string last = o.Substring(o.LastIndexOf("MainCanvas/GameMain"));
        Assert.DoesNotContain("TurntableHelpUI", last);
        Assert.DoesNotContain("LuckyTurntableUI", last);
    }

    [Fact]
    public void Spin_shows_the_drawn_reward_and_claims_it_direct_or_doubled_after_an_ad()
    {
        // Seed 9 draws the 5-yuan fragment (claimed directly), then 200 gold (an ad spin, claimed doubled).
        string o = Wheel($"tap {Ui}btnLottery\nwait 5\nshow {Done}\nwait 3\ntap {Done}btnReceiveAd\nwait 1\n" +
            "show MainCanvas/ReceiveCompleteUI\nshow " + Ui + "\nwait 3\n" +
            $"tap {Ui}btnLottery\nwait 5\nshow {Done}\ntap {Done}btnReceiveAd\nwait 1\n" +
            "show MainCanvas/ReceiveCompleteUI\nshow " + Ui + "\nlist MainCanvas\n" +
            $"tap {Ui}objExchangePad/ExchangeItem0/btnExchange\nshow\n", "STUB_WHEEL_SEED=9");
        // Positions of the two lottery requests; the output is cut at them so each spin's ad can
        // be checked within its own stretch.
        int first = o.IndexOf("[shell] requestNet game/wheel/lottery");
        int second = o.IndexOf("[shell] requestNet game/wheel/lottery", first + 1);
        // The first spin costs nothing: no rewarded ad is shown before its request.
        Assert.DoesNotContain("[shell] showReward", o.Substring(0, first));
        Assert.Contains(Done + "textReceiveNum = x 1", o);
        // Whole-line counts keep the rewardad request and the plain reward request apart: each is
        // made exactly once across the two claims.
        Assert.Equal(1, Count(o, "[shell] requestNet rewardad"));
        Assert.Contains("ReceiveCompleteUI/objReceiveInfo/textReceiveNum = x 1", o);
        Assert.Contains(Ui + "objExchangePad/ExchangeItem0/progressValue = 1/10", o);
        Assert.Contains(Ui + "textLotteryTimes = 1/10", o);
        // The second spin plays an ad first; its claim plays another and is doubled.
        Assert.Contains("[shell] showReward", o.Substring(first, second - first));
        Assert.Contains(Done + "textReceiveNum = x 200", o);
        Assert.Equal(1, Count(o, "[shell] requestNet reward"));
        Assert.Contains("ReceiveCompleteUI/objReceiveInfo/textReceiveNum = x 200", o);
        // 400 is the drawn 200 gold doubled, starting from 0 coins.
        Assert.Contains(Ui + "textCoinNum = 400", o);
        Assert.Contains(Ui + "textLotteryTimes = 2/10", o);
        // The lucky value rises by one per draw here, so two draws give 2.
        Assert.Contains(Ui + "textLuckyValue = 2", o);
        // The trailing space limits the match to the popup's own line in the last list, not its
        // children: the completion popup is closed by then.
        Assert.DoesNotContain("MainCanvas/TurntableCompleteUI ", o.Substring(o.LastIndexOf("MainCanvas/GameMain")));
        // After two draws one tap on exchange shows one toast.
        Assert.Single(Regex.Matches(o, "textContent = 碎片未集满，尚不能兑换！"));
    }

    [Fact]
    public void With_no_draws_left_a_toast_says_so_and_the_record_lists_every_draw()
    {
        // Each spin waits 8 s for the draw and popup, then closes the popup; ten of them use up
        // the 10 daily draws.
        string spin = $"tap {Ui}btnLottery\nwait 8\ntap {Done}btnClose\nwait 1\n";
        string o = Wheel(string.Concat(System.Linq.Enumerable.Repeat(spin, 10)) +
            $"tap {Ui}btnLottery\nwait 1\nshow\ntap {Ui}btnRecord\nwait 1\nshow MainCanvas/TurntableRecordUI\n" +
            "tap MainCanvas/TurntableRecordUI/btnClose\nlist MainCanvas\n");
        // Ten requests, not eleven: the eleventh tap, with no draws left, never reaches the
        // server.
        Assert.Equal(10, Count(o, "[shell] requestNet game/wheel/lottery"));
        Assert.Contains(Ui + "textLotteryTimes = 10/10", o);
        Assert.Contains("MainCanvas/toastUIPrf(Clone)/textContent = 抽奖次数不足", o);
        // One record row per draw, each with a time line and a numeric amount.
        Assert.Equal(10, Regex.Matches(o, @"prefabRecordItem\(Clone\)/textTime = 2024\.5\.1").Count);
        Assert.Equal(10, Regex.Matches(o, @"prefabRecordItem\(Clone\)/textNum = \d+").Count);
        Assert.DoesNotContain("TurntableRecordUI", o.Substring(o.LastIndexOf("MainCanvas/GameMain")));
    }

    [Fact]
    public void Reset_restarts_the_cycle_before_the_days_first_draw_and_is_disabled_after_it()
    {
        // Taps reset, dumps the dialog and confirms; the script runs it once before any draw and
        // once after one.
        string reset = "tap " + Ui + "btnReset\nshow MainCanvas/TurntableResetUI\ntap MainCanvas/TurntableResetUI/btnOk\nwait 1\n";
        string o = Wheel(reset + "show\n" + $"tap {Ui}btnLottery\nwait 8\ntap {Done}btnClose\nwait 1\n" + reset +
            "list MainCanvas\ntap MainCanvas/TurntableResetUI/btnCancel\nlist MainCanvas\n");
        Assert.Contains("TurntableResetUI/textTips = 提示：\\n您所积累的奖品碎片将会被重置清零", o);
        // Only one reset request reaches the server, because the OK tapped after a draw does
        // nothing.
        Assert.Equal(1, Count(o, "[shell] requestNet wheel/reset"));
        Assert.Equal(1, Count(o, "MainCanvas/toastUIPrf(Clone)/textContent = 已为您重置抽奖周期，请记得按时来抽奖哦"));
        Assert.Contains("TurntableResetUI/textTips = 提示：\\n今日已进行抽奖，无法重置，请明日再试！", o);
        // The disabled OK leaves the dialog open; cancel closes it.
        int lists = o.LastIndexOf("MainCanvas/GameMain", o.LastIndexOf("MainCanvas/GameMain") - 1);
        // lists is where the second-to-last GameMain dump starts, the one taken before cancel;
        // from there the dialog's own line appears once, so it is open before cancel and gone
        // after.
        Assert.Equal(1, Count(o.Substring(lists), "MainCanvas/TurntableResetUI /"));
    }
}
