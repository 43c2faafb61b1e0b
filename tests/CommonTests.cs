/*
 * Drives the running game through Player to check behaviour shared across screens: the toast, the
 * ad sequence around a sun collect, approve mode, the turntable windows and the first-start
 * windows. Each test starts from StartGame or, for approve mode, from a reset and a load of an
 * edited reply file. It then advances simulated time with Player.Wait before reading on-screen
 * text, window trees from Show, or the lines sent to the host. Call and Tap are expected to return
 * null when they go through.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CommonTests : GameTest
{
    [Fact]
    public void ToastShowsOneAtATimeAndFades()
    {
        StartGame();
        // Only one toast clone may exist; a second instance would appear as ToastUI(Clone)#1,
        // which a later check expects to be missing.
        const string toast = "mainCanvas/ToastUI(Clone)";
        Assert.Null(Player.Call("GameCtrl.OpenToastUI", "第一条", "标题"));
        Assert.Equal("标题", Player.Text(toast + "/textTitle"));
        // The second toast, sent with no title, replaces the first instead of queueing behind it.
        Assert.Null(Player.Call("GameCtrl.OpenToastUI", "第二条"));
        Assert.Equal("第二条", Player.Text(toast + "/textContent"));
        Assert.Null(Player.Text(toast + "#1/textContent"));
        // The second toast is still up after 3.2 s and gone by 3.5 s, so its lifetime falls
        // between the two waits.
        Player.Wait(3.2f);
        Assert.Equal("第二条", Player.Text(toast + "/textContent"));
        Player.Wait(0.3f);
        Assert.Null(Player.Text(toast + "/textContent"));
    }

    [Fact]
    public void CollectWithTheAdShowsFeedVideoAndInterstitial()
    {
        StartGame();
        // 14 s lets the first sun heap fill, the same wait CollectSunHeap relies on.
        Player.Wait(14);
        Assert.Null(Player.Tap("sunHeap0"));
        Player.Wait(1);
        Assert.Null(Player.Tap("mainCanvas/CollectUI/btnRewardAd"));
        Player.Wait(4);
        // Lines up to and including the collect info request are skipped, and every game/info
        // reload is filtered out. That leaves this exact order: feed ad on, reward video, ad
        // condition, the collect with count 30 and is_ad true, feed ad off, then an interstitial.
        Assert.Equal(new[] { "host: showFlowAd", "host: showReward {\"pos\":\"sun_collect\",\"ui_type\":\"BigSunshine\"}",
            "host: condition/update {\"type\":\"ad\",\"pos\":\"sun_collect\"}", "host: game/sun/collect {\"pos\":\"sun_collect\",\"count\":30,\"is_ad\":true}",
            "host: hideFlowAd", "host: showInsterAd sun_collect" },
            Player.HostLines.SkipWhile(l => !l.StartsWith("host: game/sun/collect/info")).Skip(1).Where(l => !l.StartsWith("host: game/info")));
    }

    [Fact]
    public void ApproveModeHidesMyInfoAndFeedAds()
    {
        // The edited copy goes to a temporary file so the shared reply file keeps is_approve 0 for
        // the other tests; the copy is deleted once it has been loaded.
        string replies = Path.GetTempFileName();
        File.WriteAllText(replies, File.ReadAllText(Replies).Replace("\"is_approve\": 0", "\"is_approve\": 1"));
        Player.Reset();
        // Written between Reset and Load so the game loads past the tutorial.
        PlayerPrefs.SetInt("helpStepNum", (int)HelpUI.HelpState.HelpOver);
        Player.Load(replies);
        File.Delete(replies);
        Player.Wait(1);
        // Both opens are expected to be ignored in approve mode, which the combined activeSelf
        // check confirms.
        Player.Call("GameCtrl.OpenMyInfoUI");
        Player.Call("GameCtrl.OpenTaskSpecialUI", "{\"pos\":\"task_special\",\"name\":\"体验合作应用\",\"count\":0,"
            + "\"config\":{\"count\":1,\"action_type\":\"app\",\"action\":\"special\"},\"reward\":{\"gold\":300},\"cycle_count\":3}");
        Assert.Null(Player.Tap("appleArray4"));
        Player.Wait(1);
        Assert.Equal("x 1", Player.Text("mainCanvas/AppleCollectUI/appleNumText"));
        Assert.False(GameCtrl.GetInstance().MyInfoUI.activeSelf || GameCtrl.GetInstance().taskSpecialUI.activeSelf);
        // Approve mode sends neither the pay info request nor a feed ad.
        Assert.Empty(Host("pay/info"));
        Assert.Empty(Host("showFlowAd"));
    }

    [Fact]
    public void TurntableWindowsShowThePrizeAndTheReset()
    {
        StartGame();
        Assert.Null(Player.Tap("turntableBtn"));
        Player.Call("GameCtrl.OpenTurntableHelpUI");
        Assert.Equal("LuckyTurntableUI\nTurntableHelpUI\n", Player.Show("mainCanvas/LuckyTurntableUI") + Player.Show("mainCanvas/TurntableHelpUI"));
        // The icon water.png is shown with the spIconDrip sprite, and num 50 becomes the text x
        // 50.
        Assert.Null(Player.Call("GameCtrl.OpenTurntableCompleteUI", "{\"num\":50}", "{\"icon\":\"water.png\"}"));
        Assert.Equal("TurntableCompleteUI\n  btnClose [button]\n  imgReward (spIconDrip)\n  textRewardNum \"x 50\"\n",
            Player.Show("mainCanvas/TurntableCompleteUI"));
        Player.Wait(0.1f);
        Assert.Null(Player.Tap("mainCanvas/TurntableCompleteUI/btnClose"));
        // Opening and then closing the prize window shows one feed ad and then hides it, in that
        // order.
        Assert.Equal(new[] { "host: showFlowAd", "host: hideFlowAd" }, Host("showFlowAd").Concat(Host("hideFlowAd")));
        // With false, the reset window shows only its can-not-reset panel.
        Assert.Null(Player.Call("GameCtrl.OpenTurntableResetUI", "false"));
        Assert.Equal("TurntableResetUI\n  btnClose [button]\n  objCanNotReset\n", Player.Show("mainCanvas/TurntableResetUI"));
    }

    [Fact]
    public void FirstStartShowsGuidelinesThenLoadingCloses()
    {
        StartGame();
        var ctrl = GameCtrl.GetInstance();
        // On first start the guidelines window is up while loading has already closed with its
        // slider full.
        Assert.True(ctrl.protectionGuidelinesUI.activeSelf);
        Assert.False(ctrl.loadingUI.activeSelf);
        Assert.Equal(1f, ctrl.loadingUI.GetComponentInChildren<Slider>().value);
        Player.Call("GameCtrl.CloseProtectionGuidelinesUI");
        Player.Call("GameCtrl.OpenWXLoadingUI");
        Player.Call("GameCtrl.OpenPrivacyPolicyUI");
        // HasOpenSomeUI reports true while these windows are open and false once both are closed.
        Assert.True(ctrl.wXLoadingUI.activeSelf && ctrl.privacyPolicyUI.activeSelf && ctrl.HasOpenSomeUI());
        Player.Call("GameCtrl.CloseWXLoadingUI");
        Player.Call("GameCtrl.ClosePrivacyPolicyUI");
        Assert.False(ctrl.HasOpenSomeUI());
    }
}
