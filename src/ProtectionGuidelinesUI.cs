/*
 * Consent dialog. Accepting stores isProtocolOK=1 in PlayerPrefs, hides the dialog and refreshes
 * the main UI. Declining either exits the app or only closes the dialog and refreshes, depending
 * on GameMain's isDisagreeProtocolExit. Two more buttons open the user agreement and privacy
 * policy screens through GameCtrl.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProtectionGuidelinesUI : MonoBehaviour
{
    public Button okBtn;
    public Button exitBtn;
    public Button userAgreementBtn;
    public Button privacyPolicyBtn;

    void Start()
    {
        okBtn.onClick.AddListener(() =>
        {
            PlayerPrefs.SetInt("isProtocolOK", 1);
            transform.gameObject.SetActive(false);
            GameMain.GetInstance().RefreshAllUI(null);
        });

        exitBtn.onClick.AddListener(() =>
        {
            //不同意
            if (GameMain.GetInstance().isDisagreeProtocolExit)
            {
                MySentManager.GetInstance().AppExit();
            }
            else {
                GameCtrl.GetInstance().CloseProtectionGuidelinesUI();
                GameMain.GetInstance().RefreshAllUI(null);
            }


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
