/*
 * Routes a task's go action by the config fields action_type and action. Game actions open the
 * home screen or request an ad video. The one-time ad-authorize task reports its condition when
 * permission already exists. Special app tasks pass tips and permission checks before the
 * special-task popup opens. All other tasks go straight to TaskJump. The controller is a stateless
 * lazy singleton.
 */
using UnityEngine;

public class TaskJumpController
{
    #region 单例模式
    private static TaskJumpController _instance;

    private TaskJumpController()
    {
    }

    public static TaskJumpController GetInstance()
    {
        if (_instance == null) {
            _instance = new TaskJumpController();
        }
        return _instance;
    }
    #endregion

    public void Jump(JSONObject taskInfo) {
        Debug.Log("jump to task:" + taskInfo.str);
        var actionType = taskInfo["config"]["action_type"].str;
        var action = taskInfo["config"]["action"].str;
        var pos = taskInfo["pos"].str;
        // Types other than game, app_one_time and app all forward to TaskJump with the raw type,
        // action and pos.
        switch (actionType)
        {
            // 游戏行为界面跳转
            case "game":
                this.RunGameAction(taskInfo, action);
                break;
            // 应用内一次性任务：广告授权
            case "app_one_time":
                this.RunAppOneTimeAction(taskInfo, action);
                break;
            // 应用内特殊任务：跳转包括：
            // 1. 浏览主页面、
            // 2. 下载试玩、
            // 3. 点击视频进入主页面，
            // 4. 点击进入主页面
            case "app":
                if ("special" == action) {
                    this.RunSpecialTask(taskInfo, actionType, action, pos);
                } else
                {
                    MySentManager.GetInstance().TaskJump(actionType, action, pos);
                }
                break;
            // 穿山甲行为界面跳转（比如分享、关注、点击、下载）
            default:
                MySentManager.GetInstance().TaskJump(actionType, action, pos);
                break;
        }
    }

    // 处理游戏行为界面的任务跳转
    private void RunGameAction(JSONObject taskInfo, string action) {
        // Actions other than fruit and watch_ad are ignored without any feedback.
        switch (action)
        {
            case "fruit":
                GameCtrl.GetInstance().OpenHomeUI();
                break;
            case "watch_ad":
                this.ToWatchAd(taskInfo);
                break;
        } 
    }

    // 处理应用内一次性任务的任务跳转
    private void RunAppOneTimeAction(JSONObject taskInfo, string action) {
        if ("ad_authorize" == action) {
            this.ToGetAdAuthorize(taskInfo);
        }
    }

    // 每日观看广告
    private void ToWatchAd(JSONObject taskInfo) {
        // The ad request carries the task's pos and a fixed ui_type. Only a success callback is
        // given, and it asks every UI to refresh.
        JSONObject param = new JSONObject();
        param.AddField("pos", taskInfo["pos"].str);
        param.AddField("ui_type", "taskRun");
        MySentManager.GetInstance().ADVideo(param, () => {
            EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI);
        }, null);
    }
          
    // 获取广告授权
    private void ToGetAdAuthorize(JSONObject taskInfo) {
        // 审核模式下不处理广告授权
        if (1 == MySentManager.GetInstance().GetConfig()["is_approve"].i) {
            return;
        }
        // Without ad permission the method only logs and returns; nothing here asks the user for
        // permission.
        if (!MySentManager.GetInstance().IsAdPermission()) {
            Debug.Log("ToGetAdAuthorize" + taskInfo.str);
            return;
        }
        // 已授权：通知后端更新任务条件
        RequestUtils.UpdateTaskCondition("adset", taskInfo["pos"].str);
        // After the adset condition for this pos is reported, the task list is re-requested so the
        // row's status can update.
        EventBus.GetInstance().Emit(EventDef.REFRESH_TASK_DATA);
    }

    // 处理应用内特殊任务的任务跳转
    private void RunSpecialTask(JSONObject taskInfo, string actionType, string action, string pos) {
        if (taskInfo == null || !taskInfo) {
            return;
        }
        //任务在add功能添加失败时，任务数据中会添加tips字段显示错误信息
        if (taskInfo["tips"].str != "") {
            GameCtrl.GetInstance().OpenToastUI(taskInfo["tips"].str);
            return;
        }
                
        // If active permission is missing it is requested and the jump stops here; the popup is
        // reached only on a later press once permission exists.
        if(!MySentManager.GetInstance().IsActiveAppAdPermission()) {
            MySentManager.GetInstance().RequestActivePermission(taskInfo["pos"].str);
            return;
        }
                
        // 弹窗，反馈特殊任务完成情况
        GameCtrl.GetInstance().OpenTaskSpecialUI(taskInfo);
    }
}
