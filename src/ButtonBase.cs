/*
 * A base class for menu buttons that holds an image, a text label, an integer id and a callback
 * taking that id. SetButton stores the id, makes the image opaque white and marks the button
 * released. Labels can be written vertically one character per line, and GetButtonName reverses
 * that formatting. A press is queued through ButtonExecuteEvent, and an isPush flag stops the
 * callback from being entered again while it runs.
 */
using TALLENEX.Color;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ButtonBase : MonoBehaviour
{
    [SerializeField] protected Image buttonImage;
    [SerializeField] protected Text buttonName;

    protected bool isRelease = false;
    protected bool isAds = false;

    protected Action<int> callback;

    public bool IsAds {
        get {
            return isAds;
        }
        set
        {
            isAds = value;
        }
    }

    protected int id;
    public int Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    /// <summary>
    /// GetIsRelease reports true only after this has run. Subclasses may override it, but should
    /// keep setting isRelease.
    /// </summary>
    public virtual void SetButton(int id)
    {
        this.id = id;
        Color color = new Color(1f, 1f, 1f, 1f);
        buttonImage.color = color;
        isRelease = true;
    }

    public void SetButtonName(string str, bool vartical = false)
    {
        if (vartical)
        {
            buttonName.text = VerticalWrite(str);
        }
        else
        {
            buttonName.text = str;
        }
    }

    public void SetButtonImage(Sprite sprite)
    {
        buttonImage.sprite = sprite;
    }

    /// <summary>
    /// For example, "AーB" becomes "A\nI\nB": 'ー' turns into 'I' and a newline goes between
    /// characters but not after the last. An empty string gives an empty label.
    /// </summary>
    private string VerticalWrite(string str)
    {
        StringBuilder sr = new StringBuilder();
        str = str.Replace('ー', 'I');
        for (int i = 0; i < str.Length; i++)
        {
            sr.Append(str[i]);
            if (i != str.Length - 1)
            {
                sr.Append("\n");
            }
        }
        return sr.ToString();
    }

    public bool GetIsRelease()
    {
        return isRelease;
    }

    /// <summary>
    /// This undoes VerticalWrite by turning every 'I' back into 'ー' and removing newlines. A label
    /// that really contains 'I' therefore comes back with 'ー' in its place.
    /// </summary>
    public string GetButtonName()
    {
        string res = buttonName.text;
        res = res.Replace('I', 'ー');
        return res.Replace("\n", string.Empty);
    }

    public void SetCallback(Action<int> callback)
    {
        this.callback = callback;
    }

    private bool isPush = false;
    public void OnPushButton()
    {
        // With no callback set, a press does nothing, and no tap sound plays.
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            if (isPush)
            {
                return;
            }
            isPush = true;
            if (callback != null)
            {
                AudioManager.Instance.PlaySE("SE_ui_tap", 0.0f);
                callback(id);
            }
            isPush = false;
        });
    }
}
