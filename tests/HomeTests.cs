/*
 * Plays the home tree screen. It covers the data shown at start, the tutorial, apple growth and
 * harvest, water and sun collection, pool draining, ripening, weeding, the basket and market, the
 * fly box, red envelopes, the host task buttons and error replies. Most tests call StartGame and
 * change a single reply with ReplyWith or Player.Reply. When the change is to game/info, they
 * reload the tree through GameMain.LoadTreeData, then advance simulated time with Player.Wait.
 * Results are read from text on screen, from Show trees and from the host lines counted by Host. A
 * second game/info line is the usual sign that an action reloaded the tree.
 */
using UnityEngine;
using Xunit;

public class HomeTests : GameTest
{
    /// <summary>The object at path is on the screen.</summary>
    static bool Active(string path)
    {
        string shown = Player.Show(path);
        // Show gives an empty string for a hidden object and text starting with no object for a
        // missing path; both count as off screen.
        return shown != "" && !shown.StartsWith("no object");
    }

    [Fact]
    public void StartShowsTheTreeData()
    {
        StartGame();
        // Exactly one tree request at start; later tests count a second one as proof that an
        // action reloaded the tree.
        Assert.Single(Host("game/info"));
        Assert.Equal("25000", Player.Text("coinText"));
        Assert.Equal("12个", Player.Text("appleText"));
        // appleSArray4 is the sprite RipeNowRipensAllApples expects once apples are ripe, so the
        // fifth apple starts ripe and ready to harvest.
        Assert.Contains("(appleSArray4)", Player.Show("appleArray4"));
        Assert.Equal("500", Player.Text("sunHole/numText"));
        Assert.Equal("1500", Player.Text("waterHole/numText"));
        Assert.True(Active("cutGrassRedDot"));
        Assert.False(Active("mainCanvas/HelpUI"));
    }

    [Fact]
    public void TutorialPlaysToItsEnd()
    {
        // false starts with the tutorial showing, unlike the plain StartGame, whose HelpUI stays
        // hidden.
        StartGame(false);
        Player.Tap("mainCanvas/HelpUI/helpInfoGroupBgBtn");
        Player.Tap("sunHeap0");
        Player.Wait(2);
        Player.Tap("accelerateSunBtn");
        Player.Wait(5);
        Player.Tap("appleArray4");
        Player.Wait(1.5f);
        Assert.Null(Player.Tap("mainCanvas/AppleCollectUI/nomalRewardBtn"));
        Player.Wait(3);
        Player.Tap("mainCanvas/HelpUI/helpInfoGroupBgBtn");
        Player.Wait(1);
        Assert.Single(Host("game/tutorial/finish"));
        // step 4's accelerate button and step 6's apple only move the tutorial on
        Assert.Empty(Host("game/fruit/"));
        // StepNum ends at HelpOver, the same state ApproveModeHidesMyInfoAndFeedAds writes to
        // PlayerPrefs to skip the tutorial.
        Assert.Equal(HelpUI.HelpState.HelpOver, HelpUI.StepNum);
        // The tutorial pays 100 coins (25000 → 25100), and the sun pool stays at 500 because the
        // accelerate step spends nothing.
        Assert.Equal("25100", Player.Text("coinText"));
        Assert.Equal("500", Player.Text("sunHole/numText"));
    }

    [Fact]
    public void ApplesGrowAndShowTheirTime()
    {
        StartGame();
        Player.Wait(1);
        // After 1 s the eighth apple still needs 3 min 40 s; 40 s later it has moved to the
        // appleSArray1 sprite.
        Assert.Equal("00:03:40后成熟", Player.Text("appleArray7/timeBar/timeText"));
        Player.Wait(40);
        Assert.Contains("(appleSArray1)", Player.Show("appleArray7"));
        Player.Tap("appleArray7");
        // After a tap and 2.1 s the time bar is hidden, and a further tap brings it back at once.
        Player.Wait(2.1f);
        Assert.False(Active("appleArray7/timeBar"));
        Player.Tap("appleArray7");
        Assert.True(Active("appleArray7/timeBar"));
    }

