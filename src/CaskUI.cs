/*
 * Shows a cask panel. Init fills three labels from a CaskUIParams by replacing placeholders, and
 * it picks a cask sprite from the fruit count. The go-sell button asks GameCtrl to open the fruit
 * market before closing this panel, and the close button only closes it. The params sit in a
 * static field that GetParamsInstance shares and each Init replaces.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CaskUI: MonoBehaviour
{
    public Image                    caskImage;
    public Text                     caskNumText;
    public Text                     appleNumText;
    public Text                     coinText;
    public Button                   goSellBtn;
    public Button                   closeBtn;

    public Sprite[]                 caskImageSArray;

    private const string            caskNumStr = "木筐剩余:{n}个";
    private const string            appleNumStr = "苹果x{n}个";
    private const string            coinTextStr = "当前售价:{pricel}金币/个，出售可得{coin}金币";


    /// <summary>
    /// Shared by all instances; created the first time GetParamsInstance is called and replaced on
    /// each Init.
    /// </summary>
    private static CaskUIParams _params;
    public static CaskUIParams GetParamsInstance()
    {
        if (_params == null)
        {
            _params = new CaskUIParams();
        }
        return _params;
    }

    public class CaskUIParams
    {
        public float cask_count;
        public float fruit_count;
        public float fruit_price;
    }

    public void Init (CaskUIParams m_params)
    {
        _params = m_params;
        caskNumText.text = caskNumStr.Replace("{n}", m_params.cask_count.ToString());
        appleNumText.text = appleNumStr.Replace("{n}", m_params.fruit_count.ToString());
        // The sale total is fruit_count times fruit_price, e.g. 25 fruits at 1.5 shows 37.5.
        coinText.text = coinTextStr.Replace("{pricel}", m_params.fruit_price.ToString()).Replace("{coin}", (m_params.fruit_count * m_params.fruit_price).ToString());
        // Uses sprite 0 when there is no fruit, sprite 1 for counts above 0 and below 20, and
        // sprite 2 for 20 or more, so the array needs three entries. A negative count matches no
        // branch and leaves the sprite as it was.
        if (m_params.fruit_count == 0)
        {
            caskImage.sprite = caskImageSArray[0];
        }
        else if (m_params.fruit_count > 0 && m_params.fruit_count < 20)
        {
            caskImage.sprite = caskImageSArray[1];
        }
        else if  (m_params.fruit_count >= 20)
        {
            caskImage.sprite = caskImageSArray[2];
        }
    }

    void Start ()
    {
        goSellBtn.onClick.AddListener(()=>{
            GameCtrl.GetInstance().OpenFruitMarketUI();
            GameCtrl.GetInstance().CloseCaskUI();
        });

        closeBtn.onClick.AddListener(()=>{
            GameCtrl.GetInstance().CloseCaskUI();
        });
    }
}
