/*
 * Runs the player from a finished tutorial folder, opens the task tab, and checks its dumps, the
 * shell request lines and the reward popups. Rows are picked by index through Row, and Count
 * counts plain substrings rather than whole lines. Environment settings such as STUB_NO_OFFER and
 * STUB_NO_AD_PERMISSION change the shell's answers for one run. Later runs on the same folder see
 * the claims made by earlier ones.
 */
using System.Text.RegularExpressions;
using Xunit;

// The task tab and daily sign-in, driven from the player: rows, go buttons, claims through the reward popups.
public class TaskTabTests
{
    const string Open = "tap MainCanvas/lowBar/taskButton\nwait 1\n";
    const string Rows = "MainCanvas/TaskUI/objTaskPad/objTaskList/prefabTaskItem(Clone)";
    const string Times = "今日剩余次数：<size=34>";

    /// <summary>
    /// The #i suffix picks row i among the same-named clones, 0 to 3 for the four rows shown.
    /// </summary>
    static string Row(int i) => Rows + "#" + i + "/btnReceive";
    static int Count(string output, string what) => Regex.Matches(output, Regex.Escape(what)).Count;

    [Fact]
    public void Task_tab_shows_totals_sign_in_days_and_one_row_per_task_without_the_ad_authorize_task()
    {
        string o = PlayerRun.Run(PlayerRun.NewPhoneAfterTutorial(), Open + "show MainCanvas/TaskUI\n");
        Assert.Contains("MainCanvas/TaskUI/objCoinInfo/textNum = 0", o);
        Assert.Contains("MainCanvas/TaskUI/objDripInfo/textNum = 2K", o);
        Assert.Contains("objSignInList/SignInItem6/textTitle = 第7天", o);
        // Four rows, since the ad-authorize task is left out.
        Assert.Equal(4, Count(o, Rows + "/textTitle = "));
        Assert.DoesNotContain("textTitle = 开启广告授权", o);
        // Title, amount and progress lines are printed one after another, so joining them with \n
        // checks that they belong to the same row.
        Assert.Contains(Rows + "/textTitle = 收获3个苹果\n" + Rows + "/textNum = x300\n" + Rows + "/textProgress = 0/3", o);
        Assert.Contains(Rows + "/textSaveTimes = " + Times + "5</size> 次", o);
        Assert.Contains(Rows + "/textAddTimes = | 打卡天数+<size=42>1</size>", o);
    }

    [Fact]
    public void Go_buttons_open_home_play_an_ad_ask_permission_open_the_special_popup_and_jump_through_the_shell()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // With no offer, the special task's go shows a toast, and the special popup's times text
        // never appears.
        string tips = PlayerRun.Run(dir, Open + "tap " + Row(2) + "\nshow\n", "STUB_NO_OFFER=1");
        Assert.Contains("textContent = 暂无可体验的应用，请稍后再试", tips);
        Assert.DoesNotContain("MainCanvas/TaskSpecialUI/textTimes", tips);

