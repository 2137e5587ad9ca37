/// <summary>
/// 任务项按钮点击处理：去完成、领取奖励
/// </summary>
public interface IOnClickTaskItemBtn
{
    /// <summary>
    /// Receives the JSON of the task whose button was tapped.
    /// </summary>
    void ToRun(JSONObject taskInfo);
    void ToReceive(JSONObject taskInfo);
}
