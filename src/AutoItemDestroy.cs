/*
 * Deactivates its object once it has stayed active for more than _deleteTime seconds of unpaused
 * game time, then runs an optional callback. The object is hidden rather than destroyed, and the
 * timer is reset so the object can be reused.
 */
using UnityEngine;
using System;

public class AutoItemDestroy : MonoBehaviour
{
    [SerializeField]
    private float _deleteTime;
    private Action _postDelete;
    private float _currentTime;

    void Update()
    {
        // Time stops counting while the game is paused, so the countdown resumes where it left
        // off.
        if (GameController.Instance.IsTimeStop)
        {
            return;
        }

        if (!gameObject.activeSelf)
        {
            return;
        }

        _currentTime += Time.deltaTime;
        // The comparison is strict, so the object hides on the first frame where the elapsed time
        // exceeds _deleteTime.
        if (_currentTime > _deleteTime)
        {
            gameObject.SetActive(false);
            _currentTime = 0;

            if (_postDelete != null)
            {
                _postDelete();
            }
        }
    }

    public void SetDeletedAction(Action action)
    {
        _postDelete = action;
    }

    public void ResetDeleteTime()
    {
        _currentTime = 0;
    }
}
