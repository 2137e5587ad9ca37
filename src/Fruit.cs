/*
 * Defines the fruit growth stages: four growing steps, then ripe.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Fruit : MonoBehaviour
{

    public enum GrowState
    {
        GROW1,
        GROW2,
        GROW3,
        GROW4,
        RIPE,
    }

}
