/*
 * Weed component whose Start and Update methods contain no code.
 */
using UnityEngine;

public class Weeds : MonoBehaviour {
    
	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}
}
