/*
 * Drives the task page: the sliding tabs, the list with its sign-in bar, claims by reward type and
 * their failures, going to a task by its action, the sign-in and the special task. Most tests
 * start through OpenTasks, which opens the page and waits a second for the task/list reply. Rows
 * are then addressed as Row plus an index. Server and host replies are swapped with Player.Reply
 * before the tap that triggers them. Results are read from on-screen text and counted host lines.
 */
using System;
using System.IO;
using Xunit;

/// <summary>The tabs, the task list, claims, going to a task, the sign-in and the special task.</summary>
public class TaskTests : GameTest
{
    const string Task = "mainCanvas/MainUIGroup/TaskUI/";
    /// <summary>
    /// Row ends in # so an appended index picks one cloned TaskItem.
    /// </summary>
    const string Row = Task + "objTaskList/TaskItem(Clone)#";
    /// <summary>
    /// Special is the special task as TaskUI.ToRun receives it; empty tips and status 0 let it run,
    /// and the tests edit tips to stop it.
    /// </summary>
    const string Special = "{\"pos\":\"task_special\",\"name\":\"体验合作应用\",\"count\":0,\"config\":{\"count\":1,\"action_type\":\"app\",\"action\":\"special\"},"
        + "\"reward\":{\"gold\":300,\"pay_sign\":1},\"show_cycle_count\":1,\"cycle_count\":3,\"status\":0,\"tips\":\"\"}";

    static void OpenTasks()
    {
        StartGame();
        Player.Call("GameCtrl.OpenTaskUI");
        Player.Wait(1);
    }

    [Fact]
    public void TabsSlideThePages()
    {
        StartGame();
        Player.Call("GameCtrl.OpenTaskUI");
        Player.Wait(1);
        Assert.StartsWith("TaskUI", Player.Show("mainCanvas/MainUIGroup/TaskUI"));
        // Hidden pages show as an empty string; only the page for the last opened tab is up.
        Assert.Equal("", Player.Show("mainCanvas/MainUIGroup/GameMenu"));
        Player.Call("GameCtrl.OpenMyInfoUI");
        Player.Wait(1);
        Assert.StartsWith("WithdrawUI", Player.Show("mainCanvas/MainUIGroup/WithdrawUI"));
        Assert.Equal("", Player.Show("mainCanvas/MainUIGroup/TaskUI"));
        Player.Call("GameCtrl.OpenHomeUI");
        Player.Wait(1);
        Assert.StartsWith("GameMenu", Player.Show("mainCanvas/MainUIGroup/GameMenu"));
        Assert.Equal("", Player.Show("mainCanvas/MainUIGroup/WithdrawUI"));
        // Back home, the home button shows its highlighted sprite.
        Assert.Contains("homeButton (homeBtnImgH)", Player.Show("mainCanvas/lowBar"));
    }

    [Fact]
    public void TaskListShowsBarsSignInAndRows()
    {
        OpenTasks();
        Assert.Single(Host("task/list"));
        Assert.Equal("25000", Player.Text(Task + "objCoinInfo/textNum"));
        Assert.Equal("1500", Player.Text(Task + "objDripInfo/textNum"));
        // Day one of the sign-in bar shows 2000 gold. Row 1 reads 1/1, and row 3's claim button is
        // off.
        Assert.Equal("x2000", Player.Text(Task + "objSignInPad/objSignInList/objSignInList1/textNum"));
        Assert.Equal("收获1个柚子", Player.Text(Row + "1/textTitle"));
        Assert.Equal("1/1", Player.Text(Row + "1/textProgress"));
        // the special task is left out of the rows
        Assert.Equal("下载体验应用", Player.Text(Row + "4/textTitle"));
        Assert.Null(Player.Text(Row + "5/textTitle"));
        Assert.Contains("[button off]", Player.Show(Row + "3/btnReceive"));
    }

    [Fact]
    public void ClaimTaskRewardWithTheAd()
    {
        OpenTasks();
        Player.Tap(Row + "1/btnReceive");
        Player.Wait(1);
        // Row 1 offers 100; with the ad it pays 200, and the game sends a reward-ad request for
        // task_harvest.
        Assert.Equal("x 100", Player.Text("mainCanvas/ReceiveUI/textReceiveNum"));
        Assert.Null(Player.Tap("mainCanvas/ReceiveUI/btnReceiveAd"));
        Player.Wait(1);
        Assert.Single(Host("rewardad {\"pos\":\"task_harvest\"}"));
        Assert.Equal("", Player.Show("mainCanvas/ReceiveUI"));
        Assert.Equal("x 200", Player.Text("mainCanvas/ReceiveCompleteUI/textReceiveNum"));
        Assert.Equal(2, Host("game/info").Length);
        // the list is loaded again after the claim
        Assert.Equal(2, Host("task/list").Length);
        Player.Tap("mainCanvas/ReceiveCompleteUI/btnClose");
        // The interstitial comes only when the complete window is closed.
        Assert.Single(Host("showInsterAd task_harvest"));
    }

