/*
 * Shows turntable help text. It forces a layout pass when opened so the text is sized at once, and
 * closes through GameCtrl.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurntableHelpUI : MonoBehaviour
{
    public Button btnClose;
    public Text textContent;

    private void OnEnable()
    {
        btnClose.onClick.AddListener(() => { 
            GameCtrl.GetInstance().CloseTurntableHelp();
        });

        // 自动适应文本大小
        LayoutRebuilder.ForceRebuildLayoutImmediate(textContent.GetComponent<RectTransform>());
        textContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
    }

    private void OnDisable()
    {
        // The listener is an anonymous lambda, so it is removed with RemoveAllListeners.
        btnClose.onClick.RemoveAllListeners();
    }
}
