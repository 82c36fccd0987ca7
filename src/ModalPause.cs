/*
 * The pause modal resumes play only after the game-start API callback runs: it shrinks the panel,
 * fades the background, sets GAME_PLAYING and then destroys itself. It also overrides scene
 * loading. A single isPush flag makes the first of these requests win.
 */
using DG.Tweening;
using UnityEngine;

public class ModalPause : ModalBase
{
    bool isPush = false;

    /// <summary>
    /// モーダルを削除して再開用の待機カウントスタート
    /// </summary>
    public override void DestroyModal()
    {
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            if (isPush)
                return;
            isPush = true;
            // The close animation starts only inside the API callback, so play resumes only after
            // that call reports back.
            Api.CallGameStartApi(() => {
                Sequence seq = DOTween.Sequence();
                seq.Append(panel.transform.DOScale(new Vector3(0, 0, 1f), 0.2f));
                seq.Join(bg.DOColor(new Color(0, 0, 0, 0), 0.2f).OnComplete(() =>
                {
                    // The playing state is set when the fade completes, so play resumes only after
                    // the modal has visibly closed.
                    SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.GAME_PLAYING);
                    Destroy(gameObject);
                }));
            });
        });
    }

    /// <summary>
    /// シーン遷移メソッド 
    /// </summary>
    /// <param name="type">SceneNameで指定しているItバグらんように</param>
    [EnumAction(typeof(SceneName))]
    public override void OnPushLoadScene(int type)
    {
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            if (isPush)
                return;
            // isPush is never reset here, so any later taps on this modal are ignored.
            isPush = true;
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_decision_button");
            SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.MOVE_NEXT_SCENE);
            SingletonMonoBehaviour<GameManager>.Instance.LoadScene((SceneName)type);
        });
    }
}
