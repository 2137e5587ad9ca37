/*
 * Shows the how-to-play text loaded from Resources and closes through GameCtrl. The close listener
 * is added on enable and removed on disable, so it never stacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayUI : MonoBehaviour
{
    public Text textContent;
    public Button btnClose;
    public ScrollRect scrollView;

    private void OnEnable()
    {
        btnClose.onClick.AddListener(OnClickedBtnClose);
        // The file is reloaded on every enable.
        string text = Resources.Load<TextAsset>("Data/howToPlay").text;
        // html 中不支持中文半角空格显示，只有替换成 &nbsp; 或义空格
        textContent.text = text.Replace("{space}", "\u00A0");
    }

    private void OnDisable()
    {
        btnClose.onClick.RemoveListener(OnClickedBtnClose);
    }

    private void OnClickedBtnClose()
    {
        GameCtrl.GetInstance().CloseHowToPlayUI();
    }
}
