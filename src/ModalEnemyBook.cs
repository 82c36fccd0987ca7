using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Encyclopedia entry for one enemy: name, defeat line, kill count, sprite and rarity effect.
/// </summary>
public class ModalEnemyBook : ModalBase
{
    [SerializeField, Header("表示するテキスト")]
    Text nameText = default;
    [SerializeField]
    Text fraverText = default;
    [SerializeField]
    Text killText = default;
    [SerializeField]
    Image enemyImage = default;

    [SerializeField]
    ParticleSystem effRare = default;

    /// <summary>
    /// 敵の名前
    /// </summary>
    /// <param name="str"> 敵の名前 </param>
    public void SetName(string str)
    {
        nameText.text = str;
    }
    /// <summary>
    /// 敵にやられる時のセリフ
    /// </summary>
    /// <param name="str"> 敵にやられる時のセリフ </param>
    public void SetFraverText(string str)
    {
        fraverText.text = str;
    }
    /// <summary>
    /// 倒した敵の数
    /// </summary>
    /// <param name="num"> 倒した敵の数 </param>
    public void SetKillNumText(int num)
    {
        killText.text = num.ToString();
    }
    /// <summary>
    /// 画像の変更
    /// </summary>
    /// <param name="sprite"> 画像 </param>
    public void SetImage(Sprite sprite)
    {
        enemyImage.sprite = sprite;
        // Width in units of 100 pixels. Example: a 200 px wide sprite at 100 ppu has bounds 2,
        // giving size 2.
        var size = sprite.bounds.size.x / (100f / sprite.pixelsPerUnit); ;
        // Only sprites up to 1.68 (168 px) are resized to a square of size*100; larger ones keep
        // the prefab's size.
        if (size <= 1.68)
        {
            size *= 100;
            enemyImage.rectTransform.sizeDelta = new Vector2(size, size);
        }

    }

    /// <summary>
    /// Only switches the rare effect on; passing false never turns it off.
    /// </summary>
    public void CheckRarity(bool rare)
    {
        if (rare)
        {
            effRare.gameObject.SetActive(true);
        }
    }
}
