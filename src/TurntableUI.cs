/*
 * Lucky wheel screen. On enable it gathers the light, plate and exchange child components, listens
 * for loaded wheel data, and either renders the cached data or asks for a refresh. A lottery click
 * checks remaining spins, may play a rewarded ad, posts the lottery request, spins the plate to
 * the returned prize, then opens the result screen. _isRunning blocks every button from that click
 * until one second after the spin ends. The light bar switches between idle, running and reward
 * patterns, each started after cancelling the tweens on objLightBar.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TurntableUI : MonoBehaviour
{
	public Button btnBack;
	public Text textCoinNum;
	public Text textDripNum;
	public Text textSunlightNum;
	public Button btnRule;
	public Button btnRecord;
	public Text textResetTime;
	public Text textLuckyValue;
	public Button btnReset;
	public Button btnLottery;
	public Image imgAdIcon;
	public Text textLotteryTimes;
	public Button btnAddress;
	public GameObject objLightBar;
	public GameObject objTurntablePlate;
	public GameObject objExchangePad;
	public Text textActiveTime;
	public Sprite spTextLessCoin;
	public Sprite spTextLessDrip;
	public Sprite spTextLessSunlight;
	public Sprite spTextLotsOfCoin;
	public Sprite spTextLotsOfDrip;
	public Sprite spTextLotsOfSunlight;
	public Sprite spTextTelephoneCharge5;
	public Sprite spTextTelephoneCharge100;
	public Sprite spIconPlateCoin;
	public Sprite spIconPlateDrip;
	public Sprite spIconPlateSunlight;
	public Sprite spIconPlateTelephoneCharge5;
	public Sprite spIconPlateTelephoneCharge100;
	public Sprite spIconExchangeTelephoneCharge5;
	public Sprite spIconExchangeTelephoneCharge100;

	private static readonly string strResetTimeFmt = "每日 <color=#ffffff>{time}</color> 重置";
	private static readonly string strActiveTimeFmt = "活动时间：{time}";

	/// <summary>
	/// Collected from the children, in hierarchy order, on each enable. Plate items are indexed in
	/// step with spin_items, and the exchange list is used only at position 0.
	/// </summary>
	private TurntableLight[] _arrayLight;
	private PlateItem[] _arrayPlateItem;
	private ExchangeItem[] _arrayExchange;

	private JSONObject _turntableData;

	/// <summary>
	/// True from a lottery click until the result screen opens, or until the ad or request fails;
	/// each click handler returns early while it is set.
	/// </summary>
	private bool _isRunning;

	private void OnEnable()
	{
		_arrayLight = objLightBar.GetComponentsInChildren<TurntableLight>();
		_arrayPlateItem = objTurntablePlate.GetComponentsInChildren<PlateItem>();
		_arrayExchange = objExchangePad.GetComponentsInChildren<ExchangeItem>();

		// Subscribed before the cache check, so data arriving in answer to the refresh below gets
		// rendered.
		EventBus.GetInstance().AddListener(EventDef.LOAD_TURNTABLE_DATA_SUCCESS, OnLoadTurntableDataSuccess);

		JSONObject jo = TurntableDataManager.GetInstance().GetTurntableData();
		if (jo == null)
		{
			EventBus.GetInstance().Emit(EventDef.REFRESH_TURNTABLE_DATA, null);
		}
		else
		{
			OnLoadTurntableDataSuccess(jo);
		}

		btnBack.onClick.AddListener(OnClickBackBtn);
		btnRule.onClick.AddListener(OnClickRuleBtn);
		btnRecord.onClick.AddListener(OnClickRecordBtn);
		btnReset.onClick.AddListener(OnClickResetBtn);
		btnLottery.onClick.AddListener(OnClickLotteryBtn);
		btnAddress.onClick.AddListener(OnClickAddressBtn);

		StopLightAnimation();
	}

	private void OnDisable()
	{
		EventBus.GetInstance().RemoveListener(EventDef.LOAD_TURNTABLE_DATA_SUCCESS, OnLoadTurntableDataSuccess);
		btnBack.onClick.RemoveAllListeners();
		btnRule.onClick.RemoveAllListeners();
		btnRecord.onClick.RemoveAllListeners();
		btnReset.onClick.RemoveAllListeners();
		btnLottery.onClick.RemoveAllListeners();
		btnAddress.onClick.RemoveAllListeners();
		foreach (var item in _arrayExchange)
		{
			item.btnExchange.onClick.RemoveAllListeners();
		}

		// Closing the wheel asks the rest of the UI to refresh, and the cancel stops whichever
		// light loop is repeating on objLightBar.
		EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI, null);
		LeanTween.cancel(objLightBar);
	}

	private void OnLoadTurntableDataSuccess(object param)
	{
		// Stores whatever arrives, null included, so the click handlers see the same data the
		// screen shows.
		JSONObject jo = (JSONObject)param;
		_turntableData = jo;
		if (jo != null && !jo.IsNull)
		{
			JSONObject userPacketData = jo["packet"];
			textCoinNum.text	= Constant.ConvertToKMG(userPacketData["gold"].i, 2);
			textDripNum.text	= Constant.ConvertToKMG(userPacketData["water"].i, 2);
			textSunlightNum.text = Constant.ConvertToKMG(userPacketData["sun"].i, 2);
			textResetTime.text	= strResetTimeFmt.Replace("{time}", GetResetTime());
			imgAdIcon.gameObject.SetActive(jo["is_ad"].b);
			textLotteryTimes.text = jo["used_times"].i + "/" + jo["total_times"].i;
			textActiveTime.text = strActiveTimeFmt.Replace("{time}", GetActiveTime());
			textLuckyValue.text = jo["luck"].i + "";

			JSONObject arraySpin = jo["spin_items"];
			// Expects at least as many PlateItem children as spin_items entries; plate items
			// beyond the count are left as they were.
			for (int i = 0; i < arraySpin.Count; i++)
			{
				JSONObject plateItemData = arraySpin[i];
				var plateItem = _arrayPlateItem[i];
				plateItem.gameObject.SetActive(true);
				plateItem.imgName.sprite = GetPlateItemName(plateItemData);
				plateItem.imgName.SetNativeSize();
				plateItem.imgIcon.sprite = GetPlateItemIcon(plateItemData);
				plateItem.imgIcon.SetNativeSize();
				plateItem.textNum.text = GetPlateItemNum(plateItemData);
			}

			// Only the first physical_goods entry is shown, on the first exchange slot.
			JSONObject exchangeItemData = jo["physical_goods"][0];
			var exchangeItem = _arrayExchange[0];
			exchangeItem.gameObject.SetActive(true);
			exchangeItem.textName.text = exchangeItemData["name"].str;
			var myFragment = (int)exchangeItemData["my_fragment"].i;
			var totalFragment = (int)exchangeItemData["total_fragment"].i;
			// Guards against a zero total: 3 of 10 fragments gives 0.3, and a total of 0 gives an
			// empty bar.
			exchangeItem.progressBar.value = totalFragment == 0 ? 0 : (float)myFragment / totalFragment;
			exchangeItem.progressValue.text = myFragment + "/" + totalFragment;
			exchangeItem.imgIcon.sprite = GetExchangeItemIcon(exchangeItemData);
			// Cleared first because this method runs again on each data load, which would
			// otherwise add another handler.
			exchangeItem.btnExchange.onClick.RemoveAllListeners();
			exchangeItem.btnExchange.onClick.AddListener(delegate
			{
				OnClickExchangeBtn((int)exchangeItemData["id"].i);
			});
		}
		else
		{
			imgAdIcon.gameObject.SetActive(false);
			textLotteryTimes.text = "0/0";

			textActiveTime.text = "活动时间：--";

			_arrayExchange[0].gameObject.SetActive(false);

			foreach (var item in _arrayPlateItem)
			{
				item.gameObject.SetActive(false);
			}
		}
	}

	#region Action

	private void OnClickBackBtn()
	{
		if (_isRunning)
		{
			return;
		}
		GameCtrl.GetInstance().CloseLuckyTurntableUI();
	}

	private void OnClickRuleBtn()
	{
		if (_isRunning)
		{
			return;
		}
		GameCtrl.GetInstance().OpenTurntableHelpUI();
	}

	private void OnClickRecordBtn()
	{
		if (_isRunning)
		{
			return;
		}

		GameCtrl.GetInstance().OpenTurntableRecordUI();
	}

	private void OnClickResetBtn()
	{
		if (_isRunning)
		{
			return;
		}
		// The reset dialog opens either way; is_reset_cycle only decides whether it allows the
		// reset.
		bool canReset = _turntableData != null && !_turntableData.IsNull && _turntableData["is_reset_cycle"].b;
		GameCtrl.GetInstance().OpenTurntableResetUI(canReset);
	}

	private void OnClickLotteryBtn()
	{
		if (_isRunning)
		{
			return;
		}

		if (_turntableData == null || _turntableData.IsNull)
		{
			return;
		}

		// Remaining spins = total_times - used_times; for example, 5 total and 5 used gives 0, so
		// a toast appears instead of a spin.
		long lotteryTimes = _turntableData["total_times"].i - _turntableData["used_times"].i;
		if (lotteryTimes <= 0)
		{
			GameCtrl.GetInstance().OpenToastUI("抽奖次数不足", "");
			return;
		}

		// Set before the ad or request so further clicks are ignored while they are pending; each
		// failure callback clears it again.
		_isRunning = true;
		if (_turntableData["is_ad"].b)
		{
			JSONObject extraData = new JSONObject();
			extraData.AddField("pos", _turntableData["pos"].str);
			extraData.AddField("ui_type", "turntableLottery");
			MySentManager.GetInstance().ADVideo(extraData, () =>
			{
				DoLottery();
			}, err =>
			{
				_isRunning = false;
			});
		}
		else
		{
			DoLottery();
		}
	}

	private void OnClickAddressBtn()
	{
		if (_isRunning)
		{
			return;
		}

		if (_turntableData == null || _turntableData.IsNull || _turntableData["physical_goods"] == null)
		{
			return;
		}

		bool haveEnoughFrag = false;
		JSONObject arrayExchange = _turntableData["physical_goods"];
		for (int i = 0; i < arrayExchange.Count; i++)
		{
			JSONObject exchangeItemData = arrayExchange[i];
			if (exchangeItemData["my_fragment"].i >= exchangeItemData["total_fragment"].i)
			{
				haveEnoughFrag = true;
				break;
			}
		}

		if (!haveEnoughFrag)
		{
			GameCtrl.GetInstance().OpenToastUI("碎片未集满，暂时不需要填写收货地址", "");
		}
	}

	private void OnClickExchangeBtn(int id)
	{
		if (_isRunning)
		{
			return;
		}

		if (_turntableData == null || _turntableData.IsNull || _turntableData["physical_goods"] == null)
		{
			return;
		}

		// Looks the goods up by id in the current _turntableData, not in the JSON captured when
		// the button was wired.
		JSONObject goodsData = null;
		JSONObject arrayGoods = _turntableData["physical_goods"];
		for (int i = 0; i < arrayGoods.Count; i++)
		{
			JSONObject itemData = arrayGoods[i];
			if (itemData["id"].i == id)
			{
				goodsData = itemData;
				break;
			}
		}

		if (goodsData == null || goodsData.IsNull)
		{
			return;
		}

		if (goodsData["my_fragment"].i < goodsData["total_fragment"].i)
		{
			GameCtrl.GetInstance().OpenToastUI("碎片未集满，尚不能兑换！", "");
		}
	}

	#endregion

	private string GetResetTime()
	{
		var timeCycles = new System.Collections.Generic.List<string>();
		// Joins the time_cycles strings with 、; for example, "08:00" and "20:00" become
		// "08:00、20:00".
		for (int i = 0; i < _turntableData["time_cycles"].Count; i++)
		{
			timeCycles.Add(_turntableData["time_cycles"][i].str);
		}
		return string.Join("、", timeCycles);
	}

	private string GetActiveTime()
	{
		var dayCycles = new System.Collections.Generic.List<string>();
		// Formats each day_cycles unix time as year.month.day and joins them with " - ", so two
		// entries read as a start-end range.
		for (int i = 0; i < _turntableData["day_cycles"].Count; i++)
		{
			dayCycles.Add(Constant.unix2Str(_turntableData["day_cycles"][i].i, "yyyy.M.d"));
		}
		return string.Join(" - ", dayCycles);
	}

	/// <summary>
	/// Maps the name field to a text sprite: the _b and _s suffixes pick the lots-of and less
	/// sprites. An unknown name throws, which stops the plate loop in OnLoadTurntableDataSuccess.
	/// </summary>
	private Sprite GetPlateItemName(JSONObject plateItemD)
	{
		string itemName = plateItemD["name"].str;
		switch (itemName)
		{
			case "gold_b.png":					return spTextLotsOfCoin;
			case "water_b.png":					return spTextLotsOfDrip;
			case "sun_b.png":					return spTextLotsOfSunlight;
			case "gold_s.png":					return spTextLessCoin;
			case "water_s.png":					return spTextLessDrip;
			case "sun_s.png":					return spTextLessSunlight;
			case "telephone_charge5.png":		return spTextTelephoneCharge5;
			case "telephone_charge100.png":		return spTextTelephoneCharge100;
			default: throw new Exception("Unsupported reward name.");
		}
	}

	private Sprite GetPlateItemIcon(JSONObject plateItemD)
	{
		string itemIcon = plateItemD["image"].str;
		switch (itemIcon)
		{
			case "gold.png":					return spIconPlateCoin;
			case "water.png":					return spIconPlateDrip;
			case "sun.png":						return spIconPlateSunlight;
			case "telephone_charge100.png":		return spIconPlateTelephoneCharge100;
			case "telephone_charge5.png":		return spIconPlateTelephoneCharge5;
			default: throw new Exception("Unsupported reward icon.");
		}
	}

	private string GetPlateItemNum(JSONObject plateItemD)
	{
		return "" + plateItemD["count"].i;
	}

	private Sprite GetExchangeItemIcon(JSONObject exchangeItemD)
	{
		string itemIcon = exchangeItemD["image"].str;
		switch (itemIcon)
		{
			case "telephone_charge100.png":		return spIconExchangeTelephoneCharge100;
			case "telephone_charge5.png":		return spIconExchangeTelephoneCharge5;
			default: throw new Exception("Unsupported reward type.");
		}
	}

	private void DoLottery()
	{
		RequestUtils.Request("game/wheel/lottery", null, res =>
		{
			StartRun(res);
		}, (errCode, err) =>
		{
			_isRunning = false;
		});
	}

	public void StartRun(JSONObject res)
	{
		long spinId = res["spin_id"].i;
		JSONObject arraySpin = _turntableData["spin_items"];
		// Uses slot 1 if the returned spin_id matches no plate entry.
		int index = 1;
		for (int i = 0; i < arraySpin.Count; i++)
		{
			if (arraySpin[i]["id"].i == spinId)
			{
				index = i;
				break;
			}
		}

		JSONObject plateItem = arraySpin[index];
		// Turns the current angle into the rotation that brings the plate back to 0: z = 100 gives
		// 260, and z = 0 gives 0.
		float curAngle = objTurntablePlate.transform.localRotation.eulerAngles.z % 360;
		curAngle = curAngle > 0 ? 360 - curAngle : 0 - curAngle;

		RunningLightAnimation();

		// Returns the plate to 0, adds three full backward turns, then steps 45° per slot with a
		// 22.5° offset. For example, slot 2 from rest turns 0 - 1080 - 22.5 + 135 = -967.5°.
		LeanTweenExt.LeanRotateAroundLocal(objTurntablePlate, Vector3.forward, curAngle - 1080f - 22.5f + 45f * (index + 1), 3f).setEaseInOutExpo().setOnComplete(() =>
		{
			RewardLightAnimation();
			// The one-second reward-light pause comes before the result screen opens. It is tied
			// to the plate, so cancelling on objLightBar does not stop it.
			LeanTween.delayedCall(objTurntablePlate, 1f, () =>
			{
				GameCtrl.GetInstance().OpenTurntableCompleteUI(res, plateItem);
				_isRunning = false;
			});
		});
	}

	/// <summary>
	/// A fast chase: one light every 0.01s, with a second light at 1.5× the position. Each full lap
	/// flips the colour parity.
	/// </summary>
	private void RunningLightAnimation()
	{
		LeanTween.cancel(objLightBar);
		int lightIndex = 0, lap = 0;
		// lightIndex and lap are captured by the repeating callback, so they carry across ticks.
		// With 20 lights, index 10 also lights 15, and index 14 also lights 21 % 20 = 1.
		LeanTween.delayedCall(objLightBar, 0.01f, () =>
		{
			if (lightIndex == _arrayLight.Length)
			{
				lightIndex = 0;
				lap++;
			}
			_arrayLight[lightIndex].ShowColor(lap % 2);
			_arrayLight[(int)(lightIndex * 1.5f) % _arrayLight.Length].ShowColor(lap % 2);
			lightIndex++;
		}).setRepeat(-1);
	}

	private void StopLightAnimation()
	{
		LeanTween.cancel(objLightBar);
		int times = 0;
		LeanTween.delayedCall(objLightBar, 0.3f, () =>
		{
			for (int i = 0; i < _arrayLight.Length; i++)
			{
				// Alternates neighbouring lights between two colours and shifts the pattern by one
				// light every 0.3s.
				_arrayLight[i].ShowColor((i + times) % 2);
			}
			times++;
		}).setRepeat(-1);
	}

	private void RewardLightAnimation()
	{
		LeanTween.cancel(objLightBar);
		int times = 0;
		LeanTween.delayedCall(objLightBar, 0.3f, () =>
		{
			for (int i = 0; i < _arrayLight.Length; i++)
			{
				// Same stepping with three colours, so each light cycles through 0, 1 and 2 while
				// the pattern advances one light per tick.
				_arrayLight[i].ShowColor((i + times) % 3);
			}
			times++;
		}).setRepeat(-1);
	}
}
