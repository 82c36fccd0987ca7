/*
 * Extends ButtonBase with an equip mark that can be shown or hidden and a flag recording whether
 * the hint ad was watched.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomButton : ButtonBase
{
    [SerializeField]
    private Image equipMark;

    //広告を見たかどうかの判定
    private bool isShowAds;

    /// <summary>
    /// The backing field is not serialized, so the flag starts false for each new button.
    /// </summary>
    public bool IsShowAds {
        get { return isShowAds; }
        set { isShowAds = value; }
    }

    public void SetEquipImage(bool isEquip)
    {
        equipMark.gameObject.SetActive(isEquip);
    }

    public Sprite GetSprite()
    {
        return buttonImage.sprite;
    }
}