    [Fact]
    public void HarvestSellsOrKeepsTheApple()
    {
        StartGame();
        // a basket was chosen in an earlier session; an empty basket leaves selling as the only choice
        MyToggle sell = GameCtrl.GetInstance().appleCollectUI.GetComponent<AppleCollectUI>().sellToggle;
        // MyToggle keeps its state in PlayerPrefs under its instance id plus isOn, so writing 0
        // here turns the sell toggle off before the window opens.
        PlayerPrefs.SetInt(sell.gameObject.GetInstanceID() + "isOn", 0);
        // bag_count 0 leaves no room to keep the apple, so the harvest is sold: apple index 4 goes
        // out as pos 5 and pays 10 coins (25000 → 25010).
        ReplyWith("game/fruit/gain/info", r => r["data"]["bag_count"] = 0);
        Player.Tap("appleArray4");
        Player.Wait(2);
        Player.Tap("mainCanvas/AppleCollectUI/nomalRewardBtn");
        Player.Wait(3);
        Assert.Equal("host: game/fruit/gainsell {\"pos\":\"5\",\"is_ad\":false}", Assert.Single(Host("game/fruit/gainsell")));
        Assert.Equal("25010", Player.Text("coinText"));

        // A no-op edit returns the gain info reply to its stored form, so the basket has room
        // again.
        ReplyWith("game/fruit/gain/info", r => { });
        Player.Tap("appleArray5");
        Player.Wait(1);
        // The second toggle keeps the apple, and the reward button plays the video first; apple
        // index 5 goes out as pos 6 with is_ad true, and the count rises from 12 to 13.
        Player.Tap("mainCanvas/AppleCollectUI/toggleGroup/myToggleArray1/btn");
        Player.Tap("mainCanvas/AppleCollectUI/rewardBtn");
        Player.Wait(3);
        Assert.Single(Host("showReward"));
        // The trailing space and brace keep this filter apart from game/fruit/gain/info and
        // gainsell.
        Assert.Equal("host: game/fruit/gain {\"pos\":\"6\",\"is_ad\":true}", Assert.Single(Host("game/fruit/gain {")));
        Assert.Equal("13个", Player.Text("appleText"));
    }

    [Fact]
    public void CollectWaterDrop()
    {
        StartGame();
        // one step (500) left today: it is still produced, so the drop reaches 1000 and shows
        ReplyWith("game/info", r => r["data"]["game"]["water_day_count"] = 99500);
        // Reloading the tree makes the edited game/info reply take effect.
        Player.Call("GameMain.LoadTreeData");
        Player.Wait(1);
        Assert.Null(Player.Tap("waterDrop0"));
        Player.Wait(2);
        Player.Tap("mainCanvas/CollectUI/btnRewardFree");
        Player.Wait(3);
        // One info request when the window opens, then one collect request for the free claim; the
        // pool ends at 3500, up from 1500.
        Assert.Single(Host("game/water/collect/info"));
        Assert.Single(Host("game/water/collect {"));
        Assert.Equal("3500", Player.Text("waterHole/numText"));
    }

    [Fact]
    public void WaterPoolDrainsAndApplesStopWithoutWater()
    {
        StartGame();
        Player.Wait(20);
        // The water pool falls from 1500 to 1170 in 20 s and to 230 after 60 s more, then holds
        // there.
        Assert.Equal("1170", Player.Text("waterHole/numText"));
        Player.Wait(60);
        Assert.Equal("230", Player.Text("waterHole/numText"));
        // The ripening time is read while the pool is stuck at 230; the same text 20 s later shows
        // the apple has stopped growing.
        string time = Player.Text("appleArray7/timeBar/timeText");
        Player.Wait(20);
        Assert.Equal("230", Player.Text("waterHole/numText"));
        Assert.Equal(time, Player.Text("appleArray7/timeBar/timeText"));

        // water collected: the apples grow again
        Player.Tap("waterDrop0");
        Player.Wait(2);
        Player.Tap("mainCanvas/CollectUI/btnRewardFree");
        Player.Wait(3);
        time = Player.Text("appleArray7/timeBar/timeText");
        Player.Tap("appleArray7");
        Player.Wait(1);
        Assert.True(Active("appleArray7/timeBar"));
        // A different time after the refill and another second of play shows growth has resumed.
        Assert.NotEqual(time, Player.Text("appleArray7/timeBar/timeText"));
    }

