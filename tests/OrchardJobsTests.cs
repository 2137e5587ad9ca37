/*
 * Drives the orchard's home-screen jobs through the player process and checks the printed dumps,
 * toasts and shell request lines. Most checks go through PlayerRun.InOrder, so each expected line
 * must come after the one before it. Prices are not fixed, so they are read from the output with
 * Price, and expected sums are worked out from them. Where a state would take hours of play,
 * EditServer rewrites the saved server JSON in the folder before a run. A later Run on the same
 * folder continues from what the earlier run left.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

// The orchard jobs (apples, accelerate, cask, market, weeding, how to play, toasts), driven through the player.
// Where a job needs a state that takes hours of play (baskets used up, uses past the free ones, a weed about to
// regrow), the server's saved player is set to it between starts, as another phone would have left it.
public class OrchardJobsTests
{
    /// <summary>
    /// Apple has no slot index, so a script appends one, as in {Apple}3, to tap that apple slot.
    /// </summary>
    const string Menu = "MainCanvas/GameMenu/", Apple = "tap MainCanvas/GameMenu/appleArray/appleArray";
    const string Prices = "show MainCanvas/FruitMarketUI/pricelArray";

    /// <summary>
    /// Starts right after the first from and stops at the first to found after that point; ordinal
    /// comparison matches the text character for character.
    /// </summary>
    static string Between(string s, string from, string to)
    {
        int a = s.IndexOf(from, StringComparison.Ordinal) + from.Length;
        return s.Substring(a, s.IndexOf(to, a, StringComparison.Ordinal) - a);
    }

    /// <summary>
    /// Parses the first capture group of pattern; if nothing matches, the group is empty and
    /// int.Parse throws.
    /// </summary>
    static int Price(string output, string pattern) => int.Parse(Regex.Match(output, pattern).Groups[1].Value);

    [Fact]
    public void Apples_show_the_time_bar_or_the_harvest_panel_then_sell_store_and_run_out_of_baskets()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // One basket left, and apple slots 1 and 2 given a Grow of 18000, which is 15400 + 2600
        // from the accelerate test, so both are ripe; slot 3 stays growing and shows its time bar.
        PlayerRun.EditServer(dir, p => { p["Bags"] = 1; p["Fruits"][1]["Grow"] = 18000; p["Fruits"][2]["Grow"] = 18000; });
        // Slot 0 is sold, slot 1 is stored in the cask, and slot 2 is stored with no baskets left,
        // which brings the toast.
        string o = PlayerRun.Run(dir, $"{Apple}3\nshow {Menu}appleArray\n{Apple}0\nshow MainCanvas/AppleCollectUI\n" +
            $"tap MainCanvas/AppleCollectUI/sellBtn\nwait 3\nshow {Menu}numInfo\n{Apple}1\ntap MainCanvas/AppleCollectUI/caskBtn\n" +
            $"wait 3\nshow {Menu}numInfo\n{Apple}2\nshow MainCanvas/AppleCollectUI\ntap MainCanvas/AppleCollectUI/caskBtn\n" +
            "show MainCanvas/toastUIPrf(Clone)\n");
        // With 0 coins before the sale, the coin line after selling one apple must equal the price
        // read here; the "\n" keeps a longer number from matching.
        int price = Price(o, @"sellInfo = 当前价格：(\d+)金币");
        // "gain\n" cannot match "gainsell"; 3 apples are the tutorial's 2 plus the one stored.
        PlayerRun.InOrder(o, "appleArray3/timeBar/timeText = 13:20", "caskInfo = 木筐剩余：1个", "[shell] requestNet game/fruit/gainsell",
            $"numInfo/coinNumText = {price}\n", "[shell] requestNet game/fruit/gain\n", "numInfo/appleNumText = 3",
            "caskInfo = 木筐剩余：0个", "textContent = 木筐已用完，请先去集市出售苹果");
    }

    [Fact]
    public void Accelerate_panel_shows_server_counts_ripens_adds_hours_plays_ads_past_the_free_uses_and_warns_when_short()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // Two accelerate uses are already spent on the saved player, so the panel's daily counts
        // start from that value.
        PlayerRun.EditServer(dir, p => p["AccelUsed"] = 2);
        const string Open = "tap MainCanvas/GameMenu/accelerateSunBtn\n", RipeNow = "tap MainCanvas/AccelerateSunUI/ripeNowBtn\n";
        string o = PlayerRun.Run(dir, Open + "show MainCanvas/AccelerateSunUI\nlist MainCanvas/AccelerateSunUI/ripeNowBtn\n" +
            "list MainCanvas/AccelerateSunUI/add4HBtn\n" + RipeNow + "show MainCanvas/toastUIPrf(Clone)\n" +
            $"tap MainCanvas/AccelerateSunUI/add4HBtn\nwait 3\n{Apple}3\nshow {Menu}appleArray/appleArray3\n" +
            $"{Apple}0\ntap MainCanvas/AppleCollectUI/sellBtn\nwait 3\n{Open}{RipeNow}show\n");
        // Sun 20 of 30 for ripen now; 4 h bring the apple at 1000 s to 15400 s, 2600 s before ripe; the sold apple
        // then needs 600 more water than the 419 left.
        PlayerRun.InOrder(o, "subSunNum1Text = -30", "subSunNum2Text = -10", "subWaterNum1Text = -1.7g", "subWaterNum2Text = -1.6g",
            "btnInfo1Text = 今日：3/3次", "btnInfo2Text = 今日：3/5次", "ripeNowBtn/textImage", "add4HBtn/playImage",
            "textContent = 阳光不足,不可进行阳光加速.", "[shell] showReward", "[shell] requestNet game/fruit/accelerate\n",
            "appleArray3/timeBar/timeText = 43:", "textContent = 水滴不足,不可进行阳光加速.");
        // Only the add-hours button shows the play icon; ripen now shows no play icon at any point
        // in the run.
        Assert.DoesNotContain("ripeNowBtn/playImage", o);

        // With 30 sun and 2000 water, ripen now goes through; after 4 s each of the five slots is
        // tapped, and each one makes its own harvest info request.
        PlayerRun.EditServer(dir, p => { p["Sun"] = 30; p["Water"] = 2000; });
        o = PlayerRun.Run(dir, Open + RipeNow + "wait 4\n" + string.Concat(Enumerable.Range(0, 5).Select(i => $"{Apple}{i}\n")));
        Assert.Equal(5, Regex.Matches(o, "requestNet game/fruit/gain/info").Count);
    }

    [Fact]
    public void Cask_panel_shows_baskets_apples_and_sale_value_and_go_sell_opens_the_market()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        string o = PlayerRun.Run(dir, $"tap {Menu}caskBtn\nshow MainCanvas/CaskUI\ntap MainCanvas/CaskUI/goSellBtn\n" +
            "show MainCanvas/CaskUI\nshow MainCanvas/FruitMarketUI\n");
        int price = Price(o, @"当前售价:(\d+)金币/个");
        // The tutorial's 2 apples at the read price give 2 * price coins; go sell hides the cask
        // panel before the market's count is dumped.
        PlayerRun.InOrder(o, "caskNumText = 木筐剩余:10个", "appleNumText = 苹果x2个", $"出售可得{2 * price}金币",
            "not active: MainCanvas/CaskUI", "FruitMarketUI/appleNumText = 2个");
    }

    [Fact]
    public void Market_moves_its_price_window_marks_this_hour_reveals_prices_after_an_ad_and_sells_all()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        string o = PlayerRun.Run(dir, $"tap {Menu}marketBtn\n{Prices}\ntap MainCanvas/FruitMarketUI/rightBtn\n{Prices}/pricelArray0\n" +
            $"tap MainCanvas/FruitMarketUI/leftBtn\n{Prices}/pricelArray3\ntap MainCanvas/FruitMarketUI/showPriceBtn\n{Prices}\n" +
            "tap MainCanvas/FruitMarketUI/sellAllBtn\nwait 0.5\nshow MainCanvas/FruitMarketUI/coinNumText\nwait 2\n" +
            "show MainCanvas/FruitMarketUI/coinNumText\ntap MainCanvas/FruitMarketUI/sellAllBtn\nshow\n");
        // The current price is the one inside the large red markup; sell all turns the 2 apples
        // into 2 * price coins.
        int price = Price(o, @"priceNumText = <color=#ff4343><size=60>(\d+)<");
        // Seven past hours, this one and four to come: the window opens at this hour, the right arrow stops at the end.
        PlayerRun.InOrder(o, "pricelArray0/timeText = 当前", "pricelArray1/pricelText = ?", "pricelArray3/pricelText = ?",
            "pricelArray0/pricelText = ?", "pricelArray3/timeText = 当前", "[shell] showReward", "pricelArray0/timeText = 当前",
            "[shell] requestNet game/market/sell", "FruitMarketUI/coinNumText = ", $"FruitMarketUI/coinNumText = {2 * price}\n",
            "textContent = 价格已显示", "textContent = 暂无苹果出售");
        // From slot 3 of the first dump up to the moved window's current mark, no slot is marked
        // as this hour, which includes slot 0 after the right arrow.
        Assert.DoesNotContain("当前", Between(o, "pricelArray3/pricelText = ?", "pricelArray3/timeText = 当前"));
        // After the ad no price is hidden any more, right up to the sell request.
        Assert.DoesNotContain("pricelText = ?", Between(o, "[shell] showReward", "requestNet game/market/sell"));
        // Half a second into the sale, the coin text shows a nonzero value other than 2 * price,
        // because the stretch ends at the first final value, so the count climbs over time.
        Assert.Matches(@"FruitMarketUI/coinNumText = [1-9]\d*\n", Between(o, "market/sell", $"coinNumText = {2 * price}\n"));
    }

    [Fact]
    public void Weeding_lists_the_slots_cuts_the_first_grown_weed_after_an_ad_and_a_regrown_weed_brings_the_red_dot()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // Weed slot 2 wakes 40 s after the saved simulation time, so it shows a countdown and can
        // regrow during the next run.
        PlayerRun.EditServer(dir, p => p["Grasses"][2]["WakeAt"] = (long)p["SimTime"] + 40);
        const string Cut = "tap MainCanvas/GameMenu/cutGrassBtn\nshow MainCanvas/WeedingUI\ntap MainCanvas/WeedingUI/btnWeeding\nwait 2\n";
        string o = PlayerRun.Run(dir, $"list {Menu}cutGrassBtn\n{Cut}{Cut}list {Menu}grassArray\nlist {Menu}cutGrassBtn\n");
        PlayerRun.InOrder(o, "cutGrassBtn/redDot", "textTips = 剩余2株杂草待清除，每小时消耗 <color=#f92626>120mg</color> 水滴",
            "objGrass1/textStatus = 待清除", "objGrass2/textStatus = 待清除", "objGrass3/textStatus = 00:00:40后长出",
            "[shell] showReward", "requestNet game/grass/clear", "textTips = 剩余1株杂草待清除",
            "objGrass1/textStatus = 01:59:5", "objGrass2/textStatus = 待清除", "requestNet game/grass/clear");
        // After both grown weeds are cut, the two final lists print nothing under GameMenu.
        Assert.DoesNotContain("MainCanvas/GameMenu/", o.Substring(o.LastIndexOf("requestNet game/grass/clear")));

        // A visit to the task tab and back leaves the countdowns running: shortly before its time the weed is still away.
        o = PlayerRun.Run(dir, $"list {Menu}grassArray\ntap {Menu}cutGrassBtn\ntap MainCanvas/lowBar/taskButton\n" +
            $"tap MainCanvas/lowBar/homeButton\nwait 30\nlist {Menu}grassArray\nwait 15\nlist {Menu}grassArray\nlist {Menu}cutGrassBtn\n");
        // The regrown weed's line appears once: in the last list, not in the one taken 30 s in.
        Assert.Single(Regex.Matches(o, "grassArray/grassArray2\n"));
        PlayerRun.InOrder(o, "PlayShowGrassEffect grass_3", "grassArray/grassArray2\n", "cutGrassBtn/redDot");
    }

    [Fact]
    public void How_to_play_shows_its_text_and_a_toast_fades_out_and_is_destroyed()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // Reads the text file from the test output folder, so the check follows whatever that file
        // holds.
        string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/howToPlay.txt"));
        string o = PlayerRun.Run(dir, $"tap {Menu}howToPlayBtn\nshow MainCanvas/HowToPlayUI\ntap MainCanvas/HowToPlayUI/btnClose\n" +
            $"show MainCanvas/HowToPlayUI\ntap {Menu}accelerateSunBtn\ntap MainCanvas/AccelerateSunUI/ripeNowBtn\n" +
            "show MainCanvas/toastUIPrf(Clone)\nwait 3.5\nshow MainCanvas/toastUIPrf(Clone)\n");
        // The dump prints line breaks as a literal \n, so the file's first 40 characters are
        // normalized the same way before matching; after 3.5 s the toast object no longer exists.
        PlayerRun.InOrder(o, "HowToPlayUI/textContent = " + text.Replace("\r", "").Replace("\n", "\\n").Substring(0, 40),
            "not active: MainCanvas/HowToPlayUI", "toastUIPrf(Clone)/textTitle = 提示", "no object at path: MainCanvas/toastUIPrf(Clone)");
    }
}
