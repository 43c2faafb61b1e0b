/*
 * Drives the game's withdraw screen, the cash and coin history lists, settings, user agreement,
 * account cancellation and WeChat login through a scripted player, checking visible texts and the
 * host calls that were made. Each test starts the game, sets canned replies for host routes with
 * Player.Reply or ReplyWith before the action that fetches them, then taps UI paths and waits so
 * replies can arrive. Host(route) returns the logged calls whose text starts with the route, so
 * counting them proves that a request was sent or was not sent.
 */
using System;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The withdraw page, both histories, settings, agreement, cancel account and login.</summary>
public class WithdrawTests : GameTest
{
    const string Page = "mainCanvas/MainUIGroup/WithdrawUI/";
    /// <summary>
    /// Low holds the coin-priced tiers and High the check-in tiers, each with its own tier list and
    /// cash button.
    /// </summary>
    const string Low = Page + "objCashLow/";
    const string High = Page + "objCashHigh/";
    const string Toast = "mainCanvas/ToastUI(Clone)/textContent";

    /// <summary>
    /// The pay/info patch is registered before OpenMyInfoUI because opening the page is what
    /// fetches pay/info, as the counts in WeChatLoginReloadsCashAndTasks show.
    /// </summary>
    static void OpenWithdraw(Action<JToken> payInfo = null)
    {
        StartGame();
        if (payInfo != null) ReplyWith("pay/info", payInfo);
        Player.Call("GameCtrl.OpenMyInfoUI");
        Player.Wait(1);
    }

    [Fact]
    public void WithdrawCoinTier()
    {
        // The amount is coins divided by rate, so 25000 / 3000 ≈ 8.333 shows as 8.33 yuan while
        // the coin text stays 25000.
        OpenWithdraw(r => { r["data"]["exchange_rate"] = 3000; r["data"]["my"]["amount"] = 25000 / 3000f; });
        Assert.Equal("25000", Player.Text(Low + "objUserInfoPad/textCoin"));
        Assert.Equal("8.33元", Player.Text(Low + "objUserInfoPad/textMoney"));
        Assert.Equal("3000", Player.Text(Low + "objUserInfoPad/textExchangeRate"));
        Assert.Equal("小额提现", Player.Text(Low + "objCashPad/CashItem(Clone)#1/textTitle"));
        Player.Tap(Low + "objCashPad/CashItem(Clone)#1/btnCash");
        // Show returns a string that starts with the node name when it is visible and an empty
        // string when it is hidden, as the later close checks rely on.
        Assert.StartsWith("imgBgSelected", Player.Show(Low + "objCashPad/CashItem(Clone)#1/imgBgSelected"));
        Player.Tap(Low + "btnCash");
        Player.Wait(1);
        // Matching on the body proves that coin tier #1 is sent as id 2.
        Assert.Single(Host("pay/start {\"id\":2}"));
        Assert.Equal("提现申请已提交，请留意微信到账", Player.Text(Toast));
    }

    /// <summary>25000 coins at 10000 a yuan: the 5.00 tier is refused on the client; a guest or code 20513 logs in.</summary>
    [Theory]
    [InlineData(2, "true", null, "金币不足", null)]
    [InlineData(0, "false", null, null, "loginWx")]
    [InlineData(0, "true", "{\"code\":20513,\"msg\":\"请先登录\",\"data\":{}}", null, "loginWx")]
    [InlineData(0, "true", "{\"code\":20001,\"msg\":\"今日已提现\",\"data\":{}}", "今日已提现", "pay/start")]
    [InlineData(0, "true", "{\"error\":\"网络错误\"}", "网络错误", "pay/start")]
    public void CoinWithdrawRefusalsAndServerErrors(int tier, string isLogin, string payStart, string toast, string lastHost)
    {
        OpenWithdraw();
        // isLogin is answered per case, so a "false" guest is routed to loginWx before any
        // pay/start is sent.
        Player.Reply("isLogin", isLogin);
        if (payStart != null) Player.Reply("pay/start", payStart);
        Player.Tap(Low + "objCashPad/CashItem(Clone)#" + tier + "/btnCash");
        Player.Tap(Low + "btnCash");
        Player.Wait(1);
        Assert.Equal(toast, Player.Text(Toast));
        // With no expected route, this asserts that pay/start was never sent, as for the tier
        // refused on the client. Otherwise it asserts exactly one call to the named route.
        Assert.Equal(lastHost == null ? 0 : 1, Host(lastHost ?? "pay/start").Length);
    }

