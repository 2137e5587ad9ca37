/*
 * Shows a reward-received popup. Init reads the reward type, amount and ad multiplier from a JSON
 * object and sets the title, icon and count text. While enabled, a background light spins; after
 * 2.5 seconds the popup scales to zero and asks GameCtrl to close it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ReceiveCompleteUI : MonoBehaviour
{
	public Image imgBgLight;
	public Image imgTitle;
	public GameObject objReceiveInfo;
	public Image imgReceiveIcon;
	public Text textReceiveNum;
	public Sprite[] spRates;
	public Sprite spIconSunlight;
	public Sprite spIconDrip;
	public Sprite spIconFruit;
	public Sprite spIconCoin;
	public Sprite spIconBarrel;

	public void Init(JSONObject jo)
	{
		///奖励类型
		string rewardName = GetRewardName(jo["reward"]);

		///奖励倍率
        int adRate = jo["rate"].ToInt();
        // A rate of 0 is treated as 1, so it maps to the first title sprite.
        if (adRate == 0)
        {
            adRate = 1;
        }
		imgTitle.sprite = GetSpriteRate(adRate);
		imgTitle.SetNativeSize();

		///奖励图标
		imgReceiveIcon.sprite = GetSpriteRewardIcon(rewardName);
		imgReceiveIcon.SetNativeSize();

		///奖励数量
		textReceiveNum.text = "x " + jo["reward"][rewardName].ToInt();

		// Rebuilds now so the size fitter works from the new icon and text widths in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(objReceiveInfo.GetComponent<RectTransform>());
		objReceiveInfo.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
	}

	private void OnEnable()
	{
		imgBgLight.transform.rotation = Quaternion.identity;

		LeanTween.rotateZ(imgBgLight.gameObject, 180f, 10f).setLoopClamp();

		Invoke("DoClose", 2.5f);
	}

	private void OnDisable()
	{
		CancelInvoke();
		LeanTween.cancel(imgBgLight.gameObject);
	}

	private void DoClose()
	{
		LeanTween.scale(gameObject, Vector3.zero, 0.3f).setOnComplete(() =>
		{
			GameCtrl.GetInstance().CloseReceiveCompleteUI();
		});
	}

	private Sprite GetSpriteRewardIcon(string rewardName)
	{
		switch (rewardName)
		{
			case "sun":		return spIconSunlight;
			case "fruit":	return spIconFruit;
			case "water":	return spIconDrip;
			case "gold":	return spIconCoin;
			case "bag":		return spIconBarrel;
			default:
				throw new Exception("Unsupported receive type.");
		}
	}

	/// <summary>
	/// Rate n selects spRates[n-1]: rate 2 gives index 1, and any rate outside 1..Length throws.
	/// </summary>
	private Sprite GetSpriteRate(int adRate)
	{
        if (adRate < 1 || adRate > spRates.Length)
        {
			throw new Exception("Unsupported ad rate.");
        }
        return spRates[adRate - 1];
	}

	private string GetRewardName(JSONObject rewardJson)
	{
		if (rewardJson == null || rewardJson.IsNull)
		{
			throw new Exception("reward info error.");
		}

		if (rewardJson.keys.Count <= 0)
		{
			throw new Exception("reward info error.");
		}

		/// 去掉 pay_sign 后再把key转换成List
		List<string> keyList = rewardJson.keys.Where(s => !s.Equals("pay_sign")).ToList();

		if (keyList.Count <= 0)
		{
			throw new Exception("reward info error.");
		}

        return keyList[0];
	}
}
