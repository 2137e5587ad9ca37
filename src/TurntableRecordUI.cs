/*
 * Lottery history window. On enable it wires the close button and requests the history. On success
 * it resizes its pool of row objects to the item count and fills each row; a failed request leaves
 * the list as it was. Null data or an empty items array hides the scroll view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TurntableRecordUI : MonoBehaviour
{
	public GameObject objRecordList;
	public GameObject objRecordListSV;
	public Button btnClose;
	public GameObject prefabRecordItem;

	private void OnEnable()
	{
		// Added on every enable and cleared in OnDisable, so repeated openings do not stack
		// handlers.
		btnClose.onClick.AddListener(delegate
		{
			GameCtrl.GetInstance().CloseTurntableRecordUI();
		});

		RequestUtils.Request("game/wheel/history", null, res =>
		{
			RenderTurntableRecordItems(res);
		}, (errCode, err) => { });
	}

	private void OnDisable()
	{
		btnClose.onClick.RemoveAllListeners();
	}

	/// <summary>
	/// 更新每一条抽奖记录
	/// </summary>
	/// <param name="jo"></param>
	public void RenderTurntableRecordItems(JSONObject jo)
	{
		if (jo == null || jo.IsNull)
		{
			objRecordListSV.gameObject.SetActive(false);
			return;
		}
		JSONObject arrayData = jo["items"];
		if (arrayData == null || arrayData.IsNull || arrayData.Count <= 0)
		{
			objRecordListSV.gameObject.SetActive(false);
			return;
		}

		CreateRecordItems(arrayData);
		InitRecordItems(arrayData);

		LeanTween.delayedCall(0.1f, () =>
		{
			///强制立即刷新ui，解决排版bug
			LayoutRebuilder.ForceRebuildLayoutImmediate(objRecordList.GetComponent<RectTransform>());
			//在刷新一遍高度
			objRecordList.GetComponent<ContentSizeFitter>().SetLayoutVertical();
		});
	}

	private void CreateRecordItems(JSONObject listData)
	{
		objRecordListSV.gameObject.SetActive(true);
		// Reuses existing rows. For example, 3 items with 5 rows destroys the first 2, and 7 items
		// with 5 rows adds 2.
		int diff = listData.Count - objRecordList.transform.childCount;
		if (diff > 0)
		{
			///缺少
			for (int i = 0; i < diff; i++)
			{
				Instantiate(prefabRecordItem, objRecordList.transform);
			}
		}
		else
		{
			///多余
			for (int i = 0; i < -diff; i++)
			{
				// DestroyImmediate removes the child at once, so GetChild(0) is a different row on
				// each pass, and InitRecordItems can index rows 0..Count-1 right afterwards.
				DestroyImmediate(objRecordList.transform.GetChild(0).gameObject);
			}
		}
	}

	private void InitRecordItems(JSONObject listData)
	{
		for (int i = 0; i < listData.Count; i++)
		{
			JSONObject itemData = listData[i];
			long time = itemData["create_time"].i;
			string reward = itemData["name"].str;
			int num = (int)itemData["count"].i;
			objRecordList.transform.GetChild(i).gameObject.GetComponent<TurntableRecordItem>().Init(time, reward, num);
		}
	}
}
