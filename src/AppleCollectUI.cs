/*
 * Dialog for a collected apple that either sells it or stores it in a cask, passing the server
 * reply to a caller-supplied close handler. Init stores the params statically and fills the price
 * and cask labels. Each button posts the stored pos to its server path. Only on code 0 does it
 * call the handler and close the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AppleCollectUI : MonoBehaviour
{
    public enum AppleCollectUICloseType
    {
        def,
        sellSuccess,
        sellfail,
        saveCaskSuccess,
        saveCaskfail,
        close
    }
    public class UIParams
    {
        public float fruitPrice;
        public int caskNum;
        public string pos;
        /// <summary>
        /// Invoked on success with the result type and reply data. Selling passes data.game, while
        /// storing passes the whole reply.
        /// </summary>
        public Action<AppleCollectUICloseType, JSONObject> _closeHandler;
    }

    public Text appleNumText;
    public Text sellInfo;
    public Text caskInfo;
    public Button sellBtn;
    public Button caskBtn;
    public Button closeBtn;

    

    private static UIParams _uiParams;

    public static UIParams GetParamsInstance() {
        if (_uiParams == null)
        {
            _uiParams = new UIParams();
        }
        return _uiParams;
    }

    // Start is called before the first frame update
    void Start()
    {
        sellBtn.onClick.AddListener(OnClickSell);
        caskBtn.onClick.AddListener(OnClickCask);
        closeBtn.onClick.AddListener(GameCtrl.GetInstance().CloseAppleCollectUI);
    }

    public void Init(UIParams param)
    {
        _uiParams = param;
        // The count label is fixed at one apple.
        appleNumText.text = "x " + 1;
        sellInfo.text = "当前价格："+param.fruitPrice+"金币";
        caskInfo.text = "木筐剩余："+param.caskNum+"个";
    }

    public void OnClickSell()
    {
        // During tutorial step 7, a sell click only moves the tutorial to step 8 and sends no
        // request.
        if (HelpUI.StepNum == HelpUI.HelpState.HelpStep7)
        {
            HelpUI.GetInstance().CloseALL();
            HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep8);
        }
        else {
            JSONObject jo = new JSONObject();
            jo.AddField("pos", _uiParams.pos);
            MySentManager.GetInstance().PostRequest("game/fruit/gainsell", jo, (JSONObject obj) =>
            {
                if (obj["code"].ToInt() == 0)
                {
                    Debug.Log("---------------------FRUIT_GAINSELL- jo "+obj);
                    _uiParams._closeHandler(AppleCollectUICloseType.sellSuccess, obj["data"]["game"]);
                    GameCtrl.GetInstance().CloseAppleCollectUI();
                }
            }, (string error) =>
            {
            });
        }
    }

    public void OnClickCask()
    {
        JSONObject jo = new JSONObject();
        jo.AddField("pos", _uiParams.pos);
        MySentManager.GetInstance().PostRequest("game/fruit/gain", jo, (JSONObject obj) =>
        {
            if (obj["code"].ToInt() == 0)
            {
                Debug.Log("---------------------FRUIT_GAIN- jo "+obj);
                _uiParams._closeHandler(AppleCollectUICloseType.saveCaskSuccess, obj);
                GameCtrl.GetInstance().CloseAppleCollectUI();

            }
            else if(obj.HasField("msg")){
                // A failed cask request with a msg field shows it as a toast. A failed sell and
                // any request error show nothing.
                GameCtrl.GetInstance().OpenToastUI(obj["msg"].str, "操作失败");


            }
        }, (string error) =>
        {
        });
    }




}
