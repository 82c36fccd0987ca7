/*
 * A generic confirmation modal. Setters fill the title, body and button labels, SetYes loads the
 * given scene once, and Callback runs the optional action given to SetCallback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ModalYesNo : ModalBase
{
    //---FIELD-----------------------------------------
    [SerializeField] private Text titleText = null;
    [SerializeField] private Text bodyText = null;

    [SerializeField] private Text yesText = null;
    [SerializeField] private Text noText = null;

    private bool isPush = false;

    private Action callback = null;

    //---METHOD----------------------------------------

    /// <summary>
    /// コールバックのセット
    /// </summary>
    /// <param name="callback"></param>
    public void SetCallback(Action callback)
    {
        this.callback = callback;
    }

    /// <summary>
    /// Titleテキストのセット
    /// </summary>
    /// <param name="title"></param>
    public void SetTitleText(string title)
    {
        titleText.text = title;
    }

    /// <summary>
    /// 本文テキストのセット
    /// </summary>
    /// <param name="body"></param>
    public void SetBodyText(string body)
    {
        bodyText.text = body;
    }

    public void SetButtonText(string yes, string no)
    {
        yesText.text = yes;
        noText.text = no;
    }

    public void SetYes(SceneName name)
    {
        /* 通信前連打防止 */
        if (isPush)
        {
            return;
        }
        // Never cleared, so only the first SetYes loads a scene.
        isPush = true;

        AudioManager.Instance.PlaySE("SE_decision_button");
        OnPushLoadScene(name);
    }

    public void Callback()
    {
        // Does nothing when no callback is set. It has no press guard, so it can run more than
        // once.
        if (callback != null)
        {
            callback();
        }
    }


}
