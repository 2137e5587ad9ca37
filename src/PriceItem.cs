/*
 * Groups one price slot's two backgrounds with its price and time labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriceItem : MonoBehaviour
{
    public Image bg1;
    public Image bg2;
    public Text pricelText;
    public Text timeText;
}
