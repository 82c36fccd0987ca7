/*
 * Switches scenes behind a full-screen image. Transition records the active scene name; the cover
 * is then tweened to white with DOTween, audio for the next scene is loaded through AudioManager,
 * and the scene is loaded asynchronously. The callback then runs and the cover fades back to
 * transparent. For "scene_Game" loading starts before the fade, and scene activation waits until
 * the cover is white. An audio error shows a network error modal and stops the transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using DG.Tweening;

using UnityEngine.SceneManagement;

using TALLENEX;

public class TransitionController : MonoBehaviour
{
    #region private serialized members
    [SerializeField]
    [Header("フェード画像")]
    private Image _imgCover;
    [SerializeField]
    [Header("フェード時間")]
    private float _duration;
    #endregion

    #region private member
    private string beforeScene;
    private bool isAudioLoaded;       // AudioData取得状況
    #endregion

    #region public method
    // シーン遷移かけるときはこのメソッド呼んで
    // scene : パスではないシーンの名前
    public void Transition( string scene, System.Action callback = null)
    {
        beforeScene = SceneManager.GetActiveScene().name;
        FadeIn(scene, callback);
    }
    #endregion

    #region private method

    /// <summary>
    /// シーン遷移前のフェードアウト
    /// </summary>
    void FadeIn( string scene, System.Action cb )
    {
        if( scene == "scene_Game" )
        {
            StartCoroutine( LoadSceneCoroutine( scene, cb ) );
            return;
        }

        // The scene load starts only when the cover tween completes.
        _imgCover.DOColor( Color.white, _duration).OnComplete( () =>
        {
            StartCoroutine( LoadSceneCoroutine(scene, cb));   
        });

        // The current BGM fades out over the same duration only when CheckNextSceneBGM returns
        // false.
        var isChangeBgm = SingletonMonoBehaviour<AudioManager>.Instance.CheckNextSceneBGM( scene );
        if ( !isChangeBgm )
        {
            SingletonMonoBehaviour<AudioManager>.Instance.FadeOutBGM( _duration);
        }
            
    }

    /// <summary>
    /// フェードインをかける
    /// </summary>
    void FadeOut()
    {
        ACDebug.LogCyan( "シーン遷移完了 : " + beforeScene + " -> " + SceneManager.GetActiveScene().name);
        _imgCover.DOColor( TALLENEX.Color.ACColor.transparent, _duration);
    }

    private IEnumerator LoadAudio( string scene )
    {
        // Set before the checks, so only the error path below marks the load as failed; when
        // AudioManager is missing, the coroutine stops with the flag still true and the scene
        // loads anyway.
        isAudioLoaded = true;

        if ( SingletonMonoBehaviour<AudioManager>.Instance == null )
        {
            Debug.LogError( "Not Find AudioManager" );
            yield break;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.ClearSceneDic();
        SingletonMonoBehaviour<AudioManager>.Instance.SetSceneDic( scene );

        // Polls once per frame until AudioManager reports that loading is done or has failed.
        while ( SingletonMonoBehaviour<AudioManager>.Instance.IsLoading )
        {
            if ( SingletonMonoBehaviour<AudioManager>.Instance.IsError )
            {
                var prefab = Resources.Load<GameObject>("Prefabs/ModalNetworkError");
                var error = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                error.GetComponent<ModalNetworkError>().InitModal( SingletonMonoBehaviour<AudioManager>.Instance.ErrorCode, "通信エラーが発生しました。\nタイトルに戻ります。" );

                SingletonMonoBehaviour<GameManager>.Instance.ReFalseFade();
				isAudioLoaded = false;
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// シーンを遷移するためのコルーチン
    /// </summary>
    private IEnumerator LoadSceneCoroutine( string scene, System.Action cb )
    {
        if( scene == null )
        {
            ACDebug.LogError( "Not NextScene!!!!", "white");
            yield break;
        }

        // オーディオデータを取得する
        yield return StartCoroutine( LoadAudio( scene));

        if ( !isAudioLoaded )
        {
            yield break;
        }

        var async = SceneManager.LoadSceneAsync( scene, LoadSceneMode.Single );

        if( scene == "scene_Game" )
        {
            // Holding activation lets the cover reach white before the new scene appears, while
            // the load itself keeps running.
            async.allowSceneActivation = false;
            _imgCover.DOColor( Color.white, _duration).OnComplete( () =>
            {
                async.allowSceneActivation = true;  
            });
            SingletonMonoBehaviour<AudioManager>.Instance.FadeOutBGM( _duration);  
        }
        
        // シーンロード待ち
        yield return async;
        
        // コールバックがあるなら呼ぶ
        if( cb != null )
        {
            // The callback runs after the new scene has loaded and before the cover fades away.
            cb();
            cb = null;
        }

        FadeOut();

        yield break;
    }

    #endregion
}
