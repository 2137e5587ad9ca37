/*
 * Shows a dismissible tip bubble: SetInfo puts the title and message on separate lines of one
 * text, and the close button or CloseBubbleTips destroys the bubble's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class BubbleTips : MonoBehaviour
{
    public Text infoText;
    public Button closeBtn;
    private const string bubbleStr = "{title}\n{msg}";

    void Start ()
    {
        closeBtn.onClick.AddListener(()=>{
            Destroy(gameObject);
        });
    }

    public void SetInfo(string title, string msg)
    {
        infoText.text = bubbleStr.Replace("{title}", title).Replace("{msg}", msg);
    }

    public void CloseBubbleTips()
    {
        Destroy(gameObject);
    }
}
