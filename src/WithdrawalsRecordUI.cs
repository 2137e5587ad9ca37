/*
 * Lists the player's withdrawal records, fetching pages from "pay/history" one after another
 * starting at page 1 on each enable. Each page's records become instances of a row prefab. Every
 * non-empty reply requests the next page, so the chain ends at the first empty page or on an
 * error. Disabling destroys the rows and increments _closeTimes. Each request captures that count,
 * so a reply that arrives after a disable is dropped and its chain stops. An empty first page
 * hides the scroll view.
 */
using UnityEngine;
using UnityEngine.UI;

public class WithdrawalsRecordUI : MonoBehaviour
{
    [SerializeField] public Button btnClose;
    [SerializeField] public GameObject objRecordListSV;
    [SerializeField] public GameObject objRecordList;
    [SerializeField] public GameObject prefabRecordItem;

    // Counts the closes, so a page chain started before a close stops when its reply arrives.
    private int _closeTimes;

    private void OnEnable()
    {
        // 先设置显示，生成条目后如果为空再隐藏
        objRecordListSV.gameObject.SetActive(true);
        btnClose.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().CloseWithdrawalsRecordUI();
        });

        LoadCashRecord(1);
    }

    private void OnDisable()
    {
        btnClose.onClick.RemoveAllListeners();

        ClearList();
        _closeTimes++;
    }

    /** 加载提现记录 */
    private void LoadCashRecord(int page)
    {
        Debug.Log($"LoadCashRecord, page: {page}");
        JSONObject @params = new JSONObject();
        @params.AddField("page", page);
        // Example: a request made while _closeTimes is 0 holds 0; a disable raises the field to 1,
        // so that reply returns early.
        int closeTimes = _closeTimes;

        RequestUtils.Request("pay/history", @params, (res) =>
        {
            // The callback outlives the panel; a reply after a close adds nothing and ends the chain.
            if (closeTimes != _closeTimes)
            {
                return;
            }
            RenderCashRecordItems(res, page);
            // 最后一页没有数据了，停止加载
            if (res.Count > 0)
            {
                // The next request starts from the reply callback, not as nested calls; pages 1,
                // 2, 3 are fetched until one returns no records.
                LoadCashRecord(page + 1);
            }
        }, (errCode, err) =>
        {
            // An error ends the chain and leaves the rows already shown in place.
            Debug.Log("加载提现记录失败：" + err);
            GameCtrl.GetInstance().OpenToastUI("加载提现记录失败：" + err);
        });
    }

    /** 渲染提现记录 */
    private void RenderCashRecordItems(JSONObject data, int page)
    {
        Debug.Log($"RenderCashRecordItems, page: {page}");

        if (data.Count > 0)
        {
            for (int i = 0; i < data.Count; i++)
            {
                GameObject go = GameObject.Instantiate(prefabRecordItem, objRecordList.transform);
                // The prefab must carry a CashRecordItem component, or GetComponent returns null
                // and Init throws.
                go.GetComponent<CashRecordItem>().Init(data[i]);
            }
        }

        // 第一页没数据直接隐藏列表
        if (page == 1 && data.Count <= 0)
        {
            // Only an empty first page hides the list; an empty later page just ends loading.
            objRecordListSV.gameObject.SetActive(false);
        }

        // 强制重新布局，否则内容不显示
        objRecordList.GetComponent<ContentSizeFitter>().SetLayoutVertical();
    }

    /** 清空所有条目 */
    private void ClearList()
    {
        for (int i = 0; i < objRecordList.transform.childCount; i++)
        {
            // Destroy removes objects at the end of the frame, so childCount and the child indices
            // stay fixed while this loop runs.
            GameObject.Destroy(objRecordList.transform.GetChild(i).gameObject);
        }
    }
}
