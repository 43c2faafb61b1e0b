using System.Globalization;

/// <summary>
/// Numeric reads of a JSON node, a number or a numeric string. A missing key gives a null node,
/// which reads as 0, as does anything that is not a number.
/// </summary>
public static class JSONObjectExt
{
    /// <summary>
    /// Truncates toward zero: 2.9 gives 2.
    /// </summary>
    public static int ToInt(this JSONObject jo)
    {
        return (int)jo.ToDecimal();
    }

    public static float ToFloat(this JSONObject jo)
    {
        return (float)jo.ToDecimal();
    }

    public static decimal ToDecimal(this JSONObject jo)
    {
        if (jo == null || jo.IsNull)
        {
            return 0;
        }
        // A string node holds its text in str; a number node is read from its JSON text.
        string text = string.IsNullOrEmpty(jo.str) ? jo.ToString() : jo.str;
        decimal d;
        decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        return d;
    }
}
