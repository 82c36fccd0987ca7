/*
 * Runs one requested action on the next Update and then forgets it; while one is pending, later
 * requests are ignored rather than queued.
 */
using UnityEngine;

/// <summary>
/// Executeで呼ぶところすべてに使っていただけるとガベージ減る
/// </summary>
public class ButtonExecuteEvent : SingletonMonoBehaviour<ButtonExecuteEvent>
{
	System.Action requestEvent;

	void Update()
	{
		if (requestEvent != null)
		{
			requestEvent();
			requestEvent = null;
		}
	}

	public void SetRequestEvent(System.Action action)
	{
		if (requestEvent == null)
		{
			requestEvent = action;
		}
	}
}
