/*
 * On every enable, scales the dialog from zero to full with an elastic 0.4s ease.
 */
using UnityEngine;

public class DialogEnterAnim : MonoBehaviour
{
    void OnEnable()
    {
        transform.GetComponent<RectTransform>().localScale = Vector3.zero;
        LeanTween.scale(transform.gameObject, new Vector3(1, 1, 1), 0.4f).setEaseInOutElastic();
    }
}
