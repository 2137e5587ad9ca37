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
        // The login button has an empty handler, so clicking it does nothing here.
        wxBtn.onClick.AddListener(() =>
        {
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
