/*
 * Animates the turntable entry button: a child "turntableIn" spins without end, and a red dot
 * pulses in pairs.
 */
using UnityEngine;

public class TurntableButton : MonoBehaviour
{
    public GameObject radDot;
    public GameObject turntable;

    private int radDotN1, radDotN2;

    /// <summary>
    /// Stopping first keeps repeated calls from stacking rotation tweens.
    /// </summary>
    public void PlayTurntableBtnAllAnimation()
    {
        StopTurntableBtnAllAnimation();
        radDotN1 = 0;
        radDotN2 = 0;
        PlayBtnTAnimation();
    }

    public void StopTurntableBtnAllAnimation()
    {
        StopBtnTAnimation();
    }
    //转盘动画
    public void PlayBtnTAnimation()
    {
        // One full turn around Vector3.back every 2 s, repeated with no end.
        LeanTween.rotateAround(turntable.transform.Find("turntableIn").gameObject, Vector3.back, 360f, 2f).setRepeat(-1);
    }

    public void StopBtnTAnimation()
    {
        LeanTween.cancel(turntable.gameObject);
        LeanTween.cancel(turntable.transform.Find("turntableIn").gameObject);
        turntable.transform.localScale = Vector3.one;
    }
    //红色圆点动画
    public void PlayRadDotAnimation()
    {
        // The parity of radDotN2 is checked before it is incremented. At 0 the next pulse starts
        // at once; at 1 it waits 2 s. This gives two quick pulses, then a pause.
        LeanTween.scale(radDot.gameObject, Vector3.one * 1.2f, 0.05f).setOnComplete(() => {
            LeanTween.scale(radDot.gameObject, Vector3.one, 0.1f).setOnComplete(() => {
                if (radDotN2 % 2 == 1)
                {
                    // The delay is bound to radDot, so the cancel in StopRadDotAnimation also
                    // drops a pending wait.
                    LeanTween.delayedCall(radDot.gameObject, 2f, () => {
                        PlayRadDotAnimation();
                    });
                }
                else
                {
                    PlayRadDotAnimation();
                }
                radDotN2++;

            });
        });
    }

    public void StopRadDotAnimation() {
        LeanTween.cancel(radDot.gameObject);
        radDot.transform.localScale = Vector3.one;
        radDot.gameObject.SetActive(false);
    }
}
