/*
 * Runs one menu enemy figure. InitMenuEnemy sizes it by sprite width, shows it and starts one of
 * five endless DOTween loops, picked by the serialized pattern. The loop is kept in tween or
 * sequence so the first tap can kill it. OnPushEnemy then plays an exclamation pop and a punch,
 * and after the punch asks the server for experience through Api.CallAddExperience. Its callback
 * refreshes rank and experience on the menu, floats the amount gained, opens a rank-up modal when
 * the level changed, and finally fades the enemy out with smoke and hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MenuEnemy : MonoBehaviour
{
    // 通常幅
    int normalWidth = 72;
    // ボス幅
    int bossWidth = 200;
    float adjustScale = 1f;

    [SerializeField]
    Image enemy;

    [SerializeField]
    Image bikkuri;

    [SerializeField]
    ParticleSystem smoke;

    [SerializeField]
    int pattern;

    [SerializeField]
    Text txtEnemyExp;

    Tweener teen;
    /// <summary>
    /// Only JampMove stores its tween here; the other patterns use sequence.
    /// </summary>
    Sequence tween;

    Sequence sequence;

    /// <summary>
    /// This flag is never cleared, so each enemy reacts to one tap only.
    /// </summary>
    bool isPush = false;

    public void InitMenuEnemy(Sprite sprite)
    {
        // A width of 64 gives scale 0.6, 150 keeps 1, and 256 gives 1.2. Exactly 72 still counts
        // as small, and exactly 200 keeps 1.
        if (sprite.textureRect.width <= normalWidth)
        {
            adjustScale = 0.6f;
        }else if(sprite.textureRect.width > bossWidth)
        {
            adjustScale = 1.2f;
        }

        enemy.rectTransform.DOScale(new Vector3(adjustScale, adjustScale), 0.1f);

        enemy.sprite = sprite;

        this.gameObject.SetActive(true);        
        SetMovePattern(pattern);
    }

    /// <summary>
    /// 出現後の敵の動きを設定
    /// </summary>
    /// <param name="num"></param>
    void SetMovePattern(int num)
    {
        // Pattern values other than 0 to 4 leave the enemy standing still.
        switch (num)
        {
            case 0:
                JampMove();
                break;
            case 1:
                LookInMove();
                break;
            case 2:
                RollingMove();
                break;
            case 3:
                Shake();
                break;
            case 4:
                Rotation();
                break;
            default:
                break;
        }
    }

    void JampMove()
    {
        // With SetRelative the vector is an offset from the current position. This makes three
        // jumps of power 30 over 2 s, and Yoyo loops it forever so the enemy hops there and back.
        tween = enemy.rectTransform.DOLocalJump(new Vector3(this.transform.position.x + 100, this.transform.position.y), 30, 3, 2).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    void LookInMove()
    {
        sequence = DOTween.Sequence();

        // Join runs each 1 s tilt alongside the 2 s move. After swaying left and right, the enemy
        // slides a screen width one way, turns 180° around Y and slides back, and then the whole
        // run restarts.
        sequence.Append(enemy.rectTransform.DOLocalMoveX(this.transform.position.x - 80, 2).SetRelative().SetEase(Ease.Linear));
        sequence.Join(enemy.rectTransform.DORotate(new Vector3(0, 0, 30), 1).SetRelative());

        sequence.Append(enemy.rectTransform.DOLocalMoveX(this.transform.position.x + 80, 2).SetRelative());
        sequence.Join(enemy.rectTransform.DORotate(new Vector3(0, 0, -30), 1).SetRelative());

        sequence.Append(enemy.rectTransform.DOLocalMoveX(this.transform.position.x - Screen.width, 5).SetRelative().SetEase(Ease.Linear));
        sequence.Append(enemy.rectTransform.DORotate(new Vector3(0, 180, 0), 1).SetRelative());

        sequence.Append(enemy.rectTransform.DOLocalMoveX(this.transform.position.x + Screen.width, 5).SetRelative().SetEase(Ease.Linear));
        sequence.SetLoops(-1, LoopType.Restart);
    }

    void RollingMove()
    {
        sequence = DOTween.Sequence();

        // FastBeyond360 keeps a relative 360° as a full turn instead of no turn.
        sequence.Append(enemy.rectTransform.DORotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetRelative());
        sequence.Append(enemy.rectTransform.DOLocalJump(new Vector3(0, 0), 50, 1, 2).SetRelative().SetEase(Ease.OutBounce));
        sequence.SetLoops(-1, LoopType.Restart);
    }

    void Shake()
    {
        sequence = DOTween.Sequence();

        sequence.Append(enemy.rectTransform.DORotate(new Vector3(0,0,50), 1, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear));
        sequence.Append(enemy.rectTransform.DORotate(new Vector3(0, 0, -25), 1, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear));
        sequence.Append(enemy.DOFade(0, 0.5f).SetEase(Ease.Linear));
        // Yoyo plays the run backwards on every other loop, so the enemy fades back in and
        // untwists.
        sequence.SetLoops(-1, LoopType.Yoyo);
    }

    void Rotation()
    {
        sequence = DOTween.Sequence();

        // A relative X change of twice the scale mirrors the image. With adjustScale 1, X goes
        // from 1 to −1, waits 0.5 s, then returns to 1.
        sequence.Append(enemy.rectTransform.DOScaleX(-(adjustScale * 2), 0.5f).SetRelative().SetEase(Ease.Linear));
        sequence.AppendInterval(0.5f);
        sequence.Append(enemy.rectTransform.DOScaleX(adjustScale * 2, 0.5f).SetRelative().SetEase(Ease.Linear));
        sequence.AppendInterval(0.5f);
        sequence.SetLoops(-1, LoopType.Restart);
    }

    public void OnPushEnemy()
    {
        if (isPush)
            return;

        isPush = true;

        // The idle loop is killed first so it stops moving the enemy during the reaction.
        if (tween != null)
        {
            tween.Kill();
        }

        if (sequence != null)
        {
            sequence.Kill();
        }

        Sequence seq = DOTween.Sequence();
        seq.Append(bikkuri.rectTransform.DOScaleY(0.5f, 0.3f).SetEase(Ease.OutElastic)).OnStart(() => {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_appear");
        });
        // The reward request starts only once the punch finishes.
        seq.Append(enemy.rectTransform.DOPunchRotation(new Vector3(0, 0, 15), 0.5f).OnStepComplete(() => {
            bikkuri.gameObject.SetActive(false);
            Api.CallAddExperience(delegate (int getExp, int beforeRank) {
                SingletonMonoBehaviour<MenuController>.Instance.SetRank();
                SingletonMonoBehaviour<MenuController>.Instance.SetExp();

                // Zero experience shows no floating number.
                if (getExp != 0)
                {
                    Text txt = Instantiate(txtEnemyExp.gameObject, gameObject.transform.parent.parent).GetComponent<Text>();
                    txt.text = getExp.ToString();
                    txt.color = Color.black;
                    txt.rectTransform.position = enemy.rectTransform.position;
                    txt.DOColor(TALLENEX.Color.ACColor.transparent, 3f).SetEase(Ease.InBack);
                    // Six 0.5 s yoyo loops of a ±10 sway fill the same 3 s as the rise and fade,
                    // after which the text is destroyed.
                    txt.rectTransform.DOLocalMoveX(Random.Range(txt.rectTransform.anchoredPosition.x - 10, txt.rectTransform.anchoredPosition.x + 10), 0.5f).SetLoops(6, LoopType.Yoyo).SetEase(Ease.InOutSine);
                    txt.rectTransform.DOLocalMoveY(txt.rectTransform.anchoredPosition.y + 100, 3f).OnComplete(() => {
                        Destroy(txt.gameObject);
                    });
                }

                // A level that differs from beforeRank means a rank-up. The modal shows old → new
                // as kanji numerals, with the new one enlarged by a size tag, plus the current
                // attack.
                if (beforeRank != SingletonMonoBehaviour<GameManager>.Instance.UserData.lv)
                {
                    var modalObj = Instantiate(Resources.Load("Prefabs/ModalReward")) as GameObject;
                    var modal = modalObj.GetComponent<ModalReward>();
                    modal.SetIsNotReward();
                    modal.SetCamera(Camera.main);
                    modal.SetModalTitle("昇段");
                    modal.SetMessage("弓巫女段位が上がりました\n\n" 
                        + TALLENEX.Kanji.ChineseNumeral.toKanjiNumeral(beforeRank) 
                        + " → <size=40>"
                        + TALLENEX.Kanji.ChineseNumeral.toKanjiNumeral(SingletonMonoBehaviour<GameManager>.Instance.UserData.lv) 
                        + "</size>\n\n"
                        + "現在の攻撃力 : " + SingletonMonoBehaviour<GameManager>.Instance.UserData.user_attack, false);
                }

                // The first sequence has already started (a started sequence takes no more steps),
                // so these go in a new one.
                seq = DOTween.Sequence();
                seq.Append(enemy.DOFade(0, 0.5f).OnStart(() => {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_shikigami_blast");
                    smoke.Play();
                }));

                // The enemy image is switched off 5 s after the fade, not at once.
                seq.AppendInterval(5f);

                seq.AppendCallback(() => {
                    enemy.gameObject.SetActive(false);
                });
            });
        }));
    }
}
