/// <summary>
/// Holds the string keys under which events go through EventBus, one per event: login results, user
/// info and money updates, exchange rate, clock-in info, whole-UI refresh, cash pad and scroll
/// layout, task, cash and turntable data refresh and load, native task success, and the end of the
/// help tutorial. The values are distinct, so listeners of one name never receive another's emits,
/// and static readonly keeps them fixed at run time.
/// </summary>
public class EventDef
{
    public static readonly string WX_LOGIN_SUCCESS = "--wx-login-success--";
    public static readonly string WX_LOGIN_FAIL = "--wx-login-fail--";
    public static readonly string UPDATE_USER_WX_INFO = "--update-user-wx-info--";
    public static readonly string UPDATE_USER_MONEY = "--update-user-money--";
    public static readonly string UPDATE_MONEY_EXCHANGE_RATE = "--update-money-exchange-rate--";
    public static readonly string UPDATE_CLOCK_IN_INFO = "--update-clock-in-info--";
    public static readonly string REFRESH_ALL_UI = "--refresh-all-ui--";
    public static readonly string UPDATE_CASH_PAD = "--update-cash-pad--";
    public static readonly string RELAYOUT_CASH_SV = "--relayout-cash-scrollview--";
    public static readonly string REFRESH_TASK_DATA = "--refresh-task-data--";
    public static readonly string LOAD_TASK_DATA_SUCCESS = "--load-task-data-success--";
    public static readonly string REFRESH_CASH_DATA = "--refresh-cash-data--";
    public static readonly string LOAD_CASH_DATA_SUCCESS = "--load-cash-data-success--";
    public static readonly string REFRESH_TURNTABLE_DATA = "--refresh-turntable-data--";
    public static readonly string LOAD_TURNTABLE_DATA_SUCCESS = "--load-turntable-data-success--";
    public static readonly string NATIVE_TASK_SUCCESS = "--native-task-success--";
    public static readonly string HELP_OVER = "--help-over--";
}
