// {"id":1,"title":"新人提现","cash_mode":"open","clock_count":0,"money":"4.00"},
public class CashItemInfo
{
    /// <summary>
    /// Values a cashMode string may be compared against; the sample record above carries cash_mode
    /// "open".
    /// </summary>
    public static readonly string MODE_OPEN = "open";
    public static readonly string MODE_ORDER = "order";
    public static readonly string MODE_ORDEROPEN = "order_open";

    public int id;
    public string cashMode;
    public float money; // 题现金额
    public int coin; // 兑换成需要的金币
    public int clockIndays; // 需要几次打卡
    public int weigh; // 序号
    public string cashDesc; // 描述
    /// <summary>
    /// When set, ClockInCashItem.Init draws the card in its disabled look.
    /// </summary>
    public bool disabled;
}
