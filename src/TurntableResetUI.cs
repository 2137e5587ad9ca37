/*
 * Confirms a reset of the wheel cycle. Init chooses the tip text and enables or disables the OK
 * button. When enabled, OK posts a reset request whose success shows a toast, asks for fresh wheel
 * data on the event bus and closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurntableResetUI : MonoBehaviour
{
	public Text textTips;
	public Button btnClose;
	public Button btnCancel;
	public Button btnOk;
	public Sprite spOkBtnEnabled;
	public Sprite spOkBtnDisable;

	private static readonly string strCanResetTips = "提示：\n您所积累的奖品碎片将会被重置清零，新的7日活动周期将从今日重新开始计时。";
	private static readonly string strCantResetTips = "提示：\n今日已进行抽奖，无法重置，请明日再试！";

	private bool _canReset;

	public void Init(bool canReset)
	{
		_canReset = canReset;
		if (canReset)
		{
			textTips.text = strCanResetTips;
			btnOk.GetComponent<Image>().sprite = spOkBtnEnabled;
			btnOk.interactable = true;
		}
		else
		{
			textTips.text = strCantResetTips;
			btnOk.GetComponent<Image>().sprite = spOkBtnDisable;
			btnOk.interactable = false;
		}
	}

	private void OnEnable()
	{
		btnClose.onClick.AddListener(DoClose);
		btnCancel.onClick.AddListener(DoClose);
		// _canReset is read at enable time, so Init has to run before the object is activated for
		// OK to get its handler.
		if (_canReset)
		{
			btnOk.onClick.AddListener(ResetTurntable);
		}
	}

	private void OnDisable()
	{
		btnClose.onClick.RemoveAllListeners();
		btnCancel.onClick.RemoveAllListeners();
		btnOk.onClick.RemoveAllListeners();
	}

	private void DoClose()
	{
		GameCtrl.GetInstance().CloseTurntableResetUI();
	}

	private void ResetTurntable()
	{
		RequestUtils.Request("wheel/reset", null, res =>
		{
			GameCtrl.GetInstance().OpenToastUI("已为您重置抽奖周期，请记得按时来抽奖哦", "");
			EventBus.GetInstance().Emit(EventDef.REFRESH_TURNTABLE_DATA, null);
			GameCtrl.GetInstance().CloseTurntableResetUI();
		}, (errCode, err) => { });
	}
}
