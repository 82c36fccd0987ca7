using UnityEngine;

/// <summary>
/// Pool of energy balls.
/// </summary>
public class LightningBallPool : ComponentPool<LightningBall>
{
    private void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
