/*
 * Selects the dress variant at start, then each frame forwards touch input to Miko while the game
 * is playing and the idle animation shows, and draws the bow string. A touch beginning disables
 * the animator, and Miko's reset callback at touch end re-enables it. PlayMikoMotion and the
 * game-time methods also switch the animator and pause or resume Miko's effects and the bow.
 */
using System.Collections;
using System.Collections.Generic;
using TALLENEX.Miko;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

/// <summary>巫女のアニメーションと矢を打つ操作を管理するスクリプト </summary>
public class PlayerController : SingletonMonoBehaviour<PlayerController>
{
    [SerializeField] private bool isDebug;
    [SerializeField] private Miko miko;
    [SerializeField] public Animator animator;
    [SerializeField] private Animator aniNomal;
    [SerializeField] private Animator aniEndless;

    /// <summary>巫女の服が何かで矢を打つ操作以外のスクリプトを動かす[スタート時に行う] </summary>
    private void Start() {
        // Only dress_type 1 is the normal dress; any other value selects the endless animator and
        // IK head.
        bool isNomalDless = GameManager.Instance.UserData.dress_type == 1;
        animator = isNomalDless ? aniNomal : aniEndless;
        aniNomal.gameObject.SetActive(isNomalDless);
        aniEndless.gameObject.SetActive(!isNomalDless);
        miko.SetMikoDless(isNomalDless);
        // In debug mode user data is not read, so attack and bow info are not loaded from it.
        if(!isDebug) miko.SetMikoInfo();
        // WAIT is the state InputTouchBegan accepts, so the first touch can start a draw.
        miko.ChangeMikoState(Miko.MikoState.WAIT);
    }

    private void Update() {
        if (GameController.Instance.IsTimeStop) return;
        GameState gameState = GameController.Instance.gameState.GetCurrentState();
        if (gameState == GameState.BOSS_APPEARANCE_OBJECT) miko.bow.DrawBowString();
        if (gameState != GameState.GAME_PLAYING) return;
        // Input is handled only while layer 0 is in the idle state, so touches during one-shot
        // motions such as damage are ignored.
        bool isPlayingIdleMotion = animator.GetCurrentAnimatorStateInfo(0).IsName(MikoMotion.dicMotionData[MikoMotion.MotionType.IDLE].animationName);
        if (!isPlayingIdleMotion) return;
        #region Input
        //タップ始め
        if (AppUtil.GetTouch() == TouchInfo.Began) {
            // A touch beginning over UI never starts a draw.
            if(EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) return;
            animator.enabled = false;
            miko.InputTouchBegan();
        }
        //移動中
        else if(AppUtil.GetTouch() == TouchInfo.Moved || AppUtil.GetTouch() == TouchInfo.Stationary) {
            // Stationary counts too, so charge time keeps growing while the finger is held still.
            miko.InputTouchMoved();
        }
        //離すとき
        else if (AppUtil.GetTouch() == TouchInfo.Ended) {
            // A drag begun on the field (animator off) is released wherever the finger leaves.
            if(animator.enabled && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) return;
            // The animator resumes only when Miko's reset callback fires, which after a shot waits
            // for the after-shot motion.
            miko.InputTouchEnded(() => {
                animator.enabled = true;
            });
        }
        #endregion //Input
        miko.bow.DrawBowString();
    }

    /// <summary>モーション処理 </summary>
    /// <param name="motionType">MikoMotion.MotionTypeから指定して引数渡すと、アニメーション名とループ設定を取得して確定<br/>
    ///   MikoMotion.dicMotionDataに設定項目追加</param>
    /// <param name="callback">モーション再生終了時の挙動</param>
    public void PlayMikoMotion(MikoMotion.MotionType motionType , System.Action callback = null) {
        miko.bow.EraseArrow();
        animator.enabled = true;
        // Looping motions are entered through a trigger of the same name, and one-shots are played
        // directly by state name.
        if (MikoMotion.dicMotionData[motionType].isLoop) {
            animator.SetTrigger(MikoMotion.dicMotionData[motionType].animationName);
        } else {
            animator.Play(MikoMotion.dicMotionData[motionType].animationName);
        }

        if (callback != null) {
            // Evaluated at once, so the clip read is the one just played, not the previous one.
            animator.Update(0);
            // The callback is timed by the clip length, not by the animator reaching the clip's
            // end.
            StartCoroutine(WaitCroutine(animator.GetCurrentAnimatorClipInfo(0)[0].clip.length, () => {
                callback();
            }));
        }
    }

    /// <summary>ゲームストップ処理<br/>
    /// 巫女のアニメーション停止、弓の引いている可能性のある部分にたいしてストップ処理を行う </summary>
    public void StopGameTime(bool isMotionStop)
    {
        if (isMotionStop) {
            // The animator is frozen by disabling it, and effects are paused rather than stopped
            // so ReStartGameTime can resume them.
            animator.enabled = false;
            miko.StopShikigamiEffect(true);
        }
        miko.bow.StopGameTime();
    }
    
    /// <summary>ゲームスタート処理<br/>
    /// 巫女のアニメーションを再生させ、弓のストップ処理を解除 </summary>
    public void ReStartGameTime()
    {
        if (!animator.enabled) animator.enabled = true;
        miko.bow.ReStartGameTime();
        miko.PlayShikigamiEffect();
    }

    /// <summary>指定秒数待ってから処理を実行する </summary>
    private IEnumerator WaitCroutine(float waitTime, System.Action action) {
        yield return new WaitForSeconds(waitTime);
        action();
    }
}
