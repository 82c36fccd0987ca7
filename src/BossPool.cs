/*
 * Pool of Boss components; its Start and Update are empty.
 */
using UnityEngine;

public class BossPool : ComponentPool<Boss>
{
    private void Start()
    {
    }
    private void Update()
    {

    }
}
