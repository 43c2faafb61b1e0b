using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared helpers: number and time formats, colours, the countdown timer and the fade.
/// </summary>
public static class Constant
{
    /// <summary>
    /// Counts down on owner with LeanTween, so LeanTween.cancel(owner) stops it. onTick gets the
    /// whole seconds left once a second, down to 0, which is the last call; a part of a second
    /// counts as a whole one. With perElapsedSecond false onTick is also called at once with the
    /// full time, so a text shows from the start. With true the first call comes after one second,
    /// so there is exactly one call per second passed (Apple adds a second to its grow time on
    /// every call).
    /// </summary>
    public static void CountDownTimer(GameObject owner, float seconds, Action<float> onTick, bool perElapsedSecond = false)
    {
        int left = (int)Math.Ceiling(seconds);
        if (!perElapsedSecond)
        {
            onTick(left);
        }
        NextTick(owner, left, onTick);
    }

    private static void NextTick(GameObject owner, int left, Action<float> onTick)
    {
        if (left <= 0)
        {
            return;
        }
        LeanTween.delayedCall(owner, 1f, () =>
        {
            // The next tick is queued before the callback, so a cancel or a new countdown started
            // in the callback is not undone here.
            NextTick(owner, left - 1, onTick);
            onTick(left - 1);
        });
    }

    /// <summary>
    /// Cooldown text, e.g. 3725 gives "1小时02分05秒", 125 gives "2分05秒", 5 gives "5秒".
    /// </summary>
    public static string AccCDFormatTime(float seconds)
    {
        int s = (int)Math.Ceiling(Math.Max(0f, seconds));
        if (s >= 3600)
        {
            return string.Format("{0}小时{1:D2}分{2:D2}秒", s / 3600, s % 3600 / 60, s % 60);
        }
        if (s >= 60)
        {
            return string.Format("{0}分{1:D2}秒", s / 60, s % 60);
        }
        return s + "秒";
    }

    /// <summary>
    /// Clock text, e.g. 3725 gives "01:02:05"; hours are not wrapped.
    /// </summary>
    public static string FormatTime(float seconds)
    {
        int s = (int)Math.Ceiling(Math.Max(0f, seconds));
        return string.Format("{0:D2}:{1:D2}:{2:D2}", s / 3600, s % 3600 / 60, s % 60);
    }

    public static bool IsNullStr(string s)
    {
        return string.IsNullOrEmpty(s);
    }

    /// <summary>
    /// Unix seconds as local time in the given format.
    /// </summary>
    public static string Unix2Str(long unixSeconds, string format)
    {
        return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime.ToString(format, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Floors to the given number of decimals and shows them all: 1.239 gives "1.23", 4 gives
    /// "4.00".
    /// </summary>
    public static string ToFixedFloor(float v, int digits)
    {
        decimal scale = (decimal)Math.Pow(10, digits);
        return (Math.Floor((decimal)v * scale) / scale).ToString("F" + digits, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Water amounts: whole drops below ten thousand ("9999"), else floored to 2 decimals in 万
    /// ("1.23万", "5万").
    /// </summary>
    public static string WaterNumFormat(decimal n)
    {
        if (n < 10000)
        {
            return Math.Floor(n).ToString(CultureInfo.InvariantCulture);
        }
        return (Math.Floor(n / 100) / 100).ToString("0.##", CultureInfo.InvariantCulture) + "万";
    }

    /// <summary>
    /// "rrggbb" without '#' to an opaque colour.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        int rgb = Convert.ToInt32(hex, 16);
        return new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
    }

    /// <summary>
    /// Abbreviates with K, M or G, floored to at most the given decimals: 999 gives "999", 1250
    /// gives "1.25K", 2000000 gives "2M".
    /// </summary>
    public static string ConvertToKMG(long n, int digits)
    {
        string[] units = { "", "K", "M", "G" };
        decimal v = n;
        int u = 0;
        while (Math.Abs(v) >= 1000 && u < units.Length - 1)
        {
            v /= 1000;
            u++;
        }
        decimal scale = (decimal)Math.Pow(10, digits);
        return (Math.Floor(v * scale) / scale).ToString("0." + new string('#', digits), CultureInfo.InvariantCulture) + units[u];
    }

    public static bool IsNumber(string s)
    {
        decimal d;
        return decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
    }

    /// <summary>
    /// Unix seconds, as text, to local time.
    /// </summary>
    public static DateTime TimeStampToDateTime(string ts)
    {
        return DateTimeOffset.FromUnixTimeSeconds(long.Parse(ts)).LocalDateTime;
    }

    /// <summary>
    /// A new key on every call.
    /// </summary>
    public static string GetEventKay()
    {
        return Guid.NewGuid().ToString("N");
    }

    public static bool IntToBool(int i)
    {
        return i != 0;
    }

    public static int BoolToInt(bool b)
    {
        return b ? 1 : 0;
    }

    /// <summary>
    /// Fades every Graphic under go from its own alpha to 0, then calls onComplete.
    /// </summary>
    public static void FadeOut(GameObject go, float duration, Action onComplete = null)
    {
        Graphic[] graphics = go.GetComponentsInChildren<Graphic>();
        float[] alphas = new float[graphics.Length];
        for (int i = 0; i < graphics.Length; i++)
        {
            alphas[i] = graphics[i].color.a;
        }
        LeanTween.value(go, v =>
        {
            for (int i = 0; i < graphics.Length; i++)
            {
                Color c = graphics[i].color;
                c.a = alphas[i] * v;
                graphics[i].color = c;
            }
        }, 1f, 0f, duration).setOnComplete(() => onComplete?.Invoke());
    }
}
