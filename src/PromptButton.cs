/*
 * Drives a hint button that shows a count badge while hints remain. At zero it shows a player
 * image and a tip bubble that hides itself after three seconds. It also runs a repeating wiggle of
 * the button image through LeanTween tweens on that image's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromptButton : MonoBehaviour
{
    public Image btnImage;
    public GameObject tipsObj;
    public Button tipsCloseBtn;
    public Text tipsText;
    public GameObject playerImg;
    public Text numText;

    float shakingV = 0.2f;
    float shakingAngle = 15;

    /// <summary>
    /// Latches so the tip bubble opens by itself once per stretch of zero counts; a positive count
    /// clears it, so the next zero shows the bubble again.
    /// </summary>
    public bool isOpenTips = false;

    public void SetRewardHelpNum(int num)
    {
        tipsText.text = "看完1次广告:提示+"+ num;
    }

    public void SetNumText(int num) {
        if (num > 0)
        {
            numText.text = "x" + num;
            numText.gameObject.SetActive(true);
            playerImg.SetActive(false);
            tipsObj.SetActive(false);
            isOpenTips = false;
        }
        else {
            numText.gameObject.SetActive(false);
            playerImg.SetActive(true);
            if (!isOpenTips)
            {
                isOpenTips = true;
                tipsObj.SetActive(true);
                LeanTween.delayedCall(3, () =>
                {
                    tipsObj.SetActive(false);
                });
            }
        }
    }

    public void StartShakingAnimation()
    {
        StopShakingAnimation();
        // One wiggle goes to -15°, +15°, -15°, then back to 0, taking 0.1s, 0.2s, 0.2s and 0.1s.
        // The 5s pause is tied to the same GameObject, so the cancel in StopShakingAnimation also
        // ends the loop.
        LeanTween.rotateZ(btnImage.gameObject,-shakingAngle, shakingV * 0.5f).setOnComplete(()=>{
            LeanTween.rotateZ(btnImage.gameObject, shakingAngle, shakingV).setOnComplete(() =>
            {
                LeanTween.rotateZ(btnImage.gameObject, -shakingAngle, shakingV).setOnComplete(() =>
                {
                    LeanTween.rotateZ(btnImage.gameObject, 0, shakingV * 0.5f).setOnComplete(()=>
                    {
                        LeanTween.delayedCall(btnImage.gameObject,5,()=>{
                            StartShakingAnimation();
                        });
                    });
                });
            });
        });
    }

    public void StopShakingAnimation()
    {
        LeanTween.cancel(btnImage.gameObject);
        btnImage.gameObject.transform.rotation = Quaternion.identity;
    }

    void Start()
    {
        tipsCloseBtn.onClick.AddListener(() => {
            tipsObj.SetActive(false);
        });

    }
}