        // Row 0 leaves for home, row 1 plays an ad, row 3 jumps to share, and row 2 first asks
        // permission, then opens the special popup, whose run button jumps through the shell.
        string o = PlayerRun.Run(dir, Open + "tap " + Row(0) + "\nshow MainCanvas/TaskUI\n" + Open +
            "tap " + Row(1) + "\nwait 1\nshow " + Rows + "#1\n" +
            "tap " + Row(3) + "\n" +
            "tap " + Row(2) + "\nshow MainCanvas/TaskSpecialUI\ntap " + Row(2) + "\nshow MainCanvas/TaskSpecialUI\n" +
            "tap MainCanvas/TaskSpecialUI/btnToRun\nshow MainCanvas/TaskSpecialUI\n", "STUB_NO_AD_PERMISSION=1");
        Assert.Contains("not active: MainCanvas/TaskUI", o);
        Assert.Contains("[shell] showReward: video watched to the end", o);
        Assert.Contains(Rows + "/textProgress = 1/1", o);
        Assert.Contains("[shell] taskJump app/share pos task_share: done", o);
        Assert.Contains("[shell] requestActivePersmission pos task_special: granted", o);
        Assert.Contains("MainCanvas/TaskSpecialUI/textTimes = 今日剩余3次", o);
        Assert.Contains("MainCanvas/TaskSpecialUI/textReward = 连续打卡天数：+1\\n阳光：+20", o);
        Assert.Contains("[shell] taskJump app/special pos task_special: done", o);
        // Not active before the permission, open after it, closed by the shell's report.
        Assert.Equal(2, Count(o, "not active: MainCanvas/TaskSpecialUI"));
        // No exception text appears anywhere in the output or the engine's error stream.
        Assert.DoesNotContain("Exception", o);
    }

    [Fact]
    public void Claims_follow_the_reward_type_pay_on_the_server_show_the_complete_popup_and_refresh_the_row()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // A first run completes the share and special jobs, so later runs on this folder can claim
        // those rows.
        PlayerRun.Run(dir, Open + "tap " + Row(3) + "\ntap " + Row(2) + "\ntap MainCanvas/TaskSpecialUI/btnToRun\n");
        const string Ui = "MainCanvas/ReceiveUI";
        // The watch-ad task (type 2): doubled after an ad; the free and close buttons wait 3 s.
        string o = PlayerRun.Run(dir, Open + "tap " + Row(1) + "\nwait 1\ntap " + Row(1) + "\nlist " + Ui +
            "\ntap " + Ui + "/btnReceiveAd\nshow MainCanvas/ReceiveCompleteUI\nshow MainCanvas/TaskUI\n" +
            "wait 3\nshow MainCanvas/ReceiveCompleteUI\n");
        Assert.DoesNotContain(Ui + "/btnReceiveFree", o);
        Assert.Contains("url: reward, data: {\"pos\":\"task_watch_ad\"}", o);
        Assert.Contains("MainCanvas/ReceiveCompleteUI/objReceiveInfo/textReceiveNum = x 100", o);
        Assert.Contains("MainCanvas/TaskUI/objDripInfo/textNum = 2.2K", o);
        // The claim takes one from the remaining count, 5 to 4, and resets progress to 0/1.
        Assert.Contains(Rows + "/textSaveTimes = " + Times + "4</size> 次\n" + Rows + "/textProgress = 0/1", o);
        Assert.Contains("not active: MainCanvas/ReceiveCompleteUI", o);

        // The share task (type 1): an ad, then single, no free button; then claimed.
        // The special task (type 3): the button claims directly only after 3 s.
        o = PlayerRun.Run(dir, Open + "tap " + Row(3) + "\nwait 3\nlist " + Ui + "\ntap " + Ui + "/btnReceiveAd\n" +
            "tap " + Row(3) + "\n" +
            "tap " + Row(2) + "\ntap " + Ui + "/btnReceiveAd\nshow " + Ui + "\nwait 3\ntap " + Ui + "/btnReceiveAd\nshow " + Rows + "#2\n");
        // Close is a plain button in this popup, and no free button is offered.
        Assert.Contains(Ui + "/btnClose [button]", o);
        Assert.DoesNotContain(Ui + "/btnReceiveFree", o);
        Assert.Contains("[shell] showReward", o);
        Assert.Contains("url: rewardad, data: {\"pos\":\"task_share\"}", o);
        // Once claimed, row 3 has nothing left to tap.
        Assert.Contains("nothing to tap at " + Row(3), o);
        Assert.Contains(Ui + "/objReceiveInfo/textReceiveNum = x 20", o);
        // One special claim only: the tap before the 3 s wait does not claim.
        Assert.Equal(1, Count(o, "url: rewardad, data: {\"pos\":\"task_special\"}"));
        Assert.Contains(Rows + "/textSaveTimes = " + Times + "2</size> 次", o);
    }

    [Fact]
    public void Sign_in_claims_the_waiting_day_once_shows_it_signed_and_then_does_nothing()
    {
        const string Pad = "MainCanvas/TaskUI/objSignInPad";
        // The watch-ad go refreshes the open tab first, as any reward does.
        string o = PlayerRun.Run(PlayerRun.NewPhoneAfterTutorial(), Open + "tap " + Row(1) + "\nwait 1\n" +
            "tap " + Pad + "/btnSignIn\nwait 3\ntap MainCanvas/ReceiveUI/btnReceiveFree\nshow MainCanvas/ReceiveCompleteUI\n" +
            "show MainCanvas/TaskUI/objDripInfo\nlist " + Pad + "/objSignInList/SignInItem0\ntap " + Pad + "/btnSignIn\n");
        // Each of the sign-in's two requests is made once, even though btnSignIn is tapped twice.
        Assert.Equal(1, Count(o, "url: reward/ad, data: {\"pos\":\"sign_1\"}"));
        Assert.Equal(1, Count(o, "url: rewardad, data: {\"pos\":\"sign_1\"}"));
        Assert.DoesNotContain("领取失败", o);
        Assert.Contains("MainCanvas/ReceiveCompleteUI/objReceiveInfo/textReceiveNum = x 50", o);
        // 2K plus the sign-in's 50 is 2050, shown as 2.05K.
        Assert.Contains("MainCanvas/TaskUI/objDripInfo/textNum = 2.05K", o);
        Assert.Contains(Pad + "/objSignInList/SignInItem0/imgTick", o);
        // A day already signed leaves the sign-in button with nothing to tap.
        Assert.Contains("nothing to tap at " + Pad + "/btnSignIn", o);
    }
}
