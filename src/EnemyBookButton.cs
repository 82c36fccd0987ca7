/*
 * An image button for the enemy book that becomes visible and clickable once SetButton runs. On
 * pointer down it plays one of three DOTween animations, chosen by the serialized actionNum. The
 * isAction flag lets only one animation run at a time, and each tween's OnComplete clears it.
 * Rarity and GetSprite feed the modal that the controller opens.
 */
using DG.Tweening;
using Master;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ボタンたち
/// </summary>

public class EnemyBookButton : ButtonBase, IPointerDownHandler
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private Image nameBase;
    [SerializeField]
    private int actionNum; //アクション番号
    [SerializeField]
    private bool rarity; //レアチェック

    private bool isAction; //アニメーション中か

    /// <summary>
    /// レアかどうか
    /// </summary>
    public bool Rarity
    {
        get { return rarity; }
    }

    /// <summary>
    /// ボタンを生成する
    /// </summary>
    /// <param name="id"></param>
    public override void SetButton(int id)
    {
        nameBase.gameObject.SetActive(true);
        base.id = id;
        // Opaque white, so the sprite shows in its own colors.
        Color color = new Color(1f, 1f, 1f, 1f);
        buttonImage.color = color;
        button.interactable = true;
        isRelease = true;
    }

    /// <summary>
    /// ボタンが押された時のアニメーション処理
    /// </summary>
    private void ImageAction()
    {
        // Presses that arrive while an animation is running are ignored.
        if (!isAction)
        {
            isAction = true;
            // Values other than 0, 1 and 2 match no case, so isAction stays true and later presses
            // play nothing.
            switch (actionNum)
            {
                //振動
                case 0:
                    // Swings 45 degrees around z for one second, with 10 vibrations and elasticity
                    // 1.
                    buttonImage.transform.DOPunchRotation(new Vector3(0, 0, 45), 1f, 10, 1)
                        .OnComplete(()=>
                        {
                            isAction = false;
                        });
                    break;

                //紙
                case 1:
                    // Shakes by up to 50 units for one second, with 10 vibrations and randomness
                    // 90, fading out.
                    buttonImage.rectTransform.DOShakePosition(1, 50, 10, 90, false, true)
                        .OnComplete(() =>
                        {
                            isAction = false;
                        });
                    break;

                //カード
                case 2:
                    // Makes one 150-unit jump over one second, ending at x 0 and the current
                    // anchored y.
                    buttonImage.rectTransform.DOLocalJump(new Vector3(0f ,buttonImage.rectTransform.anchoredPosition.y, 0), 150f, 1, 1f, false)
                        .OnComplete(() =>
                        {
                            isAction = false;
                        });
                    break;
            }
        }
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        // Fires on press, separately from the Button's own click.
        ImageAction();
    }

    /// <summary>
    /// 画像情報を取得する
    /// </summary>
    /// <returns></returns>
    public Sprite GetSprite()
    {
        return buttonImage.sprite;
    }
}
