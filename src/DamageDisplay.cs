/*
 * Draws an integer as digit sprites taken from a sprite atlas, then floats it upward while fading
 * it out. Init places the object, passes the value to SetScore, which fills the sprites through
 * DisplayScore, and starts MoveCoroutine. When that tween finishes, Reuse restores white colours,
 * deactivates the digits and separators, zeroes the values and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.U2D;

public class DamageDisplay : MonoBehaviour {

    /// <summary> 左から並んでいる数値スプライト </summary>
    [SerializeField]
    private List<SpriteRenderer> numberList;
    /// <summary> カンマ表示用 </summary>
    [SerializeField]
    private SpriteRenderer spDot1, spDot2;
    /// <summary> 上記のアトラス </summary>
    [SerializeField]
    private SpriteAtlas atlas;
    /// <summary> 上る移動力</summary>
    [SerializeField]
    private float _endValue;
    /// <summary>演出時間</summary>
    [SerializeField]
    private float _duration;

    /// <summary>現在のスコア</summary>
    int currentScore;
    /// <summary>目標のスコア</summary>
    int endScore;
    /// <summary>スコア表示に使われる桁数</summary>
    int digit = 1;
    /// <summary>表示開始時に目標スコアから引く値</summary>
    int baseScore = 250;

    /// <summary>
    /// 初期設定
    /// </summary>
    public void Init(Vector3 position, int number, bool isCount = false)
    {
        transform.position = position;
        // Without isCount the base offset becomes 0, so SetScore shows the target itself rather
        // than the target minus 250.
        if (!isCount)
        {
            // 倍率変更
            SetBaseValue(0, 0);
        }
        SetScore(number);
        StartCoroutine(MoveCoroutine(position));
    }

    IEnumerator MoveCoroutine(Vector3 position)
    {
        Sequence seq = DOTween.Sequence();
        Color alphaNon = new Color(1, 1, 1, 0);
        // Append returns the sequence, so this ease applies to the whole sequence; the fades
        // joined below run in parallel with the rise over the same _duration.
        seq.Append(transform.DOMoveY(position.y + _endValue, _duration)).SetEase(Ease.OutCubic);
        if (spDot1.enabled || spDot2.enabled)
        {
            seq.Join(spDot1.DOColor(alphaNon, _duration).SetEase(Ease.OutCubic));
            seq.Join(spDot2.DOColor(alphaNon, _duration).SetEase(Ease.OutCubic));
        }

        foreach (SpriteRenderer num in numberList)
        {
            if (!num.gameObject.activeSelf) continue;
            seq.Join(num.DOColor(alphaNon, _duration).SetEase(Ease.OutCubic));
        }
        // DOTween kills a sequence on completion under its default autokill, so this resumes once
        // the rise and fades end.
        yield return seq.WaitForKill();
        Reuse();
    }

    private void Reuse()
    {
        foreach (SpriteRenderer num in numberList)
        {
            if (!num.gameObject.activeSelf) continue;
            num.color = Color.white;
            spDot1.color = Color.white;
            spDot2.color = Color.white;
            num.gameObject.SetActive(false);
            spDot1.gameObject.SetActive(false);
            spDot2.gameObject.SetActive(false);
        }
        currentScore = 0;
        endScore = 0;
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 基本倍率変更
    /// </summary>
    public void SetBaseValue(int baseScore, int baseScoreUpRate)
    {
        this.baseScore = baseScore;
    }

    /// <summary>
    /// 数値表示
    /// </summary>
    public void SetScore(int score)
    {
        // 最終的に表示する点数と同じ場合は何もしない
        if (endScore == score) return;
        // 表示スコアを更新する
        endScore = score;
        // With baseScore 0 the shown value is the target; with the default 250 and a target of
        // 1000, currentScore becomes 750. A score equal to the stored target, including 0 right
        // after Reuse, has already returned without redrawing.
        if (baseScore <= endScore)
        {
            currentScore = endScore - baseScore;
        }
        else
        {
            int old = endScore - score;
            if (currentScore < old)
            {
                currentScore = endScore - score;
            }
        }

        DisplayScore();
    }

    private void DisplayScore()
    {
        string score = currentScore.ToString();
        if (0 < currentScore)
        {
            // The digit count comes from the base-10 log: 1234 gives 3.09, truncated to 3, plus
            // one is 4. For 0 the previous count is kept, which starts at 1.
            digit = (int)Mathf.Log10(currentScore) + 1;
        }

        // Four to six digits switch on the first separator, and seven or more switch on both.
        // Separators are switched off again only in Reuse.
        if (spDot1 != null && !spDot1.gameObject.activeSelf && 4 <= digit && digit <= 6)
        {
            spDot1.gameObject.SetActive(true);
        }
        if (spDot1 != null && spDot2 != null && !spDot2.gameObject.activeSelf && 7 <= digit)
        {
            spDot1.gameObject.SetActive(true);
            spDot2.gameObject.SetActive(true);
        }

        for (int i = 0; i < digit; i++)
        {
            // numberList[i] gets the i-th digit counted from the right, so for 1234 index 0 shows
            // 4 and index 3 shows 1; the digit character is the sprite name looked up in the
            // atlas.
            int charIndex = digit - i - 1;
            string digitText = score.Substring(charIndex, 1);
            numberList[i].gameObject.SetActive(true);
            numberList[i].sprite = atlas.GetSprite(digitText);
        }
    }

    /// <summary>
    /// Only active digit sprites change sorting order; the separators keep theirs.
    /// </summary>
    public void SetNumberSpriteLayer(int layer)
    {
        foreach (SpriteRenderer num in numberList)
        {
            if (!num.gameObject.activeSelf) continue;
            num.sortingOrder = layer;
        }
    }

    /// <summary>
    /// 破棄処理
    /// </summary>
    public void OnDestroy()
    {
        numberList = null;
        spDot1 = null;
        spDot2 = null;
        atlas = null;
    }
}
