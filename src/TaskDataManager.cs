/*
 * Lazy singleton that caches the task list from the server. Its constructor subscribes to the
 * refresh and login events, so fetches only happen after GetInstance has been called once. A
 * success stores the list and emits LOAD_TASK_DATA_SUCCESS; a failure clears it. GetTaskData
 * returns the last result or null.
 */
using UnityEngine;

public class TaskDataManager
{
    private static TaskDataManager _instance;

    private JSONObject _taskData;

    private TaskDataManager()
    {
        EventBus.GetInstance().AddListener(EventDef.REFRESH_TASK_DATA, this.OnRefreshTaskData);
        EventBus.GetInstance().AddListener(EventDef.WX_LOGIN_SUCCESS, this.OnRefreshTaskData);
    }

    public static TaskDataManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TaskDataManager();
        }

        return _instance;
    }

    public JSONObject GetTaskData()
    {
        return _taskData;
    }

    private void OnRefreshTaskData(object param)
    {
        RequestUtils.Request(
            "task/list",
            null,
            res =>
            {
                this._taskData = res;
                EventBus.GetInstance().Emit(EventDef.LOAD_TASK_DATA_SUCCESS, this._taskData);
            },
            (errorCode, err) =>
            {
                Debug.Log("加载任务数据失败：" + err);
                // Clearing stops a stale list from being returned after a failed refresh; no
                // success event is sent in this case.
                this._taskData = null;
            });
    }
}
