/*
 * Holds the countdown text and progress slider that Apple sets directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppleTimeBar : MonoBehaviour
{
    public Text timeText;
    public Slider progressBar;
    void Start ()
    {
        
    }

    public void SetTime(float s)
    {
        
    }
}
