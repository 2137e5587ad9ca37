/*
 * Grass-clearing panel and its three plots. Each GrassItem keeps a local countdown in seconds, and
 * a once-per-second timer shows and decrements it. At zero the plot shows as ready, its timer
 * stops and a red dot is requested. WeedingUI.Init hides that red dot, fills the tip text and
 * starts all three plots. The weeding button picks the first ready plot and requests an ad video;
 * when the ad succeeds it posts the clear request with that plot's pos.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrassItem : MonoBehaviour
{
    /// <summary>
    /// coutdown holds the remaining seconds until growth and is decremented by the timer below.
    /// </summary>
    public class GrassInfo
    {
        public string pos;
        public int coutdown;
    }

    private static readonly string STRING_TEXT_NORMAL = "待清除";

    private static readonly Color32 COLOR_TEXT_COUNTDOWN = new Color32(130, 70, 23, 255);
    private static readonly Color32 COLOR_TEXT_NORMAL = new Color32(255, 180, 3, 255);
    private static readonly Color32 COLOR_IMAGE_COUNTDOWN = new Color32(255, 255, 255, 128);
    private static readonly Color32 COLOR_IMAGE_NORMAL = new Color32(255, 255, 255, 255);

    public Image imgGrass;
    public Text textStatus;

    private GrassInfo _grassInfo;

    public void Init(GrassInfo grassInfo)
    {
        this._grassInfo = grassInfo;
        // Cancelling first keeps a repeated Init from running two timers on the same plot; the
        // first tick then runs immediately.
        CancelInvoke();
        InvokeRepeating(nameof(UpdateStatus), 0, 1);
    }

    public GrassInfo GetGrassInfo()
    {
        return this._grassInfo;
    }

    private void OnDisable()
    {
        this.CancelInvoke();
        this._grassInfo = null;
    }

    private void UpdateStatus()
    {
        if (_grassInfo == null)
        {
            return;
        }

        // Zero or less means grown: full-colour image, ready text and colour, and the timer
        // stopped.
        if (_grassInfo.coutdown <= 0)
        {
            this.imgGrass.color = COLOR_IMAGE_NORMAL;
            this.textStatus.color = COLOR_TEXT_NORMAL;
            this.textStatus.text = STRING_TEXT_NORMAL;
            this.CancelInvoke();
            // 杂草已长出，显示红点
            GameMain.GetInstance().ShowRedDotCutGrass();
            return;
        }
        
        this.imgGrass.color = COLOR_IMAGE_COUNTDOWN;
        this.textStatus.color = COLOR_TEXT_COUNTDOWN;
        // The value is shown before it is decremented. A countdown of 2 displays 00:00:02, then
        // 00:00:01, and the third tick reaches the ready branch.
        this.textStatus.text = this.Seconds2HHmmss(this._grassInfo.coutdown--) + "后长出";
    }
    
    /// <summary>
    /// For example, 3725 seconds gives h = 1, m = 125 / 60 = 2 and s = 5, formatted as 01:02:05.
    /// </summary>
    private string Seconds2HHmmss( int seconds)
    {
        int h = seconds / 3600;
        int m = (seconds % 3600) / 60;
        int s = (seconds % 3600) % 60;
        return string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);
    }
}

public class WeedingUI : MonoBehaviour
{
    public Button btnClose;
    public Button btnWeeding;
    public Text textTips;
    
    public GameObject objGrass1;
    public GameObject objGrass2;
    public GameObject objGrass3;
    
    private GameObject[] _grassItems;

    /// <summary>
    /// The placeholders are replaced as literal text in Init rather than by string.Format, so the
    /// two {0:...} tokens act as separate slots.
    /// </summary>
    private static readonly string TIPS_FORMAT = "剩余{0:N}株杂草待清除，每小时消耗 <color=#f92626>{0:D}</color> 水滴";
    
    public void Init(GrassItem.GrassInfo grassInfo1,
        GrassItem.GrassInfo grassInfo2,
        GrassItem.GrassInfo grassInfo3,
        int consumption,
        int grassNum)
    {
        // 打开杂草管理界面，隐藏红点
        GameMain.GetInstance().HideRedDotCutGrass();
        // consumption passes through the water formatter, while grassNum is inserted as a plain
        // number.
        this.textTips.GetComponent<Text>().text = TIPS_FORMAT
            .Replace("{0:D}",Constant.WaterNumFormat(consumption))
            .Replace("{0:N}",""+grassNum);
        this.objGrass1.GetComponent<GrassItem>().Init(grassInfo1);
        this.objGrass2.GetComponent<GrassItem>().Init(grassInfo2);
        this.objGrass3.GetComponent<GrassItem>().Init(grassInfo3);
    }

    private void OnEnable()
    {
        // The array is rebuilt on each enable and cleared on disable, so a plot can be found only
        // while the panel is active.
        _grassItems = new []{
            this.objGrass1, this.objGrass2, this.objGrass3
        };

        this.btnClose.onClick.AddListener(this.OnClickedClose);
        this.btnWeeding.onClick.AddListener(this.OnClickedWeeding);
    }

    private void OnDisable()
    {
        this._grassItems = null;
        this.btnClose.onClick.RemoveAllListeners();
        this.btnWeeding.onClick.RemoveAllListeners();
    }

    private void OnClickedClose()
    {
        GameCtrl.GetInstance().CloseWeedingUI();
    }

    private GameObject GetCanCutGrassItem()
    {
        // Plots are checked in the fixed order 1, 2, 3. The first one that has info and a
        // countdown at or below zero wins; otherwise the result is null.
        foreach (GameObject obj in _grassItems)
        {
            var grassInfo = obj.GetComponent<GrassItem>().GetGrassInfo();
            if (null != grassInfo && grassInfo.coutdown <= 0)
            {
                return obj;
            }
        }
        return null;
    }

    private void OnClickedWeeding()
    {
        Debug.Log("---------- OnClickedWeedin");
        GameObject grassItem = this.GetCanCutGrassItem();
        // If no plot is ready the click does nothing and shows no message.
        if (null != grassItem)
        {
            JSONObject param = new JSONObject();
            // The ad request is sent with an empty pos.
            param.AddField("pos", "");
            MySentManager.GetInstance().ADVideo(param, () => {
                Debug.Log("---------- OnClickedWeedingADVideo");
                this.DoCutGrass(grassItem);
                    
            }, (string err) => {
                GameCtrl.GetInstance().OpenToastUI("除草失败："+err);
            });
        }
    }

    private void DoCutGrass(GameObject grassItem)
    {
        string pos = grassItem.GetComponent<GrassItem>().GetGrassInfo().pos;
        // 执行除草操作
        JSONObject param = new JSONObject();
        param.AddField("pos", pos);
        RequestUtils.Request("game/grass/clear", param, (JSONObject res) =>
        {
            // On success the effect plays at the cleared plot's pos and the panel closes. On
            // failure the error is shown as a toast and the panel stays open.
            Debug.Log("除草成功");
            // 除草成功以后再刷新UI主页面
            EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI);
            // 特效
            EffectsManager.GetInstance().PlayCutGrassEffect(pos);
            this.OnClickedClose();
        },(int errorCode, string err) =>
        {
            Debug.Log("除草失败："+err);
            GameCtrl.GetInstance().OpenToastUI("除草失败："+err);
        });
    }
}
