/*
 * Opens the invite page and checks its level tabs, the paged invite record and the share window's
 * QR code. OpenInvitePage starts the game, opens the page and waits a second for its info request.
 * Every path is read under Pad, the details panel.
 */
using UnityEngine;
using Xunit;
using ZXing;

public class InviteTests : GameTest
{
    const string Pad = "mainCanvas/InviteUI/objDetailsPad/";

    static void OpenInvitePage()
    {
        StartGame();
        Assert.Null(Player.Call("GameCtrl.OpenInviteUI"));
        Player.Wait(1);
    }

    [Fact]
    public void InvitePageShowsFriendsByLevel()
    {
        OpenInvitePage();
        Assert.Single(Host("user/invite/info"));
        Assert.Equal("150金币", Player.Text(Pad + "textGold"));
        // Level 1 has two friends, and its tab totals 120 gold; switching to the second tab shows
        // 30, with today's count on each row.
        Assert.Equal(" (2人)", Player.Text(Pad + "btnLevel1/textNum"));
        Assert.Equal("120金币", Player.Text(Pad + "textTabGold"));
        Assert.Equal("小明", Player.Text(Pad + "objFrendsInfoPad/objFrendsInfoPad0/textName"));
        Assert.Null(Player.Tap(Pad + "objTabHead/btnTabs1"));
        Assert.Equal("30金币", Player.Text(Pad + "textTabGold"));
        Assert.Equal("今日：30", Player.Text(Pad + "objFrendsInfoPad/objFrendsInfoPad0/textNum"));
        // Tapping the tab that is already selected is refused, so Tap returns non-null.
        Assert.NotNull(Player.Tap(Pad + "objTabHead/btnTabs1"));
    }

    [Fact]
    public void InviteRecordLoadsEveryPage()
    {
        OpenInvitePage();
        Assert.Null(Player.Tap(Pad + "btnHistory"));
        Player.Wait(1);
        // The record is loaded page by page, which takes two history requests for one opening.
        Assert.Equal(2, Host("user/invite/history").Length);
        const string rows = "mainCanvas/InviteRecordUI/svRecord/content/RecordItem(Clone)";
        Assert.Equal("好友总贡献：300金币", Player.Text("mainCanvas/InviteRecordUI/textGold"));
        Assert.Equal("小红", Player.Text(rows + "#1/textName"));
        Assert.Equal("100", Player.Text(rows + "#1/textGold"));
        // Nothing is listed at index 2.
        Assert.Null(Player.Text(rows + "#2/textName"));
    }

    [Fact]
    public void ShareShowsTheInviteUrlAsQrCode()
    {
        OpenInvitePage();
        Assert.Null(Player.Tap(Pad + "objFrendsInfoPad/objFrendsInfoPad2/btnInvite"));
        Player.Wait(0.1f);
        Assert.Null(Player.Tap("mainCanvas/InviteHelpUI/btnInvite"));
        Texture2D qr = GameCtrl.GetInstance().shareUI.GetComponent<ShareUI>().imgQrcode.sprite.texture;
        var gray = new byte[qr.width * qr.height];
        for (int i = 0; i < gray.Length; i++)
        {
            // Texture2D rows count from the bottom while the decoder expects the top row first, so
            // y is flipped; the red channel scaled to 0–255 serves as the gray level.
            gray[i] = (byte)(qr.GetPixel(i % qr.width, qr.height - 1 - i / qr.width).r * 255);
        }
        var result = new BarcodeReaderGeneric().Decode(gray, qr.width, qr.height, RGBLuminanceSource.BitmapFormat.Gray8);
        // result?.Text turns a failed decode into a failed equality instead of a null reference.
        Assert.Equal("http://localhost:1/invite?uid=10001", result?.Text);
    }
}
