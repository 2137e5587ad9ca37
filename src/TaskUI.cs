/*
 * Shows the task screen. On enable it uses the cached task data or asks for a refresh, and when
 * data arrives it fills the gold and water bars, the sign-in pad and the daily task list. The list
 * reuses TaskItem rows: children are added or destroyed until their count equals the number of
 * tasks to show, then initialized in order, skipping the ad-authorize task while hiding is on. Row
 * clicks come back through the interface methods to jump or to claim a reward.
 */
using UnityEngine;

public class TaskUI : MonoBehaviour, IOnClickTaskItemBtn
{
    public GameObject objCoinInfo;
    public GameObject objDripInfo;
    public GameObject objSignInPad;
    public GameObject objTaskPad;
    public GameObject objTaskList;
    public GameObject approveText;

    public GameObject prefabTaskItem;

    public int iTaskPadLongTop;
    public int iTaskPadShortTop;

    //是否隐藏显示“授权广告设置”的任务项
    private bool _isHideAdAuthorizeItem = true;

    /// <summary>
    /// The listener is registered before the refresh request is emitted, so the data that request
    /// loads reaches this screen.
    /// </summary>
    private void OnEnable() {
        EventBus.GetInstance().AddListener(EventDef.LOAD_TASK_DATA_SUCCESS, this.OnLoadTaskDataSuccess);

        JSONObject taskData = TaskDataManager.GetInstance().GetTaskData();
        if (taskData == null) {
            EventBus.GetInstance().Emit(EventDef.REFRESH_TASK_DATA);
        } else {
            this.OnLoadTaskDataSuccess(taskData);
        }
    }

    private void OnDisable() {
        EventBus.GetInstance().RemoveListener(EventDef.LOAD_TASK_DATA_SUCCESS, this.OnLoadTaskDataSuccess);
    }

    private void OnLoadTaskDataSuccess(object param) {
        // In approve mode both pads are hidden and a notice is shown, and the data is not read at
        // all.
        if (GameMain.GetInstance().isApprove) {
            // 审核模式下，隐藏签到&每日任务
            this.objSignInPad.gameObject.SetActive(false);
            this.objTaskPad.gameObject.SetActive(false);
            this.approveText.gameObject.SetActive(true);
            return;
        }
         
        JSONObject data = (JSONObject) param;

        // 金币&水滴
        objCoinInfo.GetComponent<BarIconAndNum>().SetText(Constant.ConvertToKMG(data["gold"].ToInt(), 2));
        objDripInfo.GetComponent<BarIconAndNum>().SetText(Constant.ConvertToKMG(data["water"].ToInt(), 2));

        // 签到
        objSignInPad.GetComponent<PadSignIn>().Init(data["sign_list"], data["sign_finish"].b);

        // 每日任务
        JSONObject taskListData = data["task_list"];
        // Rows must be created first, because the initialization step indexes the existing
        // TaskItem components once for each shown task.
        this.CreateTaskListItemUI(taskListData);
        this.InitTaskListItemsUI(taskListData);
    }

    // 根据任务列表数据创建TaskItemUI界面对象
    private void CreateTaskListItemUI(JSONObject taskListData) {
        // 根据任务列表数据动态调整任务项列表界面的任务项对象个数
        int diff = this.GetTaskItemCount(taskListData) - this.objTaskList.transform.childCount;
        // For example, 5 tasks with one ad-authorize task while hiding is on need 4 rows; with 6
        // existing children diff is -2 and two are removed.
        if (diff > 0) {
            // 这里一定要指定父节点，不然默认会把克隆对象作为当前脚本挂载对象的子节点
            for (int i = 0; i < diff; i++) {
                Instantiate(prefabTaskItem, this.objTaskList.transform);
            }
        }
        else {
            for (int i = 0; i < -diff; i++) {
                // DestroyImmediate removes the child at once, so the GetComponentsInChildren call
                // later in the same frame no longer sees it; a deferred Destroy would leave it
                // there. The first child is removed each time.
                DestroyImmediate(this.objTaskList.transform.GetChild(0).gameObject);
            }
        }
    }

    // 根据任务列表配置，初始化任务项界面
    private void InitTaskListItemsUI(JSONObject taskListData) {
        TaskItem[] items =
            this.objTaskList.transform.GetComponentsInChildren<TaskItem>();
        int curShowIndex = 0;
        // curShowIndex advances only for shown tasks, so rows stay packed in task order and a
        // hidden task leaves no gap.
        for (int i = 0; i < taskListData.Count; i++) {
            JSONObject itemData = taskListData[i];
            if (this._isHideAdAuthorizeItem) {
                if (!this.IsAdAuthorizeTask(itemData["config"])) {
                    items[curShowIndex++].Init(itemData, this);
                }
            } else {
                items[curShowIndex++].Init(itemData, this);
            }
        }
    }
         
    // 根据配置隐藏部分任务项，获取显示的任务项目数量
    private int GetTaskItemCount(JSONObject taskListData) {
        int count = taskListData.Count;
        if (this._isHideAdAuthorizeItem) {
            for (int i = 0; i < taskListData.Count; i++) {
                JSONObject itemData = taskListData[i];
                if (this.IsAdAuthorizeTask(itemData["config"])) {
                    count--;
                }
            }
        }
        return count;
    }

    // config是否是授权广告设置的任务配置
    private bool IsAdAuthorizeTask(JSONObject itemConf) {
        // A config counts as ad-authorize only when both action_type and action match.
        return "app_one_time" == itemConf["action_type"].str 
               && "ad_authorize" == itemConf["action"].str;
    }

    #region 处理任务项接口IOnClickTaskItemBtn
    public void ToRun(JSONObject taskInfo) {
        TaskJumpController.GetInstance().Jump(taskInfo);
    }

    public void ToReceive(JSONObject taskInfo)
    {
        // Claiming first fetches the reward config for the task's pos, then opens the receive
        // popup with it.
        RequestUtils.GetRewardType(taskInfo["pos"].str, (JSONObject conf) => {
            GameCtrl.GetInstance().OpenReceiveUI(conf, "tastReward");
        });
    }
    #endregion
}
