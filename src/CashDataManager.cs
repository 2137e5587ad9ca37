/// <summary>
/// Caches the server's cash-out info and rebroadcasts parts of it. The lazily created singleton
/// subscribes to both the refresh and login-success events in its constructor, so nothing is
/// fetched until GetInstance has run once. Either event requests "pay/info". On success the whole
/// response is stored, then three events carry the response, its float "money" and its integer
/// "rate". On failure the cache is reset, so GetCashData then returns null.
/// </summary>
public class CashDataManager
{
    #region 单例模式
    private static CashDataManager _instance;

    private CashDataManager()
    {
        EventBus.GetInstance().AddListener(EventDef.REFRESH_CASH_DATA, this.OnRefreshCashData);
        EventBus.GetInstance().AddListener(EventDef.WX_LOGIN_SUCCESS, this.OnRefreshCashData);
    }

    public static CashDataManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CashDataManager();
        }
        return _instance;
    }
    #endregion

    private JSONObject _cashData;

    public JSONObject GetCashData() {
        return this._cashData;
    }

    private void OnRefreshCashData(object param)
    {
        RequestUtils.Request("pay/info", null, (JSONObject res) => {
            this._cashData = res;
            EventBus.GetInstance().Emit(EventDef.LOAD_CASH_DATA_SUCCESS, this._cashData);
            EventBus.GetInstance().Emit(EventDef.UPDATE_USER_MONEY, res["money"].f);
            EventBus.GetInstance().Emit(EventDef.UPDATE_MONEY_EXCHANGE_RATE, res["rate"].i);

        },(int errorCode, string err) => {
            UnityEngine.Debug.Log("加载提现数据失败：" + err);
            this._cashData = null;
        });
    }
}
