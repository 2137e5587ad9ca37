/*
 * Hands out the last ADManager to run Awake through the static GetInstance, which returns null
 * before any Awake has run.
 */
#pragma warning disable 114
using UnityEngine;

public class ADManager : MonoBehaviour
{

    private static ADManager instance;  //单例模式
    // 导出供外部访问的公共方法
    public static ADManager GetInstance()
    {
        return instance;
    }
    // Awake方法在对象创建时立即执行
    void Awake()
    {
        instance = this;
    }

    public void PlayPromptVideo()
    {
    }
}
