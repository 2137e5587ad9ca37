/*
 * Swaps this object's Image sprite for one of three light colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurntableLight : MonoBehaviour
{
    public enum enumLightColor
    {
        w, //白
        y, //黄
        r, //红
    }
    public Sprite lightWS;
    public Sprite lightYS;
    public Sprite lightRS;

    /// <summary>
    /// n follows enumLightColor: 0 is white, 1 is yellow, 2 is red. Any other value leaves the
    /// sprite unchanged.
    /// </summary>
    public void ShowColor(int n)
    {
        Image tempImage = transform.GetComponent<Image>();

        switch (n)
        {
            case (int)enumLightColor.w:
                tempImage.sprite = lightWS;
                break;
            case (int)enumLightColor.y:
                tempImage.sprite = lightYS;
                break;
            case (int)enumLightColor.r:
                tempImage.sprite = lightRS;
                break;
        }
    }
}
