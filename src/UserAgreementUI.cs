/*
 * Loads the user agreement text from a resource and fills in the game-name placeholder. It wires
 * the close button, and half a second later stretches the scroll content and the label to the
 * text's preferred height.
 */
using UnityEngine;
using UnityEngine.UI;
public class UserAgreementUI : MonoBehaviour
{
    public Button closeBtns;
    public RectTransform content;
    public Text infoText;
    public Slider loadingBar;

    private void Start()
    {

        Debug.Log("  "+infoText.preferredHeight);
        infoText.text = Resources.Load<TextAsset>("Data/userAgreement").text.Replace("{gamename}", "多多果园");

        closeBtns.onClick.AddListener(delegate () {
            GameCtrl.GetInstance().CloseUserAgreementUI();
        });
        // Both the content height and the label height get the same preferredHeight, so the scroll
        // area spans the whole text.
        LeanTween.delayedCall(0.5f, delegate () {
            Vector2 contentSize = content.sizeDelta;
            contentSize.y = infoText.preferredHeight;
            content.sizeDelta = contentSize;
            Vector2 textSize = infoText.GetComponent<RectTransform>().sizeDelta;
            textSize.y = infoText.preferredHeight;
            infoText.GetComponent<RectTransform>().sizeDelta = textSize;
        });
    }

}
