/*
 * Drives the player program end to end: each test makes a phone folder and runs scripts of tap,
 * show, list and wait commands against it through PlayerRun. It then asserts on the printed scene
 * lines. Runs within one test reuse the same folder, so what one run leaves (agreement accepted,
 * packet used, server records edited) shapes the next. A trailing argument such as
 * STUB_LOGIN_FAIL=1 or LC_ALL=de_DE.UTF-8 is handed to the run to switch the stubbed login, ad or
 * approve behaviour or the locale. Each command constant ends in a newline so constants can be
 * concatenated into one script.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

// The account jobs driven from the player: the withdraw tab, the red packet at launch, settings, approve mode.
public class AccountJobsTests
{
    /// <summary>
    /// Only the first run on a fresh phone taps OK on the guidelines; later runs on the same folder
    /// leave it out.
    /// </summary>
    const string Agree = "tap MainCanvas/ProtectionGuidelinesUI/okBtn\n";
    const string MyTab = "tap MainCanvas/lowBar/myButton\n";
    const string Login = "tap MainCanvas/WithdrawUI/btnLoginWx\n";
    const string Records = "tap MainCanvas/WithdrawUI/withdrawalsRecordBtn\n";
    /// <summary>
    /// Ends with a slash so child names can be appended; TrimEnd('/') turns it back into the
    /// panel's own path for list.
    /// </summary>
    const string Packet = "MainCanvas/RedEnvelopeUI/";
    const string Open = "wait 1\ntap " + Packet + "intactUI/openREBtn\n";
    const string WithdrawNow = "tap " + Packet + "disassembledUI/withdrawalsNowBtn\n";
    const string Settings = "tap MainCanvas/GameMenu/settingBtn\n";
    const string Cancel = "tap MainCanvas/SettingUI/accountCancellationBtn\ntap MainCanvas/AccountCancellationUI/accountCancellationBtn\n";

    [Fact]
    public void Withdraw_tab_shows_guest_money_rate_failed_and_good_WeChat_login_and_hides_an_empty_history()
    {
        string dir = PlayerRun.NewPhone();
        // The login stub is set to fail, so the tap on btnLoginWx keeps the guest view and raises
        // the 登录失败 toast that the bare show captures; the history opened afterwards is still
        // empty.
        string guest = PlayerRun.Run(dir, Agree + MyTab + "show MainCanvas/WithdrawUI\nlist MainCanvas/WithdrawUI\n" + Login
            + "show\n" + Records + "list MainCanvas/WithdrawalsRecordUI\n", "STUB_LOGIN_FAIL=1");
        Assert.Contains("MainCanvas/WithdrawUI/textLoginTitle = 登录微信获取头像", guest);
        Assert.Contains("MainCanvas/WithdrawUI/textMoney = 0.00元", guest);
        Assert.Contains("MainCanvas/WithdrawUI/textMoneyDesc = 10000金币=1元", guest);
        Assert.Contains("MainCanvas/WithdrawUI/btnLoginWx [button]", guest);
        Assert.DoesNotContain("LoadImage", guest);   // the default avatar stays
        Assert.Contains("MainCanvas/toastUIPrf(Clone)/textContent = 登录失败", guest);
        // With no records, page 1 is rendered, page 2 is never requested and the list's scroll
        // view is absent from the listing.
        Assert.Contains("RenderCashRecordItems, page: 1", guest);
        Assert.DoesNotContain("LoadCashRecord, page: 2", guest);
        Assert.DoesNotContain("MainCanvas/WithdrawalsRecordUI/objRecordListSV", guest);

        // Same folder without the failure switch: the login succeeds, so the name and avatar
        // replace the login title and button in both show and list output.
        string wx = PlayerRun.Run(dir, MyTab + Login + "show MainCanvas/WithdrawUI\nlist MainCanvas/WithdrawUI\n");
        Assert.Contains("MainCanvas/WithdrawUI/textUserName = WxPlayer", wx);
        Assert.Contains("LoadImage success, URL: file://", wx);
        Assert.DoesNotContain("textLoginTitle", wx);
        Assert.DoesNotContain("btnLoginWx", wx);

        // Six pages of history, closed while they load and opened again: each record once.
        PlayerRun.EditServer(dir, p => p["CashRecords"] = new JArray(Enumerable.Range(0, 60).Select(i =>
            new JObject { ["time"] = 1714550000 + i, ["amount"] = 0.3, ["desc"] = "提现成功", ["status"] = 3 })));
        // The history is closed right after opening, then opened again a second later while its
        // pages may still be loading.
        string records = PlayerRun.Run(dir, MyTab + Records + "tap MainCanvas/WithdrawalsRecordUI/btnClose\nwait 1\n" + Records
            + "wait 1\nshow MainCanvas/WithdrawalsRecordUI\n");
        // Exactly 60 matches: a page rendered twice by the closed first opening would give more,
        // and a lost page fewer.
        Assert.Equal(60, Regex.Matches(records, "textRecordStatus = 提现成功\n").Count);
    }

    [Fact]
    public void Red_packet_new_player_opens_to_withdraw_now_and_its_record_then_an_ad_packet_continues()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // The first start after the tutorial brings the new-player packet; it is listed, opened,
        // and withdraw now leads on to the withdraw tab and its history.
        string first = PlayerRun.Run(dir, "wait 1\nlist " + Packet.TrimEnd('/') + "\nlist " + Packet + "intactUI\n" + Open
            + "show " + Packet + "disassembledUI\n" + WithdrawNow + "show MainCanvas/WithdrawUI\n" + Records
            + "show MainCanvas/WithdrawalsRecordUI\n");
        Assert.Contains(Packet + "hand", first);   // the pointing hand
        Assert.Contains(Packet + "intactUI/openREBtn [button]", first);
        Assert.DoesNotContain("closeREBtn", first);
        // At 10000 coins a yuan, 3000 coins give 3000 / 10000 = 0.30 yuan, the balance here and
        // the one withdrawal record below.
        Assert.Contains(Packet + "disassembledUI/rewardCoinNumText = x3000", first);
        Assert.Contains(Packet + "disassembledUI/hadCoinNumText = 0.30(元)", first);
        Assert.Contains("MainCanvas/WithdrawUI/textMoneyDesc = 10000金币=1元", first);
        Assert.Contains("prefabRecordItem(Clone)/textRecordNum = 0.30元", first);
        Assert.Contains("prefabRecordItem(Clone)/textRecordStatus = 新人红包提现成功", first);
        Assert.Contains("LoadCashRecord, page: 2", first);   // the next page is asked for, and is empty

        // A second start on the same folder brings the ad packet instead, under a German locale
        // that writes decimals with a comma.
        string ad = PlayerRun.Run(dir, "wait 1\nlist " + Packet + "intactUI\n" + Open + "show " + Packet + "disassembledUI\nlist "
            + Packet + "disassembledUI\ntap " + Packet + "disassembledUI/continueBtn\nshow " + Packet + "\n", "LC_ALL=de_DE.UTF-8");
        Assert.Contains(Packet + "intactUI/playerImage", ad);
        Assert.Contains(Packet + "intactUI/closeREBtn [button]", ad);
        Assert.Contains(Packet + "disassembledUI/rewardCoinNumText = x500", ad);
        Assert.Contains(Packet + "disassembledUI/hadCoinNumText = 0,30(元)", ad);   // read alike with a decimal comma
        Assert.Contains(Packet + "disassembledUI/continueBtn [button]", ad);
        // The ad packet offers continue in place of withdraw now, and continuing makes the packet
        // panel inactive.
        Assert.DoesNotContain("withdrawalsNowBtn", ad);
        Assert.Contains("not active: " + Packet, ad);
    }

    [Fact]
    public void Settings_show_version_and_pages_cancel_a_guest_with_a_toast_remove_a_signed_in_account_and_sign_out()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // Opening and withdrawing the new-player packet first uses it up, so the next start gets
        // the ad packet; the guest then tries account cancellation.
        string guest = PlayerRun.Run(dir, Open + WithdrawNow + "tap MainCanvas/lowBar/homeButton\n" + Settings
            + "show MainCanvas/SettingUI\ntap MainCanvas/SettingUI/userAgreementBtn\nshow MainCanvas/UserAgreementUI\n"
            + "tap MainCanvas/UserAgreementUI/closeBtns\ntap MainCanvas/SettingUI/privacyPolicyBtn\nshow MainCanvas/PrivacyPolicyUI\n"
            + "tap MainCanvas/PrivacyPolicyUI/closeBtns\n" + Cancel + "show\n");
        Assert.Contains("MainCanvas/SettingUI/versionText = 1.0.0", guest);
        Assert.Contains("MainCanvas/UserAgreementUI/content/infoText = 多多果园用户协议", guest);
        Assert.Contains("MainCanvas/PrivacyPolicyUI/content/infoText = 多多果园隐私政策", guest);
        Assert.Contains("MainCanvas/toastUIPrf(Clone)/textContent = 游客，不能注销账号", guest);
        // A guest gets only the toast; the shell's removeAccount is never reached.
        Assert.DoesNotContain("removeAccount", guest);

        // The next start brings the ad packet, closed with its close button.
        string removed = PlayerRun.Run(dir, "wait 1\ntap " + Packet + "intactUI/closeREBtn\n" + Settings + Cancel + MyTab
            + "show MainCanvas/WithdrawUI\n", "STUB_SIGNED_IN=1");
        Assert.Contains("[shell] removeAccount: account removed, signed out", removed);
        Assert.Contains("MainCanvas/WithdrawUI/textLoginTitle = 登录微信获取头像", removed);

        // Sign-out goes through the shell's logOut and likewise returns the tab to the guest view.
        string signedOut = PlayerRun.Run(dir, "wait 1\n" + Settings + "tap MainCanvas/SettingUI/signoutBtn\n" + MyTab
            + "show MainCanvas/WithdrawUI\n", "STUB_SIGNED_IN=1");
        Assert.Contains("[shell] logOut: signed out", signedOut);
        Assert.Contains("MainCanvas/WithdrawUI/textLoginTitle = 登录微信获取头像", signedOut);
    }

    [Fact]
    public void Approve_mode_shows_the_task_tab_approve_text_and_the_contact_page_and_keeps_cash_features_closed()
    {
        string dir = PlayerRun.NewPhoneAfterTutorial();
        // With STUB_APPROVE=1, the task tab shows only approveText and tapping the my tab keeps
        // the task page. No payment info is requested, no red packet or special task appears, and
        // settings swap the account buttons for a contact entry.
        string log = PlayerRun.Run(dir, "wait 1\nlist MainCanvas\ntap MainCanvas/lowBar/taskButton\nlist MainCanvas/TaskUI\n" + MyTab
            + "list MainCanvas\ntap MainCanvas/lowBar/homeButton\n" + Settings + "list MainCanvas/SettingUI\n", "STUB_APPROVE=1");
        Assert.Contains("MainCanvas/TaskUI/approveText", log);
        Assert.DoesNotContain("MainCanvas/TaskUI/objTaskPad", log);
        Assert.DoesNotContain("MainCanvas/TaskUI/objSignInPad", log);
        Assert.DoesNotContain("MainCanvas/WithdrawUI", log);   // the tab stays on tasks
        Assert.DoesNotContain("pay/info", log);
        Assert.DoesNotContain("MainCanvas/RedEnvelopeUI", log);
        Assert.DoesNotContain("MainCanvas/TaskSpecialUI", log);
        Assert.Contains("MainCanvas/SettingUI/contactWay", log);
        Assert.DoesNotContain("MainCanvas/SettingUI/signoutBtn", log);
        Assert.DoesNotContain("MainCanvas/SettingUI/accountCancellationBtn", log);
    }
}
