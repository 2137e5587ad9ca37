/*
 * Fills one row of the wheel history: the unix time formatted as year.month.day, the reward name
 * and the count. It then forces an immediate layout rebuild of each text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurntableRecordItem : MonoBehaviour
{
	public Text textTime;
	public Text textReward;
	public Text textNum;

	public void Init(long time, string reward, int num)
	{
		textTime.text	= Constant.unix2Str(time, "yyyy.M.d");
		textReward.text	= reward;
		textNum.text	= "" + num;

		///强制立即刷新ui，解决排版bug
		LayoutRebuilder.ForceRebuildLayoutImmediate(textTime.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(textReward.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(textNum.GetComponent<RectTransform>());
	}
}
