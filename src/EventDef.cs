/// <summary>
/// 事件定义文件
/// </summary>
public class  EventDef{
    // --------------------- 此部分为微信登录事件 

    // 登录成功
    public static readonly string WX_LOGIN_SUCCESS      = "--wx-login-success--";
    // 登录失败
    public static readonly string WX_LOGIN_FAIL         = "--wx-login-fail--";


    // 更新用户微信信息
    public static readonly string UPDATE_USER_WX_INFO   = "--update-user-wx-info--";

    // 更新用户金币
    public static readonly string UPDATE_USER_COIN = "--update-user-coin--";

    // 渲染玩家金币
    public static readonly string RENDER_USER_COIN          = "--render-user-coin--";
    // 渲染玩家人民币
    public static readonly string RENDER_USER_MONEY         = "--render-user-money--";

    // 渲染榨现对象 人民币与金币的兑换率
    public static readonly string RENDER_MONEY_EXCHANGE_RATE= "--render-money-exchange-rate--";

    // 渲染打卡信息
    public static readonly string RENDER_CLOCK_IN_INFO      = "--render-clock-in-info--";

    // 渲染领取金币的os
    public static readonly string RENDER_CASH_PAD           = "--render-cash-pad--";

    // 重排榨现滚动框
    public static readonly string RELAYOUT_CASH_SV          = "--relayout-cash-scrollview--";

    // 刷新所有UI
    public static readonly string REFRESH_ALL_UI            = "--refresh-all-ui--";

    // 刷新任务数据
    public static readonly string REFRESH_TASK_DATA         = "--refresh-task-data--";
    // 加载任务数据成功
    public static readonly string LOAD_TASK_DATA_SUCCESS    = "--load-task-data-success--";
    // 刷新红包数据
    public static readonly string REFRESH_CASH_DATA         = "--refresh-cash-data--";
    // 加载红包数据成功
    public static readonly string LOAD_CASH_DATA_SUCCESS    = "--load-cash-data-success--";
    // 刷新转盘数据
    public static readonly string REFRESH_TURNTABLE_DATA    = "--refresh-turntable-data--";

    // 加载转盘数据成功
    public static readonly string LOAD_TURNTABLE_DATA_SUCCESS = "--load-turntable-data-success--";
    
    // 原生任务完成
    public static readonly string NATIVE_TASK_SUCCESS       = "--native-task-success--";

    // 原生任务失败
    public static readonly string NATIVE_TASK_FAIL          = "--native-task-fail--";

    // 播放插屏广告
    public static readonly string PLAY_INSTER_AD            = "play-inster-ad";

    // 开始游戏 播放背景音效
    public static readonly string START_GAME                = "--start-game--";

    // 加载邀请列表数据成功
    public static readonly string LOAD_INVITE_DATA_SUCCESS    = "--load-invite-data-success--";

    // h5调用的刷新事件
    public static readonly string H5_CALLBACK_REFRESHALLUI = "--h5-callback-refreshallui--";
}
