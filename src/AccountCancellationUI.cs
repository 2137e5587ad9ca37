/*
 * Account cancellation dialog. Both close buttons only deactivate this object. The cancel button
 * asks MySentManager to remove the account when logged in, or shows a toast saying guests cannot
 * cancel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccountCancellationUI : MonoBehaviour
{
    public Button closeBtn;
    public Button closeBigBtn;
    public Button accountCancellationBtn;

    

    // Start is called before the first frame update
    void Start()
    {
        closeBtn.onClick.AddListener(() =>
        {
            transform.gameObject.SetActive(false);
        });

        closeBigBtn.onClick.AddListener(() =>
        {
            transform.gameObject.SetActive(false);
        });

        accountCancellationBtn.onClick.AddListener(() =>
        {
            AccountCancellation();
        });
    }


    void AccountCancellation()
    {
        Debug.Log("-------------------AccountCancellation");
        if (MySentManager.GetInstance().IsLogin() == true)
        {

            // Both callbacks are null, so this dialog does nothing with the outcome.
            MySentManager.GetInstance().RemoveAccount(null, null);
        }
        else
        {
            GameCtrl.GetInstance().OpenToastUI("游客，不能注销账号","");
        }
    }
}
