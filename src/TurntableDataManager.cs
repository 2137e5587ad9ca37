/*
 * Caches turntable data from the server. A lazy singleton subscribes to refresh and login events,
 * then each event reloads "game/wheel/info" and broadcasts the result.
 */
using System;
using UnityEngine;

/// <summary>
/// 转盘数据管理类
/// </summary>
public class TurntableDataManager
{
    /// <summary>
    /// The listeners exist only after the first GetInstance call, so events raised before then are
    /// missed.
    /// </summary>
    private TurntableDataManager()
    {
        EventBus.GetInstance().AddListener(EventDef.REFRESH_TURNTABLE_DATA, OnRefreshTurntableData);
        EventBus.GetInstance().AddListener(EventDef.WX_LOGIN_SUCCESS, OnRefreshTurntableData);
    }

    public static TurntableDataManager GetInstance()
    {
        return _instance ?? (_instance = new TurntableDataManager());
    }

    public JSONObject GetTurntableData()
    {
        return _turntableData;
    }

    private void OnRefreshTurntableData(System.Object param)
    {
        RequestUtils.Request("game/wheel/info", null, (res) =>
        {
            _turntableData = res;
            EventBus.GetInstance()
                .Emit(EventDef.LOAD_TURNTABLE_DATA_SUCCESS, _turntableData);
        }, (errorCode, err) =>
        {
            Debug.Log("加载转盘数据失败：" + err);
            // After a failure GetTurntableData returns null until the next successful load.
            _turntableData = null;
        });
    }


    private static TurntableDataManager _instance;

    private JSONObject _turntableData;
}
