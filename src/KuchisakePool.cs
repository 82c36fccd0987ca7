/*
 * Component whose Start and Update are empty; it holds no state.
 */
using UnityEngine;

public class KuchisakePool : MonoBehaviour
{
    
    void Start()
    {
        
    }

    
    void Update()
    {
        
    }
}
