using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// These are view references only and hold no logic.
/// </summary>
public class ExchangeItem : MonoBehaviour
{
    public Text textName; //名称
    public Slider progressBar; //进度条
    public Text progressValue; //进度值
    public Image imgIcon; //奖励图标
    public Button btnExchange; //兑换按钮
}
