/*
 * Holds inspector references for one plate entry's name image, icon and count text.
 */
using UnityEngine.UI;
using UnityEngine;

public class PlateItem : MonoBehaviour
{
    public Image imgName;
    public Image imgIcon;
    public Text textNum;
}
