using UnityEngine;

/// <summary>
/// Pool of lightning strikes.
/// </summary>
public class LightningPool : ComponentPool<Lightning>
{
    private void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