    [Fact]
    public void WithdrawCheckInTier()
    {
        OpenWithdraw(r => r["data"]["pay"]["clock_count"] = 5);
        Assert.Equal("连续打卡5天", Player.Text(High + "objClockInPad/textClockInDays"));
        // The disabled background is shown for tier #1, yet the tap and cash button below still
        // send the request.
        Assert.StartsWith("imgBgDisabled", Player.Show(High + "objCashPad/CashItem(Clone)#1/imgBgDisabled"));
        Player.Tap(High + "objCashPad/CashItem(Clone)#1/btnCash");
        Player.Tap(High + "btnCash");
        Player.Wait(1);
        Assert.Single(Host("pay/start {\"id\":11}"));
        Assert.Equal("提现成功", Player.Text(Toast));
    }

    [Fact]
    public void CheckInWithdrawServerErrors()
    {
        OpenWithdraw(r => r["data"]["pay"]["clock_count"] = 0);
        // Nothing is tapped in the tier list here, so the id 11 below is the check-in tier that is
        // selected by default.
        Player.Reply("pay/start", "{\"code\":30002,\"msg\":\"打卡天数不足\",\"data\":{}}");
        Player.Tap(High + "btnCash");
        Player.Wait(1);
        Assert.Single(Host("pay/start {\"id\":11}"));
        Assert.Equal("打卡天数不足", Player.Text(Toast));
        // A second reply on the same route replaces the first, so this tap gets the 20513 login
        // answer and goes to loginWx.
        Player.Reply("pay/start", "{\"code\":20513,\"msg\":\"请先登录\",\"data\":{}}");
        Player.Tap(High + "btnCash");
        Player.Wait(1);
        Assert.Single(Host("loginWx"));
    }

    [Fact]
    public void WithdrawalHistoryPageByPage()
    {
        StartGame();
        // Amount 1.239 is shown as 1.23, so the value is cut to two decimals, not rounded. Page 1
        // is left to the default reply.
        Player.Reply("pay/history?page=2", "{\"code\":0,\"msg\":\"\",\"data\":[{\"time\":1735722000,\"amount\":1.239,\"desc\":\"已到账\",\"status\":2}]}");
        Player.Reply("pay/history?page=3", "{\"code\":0,\"msg\":\"\",\"data\":[]}");
        Player.Call("GameCtrl.OpenCashRecordUI");
        Player.Wait(1);
        // Pages 1 to 3 are requested: page 2 has one row and the empty page 3 ends the paging, so
        // no fourth request follows.
        Assert.Equal(3, Host("pay/history").Length);
        Assert.Equal("审核中", Player.Text("mainCanvas/CashRecordUI/svRecordList/content/RecordItem(Clone)#1/textRecordStatus"));
        Assert.Equal("1.23元", Player.Text("mainCanvas/CashRecordUI/svRecordList/content/RecordItem(Clone)#3/textRecordNum"));
        // The page-2 row lands at #3 and no #4 row exists, which shows the empty page added
        // nothing.
        Assert.Null(Player.Text("mainCanvas/CashRecordUI/svRecordList/content/RecordItem(Clone)#4/textRecordNum"));
    }

    [Fact]
    public void CoinHistoryPageByPage()
    {
        StartGame();
        Player.Call("GameCtrl.OpenGoldRecordUI");
        Player.Wait(1);
        // With only the default replies, paging stops after page 2, and each request carries the
        // page number in its body.
        Assert.Equal(new[] { "host: gold/history {\"page\":1}", "host: gold/history {\"page\":2}" }, Host("gold/history"));
        const string Rows = "mainCanvas/GoldRecordUI/svRecordList/content/RecordItem(Clone)#";
        Assert.Equal("+120", Player.Text(Rows + "0/textCoinNum"));
        Assert.Equal("-3000", Player.Text(Rows + "1/textCoinNum"));
        // The long row name is cut and ends with "...".
        Assert.Equal("观看视频领取双倍金...", Player.Text(Rows + "2/textCoinName"));
        Player.Tap("mainCanvas/GoldRecordUI/btnClose");
        Assert.Equal("", Player.Show("mainCanvas/GoldRecordUI"));
    }

