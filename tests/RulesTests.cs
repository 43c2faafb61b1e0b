/*
 * Checks the pure helpers on Constant, JSONObject's number reading and DataManager's error table,
 * plus the countdown timer under simulated time. Player.Reset is called only where a test needs
 * the game clock or DataManager. The time zone test sets TZ for itself and puts it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// 3725 s splits into 1 h 2 min 5 s. 4.2 s rounds up to 5, a negative time shows as zero, and
    /// the cooldown form drops leading zero units.
    /// </summary>
    [Theory]
    [InlineData(3725f, "01:02:05", "1小时02分05秒")]
    [InlineData(125f, "00:02:05", "2分05秒")]
    [InlineData(4.2f, "00:00:05", "5秒")]
    [InlineData(-3f, "00:00:00", "0秒")]
    public void TimeFormatsRoundUpWholeSeconds(float seconds, string clock, string cooldown)
    {
        Assert.Equal(clock, Constant.FormatTime(seconds));
        Assert.Equal(cooldown, Constant.AccCDFormatTime(seconds));
    }

    [Theory]
    [InlineData(0.99f, 1, "0.9")]
    public void ToFixedFloorFloors(float v, int digits, string expected)
    {
        Assert.Equal(expected, Constant.ToFixedFloor(v, digits));
    }

    [Theory]
    [InlineData(9999.9, "9999")]
    [InlineData(12399, "1.23万")]
    public void WaterNumFormatUsesWanFromTenThousand(decimal n, string expected)
    {
        Assert.Equal(expected, Constant.WaterNumFormat(n));
    }

    [Theory]
    [InlineData(999L, "999")]
    [InlineData(1259L, "1.25K")]
    public void ConvertToKMGFloorsToTwoDecimals(long n, string expected)
    {
        Assert.Equal(expected, Constant.ConvertToKMG(n, 2));
    }

    [Theory]
    [InlineData("12.5", true)]
    [InlineData("1a", false)]
    public void IsNumberTakesOnlyNumericText(string s, bool expected)
    {
        Assert.Equal(expected, Constant.IsNumber(s));
    }

    [Fact]
    public void Unix2StrShowsLocalTime()
    {
        string tz = Environment.GetEnvironmentVariable("TZ");
        // Unix2Str formats in the local zone, so TZ is pinned and ClearCachedData drops the cached
        // TimeZoneInfo.Local; finally restores both whatever the assert does.
        Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
        TimeZoneInfo.ClearCachedData();
        try
        {
            Assert.Equal("01月01日 17:05", Constant.Unix2Str(1735722300, "MM月dd日 HH:mm"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void CountDownTicksEachSecondToZero()
    {
        Player.Reset();
        var ticks = new List<float>();
        // Each tick is the remaining time rounded up, one at once and then one per second: 2.5 →
        // 3, 1.5 → 2, 0.5 → 1, then 0, after which it stops.
        Constant.CountDownTimer(new GameObject("owner"), 2.5f, ticks.Add);
        Assert.Equal(new[] { 3f }, ticks);
        Player.Wait(1.5f);
        Assert.Equal(new[] { 3f, 2f }, ticks);
        Player.Wait(5);
        Assert.Equal(new[] { 3f, 2f, 1f, 0f }, ticks);
    }

    [Theory]
    [InlineData("{\"n\":\"-7.5\"}", -7.5)]
    [InlineData("{\"n\":100000000.01}", 100000000.01)]
    [InlineData("{}", 0)]
    public void JSONObjectNumbersReadFromNumbersAndStrings(string json, decimal expected)
    {
        JSONObject n = new JSONObject(json)["n"];
        Assert.Equal(expected, n.ToDecimal());
        // The float is compared against the same cast, so precision lost at 100000000.01 counts on
        // both sides.
        Assert.Equal((float)expected, n.ToFloat());
        Assert.Equal((int)expected, n.ToInt());
    }

    [Theory]
    [InlineData("20513", "请先登录微信")]
    public void GetErrorDataReadsTheShippedTable(string code, string message)
    {
        Player.Reset();
        // GetInstance runs before the static lookup so the table is in place after Reset.
        DataManager.GetInstance();
        Assert.Equal(message, DataManager.GetErrorData(code));
    }
}
