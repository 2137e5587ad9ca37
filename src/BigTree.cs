using UnityEngine;

/// <summary>
/// Holds no behaviour of its own; the script only marks the tree object.
/// </summary>
public class BigTree : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