    /// <summary>reward_type 1: ad, single reward; 2: claim without the ad after 3 s; 3: a plain claim after 1.5 s.</summary>
    [Theory]
    [InlineData(1, "btnReceiveAd", 0, 1)]
    [InlineData(2, "btnReceiveFree", 3, 0)]
    [InlineData(3, "btnReceiveAd", 1.5, 0)]
    public void ClaimByRewardType(int rewardType, string button, double wait, int ads)
    {
        OpenTasks();
        // Only reward_type changes between cases; gold 100 and rate 2 stay the same.
        Player.Reply("reward/ad", "{\"code\":0,\"msg\":\"\",\"data\":{\"pos\":\"task_harvest\",\"reward\":{\"gold\":100},\"rate\":2,\"ad\":{\"reward_type\":" + rewardType + "}}}");
        Player.Tap(Row + "1/btnReceive");
        Player.Wait(1);
        // Where a delay applies, the button is refused (non-null) before it runs out.
        if (wait > 0) Assert.NotNull(Player.Tap("mainCanvas/ReceiveUI/" + button));
        Player.Wait((float)wait);
        Assert.Null(Player.Tap("mainCanvas/ReceiveUI/" + button));
        Player.Wait(1);
        Assert.Equal(ads, Host("showReward").Length);
        // Every type claims through a single reward request, never the reward-ad one.
        Assert.Single(Host("reward {"));
        Assert.Empty(Host("rewardad"));
        Assert.StartsWith("ReceiveCompleteUI", Player.Show("mainCanvas/ReceiveCompleteUI"));
    }

    [Fact]
    public void ClaimFailuresShowToasts()
    {
        OpenTasks();
        // The video reply reports it unfinished, and the reward reply fails with code 30001.
        Player.Reply("showReward", "{\"is_complete\":false}");
        Player.Reply("reward", "{\"code\":30001,\"msg\":\"已领取\",\"data\":{}}");
        Player.Tap(Row + "1/btnReceive");
        // 3.1 s lets the free claim button come on, past the 3 s seen for reward_type 2.
        Player.Wait(3.1f);
        Player.Tap("mainCanvas/ReceiveUI/btnReceiveAd");
        Player.Wait(1);
        Assert.Empty(Host("rewardad"));
        // An unfinished video shows a toast and sends no reward-ad request.
        Assert.Equal("视频未看完", Player.Text("mainCanvas/ToastUI(Clone)/textContent"));
        Player.Tap("mainCanvas/ReceiveUI/btnReceiveFree");
        Player.Wait(1);
        // A failed claim prefixes the server msg, and a failed reward config request prefixes the
        // error text.
        Assert.Equal("领取失败：已领取", Player.Text("mainCanvas/ToastUI(Clone)/textContent"));
        Player.Reply("reward/ad", "{\"error\":\"timeout\"}");
        Player.Tap(Row + "1/btnReceive");
        Player.Wait(1);
        Assert.Equal("请求奖励配置失败: timeout", Player.Text("mainCanvas/ToastUI(Clone)/textContent"));
    }

    [Fact]
    public void GoDoTaskByItsAction()
    {
        OpenTasks();
        Player.Tap(Row + "0/btnReceive");
        Player.Wait(1);
        // The watch-ad task plays a video with ui_type taskRun, reports the ad condition and
        // reloads the tree.
        Assert.Single(Host("showReward {\"pos\":\"task_watch_ad\",\"ui_type\":\"taskRun\"}"));
        Assert.Single(Host("condition/update {\"type\":\"ad\",\"pos\":\"task_watch_ad\"}"));
        Assert.Equal(2, Host("game/info").Length);
        Player.Tap(Row + "4/btnReceive");
        // The app task hands its action_type and action to the host through taskJump.
        Assert.Single(Host("taskJump {\"action_type\":\"app\",\"action\":\"download\",\"pos\":\"task_app\"}"));
        Player.Tap(Row + "2/btnReceive");
        Player.Wait(1);
        // Row 2 leads back to the home page.
        Assert.StartsWith("GameMenu", Player.Show("mainCanvas/MainUIGroup/GameMenu"));
        Assert.Equal("", Player.Show("mainCanvas/MainUIGroup/TaskUI"));
    }

