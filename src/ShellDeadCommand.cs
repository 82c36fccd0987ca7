/*
 * Entry stops the rigidbody and shows the arrow object, and each Update call spins that arrow 10
 * degrees about z.
 */
using UnityEngine;
using DG.Tweening;

public class ShellDeadCommand : ICommanad
{
    private GameObject _arrow;
    private Rigidbody2D _rd2D;

    public ShellDeadCommand(GameObject arrow, Rigidbody2D rd, float duration)
    {
        _arrow = arrow;
        _rd2D = rd;
    }

    public void Entry()
    {
        _rd2D.velocity = Vector2.zero;
        _arrow.SetActive(true);
    }

    public void Update()
    {
        _arrow.transform.Rotate(new Vector3(0, 0, 10));
    }

    public void Exit()
    { }
}
