/*
 * Shows a toast with an optional title and a message. Each label is sized to its text up to a
 * maximum width. Three seconds after being enabled, the toast fades out and closes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToastUI : MonoBehaviour
{
    public int titleMaxWidth;
    public int contentMaxWidth;
    public Text textTitle;
    public Text textContent;
    public GameObject toast;

    public void Init(string msg, string title = "")
    {
        this.SetText(ref textTitle, title, ref titleMaxWidth);
        this.SetText(ref textContent, msg, ref contentMaxWidth);
        LayoutRebuilder.ForceRebuildLayoutImmediate(toast.GetComponent<RectTransform>());
    }

    private void OnEnable()
    {
        Invoke("DoClose", 3);
    }

    private void SetText(ref Text textCtrl, string textStr, ref int maxWidth)
    {
        // An empty string hides its label.
        if ("" != textStr)
        {
            // Resetting the size and switching the fitter to preferred width makes preferredWidth
            // reflect the new text alone.
            textCtrl.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
            textCtrl.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            textCtrl.text = textStr;
            // Wider text gets a fixed width equal to the limit so it wraps instead of growing; a
            // 500-wide line with a 400 limit becomes 400 wide.
            if (textCtrl.preferredWidth > maxWidth)
            {
                textCtrl.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                textCtrl.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth, 0);
            }
            textCtrl.gameObject.SetActive(true);
        }
        else
        {
            textCtrl.gameObject.SetActive(false);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(textCtrl.rectTransform);
    }

    private void DoClose()
    {
        // Alpha runs from 1 to 0 over 0.4 seconds on an ease-out curve, and only after that is the
        // toast handed to the controller to close.
        LeanTween.value(toast, (float val) =>
        {
            toast.GetComponent<CanvasGroup>().alpha = val;
        }, 1, 0, 0.4f).setEaseOutQuart().setOnComplete(() =>
        {
            GameCtrl.GetInstance().CloseToastUI(toast);
        });
    }
}