    /// <summary>An empty first page, or a failed one, shows the no-record text in place of the list.</summary>
    [Theory]
    [InlineData("pay/history", "OpenCashRecordUI", "CashRecordUI", "{\"code\":0,\"msg\":\"\",\"data\":[]}")]
    [InlineData("gold/history", "OpenGoldRecordUI", "GoldRecordUI", "{\"error\":\"网络错误\"}")]
    public void EmptyHistoryShowsNoRecord(string route, string open, string window, string reply)
    {
        StartGame();
        Player.Reply(route, reply);
        Player.Call("GameCtrl." + open);
        Player.Wait(1);
        // Covers both an empty data array and an error reply. In both cases the list is hidden and
        // only the no-record text shows.
        Assert.StartsWith("textNoRecord", Player.Show("mainCanvas/" + window + "/textNoRecord"));
        Assert.Equal("", Player.Show("mainCanvas/" + window + "/svRecordList"));
    }

    [Fact]
    public void SettingsLogOutAndVersion()
    {
        OpenWithdraw();
        Player.Tap(Page + "btnSettings");
        Player.Wait(1);
        Assert.Equal("1.0.0", Player.Text("mainCanvas/SettingUI/versionText"));
        Player.Tap("mainCanvas/SettingUI/signoutBtn");
        Assert.Single(Host("logOut"));
        // After the first logout, the player answers as a guest, so the second tap only toasts.
        Player.Reply("isLogin", "false");
        Player.Tap("mainCanvas/SettingUI/signoutBtn");
        Assert.Equal("游客，不能退出登录。", Player.Text(Toast));
        Player.Tap("mainCanvas/SettingUI/closeBtns");
        Assert.Equal("", Player.Show("mainCanvas/SettingUI"));
    }

    [Fact]
    public void SettingsButtonHiddenWhenIsSettingIsZero()
    {
        StartGame();
        // With is_setting 0 in the config reply, the settings button is hidden on the withdraw
        // page.
        Player.Reply("getConfig", "{\"is_approve\":0,\"is_setting\":0,\"version\":\"1.0.0\"}");
        Player.Call("GameCtrl.OpenMyInfoUI");
        Player.Wait(1);
        Assert.Equal("", Player.Show(Page + "btnSettings"));
    }

    [Fact]
    public void UserAgreementPutsInTheGameName()
    {
        OpenWithdraw();
        Player.Tap(Page + "btnSettings");
        Player.Wait(1);
        Player.Tap("mainCanvas/SettingUI/userAgreementBtn");
        Player.Wait(1);
        string text = Player.Text("mainCanvas/UserAgreementUI/infoText");
        Assert.StartsWith("《柚子熟了》用户协议", text);
        // The {gamename} placeholder must be fully replaced, not only at the start of the text.
        Assert.DoesNotContain("{gamename}", text);
    }

    [Fact]
    public void CancelAccountRemovesItOrToastsAGuest()
    {
        OpenWithdraw();
        Player.Tap(Page + "btnSettings");
        Player.Wait(1);
        Player.Tap("mainCanvas/SettingUI/accountCancellationBtn");
        Player.Wait(1);
        Player.Tap("mainCanvas/AccountCancellationUI/accountCancellationBtn");
        Assert.Single(Host("removeAccount"));
        Player.Reply("isLogin", "false");
        Player.Tap("mainCanvas/AccountCancellationUI/accountCancellationBtn");
        Assert.Equal("游客，不能注销账号", Player.Text(Toast));
        // The count is still one, so the guest tap sent no second removeAccount.
        Assert.Single(Host("removeAccount"));
    }

    [Fact]
    public void WeChatLoginReloadsCashAndTasks()
    {
        OpenWithdraw();
        // The counts are taken after the page has opened, so the asserts below measure exactly one
        // extra fetch of each caused by the login.
        int pay = Host("pay/info").Length, tasks = Host("task/list").Length;
        Player.Reply("isLogin", "false");
        Player.Tap(Low + "btnCash");
        Player.Wait(1);
        Assert.Single(Host("loginWx"));
        Assert.Equal(pay + 1, Host("pay/info").Length);
        Assert.Equal(tasks + 1, Host("task/list").Length);
    }
}
