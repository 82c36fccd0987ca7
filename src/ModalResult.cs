/*
 * Runs the post-mission result screen. Its setters first receive the pre-mission level, attack,
 * experience, score and evaluation. InitModal then opens the panel and starts the Result
 * coroutine, which reveals the score, clear bonus, experience and stamp in timed steps and hands
 * over to LevelUp. LevelUp fills the rank gauge one level at a time: Update lerps the fill while
 * isLevelGauge is set and clears isLevelUpProcess when a fill ends, and LevelUp polls that flag
 * before going on. Skip can cut in at any point and jumps to the end state through
 * SkipResultProduction. Both paths end in Finish, which runs once and shows the retry and back
 * buttons.
 */
using TALLENEX.Novel;
using TALLENEX.Prefs;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalResult : ModalBase
{
    //---FIELD-----------------------------------------
    [Header("リザルト表示")]
    [SerializeField] private ScoreController totalScore = null;     //トータルスコア
    [SerializeField] private ScoreController expScore = null;       //獲得経験値
    [SerializeField] private ScoreController attackScore = null;    //攻撃力
    [Header("加算用スコア表示")]
    [SerializeField] private ScoreController addScore = null;       //加算用スコア
    [Header("表示非表示切り替え用")]
    [SerializeField] private Text totalScoreText = null;
    [SerializeField] private Text expText = null;
    [SerializeField] private Text attackText = null;
    [SerializeField] private Image stampImage = null;
    [SerializeField] private GameObject buttonObj = null;
    [SerializeField] private Button skipButton = null;
    [Header("成績スタンプ")]
    [SerializeField] private Sprite[] stampSprite = null;
    [Header("弓巫女段位表示")]
    [SerializeField] private Text currentLevelText = null;      //現在の弓巫女段位
    [SerializeField] private Text toNextLevel = null;           //次の弓巫女段位まで
    [SerializeField] private Image levelGauge = null;           //段位ゲージ
    /// <summary>
    /// Seconds for one gauge fill. Skip overwrites it with 0.2 so that any remaining bars fill
    /// quickly.
    /// </summary>
    [SerializeField] private float levelGaugeTime = 0f;         // ゲージが上昇する時間
    [SerializeField] private ParticleSystem particle = null;    // レベルアップ時に出すエフェクト
    [SerializeField] private Text comment = null;               // チュートリのセリフ
    [Header("攻撃力アップ時のエフェクト")]
    [SerializeField] private ParticleSystem attackParticle = null;  // 攻撃力アップエフェクト

    private int userAttack = 0;         // 現在の攻撃力
    private int beforeExp = 0;          // ミッション開始前の経験値
    private int acquisitionExp = 0;     // 獲得した経験値
    private int resultScore = 0;        // ミッションでの獲得スコア
    private int clearBonus = 0;         // ミッションクリア時のボーナス
    /// <summary>
    /// Start value of the lerp in Update. LevelUp resets it to 0 after a full bar so that the next
    /// level fills from empty.
    /// </summary>
    private float currentExpRate = 0f;  // ポップアップで表示する時点の経験値の割合

    private float time = 0f;            // ゲージが上昇するのに使う時間
    private bool isLevelGauge = false;  //ゲージが上昇中かどうか
    /// <summary>
    /// Written by SetExp and read by Update as the end value of the lerp.
    /// </summary>
    private float valuelevelGauge = 0f; //獲得後の経験値ゲージの割合

    /// <summary>
    /// Set by UpdateLevel and cleared by Update when a fill finishes. LevelUp waits on it before
    /// handling the bar's result.
    /// </summary>
    private bool isLevelUpProcess = false;  // レベルアップ中かどうか
    /// <summary>
    /// Once true, SkipResultProduction calls Finish instead of starting a second LevelUp.
    /// </summary>
    private bool isLevel = false;           // 段位ゲージ表示を開始したか
    private int beforeLevel = 0;            // ミッション開始前の段位
    /// <summary>
    /// Starts equal to beforeLevel and is advanced by UpdateLevel for each full bar.
    /// </summary>
    private int currentLevel = 0;           // 表示している時点での段位

    private bool isClear = false;           // ミッションをクリアしたか
    /// <summary>
    /// Holds the iterator Skip must stop: Result until Skip runs, then SkipResultProduction.
    /// </summary>
    private IEnumerator routine = null;     // 一時保存用
    private bool isRanning = false;         // コルーチンが2度起こらないようにした
    private bool isSkipRanning = false;     // スキップのコルーチンが2度起こらないようにした
    private bool isFinish = false;          // 一連の処理が終わったか
    /// <summary>
    /// Shared by OnPushRetry and OnPushBack and never cleared, so only the first press of either
    /// one acts.
    /// </summary>
    private bool isPush = false;            // リトライボタンが押されたか

    //---METHOD----------------------------------------
    /// <summary>
    /// 初期処理
    /// </summary>
    public override void InitModal()
    {
        // 現在が最大段位で無い時
        if (currentLevel != Master.PlayerLv.Instance.GetMaxRank())
        {
            // Places beforeExp between the totals of beforeLevel and the next level. Copying the
            // result into currentExpRate makes Update's first lerp start and end at the same
            // value, so the bar is drawn at rest in its starting position.
            SetExp(beforeExp, Master.PlayerLv.Instance.GetPlayerLv(beforeLevel).TotalExp,
                Master.PlayerLv.Instance.GetPlayerLv(beforeLevel + 1).TotalExp, false);
            currentExpRate = this.valuelevelGauge;
        }
        // 現在が最大段位の時
        else
        {
            // At max rank the gauge is shown full with "あと0" and is not animated.
            SetExp(beforeExp, Master.PlayerLv.Instance.GetPlayerLv(GameManager.Instance.UserData.lv).TotalExp, beforeExp, true);
        }
        // Experience earned in this mission. For example, with beforeExp 120 and a total_exp of
        // 200, this is 80.
        acquisitionExp = GameManager.Instance.UserData.total_exp - beforeExp;

        // 標準解像度なら0．それ以外なら1を設定
        canvasScaler.matchWidthOrHeight = (GameManager.Instance.ResolutionType == ResolutionType.STANDERD) ? 0 : 1;

        // Creating the iterator does not run it. It starts only when the background fade
        // completes.
        routine = Result();
        AudioManager.Instance.PlaySE("SE_title_tap");
        // モーダルが開く時の演出
        Sequence seq = DOTween.Sequence();
        // The attack value is shown as soon as the panel starts rotating in, before any of the
        // result steps.
        seq.Append(panel.transform.DORotate(new Vector3(0, 0), 0.5f, RotateMode.Fast).SetEase(Ease.OutBounce).OnStart(() =>
        {
            // 攻撃力表示
            ScoreDisplay(attackScore, userAttack);
        }));

        seq.Join(bg.DOColor(new Color(0, 0, 0, 0.5f), .5f).OnComplete(() =>
        {
            // 結果表示開始 (not when Skip came first: routine is then the running skip)
            if (!isRanning)
            {
                StartCoroutine(routine);
            }
        }));
    }

    /// <summary>
    /// 破棄処理
    /// </summary>
    public override void DestroyModal()
    {
        // モーダルが閉じる時の演出
        Sequence seq = DOTween.Sequence();
        seq.Append(panel.transform.DORotate(new Vector3(90, 0, 0), 0.2f, RotateMode.Fast));

        seq.Join(bg.DOColor(new Color(0, 0, 0, 0f), .2f).OnComplete(() =>
        {
            Destroy(gameObject);
        }));
    }

    /// <summary>
    /// リザルト表示処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator Result()
    {
        // Makes a second start of Result exit at once.
        if (isRanning)
        {
            yield break;
        }
        isRanning = true;

        int score = resultScore;

        // ミッションスコア表示開始
        totalScoreText.gameObject.SetActive(true);
        // All waits use real time, so the sequence keeps going even when timeScale is 0.
        yield return new WaitForSecondsRealtime(0.5f);
        AudioManager.Instance.PlaySE("SE_result_score");
        ScoreDisplay(totalScore, score);
        yield return new WaitForSecondsRealtime(1f);

        // ミッションクリアの時にボーナス表示
        if (isClear)
        {
            addScore.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(0.5f);
            AudioManager.Instance.PlaySE("SE_result_score");
            ScoreDisplay(addScore, clearBonus);
            yield return new WaitForSecondsRealtime(1f);

            // スコア加算表示
            score = resultScore + clearBonus;
            ScoreDisplay(addScore, 0);
            ScoreDisplay(totalScore, score);
            AudioManager.Instance.PlaySE("SE_result_score");
            yield return new WaitForSecondsRealtime(1f);
        }

        // 経験値表示開始
        expText.gameObject.SetActive(true);
        yield return new WaitForSecondsRealtime(0.5f);
        ScoreDisplay(expScore, acquisitionExp);
        AudioManager.Instance.PlaySE("SE_result_score");

        // 評価スタンプ表示
        stampImage.gameObject.SetActive(true);
        addScore.gameObject.SetActive(false);
        yield return new WaitForSecondsRealtime(0.2f);
        AudioManager.Instance.PlaySE("SE_stamp");
        // The stamp rotates to -15°, moves to its resting anchor and scales to 1 with a bounce,
        // all over 0.4 s. SkipResultProduction reuses the same targets.
        Sequence seq = DOTween.Sequence();
        seq.Append(stampImage.transform.DORotate(new Vector3(0, 0, -15f), 0.4f, RotateMode.Fast));
        seq.Join(stampImage.rectTransform.DOAnchorPos(new Vector3(-200, 357, 0), 0.4f, false));
        seq.Join((stampImage.transform.DOScale(new Vector3(1, 1, 1), 0.4f)).SetEase(Ease.OutBounce));

        yield return new WaitForSecondsRealtime(1f);

        // 段位ゲージ表示開始
        isLevel = true;
        // Result waits here until LevelUp has finished.
        yield return StartCoroutine("LevelUp", acquisitionExp);
    }

    /// <summary>
    /// 結果表示をスキップ
    /// </summary>
    public void Skip()
    {
        // A true isRanning means Result or an earlier skip is running, so it is stopped.
        // DOTween.KillAll(true) completes and kills every active tween in DOTween, not only this
        // modal's, so the stamp and intro land at their end values.
        if (isRanning)
        {
            StopCoroutine(routine);
            routine = null;
            DOTween.KillAll(true);
        }
        else
        {
            // Marks the intro as consumed so the pending OnComplete does not start Result.
            isRanning = true;
            routine = null;
        }

        skipButton.gameObject.SetActive(false);
        addScore.gameObject.SetActive(false);

        // 結果表示
        totalScoreText.gameObject.SetActive(true);
        expText.gameObject.SetActive(true);
        stampImage.gameObject.SetActive(true);

        // Shortens every later gauge fill in Update.
        levelGaugeTime = 0.2f;
        routine = SkipResultProduction();
        StartCoroutine(routine);
    }

    /// <summary>
    /// 結果表示をスキップ
    /// </summary>
    /// <returns></returns>
    private IEnumerator SkipResultProduction()
    {
        // Makes any later SkipResultProduction exit at once.
        if (isSkipRanning)
        {
            yield break;
        }
        isSkipRanning = true;

        int score = resultScore;
        yield return new WaitForSecondsRealtime(0.1f);

        // 得点表示
        if (isClear)
        {
            score = resultScore + clearBonus;
        }
        ScoreDisplay(totalScore, score);
        ScoreDisplay(expScore, acquisitionExp);

        Sequence seq = DOTween.Sequence();

        // スタンプ
        if (stampImage.transform.localScale.x != 1)
        {
            AudioManager.Instance.PlaySE("SE_stamp");
        }
        seq.Append(stampImage.transform.DORotate(new Vector3(0, 0, -15f), 0.4f, RotateMode.Fast));
        seq.Join(stampImage.rectTransform.DOAnchorPos(new Vector3(-200, 357, 0), 0.4f, false));
        seq.Join((stampImage.transform.DOScale(new Vector3(1, 1, 1), 0.4f)).SetEase(Ease.OutBounce));

        // If Result has already started LevelUp, that coroutine goes on and Finish is called here.
        // Its own later call to Finish is then ignored by the isFinish guard.
        if (!isLevel)
        {
            // レベル
            yield return StartCoroutine("LevelUp", acquisitionExp);
        }
        else
        {
            Finish();
        }
    }

    /// <summary>
    /// レベルアップ処理
    /// </summary>
    /// <param name="exp"></param>
    /// <returns></returns>
    private IEnumerator LevelUp(int exp)
    {
        // 最大ランク表示でない時
        if (beforeLevel != Master.PlayerLv.Instance.GetMaxRank())
        {
            //レベルアップした分で計算
            int levelUpCnt = GameManager.Instance.UserData.lv - beforeLevel + 1;

            // Turns the earned amount into an absolute total, so that it can be compared with the
            // master TotalExp values.
            exp += beforeExp;

            //レベルアップ数分ループ
            for (int i = 0; i < levelUpCnt; i++)
            {
                //現在のレベルが最大レベルの場合
                if (currentLevel == Master.PlayerLv.Instance.GetMaxRank())
                {
                    break;
                }

                //経験値バーを上昇させる
                exp = UpdateLevel(exp);

                //上昇した経験値バーが止まるまで止まる
                while (isLevelUpProcess)
                {
                    // Polls once per frame until Update ends the current fill.
                    yield return new WaitForEndOfFrame();
                }

                //経験値のバーが上がりきっていたら
                if (levelGauge.fillAmount == 1)
                {
                    //レベルアップ演出
                    particle.Play();
                    //現在のレベル表示を更新
                    SetLevel(currentLevel);
                    //攻撃力の表示
                    attackText.gameObject.SetActive(true);
                    attackParticle.Play();
                    yield return new WaitForSecondsRealtime(0.5f);
                    // Shows the master attack value of the level just reached.
                    ScoreDisplay(attackScore, Master.PlayerLv.Instance.GetPlayerLv(currentLevel).UserAttack);

                    //一時的に経験値バーを0にする
                    //次のレベルのバーの増減は0から始める   
                    //最大レベルであった場合表示を完了させる
                    if (currentLevel == 100)
                    {
                        levelGauge.fillAmount = 1;
                    }
                    else
                    {
                        levelGauge.fillAmount = 0;
                    }
                    currentExpRate = 0;
                }

            }
        }

        toNextLevel.gameObject.SetActive(true);
        Finish();
    }

    /// <summary>
    /// 経験値バー処理
    /// </summary>
    private void Update()
    {
        //ミッション終了時、経験値バーが上昇するなら経験値バーの上昇処理
        if (this.isLevelGauge)
        {
            // The unscaled frame delta is used, so the gauge still moves while timeScale is 0.
            this.time += Time.unscaledDeltaTime;

            // Grows past 1 on the last frame. Lerp clamps it, so the fill stops exactly at the
            // target.
            float progress = time / levelGaugeTime;

            //経験値バーの上昇
            levelGauge.fillAmount = Mathf.Lerp(this.currentExpRate, this.valuelevelGauge, progress);

            // Clearing isLevelUpProcess is what lets LevelUp continue.
            if (time > levelGaugeTime)
            {
                //リセットをしておく
                time = 0;
                isLevelGauge = false;
                isLevelUpProcess = false;
            }
        }
    }

    /// <summary>
    /// 一連の結果処理が終わった時
    /// </summary>
    private void Finish()
    {
        // 二回ならないようにする
        if (isFinish)
        {
            return;
        }
        // Both LevelUp and SkipResultProduction can reach Finish, so only the first call acts.
        isFinish = true;

        // ミッション終了時のキャラセリフ再生
        NovelLoad.CheckNovelRead(Master.Novel.NovelID.TUTO_RESULT, Master.Novel.NovelType.TUTORIAL, () =>
        {
            // スキップボタンをオフ
            skipButton.gameObject.SetActive(false);

            // ボタン表示
            buttonObj.gameObject.SetActive(true);
            if (isClear)
            {
                AudioManager.Instance.PlayVoice("Voice_miko_result");
                // ステージクリアを保存
                if (!ACPrefs.GetBool(PrefsType.STAGE_CLEAR, false, GameManager.Instance.StageID))
                {
                    ACPrefs.SetBool(PrefsType.STAGE_CLEAR, true, GameManager.Instance.StageID);
                }
            }
            else
            {
                AudioManager.Instance.PlayVoice("Voice_miko_game_failed");
            }
        });
    }

    /// <summary>
    /// レベルアップ処理
    /// </summary>
    /// <param name="score"></param>
    /// <returns></returns>
    private int UpdateLevel(int score)
    {
        // Set before SetExp starts the fill, so LevelUp's wait loop sees it as true straight away.
        isLevelUpProcess = true;

        //レベルアップ音再生
        AudioManager.Instance.PlaySE("SE_levelup");

        // Exp equal to the next total reaches that rank, as the server counts it.
        if (score >= Master.PlayerLv.Instance.GetPlayerLv(currentLevel + 1).TotalExp)
        {
            // A full bar: the current and next arguments are equal, so the target is
            // (next-before)/(next-before) = 1, and "あと0" is shown.
            SetExp(Master.PlayerLv.Instance.GetPlayerLv(currentLevel + 1).TotalExp,
                        Master.PlayerLv.Instance.GetPlayerLv(currentLevel).TotalExp,
                        Master.PlayerLv.Instance.GetPlayerLv(currentLevel + 1).TotalExp, false);

            currentLevel++;
        }
        else
        {
            // A partial bar. For example, with totals of 100 and 250 for the current and next
            // levels, 200 exp gives (200-100)/(250-100) ≈ 0.67 and "あと50".
            SetExp(score, Master.PlayerLv.Instance.GetPlayerLv(currentLevel).TotalExp,
                Master.PlayerLv.Instance.GetPlayerLv(currentLevel + 1).TotalExp, false);
        }

        return score;
    }

    /// <summary>
    /// ミッション開始前の経験値を登録
    /// </summary>
    /// <param name="exp"></param>
    public void SetBeforeExp(int exp)
    {
        this.beforeExp = exp;
    }

    /// <summary>
    /// 経験値設定
    /// </summary>
    /// <param name="current">今の経験値</param>
    /// <param name="before">1つ前のレベルの経験値</param>
    /// <param name="next">次のレベルまでの経験値</param>
    /// <param name="maxLevel">最大レベルの判別</param>
    public void SetExp(int current, int before, int next, bool maxLevel)
    {
        // The max-level path sets the fill directly and leaves isLevelGauge unchanged, so Update
        // does not animate it.
        if (maxLevel)
        {
            toNextLevel.text = "あと" + 0;
            this.valuelevelGauge = 1;
            levelGauge.fillAmount = this.valuelevelGauge;
            return;
        }
        toNextLevel.text = "あと" + (next - current).ToString();

        // The fraction of the way from the previous level's total to the next level's total. It is
        // cast to float so that the division is not truncated to 0.
        this.valuelevelGauge = (float)(current - before) / (float)(next - before);
        // Starts the fill animation in Update.
        this.isLevelGauge = true;
    }

    /// <summary>
    /// 現在のレベルを表示
    /// </summary>
    /// <param name="level"></param>
    public void SetLevel(int level)
    {
        //int型から漢数字変換
        string str = TALLENEX.Kanji.ChineseNumeral.toKanjiNumeral(level);

        currentLevelText.text = str + "段";
    }

    /// <summary>
    /// レベルと攻撃力設定
    /// </summary>
    /// <param name="level"></param>
    /// <param name="attack"></param>
    public void SetBeforeStatus(int level, int attack)
    {
        this.beforeLevel = level;
        // Both fields start equal. Only currentLevel moves during LevelUp, while beforeLevel keeps
        // the starting rank.
        this.currentLevel = level;
        this.userAttack = attack;
       
        SetLevel(currentLevel);
    }

    /// <summary>
    /// 獲得スコア登録
    /// </summary>
    /// <param name="score"></param>
    /// <param name="clearBonus"></param>
    public void SetTotalScore(int score, int clearBonus, bool isClear)
    {
        this.resultScore = score;
        this.isClear = isClear;

        // A bonus of 0 leaves the stored value unchanged. Whether the bonus is shown at all
        // depends on isClear.
        if (clearBonus != 0)
        {
            this.clearBonus = clearBonus;
        }
    }

    /// <summary>
    /// 評価整設定
    /// </summary>
    /// <param name="stamp"></param>
    /// <param name="comment"></param>
    public void SetEvaluation(int stamp, string comment)
    {
        this.comment.text = comment;
        // stamp is used directly as an index into stampSprite.
        stampImage.sprite = stampSprite[stamp];
    }

    /// <summary>
    /// スコア表示
    /// </summary>
    /// <param name="scoreController"></param>
    /// <param name="score"></param>
    private void ScoreDisplay(ScoreController scoreController, int score)
    {
        scoreController.SetScore(score, false);
    }

    /// <summary>
    /// ステージ開始
    /// </summary>
    public void OnPushRetry()
    {
        // The action is queued through ButtonExecuteEvent, so the isPush check runs when it
        // executes, not at the moment of the press.
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            /* 通信前連打防止 */
            if (isPush)
            {
                return;
            }
            isPush = true;

            AudioManager.Instance.PlaySE("SE_title_tap");
            // The state change and the scene load happen only in the success callback of the game
            // start API.
            Api.CallGameStartApi(() =>
            {
                GameController.Instance.gameState.SetState(GameState.MOVE_NEXT_SCENE);
                OnPushLoadScene(SceneName.GAME);
            });
        });
    }

    /// <summary>
    /// 押した時の処理
    /// </summary>
    public void OnPushBack()
    {
        ButtonExecuteEvent.Instance.SetRequestEvent(() =>
        {
            /* 通信前連打防止 */
            if (isPush)
            {
                return;
            }
            isPush = true;

            AudioManager.Instance.PlaySE("SE_decision_button");
            // Unlike retry, going back to the menu needs no API call.
            GameController.Instance.gameState.SetState(GameState.MOVE_NEXT_SCENE);
            OnPushLoadScene(SceneName.MENU);
        });
    }
}
