using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a task's reward amount and icon, and wires close and setting buttons. SetData keeps the
/// task in a static field, so every instance shares the last task set.
/// </summary>
public class TaskADAuthorityUI : MonoBehaviour
{
    public Text diamondText;
    public Image rewardIcon;
    public Button closeBtn;
    public Button settingBtn;

    public Sprite diamondS;
    public Sprite coinS;

    public static JSONObject taskData;

    /// <summary>
    /// 设置数据
    /// </summary>
    public void SetData(JSONObject jo)
    {
        taskData = jo;
        // Diamond rewards read "diamond" and coin rewards read "pay_ticket". Any other type leaves
        // the text and icon unchanged, but SetNativeSize still runs.
        switch (Constant.GetRewardType(jo["reward"]))
        {
            case Constant.RewardType.diamond:
                diamondText.text = "x" + jo["reward"]["diamond"].ToString();
                rewardIcon.sprite = diamondS;
                break;
            case Constant.RewardType.coin:
                diamondText.text = "x" + jo["reward"]["pay_ticket"].ToString();
                rewardIcon.sprite = coinS;
                break;
            default:
                break;
        }

        rewardIcon.SetNativeSize();
    }

    // Start is called before the first frame update
    void Start()
    {
        closeBtn.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().CloseTaskADAuthorityUI();
        });
        settingBtn.onClick.AddListener(() =>
        {
            StartSetting();
        });
    }

    private void StartSetting()
    {
        // This only logs the shared task data.
        Debug.Log("-----------TaskADAuthorityUI---StartSetting---" + taskData.ToString());
    }
}