    [Fact]
    public void InterceptFallingSunshine()
    {
        StartGame();
        // the first sunshine (10) takes the last of the day's allowance
        ReplyWith("game/info", r => r["data"]["game"]["sun_fall_day_count"] = 190);
        Player.Call("GameMain.LoadTreeData");
        // 5.5 s lets the first sunshine fall from the launcher, where it is tapped as a clone.
        Player.Wait(5.5f);
        Assert.Null(Player.Tap("sunLauncher/Sunshine(Clone)"));
        Player.Wait(1);
        Player.Tap("mainCanvas/CollectUI/btnRewardAd");
        Player.Wait(3);
        Assert.Single(Host("game/sun/gain/info"));
        // With the video the gain is 5, taking the pool from 500 to 505.
        Assert.Equal("host: game/sun/gain {\"pos\":\"sun_gain\",\"count\":5,\"is_ad\":true}", Assert.Single(Host("game/sun/gain {")));
        Assert.Equal("505", Player.Text("sunHole/numText"));
    }

    [Fact]
    public void CollectSunHeap()
    {
        StartGame();
        Player.Wait(14);
        // After 14 s the first heap shows 1, and its free collect adds 30 (500 → 530).
        Assert.Equal("1", Player.Text("sunHeap0/numText"));
        Player.Tap("sunHeap0");
        Player.Wait(2);
        Player.Tap("mainCanvas/CollectUI/btnRewardFree");
        Player.Wait(3);
        Assert.Single(Host("game/sun/collect {"));
        Assert.Equal("530", Player.Text("sunHole/numText"));
    }

    [Fact]
    public void SunPoolDrainsPerWeed()
    {
        StartGame();
        Player.Wait(10);
        // The pool loses 2 in the first 10 s and 2 more by 30 s; the accelerate window's
        // remaining-sun label follows the same number.
        Assert.Equal("498", Player.Text("sunHole/numText"));
        Assert.Equal("剩余阳光:498", Player.Text("mainCanvas/AccelerateSunUI/sunNumText"));
        Player.Wait(20);
        Assert.Equal("496", Player.Text("sunHole/numText"));
    }

    [Fact]
    public void RipeNowRipensAllApples()
    {
        StartGame();
        Player.Tap("accelerateSunBtn");
        Player.Wait(1);
        // Five uses remain today; this ripen sends its request without a reward video and costs
        // 100 sun (500 → 400), and appleArray0 then shows the ripe sprite.
        Assert.Equal("今日剩余5次", Player.Text("mainCanvas/AccelerateSunUI/btnInfoText"));
        Player.Tap("mainCanvas/AccelerateSunUI/ripeNowBtn");
        Player.Wait(2);
        Assert.Single(Host("game/fruit/accelerate {"));
        Assert.Empty(Host("showReward"));
        Assert.Contains("(appleSArray4)", Player.Show("appleArray0"));
        Assert.Equal("400", Player.Text("sunHole/numText"));

        // past the free uses the play icon shows and an ad comes first
        ReplyWith("game/fruit/accelerate/info", r => r["data"]["fruit_mature_used_times"] = 2);
        Player.Tap("accelerateSunBtn");
        Player.Wait(1);
        Player.Tap("mainCanvas/AccelerateSunUI/ripeNowBtn");
        Player.Wait(1);
        Assert.Single(Host("showReward"));
        // The video plays before the request, making two accelerate requests across both ripens.
        Assert.Equal(2, Host("game/fruit/accelerate {").Length);
    }

    [Fact]
    public void WeedTheGrass()
    {
        StartGame();
        Player.Tap("cutGrassBtn");
        Player.Wait(1);
        // One weed is waiting, and the first grass row is marked pending. Weeding plays a reward
        // video before the clear request for pos 1.
        Assert.StartsWith("1处杂草待清除", Player.Text("mainCanvas/WeedingUI/textTips"));
        Assert.Equal("待清除", Player.Text("mainCanvas/WeedingUI/objGrass1/textStatus"));
        Player.Tap("mainCanvas/WeedingUI/btnWeeding");
        Player.Wait(1);
        Assert.Single(Host("showReward"));
        Assert.Single(Host("game/grass/clear {\"pos\":\"1\"}"));
        // The tree is reloaded after the clear, and the window closes.
        Assert.Equal(2, Host("game/info").Length);
        Assert.False(Active("mainCanvas/WeedingUI"));
    }

