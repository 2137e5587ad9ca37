/*
 * Icon-and-number widget whose setters may run before Start. Start reapplies the stored sprite and
 * text, so values set earlier still appear.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarIconAndNum : MonoBehaviour
{
    public Image imgIcon;
    public Text textNum;
    public Sprite spIcon;


   

    string _text = "";
    public void SetIcon(Sprite icon)
    {
        spIcon = icon;
         imgIcon.sprite = spIcon;
        imgIcon.SetNativeSize();
    }

    public void SetText(string text)
    {
        _text = text;
        textNum.text = text;
    }
    // Start is called before the first frame update
    void Start()
    {
        imgIcon.sprite = spIcon;
        imgIcon.SetNativeSize();

        textNum.text = _text;
    }

  
}
