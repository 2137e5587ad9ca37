#pragma warning disable 169,114,108,219
using UnityEngine;

public class CubeCtrl : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Tweens once at start to world point (1, 1) over two seconds.
        LeanTween.move(gameObject, new Vector2(1, 1), 2f);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
