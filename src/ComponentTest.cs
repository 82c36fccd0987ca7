using UnityEngine;

/// <summary>
/// Only holds an ArrowPool reference set in the Inspector.
/// </summary>
public class ComponentTest : MonoBehaviour
{
    public ArrowPool pool;
    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
