using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings panel that sends its buttons to GameCtrl screens or to logout and shows the game
/// version. InitApproveUI turns the same panel into a contact page by showing the contact view and
/// hiding the account buttons.
/// </summary>
public class SettingUI : MonoBehaviour
{
    public GameObject contactWay;//联系方式界面

    public Button closeBtns;
    public Button userAgreementBtn;
    public Button privacyPolicyBtn;
    public Button accountCancellationBtn;
    public Button aboutBtn;
    public Button signoutBtn;
    public Text versionText;


    void Start()
    {
        this.closeBtns.onClick.AddListener(() =>
        {
            this.transform.gameObject.SetActive(false);
        });
        this.userAgreementBtn.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().OpenUserAgreementUI();
        });
        this.privacyPolicyBtn.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().OpenPrivacyPolicyUI();
        });
        this.accountCancellationBtn.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().OpenAccountCancellationUI();
        });
        this.aboutBtn.onClick.AddListener(() =>
        {
            AboutGame();
        });
        this.signoutBtn.onClick.AddListener(() =>
        {
            Signout();
        });

        // The version is set once, when the panel starts for the first time.
        this.versionText.text = GameMain.GetInstance().Version;
    }

    //初始化成“联系我们”页面的UI
    public void InitApproveUI()
    {
        contactWay.SetActive(true);
        accountCancellationBtn.gameObject.SetActive(false);
        // Nothing in this class shows these two buttons again after they are hidden here.
        signoutBtn.gameObject.SetActive(false);
    }

    void AboutGame()
    {
        Debug.Log("-----------AboutGames");
    }

    void Signout()
    {
        Debug.Log("-----------Signout");
        // The panel stays open here; only the logout call is made.
        MySentManager.GetInstance().LogOut();
    }
}
