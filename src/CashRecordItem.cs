/*
 * Fills one row of the cash-out history from a JSON record: time, amount with a yuan suffix, and
 * status text. All three labels are tinted with a colour chosen from the numeric status, then
 * resized to fit their new text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashRecordItem : MonoBehaviour
{
    public Text textRecordTime;
    public Text textRecordNum;
    public Text textRecordStatus;
    public Color colorNormalText;
    public Color colorRedText;

    public void Init(JSONObject itemData)
    {
        this.textRecordTime.text = Constant.unix2Str(itemData["time"].i, "MM/dd HH:mm:ss"); ;
        this.textRecordNum.text = Constant.ToFixedFloor(itemData["amount"].f, 2) + "元";
        this.textRecordStatus.text = itemData["desc"].str;
        // The status is read as a long and narrowed to int before the colour lookup, and all three
        // labels share that one colour.
        UnityEngine.Color color = this.GetTextColor((int)itemData["status"].i);
        this.textRecordTime.color = color;
        this.textRecordNum.color = color;
        this.textRecordStatus.color = color;

        // Forcing horizontal layout right after the text changes makes each label's width match
        // its new content without waiting for the next layout pass.
        this.textRecordTime.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        this.textRecordNum.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        this.textRecordStatus.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

    }

    /// <summary>
    /// 状态不同的提现记录，颜色不同
    /// </summary>
    /// <param name="status"> Option: closed 未审核/ checking 审核中/ success 成功/ fail 失败/ forzen 冻结/ cancel 拒绝提现
    /// 1未审核/2审核中/3成功/4失败/5冻结/6drop/7拒绝提现</param>
    /// <returns></returns>
    private UnityEngine.Color GetTextColor(int status)
    {
        // Only statuses 1 to 3 return the normal colour; 4 through 8 and any unlisted value, such
        // as 0, fall to the red colour.
        switch (status)
        {
            case 1:
                // 打工币暂不可提，请继续完成任务（#77371E）
                return this.colorNormalText;
            case 2:
                // （#77371E）
                return this.colorNormalText;
            case 3:
                // （#77371E）
                return this.colorNormalText;
            case 4:
                return this.colorRedText;
            case 5:
                return this.colorRedText;
            case 6:
                return this.colorRedText;
            case 7:
                return this.colorRedText;
            case 8:
                return this.colorRedText;
            default:
                return this.colorRedText;
        }
    }
}
