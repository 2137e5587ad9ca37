/*
 * Runs the fruit market screen. Init copies a FruitMarketUIParams into the coin, fruit and price
 * labels and takes the current hour from the server timestamp. It then shows a window of price
 * entries starting at the current hour's entry, as far as the clamp allows. The arrow buttons page
 * that window four entries at a time, and RefreshPriceUI redraws the PriceItem slots. Selling
 * animates the coin label, then reopens the market and refreshes all UI. Revealing prices plays an
 * ad, fetches future prices and feeds the response back into Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FruitMarketUI : MonoBehaviour
{
    public Text coinNumText;
    public Text appleNumText;
    public Text priceNumText;
    public Text priceNumInfoText;
    public Text priceTitleText;
    public PriceItem[] pricelArray;

    public Button leftBtn;
    public Button rightBtn;
    public Button sellAllBtn;
    public Button showPriceBtn;
    public Button closeBtn;

    public Sprite leftBtnHS;
    public Sprite leftBtnLS;
    public Sprite rightBtnHS;
    public Sprite rightBtnLS;

    /// <summary>
    /// {num} is replaced with the unit price here and with the full-sale total in the info
    /// template.
    /// </summary>
    private const string priceNumStr = "<color=#ff4343><size=60>{num}</size></color>金币1个";
    private const string priceNumInfoStr = "出售全部苹果可获得<color=#ff4343>{num}</color>金币";

    Color textColor = Constant.HexToColor("ae7639");
    Color textRedColor = Constant.HexToColor("ff4343");
    Color priceItemBg1Color = Constant.HexToColor("fffadf");
    Color priceItemBg2Color = Constant.HexToColor("fff4c0");

    /// <summary>
    /// Index in price_items of the entry shown in the first PriceItem slot.
    /// </summary>
    private int priceIndex;
    public int nowHour;

    [Serializable]
    public class PriceDataItem
    {
        public string price;
        public int time;
    }

    /// <summary>
    /// Serializable so JsonUtility can fill it from server JSON by matching field names; an entry
    /// whose price is not numeric counts as hidden.
    /// </summary>
    [Serializable]
    public class FruitMarketUIParams
    {
        public string price_title = "最近12小时苹果价格";
        public long gold;
        public int fruit_count;
        public float fruit_price;
        public PriceDataItem[] price_items;
        public long ts;
    }

    private static FruitMarketUIParams _params;
    public static FruitMarketUIParams GetParamsInstance()
    {
        if (_params == null)
        {
            _params = new FruitMarketUIParams();
        }
        return _params;
    }

    void Start ()
    {
        leftBtn.onClick.AddListener(()=>{
            OnClickLeftBtn();
        });

        rightBtn.onClick.AddListener(()=>{
            OnClickRightBtn();
        });

        sellAllBtn.onClick.AddListener(()=>{
            OnClickSellAllBtn();
        });

        showPriceBtn.onClick.AddListener(()=>{
            OnClickShowPriceBtn();
        });

        closeBtn.onClick.AddListener(()=>{
            OnClickCloseBtn();
        });
    }

    /// <summary>
    /// nowHour must be set before InitDefaultPriceIndex and RefreshPriceUI, because both compare
    /// entry times with it.
    /// </summary>
    public void Init (FruitMarketUIParams m_params)
    {
        _params = m_params;
        coinNumText.text = Constant.ConvertToKMG(m_params.gold);
        appleNumText.text = Constant.ConvertToKMG(m_params.fruit_count) + "个";
        priceNumText.text = priceNumStr.Replace("{num}", m_params.fruit_price.ToString());
        // Full-sale total, e.g. a price of 1.5 with 40 fruits shows 60.
        priceNumInfoText.text = priceNumInfoStr.Replace("{num}", (m_params.fruit_price * m_params.fruit_count).ToString());
        priceTitleText.text = m_params.price_title;
        
        DateTime serverTime = Constant.TimeStampToDateTime(m_params.ts.ToString());
        nowHour = serverTime.Hour;
        InitDefaultPriceIndex();
        RefreshPriceUI();
        CheckShowPriceBtn();
    }

    /// <summary>
    /// The reveal button is usable only while at least one price fails Constant.IsNumber; its
    /// ButtonClickInterval component is switched together with interactable.
    /// </summary>
    void CheckShowPriceBtn()
    {
        int hiddenPriceCount = 0;
        for (int i = 0; i < _params.price_items.Length; i++)
        {
            Debug.Log(Constant.IsNumber(_params.price_items[i].price).ToString() + "");
            if (Constant.IsNumber(_params.price_items[i].price) == false)
            {
                hiddenPriceCount++;
            }
        }

        if (hiddenPriceCount > 0)
        {
            showPriceBtn.GetComponent<ButtonClickInterval>().enabled = true;
            showPriceBtn.interactable = true;
        }
        else
        {
            showPriceBtn.GetComponent<ButtonClickInterval>().enabled = false;
            showPriceBtn.interactable = false;
        }
    }

    /// <summary>
    /// If several entries match the current hour, the last one wins; if none does, priceIndex keeps
    /// its value from before, and then it is clamped.
    /// </summary>
    void InitDefaultPriceIndex()
    {
        for (int i = 0; i < _params.price_items.Length; i++)
        {
            if (_params.price_items[i].time == nowHour)
            {
                priceIndex = i;
            }
        }

        Debug.Log("--------------------InitDefaultPriceIndex1 " + priceIndex);
        CheckPriceIndex();
        Debug.Log("--------------------InitDefaultPriceIndex2 " + priceIndex);
    }

    /// <summary>
    /// Moves the window by four entries, and CheckPriceIndex clamps the result.
    /// </summary>
    void AddPriceIndex()
    {
        priceIndex = priceIndex + 4;
        CheckPriceIndex();
    }

    void SubPriceIndex()
    {
        priceIndex = priceIndex - 4;
        CheckPriceIndex();
    }

    /// <summary>
    /// Enables both arrows, then clamps to price_items.Length minus the slot count on the right and
    /// to 0 on the left. With 12 entries and 4 slots, index 10 becomes 8 and disables the right
    /// arrow. With 3 entries and 4 slots, the right bound is -1, so both checks fire, the index
    /// ends at 0 and both arrows are disabled; running the left check last keeps the index from
    /// staying negative.
    /// </summary>
    void CheckPriceIndex()
    {
        rightBtn.GetComponent<Image>().sprite = rightBtnHS;
        leftBtn.GetComponent<Image>().sprite = leftBtnHS;
        rightBtn.interactable = true;
        leftBtn.interactable = true;

        if (priceIndex >= _params.price_items.Length - pricelArray.Length)
        {
            priceIndex = _params.price_items.Length - pricelArray.Length;
            rightBtn.GetComponent<Image>().sprite = rightBtnLS;
            rightBtn.interactable = false;
        }

        if (priceIndex <= 0)
        {
            priceIndex = 0;
            leftBtn.GetComponent<Image>().sprite = leftBtnLS;
            leftBtn.interactable = false;
        }
    }

    void OnClickLeftBtn()
    {
        SubPriceIndex();
        RefreshPriceUI();
    }

    void OnClickRightBtn()
    {
        AddPriceIndex();
        RefreshPriceUI();
    }

    /// <summary>
    /// The slot whose time equals nowHour gets a fixed label in place of the hour, white
    /// backgrounds and red text; every other slot gets the two default backgrounds and the default
    /// text colour.
    /// </summary>
    void SetPriceItemUI(PriceItem priceItem, PriceDataItem priceData)
    {
        priceItem.pricelText.text = priceData.price + "";
        priceItem.timeText.text = priceData.time.ToString() + "时";

        if (nowHour == priceData.time)
        {
            priceItem.timeText.text = "当前";

            priceItem.bg1.color = Color.white;
            priceItem.bg2.color = Color.white;
            priceItem.pricelText.color = textRedColor;
            priceItem.timeText.color = textRedColor;
        }
        else
        {
            priceItem.timeText.text = priceData.time.ToString() + "时";

            priceItem.bg1.color = priceItemBg1Color;
            priceItem.bg2.color = priceItemBg2Color;
            priceItem.pricelText.color = textColor;
            priceItem.timeText.color = textColor;
        }
    }

    /// <summary>
    /// Parses the response into a new FruitMarketUIParams with JsonUtility and runs Init again,
    /// which stores the parsed object in the static field.
    /// </summary>
    void RefreshUIData(JSONObject jo)
    {
        FruitMarketUIParams _params = GetParamsInstance();
        _params = JsonUtility.FromJson<FruitMarketUIParams>(jo.ToString());

        Init(_params);
    }

    /// <summary>
    /// With no fruit, a toast appears and nothing is sent. On code 0, the gain is the server's
    /// total_gold minus used_gold, less the local balance: local 100 and server 130 give 30 to
    /// animate. The market reopens and all UI refreshes only after the animation ends. Any other
    /// code is only logged.
    /// </summary>
    void OnClickSellAllBtn()
    {
        if (_params.fruit_count == 0)
        {
            GameCtrl.GetInstance().OpenToastUI("暂无苹果出售");
            return;
        }

        JSONObject data = new JSONObject();
        data.AddField("fruit_price", _params.fruit_price);

        MySentManager.GetInstance().PostRequest("game/market/sell", data, (JSONObject jo)=> {
            Debug.Log(jo);

            if (jo["code"].ToInt() == 0)
            {
                GameCtrl.GetInstance().OpenToastUI("木筐剩余：" + jo["data"]["game"]["beg_count"].ToString(), "已按当前市价自动售卖");

                decimal nowGold = GameMain.GetInstance().GetGameData().root.total_gold - GameMain.GetInstance().GetGameData().root.used_gold;
                decimal targetNum = jo["data"]["game"]["total_gold"].ToDecimal() - jo["data"]["game"]["used_gold"].ToDecimal();
                decimal addNum = targetNum - nowGold;
                Debug.Log("-----------------OnClickSellAllBtn targetNum " + targetNum);
                GameMain.GetInstance().NumTextJumpAnimation(coinNumText, nowGold, addNum, ()=>{
                    GameCtrl.GetInstance().OpenFruitMarketUI();
                    GameMain.GetInstance().RefreshAllUI(jo["data"]["game"]);
                });
                // The fruit label is zeroed at once, while the coin animation is still running.
                appleNumText.text = "0";
            }
        }, (string error)=> {
            GameCtrl.GetInstance().OpenToastUI(error, "交易失败");
            GameCtrl.GetInstance().OpenFruitMarketUI();
        });
    }

    /// <summary>
    /// The same empty JSONObject goes to the ad call and then to the future-price request. An ad
    /// error does nothing; a request error shows a toast and reopens the market.
    /// </summary>
    void OnClickShowPriceBtn()
    {
        JSONObject data = new JSONObject();
        MySentManager.GetInstance().ADVideo(data, () => {
            MySentManager.GetInstance().PostRequest("game/market/futureprice", data, (JSONObject jo) => {
                Debug.Log(jo);

                if (jo["code"].ToInt() == 0)
                {
                    GameCtrl.GetInstance().OpenToastUI("价格已显示", "操作成功");
                    RefreshUIData(jo["data"]);
                }
            }, (string error) => {
                GameCtrl.GetInstance().OpenToastUI(error, "操作失败");
                GameCtrl.GetInstance().OpenFruitMarketUI();
            });
        }, (string error)=> {
        });
    }

    void OnClickCloseBtn()
    {
        GameCtrl.GetInstance().CloseFruitMarketUI();
    }

    /// <summary>
    /// Slot i shows entry priceIndex + i; a slot whose entry falls outside price_items keeps what
    /// it showed before.
    /// </summary>
    public void RefreshPriceUI()
    {
        for (int i = 0; i <  pricelArray.Length; i++)
        {
            int refreshIndex = i + priceIndex;
            if (refreshIndex >= 0 && refreshIndex < _params.price_items.Length)
            {
                SetPriceItemUI(pricelArray[i], _params.price_items[refreshIndex]);
            }
        }
    }
}
