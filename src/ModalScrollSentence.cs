/*
 * A text modal with a scrollbar. Init takes the title from the serialized titleStr list and opens
 * the modal. Start registers a callback through SetInitCB that sets the scrollbar to 1, the
 * largest value a Scrollbar takes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalScrollSentence : ModalBase
{
    //---FIELD-----------------------------------------
    [SerializeField] private Text titleText = null;
    [SerializeField] private Text bodyText = null;
    [SerializeField] private string[] titleStr = null;
    [SerializeField] private string[] fileName = null;
    [SerializeField] private Scrollbar scroll = null;           //ScrollObject

    //---METHOD----------------------------------------
    private void Start()
    {
        SetInitCB(() =>
        {
            scroll.value = 1;
        });
    }


    /// <summary>
    /// タイトルのテキストをセットする
    /// </summary>
    public void SetTitleText(string title)
    {
        titleText.text = title;
    }

    /// <summary>
    /// 本文の文章をセットする
    /// </summary>
    /// <param name="text"></param>
    public void SetBodyText(string text)
    {
        bodyText.text = text;
    }

    public void Init(int index)
    {
        // index must be a valid index into titleStr.
        titleText.text = titleStr[index];

        // Init is the path that opens this modal after the title has been set.
        InitModal();
    }
}
