/*
 * Runs the endless-mode result screen: after the opening tween it reveals the kill count, this
 * run's score and the previous best one at a time, each with a sound. If the run beat the best, it
 * adds a stamp animation and cracker particles, then shows the buttons and the comment and plays a
 * voice. SetScore must be called before the opening tween ends, because Result and
 * SkipResultProduction read resultScore and beforeScore. Skip stops the staged coroutine and runs
 * a shorter one that fills all scores at once. Retry and back set the scene-move state and load a
 * scene.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ModalEndlessResult : ModalBase
{
    [SerializeField, Header("リザルト表示")]
    ScoreController stageScore = default;
    [SerializeField]
    ScoreController bestScore = default;
    [SerializeField]
    ScoreController killScore = default;

    [SerializeField, Header("表示非表示切り替え用")]
    Text scoreText = default;
    [SerializeField]
    Text bestScoreText = default;
    [SerializeField]
    Text killScoreText = default;
    [SerializeField]
    Image stampImage = default;
    [SerializeField]
    GameObject buttonObj = default;
    [SerializeField]
    Button skipButton = default;

    [SerializeField, Header("コメント")]
    Text comment = default;

    [SerializeField, Header("パーティクル：クラッカー")]
    GameObject cracker = default;

    int resultScore;
    int beforeScore;

    public override void InitModal()
    {
        // A value of 0 makes the scaler match width for the STANDERD resolution; 1 makes it match
        // height for any other type.
        canvasScaler.matchWidthOrHeight = SingletonMonoBehaviour<GameManager>.Instance.ResolutionType == ResolutionType.STANDERD ? 0 : 1;
        gameObject.SetActive(true);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_title_tap");

        Sequence seq = DOTween.Sequence();
        // The panel rotates back to zero with a bounce while the background fades to
        // half-transparent black, both over 0.5 seconds.
        seq.Append(panel.transform.DORotate(new Vector3(0, 0), 0.5f, RotateMode.Fast).SetEase(Ease.OutBounce));
        seq.Join(bg.DOColor(new Color(0f, 0f, 0f, 0.5f), 0.5f).OnComplete(() =>
        {
            // The coroutine is started by its string name so that Skip's StopCoroutine("Result")
            // can find and stop it. Unity only stops a coroutine by name if it was started by
            // name.
            StartCoroutine("Result");
        }));
    }

    public override void DestroyModal()
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(panel.transform.DORotate(new Vector3(90, 0, 0), 0.2f, RotateMode.Fast));
        seq.Join(bg.DOColor(new Color(0f, 0f, 0f, 0f), 0.2f).OnComplete(() =>
        {
            Destroy(gameObject);
        }));
    }

    /// <summary>
    /// リザルト画面表示演出
    /// </summary>
    IEnumerator Result()
    {
        ///倒した敵
        killScoreText.gameObject.SetActive(true);
        // Real-time waits keep this staging running even when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.5f);
        // The kill count is read live from GameController, not from SetScore.
        ScoreDisplay(killScore, SingletonMonoBehaviour<GameController>.Instance.gameScore.GetEnemyDethCount());
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_result_score");
        yield return new WaitForSecondsRealtime(1f);

        ///スコア
        scoreText.gameObject.SetActive(true);
        yield return new WaitForSecondsRealtime(0.5f);
        // Each score is shown 1.5 seconds after the previous one: a 0.5 second wait after its
        // label appears, then a 1 second gap.
        ScoreDisplay(stageScore, resultScore);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_result_score");
        yield return new WaitForSecondsRealtime(1f);

        ///ベストスコア
        bestScoreText.gameObject.SetActive(true);
        yield return new WaitForSecondsRealtime(0.5f);
        // The best score shown is the value from before this run, so a new record appears next to
        // the stamp with the old best still visible.
        ScoreDisplay(bestScore, beforeScore);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_result_score");
        yield return new WaitForSecondsRealtime(1f);

        // The comparison is strict, so a tie gets no stamp; for example, 1200 against a best of
        // 1200 shows none.
        if (resultScore > beforeScore)
        {
            stampImage.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(0.2f);

            Sequence seq = DOTween.Sequence();
            // Rotation to -15 degrees, the move to (-200, 330) and the bounce scale to 1 are
            // joined, so all three run together for 0.4 seconds.
            seq.Append(stampImage.transform.DORotate(new Vector3(0, 0, -15), 0.4f, RotateMode.Fast));
            seq.Join(stampImage.rectTransform.DOAnchorPos(new Vector3(-200, 330, 0), 0.4f, false));
            // With a single loop, OnStepComplete fires once when the bounce ends, so the stamp
            // sound and the crackers arrive as the stamp lands.
            seq.Join(stampImage.transform.DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetEase(Ease.OutBounce).OnStepComplete(() =>
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_stamp");
                cracker.gameObject.SetActive(true);
            }));
        }

        // The one-second pause runs whether or not the stamp played, before control returns to the
        // player.
        yield return new WaitForSecondsRealtime(1f);

        /// それぞれをSkip用のスクリプトが触れるように
        skipButton.gameObject.SetActive(false);
        buttonObj.gameObject.SetActive(true);

        ///コメント出力
        comment.gameObject.SetActive(true);

        /// Voice
        SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("Voice_miko_result");
    }

    /// <summary>
    /// スコアのクリックによるスキップ
    /// </summary>
    public void Skip()
    {
        // Stopping by name halts Result at whichever wait it is on. Tweens it has already started
        // keep running, because DOTween does not depend on the coroutine.
        StopCoroutine("Result");
        skipButton.gameObject.SetActive(false);

        // All three labels are turned on here because Result may have stopped before reaching
        // them.
        killScoreText.gameObject.SetActive(true);
        scoreText.gameObject.SetActive(true);
        bestScoreText.gameObject.SetActive(true);

        StartCoroutine("SkipResultProduction");
    }
    /// スキップ用の演出
    IEnumerator SkipResultProduction()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        // All three scores are set in the same frame, with no staging.
        ScoreDisplay(killScore, SingletonMonoBehaviour<GameController>.Instance.gameScore.GetEnemyDethCount());
        ScoreDisplay(stageScore, resultScore);
        ScoreDisplay(bestScore, beforeScore);

        /// Voice
        SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("Voice_miko_result");

        // Unlike Result, this path plays the stamp sound but does not turn on the cracker
        // particles.
        if (resultScore > beforeScore)
        {
            stampImage.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(0.2f);

            Sequence seq = DOTween.Sequence();
            seq.Append(stampImage.transform.DORotate(new Vector3(0, 0, -15), 0.4f, RotateMode.Fast));
            seq.Join(stampImage.rectTransform.DOAnchorPos(new Vector3(-200, 330, 0), 0.4f, false));
            seq.Join(stampImage.transform.DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetEase(Ease.OutBounce).OnStepComplete(() =>
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_stamp");
            }));
        }

        /// それぞれをSkip用のスクリプトが触れるように
        skipButton.gameObject.SetActive(false);
        buttonObj.gameObject.SetActive(true);

        comment.gameObject.SetActive(true);

        /// Voice
        SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("Voice_miko_result");
    }

    /// <summary>
    /// スコアのセット用
    /// </summary>
    public void SetScore(int score, int bestScore)
    {
        // These values are only read by the two result coroutines, so they must be set before
        // InitModal's tween completes.
        resultScore = score;
        beforeScore = bestScore;
    }
    /// <summary>
    /// コメントのセット用
    /// </summary>
    public void SetComment(string comment)
    {
        this.comment.text = comment;
    }

    /// <summary>
    /// 表示しているスコアの表示用
    /// </summary>
    void ScoreDisplay(ScoreController scoreController, int score)
    {
        scoreController.SetScore(score);
    }

    /// <summary>
    /// リトライボタン処理
    /// </summary>
    public void OnPushRetry()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_title_tap");
        // The state is set to a scene move before the GAME scene load is requested, and the
        // game-start API is called after that request.
        SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.MOVE_NEXT_SCENE);
        OnPushLoadScene((int)SceneName.GAME);
        Api.CallGameStartApi();
    }

    /// <summary>
    /// 戻るボタン処理
    /// </summary>
    public void OnPushBack()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_decision_button");
        // Same sequence as retry, but it returns to MENU and makes no API call.
        SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.MOVE_NEXT_SCENE);
        OnPushLoadScene((int)SceneName.MENU);
    }
}
