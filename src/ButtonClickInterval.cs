/*
 * Throttles a Button. A click plays the click sound and disables the button, and Update re-enables
 * it once more than intervalV (one second) has passed. OnDisable clears the timer, so a button
 * hidden during that wait comes back interactable.
 */
#pragma warning disable 169,114,108,219
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickInterval : MonoBehaviour
{
    private Button btn;
    private bool isClick = false;
    private float intervalV = 1;
    private float intervalTime;

    void Start()
    {
        btn = GetBtn();
        btn.onClick.AddListener(() =>
        {
            AudioCtrl.GetInstance().PlayClickAudio();
            Debug.Log("-------------is click " + transform.name);
            btn.interactable = false;
            isClick = true;
            intervalTime = 0;
        });
    }

    /// <summary>
    /// The Button is looked up lazily because OnDisable can run on an object that was disabled
    /// before Start.
    /// </summary>
    private Button GetBtn()
    {
        if (btn == null)
        {
            btn = transform.GetComponent<Button>();
        }
        return btn;
    }

    void OnDisable()
    {
        intervalTime = 0;
        isClick = false;
        GetBtn().interactable = true;
    }

    void Update()
    {
        if (isClick)
        {
            intervalTime += Time.deltaTime;
            if (intervalTime > intervalV)
            {
                intervalTime = 0;
                isClick = false;
                btn.interactable = true;
            }
        }
    }
}
