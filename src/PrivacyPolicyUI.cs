/*
 * Loads the privacy policy text from a Resources text asset, fills in the game name placeholder,
 * and wires the close button to GameCtrl. Half a second later it sets both the scroll content and
 * the text rect to the text's preferred height.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PrivacyPolicyUI : MonoBehaviour
{
    public Button closeBtns;
    public RectTransform content;
    public Text infoText;
    public Slider loadingBar;

    void Start()
    {
        infoText.text = Resources.Load<TextAsset>("Data/privacyPolicy").text.Replace("{gamename}","多多果园");
        closeBtns.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().ClosePrivacyPolicyUI();
        });

        LeanTween.delayedCall(0.5f, () => {
            Vector2 tmpVec2 = content.sizeDelta;
            tmpVec2.y = infoText.preferredHeight;
            content.sizeDelta = tmpVec2;

            tmpVec2 = infoText.GetComponent<RectTransform>().sizeDelta;
            tmpVec2.y = infoText.preferredHeight;
            infoText.GetComponent<RectTransform>().sizeDelta = tmpVec2;
        });
    }
}
