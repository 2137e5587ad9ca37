/*
 * Wires the loading screen's three buttons: WeChat login through MySentManager, and opening the
 * user agreement or privacy policy panel through GameCtrl.
 */
using UnityEngine;
using UnityEngine.UI;

public class WXLoadingUI : MonoBehaviour
{
    [SerializeField] public Button wxBtn;
    [SerializeField] public Button userAgreementBtn;
    [SerializeField] public Button privacyPolicyBtn;

    // Start is called before the first frame update
    void Start()
    {
        // Listeners are added in Start, which runs once per component, so they are not duplicated
        // when the object is re-enabled.
        wxBtn.onClick.AddListener(() =>
        {
            MySentManager.GetInstance().LoginWX();
        });

        userAgreementBtn.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().OpenUserAgreementUI();
        });

        privacyPolicyBtn.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().OpenPrivacyPolicyUI();
        });
    }
}
