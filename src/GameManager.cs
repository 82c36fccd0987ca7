/*
 * Keeps one game-wide object alive across scene loads, holding the tokens and user data the server
 * returns along with the selected stage. Requests go to NetWorkController, scene changes to
 * TransitionController and music to AudioManager. Both controllers come from serialized fields or
 * are looked up on first use. LoadScene and its completion callback share isFade and fadeScene to
 * refuse a second transition until the target scene is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲーム全体を管理する（シーンをまたいで保持）
/// 通信、シーン遷移、BGM の窓口と、サーバーから受け取ったユーザ情報を持つ
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
    /// <summary>
    /// SceneName とシーン名の対応
    /// </summary>
    private static readonly Dictionary<SceneName, string> sceneNames = new Dictionary<SceneName, string>()
    {
        { SceneName.TITLE, "scene_Title" },
        { SceneName.MENU, "scene_Menu" },
        { SceneName.GAME, "scene_Game" },
        { SceneName.LOAD_GAME, "scene_LoadGame" },
        { SceneName.CUSTOM_PLAYER, "scene_CustomPlayer" },
        { SceneName.ENEMY_BOOK, "scene_EnemyBook" },
        { SceneName.CONFIG, "scene_Config" },
    };

    [SerializeField] private NetWorkController netWorkController;
    [SerializeField] private TransitionController transitionController;

    /// <summary>
    /// シーン遷移中か（遷移の二重呼び出し防止）
    /// </summary>
    private bool isFade = false;
    /// <summary>
    /// Scene name of the latest accepted transition. It tells LoadScene when the target has been
    /// reached and lets a completion callback see that it has been superseded.
    /// </summary>
    private string fadeScene;

    private int stageId;
    private int difficultyId;
    /// <summary>
    /// NONE marks the value as not yet computed. After the first read it is cached, so later screen
    /// size changes leave it unchanged.
    /// </summary>
    private ResolutionType resolutionType = ResolutionType.NONE;

    /// <summary>
    /// 通信中か（NetWorkController が書き換える）
    /// </summary>
    public bool isConnecting;

    /// <summary>
    /// 認証トークン（ログイン前は空文字）
    /// </summary>
    public string AuthToken { get; set; } = string.Empty;

    /// <summary>
    /// ゲーム開始時に受け取り、ゲーム終了時に送り返すトークン
    /// </summary>
    public string GameToken { get; set; }

    #region ユーザ情報
    public UserData UserData { get; set; }
    public UserStage UserStage { get; set; }
    public UserReward UserReward { get; set; }
    public UserNovel UserNovel { get; set; }
    public UserEnemyDictionary UserEnemyDictionary { get; set; }
    public UserAchievement UserAchievement { get; set; }
    public UserBow UserBow { get; set; }
    public UserShikigami UserShikigami { get; set; }
    public Ranking.Ranking RankingData { get; set; }
    #endregion

    /// <summary>
    /// 選択中のステージID
    /// </summary>
    public int StageID
    {
        get { return stageId; }
    }

    /// <summary>
    /// 選択中のステージのマスタ
    /// </summary>
    public Master.StageInfo StageInfo
    {
        // Looked up in the master on every read; nothing is cached.
        get { return Master.Stage.Instance.GetStage(stageId); }
    }

    /// <summary>
    /// 画面の縦横比の種類（TALLENEX.Common.Calculation の判定）
    /// </summary>
    public ResolutionType ResolutionType
    {
        get
        {
            if (resolutionType == ResolutionType.NONE)
            {
                // 二つの ResolutionType は値の並びが違うので名前で変換する
                var type = TALLENEX.Common.Calculation.GetResolutionType(Screen.width, Screen.height);
                // Enum.Parse throws if the name has no member in this enum.
                resolutionType = (ResolutionType)Enum.Parse(typeof(ResolutionType), type.ToString());
            }
            return resolutionType;
        }
    }

    private NetWorkController NetWorkController
    {
        get
        {
            if (netWorkController == null)
            {
                // Found on first use when the field is unset; if no such object exists, the result
                // stays null and each later call tries again.
                netWorkController = (NetWorkController)FindObjectOfType(typeof(NetWorkController));
            }
            return netWorkController;
        }
    }

    private TransitionController TransitionController
    {
        get
        {
            if (transitionController == null)
            {
                transitionController = (TransitionController)FindObjectOfType(typeof(TransitionController));
            }
            return transitionController;
        }
    }

    protected override void Awake()
    {
        if (!CheckInstance())
        {
            return;
        }
        // Reached only when CheckInstance returns true.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// APIの通信を依頼する（NetWorkController が順番に処理する）
    /// </summary>
    public void AccessRequest(ConnectContainer container, Action<object, object> successCallBack, Func<object, object, bool> errorCallBack)
    {
        // Callbacks are attached to the container before it is wrapped, so the network side
        // receives them with the request.
        container.successedCallBack = successCallBack;
        container.errorCallBack = errorCallBack;
        NetWorkController.RequestJsonData(new AccessContainer(container));
    }

    /// <summary>
    /// 通信中の表示
    /// </summary>
    public void NetWorkDisplayConnecting()
    {
        NetWorkController.DisplayConnecting();
    }

    /// <summary>
    /// 通信中の表示を消す
    /// </summary>
    public void NetWorkHideConnecting()
    {
        NetWorkController.HideConnecting();
    }

    /// <summary>
    /// シーン遷移（遷移中は受け付けない）
    /// </summary>
    public void LoadScene(SceneName name)
    {
        // 遷移先のシーンに着いていれば次の遷移を受け付ける（遷移の完了より先に新しいシーンの Start から呼ばれる場合）
        if (isFade && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != fadeScene)
        {
            return;
        }
        // The flag and target are set together when a call is accepted. With fadeScene at
        // scene_Menu and scene_Title still active, a second call returns; once scene_Menu is
        // active, its Start may begin the next transition.
        isFade = true;
        // A SceneName missing from the table throws KeyNotFoundException here and in PlaySceneBGM.
        var scene = fadeScene = sceneNames[name];
        TransitionController.Transition(scene, () =>
        {
            // The flag is cleared only if no newer transition has replaced fadeScene, so the end
            // of an older transition cannot unlock a newer one.
            if (fadeScene == scene) isFade = false;
        });
    }

    /// <summary>
    /// 遷移が中断されたときに遷移中フラグを戻す
    /// </summary>
    public void ReFalseFade()
    {
        // Clears only the flag; fadeScene keeps the last target.
        isFade = false;
    }

    /// <summary>
    /// シーンに合わせたBGMを再生
    /// </summary>
    public void PlaySceneBGM(SceneName name)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySceneBGM(sceneNames[name]);
    }

    public void SetStageID(int id)
    {
        stageId = id;
    }

    public void SetDifficultyID(int id)
    {
        difficultyId = id;
    }
}
