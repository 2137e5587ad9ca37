/*
 * Singleton that plays the game's audio. Awake publishes the instance, and a later Awake replaces
 * it; Start keeps it alive across scene loads. Background music starts only when its source is
 * idle, and clicks reuse one source. Each merge, reward or win sound plays on a fresh copy of
 * effectsAS parented here, so these effects can overlap.
 */
#pragma warning disable 169,114,108,219
using UnityEngine;

public class AudioCtrl : MonoBehaviour
{
    private static AudioCtrl instance;  //单例模式

    public AudioClip bgm;
    public AudioClip click;
    public AudioClip merge;
    public AudioClip reward;
    public AudioClip win;


    public AudioSource bgmAS;

    public AudioSource effectsAS;
    public AudioSource onClickAS;

    // 导出供外部访问的公共方法
    public static AudioCtrl GetInstance()
    {
        return instance;
    }
    // Awake方法在对象创建时立即执行
    void Awake()
    {
        instance = this;
    }

    //Start方法在第一次Update之前执行，用于完成初始话操作
    void Start()
    {
        DontDestroyOnLoad(this);
    }
    //播放背景音乐
    public void PlayBGMAudio()
    {
        if (!bgmAS.isPlaying)
        {
            bgmAS.clip = bgm;
            bgmAS.Play();
        }
    }

    public void PlayClickAudio()
    {
        onClickAS.Play();
    }

    public void PlayMergeAudio()
    {
        AudioSource audioSource = Instantiate(effectsAS, transform);
        audioSource.clip = merge;
        audioSource.Play();
        // The copy is destroyed once the clip's length has passed, so it lives just long enough to
        // finish playing.
        Destroy(audioSource.gameObject, audioSource.clip.length);
    }
    public void PlayRewardAudio()
    {
        AudioSource audioSource = Instantiate(effectsAS, transform);
        audioSource.clip = reward;
        audioSource.Play();
        Destroy(audioSource.gameObject, audioSource.clip.length);
    }
    public void PlayWinAudio()
    {
        AudioSource audioSource = Instantiate(effectsAS, transform);
        audioSource.clip = win;
        audioSource.Play();
        Destroy(audioSource.gameObject, audioSource.clip.length);
    }
}