    [Fact]
    public void FruitBasketGoesToTheMarket()
    {
        StartGame();
        Player.Call("GameCtrl.OpenCaskUI");
        Player.Wait(0.1f);
        // The basket window shows its count and price from the reply; going to sell requests
        // market info and opens the market page.
        Assert.Equal("果篮剩余:5个", Player.Text("mainCanvas/CaskUI/caskNumText"));
        Assert.Equal("当前售价:10金币/个，出售可得120金币", Player.Text("mainCanvas/CaskUI/coinText"));
        Player.Tap("mainCanvas/CaskUI/goSellBtn");
        Player.Wait(1);
        Assert.Single(Host("game/market/info"));
        Assert.True(Active("mainCanvas/FruitMarketUI"));
    }

    [Fact]
    public void FruitMarketSellsAllAndRevealsPrices()
    {
        StartGame();
        Player.Call("GameCtrl.OpenFruitMarketUI");
        Player.Wait(1);
        Assert.Equal("出售可获得120金币", Player.Text("mainCanvas/FruitMarketUI/priceNumInfoText"));
        // fruit_count 0 is set before selling so the market info reloaded after the sale shows
        // nothing left.
        ReplyWith("game/market/info", r => r["data"]["fruit_count"] = 0);
        Player.Tap("mainCanvas/FruitMarketUI/sellAllBtn");
        Player.Wait(2);
        // Selling all adds 120 (25000 → 25120) and empties the apple count.
        Assert.Equal("25120", Player.Text("coinText"));
        Assert.Equal("0个", Player.Text("appleText"));

        // A second tap with no fruit only shows a toast and sends no further sell request.
        Player.Tap("mainCanvas/FruitMarketUI/sellAllBtn");
        Assert.Equal("暂无柚子出售", Player.Text("mainCanvas/ToastUI(Clone)/textContent"));
        Assert.Single(Host("game/market/sell"));

        // The price row lists three hours; asking for the price requests future prices, and the
        // row then shows only the last hour.
        Assert.Equal("10时 /11时 /12时", Player.Text("mainCanvas/FruitMarketUI/pricelArray/pricelItem(Clone)/timeText"));
        Player.Tap("mainCanvas/FruitMarketUI/pricelArray/pricelItem(Clone)/showPriceBtn");
        Player.Wait(1);
        Assert.Single(Host("game/market/futureprice"));
        Assert.Equal("12时", Player.Text("mainCanvas/FruitMarketUI/pricelArray/pricelItem(Clone)/timeText"));
    }

    [Fact]
    public void FlyBoxCatchGivesTheReward()
    {
        StartGame();
        Player.Call("GameCtrl.OpenFlyBoxUI");
        // Speed-up is tapped every 0.2 s, at most 20 times (4 s), stopping as soon as the catch
        // has been reported to the host.
        for (int i = 0; i < 20 && Host("game/flybox/success").Length == 0; i++)
        {
            Player.Wait(0.2f);
            Player.Tap("mainCanvas/FlyBoxUI/btnSpeedUp");
        }
        Player.Wait(1);
        Assert.Equal("x 100", Player.Text("mainCanvas/ReceiveUI/textReceiveNum"));
        // The free button is tapped 3 s after the reward window opens, and the reward request then
        // carries mode 0.
        Player.Wait(2);
        Player.Tap("mainCanvas/ReceiveUI/btnReceiveFree");
        Player.Wait(1);
        Assert.Single(Host("game/flybox/reward {\"mode\":0}"));
        Assert.True(Active("mainCanvas/ReceiveCompleteUI"));
        // Three seconds after the complete window appears, the fly box window has closed.
        Player.Wait(3);
        Assert.False(Active("mainCanvas/FlyBoxUI"));
    }

