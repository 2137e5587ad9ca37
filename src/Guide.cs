using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the guide mask: a tap on the mask is passed on to the highlighted target.
/// </summary>
public class Guide : MonoBehaviour
{
    public void ShowHelp(int step, Image target)
    {
        GetComponent<EventPermeate>().target1 = target.gameObject;
    }
}