    [Fact]
    public void SignInOpensTheClaimWindow()
    {
        OpenTasks();
        Player.Tap(Task + "objSignInPad/btnSignIn");
        Player.Wait(1);
        // The sign-in button requests the reward config for sign_in_2, and the claim window offers
        // gold.
        Assert.Single(Host("reward/ad {\"pos\":\"sign_in_2\"}"));
        Assert.Equal("恭喜获得金币", Player.Text("mainCanvas/ReceiveUI/textInfoReceive"));
    }

    [Fact]
    public void SignedInDayDisablesTheButton()
    {
        StartGame();
        Player.Reply("task/list", "{\"code\":0,\"msg\":\"\",\"data\":{\"gold\":1,\"water\":1,\"sign_finish\":true,\"task_list\":[],"
            + "\"sign_list\":[{\"pos\":\"sign_in_1\",\"name\":\"第1天\",\"reward\":{\"gold\":50},\"status\":2}]}}");
        Player.Call("GameCtrl.OpenTaskUI");
        Player.Wait(1);
        Assert.Contains("[button off] (spBgSignedIn)", Player.Show(Task + "objSignInPad/btnSignIn"));
        Assert.Equal("", Player.Show(Task + "objSignInPad/objSignInList/objSignInList1"));
    }

    /// <summary>The host's success reply closes TaskSpecialUI, whose OnDisable removes its listener during the dispatch.</summary>
    [Fact]
    public void SpecialTaskReportsSuccessAndPaysNoclick()
    {
        OpenTasks();
        // Console.Error is captured to catch an exception logged while the listener goes away;
        // finally restores it even if an assert fails.
        var err = new StringWriter();
        var old = Console.Error;
        Console.SetError(err);
        try
        {
            Assert.Null(Player.Call("TaskUI.ToRun", Special));
            // The remaining count matches cycle_count 3.
            Assert.Equal("今日剩余3次", Player.Text("mainCanvas/TaskSpecialUI/textTimes"));
            Player.Tap("mainCanvas/TaskSpecialUI/btnToRun");
            Player.Wait(1);
            Assert.Single(Host("taskJump {\"action_type\":\"app\",\"action\":\"special\",\"pos\":\"task_special\"}"));
            Assert.Single(Host("condition/update {\"type\":\"special\",\"pos\":\"task_special\"}"));
            // Success reports the special condition, reloads the list and closes the window.
            Assert.Equal(2, Host("task/list").Length);
            Assert.Equal("", Player.Show("mainCanvas/TaskSpecialUI"));
            Assert.DoesNotContain("Exception", err.ToString());
        }
        finally
        {
            Console.SetError(old);
        }
        // With a noclick error the game requests the special watch-ad reward and shows +50 in the
        // incomplete window; closing that window shows the complete window with x 50.
        Player.Reply("taskJump", "{\"error\":\"noclick\"}");
        Player.Call("TaskUI.ToRun", Special);
        Player.Tap("mainCanvas/TaskSpecialUI/btnToRun");
        Player.Wait(1);
        Assert.Single(Host("task/special/watchad"));
        Assert.Equal("金币： +50", Player.Text("mainCanvas/TaskSpecialInCompleteUI/rewardNumText"));
        Player.Tap("mainCanvas/TaskSpecialInCompleteUI/closeBtn");
        Assert.Equal("x 50", Player.Text("mainCanvas/ReceiveCompleteUI/textReceiveNum"));
    }

    [Fact]
    public void SpecialTaskStopsAtItsTipsOrMissingPermission()
    {
        OpenTasks();
        // Non-empty tips are shown as a toast and the task goes no further.
        Player.Call("TaskUI.ToRun", Special.Replace("\"tips\":\"\"", "\"tips\":\"明天再来\""));
        Assert.Equal("明天再来", Player.Text("mainCanvas/ToastUI(Clone)/textContent"));
        Player.Reply("isActiveAppAdPermission", "false");
        Player.Call("TaskUI.ToRun", Special);
        // Without the app ad permission the game asks the host for it with the task pos and leaves
        // the window closed.
        Assert.Single(Host("requestActivePersmission task_special"));
        Assert.Equal("", Player.Show("mainCanvas/TaskSpecialUI"));
    }
}
