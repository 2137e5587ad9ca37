/*
 * Spawns and animates short-lived visual feedback: flying apple and coin icons, floating value
 * texts, sunshine and water-drop flights, one-shot Spine effects, and grass grow and cut
 * animations. Most effects are created under GameMain's gameMenu transform and driven by
 * LeanTween. Most of them destroy themselves when their tween or animation duration ends, and run
 * the caller's callback at that point. Callers reach the manager through the static instance that
 * Awake sets. The grass effects share a list of positions whose animation is still running, and
 * the plain show and hide calls skip those positions until the animation ends.
 */
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EffectsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake. GetInstance returns null until one has run, and a second manager
    /// would replace the first.
    /// </summary>
    private static EffectsManager instance;

    public GameObject effectPool;
    public SkeletonAnimation fullSunshineEffect;
    public SkeletonAnimation appleChangeEffect;
    public GameObject bigAppleLight1EffectFrame;
    public SkeletonAnimation bigAppleLight2Effect;
    public GameObject addWaterTextPrf;
    public GameObject addAppleTextPrf;
    public GameObject addCoinTextPrf;
    public GameObject subWaterTextPrf;
    public GameObject waterDropEffPrf;
    public GameObject sunshineEffectPrf;
    public GameObject flyCoinPrf;
    public GameObject flyApplePrf;
    public BubbleTips bubbleTipsPrf;
    /// <summary>
    /// The target that flying apples move to, and the anchor for the add-apple text.
    /// </summary>
    public GameObject mainUIAppleIcon;
    public GameObject mainUICoinIcon;

    public static EffectsManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// localP is a local position relative to gameMenu, which is the bubble's parent. The bubble is
    /// returned and never destroyed here, so closing it is the caller's job; SunLauncher keeps the
    /// returned bubble so it never opens a second one.
    /// </summary>
    public BubbleTips ShowBubbleTips(Vector3 localP, string title, string msg)
    {
        BubbleTips bubbleTipsObj = Instantiate(bubbleTipsPrf, GameMain.GetInstance().gameMenu.transform);
        bubbleTipsObj.transform.localPosition = localP;
        bubbleTipsObj.SetInfo(title, msg);
        Debug.Log("-------------------ShowBubbleTips " + title + msg + "  p  " + localP);
        return bubbleTipsObj;
    }

    /// <summary>
    /// Sends a copy of the coin or apple prefab from world position v1 to the matching main UI
    /// icon; isCoin picks both the prefab and the target. The fade and the move each last 1 second,
    /// and OnComplete, which may be null, runs just before the copy is destroyed.
    /// </summary>
    public void PlayFlyAppleOrCoin(Vector3 v1, bool isCoin = false, Action OnComplete = null)
    {
        GameObject targetObj = null;
        GameObject flyObj = null;
        if (isCoin)
        {
            targetObj = mainUICoinIcon;
            flyObj = flyCoinPrf;
        }
        else
        {
            targetObj = mainUIAppleIcon;
            flyObj = flyApplePrf;
        }
        GameObject tempObj = Instantiate(flyObj, GameMain.GetInstance().gameMenu.transform);
        tempObj.transform.position = v1;
        Constant.FadeOut(tempObj, 1f).setEaseInOutSine();
        LeanTween.move(tempObj, targetObj.transform.position, 1f).setOnComplete(() =>
        {
            OnComplete?.Invoke();
            Destroy(tempObj);
        }).setEaseInOutSine();
    }

    /// <summary>
    /// The sunshine takes the caller's scale and starts at its world position v1, then eases onto
    /// the accelerate-sun button over 1.5 seconds. OnComplete is invoked without a null check, so
    /// callers must supply it.
    /// </summary>
    public void MoveToAccelerateSunBtn(Vector3 sca, Vector3 v1, Action OnComplete)
    {
        Debug.Log("---------------MoveToAccelerateSunBtn  ");
        GameObject tempObj = Instantiate(sunshineEffectPrf, GameMain.GetInstance().gameMenu.transform);
        tempObj.transform.position = v1;
        tempObj.transform.localScale = sca;
        LeanTween.move(tempObj, GameMain.GetInstance().accelerateSunBtn.transform.position, 1.5f)
                 .setOnComplete(() =>
                 {
                     OnComplete.Invoke();
                     Destroy(tempObj);
                 }).setEaseInBack();
    }

    /// <summary>
    /// Two tweens run on the drop at the same time: a scale pulse up to 1.5 and then down to zero,
    /// 0.5 seconds each, and a 1 second spline flight from v1 to v2. The drop has therefore shrunk
    /// to nothing as it lands. Only the flight's completion invokes OnComplete, which must be
    /// non-null, and destroys the object.
    /// </summary>
    public void DropJumpToHole(Vector3 sca, Vector3 v1, Vector3 v2, Action OnComplete)
    {
        Debug.Log("---------------DropJumpToHole  ");
        GameObject tempObj = Instantiate(waterDropEffPrf, GameMain.GetInstance().gameMenu.transform);
        tempObj.transform.localScale = sca;
        LeanTween.scale(tempObj, Vector3.one * 1.5f, 0.5f).setOnComplete(() =>
        {
            LeanTween.scale(tempObj, Vector3.zero, 0.5f).setOnComplete(() =>
            {
            });
        });

        // v1 and v2 each appear twice because LeanTween treats the first and last spline points as
        // control points, so the path runs from v1 to v2. The middle point lifts the arc: with v1
        // at (0,0,0) and v2 at (4,0,0), it is (2,2,0).
        LeanTween.moveSpline(tempObj,
            new Vector3[] { v1, v1, (v1 + v2) * 0.5f + Vector3.up * 2, v2, v2 },
            1).setOnComplete(() =>
            {
                OnComplete.Invoke();
                Destroy(tempObj);
            });
    }

    /// <summary>
    /// The text is placed at trf's world position and then raised 50 local units. It holds for a 1
    /// second delay, then fades and rises 30 more units over 1 second. When the fade ends,
    /// onComplete runs and the object is destroyed 2 seconds later.
    /// </summary>
    public void PlaySubWaterTextEffect(Transform trf, float subV, Action onComplete = null)
    {
        GameObject tempObj = Instantiate(subWaterTextPrf, GameMain.GetInstance().gameMenu.transform);
        tempObj.GetComponent<Text>().text = "-" + Constant.WaterNumFormat((decimal)subV);
        tempObj.transform.position = trf.position;
        tempObj.transform.localPosition += Vector3.up * 50;

        float time = 1;
        float delay = 1;
        Constant.FadeOut(tempObj, time,()=> {
            Destroy(tempObj, 2);
            if(onComplete != null)
            {
                onComplete.Invoke();
            }
        }).setDelay(delay);
        tempObj.LeanMoveLocalY(tempObj.transform.localPosition.y + 30, time).setDelay(delay);
    }

    /// <summary>
    /// The text is anchored on the apple icon, 300 local units below it and 150 to the right, and
    /// it fades in while rising 80 units over 1 second. addV uses default float formatting, so 2.5
    /// shows as +2.5. onComplete runs when the fade-in ends, and the object is destroyed 1.5
    /// seconds after that.
    /// </summary>
    public void PlayAddAppleTextEffect(Transform trf, float addV, Action onComplete = null)
    {
        GameObject tempObj = Instantiate(addAppleTextPrf, GameMain.GetInstance().gameMenu.transform);
        tempObj.GetComponentInChildren<Text>().text = "+" + addV;
        tempObj.transform.position = mainUIAppleIcon.transform.position;
        tempObj.transform.localPosition += Vector3.down * 300 + (Vector3.right * 150);

        float time = 1;
        Constant.FadeIn(tempObj, time, () =>
        {
            Destroy(tempObj, 1.5f);
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        });
        tempObj.LeanMoveLocalY(tempObj.transform.localPosition.y + 80, time);
    }

    /// <summary>
    /// Works like the apple text but is anchored on the coin icon, with the same 80 unit rise over
    /// 1 second and destruction 1.5 seconds after the fade-in.
    /// </summary>
    public void PlayAddCoinTextEffect(Transform trf, float addV, Action onComplete = null)
    {
        GameObject tempObj = Instantiate(addCoinTextPrf, GameMain.GetInstance().gameMenu.transform);
        tempObj.GetComponentInChildren<Text>().text = "+" + addV;
        tempObj.transform.position = mainUICoinIcon.transform.position;
        tempObj.transform.localPosition += Vector3.down * 300 + (Vector3.right * 150);

        float time = 1;
        Constant.FadeIn(tempObj, time, () =>
        {
            Destroy(tempObj, 1.5f);
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        });
        tempObj.LeanMoveLocalY(tempObj.transform.localPosition.y + 80, time);
    }

    /// <summary>
    /// The text sits 30 local units above trf and fades in while rising 30 more units over 1
    /// second. The value is cast to decimal for Constant.WaterNumFormat, and the object is
    /// destroyed 2 seconds after the fade-in ends.
    /// </summary>
    public void PlayAddWaterDropEffect(Transform trf, float addV, Action onComplete = null)
    {
        GameObject tempObj = Instantiate(addWaterTextPrf, GameMain.GetInstance().gameMenu.transform);
        tempObj.GetComponent<Text>().text = "+" + Constant.WaterNumFormat((decimal)addV);
        tempObj.transform.position = trf.position;
        tempObj.transform.localPosition += Vector3.up * 30;

        float time = 1;
        Constant.FadeIn(tempObj, time, () =>
        {
            Destroy(tempObj, 2);
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        });
        tempObj.LeanMoveLocalY(tempObj.transform.localPosition.y + 30, time);
    }

    /// <summary>
    /// Centres the full-sunshine effect on gameMenu's origin. The world position is set first and
    /// the local position last, so local zero is what holds. The animation loops, so a delayed call
    /// removes it after one cycle's duration: it switches off the bg child, destroys the object,
    /// and then runs onComplete.
    /// </summary>
    public void PlayFullSunshineEffect(Action onComplete = null)
    {
        SkeletonAnimation tempSk = Instantiate(fullSunshineEffect, GameMain.GetInstance().gameMenu.transform);
        tempSk.transform.Find("bg").gameObject.SetActive(true);
        tempSk.gameObject.layer = LayerMask.NameToLayer("UI");
        tempSk.transform.position = Vector3.zero;
        tempSk.transform.localPosition = Vector3.zero;
        Spine.TrackEntry te = tempSk.state.SetAnimation(0, "stand", true);
        LeanTween.delayedCall(te.Animation.Duration, () =>
        {
            tempSk.transform.Find("bg").gameObject.SetActive(false);
            Destroy(tempSk.gameObject);
            onComplete?.Invoke();
        });
    }

    /// <summary>
    /// Positions whose grow or cut animation is still running. PlayShowGrass and PlayHideGrass do
    /// nothing for these, so a refresh cannot flip a grass in mid-animation. Add skips duplicates,
    /// so each position is listed at most once.
    /// </summary>
    List<string> nowGrassAnimaPosList = new List<string>();
    void AddGrassAnimaPos(string pos)
    {
        if(!nowGrassAnimaPosList.Contains(pos))
        {
            nowGrassAnimaPosList.Add(pos);
        }
    }

    void RemoveGrassAnimaPos(string pos)
    {
        if (nowGrassAnimaPosList.Contains(pos))
        {
            nowGrassAnimaPosList.Remove(pos);
        }
    }

    bool HasGrassAnimaPos(string pos)
    {
        if (nowGrassAnimaPosList.Contains(pos))
        {
            return true;
        }
        return false;
    }

    //播放显示草
    public void PlayShowGrass(string pos)
    {
        if (HasGrassAnimaPos(pos)){
            return;
        }
        // The index of the entry with a matching pos is used directly as the index into GameMain's
        // grassArray, so the saved grasses list and grassArray must be in the same order.
        GameData.GrassesItem[] gras = GameMain.GetInstance().GetGameData().root.grasses.ToArray();
        int gid = 0;
        for (int i = 0; i < gras.Length; i++)
        {
            if (gras[i].pos.Equals(pos))
            {
                gid = i;
                break;
            }
        }
        GameMain.GetInstance().grassArray[gid].gameObject.SetActive(true);
    }

    //播放隐藏草
    public void PlayHideGrass(string pos)
    {
        if (HasGrassAnimaPos(pos)){
            return;
        }
        GameData.GrassesItem[] gras = GameMain.GetInstance().GetGameData().root.grasses.ToArray();
        int gid = 0;
        for (int i = 0; i < gras.Length; i++)
        {
            if (gras[i].pos.Equals(pos))
            {
                gid = i;
                break;
            }
        }
        GameMain.GetInstance().grassArray[gid].gameObject.SetActive(false);
    }

    //显示草
    public void PlayShowGrassEffect(string pos, Action onComplete = null)
    {
        Debug.Log("----------------- PlayShowGrassEffect " + pos);
        GameData.GrassesItem[] gras = GameMain.GetInstance().GetGameData().root.grasses.ToArray();
        int gid = 0;
        for (int i = 0; i < gras.Length; i++)
        {
            if (gras[i].pos.Equals(pos))
            {
                gid = i;
                break;
            }
        }
        // The position is marked busy before the animation starts and is cleared only when the
        // tween completes, after onComplete. The grass is switched on at zero scale and grown to
        // 100 over 0.5 seconds while stand_1 plays once.
        AddGrassAnimaPos(pos);
        var trfObj = GameMain.GetInstance().grassArray[gid];
        trfObj.gameObject.SetActive(true);
        GameMain.GetInstance().grassArray[gid].state.SetAnimation(0, "stand_1", false);
        trfObj.gameObject.transform.localScale = Vector3.zero;
        LeanTween.scale(trfObj.gameObject, Vector3.one * 100f, 0.5f)
                 .setOnComplete(() =>
                 {
                     if (onComplete != null)
                     {
                         onComplete.Invoke();
                     }
                     RemoveGrassAnimaPos(pos);
                 });
    }

    /// <summary>
    /// Plays the non-looping stand animation on the matching grass and waits its full duration. It
    /// then hides the grass, runs onComplete and clears the busy mark, in that order.
    /// </summary>
    public void PlayCutGrassEffect(string pos, Action onComplete = null)
    {
        Debug.Log("------------- PlayCutGrassEffect ");
        GameData.GrassesItem[] gras = GameMain.GetInstance().GetGameData().root.grasses.ToArray();
        int gid = 0;
        for (int i = 0; i < gras.Length; i++)
        {
            if (gras[i].pos.Equals(pos))
            {
                gid = i;
                break;
            }
        }
        AddGrassAnimaPos(pos);
        Spine.TrackEntry te = GameMain.GetInstance().grassArray[gid].state.SetAnimation(0, "stand", false);
        LeanTween.delayedCall(te.Animation.Duration, () =>
        {
            GameMain.GetInstance().grassArray[gid].gameObject.SetActive(false);
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
            RemoveGrassAnimaPos(pos);
        });
    }

    /// <summary>
    /// Puts a looping light effect under t and returns its frame, or returns null when t is null.
    /// The effect is not destroyed here. If onComplete is given, it fires once after one animation
    /// cycle while the effect keeps looping.
    /// </summary>
    public GameObject PlayBigAppleLight1Effect(Transform t, Action onComplete = null)
    {
        if (t != null)
        {

            GameObject targEffObj = Instantiate(bigAppleLight1EffectFrame, t);
            SkeletonAnimation tempSk = targEffObj.GetComponentInChildren<SkeletonAnimation>();
            tempSk.gameObject.layer = LayerMask.NameToLayer("UI");
            // Moves the frame by the skeleton's offset from t, reversed. For example, with t at x
            // 5 and the skeleton landing at x 7, the frame goes to x 3; if the frame had been at x
            // 5, this puts the skeleton on x 5.
            targEffObj.transform.position = t.position + (t.position - tempSk.transform.position);
            Spine.TrackEntry te = tempSk.state.SetAnimation(0, "stand", true);
            if (onComplete != null)
            {
                LeanTween.delayedCall(te.Animation.Duration, () =>
                {
                    onComplete.Invoke();
                });
            }
            return targEffObj;
        }
        return null;
    }


    /// <summary>
    /// Like the first light effect, but the skeleton itself is the instantiated object. It is
    /// placed on t's position, returned, and left looping.
    /// </summary>
    public GameObject PlayBigAppleLight2Effect(Transform t, Action onComplete = null)
    {
        if (t != null)
        {
            SkeletonAnimation tempSk = Instantiate(bigAppleLight2Effect, t);
            tempSk.gameObject.layer = LayerMask.NameToLayer("UI");
            tempSk.transform.position = t.position;
            Spine.TrackEntry te = tempSk.state.SetAnimation(0, "stand", true);
            if (onComplete != null)
            {
                LeanTween.delayedCall(te.Animation.Duration, () =>
                {
                    onComplete.Invoke();
                });
            }
            return tempSk.gameObject;
        }
        return null;
    }
    /// <summary>
    /// This effect is parented to mainCanvas, not gameMenu. The one-shot animation's duration sets
    /// both the Destroy delay and the onComplete delay, so the callback runs at about the moment
    /// the effect is removed.
    /// </summary>
    public void PlayAppleChangeEffect(Vector3 v, Action onComplete = null)
    {
        SkeletonAnimation tempSk = Instantiate(appleChangeEffect, GameMain.GetInstance().mainCanvas.transform);
        tempSk.gameObject.layer = LayerMask.NameToLayer("UI");
        tempSk.transform.position = v;
        Spine.TrackEntry te = tempSk.state.SetAnimation(0, "stand", false);
        Destroy(tempSk.gameObject, te.Animation.Duration);
        if (onComplete != null)
        {
            LeanTween.delayedCall(te.Animation.Duration, () =>
            {
                onComplete.Invoke();
            });
        }
    }
}