    [Fact]
    public void RedEnvelopeOpens()
    {
        StartGame();
        Player.Tap("mainCanvas/RedEnvelopeUI/openREBtn");
        Player.Wait(1);
        // The regular envelope opens through a reward video with pos red_packet.
        Assert.Single(Host("showReward {\"pos\":\"red_packet\"}"));
        Assert.Single(Host("redpacket/open"));
        Assert.Equal("1.50(元)", Player.Text("mainCanvas/RedEnvelopeUI/hadCoinNumText"));
        Assert.Equal("x100", Player.Text("mainCanvas/RedEnvelopeUI/rewardCoinNumText"));
        Player.Tap("mainCanvas/RedEnvelopeUI/continueBtn");

        // the newbie envelope opens without an ad and leads to the withdraw page
        ReplyWith("game/info", r => r["data"]["game"]["red_packet"]["type"] = 1);
        Player.Call("GameMain.LoadTreeData");
        Player.Wait(1);
        Player.Tap("mainCanvas/RedEnvelopeUI/openREBtn");
        Player.Wait(1);
        // The guide hand is hidden once the newbie envelope is open.
        Assert.False(GameMain.GetInstance().hand.activeInHierarchy);
        Player.Tap("mainCanvas/RedEnvelopeUI/withdrawalsNowBtn");
        Player.Wait(1);
        // There is still a single video across both envelopes, so the newbie one opened without an
        // ad.
        Assert.Single(Host("showReward"));
        Assert.Equal(2, Host("redpacket/open").Length);
        Assert.True(Active("mainCanvas/MainUIGroup/WithdrawUI"));
    }

    [Fact]
    public void HowToPlayShowsTheRules()
    {
        StartGame();
        Player.Call("GameCtrl.OpenHowToPlayUI");
        // The rules text starts with two non-breaking spaces.
        Assert.StartsWith("\u00A0\u00A01. 点击地上的水滴", Player.Text("mainCanvas/HowToPlayUI/textContent"));
    }

    [Fact]
    public void HomeButtonsOpenTheHostTaskLists()
    {
        StartGame();
        Player.Tap("highTaskBtn");
        Player.Wait(0.5f);
        // The task button calls the host's reward task list and reloads the tree; the other two
        // buttons make one host call each.
        Assert.Single(Host("showRewardTaskList"));
        Assert.Equal(2, Host("game/info").Length);
        Player.Tap("highRewardBtn");
        Player.Tap("limitedRewardBtn");
        Assert.Single(Host("showCbdTaskList"));
        Assert.Single(Host("showXianWan"));
    }

    [Fact]
    public void RefusedHarvestReloadsTheTree()
    {
        StartGame();
        // A non-zero code on the gain info reply makes the game reload the tree and keep the
        // collect window closed.
        Player.Reply("game/fruit/gain/info", "{\"code\":1,\"msg\":\"\",\"data\":{}}");
        Player.Tap("appleArray4");
        Player.Wait(1);
        Assert.Equal(2, Host("game/info").Length);
        Assert.False(Active("mainCanvas/AppleCollectUI"));
    }

    /// <summary>
    /// A known code takes its text from the error table (the code GetErrorDataReadsTheShippedTable
    /// also checks). A reply with only an error field shows that field, and any other code shows
    /// its msg.
    /// </summary>
    [Theory]
    [InlineData("{\"code\":20513,\"msg\":\"\",\"data\":{}}", "请先登录微信")]
    [InlineData("{\"error\":\"网络超时\"}", "网络超时")]
    [InlineData("{\"code\":40001,\"msg\":\"活动已结束\",\"data\":null}", "活动已结束")]
    public void TreeDataErrorShowsTheMessage(string reply, string message)
    {
        StartGame();
        Player.Reply("game/info", reply);
        Player.Call("GameMain.LoadTreeData");
        Player.Wait(0.1f);
        Assert.Equal(message, Player.Text("mainCanvas/ToastUI(Clone)/textContent"));
    }

    [Fact]
    public void RipeNowWithTooLittleSunShowsTheToast()
    {
        StartGame();
        // Pool and accelerate info both start at 101 sun. The 11 s wait lets the pool drain below
        // the 100 a ripen costs (the 500 → 400 step above). The tap then gives a toast and sends
        // no request.
        ReplyWith("game/info", r => r["data"]["game"]["sun_pool"] = 101);
        ReplyWith("game/fruit/accelerate/info", r => r["data"]["sun_count"] = 101);
        Player.Call("GameMain.LoadTreeData");
        Player.Tap("accelerateSunBtn");
        Player.Wait(11);
        Assert.Null(Player.Tap("mainCanvas/AccelerateSunUI/ripeNowBtn"));
        Assert.Equal("阳光不足,无法加速.", Player.Text("mainCanvas/ToastUI(Clone)/textContent"));
        Assert.Empty(Host("game/fruit/accelerate {"));
    }
}
